/*
 * Drives the data tab, graph tab and data quality presenters as a user would, by setting virtual
 * input elements by id and reading back the model, the texts shown, the charts and the
 * notifications. The fixture acts as the application controller, answering commands with handlers
 * that use the real motor catalogue, and as the registry that collects every element the virtual
 * views register. After each calculation of the model, the graph tab is refreshed and the data
 * quality model is updated. Dispose unsubscribes the presenters from the shared event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.View.ViewModel;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// The data tab, graph tab and data-quality presenters driven through their virtual views by
    /// element id, with the real motor catalogue, wired as StsEngine does.
    /// </summary>
    [Collection(DataTabCollection.Name)]
    public sealed class DataTabTests : IDisposable, IApplicationController, IInputElementRegistry
    {
        /// <summary>
        /// Id prefixes for the supply, motor and load elements of the data tab; graph tab ids are
        /// written out in full.
        /// </summary>
        private const MetricSystem SI = MetricSystem.SI;
        private const string S = "DataTab.Supply.";
        private const string M = "DataTab.Motor.";
        private const string L = "DataTab.Load.";

        /// <summary>
        /// Filled by RegisterInputElement, keyed by element id.
        /// </summary>
        private readonly Dictionary<string, InputElementBase> elements = new Dictionary<string, InputElementBase>();
        /// <summary>
        /// One handler per command data type; Execute looks the handler up by the type of its
        /// argument.
        /// </summary>
        private readonly Dictionary<Type, Delegate> commands = new Dictionary<Type, Delegate>();
        /// <summary>
        /// Every message of every notification raised by any view, in order, so tests read the
        /// latest with Last().
        /// </summary>
        private readonly List<NotificationMessage> notifications = new List<NotificationMessage>();
        private readonly NotificationElement notificationElement = new NotificationElement();
        /// <summary>
        /// Motors come from the catalogue file embedded in the application; automatic selection,
        /// frequency double lookup and manual selection use it.
        /// </summary>
        private readonly SiemensMotorRepository motors = new SiemensMotorRepository("STS_3RW.DBFiles.Motor.dbf", false);
        private readonly CalculationModel model = new CalculationModel(SI);
        private readonly DataTabPresenter dataTab;
        private readonly GraphTabPresenter graphTab;
        private readonly DataQualityPresenter quality;
        /// <summary>
        /// The load the selection command hands back; a test sets it before pressing the select
        /// button.
        /// </summary>
        private Load pickedLoad;

        public DataTabTests()
        {
            Add<SelectMotorAutomaticCommandData>(new SelectMotorAutomaticCommand(motors, new MockCustomMotorRepository()).Execute);
            Add<FindFrequencyDoubleCommandData>(new FindFrequencyDoubleCommand(motors).Execute);
            // Manual selection always answers with the last catalogue motor for SI, 400, 50 and 2,
            // which the selection test compares against.
            Add<SelectMotorManualCommandData>(d => d.MotorSelected(motors.GetMotors(SI, 400, 50, 2).Last()));
            Add<SelectLoadCommandData>(d => d.LoadSelected(pickedLoad));

            // The presenters below cast by index, so the order of this array matters.
            var views = new IVirtualUI[] { new DataQualityControlVirtual(), new DataTabControlVirtual(), new GraphTabControlVirtual() };
            quality = new DataQualityPresenter((DataQualityControlVirtual)views[0], model.Supply, new DataQualityModel(SI));
            // The fixture is passed as the application controller, so the presenter's commands
            // reach Execute; the tab starts with an empty motor.
            dataTab = new DataTabPresenter(this, (DataTabControlVirtual)views[1], model, Motor.EmptyMotor(SI), false);
            graphTab = new GraphTabPresenter((GraphTabControlVirtual)views[2], model);
            // Subscribed in this order, the graph tab is refreshed before the data quality details
            // are published.
            model.CalculationHappened += Refresh;
            model.CalculationHappened += model.PublishSimulationDetailsForDataQuality;
            foreach (var view in views)
            {
                // Registration follows presenter construction, so every element id is already in
                // elements when the first test sets a value.
                view.RegisterElements(this);
                view.NotificationRaised += notificationElement.OnNotificationRaised;
                view.NotificationRaised += (s, e) => notifications.AddRange(e.Notification.NotificationMessages);
            }
        }

        public void Dispose()
        {
            var events = EventAggregator.Instance;
            // EventAggregator.Instance outlives this fixture, so each handler is removed here;
            // otherwise the presenters of earlier tests would keep reacting to later events.
            events.Unsubscribe<ItemDeleted<Motor>>(dataTab.HandleMotorDelete);
            events.Unsubscribe<ItemUpdated<Motor>>(dataTab.HandleMotorUpdate);
            events.Unsubscribe<FrequencyDoubleQueried>(dataTab.HandleFrequencyDoubleQueried);
            events.Unsubscribe<ItemDeleted<Load>>(dataTab.HandleLoadDelete);
            events.Unsubscribe<ItemUpdated<Load>>(dataTab.HandleLoadUpdate);
            events.Unsubscribe<MotorSelected>(quality.HandleMotorSelection);
            events.Unsubscribe<SelectedLoadChanged>(quality.HandleLoadChange);
            events.Unsubscribe<SimulationHappened>(quality.HandleSimulationHappened);
            // Disposes the notification element, which shows notifications after its timer.
            notificationElement.Dispose();
        }

        [Fact]
        public void SupplyAndSiteGoIntoTheModel()
        {
            Set(S + "VoltageElement", "690");
            Set("DataTab.Environment.TemperatureElement", "50");
            Set("DataTab.Environment.AltitudeElement", "2000");
            Set(S + "ITNetwork", true);

            var site = model.EnvironmentalCondition;
            Assert.Equal((690.0, 50.0, 2000.0, true), (model.Supply.Voltage, site.Temperature, site.Altitude, model.Supply.IsITNetwork));
            // The unit comes from the SI model the fixture is built with.
            Assert.Equal("°C", Element<string>("DataTab.Environment.TemperatureElement").Unit);
        }

        [Fact]
        public void RatedCurrentPolesAndServiceFactorChooseTheMotor()
        {
            Set(M + "AutoSelectionViaRatedCurrent", true);
            // Automatic selection by current turns the rated power field off.
            Assert.False(Element<string>(M + "RatedPowerElement").IsEnabled);

            Set(M + "NumberOfPolesElement", "6");
            Set(M + "RatedCurrentElement", "100");
            // Formatted with ToDisplayString so the separator matches what the field parses.
            Set(M + "UsedServiceFactorElement", 1.15.ToDisplayString(2));

            Assert.Equal((6, 1.15, true), (model.Motor.NumberOfPoles, model.Motor.ServiceFactor, model.Motor.RatedCurrent >= 100));

            // No 6-pole motor draws 100 A at 60 Hz; back at 50 Hz the requested current chooses again.
            Set(S + "FrequencyElement", "60");
            // Read before the frequency is set back, since the second change chooses a motor
            // again.
            var isEmptyAt60Hz = model.Motor.IsEmpty;
            Set(S + "FrequencyElement", "50");
            Assert.Equal((true, false), (isEmptyAt60Hz, model.Motor.IsEmpty));

            // The motor picked in the selection form replaces the automatic choice.
            Set(M + "AdvancedOptions", "");
            Assert.Equal(motors.GetMotors(SI, 400, 50, 2).Last().OrderNo, model.Motor.OrderNo);
        }

        [Fact]
        public void FrequencyChangeTakesTheFrequencyDoubleOfTheMotor()
        {
            Set(M + "RatedPowerElement", "15");
            // Looked up before the frequency change, from the motor that power 15 selected.
            var expected = motors.FindFrequencyDouble(model.Motor);

            Set(S + "FrequencyElement", "60");

            // Wound for the supply voltage, as the catalogue gives its motors.
            Assert.Equal((60.0, 400.0, expected.OrderNo), (model.Motor.Frequency, model.Motor.Voltage, model.Motor.OrderNo));

            // The double is the request now: a new voltage keeps the motor's size.
            Set(S + "VoltageElement", "415");
            // The voltage change keeps the same order number.
            Assert.Equal(expected.OrderNo, model.Motor.OrderNo);
        }

        [Theory]
        [InlineData(M + "RatedPowerElement", "100000", nameof(DataTabPresenter.RatedPower_Description))]
        [InlineData(L + "LoadShaftElement", "-1", nameof(DataTabPresenter.ModelPropertyDescription_MomentOfInertiaLoad))]
        [InlineData("GraphTab.StartingTime", "1000", nameof(GraphTabPresenter.ApplicationParameters_StartingTime_Description))]
        [InlineData("GraphTab.RelStartingCurrent", "0.5", nameof(GraphTabPresenter.ModelPropertyDescription_RelativeStartingCurrent))]
        public void InvalidInputRaisesANotificationForItsFieldAndShowsTheModelValueAgain(string id, string value, string fieldId)
        {
            // Taken before the invalid input, to show that the field returns to the model's value
            // afterwards.
            var shown = Text(id);

            Set(id, value);

            // The last notification must be an error on this field's description id, and the text
            // must be unchanged.
            Assert.Equal((NotificationType.Error, fieldId, shown), (notifications.Last().Type, notifications.Last().FieldId, Text(id)));
            // The notification element shows it after its timer, on the element's id.
            var watch = Stopwatch.StartNew();
            // Polls every 50 ms for at most five seconds, waiting for the element's timer.
            while (notificationElement.Value == null && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
            }

            Assert.Equal(id, notificationElement.Value?.FieldId);
        }

        [Fact]
        public void LoadTypeAndCustomLoadsGoIntoTheModel()
        {
            var pump = Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Pump);
            // The load type list uses the load's Id as its key.
            Set(L + "LoadTypeElement", pump.Id.ToString());
            Assert.Equal((LoadType.Pump, pump.DisplayName), (model.Load.LoadType, Text(L + "LoadLabelElement")));

            // A custom curve with CurvePointCount zero points; only the torque at rated speed
            // carries a value.
            pickedLoad = new Load { Designation = "Belt", CurveType = LoadCurveType.Custom, AbsTorqueAtRatedSpeed = 40, CurvePoints = new double[Load.CurvePointCount] };
            Set(L + "LoadSelectButton", "");

            Assert.Equal(("Belt", 40.0.ToDisplayString(1), false), (model.Load.Designation, Text(L + "TorqueAtRatedSpeedElement"), Element<string>(L + "TorqueAtRatedSpeedElement").IsEnabled));
            // The picked load is added to the load type options under its own id.
            Assert.Contains(dataTab.LoadTypeOptions, o => o.Key == pickedLoad.Id.ToString());
            // The load chart holds a single series, with one point per curve point.
            Assert.Equal(Load.CurvePointCount, Chart(L + "LoadTorqueChartElement").Count(p => p.SerieId == 0));
        }

        [Fact]
        public void LoadTorqueInertiaAndItsEstimationGoIntoTheModel()
        {
            Set(M + "RatedPowerElement", "10");
            // With no estimator, the inertia typed in is taken as given.
            Set(L + "EstimationMethodElement", nameof(MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator));
            Set(L + "LoadShaftElement", 0.5.ToDisplayString(1));
            Set(L + "TorqueAtRatedSpeedElement", "30");
            Assert.Equal((0.5, 30.0), (model.LoadMomentOfInertia, model.LoadTorqueAtRatedSpeed));

            Set(L + "EstimationMethodElement", nameof(MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime));
            Set(L + "StartingMethodElement", nameof(StartingTimeType.SD));
            Set(L + "StartingTimeElement", "3");

            Assert.Equal((3.0, StartingTimeType.SD, true), (model.MeasuredStartingTime, model.MeasuredStartingType, Element<string>(L + "StartingTimeElement").IsVisible));
            // With a known starting time, the inertia field is disabled and shows the estimated
            // value to four decimals.
            Assert.Equal((model.LoadMomentOfInertia.ToDisplayString(4), false), (Text(L + "LoadShaftElement"), Element<string>(L + "LoadShaftElement").IsEnabled));
        }

        [Fact]
        public void LoadClassAndStartingCurrentLimitGoIntoTheModel()
        {
            Set(L + "simulationBasedOnLoadClass", true);
            Set(L + "LoadClassTypeElement", nameof(ReducedOverLoadClassType.Heavy));
            // Taken as the relative starting current limit in the model; the load label shows the
            // class description.
            Set(L + "RelStartingCurrentElement", 3.0.ToDisplayString(1));

            Assert.Equal((true, ReducedOverLoadClassType.Heavy, 3.0), (model.IsSimulationBasedOnLoadClass, model.LoadClass, model.RelStartingCurrentLimit));
            Assert.Equal(LocalizationHelper.GetDescription(ReducedOverLoadClassType.Heavy), Text(L + "LoadLabelElement"));
        }

        [Fact]
        public void ApplicationParametersDriveTheSoftStartAndItsCharts()
        {
            Set(M + "RatedPowerElement", "10");
            var motor = model.Motor;
            Set("GraphTab.StartingVoltage", "50");
            Set("GraphTab.StartingTime", "5");
            // Half the voltage gives a quarter of the motor's starting torque, which matches the
            // square-root rule of IsStartingTorqueReachable run in reverse.
            Assert.Equal((0.5, 5.0, (motor.RelStartingTorque * 0.25).ToDisplayString(2)), (model.StartingVoltage, model.RampTime, Text("GraphTab.RelStartingTorque")));

            Set("GraphTab.RealStartingTime", "8");
            // A range rather than equality, because the ramp found for 8 seconds gives a real
            // starting time only near it.
            Assert.InRange(model.RealStartingTime, 7.5, 8.5);

            Set("GraphTab.IsCurrentLimiting", true);
            // The limit is typed after current limiting is on, at 4 times the rated current.
            Set("GraphTab.RelStartingCurrent", 4.0.ToDisplayString(2));
            Assert.Equal((4.0, (4 * motor.RatedCurrent).ToDisplayString(1)), (model.CurrentLimit, Text("GraphTab.AbsStartingCurrent")));
            // Three torque series (soft start, direct-on-line, load) and two current series, as
            // DrawCharts adds them.
            Assert.Equal(3, Chart("GraphTab.TorqueChart").Select(p => p.SerieId).Distinct().Count());
            Assert.Equal(2, Chart("GraphTab.CurrentChart").Select(p => p.SerieId).Distinct().Count());
        }

        [Fact]
        public void DataQualityFollowsMotorLoadAndSimulation()
        {
            // Without a motor, the motor quality is 0.
            Assert.Equal(0, Quality("DataQuality.Motor").Percentage);

            Set(M + "RatedPowerElement", "10");
            Set(L + "EstimationMethodElement", nameof(MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime));

            var motorQuality = Quality("DataQuality.Motor");
            Assert.Equal(("Excellent", 100, 80), (motorQuality.Grade, motorQuality.Percentage, Quality("DataQuality.MomentOfInertia").Percentage));
            // The total element shows the model's total quality, with three summary entries.
            Assert.Equal((quality.Model.TotalQuality, 3), (Quality("DataQuality.Total").Percentage, Quality("DataQuality.Total").Summary.Length));
            Assert.Contains(LocalizationHelper.GetString("DataQuality_Tip_CreateCustomLoad"), Quality("DataQuality.Load").Tips);
        }

        /// <summary>
        /// A type without a handler makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public void Execute<T>(T commandData) => ((Action<T>)commands[typeof(T)])(commandData);

        /// <summary>
        /// A later element with the same id replaces the earlier one.
        /// </summary>
        public void RegisterInputElement(InputElementBase element) => elements[element.Id] = element;

        private void Add<T>(Action<T> command) => commands[typeof(T)] = command;

        private void Refresh(object sender, EventArgs e) => graphTab.RefreshView();

        /// <summary>
        /// UpdateValue stands for user input, so the element's change handlers run and reach the
        /// presenters.
        /// </summary>
        private void Set(string id, object value) => elements[id].UpdateValue(value);

        /// <summary>
        /// The cast throws if the element with this id holds another value type.
        /// </summary>
        private InputElement<T> Element<T>(string id) => (InputElement<T>)elements[id];

        private string Text(string id) => Element<string>(id).Value;

        private QualityValue Quality(string id) => Element<QualityValue>(id).Value;

        private List<ChartSeriePoint> Chart(string id) => ((ChartElement)elements[id]).Value;
    }

    /// <summary>
    /// Runs alone: the presenters share EventAggregator.Instance with the engine tests.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DataTabCollection
    {
        /// <summary>
        /// The collection name; DisableParallelization keeps these tests from running beside others
        /// that use the same event aggregator.
        /// </summary>
        public const string Name = "Data tab";
    }
}
