using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Ralranor.Engine.Report;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Presenter.Commands;
using STS_3RW.View.ViewModel;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Tests of the frame (area A): elements, chart data, confirmations, event and command
    /// dispatch, texts and number formatting.
    /// </summary>
    [Collection(FrameCultureCollection.Name)]
    public class FrameTests
    {
        [Fact]
        public void BuilderCopiesItsSettingsIntoEachElementKind()
        {
            var builder = new InputElementBuilder();
            var clicks = 0;

            TextInputElement text = builder.New("T", "Text").WithValue("abc").WithUnit("kW").Readonly();
            NumericInputElement numeric = builder.New("N", "Number").WithValue("1.5").WithDynamicDecimalDigits();
            ListInputElement list = builder.New("L", "List").WithValue("b")
                .WithItems(new List<KeyValuePair<string, string>> { new("a", "A"), new("b", "B") }).Invisible();
            BooleanInputElement boolean = builder.New<BooleanInputElement>("B", "Flag").WithValue("true").Disabled()
                .WithUpdateAction(() => clicks++);
            var tabList = new List<TextInputElement> { builder.New("Tab0", "First").WithValue("0") };
            TabsElement tabs = builder.New<TabsElement>("Tabs", "").WithTabs(tabList).WithValue("0");
            ChartElement chart = builder.New<ChartElement>("C", "Chart").WithSeriesCount(2).WithXLabel("x").WithYLabel("y")
                .WithLegends(new List<Legend> { "one", "two" });

            Assert.Equal(("T", "Text", "abc", "kW", true), (text.Id, text.DisplayText, text.Value, text.Unit, text.ReadOnly));
            Assert.Equal(("1.5", true), (numeric.Value, numeric.IsDecimalDigitsDynamic));
            Assert.Equal(("b", 2, false), (list.Value, list.Items.Count, list.IsVisible));
            Assert.Equal((true, false), (boolean.Value, boolean.IsEnabled));
            Assert.Equal(("0", "Tab0"), (tabs.Value, tabs.Tabs.Single().Id));
            Assert.Equal((2, "x", "y", "two"), (chart.SeriesCount, chart.XLabel, chart.YLabel, chart.Legends[1].Text));

            boolean.UpdateValue("false");
            Assert.False(boolean.Value);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ChartKeepsPointsPerSeriesWithLegendNamesAndLabels()
        {
            var chart = new ChartElement(3) { Legends = new List<Legend> { "soft start", new Legend("hidden", false) } };
            var changes = new List<string>();
            chart.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            chart.AddDataPointToSeries(0, 1, 2, true, true, "2 Nm");
            chart.AddDataPointToSeries(1, 3, 4, false, false, null);
            chart.AddDataPointToSeries(2, 5, 6, false, false, "");
            chart.SetSeriesLabel(1, "1.5 s");

            Assert.Equal(new[] { 0, 1, 2 }, chart.Value.Select(p => p.SerieId));
            Assert.Equal(new[] { "soft start", "", "" }, chart.Value.Select(p => p.SerieName));
            Assert.Equal((1d, 2d, true, true, "2 Nm"), (chart.Value[0].XValue, chart.Value[0].YValue,
                chart.Value[0].ShowMarker, chart.Value[0].ShowValue, chart.Value[0].Value));
            Assert.Equal("", chart.Value[1].Value);
            Assert.Equal(new[] { "", "1.5 s", "" }, chart.SeriesLabels);
            Assert.Equal(3, changes.Count(c => c == nameof(ChartElement.Value)));
            Assert.Contains(nameof(ChartElement.SeriesLabels), changes);

            Assert.Throws<ArgumentOutOfRangeException>(() => chart.AddDataPointToSeries(3, 0, 0, false, false, ""));
            Assert.Throws<ArgumentOutOfRangeException>(() => chart.SetSeriesLabel(-1, ""));

            chart.ClearAndStart();
            Assert.Empty(chart.Value);
        }

        [Theory]
        [InlineData(true, "ok")]
        [InlineData(false, "no")]
        [InlineData("True", "ok")]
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
        public void GraphSvgDrawsTwoSeriesWithLegendsMarkersAndValues()
        {
            var chart = new ChartElement(2) { Legends = new List<Legend> { "Motor", "Load" } };
            chart.AddDataPointToSeries(0, 0, 0, false, false, "");
            chart.AddDataPointToSeries(0, 10, 10, true, true, "peak");
            chart.AddDataPointToSeries(1, 0, 5, false, false, "");
            chart.AddDataPointToSeries(1, 10, 5, false, false, "");

            var svg = GraphSvgCreator.Create(chart.Value, "Torque", "Speed", 10);

            Assert.Equal(2, Regex.Matches(svg, "<polyline").Count);
            Assert.Contains("points ='20.00,230.00 260.00,50.00 '", svg);
            Assert.Contains("points ='20.00,140.00 260.00,140.00 '", svg);
            Assert.Contains(">Motor</text>", svg);
            Assert.Contains(">Load</text>", svg);
            Assert.Single(Regex.Matches(svg, "<rect "));
            Assert.Contains(">peak</text>", svg);
            Assert.Contains(">Speed</text>", svg);
            Assert.DoesNotContain("\n", svg);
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
        public void ApplicationControllerRunsTheCommandRegisteredForTheData()
        {
            var container = new TestContainer();
            var command = new RecordingCommand();
            container.InjectInstance<ICommand<string>>(command);
            var controller = new ApplicationController(container);

            controller.Execute("open");

            Assert.Equal(new[] { "open" }, command.Received);
            Assert.Throws<InvalidOperationException>(() => controller.Execute(42));
        }

        [Fact]
        public void LocalizationReturnsFormatTextsAndFallsBackToTheId()
        {
            Assert.Equal("Some_Unknown_Id", LocalizationHelper.GetString("Some_Unknown_Id"));
            Assert.Equal("Some_Unknown_Id", LocalizationHelper.GetString("Some_Unknown_Id", CultureInfo.GetCultureInfo("de")));
            Assert.Equal("Version 2.1", string.Format(LocalizationHelper.GetString("AboutPage_Version_Desription"), "2.1"));
            Assert.Contains("{0}", LocalizationHelper.GetString("Search_Columns_Placeholder_Text", CultureInfo.GetCultureInfo("fr")));

            Assert.Equal("Sample_Described_Id", LocalizationHelper.GetDescription(Sample.Described));
            Assert.Equal(nameof(Sample.Plain), LocalizationHelper.GetDescription(Sample.Plain));
            Assert.Equal(new[] { "Described", "Plain" }, Options.Of<Sample>().Select(o => o.Key));
            Assert.Equal(Sample.Plain, "Plain".AsEnum<Sample>());
            Assert.Throws<ArgumentException>(() => "1".AsEnum<Sample>());
        }

        [Theory]
        [InlineData("en-US", 1234.567, 2, "1234.57")]
        [InlineData("de-DE", 1234.5, 1, "1234,5")]
        [InlineData("de-DE", -0.0001, 2, "0,00")]
        public void NumbersAreWrittenAndReadInTheViewCulture(string culture, double value, int decimals, string shown)
        {
            var previous = DoubleExtensions.Culture;
            try
            {
                DoubleExtensions.Culture = CultureInfo.GetCultureInfo(culture);

                Assert.Equal(shown, value.ToDisplayString(decimals));
                Assert.True(shown.TryParseDouble(out var parsed));
                Assert.Equal(Math.Round(value, decimals), parsed, 6);
                Assert.False("".TryParseDouble(out _));
                Assert.False(((string)null).TryParseDouble(out _));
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

        private sealed class RecordingCommand : ICommand<string>
        {
            public List<string> Received { get; } = new List<string>();

            public void Execute(string data) => Received.Add(data);
        }

        private sealed class TestContainer : IDependencyContainer
        {
            private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

            public T GetInstance<T>() => (T)instances[typeof(T)];

            public void InjectInstance<T>(T instance) => instances[typeof(T)] = instance;

            public T[] GetAll<T>() where T : class => instances.Values.OfType<T>().ToArray();
        }
    }

    /// <summary>
    /// Tests that change the static number culture run alone, so parallel tests never see it.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class FrameCultureCollection
    {
        public const string Name = "Frame culture";
    }
}
