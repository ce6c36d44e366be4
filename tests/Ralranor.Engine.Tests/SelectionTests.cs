using System;
using System.Collections.Generic;
using System.Linq;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Model.ThermalData;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Tests of area G: the selection tab and the additional functions form, driven through their
    /// real virtual views (as a host does, by element id) with the real catalogue repositories.
    /// </summary>
    [Collection(SelectionCollection.Name)]
    public sealed class SelectionTests : IDisposable
    {
        private readonly Dictionary<string, InputElementBase> elements = new Dictionary<string, InputElementBase>();
        private readonly List<string> orders = new List<string>();
        private readonly List<NotificationMessage> notifications = new List<NotificationMessage>();
        private readonly IApplicationSettings settings;
        private readonly SoftStarterFilterer filterer;
        private readonly SelectionTabPresenter presenter;
        private readonly AdditionalFunctionsFormPresenter formPresenter;

        public SelectionTests()
        {
            settings = new StsEngineSetting("1.0", new Storage(), StsApplicationPlatform.Standard);
            var container = new Container();
            var controller = new ApplicationController(container);
            container.InjectInstance<IApplicationController>(controller);
            container.InjectInstance<ISoftStarterRepository>(new SoftStarterRepository(settings.SoftStarterDbPath, false));
            container.InjectInstance<IMLFBCalculator>(new MLFBCalculator());
            container.InjectInstance<IFeederComponentRepository>(new FeederComponentRepository(settings.FeederComponentsDbPath));
            container.InjectInstance<ILineContactorRepository>(new LineContactorRepository(settings.LineContactorsDbPath));
            container.InjectInstance<ICommand<OrderSoftStarterCommandData>>(new OrderSoftStarterCommand(settings, new OrderService(orders)));

            var formView = new AdditionalFunctionsControlVirtual();
            formPresenter = new AdditionalFunctionsFormPresenter(formView, controller);
            container.InjectInstance<ICommand<SelectAdditionalFunctionsCommandData>>(new SelectAdditionalFunctionsCommand(formPresenter));

            var validator = new ThermalValidator(new ThermalDllInvoker());
            filterer = new SoftStarterFilterer(Model(), Filters(settings, validator), new NumberOfStartsMaximizer(validator));
            var view = new SelectionTabControlVirtual { ConfirmationElement = new ConfirmationElement { Id = "ConfirmationElement" } };
            presenter = new SelectionTabPresenter(view, filterer, container, settings, true);
            // As the engine does: the view follows each calculation.
            filterer.Model.CalculationHappened += (s, e) => presenter.UpdateView();

            var registry = new Registry(elements);
            view.RegisterElements(registry);
            formView.RegisterElements(registry);
            registry.RegisterInputElement(view.ConfirmationElement);
            presenter.NotificationRaised += (s, e) => notifications.AddRange(e.Notification.NotificationMessages);
            formPresenter.NotificationRaised += (s, e) => notifications.AddRange(e.Notification.NotificationMessages);
        }

        public void Dispose()
        {
            EventAggregator.Instance.Unsubscribe<AdditionalFunctionsSelected>(presenter.HandleAdditionalFunctionsSelection);
            filterer.Unsubscribe();
        }

        [Fact]
        public void TheModelGivesStartersOnTheList()
        {
            var listed = Listed();

            Assert.NotEmpty(listed);
            Assert.Equal(filterer.Starters.Select(s => s.Starter.Model), listed.Select(s => s.IdElement.Value));
            Assert.Equal("10", Value<NumericInputElement>("SelectionTab.NumOfStarts").Value);
        }

        [Fact]
        public void RaisingTheMinimumStartsPerHourRemovesStartersThatCannotDoThem()
        {
            // A heavy load (long start) makes the starters' thermal limits differ.
            filterer.Model.LoadMomentOfInertia = 6;
            Update("SelectionTab.NumOfStarts", "1");
            var maxima = Listed().Select(s => s.MaxNumStartsPerHour.Value).Distinct().OrderBy(m => m).ToList();
            Assert.True(maxima.Count > 1);
            var weakest = Listed().First(s => s.MaxNumStartsPerHour.Value == maxima[0]).IdElement.Value;

            Update("SelectionTab.NumOfStarts", (maxima[0] + 1).ToString());

            Assert.Equal(maxima[0] + 1, filterer.Model.StartsPerHour);
            Assert.NotEmpty(Listed());
            Assert.DoesNotContain(weakest, Listed().Select(s => s.IdElement.Value));
            Assert.All(Listed(), s => Assert.True(s.MaxNumStartsPerHour.Value > maxima[0]));
        }

        [Theory]
        [InlineData("SelectionTab.NumOfStarts", "0", nameof(SelectionTabPresenter.ModelPropertyDescription_NumberOfStartsPerHour))]
        [InlineData("SelectionTab.OnPeriod", "101", nameof(SelectionTabPresenter.ModelPropertyDescription_OnPeriod))]
        public void AnInvalidDutyInputRaisesItsNotificationAndKeepsTheModel(string id, string text, string fieldId)
        {
            Update(id, text);

            Assert.Equal(fieldId, Assert.Single(notifications).FieldId);
            Assert.Equal(10, filterer.Model.StartsPerHour);
            Assert.Equal(0.5, filterer.Model.OnPeriod);
        }

        [Fact]
        public void SelectingAStarterAndItsOptionsGivesTheExpectedArticleNumber()
        {
            var starter = filterer.Starters.Select(s => s.Starter).First(s => s.ControlSupplyVoltages.Count > 1);
            var changed = 0;
            presenter.SelectionChanged += (s, e) => changed++;

            Update("SelectionTab.SelectedStarterId", starter.Model);
            var controlSupply = starter.ControlSupplyVoltages[1].Key;
            Update("SelectionTab.ControlSupplyVoltage", controlSupply);

            var expected = Fill(starter.ArticleNumber, controlSupply + FirstKey(starter.TerminalTypes) + FirstKey(starter.MainVoltages));
            Assert.Equal(expected, presenter.FinalMLFB);
            Assert.Equal(expected, Value<TextInputElement>("SelectionTab.FinalArticleNumber").Value);
            Assert.Equal(2, changed);
            Assert.Contains(Value<ChartElement>("SelectionTab.SoftStartCycleChart").Value, p => p.SerieId == 3 && Math.Abs(p.XValue - 360) < 1e-9);
        }

        [Fact]
        public void ChoosingAnAdditionalFunctionSomeStartersLackRemovesThem()
        {
            var candidates = new[] { "AnalogOutput", "ConditionMonitoring", "ThermistorMotorProtection", "ExternalBypassOperation" };
            var before = filterer.Starters.Select(s => s.Starter).ToList();
            var function = candidates.First(f => before.Any(s => s.Functions.Contains(f)) && before.Any(s => !s.Functions.Contains(f)));

            Update("SelectionTab.OpenAdditionalFunctions", "");
            Assert.True(formPresenter.IsOpen);
            Update("AdditionalFunctions." + function, true);
            Update("AdditionalFunctions.OkButton", true);

            Assert.False(formPresenter.IsOpen);
            Assert.Contains(function, filterer.AdditionalFunctions.SelectedFunctions);
            Assert.NotEmpty(Listed());
            Assert.All(filterer.Starters, s => Assert.Contains(function, s.Starter.Functions));
            Assert.Contains(before.Where(s => !s.Functions.Contains(function)), s => Listed().All(l => l.IdElement.Value != s.Model));
        }

        [Fact]
        public void TheFormChecksTheRampDownTimeAndCancelRestoresTheChoice()
        {
            Update("SelectionTab.OpenAdditionalFunctions", "");
            Update("AdditionalFunctions.StoppingMode", StoppingMode.SoftStop.ToString());
            Assert.True(Value<NumericInputElement>("AdditionalFunctions.StoppingTime").IsVisible);
            Update("AdditionalFunctions.StoppingTime", "-3");
            Update("AdditionalFunctions.OkButton", true);

            Assert.True(formPresenter.IsOpen);
            Assert.Equal(nameof(AdditionalFunctionsFormPresenter.RampDownTime_Description), notifications.Last().FieldId);

            Update("AdditionalFunctions.CancelButton", true);

            Assert.False(formPresenter.IsOpen);
            Assert.Equal(StoppingMode.Coasting, filterer.AdditionalFunctions.StoppingMode);
            Assert.Equal(StoppingMode.Coasting.ToString(), Value<ListInputElement>("AdditionalFunctions.StoppingMode").Value);
        }

        [Fact]
        public void OrderGivesTheServiceTheAddressOfTheFinalArticleNumber()
        {
            Update("SoftStarterDetails.Order", "");
            Update("ConfirmationElement", true);
            Assert.Empty(orders);
            Assert.Equal(NotificationMessage.SelectASoftStarterErrorNotificationId, notifications.Last().NotificationId);

            Update("SelectionTab.SelectedStarterId", filterer.Starters[0].Starter.Model);
            Update("SoftStarterDetails.Order", "");
            Update("ConfirmationElement", true);

            var expected = string.Format(settings.OrderUrl, Uri.EscapeDataString(presenter.FinalMLFB), Uri.EscapeDataString(settings.ActiveUILanguage.Key));
            Assert.Equal(expected, Assert.Single(orders));
        }

        [Fact]
        public void TheOrderListTakesEachArticleNumberOnce()
        {
            Assert.True(presenter.AddToOrderList("3RW-TEST-1"));
            Assert.False(presenter.AddToOrderList("3RW-TEST-1"));
            Assert.True(presenter.AddToOrderList("3RW-TEST-2"));
            Assert.Equal(new[] { "3RW-TEST-1", "3RW-TEST-2" }, presenter.OrderList);

            Assert.True(presenter.RemoveFromOrderList("3RW-TEST-1"));
            Assert.False(presenter.RemoveFromOrderList("3RW-TEST-1"));
            Assert.Equal(new[] { "3RW-TEST-2" }, presenter.OrderList);
        }

        private List<SoftStarterElement> Listed() => Value<StarterCollection>("SelectionTab.SoftStarters").Value;

        private T Value<T>(string id) where T : InputElementBase => (T)elements[id];

        private void Update(string id, object value) => elements[id].UpdateValue(value);

        private static string FirstKey(IList<KeyValuePair<string, string>> options) => options.Count == 0 ? string.Empty : options[0].Key;

        // The article number with its '*' places filled, left to right, by the code characters.
        private static string Fill(string articleNumber, string codes)
        {
            var next = 0;
            return new string(articleNumber.Select(c => c == '*' && next < codes.Length ? codes[next++] : c).ToArray());
        }

        // An 11 kW, 21 A motor on 400 V 50 Hz with a linear load; 10 starts per hour, 50 % on.
        private static CalculationModel Model()
        {
            var model = new CalculationModel(MetricSystem.SI);
            model.Supply.Voltage = 400;
            model.Supply.Frequency = 50;
            model.EnvironmentalCondition.Temperature = 40;
            model.EnvironmentalCondition.Altitude = 1000;
            model.SetMotor(new Motor
            {
                OrderNo = "TEST-11", RatedPower = 11, RatedCurrent = 21, RatedTorque = 72, RatedSpeed = 1460, MomentOfInertia = 0.07,
                StartingCurrentFactor = 7, RelStartingTorque = 2.3, RelPullUpTorque = 2.0, RelPullUpSpeed = 0.25, RelBreakdownTorque = 3.0,
                RelBreakdownSpeed = 0.85, Voltage = 400, Frequency = 50, NumberOfPoles = 4, ServiceFactor = 1,
                CurveType = MotorCurveType.WithPullUpAndBreakdownTorque
            });
            model.SetLoad(Load.PredefinedLoadTypes.First(l => l.LoadType == LoadType.Linear));
            model.LoadTorqueAtRatedSpeed = 50;
            model.LoadMomentOfInertia = 0.5;
            model.StartsPerHour = 10;
            model.OnPeriod = 0.5;
            return model;
        }

        // The engine's filters in the engine's order.
        private static ISoftStarterFilter[] Filters(IApplicationSettings settings, ThermalValidator validator)
        {
            return new ISoftStarterFilter[]
            {
                new ITNetworkFilter(), new FailSafesFilter(), new SoftStarter3RW51Filter(settings), new CurrentLimitingFilter(),
                new AdditionalFunctionsFilter(), new RbaFilter(), new SiteAltitudeFilter(), new StartingVoltageFilter(),
                new StartingTimeFilter(), new RatedCurrentFilter(), new MinimumSupportedCurrentFilter(),
                new RelativeStartingCurrentLimitFilter(), new SupplyVoltageFilter(), new SelectStarterFilter(validator),
                new OverloadClassFilter(), new WithAdditionalFanFilter(), new ReplaceFailSafeFilter(), new OrderByFamilyFilter()
            };
        }

        private sealed class Container : IDependencyContainer
        {
            private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
            public T GetInstance<T>() => (T)instances[typeof(T)];
            public void InjectInstance<T>(T instance) => instances[typeof(T)] = instance;
            public T[] GetAll<T>() where T : class => instances.Values.OfType<T>().ToArray();
        }

        private sealed class Registry(Dictionary<string, InputElementBase> elements) : IInputElementRegistry
        {
            public void RegisterInputElement(InputElementBase element) => elements[element.Id] = element;
        }

        private sealed class OrderService(List<string> orders) : IOrderSoftStarterService
        {
            public void Order(string orderAddress) => orders.Add(orderAddress);
        }

        private sealed class Storage : IApplicationSettingStorage
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public void SaveKey<T>(string key, T value) => values[key] = value;
            public T GetKey<T>(string key) where T : class => values.TryGetValue(key, out var v) ? v as T : null;
        }
    }

    /// <summary>
    /// Runs alone: the presenters share EventAggregator.Instance, which an engine's Dispose
    /// clears, and StsEngineSetting sets the static cultures.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SelectionCollection
    {
        public const string Name = "Selection";
    }
}
