/*
 * Backs a data tab with UI-independent input elements, one per field of the environment and
 * supply, motor and load sections, and exposes their values to a presenter as string and bool
 * properties. The constructor builds every element up front with InputElementBuilder. Each
 * editable element gets an update action that calls back into Presenter, which is read only when
 * the action runs. The presenter is expected to call the Init and Update methods to fill units and
 * item lists, then set values through the properties, and to rebuild charts with a Clear call
 * followed by AddDataPoint calls. RegisterElements hands every element to a registry, and
 * notifications from the presenter are re-raised through NotificationRaised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    public class DataTabControlVirtual :IDataTabControl, IVirtualUI
    {
        #region members
        /// <summary>
        /// Read-only one-series chart of the selected motor's torque over speed, rebuilt by
        /// ClearMotorTorqueCurve followed by AddDataPointToMotorTorqueCurve.
        /// </summary>
        private ChartElement selectedMotorTorqueChart;

        /// <summary>
        /// Read-only one-series chart of the selected motor's current over speed, filled the same
        /// way as the torque chart.
        /// </summary>
        private ChartElement selectedMotorCurrentChart;
        
        private TextInputElement sectionHeaderElement;

        private DataTabPresenter presenter;

        private ListInputElement temperatureElement;

        private ListInputElement altitudeElement;

        private ListInputElement voltageElement;

        private ListInputElement frequencyElement;

        private BooleanInputElement ITNetworkElement;

        private TextInputElement motorSectionHeaderElement;

        private TextInputElement motorLabelElement;

        private TextInputElement advancedOptionsButtonElement;

        private BooleanInputElement autoSelectionViaRatedCurrentElement;

        private BooleanInputElement simulationBasedOnLoadClassElement;

        private ListInputElement numberOfPolesElement;

        private NumericInputElement ratedPowerElement;

        private NumericInputElement ratedCurrentElement;

        private ListInputElement usedServiceFactorElement;

        private NumericInputElement actualRatedPowerElement;

        private NumericInputElement actualRatedTorqueElement;

        private NumericInputElement actualRelBreakDownTorqueElement;

        private NumericInputElement actualRelPullupTorqueElement;

        private NumericInputElement actualRatedCurrentElement;

        private ListInputElement loadTypeElement;

        private ListInputElement LoadClassTypeElement;

        private ListInputElement RelStartingCurrentLimitList;

        /// <summary>
        /// Read-only text written by the LoadType setter, and by the SelectedLoadClass setter when
        /// simulation is based on load class; it shows either the chosen entry's text or a
        /// localized "nothing selected" message.
        /// </summary>
        private TextInputElement loadLabelElement;

        private TextInputElement advancedLoadOptionsButtonElement;

        private TextInputElement customLoadButtonElement;

        private TextInputElement momentOfInertiaElement;

        private NumericInputElement loadShaftElement;

        private NumericInputElement torqueAtRatedSpeedElement;

        private ListInputElement estimationMethodElement;

        private NumericInputElement startingTimeElement;

        private ListInputElement startingMethodElement;

        private TextInputElement loadSectionHeaderElement;

        /// <summary>
        /// Read-only chart with two series: series 0 is the load torque curve and series 1 a flat
        /// companion line added point by point alongside it.
        /// </summary>
        private ChartElement loadTorqueChartElement;

        private TextInputElement environmentalConditionsHeaderElement;

        private TextInputElement supplyHeaderElement;

        /// <summary>
        /// Carries presenter notifications outward so that hosts of this view need not subscribe to
        /// the presenter directly.
        /// </summary>
        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        #endregion

        #region Properties

        /// <summary>
        /// The presenter receives every element update action and is the source of forwarded
        /// notifications.
        /// </summary>
        public DataTabPresenter Presenter
        {
            get => presenter;
            // Unhooks the previous presenter first, so a replaced presenter no longer forwards
            // notifications. The new value is subscribed to immediately and so must not be null.
            set
            {
                if (presenter != null)
                {
                    presenter.NotificationRaised -= PresenterOnNotificationRaised;
                }

                presenter = value;
                presenter.NotificationRaised += PresenterOnNotificationRaised;
            }
        }

        /// <summary>
        /// Passes the original sender through unchanged, so subscribers see the presenter as
        /// sender, not this view.
        /// </summary>
        private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            NotificationRaised?.Invoke(sender, args);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Builds all elements before any presenter exists; the update-action lambdas only read
        /// Presenter when they fire, so Presenter must be assigned before any element reports a
        /// change.
        /// </summary>
        public DataTabControlVirtual()
        {
            InitializeEnvSupplyElements();
            InitializeMotorElements();
            InitializeLoadElements();
        }

        #region Environment & Supply

        /// <summary>
        /// Creates three read-only section headers and five editable environment and supply inputs,
        /// each forwarding its change to the matching presenter method.
        /// </summary>
        private void InitializeEnvSupplyElements()
        {
            InputElementBuilder builder = new InputElementBuilder();
            sectionHeaderElement = (TextInputElement)builder.New("DataTab.SectionHeader", Localized("EnvironmentSupply_Description")).Readonly();
            environmentalConditionsHeaderElement = (TextInputElement)builder.New("DataTab.EnvironmentalConditionsHeader", Localized("EnvironmentalConditions_Description")).Readonly();
            supplyHeaderElement = (TextInputElement)builder.New("DataTab.SupplyHeader", Localized("Supply_Description")).Readonly();

            // List elements start without items or unit; InitTemperature, InitAltitude,
            // InitFrequency and InitVoltage supply them later.
            temperatureElement = (ListInputElement)builder.New("DataTab.Environment.TemperatureElement", Localized("Temperature_Description"))
                .WithTooltip(Localized("Maximum_Ambient_Temperature_ToolTip")).WithUpdateAction(() => Presenter.TemperatureValueChanged());

            altitudeElement = (ListInputElement)builder.New("DataTab.Environment.AltitudeElement", Localized("Altitude_Description"))
                .WithTooltip(Localized("Site_Altitude_ToolTip"))
                .WithUpdateAction(() => Presenter.AltitudeValueChanged());

            frequencyElement = (ListInputElement)builder.New("DataTab.Supply.FrequencyElement", Localized("Frequency_Description"))
                .WithTooltip(Localized("Frequency_ToolTip"))
                .WithUpdateAction(() => Presenter.FrequencyValueChanged());

            voltageElement = (ListInputElement)builder.New("DataTab.Supply.VoltageElement", Localized("Voltage_Description"))
                .WithTooltip(Localized("Reference_Voltage_ToolTip"))
                .WithUpdateAction(() => Presenter.VoltageValueChanged());

            ITNetworkElement = (BooleanInputElement)builder.New("DataTab.Supply.ITNetwork", Localized("ITNetwork_Description")).WithUpdateAction(() => Presenter.ITNetworkValueChanged());
        }

        /// <summary>
        /// Items are key/display-text pairs, and the Temperature property reads and writes the
        /// selected key. ToList copies the sequence, so later changes to the caller's enumerable do
        /// not reach the element.
        /// </summary>
        public void InitTemperature(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            temperatureElement.Unit = unit;
            temperatureElement.Items = values.ToList();
        }

        public void InitAltitude(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            altitudeElement.Unit = unit;
            altitudeElement.Items = values.ToList();
        }

        public string Temperature
        {
            get => temperatureElement.Value;
            set => temperatureElement.Value = value;
        }

        public string Altitude
        {
            get => altitudeElement.Value;
            set => altitudeElement.Value = value;
        }

        public void InitFrequency(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            frequencyElement.Unit = unit;
            frequencyElement.Items = values.ToList();
        }

        public void InitVoltage(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            voltageElement.Unit = unit;
            voltageElement.Items = values.ToList();
        }

        public string Frequency
        {
            get => frequencyElement.Value;
            set => frequencyElement.Value = value;
        }

        public string Voltage
        {
            get => voltageElement.Value;
            set => voltageElement.Value = value;
        }

        public bool IsITNetwork
        {
            get => ITNetworkElement.Value;
            set => ITNetworkElement.Value = value;
        }

        #endregion

        #region Motor

        /// <summary>
        /// Creates the two read-only motor charts, the editable motor selection inputs and the
        /// read-only "SelectedMotor." outputs that show data of the motor actually chosen.
        /// </summary>
        private void InitializeMotorElements()
        {

            InputElementBuilder builder = new InputElementBuilder();

            // WithSeriesCount(1) matches the single series index 0 used by
            // AddDataPointToMotorTorqueCurve.
            selectedMotorTorqueChart = (ChartElement)builder.New("DataTab.SelectedMotorTorqueChart", Localized("GraphTab_TorqueOverSpeed_ChartTitle"))
                .WithTooltip(Localized("Motor_Torque_Curve_ToolTip")).WithSeriesCount(1)
                .WithXLabel(Localized("Speed_AxisTitle")).WithYLabel(Localized("Torque_AxisTitle")).Readonly();

            selectedMotorCurrentChart = (ChartElement)builder.New("DataTab.SelectedMotorCurrentChart", Localized("GraphTab_CurrentOverSpeed_ChartTitle"))
                .WithTooltip(Localized("Motor_Torque_Curve_ToolTip")).WithSeriesCount(1)
                .WithXLabel(Localized("Speed_AxisTitle")).WithYLabel(Localized("Current_AxisTitle")).Readonly();

            motorSectionHeaderElement = (TextInputElement)builder.New("DataTab.Motor.SectionHeader", Localized("MotorData_Description")).Readonly();

            motorLabelElement = (TextInputElement)builder.New("DataTab.Motor.MotorLabelElement", Localized("Manufacturer_Description"))
                .WithUpdateAction(() => Presenter.VoltageValueChanged()).Readonly();
            
            // The caption is empty; the meaning of this checkbox is carried only by its tooltip.
            autoSelectionViaRatedCurrentElement = (BooleanInputElement)builder.New("DataTab.Motor.AutoSelectionViaRatedCurrent", "")
                .WithUpdateAction(() => Presenter.AutoSelectionTypeChecked()).WithTooltip(Localized("AutomaticMotorSelection_Description"));
            
            numberOfPolesElement = (ListInputElement)builder.New("DataTab.Motor.NumberOfPolesElement", Localized("NumberOfPoles_Description"))
                .WithUpdateAction(() => Presenter.NumberOfPolesValueChanged()).WithTooltip(Localized("Number_Of _Poles_ToolTip"));

            usedServiceFactorElement = (ListInputElement)builder.New("DataTab.Motor.UsedServiceFactorElement", Localized("MotorServiceFactor_Description"))
                .WithUpdateAction(() => Presenter.ServiceFactorValueChanged()).WithTooltip(Localized("Used_Motor_Service_Factor_ToolTip"));

            ratedCurrentElement = (NumericInputElement)builder.New("DataTab.Motor.RatedCurrentElement", Localized("RatedCurrent_Description"))
                .WithUpdateAction(() => Presenter.RatedCurrentValueChanged()).WithTooltip(Localized("Rated_Current_ToolTip"));

            ratedPowerElement = (NumericInputElement)builder.New("DataTab.Motor.RatedPowerElement", Localized("RatedPower_Description"))
                .WithUpdateAction(() => Presenter.RatedPowerValueChanged()).WithTooltip(Localized("Rated_Power_ToolTip"));

            // These read-only outputs reuse the captions of the editable rated inputs but are
            // separate elements, written only through the Actual* properties.
            actualRatedPowerElement = (NumericInputElement)builder.New("SelectedMotor.RatedPowerElement", Localized("RatedPower_Description")).Readonly();

            actualRatedCurrentElement = (NumericInputElement)builder.New("SelectedMotor.RatedCurrentElement", Localized("RatedCurrent_Description")).Readonly();

            actualRatedTorqueElement = (NumericInputElement)builder.New("SelectedMotor.RatedTorqueElement", Localized("RatedTorque_Description")).Readonly();

            actualRelBreakDownTorqueElement = (NumericInputElement)builder.New("SelectedMotor.RelBreakDownTorqueElement", Localized("RelativeBreakdownTorque_Description")).Readonly();

            actualRelPullupTorqueElement = (NumericInputElement)builder.New("SelectedMotor.RelPullupTorqueElement", Localized("ModelPropertyDescription_RelativePullUpTorque")).Readonly();

            advancedOptionsButtonElement = (TextInputElement)builder.New("DataTab.Motor.AdvancedOptions", Localized("MotorSection_AdvancedOptions_Description"))
                .WithUpdateAction(() => Presenter.SelectMotorClicked());
        }

        /// <summary>
        /// The requested and the actual rated current share one unit, so both elements are set
        /// together; InitRatedPower does the same for power.
        /// </summary>
        public void InitRatedCurrent(string unit)
        {
            ratedCurrentElement.Unit = unit;
            actualRatedCurrentElement.Unit = unit;
        }

        public void InitRatedPower(string unit)
        {
            ratedPowerElement.Unit = unit;
            actualRatedPowerElement.Unit = unit;
        }

        /// <summary>
        /// The unit text comes from localization rather than from the caller, so only the items
        /// vary.
        /// </summary>
        public void InitNumberOfPoles(IEnumerable<KeyValuePair<string, string>> values)
        {
            numberOfPolesElement.Unit = Localized("Poles_Text");
            numberOfPolesElement.Items = values.ToList();
        }

        /// <summary>
        /// Service factor is unitless, so the unit is set to an empty string.
        /// </summary>
        public void InitServiceFactor(IEnumerable<KeyValuePair<string, string>> values)
        {
            usedServiceFactorElement.Unit = "";
            usedServiceFactorElement.Items = values.ToList();
        }

        public string Manufacturer { get; set; }

        public string MotorLabel
        {
            get => motorLabelElement.Value;
            set => motorLabelElement.Value = value;
        }

        public string RatedCurrent
        {
            get => ratedCurrentElement.Value;
            set => ratedCurrentElement.Value = value;
        }

        public string RatedPower
        {
            get => ratedPowerElement.Value;
            set => ratedPowerElement.Value = value;
        }

        /// <summary>
        /// Rated current and rated power are mutually exclusive inputs: true enables only rated
        /// current, false enables only rated power, so exactly one of them is editable after every
        /// set.
        /// </summary>
        public bool IsAutoSelectionWrtRatedCurrent
        {
            get => autoSelectionViaRatedCurrentElement.Value;
            set
            {
                autoSelectionViaRatedCurrentElement.Value = value;
                ratedCurrentElement.IsEnabled = value;
                ratedPowerElement.IsEnabled = !value;
            }
        }


        public bool IsSimulationBasedOnLoadClass
        {
            // The setter here changes no other element, not even the load label.
            get => simulationBasedOnLoadClassElement.Value;
            set
            {
                simulationBasedOnLoadClassElement.Value = value;
            }
        }

        public string NumberOfPoles
        {
            get => numberOfPolesElement.Value;
            set => numberOfPolesElement.Value = value;
        }

        public string ServiceFactor
        {
            get => usedServiceFactorElement.Value;
            set => usedServiceFactorElement.Value = value;
        }

        public void ClearMotorTorqueCurve()
        {
            selectedMotorTorqueChart.ClearAndStart();
        }

        /// <summary>
        /// Always writes to series 0, the only series of the torque chart; call
        /// ClearMotorTorqueCurve first to start a fresh curve.
        /// </summary>
        public void AddDataPointToMotorTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue,
            string value = "")
        {
            selectedMotorTorqueChart.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        public void ClearMotorCurrentCurve()
        {
            selectedMotorCurrentChart.ClearAndStart();
        }

        public void AddDataPointToMotorCurrentCurve(double xValue, double yValue, bool showMarker, bool showValue,
            string value = "")
        {
            selectedMotorCurrentChart.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        public string ActualRatedCurrent
        {
            get => actualRatedCurrentElement.Value;
            set => actualRatedCurrentElement.Value = value;
        }

        public string ActualRatedPower
        {
            get => actualRatedPowerElement.Value;
            set => actualRatedPowerElement.Value = value;
        }

        /// <summary>
        /// Only the read-only actual torque element has a unit to set; there is no editable torque
        /// input in the motor section.
        /// </summary>
        public void InitRatedTorque(string unit)
        {
            actualRatedTorqueElement.Unit = unit;
        }

        public string ActualRatedTorque
        {
            get => actualRatedTorqueElement.Value;
            set => actualRatedTorqueElement.Value = value;
        }

        public string ActualRelBreakDownTorque
        {
            get => actualRelBreakDownTorqueElement.Value;
            set => actualRelBreakDownTorqueElement.Value = value;
        }

        public string ActualRelPullupTorque
        {
            get => actualRelPullupTorqueElement.Value;
            set => actualRelPullupTorqueElement.Value = value;
        }
        #endregion

        #region Load

        /// <summary>
        /// Creates the load section: header, buttons, load and load-class selectors,
        /// moment-of-inertia inputs, starting-time inputs and the two-series load torque chart.
        /// </summary>
        private void InitializeLoadElements()
        {
            InputElementBuilder builder = new InputElementBuilder();

            loadSectionHeaderElement = (TextInputElement)builder.New("DataTab.Load.SectionHeader", Localized("LoadData_Description")).Readonly();
            
            advancedLoadOptionsButtonElement = (TextInputElement)builder.New("DataTab.Load.AdvancedOptions", Localized("LoadSection_AdvancedOptions_Description"));

            // Editable text element used as a button; its update action opens the custom loads
            // handling in the presenter.
            customLoadButtonElement = (TextInputElement)builder.New("DataTab.Load.LoadSelectButton", Localized("LoadSelectButton_Text"))
                .WithUpdateAction(() => Presenter.CustomLoadsClicked());

            loadLabelElement = (TextInputElement)builder.New("DataTab.Load.LoadLabelElement", Localized("DataTabLoadType_Description")).Readonly();

            loadTypeElement = (ListInputElement)builder.New("DataTab.Load.LoadTypeElement", Localized("DataTabLoadType_Description"))
                .WithUpdateAction(() => Presenter.SelectedLoadChanged()).WithTooltip(Localized("Load_Curve_Type_ToolTip"));

            simulationBasedOnLoadClassElement = (BooleanInputElement)builder.New("DataTab.Load.simulationBasedOnLoadClass", "")
                .WithUpdateAction(() => Presenter.SimulationTypeChecked()).WithTooltip(Localized("Simulation_Type_ToolTip"));

            LoadClassTypeElement = (ListInputElement)builder.New("DataTab.Load.LoadClassTypeElement", Localized("DataTabLoadClass_Description"))
                .WithUpdateAction(() => Presenter.SelectedLoadClassChanged()).WithTooltip(Localized("Load_Class_Type_ToolTip"));

            RelStartingCurrentLimitList = (ListInputElement)builder.New("DataTab.Load.RelStartingCurrentElement", Localized("ApplicationParameters_RelativeStartingCurrent_Description"))
                .WithTooltip(Localized("Relative_Starting_Current_ToolTip"))
                .WithUpdateAction(() => Presenter.RelativeStartingCurrentValueChanged());

            momentOfInertiaElement = (TextInputElement)builder.New("DataTab.Load.MomentOfInertiaElement", Localized("MomentOfInertia_Description")).WithValue(" ").Readonly();

            loadShaftElement = (NumericInputElement)builder.New("DataTab.Load.LoadShaftElement", Localized("MomentOfInertiaLoadShaft_Description"))
                 .WithTooltip(Localized("Load_Shaft_ToolTip")).WithUpdateAction(() => Presenter.LoadMomentOfInertiaValueChanged());

            estimationMethodElement = (ListInputElement)builder.New("DataTab.Load.EstimationMethodElement", Localized("EstimationMethod_Description"))
                .WithTooltip(Localized("Estimation_Method_ToolTip"))
                .WithUpdateAction(() => Presenter.LoadMomentOfInertiaEstimatorTypeChanged());

            // The unit is fixed to seconds here, unlike the other numeric inputs whose units come
            // from Init calls.
            startingTimeElement = (NumericInputElement)builder.New("DataTab.Load.StartingTimeElement", Localized("StartingTime_Description"))
                .WithTooltip(Localized("Measured_Starting_Time_ToolTip")).WithUnit("s").WithUpdateAction(() => Presenter.StartingTimeValueChanged());

            // Item keys are the StartingTimeType names SD and DOL, which IsDOLStartingType
            // compares against; the same presenter method runs whichever of the two is chosen.
            startingMethodElement = (ListInputElement)builder.New("DataTab.Load.StartingMethodElement", Localized("StartingMethod_Description"))
                .WithUpdateAction(() => Presenter.StartingTypeDOLChecked())
                .WithItems(new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StartingTimeType.SD.ToString(), Localized("SD_Description")),
                    new KeyValuePair<string, string>(StartingTimeType.DOL.ToString(), Localized("DOL_Description"))
                });

            torqueAtRatedSpeedElement = (NumericInputElement)builder.New("DataTab.Load.TorqueAtRatedSpeedElement", Localized("LoadTorqueAtRatedSpeed_Description"))
                .WithTooltip(Localized("LoadTorqueAtRatedSpeed_ToolTip"))
                .WithUpdateAction(() => Presenter.LoadTorqueAtRatedSpeedValueChanged());

            // WithSeriesCount(2) matches the two series indices 0 and 1 written by
            // AddDataPointToLoadTorqueCurve.
            loadTorqueChartElement = (ChartElement)builder.New("DataTab.Load.LoadTorqueChartElement", Localized("LoadTorqueAtRatedSpeed_Description"))
                .WithTooltip(Localized("Load_Torque_Curve_ToolTip"))
                .WithSeriesCount(2)
                .WithXLabel(Localized("Speed_AxisTitle")).WithYLabel(Localized("Torque_AxisTitle")).Readonly();
        }

        /// <summary>
        /// Replaces the whole item list; a LoadType set afterwards must use a key from this new
        /// list.
        /// </summary>
        public void UpdateLoadTypeOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            loadTypeElement.Items = values.ToList();
        }

        /// <summary>
        /// Setting a load type also refreshes the load label, so UpdateLoadTypeOptions must have
        /// supplied a non-empty item list first.
        /// </summary>
        public string LoadType
        {
            get => loadTypeElement.Value;
            set
            {
                loadTypeElement.Value = value;
                // First throws InvalidOperationException when no item has the given key.
                var text = loadTypeElement.Items.First(s => s.Key == value).Value;
                // The first item acts as the "no load" placeholder, judged by display text: with
                // items ("0","None") and ("1","Fan"), value "1" shows "Fan" while value "0" shows
                // the localized no-load message.
                loadLabelElement.Value = text == loadTypeElement.Items[0].Value ? Localized("Load_NoLoadSelected_Description") : text;
            }
        }

        public void InitTorqueAtRatedSpeed(string unit)
        {
            torqueAtRatedSpeedElement.Unit = unit;
        }

        /// <summary>
        /// Builds items from every ReducedOverLoadClassType value: the key is the enum name and the
        /// text its localized description; the first enum value becomes the placeholder that
        /// SelectedLoadClass treats as "no class selected".
        /// </summary>
        public void InitLoadClassList()
        {
            // Each boxed enum value converts back through the nullable cast, so GetValueOrDefault
            // returns the value itself for the description lookup.
            LoadClassTypeElement.Items = Enum.GetValues(typeof(ReducedOverLoadClassType)).Cast<object>()
                .ToDictionary(c => c.ToString(), c => LocalizationHelper.GetDescription((c as ReducedOverLoadClassType?).GetValueOrDefault())).ToList();
        }

        /// <summary>
        /// Always stores the key, but rewrites the load label only while simulation is based on
        /// load class; set IsSimulationBasedOnLoadClass first if the label should follow the class.
        /// </summary>
        public string SelectedLoadClass
        {
            get => LoadClassTypeElement.Value;
            set
            {
                LoadClassTypeElement.Value = value;
                if (IsSimulationBasedOnLoadClass)
                {
                    // Like the LoadType setter, First throws if the key is not in the items filled
                    // by InitLoadClassList.
                    var text = LoadClassTypeElement.Items.First(s => s.Key == value).Value;
                    loadLabelElement.Value = text == LoadClassTypeElement.Items[0].Value ? Localized("Load_NoLoadClassSelected_Description") : text;
                }
            }
        }

        public string TorqueAtRatedSpeed
        {
            get => torqueAtRatedSpeedElement.Value;
            set => torqueAtRatedSpeedElement.Value = value;
        }

        /// <summary>
        /// The upper and lower limits pass straight through to the numeric element's MaximumValue
        /// and MinimumValue bounds.
        /// </summary>
        public double TorqueAtRatedSpeedUpperLimit
        {
            get => torqueAtRatedSpeedElement.MaximumValue;
            set => torqueAtRatedSpeedElement.MaximumValue = value;
        }

        public double TorqueAtRatedSpeedLowerLimit
        {
            get => torqueAtRatedSpeedElement.MinimumValue;
            set => torqueAtRatedSpeedElement.MinimumValue = value;
        }

        public bool TorqueAtRatedSpeedFieldEnabled
        {
            get => torqueAtRatedSpeedElement.IsEnabled;
            set => torqueAtRatedSpeedElement.IsEnabled = value;
        }

        public void InitMomentOfInertiaLoadShaft(string unit)
        {
            loadShaftElement.Unit = unit;
        }

        /// <summary>
        /// Backed by loadShaftElement, the editable load-shaft input; momentOfInertiaElement is a
        /// separate read-only caption element.
        /// </summary>
        public string MomentOfInertia
        {
            get => loadShaftElement.Value;
            set => loadShaftElement.Value = value;
        }

        public bool MomentOfInertiaFieldEnabled
        {
            get => loadShaftElement.IsEnabled;
            set => loadShaftElement.IsEnabled = value;
        }

        public void InitRelStartingCurrentLimitList(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            RelStartingCurrentLimitList.Unit = unit;
            RelStartingCurrentLimitList.Items = values.ToList();
        }

        public string RelStartingCurrentLimit
        {
            get => RelStartingCurrentLimitList.Value;
            set => RelStartingCurrentLimitList.Value = value;
        }

        /// <summary>
        /// Keeps each key but swaps its display text for a localized mobile label through
        /// ChangeValue.
        /// </summary>
        public void UpdateMomentOfInertiaEstimatorOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            estimationMethodElement.Items =  values.Select(ChangeValue).ToList();
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException when the key is not a MomentOfInertiaEstimatorType
        /// name; a valid name outside the three handled cases throws ArgumentOutOfRangeException,
        /// so one bad entry aborts the whole update.
        /// </summary>
        private KeyValuePair<string, string> ChangeValue(KeyValuePair<string, string> pair)
        {
            switch ((MomentOfInertiaEstimatorType)Enum.Parse(typeof(MomentOfInertiaEstimatorType), pair.Key))
            {
                case MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator:
                    return new KeyValuePair<string, string>(pair.Key, Localized("Mobile.MomentOfInertiaEstimatorType.None"));
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad:
                    return new KeyValuePair<string, string>(pair.Key, Localized("Mobile.MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownTypeOfLoad"));
                case MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime:
                    return new KeyValuePair<string, string>(pair.Key, Localized("Mobile.MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime"));

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string EstimationMethod
        {
            get => estimationMethodElement.Value;
            set => estimationMethodElement.Value = value;
        }

        public string StartingTime
        {
            get => startingTimeElement.Value;
            set => startingTimeElement.Value = value;
        }

        /// <summary>
        /// Stores the enum name as the list value; any value other than "DOL", including an empty
        /// selection, reads as false.
        /// </summary>
        public bool IsDOLStartingType
        {
            get => startingMethodElement.Value == StartingTimeType.DOL.ToString();
            set => startingMethodElement.Value = value
                ? StartingTimeType.DOL.ToString()
                : StartingTimeType.SD.ToString();
        }

        public bool EstimationMethodFieldEnabled
        {
            get => estimationMethodElement.IsEnabled;
            set => estimationMethodElement.IsEnabled = value;
        }

        /// <summary>
        /// The getter reports only startingTimeElement, while the setter keeps the time input and
        /// the starting method list enabled together.
        /// </summary>
        public bool StartingTimeSectionEnabled
        {
            get => startingTimeElement.IsEnabled;
            set
            {
                startingTimeElement.IsEnabled = value;
                startingMethodElement.IsEnabled = value;
            }
        }

        /// <summary>
        /// As with the enabled state, the two starting-time elements are shown and hidden as a
        /// pair, and the getter reads only the time input.
        /// </summary>
        public bool StartingTimeSectionVisible
        {
            get => startingTimeElement.IsVisible;
            set
            {
                startingTimeElement.IsVisible = value;
                startingMethodElement.IsVisible = value;
            }
        }

        public void ClearLoadTorqueCurve()
        {
            loadTorqueChartElement.ClearAndStart();
        }

        /// <summary>
        /// Each call adds the real point to series 0 and a point at the same x with y fixed at 100,
        /// without marker or value, to series 1. Points (0, 20) and (1500, 90) therefore also
        /// produce (0, 100) and (1500, 100), a flat line across the same speed range.
        /// </summary>
        public void AddDataPointToLoadTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue,
            string value = "")
        {
            loadTorqueChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
            loadTorqueChartElement.AddDataPointToSeries(1, xValue, 100, false, false, value);
        }
        #endregion

        public void ClearFocus()
        {
        }

        /// <summary>
        /// Maps a property selector to the numeric element behind it and sets its allowed decimal
        /// digits; selectors for properties not listed in the switch change nothing.
        /// </summary>
        public void SetTextBoxProperties(
            Expression<Func<IDataTabControl, string>> selector,
            bool sign,
            int scale,
            Action action,
            DecimalScaleNumberCalculator calculatorFunction = null)
        {
            ArgumentHelper.IsArgumentNull(selector);

            // Derives the property name from the expression text: "x => x.RatedCurrent" becomes
            // "x=>x.RatedCurrent" once spaces are removed, and the segment after the last dot is
            // "RatedCurrent".
            var elementName = selector.ToString().Replace(" ", "").Split('.').Last();
            switch (elementName)
            {
                case "RatedPower":
                    ratedPowerElement.AllowedDecimalDigits = scale;
                    break;
                // Only rated current gets dynamic decimal digits, with calculatorFunction deciding
                // them; scale still sets the starting count.
                case "RatedCurrent":
                    ratedCurrentElement.AllowedDecimalDigits = scale;
                    ratedCurrentElement.IsDecimalDigitsDynamic = true;
                    ratedCurrentElement.CalculateAllowedDecimalDigits = calculatorFunction;
                    break;
                // "MomentOfInertia" targets loadShaftElement, matching the MomentOfInertia
                // property.
                case "MomentOfInertia":
                    loadShaftElement.AllowedDecimalDigits = scale;
                    break;
                case "StartingTime":
                    startingTimeElement.AllowedDecimalDigits = scale;
                    break;
                case "TorqueAtRatedSpeed":
                    torqueAtRatedSpeedElement.AllowedDecimalDigits = scale;
                    break;
            }
        }

        #endregion


        #region helpers

        /// <summary>
        /// Gets the localized version of given text.
        /// </summary>
        /// <param name="locId">Localization id (text id).</param>
        /// <returns>Locallized text or the original one,
        /// if there is no localixed version found.</returns>
        private string Localized(string locId)
        {
            return STS_3RW.Helpers.LocalizationHelper.GetString(locId, null);
        }

        #endregion

        /// <summary>
        /// Adds every element field created by the constructor to the registry, headers, buttons
        /// and charts included, each exactly once.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            registry.RegisterInputElement(sectionHeaderElement);
            registry.RegisterInputElement(environmentalConditionsHeaderElement);
            registry.RegisterInputElement(supplyHeaderElement);
            registry.RegisterInputElement(altitudeElement);
            registry.RegisterInputElement(temperatureElement);
            registry.RegisterInputElement(voltageElement);
            registry.RegisterInputElement(frequencyElement);
            registry.RegisterInputElement(ITNetworkElement);

            registry.RegisterInputElement(numberOfPolesElement);
            registry.RegisterInputElement(usedServiceFactorElement);
            registry.RegisterInputElement(autoSelectionViaRatedCurrentElement);
            registry.RegisterInputElement(simulationBasedOnLoadClassElement);

            registry.RegisterInputElement(ratedCurrentElement);
            registry.RegisterInputElement(ratedPowerElement);

            registry.RegisterInputElement(motorSectionHeaderElement);
            registry.RegisterInputElement(motorLabelElement);
            registry.RegisterInputElement(advancedOptionsButtonElement);
            registry.RegisterInputElement(actualRatedCurrentElement);
            registry.RegisterInputElement(actualRatedPowerElement);
            registry.RegisterInputElement(actualRatedTorqueElement);
            registry.RegisterInputElement(actualRelBreakDownTorqueElement);
            registry.RegisterInputElement(actualRelPullupTorqueElement);

            registry.RegisterInputElement(torqueAtRatedSpeedElement);
            registry.RegisterInputElement(momentOfInertiaElement);
            registry.RegisterInputElement(loadShaftElement);

            registry.RegisterInputElement(loadSectionHeaderElement);
            registry.RegisterInputElement(loadTypeElement);
            registry.RegisterInputElement(LoadClassTypeElement);
            registry.RegisterInputElement(RelStartingCurrentLimitList);
            registry.RegisterInputElement(customLoadButtonElement);
            registry.RegisterInputElement(loadLabelElement);
            registry.RegisterInputElement(advancedLoadOptionsButtonElement);

            registry.RegisterInputElement(estimationMethodElement);
            registry.RegisterInputElement(startingTimeElement);
            registry.RegisterInputElement(startingMethodElement);
            registry.RegisterInputElement(loadTorqueChartElement);

            registry.RegisterInputElement(selectedMotorTorqueChart);
            registry.RegisterInputElement(selectedMotorCurrentChart);
        }

        public ConfirmationElement ConfirmationElement { get; set; }
        public IFileDialogService FileDialogService { get; set; }
    }

    }
