/*
 * Connects the data tab view with the CalculationModel for the supply, the motor and the load.
 * Each change handler parses the view's text and updates the model or this presenter's request
 * state (requested rating, poles, service factor). It then redraws the affected section with
 * ShowSupply, ShowMotor or ShowLoad. Motors and loads are chosen through controller commands that
 * report back by callback. ApplyMotor and ApplyLoad copy the choice into the model, publish it and
 * redraw. Event aggregator subscriptions keep the tab in step when custom motors or loads are
 * edited or deleted elsewhere, and when a frequency double is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the data tab. The requested rated power and current are kept here because the
    /// model only knows the chosen motor.
    /// </summary>
    public class DataTabPresenter : PresenterBase, IVisitablePresenter
    {
        private const string RelativeCurrentUnit = "x In";
        /// <summary>
        /// Upper bound of the load inertia field in model units; LoadMomentOfInertiaValueChanged
        /// converts it to display units before comparing.
        /// </summary>
        private const double MaxLoadMomentOfInertia = 100000;
        /// <summary>
        /// Load torque limit used by LoadTorqueLimit when there is no motor or it has no rated
        /// torque.
        /// </summary>
        private const double MaxLoadTorque = 100000;
        /// <summary>
        /// Lower bound, in seconds, of the measured starting time field; the upper bound is
        /// CalculationModel.MaxStartTimeAfterRamp.
        /// </summary>
        private const double MinMeasuredStartingTime = 0.1;

        /// <summary>Breakdown torque assumed for the torque limit when the motor's data lack it.</summary>
        private const double AssumedRelBreakdownTorque = 2.5;

        /// <summary>
        /// Used when the motor passed in has no pole count, e.g. 0 gives 4.
        /// </summary>
        private const int DefaultNumberOfPoles = 4;
        /// <summary>
        /// Decimal places for the display strings of each quantity; CurrentDecimals applies only
        /// below 10 A (see CurrentDecimalDigits).
        /// </summary>
        private const int PowerDecimals = 2;
        private const int CurrentDecimals = 2;
        private const int TorqueDecimals = 1;
        private const int RelTorqueDecimals = 2;
        private const int InertiaDecimals = 4;
        private const int StartingTimeDecimals = 1;
        private const int SupplyDecimals = 0;
        private const int ServiceFactorDecimals = 2;
        private const int RelStartingCurrentLimitDecimals = 1;

        /// <summary>
        /// Spacing, in percent of rated speed, of the drawn load curve for non-custom curves: 0, 5,
        /// … 100 gives 21 points.
        /// </summary>
        private const int LoadChartStep = 5;

        private readonly IApplicationController controller;
        private readonly IDataTabControl view;
        /// <summary>
        /// Copies of custom loads seen so far, so they stay in the load type list after the model
        /// switches to another load.
        /// </summary>
        private readonly List<Load> customLoads = new List<Load>();

        /// <summary>
        /// Requested ratings in model units, 0 meaning none requested; RequestedValue picks one of
        /// them by IsAutoSelectionWrtRatedCurrent.
        /// </summary>
        private double requestedRatedPower;
        private double requestedRatedCurrent;
        /// <summary>
        /// Passed to every automatic selection; ApplyMotor overwrites it with the chosen motor's
        /// pole count when that is positive.
        /// </summary>
        private int numberOfPoles;
        /// <summary>
        /// Copied into every applied motor and into the placeholder; the view never sets it below
        /// 1.
        /// </summary>
        private double serviceFactor;

        /// <summary>Set while this presenter's query runs; answers to others' queries are ignored.</summary>
        private bool isFrequencyDoubleQueried;

        /// <summary>
        /// Fields are set first, because InitView and the Show methods read them; subscriptions are
        /// made before the first redraw.
        /// </summary>
        public DataTabPresenter(IApplicationController controller, IDataTabControl view, CalculationModel model, Motor viewMotor, bool isAutoSelectionWrtRatedCurrent)
        {
            this.controller = controller;
            this.view = view;
            Model = model;
            IsAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent;

            // The model's motor from a project file, or the empty motor of a new simulation.
            ViewMotor = viewMotor ?? model.Motor;
            // A motor without poles or service factor gets the defaults 4 and 1.0.
            numberOfPoles = ViewMotor.NumberOfPoles > 0 ? ViewMotor.NumberOfPoles : DefaultNumberOfPoles;
            serviceFactor = ViewMotor.ServiceFactor > 0 ? ViewMotor.ServiceFactor : 1.0;
            // An empty motor means nothing was requested, so no reselection happens until a rating
            // is entered.
            requestedRatedPower = ViewMotor.IsEmpty ? 0 : ViewMotor.RatedPower;
            requestedRatedCurrent = ViewMotor.IsEmpty ? 0 : ViewMotor.RatedCurrent;
            view.Presenter = this;

            // StsEngine unsubscribes these handlers when it replaces the presenters.
            EventAggregator.Instance.Subscribe<ItemDeleted<Motor>>(HandleMotorDelete);
            EventAggregator.Instance.Subscribe<ItemUpdated<Motor>>(HandleMotorUpdate);
            EventAggregator.Instance.Subscribe<FrequencyDoubleQueried>(HandleFrequencyDoubleQueried);
            EventAggregator.Instance.Subscribe<ItemDeleted<Load>>(HandleLoadDelete);
            EventAggregator.Instance.Subscribe<ItemUpdated<Load>>(HandleLoadUpdate);

            // InitView fills the lists and units before the Show methods set the values in them.
            InitView();
            ShowSupply();
            ShowMotor();
            ShowLoad();
        }

        public CalculationModel Model { get; }

        /// <summary>The chosen motor, or the empty motor with the chosen poles and service factor.</summary>
        public Motor ViewMotor { get; private set; }

        /// <summary>
        /// True when automatic selection goes by rated current, false when it goes by rated power.
        /// </summary>
        public bool IsAutoSelectionWrtRatedCurrent { get; private set; }

        /// <summary>Key = load Id: the predefined loads ("no load" first), then the custom ones.</summary>
        public IEnumerable<KeyValuePair<string, string>> LoadTypeOptions =>
            LoadCandidates().Select(l => new KeyValuePair<string, string>(l.Id.ToString(), l.DisplayName)).ToList();

        /// <summary>
        /// Localized field descriptions; their property names also serve as field ids for error
        /// notifications (see RatingFieldId and SetLoadValue).
        /// </summary>
        public string ModelPropertyDescription_MomentOfInertiaStartingTime => LocalizationHelper.GetString("ModelPropertyDescription_MomentOfInertiaStartingTime");

        public string ModelPropertyDescription_MomentOfInertiaLoad => LocalizationHelper.GetString("ModelPropertyDescription_MomentOfInertiaLoad");

        public string RatedPower_Description => LocalizationHelper.GetString("RatedPower_Description");

        public string RatedCurrent_Description => LocalizationHelper.GetString("RatedCurrent_Description");

        public string LoadTorqueAtRatedSpeed_Description => LocalizationHelper.GetString("LoadTorqueAtRatedSpeed_Description");

        public void Accept(IPresenterVisitor visitor)
        {
            // Double dispatch: the visitor gets this presenter as its concrete type.
            visitor.Visit(this);
        }

        public void TemperatureValueChanged()
        {
            // Unparseable text leaves the model unchanged; ShowSupply then writes the model's
            // value back to the view.
            if (view.Temperature.TryParseDouble(out var shown))
            {
                Model.EnvironmentalCondition.UpdateProperty(e => e.Temperature, shown);
            }

            ShowSupply();
        }

        public void AltitudeValueChanged()
        {
            if (view.Altitude.TryParseDouble(out var shown))
            {
                Model.EnvironmentalCondition.UpdateProperty(e => e.Altitude, shown);
            }

            ShowSupply();
        }

        /// <summary>A catalogue motor is replaced by its frequency double; without a motor the requested rating is looked for again.</summary>
        public void FrequencyValueChanged()
        {
            if (view.Frequency.TryParseDouble(out var shown))
            {
                Model.Supply.UpdateProperty(s => s.Frequency, shown);
                // Without a motor, a standing request is searched again for the new frequency.
                if (ViewMotor.IsEmpty && RequestedValue() > 0)
                {
                    SelectAgain();
                }
                else if (!ViewMotor.IsEmpty && !ViewMotor.Frequency.Equals(Model.Supply.Frequency))
                {
                    // A custom motor has no catalogue double, so the request is searched again
                    // instead.
                    if (ViewMotor.IsCustom)
                    {
                        SelectAgain();
                    }
                    else
                    {
                        // The flag is set only around Execute, so HandleFrequencyDoubleQueried
                        // acts only on an answer published before Execute returns.
                        isFrequencyDoubleQueried = true;
                        controller.Execute(new FindFrequencyDoubleCommandData(ViewMotor));
                        isFrequencyDoubleQueried = false;
                    }
                }
            }

            // Keeps an empty motor's voltage and frequency equal to the supply's.
            UpdatePlaceholder();
            ShowSupply();
        }

        /// <summary>Catalogue motors are wound for the supply voltage, so the motor is chosen anew.</summary>
        public void VoltageValueChanged()
        {
            if (view.Voltage.TryParseDouble(out var shown))
            {
                Model.Supply.UpdateProperty(s => s.Voltage, shown);
                // With a motor, any change of voltage (e.g. from 400 to 690) selects again;
                // without one, a reselection happens only if a rating was requested.
                if (ViewMotor.IsEmpty ? RequestedValue() > 0 : !ViewMotor.Voltage.Equals(Model.Supply.Voltage))
                {
                    SelectAgain();
                }
            }

            UpdatePlaceholder();
            ShowSupply();
        }

        public void ITNetworkValueChanged()
        {
            // The IT network flag is only stored; it does not trigger a reselection.
            Model.Supply.IsITNetwork = view.IsITNetwork;
            ShowSupply();
        }

        public void AutoSelectionTypeChecked()
        {
            // Switching the basis does not select; the next SelectAgain reads the other requested
            // value.
            IsAutoSelectionWrtRatedCurrent = view.IsAutoSelectionWrtRatedCurrent;
            ShowMotor();
        }

        public void NumberOfPolesValueChanged()
        {
            // Non-numeric or non-positive input puts the previous pole count back and changes
            // nothing else.
            if (!int.TryParse(view.NumberOfPoles, out var poles) || poles <= 0)
            {
                view.NumberOfPoles = numberOfPoles.ToString();
                return;
            }

            numberOfPoles = poles;
            // SelectAgain passes the new numberOfPoles through FindMotor to the selection command.
            if (RequestedValue() > 0)
            {
                SelectAgain();
            }
            else
            {
                UpdatePlaceholder();
                ShowMotor();
            }
        }

        public void ServiceFactorValueChanged()
        {
            // Factors below 1, such as 0.9, are refused and the previous factor is shown again.
            if (!view.ServiceFactor.TryParseDouble(out var factor) || factor < 1)
            {
                view.ServiceFactor = serviceFactor.ToDisplayString(ServiceFactorDecimals);
                return;
            }

            serviceFactor = factor;
            if (ViewMotor.IsEmpty)
            {
                UpdatePlaceholder();
                ShowMotor();
            }
            else
            {
                // Re-applying the shown motor gives a fresh copy carrying the new service factor.
                ApplyMotor(ViewMotor);
            }
        }

        public void RatedPowerValueChanged()
        {
            // The last argument is the message shown when the entry is not a positive number.
            RatingValueChanged(view.RatedPower, Quantity.Power, false, "DataTab_RatedPower_OutOfRange_Error");
        }

        public void RatedCurrentValueChanged()
        {
            RatingValueChanged(view.RatedCurrent, Quantity.Current, true, "DataTab_RatedCurrent_OutOfRange_Error");
        }

        public void SelectMotorClicked()
        {
            // The callback runs when the user picks a motor; its ratings become the new request.
            controller.Execute(new SelectMotorManualCommandData(Model, ViewMotor, motor =>
            {
                ClearNotification();
                ApplyRequestedMotor(motor);
            }));
        }

        public void MotorSummaryClicked()
        {
            ShowMotor();
        }

        public void HandleFrequencyDoubleQueried(FrequencyDoubleQueried e)
        {
            // Answers to queries started by other presenters are ignored.
            if (!isFrequencyDoubleQueried)
            {
                return;
            }

            if (e.Motor != null)
            {
                // The double comes as listed; the smallest motor of its power for the supply is the
                // same motor wound for the supply voltage. It becomes the request, so a later
                // selection for the supply keeps its size.
                ApplyRequestedMotor(FindMotor(e.Motor.RatedPower, false) ?? e.Motor);
            }
            else
            {
                // No double exists, so the motor is chosen again from the request.
                SelectAgain();
            }
        }

        public void HandleMotorDelete(ItemDeleted<Motor> e)
        {
            // Only a deletion of the shown custom motor matters; without a replacement the
            // placeholder remains.
            if (IsShownCustomMotor(e.Item))
            {
                SelectAgain();
            }
        }

        public void HandleMotorUpdate(ItemUpdated<Motor> e)
        {
            if (IsShownCustomMotor(e.Item))
            {
                // The edited motor is shown again, and its ratings become the request.
                ApplyRequestedMotor(e.Item);
            }
        }

        public void CustomLoadsClicked()
        {
            // The chosen load comes back through ApplyLoad.
            controller.Execute(new SelectLoadCommandData(Model.Metric, Model.Load, ApplyLoad));
        }

        public void SelectedLoadChanged()
        {
            // view.LoadType holds a load Id as text; an Id that matches no candidate gives null,
            // which only redraws.
            ApplyLoad(LoadCandidates().FirstOrDefault(l => l.Id.ToString() == view.LoadType));
        }

        public void SimulationTypeChecked()
        {
            // ShowLoad enables or disables the load fields from this flag.
            Model.IsSimulationBasedOnLoadClass = view.IsSimulationBasedOnLoadClass;
            ShowLoad();
        }

        public void SelectedLoadClassChanged()
        {
            // Unparseable text keeps the previous load class.
            if (Enum.TryParse(view.SelectedLoadClass, out ReducedOverLoadClassType chosen))
            {
                Model.LoadClass = chosen;
            }

            ShowLoad();
        }

        /// <summary>The list keys are factors of the motor's rated current; 0 means no limit.</summary>
        public void RelativeStartingCurrentValueChanged()
        {
            // Negative or unparseable factors are ignored, and ShowLoad shows the model's value
            // again.
            if (view.RelStartingCurrentLimit.TryParseDouble(out var factor) && factor >= 0)
            {
                Model.RelStartingCurrentLimit = factor;
            }

            ShowLoad();
        }

        public void LoadTorqueAtRatedSpeedValueChanged()
        {
            // The bounds come from the view and are set by ShowLoad, the upper one from
            // LoadTorqueLimit in display units.
            SetLoadValue(view.TorqueAtRatedSpeed, view.TorqueAtRatedSpeedLowerLimit, view.TorqueAtRatedSpeedUpperLimit,
                "DataTab_LoadTorqueAtRatedSpeed_OutOfRange_Error", nameof(LoadTorqueAtRatedSpeed_Description),
                shown => Model.LoadTorqueAtRatedSpeed = UnitConverter.FromDisplay(shown, Quantity.Torque, Model.Metric));
        }

        public void LoadMomentOfInertiaValueChanged()
        {
            // The allowed range is 0 to MaxLoadMomentOfInertia, converted to the current unit
            // system.
            SetLoadValue(view.MomentOfInertia, 0, UnitConverter.ToDisplay(MaxLoadMomentOfInertia, Quantity.MomentOfInertia, Model.Metric),
                "DataTab_MomentOfInertiaLoad_OutOfRange_Error", nameof(ModelPropertyDescription_MomentOfInertiaLoad),
                shown => Model.LoadMomentOfInertia = UnitConverter.FromDisplay(shown, Quantity.MomentOfInertia, Model.Metric));
        }

        public void LoadMomentOfInertiaEstimatorTypeChanged()
        {
            if (Enum.TryParse(view.EstimationMethod, out MomentOfInertiaEstimatorType estimator))
            {
                Model.EstimatorType = estimator;
            }

            ShowLoad();
        }

        public void StartingTimeValueChanged()
        {
            // Starting times are in seconds in every unit system, so no conversion is applied.
            SetLoadValue(view.StartingTime, MinMeasuredStartingTime, CalculationModel.MaxStartTimeAfterRamp,
                "DataTab_MomentOfInertiaStartingTime_OutOfRange_Error", nameof(ModelPropertyDescription_MomentOfInertiaStartingTime),
                seconds => Model.MeasuredStartingTime = seconds);
        }

        public void StartingTypeDOLChecked()
        {
            // Anything other than direct-on-line is stored as star-delta.
            Model.MeasuredStartingType = view.IsDOLStartingType ? StartingTimeType.DOL : StartingTimeType.SD;
            ShowLoad();
        }

        public void LoadSummaryClicked()
        {
            ShowLoad();
        }

        /// <summary>A deleted model load gives way to the linear load.</summary>
        public void HandleLoadDelete(ItemDeleted<Load> e)
        {
            // Decides from the model's load, not from the list, whether the deleted load is the
            // one in use.
            var isModelLoad = IsModelLoad(e.Item);
            customLoads.RemoveAll(l => IsSameLoad(l, e.Item));
            // Single requires exactly one linear load among the predefined ones; a load not in use
            // only causes a redraw.
            ApplyLoad(isModelLoad ? Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear) : null);
        }

        public void HandleLoadUpdate(ItemUpdated<Load> e)
        {
            var isModelLoad = IsModelLoad(e.Item);
            // The old entry is dropped and the new version remembered; the model takes it only if
            // it was using the load.
            customLoads.RemoveAll(l => IsSameLoad(l, e.Item));
            RememberCustomLoad(e.Item);
            ApplyLoad(isModelLoad ? e.Item : null);
        }

        /// <summary>
        /// Sets units and option lists once; the Show methods fill in the values later.
        /// </summary>
        private void InitView()
        {
            var metric = Model.Metric;
            view.InitRatedPower(UnitConverter.Unit(Quantity.Power, metric));
            view.InitRatedCurrent(UnitConverter.Unit(Quantity.Current, metric));
            view.InitRatedTorque(UnitConverter.Unit(Quantity.Torque, metric));
            view.InitNumberOfPoles(SupplyOptions.NumberOfPoles());
            view.InitServiceFactor(SupplyOptions.ServiceFactors());
            view.InitTorqueAtRatedSpeed(UnitConverter.Unit(Quantity.Torque, metric));
            view.InitMomentOfInertiaLoadShaft(UnitConverter.Unit(Quantity.MomentOfInertia, metric));
            view.InitLoadClassList();
            view.UpdateMomentOfInertiaEstimatorOptions(Options.Of<MomentOfInertiaEstimatorType>());

            // Binds each text box to its decimals and change handler; for rated current the
            // decimals also depend on the value through CurrentDecimalDigits.
            view.SetTextBoxProperties(v => v.RatedPower, false, PowerDecimals, RatedPowerValueChanged);
            view.SetTextBoxProperties(v => v.RatedCurrent, false, CurrentDecimals, RatedCurrentValueChanged, CurrentDecimalDigits);
            view.SetTextBoxProperties(v => v.TorqueAtRatedSpeed, false, TorqueDecimals, LoadTorqueAtRatedSpeedValueChanged);
            view.SetTextBoxProperties(v => v.MomentOfInertia, false, InertiaDecimals, LoadMomentOfInertiaValueChanged);
            view.SetTextBoxProperties(v => v.StartingTime, false, StartingTimeDecimals, StartingTimeValueChanged);
        }

        /// <summary>
        /// Every list is refilled so that it contains the model's value; values are scaled to
        /// display units and shown with 0 decimals.
        /// </summary>
        private void ShowSupply()
        {
            var metric = Model.Metric;
            var site = Model.EnvironmentalCondition;
            view.Temperature = ShowInList(view.InitTemperature, UnitConverter.Unit(Quantity.Temperature, metric),
                SupplyOptions.Temperatures(metric), site.GetScaledValue(e => e.Temperature).ToDisplayString(SupplyDecimals));
            view.Altitude = ShowInList(view.InitAltitude, UnitConverter.Unit(Quantity.Altitude, metric),
                SupplyOptions.Altitudes(metric), site.GetScaledValue(e => e.Altitude).ToDisplayString(SupplyDecimals));
            view.Frequency = ShowInList(view.InitFrequency, UnitConverter.Unit(Quantity.Frequency, metric),
                SupplyOptions.Frequencies(metric), Model.Supply.GetScaledValue(s => s.Frequency).ToDisplayString(SupplyDecimals));
            view.Voltage = ShowInList(view.InitVoltage, UnitConverter.Unit(Quantity.Voltage, metric),
                SupplyOptions.Voltages(metric), Model.Supply.GetScaledValue(s => s.Voltage).ToDisplayString(SupplyDecimals));
            view.IsITNetwork = Model.Supply.IsITNetwork;
        }

        /// <summary>
        /// Shows the requested ratings in the editable fields and the chosen motor's data in the
        /// Actual fields.
        /// </summary>
        private void ShowMotor()
        {
            var metric = Model.Metric;
            var motor = ViewMotor;
            var hasMotor = !motor.IsEmpty;

            view.IsAutoSelectionWrtRatedCurrent = IsAutoSelectionWrtRatedCurrent;
            view.NumberOfPoles = numberOfPoles.ToString();
            view.ServiceFactor = serviceFactor.ToDisplayString(ServiceFactorDecimals);
            // A request of 0 shows as an empty field.
            view.RatedPower = requestedRatedPower > 0 ? PowerText(requestedRatedPower) : string.Empty;
            view.RatedCurrent = requestedRatedCurrent > 0 ? CurrentText(requestedRatedCurrent) : string.Empty;

            view.Manufacturer = hasMotor ? motor.Manufacturer ?? string.Empty : string.Empty;
            view.MotorLabel = hasMotor ? MotorLabel(motor) : LocalizationHelper.GetString("Motor_NoMotorSelected_Description");
            view.ActualRatedPower = hasMotor ? PowerText(motor.RatedPower) : string.Empty;
            view.ActualRatedCurrent = hasMotor ? CurrentText(motor.RatedCurrent) : string.Empty;
            view.ActualRatedTorque = hasMotor
                ? UnitConverter.ToDisplay(motor.EffectiveRatedTorque, Quantity.Torque, metric).ToDisplayString(TorqueDecimals)
                : string.Empty;
            // The breakdown torque is shown only for curves that have one; the pull-up torque is
            // shown only for curves that have both.
            view.ActualRelBreakDownTorque = hasMotor && motor.CurveType != MotorCurveType.StartingTorqueOnly && motor.RelBreakdownTorque > 0
                ? motor.RelBreakdownTorque.ToDisplayString(RelTorqueDecimals)
                : string.Empty;
            view.ActualRelPullupTorque = hasMotor && motor.CurveType == MotorCurveType.WithPullUpAndBreakdownTorque && motor.RelPullUpTorque > 0
                ? motor.RelPullUpTorque.ToDisplayString(RelTorqueDecimals)
                : string.Empty;

            // The curves are straight lines between these points.
            view.ClearMotorTorqueCurve();
            view.ClearMotorCurrentCurve();
            // Point keys are scaled by the synchronous speed, e.g. 0.5 at 1500 gives 750; torque
            // values are scaled by the effective rated torque and current values by the rated
            // current.
            var synchronousSpeed = motor.SynchronousSpeed;
            if (hasMotor && synchronousSpeed > 0)
            {
                foreach (var point in motor.TorquePoints())
                {
                    view.AddDataPointToMotorTorqueCurve(point.Key * synchronousSpeed,
                        UnitConverter.ToDisplay(point.Value * motor.EffectiveRatedTorque, Quantity.Torque, metric), true, false);
                }

                foreach (var point in motor.CurrentPoints())
                {
                    view.AddDataPointToMotorCurrentCurve(point.Key * synchronousSpeed, point.Value * motor.RatedCurrent, true, false);
                }
            }
        }

        /// <summary>
        /// Redraws the load section from the model, including the list options, field enabling and
        /// the relative torque curve.
        /// </summary>
        private void ShowLoad()
        {
            var metric = Model.Metric;
            var load = Model.Load;
            // Adds the model's custom load to the list so that the LoadType set below can find it.
            RememberCustomLoad(load);

            // The flag first: the load type and load class setters choose the label by it.
            view.IsSimulationBasedOnLoadClass = Model.IsSimulationBasedOnLoadClass;
            view.UpdateLoadTypeOptions(LoadTypeOptions);
            view.LoadType = load.Id.ToString();
            view.SelectedLoadClass = Model.LoadClass.ToString();

            view.TorqueAtRatedSpeedLowerLimit = 0;
            // The upper limit follows the motor, so a new motor changes the allowed load torque.
            view.TorqueAtRatedSpeedUpperLimit = UnitConverter.ToDisplay(LoadTorqueLimit(), Quantity.Torque, metric);
            view.TorqueAtRatedSpeed = UnitConverter.ToDisplay(Model.LoadTorqueAtRatedSpeed, Quantity.Torque, metric).ToDisplayString(TorqueDecimals);
            view.MomentOfInertia = UnitConverter.ToDisplay(Model.LoadMomentOfInertia, Quantity.MomentOfInertia, metric).ToDisplayString(InertiaDecimals);

            view.RelStartingCurrentLimit = ShowInList(view.InitRelStartingCurrentLimitList, RelativeCurrentUnit,
                SupplyOptions.RelStartingCurrentLimits(), Model.RelStartingCurrentLimit.ToDisplayString(RelStartingCurrentLimitDecimals));

            view.EstimationMethod = Model.EstimatorType.ToString();
            view.StartingTime = Model.MeasuredStartingTime.ToDisplayString(StartingTimeDecimals);
            view.IsDOLStartingType = Model.MeasuredStartingType == StartingTimeType.DOL;

            // A selection by load class needs no load data; a custom load brings its own torque.
            var byLoadClass = Model.IsSimulationBasedOnLoadClass;
            // A load of type None disables the load fields and draws a flat zero curve.
            var hasLoad = load.LoadType != LoadType.None;
            var byStartingTime = Model.EstimatorType == MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime;
            view.TorqueAtRatedSpeedFieldEnabled = !byLoadClass && hasLoad && !load.IsCustom;
            view.EstimationMethodFieldEnabled = !byLoadClass && hasLoad;
            // Inertia can be typed only when no estimator computes it.
            view.MomentOfInertiaFieldEnabled = !byLoadClass && hasLoad && Model.EstimatorType == MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator;
            // The starting time section appears whenever that estimator is chosen, but it is
            // editable only when not simulating by load class.
            view.StartingTimeSectionVisible = byStartingTime;
            view.StartingTimeSectionEnabled = !byLoadClass && byStartingTime;

            // In % of the torque at rated speed over % of rated speed.
            view.ClearLoadTorqueCurve();
            var isCustomCurve = load.CurveType == LoadCurveType.Custom;
            // Integer division: with 11 curve points the step would be 10, giving 0, 10, … 100.
            var step = isCustomCurve ? 100 / (Load.CurvePointCount - 1) : LoadChartStep;
            for (var percent = 0; percent <= 100; percent += step)
            {
                // The relative torque is given for a fraction of rated speed and drawn in percent.
                var torque = hasLoad ? load.RelTorqueAt(percent / 100.0) * 100 : 0;
                view.AddDataPointToLoadTorqueCurve(percent, torque, isCustomCurve, false);
            }
        }

        /// <summary>
        /// Bounds are inclusive and in display units; valid values go through apply in model units.
        /// </summary>
        private void SetLoadValue(string text, double lower, double upper, string messageId, string fieldId, Action<double> apply)
        {
            if (text.TryParseDouble(out var shown) && shown >= lower && shown <= upper)
            {
                ClearNotification();
                apply(shown);
            }
            else
            {
                // Invalid input leaves the model as it was, and ShowLoad below writes its value
                // back.
                RaiseFieldError(messageId, fieldId);
            }

            ShowLoad();
        }

        /// <summary>Without a motor large enough the request is refused and the previous one shown again.</summary>
        private void RatingValueChanged(string text, Quantity quantity, bool isRatedCurrent, string outOfRangeMessageId)
        {
            // A value of 0 or less, or unparseable text, gives 0 and the out-of-range message; a
            // positive value for which no motor is found gives the no-suitable-motor message.
            var ratedValue = text.TryParseDouble(out var shown) && shown > 0 ? UnitConverter.FromDisplay(shown, quantity, Model.Metric) : 0;
            var motor = ratedValue > 0 ? FindMotor(ratedValue, isRatedCurrent) : null;
            if (motor == null)
            {
                RaiseFieldError(ratedValue > 0 ? "DataTab_NoSuitableMotor_Error" : outOfRangeMessageId, RatingFieldId(isRatedCurrent));
                // Redraws the previous request over the refused entry.
                ShowMotor();
                return;
            }

            ClearNotification();
            // The entered value is kept as typed (in model units), and the other rating is taken
            // from the found motor.
            requestedRatedPower = isRatedCurrent ? motor.RatedPower : ratedValue;
            requestedRatedCurrent = isRatedCurrent ? ratedValue : motor.RatedCurrent;
            ApplyMotor(motor);
        }

        /// <summary>The motor for the requested rating, or none (with a notice).</summary>
        private void SelectAgain()
        {
            // Searches by the active basis; with no request the placeholder is applied.
            var requested = RequestedValue();
            var motor = requested > 0 ? FindMotor(requested, IsAutoSelectionWrtRatedCurrent) : null;
            if (motor != null)
            {
                ApplyMotor(motor);
                return;
            }

            // A notice is raised only when a motor was shown or a rating requested, so an empty
            // tab stays quiet.
            if (!ViewMotor.IsEmpty || requested > 0)
            {
                RaiseFieldError("DataTab_NoSuitableMotor_Error", RatingFieldId(IsAutoSelectionWrtRatedCurrent));
            }

            ApplyMotor(null);
        }

        /// <summary>
        /// found stays null unless the command calls back before Execute returns.
        /// </summary>
        private Motor FindMotor(double ratedValue, bool isRatedCurrent)
        {
            Motor found = null;
            controller.Execute(new SelectMotorAutomaticCommandData(Model, ratedValue, isRatedCurrent, motor => found = motor) { NumberOfPoles = numberOfPoles });
            return found;
        }

        private void ApplyRequestedMotor(Motor motor)
        {
            // Both ratings become the request, so later reselections look for this size.
            requestedRatedPower = motor.RatedPower;
            requestedRatedCurrent = motor.RatedCurrent;
            ApplyMotor(motor);
        }

        /// <summary>Makes a copy of the motor (null = none) the tab's and the model's motor.</summary>
        private void ApplyMotor(Motor motor)
        {
            // The placeholder stands for "no motor", so the model always holds a motor object.
            var chosen = Placeholder();
            if (motor != null && !motor.IsEmpty)
            {
                // Metric and service factor are set on the copy, leaving the source motor
                // unchanged.
                chosen = motor.Clone();
                chosen.Metric = Model.Metric;
                chosen.ServiceFactor = serviceFactor;
                if (chosen.NumberOfPoles > 0)
                {
                    // A chosen motor's pole count replaces the tab's, so later searches use it.
                    numberOfPoles = chosen.NumberOfPoles;
                }
            }

            ViewMotor = chosen;
            Model.SetMotor(chosen);
            // Other presenters learn of the new motor through this event.
            EventAggregator.Instance.Publish(new MotorSelected(chosen));
            ShowMotor();
            // The load torque and an estimated inertia follow the motor.
            ShowLoad();
        }

        /// <summary>Makes a copy of the load the model's load; null only shows the load.</summary>
        private void ApplyLoad(Load load)
        {
            if (load == null)
            {
                ShowLoad();
                return;
            }

            // The copy is converted to the model's unit system before the model takes it.
            var chosen = new Load(load, false);
            chosen.ChangeMetric(Model.Metric);
            Model.SetLoad(chosen);
            EventAggregator.Instance.Publish(new SelectedLoadChanged(chosen));
            ShowLoad();
        }

        private void RememberCustomLoad(Load load)
        {
            // Loads already listed under the same Id or designation are not added again.
            if (load.IsCustom && !customLoads.Any(l => IsSameLoad(l, load)))
            {
                customLoads.Add(new Load(load, false));
            }
        }

        /// <summary>
        /// Predefined loads come first, so "no load" heads the list.
        /// </summary>
        private IEnumerable<Load> LoadCandidates() => Load.PredefinedLoadTypes.Concat(customLoads);

        /// <summary>
        /// Only custom loads can be edited or deleted, so predefined model loads never match.
        /// </summary>
        private bool IsModelLoad(Load load) => Model.Load.IsCustom && IsSameLoad(Model.Load, load);

        private static bool IsSameLoad(Load a, Load b)
        {
            // The same Id, or both custom with the same non-empty designation.
            return a.Id == b.Id || (a.IsCustom && b.IsCustom && !string.IsNullOrEmpty(a.Designation) && a.Designation == b.Designation);
        }

        private bool IsShownCustomMotor(Motor motor)
        {
            // Matches only when a custom motor is shown, by Id or by a non-empty order number.
            return ViewMotor.IsCustom
                && (ViewMotor.Id == motor.Id || (!string.IsNullOrEmpty(motor.OrderNo) && motor.OrderNo == ViewMotor.OrderNo));
        }

        private double RequestedValue() => IsAutoSelectionWrtRatedCurrent ? requestedRatedCurrent : requestedRatedPower;

        private static string RatingFieldId(bool isRatedCurrent) => isRatedCurrent ? nameof(RatedCurrent_Description) : nameof(RatedPower_Description);

        /// <summary>
        /// The empty motor carries the tab's poles and service factor and the supply's voltage and
        /// frequency.
        /// </summary>
        private Motor Placeholder()
        {
            var motor = Motor.EmptyMotor(Model.Metric);
            motor.NumberOfPoles = numberOfPoles;
            motor.ServiceFactor = serviceFactor;
            motor.Voltage = Model.Supply.Voltage;
            motor.Frequency = Model.Supply.Frequency;
            return motor;
        }

        private void UpdatePlaceholder()
        {
            // A chosen motor keeps its own data; only the placeholder is rebuilt.
            if (ViewMotor.IsEmpty)
            {
                ViewMotor = Placeholder();
            }
        }

        /// <summary>The motor's breakdown torque: a larger load torque stops the motor at any speed.</summary>
        private double LoadTorqueLimit()
        {
            // With a breakdown torque of at most 1 (e.g. 0), 2.5 is assumed: a 100 Nm rated torque
            // then gives 250 Nm; a stored load torque of 300 raises the limit to 300 so it stays
            // valid.
            var motor = Model.Motor;
            if (motor.IsEmpty || motor.EffectiveRatedTorque <= 0)
            {
                return MaxLoadTorque;
            }

            var breakdown = motor.RelBreakdownTorque > 1 ? motor.RelBreakdownTorque : AssumedRelBreakdownTorque;
            return Math.Max(breakdown * motor.EffectiveRatedTorque, Model.LoadTorqueAtRatedSpeed);
        }

        private string PowerText(double kilowatt)
        {
            // Converts the power to display units before formatting it.
            return UnitConverter.ToDisplay(kilowatt, Quantity.Power, Model.Metric).ToDisplayString(PowerDecimals);
        }

        private static string CurrentText(double ampere) => ampere.ToDisplayString(CurrentDecimalDigits(ampere));

        private static int CurrentDecimalDigits(double ampere)
        {
            // 8.456 A gets 2 decimals, 45.6 A gets 1 and 120 A gets 0.
            return ampere < 10 ? CurrentDecimals : ampere < 100 ? 1 : 0;
        }

        private static string MotorLabel(Motor motor)
        {
            // Joins the non-blank manufacturer and order number; if both are blank, the custom
            // motor text is shown.
            var label = string.Join(" ", new[] { motor.Manufacturer, motor.OrderNo }.Where(s => !string.IsNullOrWhiteSpace(s)));
            return string.IsNullOrEmpty(label) ? LocalizationHelper.GetString("Motor_CustomMotor_Description") : label;
        }

        /// <summary>Adds the value to the options when they lack it (e.g. from a project file).</summary>
        private static string ShowInList(Action<string, IEnumerable<KeyValuePair<string, string>>> init, string unit, IEnumerable<KeyValuePair<string, string>> options, string value)
        {
            // Matches by option key against the formatted value, e.g. "415" missing from the
            // voltages is added with "415" as both key and text.
            var list = options.ToList();
            if (!list.Any(o => o.Key == value))
            {
                list.Add(new KeyValuePair<string, string>(value, value));
            }

            init(unit, list);
            return value;
        }

        private void RaiseFieldError(string messageId, string fieldId)
        {
            // The field id lets the view mark the field that caused the error.
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(messageId), fieldId));
        }
    }
}
