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
    /// Presenter of the data tab: environment and supply, the motor chosen by rating (or picked in
    /// the motor selection form) and the load. Every input goes into the calculation model, which
    /// recalculates; the tab then shows the model's values again. The motor is chosen by the
    /// requested rated power or, with the auto-selection toggle, by the requested rated current;
    /// the requested values are kept here because the model only knows the chosen motor.
    /// </summary>
    public class DataTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>
        /// Unit of the relative starting current limit: a factor of the motor's rated current.
        /// </summary>
        public const string RelativeCurrentUnit = "x In";

        /// <summary>Largest load moment of inertia in kgm² the field accepts.</summary>
        public const double MaxLoadMomentOfInertia = 100000;

        /// <summary>Largest load torque in Nm the field accepts while no motor is chosen.</summary>
        public const double MaxLoadTorque = 100000;

        /// <summary>
        /// Shortest measured starting time in s; the longest is what the model can still simulate
        /// (<see cref="CalculationModel.MaxStartTimeAfterRamp"/>).
        /// </summary>
        public const double MinMeasuredStartingTime = 0.1;

        /// <summary>
        /// Breakdown torque assumed for the torque limit when the motor's data lack it.
        /// </summary>
        private const double AssumedRelBreakdownTorque = 2.5;

        private const int DefaultNumberOfPoles = 4;
        private const int PowerDecimals = 2;
        private const int CurrentDecimals = 2;
        private const int TorqueDecimals = 1;
        private const int RelTorqueDecimals = 2;
        private const int InertiaDecimals = 4;
        private const int StartingTimeDecimals = 1;
        private const int VoltageDecimals = 0;
        private const int FrequencyDecimals = 0;
        private const int TemperatureDecimals = 0;
        private const int AltitudeDecimals = 0;
        private const int ServiceFactorDecimals = 2;
        private const int RelStartingCurrentLimitDecimals = 1;

        /// <summary>Speed steps (in % of rated speed) of the load chart.</summary>
        private const int LoadChartStep = 5;

        private readonly IApplicationController controller;
        private readonly IDataTabControl view;

        /// <summary>
        /// The custom loads offered in the load type list: the model's load when it is custom,
        /// those picked through the load selection form, kept in step with their repository events.
        /// </summary>
        private readonly List<Load> customLoads = new List<Load>();

        /// <summary>Requested rated power in kW (0 = none).</summary>
        private double requestedRatedPower;

        /// <summary>Requested rated current in A (0 = none).</summary>
        private double requestedRatedCurrent;

        private int numberOfPoles;
        private double serviceFactor;

        /// <summary>
        /// True while a frequency-double query of this presenter is running, so answers to
        /// queries of others are ignored.
        /// </summary>
        private bool isFrequencyDoubleQueried;

        public DataTabPresenter(IApplicationController controller, IDataTabControl view, CalculationModel model, Motor viewMotor, bool isAutoSelectionWrtRatedCurrent)
        {
            ArgumentHelper.IsArgumentNull(view);
            ArgumentHelper.IsArgumentNull(model);

            this.controller = controller;
            this.view = view;
            Model = model;
            IsAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent;

            // A project file brings the shown motor along; a new simulation brings the empty motor.
            ViewMotor = viewMotor ?? (model.Motor != null && !model.Motor.IsEmpty ? model.Motor : Placeholder());
            numberOfPoles = ViewMotor.NumberOfPoles > 0 ? ViewMotor.NumberOfPoles : DefaultNumberOfPoles;
            serviceFactor = ViewMotor.ServiceFactor > 0 ? ViewMotor.ServiceFactor : 1.0;
            requestedRatedPower = ViewMotor.IsEmpty ? 0 : ViewMotor.RatedPower;
            requestedRatedCurrent = ViewMotor.IsEmpty ? 0 : ViewMotor.RatedCurrent;
            if (!ViewMotor.IsEmpty && (model.Motor == null || model.Motor.IsEmpty))
            {
                model.SetMotor(ViewMotor);
            }

            RememberCustomLoad(model.Load);

            // Builds the view's elements for form views; the data tab's exist already.
            view.Presenter = this;

            // StsEngine unsubscribes these handlers when it replaces the presenters.
            EventAggregator.Instance.Subscribe<ItemDeleted<Motor>>(HandleMotorDelete);
            EventAggregator.Instance.Subscribe<ItemUpdated<Motor>>(HandleMotorUpdate);
            EventAggregator.Instance.Subscribe<FrequencyDoubleQueried>(HandleFrequencyDoubleQueried);
            EventAggregator.Instance.Subscribe<ItemDeleted<Load>>(HandleLoadDelete);
            EventAggregator.Instance.Subscribe<ItemUpdated<Load>>(HandleLoadUpdate);

            InitView();
            ShowSupply();
            ShowMotor();
            ShowLoad();
        }

        public CalculationModel Model { get; }

        /// <summary>
        /// The motor the tab shows: the chosen motor, or the empty motor carrying the chosen
        /// poles and service factor while none is chosen.
        /// </summary>
        public Motor ViewMotor { get; private set; }

        /// <summary>
        /// True: the motor is chosen by rated current, false: by rated power.
        /// </summary>
        public bool IsAutoSelectionWrtRatedCurrent { get; private set; }

        /// <summary>
        /// The load type list: key = load Id, value = text; the predefined loads (the first one
        /// is "no load") followed by the known custom loads.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> LoadTypeOptions =>
            LoadCandidates().Select(l => new KeyValuePair<string, string>(l.Id.ToString(), l.DisplayName)).ToList();

        public string ModelPropertyDescription_MomentOfInertiaStartingTime => LocalizationHelper.GetString("ModelPropertyDescription_MomentOfInertiaStartingTime");

        public string ModelPropertyDescription_MomentOfInertiaLoad => LocalizationHelper.GetString("ModelPropertyDescription_MomentOfInertiaLoad");

        public string RatedPower_Description => LocalizationHelper.GetString("RatedPower_Description");

        public string RatedCurrent_Description => LocalizationHelper.GetString("RatedCurrent_Description");

        public string LoadTorqueAtRatedSpeed_Description => LocalizationHelper.GetString("LoadTorqueAtRatedSpeed_Description");

        public void Accept(IPresenterVisitor visitor)
        {
            ArgumentHelper.IsArgumentNull(visitor);
            visitor.Visit(this);
        }

        #region Environment and supply

        public void TemperatureValueChanged()
        {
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

        /// <summary>
        /// A catalogue motor is replaced by its frequency double (the answer comes through
        /// HandleFrequencyDoubleQueried); another motor is chosen anew by rating.
        /// </summary>
        public void FrequencyValueChanged()
        {
            if (view.Frequency.TryParseDouble(out var shown))
            {
                Model.Supply.UpdateProperty(s => s.Frequency, shown);
                if (!ViewMotor.IsEmpty && !ViewMotor.Frequency.Equals(Model.Supply.Frequency))
                {
                    if (ViewMotor.IsCustom)
                    {
                        SelectAgain();
                    }
                    else
                    {
                        isFrequencyDoubleQueried = true;
                        try
                        {
                            controller.Execute(new FindFrequencyDoubleCommandData(ViewMotor));
                        }
                        finally
                        {
                            isFrequencyDoubleQueried = false;
                        }
                    }
                }
            }

            UpdatePlaceholder();
            ShowSupply();
        }

        /// <summary>
        /// The catalogue gives its motors wound for the supply voltage, so the motor is chosen
        /// anew by rating.
        /// </summary>
        public void VoltageValueChanged()
        {
            if (view.Voltage.TryParseDouble(out var shown))
            {
                Model.Supply.UpdateProperty(s => s.Voltage, shown);
                if (!ViewMotor.IsEmpty && !ViewMotor.Voltage.Equals(Model.Supply.Voltage))
                {
                    SelectAgain();
                }
            }

            UpdatePlaceholder();
            ShowSupply();
        }

        public void ITNetworkValueChanged()
        {
            Model.Supply.IsITNetwork = view.IsITNetwork;
            ShowSupply();
        }

        #endregion

        #region Motor

        public void AutoSelectionTypeChecked()
        {
            IsAutoSelectionWrtRatedCurrent = view.IsAutoSelectionWrtRatedCurrent;
            ShowMotor();
        }

        public void NumberOfPolesValueChanged()
        {
            if (!int.TryParse(view.NumberOfPoles, out var poles) || poles <= 0)
            {
                view.NumberOfPoles = numberOfPoles.ToString();
                return;
            }

            numberOfPoles = poles;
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
                ApplyMotor(ViewMotor);
            }
        }

        public void RatedPowerValueChanged()
        {
            if (!view.RatedPower.TryParseDouble(out var shown) || shown <= 0)
            {
                RaiseFieldError("DataTab_RatedPower_OutOfRange_Error", nameof(RatedPower_Description));
                ShowMotor();
                return;
            }

            SelectByRating(UnitConverter.FromDisplay(shown, Quantity.Power, Model.Metric), false);
        }

        public void RatedCurrentValueChanged()
        {
            if (!view.RatedCurrent.TryParseDouble(out var shown) || shown <= 0)
            {
                RaiseFieldError("DataTab_RatedCurrent_OutOfRange_Error", nameof(RatedCurrent_Description));
                ShowMotor();
                return;
            }

            SelectByRating(UnitConverter.FromDisplay(shown, Quantity.Current, Model.Metric), true);
        }

        /// <summary>
        /// Opens the motor selection form; the motor picked with OK becomes the tab's motor and
        /// its ratings the requested ones.
        /// </summary>
        public void SelectMotorClicked()
        {
            controller.Execute(new SelectMotorManualCommandData(Model, ViewMotor, motor =>
            {
                if (motor == null)
                {
                    return;
                }

                requestedRatedPower = motor.RatedPower;
                requestedRatedCurrent = motor.RatedCurrent;
                ClearNotification();
                ApplyMotor(motor);
            }));
        }

        /// <summary>
        /// Shows the motor section again from the model; a motor set on the model by others
        /// becomes the tab's motor with its ratings as the requested ones.
        /// </summary>
        public void MotorSummaryClicked()
        {
            var motor = Model.Motor;
            if (motor != null && !motor.IsEmpty && !ReferenceEquals(motor, ViewMotor))
            {
                ViewMotor = motor;
                numberOfPoles = motor.NumberOfPoles > 0 ? motor.NumberOfPoles : numberOfPoles;
                requestedRatedPower = motor.RatedPower;
                requestedRatedCurrent = motor.RatedCurrent;
            }

            ShowMotor();
        }

        /// <summary>
        /// A catalogue motor's frequency double replaces it (wound for the supply voltage, as the
        /// catalogue gives its motors); without one the motor is chosen anew by rating.
        /// </summary>
        public void HandleFrequencyDoubleQueried(FrequencyDoubleQueried e)
        {
            if (!isFrequencyDoubleQueried || e == null)
            {
                return;
            }

            if (e.Motor != null)
            {
                // The double comes as listed; the smallest motor of its power for the supply is
                // the same motor wound for the supply voltage.
                ApplyMotor(FindMotor(e.Motor.RatedPower, false) ?? e.Motor);
            }
            else
            {
                SelectAgain();
            }
        }

        /// <summary>
        /// When the shown custom motor was deleted, a motor is chosen anew by rating.
        /// </summary>
        public void HandleMotorDelete(ItemDeleted<Motor> e)
        {
            if (e?.Item != null && IsShownCustomMotor(e.Item))
            {
                SelectAgain();
            }
        }

        /// <summary>
        /// When the shown custom motor was edited, its new data are used.
        /// </summary>
        public void HandleMotorUpdate(ItemUpdated<Motor> e)
        {
            if (e?.Item != null && IsShownCustomMotor(e.Item))
            {
                requestedRatedPower = e.Item.RatedPower;
                requestedRatedCurrent = e.Item.RatedCurrent;
                ApplyMotor(e.Item);
            }
        }

        #endregion

        #region Load

        /// <summary>
        /// Opens the load selection form; the load picked with OK becomes the model's load and
        /// joins the load type list.
        /// </summary>
        public void CustomLoadsClicked()
        {
            controller.Execute(new SelectLoadCommandData(Model.Metric, Model.Load, load =>
            {
                if (load == null)
                {
                    return;
                }

                RememberCustomLoad(load);
                ApplyLoad(load);
            }));
        }

        public void SelectedLoadChanged()
        {
            var load = LoadCandidates().FirstOrDefault(l => l.Id.ToString() == view.LoadType);
            if (load == null)
            {
                ShowLoad();
                return;
            }

            ApplyLoad(load);
        }

        public void SimulationTypeChecked()
        {
            Model.IsSimulationBasedOnLoadClass = view.IsSimulationBasedOnLoadClass;
            ShowLoad();
        }

        public void SelectedLoadClassChanged()
        {
            var loadClass = Model.LoadClass;
            if (!string.IsNullOrEmpty(view.SelectedLoadClass) && Enum.TryParse(view.SelectedLoadClass, out ReducedOverLoadClassType chosen)
                && Enum.IsDefined(chosen))
            {
                loadClass = chosen;
            }

            Model.LoadClass = loadClass;
            ShowLoad();
        }

        /// <summary>
        /// The list keys are factors of the motor's rated current; 0 means no limit.
        /// </summary>
        public void RelativeStartingCurrentValueChanged()
        {
            if (view.RelStartingCurrentLimit.TryParseDouble(out var factor) && factor >= 0)
            {
                Model.RelStartingCurrentLimit = factor;
            }

            ShowLoad();
        }

        public void LoadTorqueAtRatedSpeedValueChanged()
        {
            if (!view.TorqueAtRatedSpeed.TryParseDouble(out var shown)
                || shown < view.TorqueAtRatedSpeedLowerLimit || shown > view.TorqueAtRatedSpeedUpperLimit)
            {
                RaiseFieldError("DataTab_LoadTorqueAtRatedSpeed_OutOfRange_Error", nameof(LoadTorqueAtRatedSpeed_Description));
                ShowLoad();
                return;
            }

            ClearNotification();
            Model.LoadTorqueAtRatedSpeed = UnitConverter.FromDisplay(shown, Quantity.Torque, Model.Metric);
            ShowLoad();
        }

        public void LoadMomentOfInertiaValueChanged()
        {
            var upper = UnitConverter.ToDisplay(MaxLoadMomentOfInertia, Quantity.MomentOfInertia, Model.Metric);
            if (!view.MomentOfInertia.TryParseDouble(out var shown) || shown < 0 || shown > upper)
            {
                RaiseFieldError("DataTab_MomentOfInertiaLoad_OutOfRange_Error", nameof(ModelPropertyDescription_MomentOfInertiaLoad));
                ShowLoad();
                return;
            }

            ClearNotification();
            Model.LoadMomentOfInertia = UnitConverter.FromDisplay(shown, Quantity.MomentOfInertia, Model.Metric);
            ShowLoad();
        }

        public void LoadMomentOfInertiaEstimatorTypeChanged()
        {
            if (!string.IsNullOrEmpty(view.EstimationMethod) && Enum.TryParse(view.EstimationMethod, out MomentOfInertiaEstimatorType estimator)
                && Enum.IsDefined(estimator))
            {
                Model.EstimatorType = estimator;
            }

            ShowLoad();
        }

        /// <summary>
        /// Measured starting time for the inertia estimation from a known starting time.
        /// </summary>
        public void StartingTimeValueChanged()
        {
            if (!view.StartingTime.TryParseDouble(out var seconds)
                || seconds < MinMeasuredStartingTime || seconds > CalculationModel.MaxStartTimeAfterRamp)
            {
                RaiseFieldError("DataTab_MomentOfInertiaStartingTime_OutOfRange_Error", nameof(ModelPropertyDescription_MomentOfInertiaStartingTime));
                ShowLoad();
                return;
            }

            ClearNotification();
            Model.MeasuredStartingTime = seconds;
            ShowLoad();
        }

        public void StartingTypeDOLChecked()
        {
            Model.MeasuredStartingType = view.IsDOLStartingType ? StartingTimeType.DOL : StartingTimeType.SD;
            ShowLoad();
        }

        /// <summary>
        /// Shows the load section again from the model.
        /// </summary>
        public void LoadSummaryClicked()
        {
            ShowLoad();
        }

        /// <summary>
        /// A deleted custom load leaves the list; when it is the model's load, the linear load
        /// takes its place.
        /// </summary>
        public void HandleLoadDelete(ItemDeleted<Load> e)
        {
            if (e?.Item == null)
            {
                return;
            }

            customLoads.RemoveAll(l => IsSameLoad(l, e.Item));
            if (Model.Load != null && Model.Load.IsCustom && IsSameLoad(Model.Load, e.Item))
            {
                ApplyLoad(Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear));
            }
            else
            {
                ShowLoad();
            }
        }

        /// <summary>
        /// An edited custom load replaces its old version in the list, and in the model when it
        /// is the model's load.
        /// </summary>
        public void HandleLoadUpdate(ItemUpdated<Load> e)
        {
            if (e?.Item == null || !e.Item.IsCustom)
            {
                return;
            }

            var isModelLoad = Model.Load != null && Model.Load.IsCustom && IsSameLoad(Model.Load, e.Item);
            customLoads.RemoveAll(l => IsSameLoad(l, e.Item));
            RememberCustomLoad(e.Item);
            if (isModelLoad)
            {
                ApplyLoad(e.Item);
            }
            else
            {
                ShowLoad();
            }
        }

        #endregion

        #region Showing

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

            view.SetTextBoxProperties(v => v.RatedPower, false, PowerDecimals, RatedPowerValueChanged);
            view.SetTextBoxProperties(v => v.RatedCurrent, false, CurrentDecimals, RatedCurrentValueChanged, CurrentDecimalDigits);
            view.SetTextBoxProperties(v => v.TorqueAtRatedSpeed, false, TorqueDecimals, LoadTorqueAtRatedSpeedValueChanged);
            view.SetTextBoxProperties(v => v.MomentOfInertia, false, InertiaDecimals, LoadMomentOfInertiaValueChanged);
            view.SetTextBoxProperties(v => v.StartingTime, false, StartingTimeDecimals, StartingTimeValueChanged);
        }

        /// <summary>
        /// Environment and supply in shown units; a value missing from the options (e.g. from a
        /// project file) is added to them so it can be shown.
        /// </summary>
        private void ShowSupply()
        {
            var metric = Model.Metric;
            var temperature = Model.EnvironmentalCondition.GetScaledValue(e => e.Temperature).ToDisplayString(TemperatureDecimals);
            var altitude = Model.EnvironmentalCondition.GetScaledValue(e => e.Altitude).ToDisplayString(AltitudeDecimals);
            var frequency = Model.Supply.GetScaledValue(s => s.Frequency).ToDisplayString(FrequencyDecimals);
            var voltage = Model.Supply.GetScaledValue(s => s.Voltage).ToDisplayString(VoltageDecimals);

            view.InitTemperature(UnitConverter.Unit(Quantity.Temperature, metric), OptionsWith(SupplyOptions.Temperatures(metric), temperature));
            view.InitAltitude(UnitConverter.Unit(Quantity.Altitude, metric), OptionsWith(SupplyOptions.Altitudes(metric), altitude));
            view.InitFrequency(UnitConverter.Unit(Quantity.Frequency, metric), OptionsWith(SupplyOptions.Frequencies(metric), frequency));
            view.InitVoltage(UnitConverter.Unit(Quantity.Voltage, metric), OptionsWith(SupplyOptions.Voltages(metric), voltage));
            view.Temperature = temperature;
            view.Altitude = altitude;
            view.Frequency = frequency;
            view.Voltage = voltage;
            view.IsITNetwork = Model.Supply.IsITNetwork;
        }

        private void ShowMotor()
        {
            var metric = Model.Metric;
            var motor = ViewMotor;

            view.IsAutoSelectionWrtRatedCurrent = IsAutoSelectionWrtRatedCurrent;
            view.NumberOfPoles = numberOfPoles.ToString();
            view.ServiceFactor = serviceFactor.ToDisplayString(ServiceFactorDecimals);
            view.RatedPower = requestedRatedPower > 0 ? PowerText(requestedRatedPower) : string.Empty;
            view.RatedCurrent = requestedRatedCurrent > 0 ? CurrentText(requestedRatedCurrent) : string.Empty;

            view.ClearMotorTorqueCurve();
            view.ClearMotorCurrentCurve();
            if (motor.IsEmpty)
            {
                view.Manufacturer = string.Empty;
                view.MotorLabel = LocalizationHelper.GetString("Motor_NoMotorSelected_Description");
                view.ActualRatedPower = string.Empty;
                view.ActualRatedCurrent = string.Empty;
                view.ActualRatedTorque = string.Empty;
                view.ActualRelBreakDownTorque = string.Empty;
                view.ActualRelPullupTorque = string.Empty;
                return;
            }

            view.Manufacturer = motor.Manufacturer ?? string.Empty;
            view.MotorLabel = MotorLabel(motor);
            view.ActualRatedPower = PowerText(motor.RatedPower);
            view.ActualRatedCurrent = CurrentText(motor.RatedCurrent);
            view.ActualRatedTorque = UnitConverter.ToDisplay(motor.EffectiveRatedTorque, Quantity.Torque, metric).ToDisplayString(TorqueDecimals);
            view.ActualRelBreakDownTorque = motor.CurveType != MotorCurveType.StartingTorqueOnly && motor.RelBreakdownTorque > 0
                ? motor.RelBreakdownTorque.ToDisplayString(RelTorqueDecimals)
                : string.Empty;
            view.ActualRelPullupTorque = motor.CurveType == MotorCurveType.WithPullUpAndBreakdownTorque && motor.RelPullUpTorque > 0
                ? motor.RelPullUpTorque.ToDisplayString(RelTorqueDecimals)
                : string.Empty;

            // The curves are straight lines between the characteristic points, so these points
            // draw them exactly.
            var synchronousSpeed = motor.SynchronousSpeed;
            if (synchronousSpeed > 0)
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

        private void ShowLoad()
        {
            var metric = Model.Metric;
            var load = Model.Load;
            RememberCustomLoad(load);

            // The flag first: the load type and load class setters choose the label by it.
            view.IsSimulationBasedOnLoadClass = Model.IsSimulationBasedOnLoadClass;
            view.UpdateLoadTypeOptions(LoadTypeOptions);
            view.LoadType = load.Id.ToString();
            view.SelectedLoadClass = Model.LoadClass.ToString();

            view.TorqueAtRatedSpeedLowerLimit = 0;
            view.TorqueAtRatedSpeedUpperLimit = UnitConverter.ToDisplay(LoadTorqueLimit(), Quantity.Torque, metric);
            view.TorqueAtRatedSpeed = UnitConverter.ToDisplay(Model.LoadTorqueAtRatedSpeed, Quantity.Torque, metric).ToDisplayString(TorqueDecimals);
            view.MomentOfInertia = UnitConverter.ToDisplay(Model.LoadMomentOfInertia, Quantity.MomentOfInertia, metric).ToDisplayString(InertiaDecimals);

            var limit = Model.RelStartingCurrentLimit.ToDisplayString(RelStartingCurrentLimitDecimals);
            view.InitRelStartingCurrentLimitList(RelativeCurrentUnit, OptionsWith(SupplyOptions.RelStartingCurrentLimits(), limit));
            view.RelStartingCurrentLimit = limit;

            view.EstimationMethod = Model.EstimatorType.ToString();
            view.StartingTime = Model.MeasuredStartingTime.ToDisplayString(StartingTimeDecimals);
            view.IsDOLStartingType = Model.MeasuredStartingType == StartingTimeType.DOL;

            // A selection by load class needs no load data; the no-load type has none; a custom
            // load brings its own torque.
            var byLoadClass = Model.IsSimulationBasedOnLoadClass;
            var hasLoad = load.LoadType != LoadType.None;
            var byStartingTime = Model.EstimatorType == MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime;
            view.TorqeuAtRatedSpeedFieldEnabled = !byLoadClass && hasLoad && !load.IsCustom;
            view.EstimationMethodFieldEnabled = !byLoadClass && hasLoad;
            view.MomentOfInertiaFieldEnabled = !byLoadClass && hasLoad && Model.EstimatorType == MomentOfInertiaEstimatorType.NoMomentOfInertiaEstimator;
            view.StartingTimeSectionVisible = byStartingTime;
            view.StartingTimeSectionEnabled = !byLoadClass && byStartingTime;

            // In % of the torque at rated speed over % of rated speed; the view adds the 100 %
            // reference line.
            view.ClearLoadTorqueCurve();
            var isCustomCurve = load.CurveType == LoadCurveType.Custom;
            var step = isCustomCurve ? 100 / (Load.CurvePointCount - 1) : LoadChartStep;
            for (var percent = 0; percent <= 100; percent += step)
            {
                var torque = hasLoad ? load.RelTorqueAt(percent / 100.0) * 100 : 0;
                view.AddDataPointToLoadTorqueCurve(percent, torque, isCustomCurve, false);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Chooses the motor for a requested rating; without a motor large enough the request is
        /// refused and the previous one shown again.
        /// </summary>
        private void SelectByRating(double ratedValue, bool isRatedCurrent)
        {
            var motor = FindMotor(ratedValue, isRatedCurrent);
            if (motor == null)
            {
                RaiseFieldError("DataTab_NoSuitableMotor_Error", isRatedCurrent ? nameof(RatedCurrent_Description) : nameof(RatedPower_Description));
                ShowMotor();
                return;
            }

            ClearNotification();
            if (isRatedCurrent)
            {
                requestedRatedCurrent = ratedValue;
                requestedRatedPower = motor.RatedPower;
            }
            else
            {
                requestedRatedPower = ratedValue;
                requestedRatedCurrent = motor.RatedCurrent;
            }

            ApplyMotor(motor);
        }

        /// <summary>
        /// After a change of supply, poles or the motor repository: the motor for the requested
        /// rating, or none (with a notice) when there is no such motor.
        /// </summary>
        private void SelectAgain()
        {
            var requested = RequestedValue();
            var motor = requested > 0 ? FindMotor(requested, IsAutoSelectionWrtRatedCurrent) : null;
            if (motor != null)
            {
                ApplyMotor(motor);
                return;
            }

            if (!ViewMotor.IsEmpty || requested > 0)
            {
                RaiseFieldError("DataTab_NoSuitableMotor_Error", IsAutoSelectionWrtRatedCurrent ? nameof(RatedCurrent_Description) : nameof(RatedPower_Description));
            }

            ApplyMotor(null);
        }

        private Motor FindMotor(double ratedValue, bool isRatedCurrent)
        {
            Motor found = null;
            controller.Execute(new SelectMotorAutomaticCommandData(Model, ratedValue, isRatedCurrent, motor => found = motor)
            {
                NumberOfPoles = numberOfPoles
            });
            return found;
        }

        /// <summary>
        /// Makes a copy of the motor (null = none) the tab's and the model's motor with the chosen
        /// service factor, and tells the others.
        /// </summary>
        private void ApplyMotor(Motor motor)
        {
            Motor chosen;
            if (motor == null || motor.IsEmpty)
            {
                chosen = Placeholder();
            }
            else
            {
                chosen = motor.Clone();
                chosen.Metric = Model.Metric;
                chosen.ServiceFactor = serviceFactor;
                if (chosen.NumberOfPoles > 0)
                {
                    numberOfPoles = chosen.NumberOfPoles;
                }
            }

            ViewMotor = chosen;
            Model.SetMotor(chosen);
            EventAggregator.Instance.Publish(new MotorSelected(chosen));
            ShowMotor();
            // The load torque and an estimated inertia follow the motor.
            ShowLoad();
        }

        /// <summary>
        /// Makes a copy of the load in the model's units the model's load and tells the others.
        /// </summary>
        private void ApplyLoad(Load load)
        {
            var chosen = new Load(load, false);
            chosen.ChangeMetric(Model.Metric);
            Model.SetLoad(chosen);
            EventAggregator.Instance.Publish(new SelectedLoadChanged(chosen));
            ShowLoad();
        }

        private void RememberCustomLoad(Load load)
        {
            if (load != null && load.IsCustom && !customLoads.Any(l => IsSameLoad(l, load)))
            {
                customLoads.Add(new Load(load, false));
            }
        }

        private IEnumerable<Load> LoadCandidates()
        {
            return Load.PredefinedLoadTypes.Concat(customLoads);
        }

        private static bool IsSameLoad(Load a, Load b)
        {
            return a.Id == b.Id || (a.IsCustom && b.IsCustom && !string.IsNullOrEmpty(a.Designation) && a.Designation == b.Designation);
        }

        private bool IsShownCustomMotor(Motor motor)
        {
            return ViewMotor.IsCustom
                && (ViewMotor.Id == motor.Id || (!string.IsNullOrEmpty(motor.OrderNo) && motor.OrderNo == ViewMotor.OrderNo));
        }

        private double RequestedValue()
        {
            return IsAutoSelectionWrtRatedCurrent ? requestedRatedCurrent : requestedRatedPower;
        }

        /// <summary>
        /// The empty motor with the chosen poles and service factor, for the model's supply.
        /// </summary>
        private Motor Placeholder()
        {
            var motor = Motor.EmptyMotor(Model.Metric);
            motor.NumberOfPoles = numberOfPoles > 0 ? numberOfPoles : DefaultNumberOfPoles;
            motor.ServiceFactor = serviceFactor > 0 ? serviceFactor : 1.0;
            motor.Voltage = Model.Supply.Voltage;
            motor.Frequency = Model.Supply.Frequency;
            return motor;
        }

        private void UpdatePlaceholder()
        {
            if (ViewMotor.IsEmpty)
            {
                ViewMotor = Placeholder();
            }
        }

        /// <summary>
        /// Upper limit of the load torque at rated speed in Nm: the motor's breakdown torque, as
        /// a larger load torque stops the motor at any speed.
        /// </summary>
        private double LoadTorqueLimit()
        {
            var motor = Model.Motor;
            if (motor == null || motor.IsEmpty || motor.EffectiveRatedTorque <= 0)
            {
                return MaxLoadTorque;
            }

            var breakdown = motor.RelBreakdownTorque > 1 ? motor.RelBreakdownTorque : AssumedRelBreakdownTorque;
            return Math.Max(breakdown * motor.EffectiveRatedTorque, Model.LoadTorqueAtRatedSpeed);
        }

        private string PowerText(double kilowatt)
        {
            return UnitConverter.ToDisplay(kilowatt, Quantity.Power, Model.Metric).ToDisplayString(PowerDecimals);
        }

        private static string CurrentText(double ampere)
        {
            return ampere.ToDisplayString(CurrentDecimalDigits(ampere));
        }

        /// <summary>
        /// Decimal digits of a rated current: small currents need more of them.
        /// </summary>
        private static int CurrentDecimalDigits(double ampere)
        {
            if (ampere < 10)
            {
                return CurrentDecimals;
            }

            return ampere < 100 ? 1 : 0;
        }

        private static string MotorLabel(Motor motor)
        {
            var label = string.Join(" ", new[] { motor.Manufacturer, motor.OrderNo }.Where(s => !string.IsNullOrWhiteSpace(s)));
            return string.IsNullOrEmpty(label) ? LocalizationHelper.GetString("Motor_CustomMotor_Description") : label;
        }

        private static IEnumerable<KeyValuePair<string, string>> OptionsWith(IEnumerable<KeyValuePair<string, string>> options, string key)
        {
            var list = options.ToList();
            if (!list.Any(o => o.Key == key))
            {
                list.Add(new KeyValuePair<string, string>(key, key));
            }

            return list;
        }

        private void RaiseFieldError(string messageId, string fieldId)
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(messageId), fieldId));
        }

        #endregion
    }
}
