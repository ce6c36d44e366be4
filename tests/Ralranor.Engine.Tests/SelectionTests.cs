/*
 * Builds the selection tab and the additional functions form from the engine's
 * DependencyContainer, without a StsEngine. A SoftStarterFilterer runs over the fixed test model
 * from Model(), and the container supplies the views and their presenters. A Registry collects
 * every element of both views into a dictionary by id, so tests Update and Get them directly. Each
 * calculation of the model calls presenter.UpdateView, so the elements follow the filterer. Both
 * presenters add their notification messages to one list, and order addresses go to a list through
 * OrderService.
 */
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
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Tests of the selection tab and the additional functions form, driven through their
    /// real virtual views (as a host does, by element id) with the engine's container.
    /// </summary>
    public sealed class SelectionTests : IDisposable
    {
        /// <summary>
        /// Elements of both views by id; registering an id a second time replaces the first
        /// element.
        /// </summary>
        private readonly Dictionary<string, InputElementBase> elements = new Dictionary<string, InputElementBase>();
        private readonly List<string> orders = new List<string>();
        private readonly List<NotificationMessage> notifications = new List<NotificationMessage>();
        private readonly IApplicationSettings settings;
        private readonly SoftStarterFilterer filterer;
        private readonly SelectionTabPresenter presenter;
        private readonly AdditionalFunctionsFormPresenter formPresenter;

        public SelectionTests()
        {
            // Only settings storage and the order service are given; the tests here use no report,
            // help, template or dialog service.
            var container = new DependencyContainer(new StsEngineDependencies
            {
                ApplicationPlatform = StsApplicationPlatform.OX1,
                ApplicationVersion = "1.0",
                SettingStorage = new Storage(),
                OrderService = new OrderService(orders)
            });
            settings = container.GetInstance<IApplicationSettings>();
            // The filterer runs over this test's own model, with the container's filters and
            // starts maximizer.
            filterer = new SoftStarterFilterer(Model(), container.GetInstance<IList<ISoftStarterFilter>>().ToArray(), container.GetInstance<ISoftStarterStartsMaximizer>());
            var view = (SelectionTabControlVirtual)container.GetInstance<ISelectionTabControl>();
            // The view gets its confirmation element before the presenter is made. The element is
            // registered under "ConfirmationElement" below, which is how the order tests answer
            // yes.
            view.ConfirmationElement = new ConfirmationElement { Id = "ConfirmationElement" };
            presenter = new SelectionTabPresenter(view, filterer, container, settings, true);
            // As the engine does: the view follows each calculation.
            filterer.Model.CalculationHappened += (s, e) => presenter.UpdateView();

            var formView = (AdditionalFunctionsControlVirtual)container.GetInstance<IAdditionalFunctionsForm>();
            // The form's presenter is the one its view holds, so tests can check IsOpen and its
            // notifications.
            formPresenter = formView.Presenter;
            var registry = new Registry(elements);
            view.RegisterElements(registry);
            formView.RegisterElements(registry);
            registry.RegisterInputElement(view.ConfirmationElement);
            presenter.NotificationRaised += (s, e) => notifications.AddRange(e.Notification.NotificationMessages);
            formPresenter.NotificationRaised += (s, e) => notifications.AddRange(e.Notification.NotificationMessages);
        }

        public void Dispose()
        {
            // Removes this instance's handler from the shared EventAggregator, so a later test's
            // selection events do not reach a disposed presenter.
            EventAggregator.Instance.Unsubscribe<AdditionalFunctionsSelected>(presenter.HandleAdditionalFunctionsSelection);
            filterer.Unsubscribe();
        }

        [Fact]
        public void RaisingTheMinimumStartsPerHourRemovesStartersThatCannotDoThem()
        {
            // Two copies of a listed starter: one that is thermally unlimited, one whose load at a
            // heavy start (long starting time) is 50 % at one start per hour.
            filterer.Model.LoadMomentOfInertia = 6;
            var model = filterer.Starters[0].Starter.Model;
            // The thermal load of an unchanged copy, divisor 1, at one start per hour under the
            // heavy inertia set above.
            var load = new ThermalValidator(new ThermalDllInvoker()).ThermalLoadPercentage(Copy(model, "WEAK", 1), filterer.Model, 1);
            // Dividing the capacity by 50 / load scales the weak copy's load to 50 %. For example,
            // a load of 20 gives a divisor of 2.5. SetCatalogue lists only these two copies.
            filterer.SetCatalogue(new[] { Copy(model, "STRONG", 1e-6), Copy(model, "WEAK", 50 / load) });
            Update("SelectionTab.NumOfStarts", "1");
            var weak = Listed().Single(s => s.IdElement.Value == "WEAK").MaxNumStartsPerHour.Value;
            // At one start per hour, the weak starter's maximum starts per hour lies between 1 and
            // 99.
            Assert.InRange(weak, 1, 99);

            // One start more than the weak copy can manage; the model takes the value, and only
            // STRONG stays listed.
            Update("SelectionTab.NumOfStarts", (weak + 1).ToString());

            Assert.Equal(weak + 1, filterer.Model.StartsPerHour);
            Assert.Equal("STRONG", Assert.Single(Listed()).IdElement.Value);
        }

        /// <summary>
        /// Zero starts per hour and an on period of 101 % are both refused. The model keeps 10 and
        /// 0.5 from Model(), and the one notification names the presenter's matching description
        /// property.
        /// </summary>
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
            // A starter with at least two control supply voltages, so that index 1 exists.
            var starter = filterer.Starters.Select(s => s.Starter).First(s => s.ControlSupplyVoltages.Count > 1);
            var changed = 0;
            presenter.SelectionChanged += (s, e) => changed++;

            Update("SelectionTab.SelectedStarterId", starter.Model);
            var controlSupply = starter.ControlSupplyVoltages[1].Key;
            Update("SelectionTab.ControlSupplyVoltage", controlSupply);

            // The expected number fills the '*' places in order, with the control supply key, then
            // the first terminal type key, then the first main voltage key.
            var expected = Fill(starter.ArticleNumber, controlSupply + FirstKey(starter.TerminalTypes) + FirstKey(starter.MainVoltages));
            Assert.Equal(expected, presenter.FinalMLFB);
            Assert.Equal(expected, Get<TextInputElement>("SelectionTab.FinalArticleNumber").Value);
            // One SelectionChanged for selecting the starter and one for changing the control
            // supply.
            Assert.Equal(2, changed);
            // Series 3 has a point at x 360, which is one cycle at the model's 10 starts per hour
            // (3600 s / 10).
            Assert.Contains(Get<ChartElement>("SelectionTab.SoftStartCycleChart").Value, p => p.SerieId == 3 && Math.Abs(p.XValue - 360) < 1e-9);
        }

        [Fact]
        public void TheArticleNumberTakesTheMainVoltageRangeOfTheSupply()
        {
            // The supply voltage is set before the starter is selected, so the chosen main voltage
            // option must be the one covering 690 V.
            filterer.Model.Supply.Voltage = 690;
            var starter = filterer.Starters.Select(s => s.Starter).First(s => s.MainVoltages.Count > 1);

            Update("SelectionTab.SelectedStarterId", starter.Model);

            Assert.Equal("400-690 V", starter.MainVoltages.Single(o => o.Key == Get<ListInputElement>("SelectionTab.RatedOperationalVoltage").Value).Value);
        }

        [Fact]
        public void TheFormChecksTheRampDownTimeAndCancelRestoresTheChoice()
        {
            Update("SelectionTab.OpenAdditionalFunctions", "");
            Update("AdditionalFunctions.StoppingMode", StoppingMode.SoftStop.ToString());
            Assert.True(Get<NumericInputElement>("AdditionalFunctions.StoppingTime").IsVisible);
            Update("AdditionalFunctions.StoppingTime", "-3");
            // A negative stopping time must block OK: the form stays open, OK stays false, and the
            // notification names RampDownTime_Description.
            Update("AdditionalFunctions.OkButton", true);

            Assert.True(formPresenter.IsOpen);
            Assert.False(Get<BooleanInputElement>("AdditionalFunctions.OkButton").Value);
            Assert.Equal(nameof(AdditionalFunctionsFormPresenter.RampDownTime_Description), notifications.Last().FieldId);

            // Cancel closes the form and brings back Coasting, the stopping mode from before the
            // form was opened.
            Update("AdditionalFunctions.CancelButton", true);

            Assert.False(formPresenter.IsOpen);
            Assert.Equal(StoppingMode.Coasting, filterer.AdditionalFunctions.StoppingMode);
            Assert.Equal(StoppingMode.Coasting.ToString(), Get<ListInputElement>("AdditionalFunctions.StoppingMode").Value);
        }

        [Fact]
        public void AResetWhileTheFormIsOpenShowsTheResetChoiceThere()
        {
            Update("SelectionTab.OpenAdditionalFunctions", "");
            Update("AdditionalFunctions.IntegratedDisplay", true);
            Update("AdditionalFunctions.OkButton", true);
            // The form is opened again after IntegratedDisplay was confirmed, so the reset below
            // happens while the form is open.
            Update("SelectionTab.OpenAdditionalFunctions", "");

            presenter.ResetAdditionalFunctions("false");
            Assert.False(Get<BooleanInputElement>("AdditionalFunctions.IntegratedDisplay").Value);
            // Pressing OK after the reset must not bring back the integrated display that was
            // confirmed earlier.
            Update("AdditionalFunctions.OkButton", true);

            Assert.False(filterer.AdditionalFunctions.IntegratedDisplay);
        }

        [Fact]
        public void ChoosingNoSafetyLevelDropsTheSafetyFunctionality()
        {
            Update("SelectionTab.OpenAdditionalFunctions", "");
            Update("AdditionalFunctions.SafetyFunctionality", true);
            // Choosing no safety level must untick the safety functionality ticked just before.
            Update("AdditionalFunctions.SafetyLevel", SafetyLevel.Without.ToString());

            Assert.False(Get<BooleanInputElement>("AdditionalFunctions.SafetyFunctionality").Value);
        }

        [Fact]
        public void OrderNeedsASelectedStarterAndGivesTheServiceTheAddressOfItsArticleNumber()
        {
            Update("SoftStarterDetails.Order", "");
            // A yes answer with no starter selected orders nothing and raises the
            // select-a-soft-starter notification.
            Update("ConfirmationElement", true);
            Assert.Empty(orders);
            Assert.Equal(NotificationMessage.SelectASoftStarterErrorNotificationId, notifications.Last().NotificationId);

            Update("SelectionTab.SelectedStarterId", filterer.Starters[0].Starter.Model);
            Update("SoftStarterDetails.Order", "");
            Update("ConfirmationElement", true);

            // The address is OrderUrl with the article number in place 0 and the language key in
            // place 1, both escaped as URI data strings.
            var expected = string.Format(settings.OrderUrl, Uri.EscapeDataString(presenter.FinalMLFB), Uri.EscapeDataString(settings.ActiveUILanguage.Key));
            Assert.Equal(expected, Assert.Single(orders));
        }

        [Fact]
        public void TheOrderListTakesEachArticleNumberOnce()
        {
            Assert.True(presenter.AddToOrderList("3RW-TEST-1"));
            // A second add of the same number returns false, so the list holds it once.
            Assert.False(presenter.AddToOrderList("3RW-TEST-1"));
            Assert.True(presenter.AddToOrderList("3RW-TEST-2"));
            Assert.True(presenter.RemoveFromOrderList("3RW-TEST-1"));

            Assert.Equal(new[] { "3RW-TEST-2" }, presenter.OrderList);
        }

        private List<SoftStarterElement> Listed() => Get<StarterCollection>("SelectionTab.SoftStarters").Value;

        /// <summary>
        /// A missing id throws KeyNotFoundException, and an element of another type throws
        /// InvalidCastException.
        /// </summary>
        private T Get<T>(string id) where T : InputElementBase => (T)elements[id];

        /// <summary>
        /// Takes strings or bools, as each element expects.
        /// </summary>
        private void Update(string id, object value) => elements[id].UpdateValue(value);

        // A catalogue starter under another id, with its thermal capacity divided by the factor.
        private SoftStarter Copy(string model, string id, double capacityDivisor)
        {
            // Looks up the catalogue starter by model in the repository at SoftStarterDbPath, then
            // renames it to the given id.
            var starter = new SoftStarterRepository(settings.SoftStarterDbPath, false).GetByModel(model);
            starter.Model = id;
            starter.ThermalCapacity /= capacityDivisor;
            return starter;
        }

        /// <summary>
        /// With no options the place gets no character, and Fill moves its next character into that
        /// '*'.
        /// </summary>
        private static string FirstKey(IList<KeyValuePair<string, string>> options) => options.Count == 0 ? string.Empty : options[0].Key;

        // The article number with its '*' places filled, left to right, by the code characters.
        private static string Fill(string articleNumber, string codes)
        {
            // The counter advances only when a '*' is replaced, and extra '*' places stay when the
            // codes run out: "3RW*-*" with "A" gives "3RW A-*" without the space.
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
            // RatedTorque 72 matches 11 kW at 1460 rpm: 11000 / (2π × 1460 / 60) ≈ 71.9.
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

        /// <summary>
        /// Stores each registered element by its Id; a later element with the same id replaces the
        /// earlier one.
        /// </summary>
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
            /// <summary>
            /// Values are kept as objects, not JSON; GetKey returns null when the key is missing or
            /// its value is not a T.
            /// </summary>
            public T GetKey<T>(string key) where T : class => values.TryGetValue(key, out var v) ? v as T : null;
        }
    }
}
