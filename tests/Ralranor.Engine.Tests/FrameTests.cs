using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Helpers;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Elements, chart data, confirmations, event dispatch, texts and numbers.
    /// </summary>
    [Collection(FrameCultureCollection.Name)]
    public class FrameTests
    {
        [Fact]
        public void BuilderCopiesItsSettingsIntoBooleanTabsAndChartElements()
        {
            var builder = new InputElementBuilder();
            var clicks = 0;

            BooleanInputElement boolean = builder.New<BooleanInputElement>("B", "Flag").WithValue("true").Disabled()
                .WithUpdateAction(() => clicks++);
            var tabList = new List<TextInputElement> { builder.New("Tab0", "First").WithValue("0") };
            TabsElement tabs = builder.New<TabsElement>("Tabs", "").WithTabs(tabList).WithValue("0");
            ChartElement chart = builder.New<ChartElement>("C", "Chart").WithSeriesCount(2).WithXLabel("x").WithYLabel("y")
                .WithLegends(new List<Legend> { "one", "two" });

            Assert.Equal((true, false), (boolean.Value, boolean.IsEnabled));
            Assert.Equal(("0", "Tab0"), (tabs.Value, tabs.Tabs.Single().Id));
            Assert.Equal((2, "x", "y", "two"), (chart.SeriesLabels.Count, chart.XLabel, chart.YLabel, chart.Legends[1].Text));

            boolean.UpdateValue("false");
            Assert.False(boolean.Value);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ChartKeepsPointsPerSeriesWithLegendNamesAndLabels()
        {
            var chart = new ChartElement(2) { Legends = new List<Legend> { "soft start", new Legend("hidden", false) } };
            var changes = new List<string>();
            chart.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            chart.AddDataPointToSeries(0, 1, 2, true, true, "2 Nm");
            chart.AddDataPointToSeries(1, 3, 4, false, false, null);
            chart.SetSeriesLabel(1, "1.5 s");

            Assert.Equal(new[] { 0, 1 }, chart.Value.Select(p => p.SerieId));
            Assert.Equal(new[] { "soft start", "" }, chart.Value.Select(p => p.SerieName));
            Assert.Equal(("2 Nm", ""), (chart.Value[0].Value, chart.Value[1].Value));
            Assert.Equal(new[] { "", "1.5 s" }, chart.SeriesLabels);
            Assert.Equal(2, changes.Count(c => c == nameof(ChartElement.Value)));
            Assert.Contains(nameof(ChartElement.SeriesLabels), changes);

            chart.ClearAndStart();
            Assert.Empty(chart.Value);
        }

        [Theory]
        [InlineData(true, "ok")]
        [InlineData(" false ", "no")]
        public void ConfirmationAnswerRunsItsActionOnceAndUnlocks(object answer, string expected)
        {
            var element = new ConfirmationElement { Id = "ConfirmationElement" };
            element.PropertyChanged += (s, e) => element.Locked = true;
            var ran = new List<string>();
            element.OkAction = () => ran.Add("ok");
            element.NoAction = () => ran.Add("no");
            element.Value = new Confirmation("Header", "Lose data?", "Yes", "No");
            Assert.True(element.Locked);

            element.UpdateValue(answer);
            element.UpdateValue(answer);

            Assert.Equal(new[] { expected }, ran);
            Assert.Null(element.Value);
            Assert.False(element.Locked);
        }

        [Fact]
        public void ConfirmationActionMayAskTheNextQuestion()
        {
            var element = new ConfirmationElement();
            var second = new Confirmation("2", "second", "Yes", "No");
            element.OkAction = () => element.Value = second;
            element.Value = new Confirmation("1", "first", "Yes", "No");

            element.UpdateValue(true);

            Assert.Same(second, element.Value);
        }

        [Fact]
        public void EventAggregatorCallsSubscribersOfTheExactTypeInOrderUntilUnsubscribed()
        {
            var aggregator = new EventAggregator();
            var calls = new List<string>();
            Action<string> first = s => calls.Add("first " + s);
            Action<string> second = s => calls.Add("second " + s);
            aggregator.Subscribe(first);
            aggregator.Subscribe(second);
            aggregator.Subscribe<object>(o => calls.Add("object"));

            aggregator.Publish("a");
            aggregator.Unsubscribe(first);
            aggregator.Publish("b");
            aggregator.Clear();
            aggregator.Publish("c");

            Assert.Equal(new[] { "first a", "second a", "second b" }, calls);
        }

        [Fact]
        public void LocalizationReturnsFormatTextsAndFallsBackToTheId()
        {
            Assert.Equal("Some_Unknown_Id", LocalizationHelper.GetString("Some_Unknown_Id"));
            Assert.Equal("Version 2.1", string.Format(LocalizationHelper.GetString("AboutPage_Version_Desription"), "2.1"));
            Assert.Contains("{0}", LocalizationHelper.GetString("Search_Columns_Placeholder_Text", CultureInfo.GetCultureInfo("fr")));

            Assert.Equal("Sample_Described_Id", LocalizationHelper.GetDescription(Sample.Described));
            Assert.Equal(nameof(Sample.Plain), LocalizationHelper.GetDescription(Sample.Plain));
            Assert.Equal(new[] { "Described", "Plain" }, Options.Of<Sample>().Select(o => o.Key));
            Assert.Equal(Sample.Plain, "Plain".AsEnum<Sample>());
            Assert.Throws<ArgumentException>(() => "Unknown".AsEnum<Sample>());
        }

        [Theory]
        [InlineData(1234.5, 1, "1234,5")]
        [InlineData(-0.0001, 2, "0,00")]
        public void NumbersAreWrittenAndReadInTheViewCulture(double value, int decimals, string shown)
        {
            var previous = DoubleExtensions.Culture;
            try
            {
                DoubleExtensions.Culture = CultureInfo.GetCultureInfo("de-DE");

                Assert.Equal(shown, value.ToDisplayString(decimals));
                Assert.True(shown.TryParseDouble(out var parsed));
                Assert.Equal(Math.Round(value, decimals), parsed, 6);
                Assert.False("abc".TryParseDouble(out _));
            }
            finally
            {
                DoubleExtensions.Culture = previous;
            }
        }

        private enum Sample
        {
            [Description("Sample_Described_Id")]
            Described,
            Plain
        }
    }

    /// <summary>
    /// Changes the static number culture, so it runs alone.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class FrameCultureCollection
    {
        public const string Name = "Frame culture";
    }
}
