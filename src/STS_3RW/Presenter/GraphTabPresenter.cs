/*
 * Shows and edits the soft-start parameters of a CalculationModel and draws its torque and current
 * curves over speed. The constructor gives the view its units, limits and one change callback per
 * text box, then fills it through RefreshView. Each callback parses the view's text and checks it
 * against fixed or motor-derived limits. Through SetParameter it then either writes the model and
 * clears the notification, or raises an error on that field. Both paths end in ShowParameters,
 * which rewrites every field from the model. RefreshView also redraws both charts from the model's
 * curves and reports the calculation's first message by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the graph tab: application parameters and the charts of soft start against
    /// direct-on-line start. Relative currents and torques are factors of the motor's rated values.
    /// </summary>
    public class GraphTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>
        /// Inclusive bounds for the starting voltage as shown, in percent; the model holds the
        /// converted value, so 50 shown becomes 0.5.
        /// </summary>
        private const double MinStartingVoltagePercent = 10;
        private const double MaxStartingVoltagePercent = 100;
        /// <summary>
        /// Inclusive bounds in seconds for the ramp time; MaxRampTime also caps the real starting
        /// time.
        /// </summary>
        private const double MinRampTime = 0;
        private const double MaxRampTime = 360;
        /// <summary>
        /// Lower bound of the current limit as a factor of rated current; ShowParameters pushes it
        /// to the view, and IsCurrentLimitInRange checks against the view's values.
        /// </summary>
        private const double MinRelCurrentLimit = 1;

        /// <summary>Without a motor; with one, its starting current factor, as a higher limit cannot act.</summary>
        private const double MaxRelCurrentLimit = 10;

        /// <summary>
        /// Cap on points per chart series, applied by Thin.
        /// </summary>
        private const int MaxChartPoints = 100;

        /// <summary>
        /// Each decimals constant serves both as the text box scale and as the format in
        /// ShowParameters, so typed and shown values round alike.
        /// </summary>
        private const int StartingVoltageDecimals = 0;
        private const int TimeDecimals = 1;
        private const int RelCurrentDecimals = 2;
        private const int AbsCurrentDecimals = 1;
        private const int RelTorqueDecimals = 2;
        private const int AbsTorqueDecimals = 1;

        /// <summary>
        /// Only this presenter writes to the view; the view calls back through the Presenter
        /// property set in the constructor.
        /// </summary>
        private readonly IGraphTabControl view;

        public GraphTabPresenter(IGraphTabControl view, CalculationModel model)
        {
            this.view = view;
            Model = model;

            // Set before any callback is registered, so the view can reach the presenter from the
            // first event.
            view.Presenter = this;

            var metric = model.Metric;
            view.SetAbsStartingCurrentUnit(UnitConverter.Unit(Quantity.Current, metric));
            view.SetStartingTimeUnit(UnitConverter.Unit(Quantity.Time, metric));
            view.SetRealStartingTimeUnit(UnitConverter.Unit(Quantity.Time, metric));
            view.SetStartingVoltageUnit(UnitConverter.Unit(Quantity.Percent, metric));
            view.SetAbsStartingTorqueUnit(UnitConverter.Unit(Quantity.Torque, metric));

            view.StartingVoltageLowerLimit = MinStartingVoltagePercent;
            view.StartingVoltageUpperLimit = MaxStartingVoltagePercent;
            view.StartingTimeLowerLimit = MinRampTime;
            view.StartingTimeUpperLimit = MaxRampTime;

            // The sign flag is false for all fields, so none of them takes a negative value.
            view.SetTextBoxProperties(v => v.StartingVoltage, false, StartingVoltageDecimals, StartingVoltageValueChanged);
            view.SetTextBoxProperties(v => v.StartingTime, false, TimeDecimals, StartingTimeValueChanged);
            view.SetTextBoxProperties(v => v.RealStartingTime, false, TimeDecimals, RealStartingTimeValueChanged);
            view.SetTextBoxProperties(v => v.RelStartingCurrent, false, RelCurrentDecimals, RelativeStartingCurrentValueChanged);
            view.SetTextBoxProperties(v => v.AbsStartingCurrent, false, AbsCurrentDecimals, AbsoluteStartingCurrentValueChanged);
            view.SetTextBoxProperties(v => v.RelStartingTorque, false, RelTorqueDecimals, RelativeStartingTorqueValueChanged);
            view.SetTextBoxProperties(v => v.AbsStartingTorque, false, AbsTorqueDecimals, AbsoluteStartingTorqueValueChanged);

            // Runs last, after units and limits are set, so the first values shown already carry
            // them.
            RefreshView();
        }

        public CalculationModel Model { get; }

        /// <summary>
        /// These description properties also serve as field ids: errors pass them through nameof,
        /// and notifications name the field they belong to.
        /// </summary>
        public string ApplicationParameters_StartingTime_Description => LocalizationHelper.GetString("ApplicationParameters_StartingTime_Description");

        public string ApplicationParameters_RealStartingTime_Description => LocalizationHelper.GetString("ApplicationParameters_RealStartingTime_Description");

        public string ModelPropertyDescription_AbsoluteStartingCurrentLimit => LocalizationHelper.GetString("ModelPropertyDescription_AbsoluteStartingCurrentLimit");

        public string ModelPropertyDescription_RelativeStartingCurrent => LocalizationHelper.GetString("ModelPropertyDescription_RelativeStartingCurrent");

        public string ApplicationParameters_StartingVoltage_Description => LocalizationHelper.GetString("ApplicationParameters_StartingVoltage_Description");

        public string ApplicationParameters_RelativeStartingTorque_Description => LocalizationHelper.GetString("ApplicationParameters_RelativeStartingTorque_Description");

        public string ApplicationParameters_AbsoluteStartingTorque_Description => LocalizationHelper.GetString("ApplicationParameters_AbsoluteStartingTorque_Description");

        /// <summary>
        /// Guards every division by the motor's rated current; an empty catalogue motor or one with
        /// zero rated current counts as no motor.
        /// </summary>
        private bool HasMotor => !Model.Motor.IsEmpty && Model.Motor.RatedCurrent > 0;

        public void Accept(IPresenterVisitor visitor)
        {
            // Double dispatch: the visitor receives the concrete presenter type.
            visitor.Visit(this);
        }

        /// <summary>Called by StsEngine after each calculation.</summary>
        public void RefreshView()
        {
            ShowParameters();
            DrawCharts();
            ReportSimulationMessages();
        }

        public void ApplicationParametersSummaryClicked()
        {
            // Rewrites the fields from the model and drops any text the user typed but that was
            // not applied.
            ShowParameters();
        }

        public void CurrentLimitingChecked()
        {
            // Takes the check box state into the model first, so ShowParameters enables the
            // current fields from the new state.
            Model.IsCurrentLimiting = view.IsCurrentLimiting;
            ShowParameters();
        }

        public void StartingVoltageValueChanged()
        {
            // TryParseDouble must succeed before the range test uses percent, because the &&
            // short-circuits; percent is captured by the apply lambda.
            var valid = view.StartingVoltage.TryParseDouble(out var percent) && percent >= MinStartingVoltagePercent && percent <= MaxStartingVoltagePercent;
            SetParameter(valid, "GraphTab_StartingVoltage_OutOfRange_Error", nameof(ApplicationParameters_StartingVoltage_Description),
                () => Model.StartingVoltage = UnitConverter.FromDisplay(percent, Quantity.Percent, Model.Metric));
        }

        /// <summary>The ramp time.</summary>
        public void StartingTimeValueChanged()
        {
            // The ramp time is stored in seconds without unit conversion; 0 is allowed.
            var valid = view.StartingTime.TryParseDouble(out var seconds) && seconds >= MinRampTime && seconds <= MaxRampTime;
            SetParameter(valid, "GraphTab_StartingTime_OutOfRange_Error", nameof(ApplicationParameters_StartingTime_Description),
                () => Model.RampTime = seconds);
        }

        /// <summary>Sets the ramp time so the soft start takes the given time.</summary>
        public void RealStartingTimeValueChanged()
        {
            const string messageId = "GraphTab_RealStartingTime_OutOfRange_Error";
            // Unlike the ramp time, 0 is rejected, and a motor is required.
            var valid = view.RealStartingTime.TryParseDouble(out var seconds) && HasMotor && seconds > 0 && seconds <= MaxRampTime;
            SetParameter(valid, messageId, nameof(ApplicationParameters_RealStartingTime_Description), () =>
            {
                // No ramp gives a finished start: the ramp stays.
                if (!Model.SetRealStartingTime(seconds))
                {
                    // SetParameter has already cleared the notification before apply runs, so this
                    // error is the one that stays shown.
                    RaiseFieldError(messageId, nameof(ApplicationParameters_RealStartingTime_Description));
                }
            });
        }

        public void RelativeStartingCurrentValueChanged()
        {
            // The limits come from the view, as ShowParameters last set them, so the accepted
            // range follows the current motor.
            var valid = view.RelStartingCurrent.TryParseDouble(out var factor) && IsCurrentLimitInRange(factor);
            SetParameter(valid, "GraphTab_RelativeStartingCurrent_OutOfRange_Error", nameof(ModelPropertyDescription_RelativeStartingCurrent),
                () => Model.CurrentLimit = factor);
        }

        public void AbsoluteStartingCurrentValueChanged()
        {
            // HasMotor is tested before the division, so a zero rated current is never divided by.
            // Example: a rated current of 20 A and 80 typed give the factor 4.
            var valid = view.AbsStartingCurrent.TryParseDouble(out var ampere) && HasMotor && IsCurrentLimitInRange(ampere / Model.Motor.RatedCurrent);
            SetParameter(valid, "GraphTab_AbsoluteStartingCurrent_OutOfRange_Error", nameof(ModelPropertyDescription_AbsoluteStartingCurrentLimit),
                () => Model.CurrentLimit = ampere / Model.Motor.RatedCurrent);
        }

        public void RelativeStartingTorqueValueChanged()
        {
            var valid = view.RelStartingTorque.TryParseDouble(out var factor) && IsStartingTorqueReachable(factor);
            SetParameter(valid, "GraphTab_RelativeStartingTorque_OutOfRange_Error", nameof(ApplicationParameters_RelativeStartingTorque_Description),
                () => Model.RelStartingTorque = factor);
        }

        public void AbsoluteStartingTorqueValueChanged()
        {
            // No motor or no rated torque yields factor 0, which IsStartingTorqueReachable
            // rejects, so the field gets an error.
            var ratedTorque = HasMotor ? Model.Motor.EffectiveRatedTorque : 0;
            // The shown torque is converted back to model units before it is divided by the rated
            // torque.
            var factor = view.AbsStartingTorque.TryParseDouble(out var shown) && ratedTorque > 0
                ? UnitConverter.FromDisplay(shown, Quantity.Torque, Model.Metric) / ratedTorque
                : 0;
            SetParameter(IsStartingTorqueReachable(factor), "GraphTab_AbsoluteStartingTorque_OutOfRange_Error", nameof(ApplicationParameters_AbsoluteStartingTorque_Description),
                () => Model.RelStartingTorque = factor);
        }

        /// <summary>
        /// On invalid input the model stays unchanged, and the closing ShowParameters replaces the
        /// typed text with the model's value.
        /// </summary>
        private void SetParameter(bool isValid, string messageId, string fieldId, Action apply)
        {
            if (isValid)
            {
                // Cleared before apply, so an error raised inside apply is not lost.
                ClearNotification();
                apply();
            }
            else
            {
                RaiseFieldError(messageId, fieldId);
            }

            ShowParameters();
        }

        private bool IsCurrentLimitInRange(double factor)
        {
            // Both bounds are inclusive.
            return factor >= view.RelStartingCurrentLowerLimit && factor <= view.RelStartingCurrentUpperLimit;
        }

        /// <summary>True when the starting voltage giving this torque is within its limits.</summary>
        private bool IsStartingTorqueReachable(double relTorque)
        {
            // Starting torque is taken to grow with the square of the voltage, so the needed
            // voltage factor is the square root of the torque ratio. Example: the motor's factor
            // 2.0 and a requested 0.5 give sqrt(0.25) = 0.5, shown as 50 percent.
            var motorStartingTorque = HasMotor ? Model.Motor.RelStartingTorque : 0;
            if (motorStartingTorque <= 0 || relTorque <= 0)
            {
                return false;
            }

            var percent = UnitConverter.ToDisplay(Math.Sqrt(relTorque / motorStartingTorque), Quantity.Percent, Model.Metric);
            // The tolerance widens both bounds, so torques computed from a voltage exactly at a
            // limit are not rejected by rounding.
            return percent >= MinStartingVoltagePercent - FilterValues.Tolerance && percent <= MaxStartingVoltagePercent + FilterValues.Tolerance;
        }

        private void ShowParameters()
        {
            var metric = Model.Metric;
            var motor = Model.Motor;
            var hasMotor = HasMotor;

            view.RelStartingCurrentLowerLimit = MinRelCurrentLimit;
            // The upper bound never falls below the current model limit, so the value already
            // shown always passes IsCurrentLimitInRange. Example: a motor starting current factor
            // of 7.2 with a limit of 3 gives 7.2; without a motor, 10.
            view.RelStartingCurrentUpperLimit = hasMotor && motor.StartingCurrentFactor > MinRelCurrentLimit
                ? Math.Max(motor.StartingCurrentFactor, Model.CurrentLimit)
                : Math.Max(MaxRelCurrentLimit, Model.CurrentLimit);

            view.StartingVoltage = UnitConverter.ToDisplay(Model.StartingVoltage, Quantity.Percent, metric).ToDisplayString(StartingVoltageDecimals);
            view.StartingTime = Model.RampTime.ToDisplayString(TimeDecimals);
            view.RealStartingTime = Model.RealStartingTime.ToDisplayString(TimeDecimals);
            view.IsCurrentLimiting = Model.IsCurrentLimiting;
            view.RelStartingCurrent = Model.CurrentLimit.ToDisplayString(RelCurrentDecimals);
            // The current is shown in amperes without unit conversion. Example: limit 4 times a
            // rated 20 A gives "80.0".
            view.AbsStartingCurrent = hasMotor ? (Model.CurrentLimit * motor.RatedCurrent).ToDisplayString(AbsCurrentDecimals) : string.Empty;
            // Both torque fields are left empty without a motor, because their values rest on the
            // motor's ratings.
            view.RelStartingTorque = hasMotor ? Model.RelStartingTorque.ToDisplayString(RelTorqueDecimals) : string.Empty;
            view.AbsStartingTorque = hasMotor
                ? UnitConverter.ToDisplay(Model.RelStartingTorque * motor.EffectiveRatedTorque, Quantity.Torque, metric).ToDisplayString(AbsTorqueDecimals)
                : string.Empty;

            // Without a motor nothing about the start can be given in absolute values.
            view.SetIsCurrentLimitingEnability(!hasMotor);
            // The relative and absolute current fields take the same condition, so they are always
            // enabled together.
            view.SetRelStartingCurrentEnability(!hasMotor || !Model.IsCurrentLimiting);
            view.SetAbsStartingCurrentEnability(!hasMotor || !Model.IsCurrentLimiting);
            view.SetRealStartingTimeEnability(!hasMotor);
        }

        private void DrawCharts()
        {
            // Each chart is cleared before its series are added, so a refresh never duplicates
            // points; the torque chart gets three series and the current chart two, in call order.
            view.ClearTorqueOverSpeedCurve();
            Draw(Model.SoftStartCurve, view.AddDataPointToSeriesSOSTTorqueOverSpeed, true);
            Draw(Model.DolCurve, view.AddDataPointToSeriesDOLTorqueOverSpeed, true);
            Draw(Model.LoadCurve, view.AddDataPointToSeriesLoadTorqueOverSpeed, true);
            view.ClearCurrentOverSpeedCurve();
            Draw(Model.SoftStartCurve, view.AddDataPointToSeriesSOSTCurrentOverSpeed, false);
            Draw(Model.DolCurve, view.AddDataPointToSeriesDOLCurrentOverSpeed, false);
        }

        private void Draw(IReadOnlyList<SimulationPoint> curve, Action<double, double, bool, bool, string> addPoint, bool isTorque)
        {
            foreach (var point in Thin(curve))
            {
                // Torque is converted to the shown unit, while current is plotted as stored;
                // markers and value labels are always off.
                addPoint(point.Speed, isTorque ? UnitConverter.ToDisplay(point.Torque, Quantity.Torque, Model.Metric) : point.Current, false, false, string.Empty);
            }
        }

        /// <summary>The most severe message of the last calculation, by default on the real starting time.</summary>
        private void ReportSimulationMessages()
        {
            // OrderBy is stable, so among messages of the same type the first in the list wins; no
            // messages clears the notification.
            var message = Model.Messages.OrderBy(m => m.Type).FirstOrDefault();
            if (message == null)
            {
                ClearNotification();
                return;
            }

            // Messages without a field id are attached to the real starting time field.
            RaiseNotification(new NotificationMessage(message.Type, message.Message,
                string.IsNullOrEmpty(message.FieldId) ? nameof(ApplicationParameters_RealStartingTime_Description) : message.FieldId,
                message.NotificationId));
        }

        /// <summary>At most MaxChartPoints points, evenly taken, always with the last one.</summary>
        private static IEnumerable<SimulationPoint> Thin(IReadOnlyList<SimulationPoint> curve)
        {
            // The step is the ceiling of Count / MaxChartPoints, at least 1. Example: 250 points
            // give step 3, so indices 0, 3 … 249 are kept, which is 84 points. An empty curve
            // gives step 1 and yields nothing.
            var step = Math.Max(1, (curve.Count + MaxChartPoints - 1) / MaxChartPoints);
            // The index test keeps the final point even when the step skips it, so a series may
            // hold one point more than the step alone would give.
            return curve.Where((point, i) => i % step == 0 || i == curve.Count - 1);
        }

        private void RaiseFieldError(string messageId, string fieldId)
        {
            // The message id is localized here; the field id is passed through unchanged.
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(messageId), fieldId));
        }
    }
}
