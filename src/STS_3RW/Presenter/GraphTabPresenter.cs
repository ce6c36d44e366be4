using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the graph tab: the soft starter's application parameters (starting voltage,
    /// ramp time, current limiting, starting torque, real starting time) and the charts of the
    /// soft start against the direct-on-line start. Inputs go into the calculation model; after
    /// each calculation StsEngine calls RefreshView, which shows the results and reports a start
    /// that is not possible. Relative currents and torques are factors of the motor's rated
    /// values, the starting voltage is in percent of the supply voltage.
    /// </summary>
    public class GraphTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>Limits of the starting voltage in percent of the supply voltage.</summary>
        public const double MinStartingVoltagePercent = 10;
        public const double MaxStartingVoltagePercent = 100;

        /// <summary>Limits of the ramp time in s.</summary>
        public const double MinRampTime = 0;
        public const double MaxRampTime = 360;

        /// <summary>Lowest current limit as a factor of the motor's rated current.</summary>
        public const double MinRelCurrentLimit = 1;

        /// <summary>
        /// Highest current limit while no motor is chosen; with a motor it is the motor's own
        /// starting current factor, since a higher limit cannot act.
        /// </summary>
        public const double MaxRelCurrentLimit = 10;

        /// <summary>Most points drawn per chart series.</summary>
        private const int MaxChartPoints = 100;

        private const int StartingVoltageDecimals = 0;
        private const int TimeDecimals = 1;
        private const int RelCurrentDecimals = 2;
        private const int AbsCurrentDecimals = 1;
        private const int RelTorqueDecimals = 2;
        private const int AbsTorqueDecimals = 1;

        private readonly IGraphTabControl view;

        public GraphTabPresenter(IGraphTabControl view, CalculationModel model)
        {
            ArgumentHelper.IsArgumentNull(view);
            ArgumentHelper.IsArgumentNull(model);

            this.view = view;
            Model = model;

            view.Presenter = this;

            view.SetAbsStartingCurrentUnit(UnitConverter.Unit(Quantity.Current, model.Metric));
            view.SetStartingTimeUnit(UnitConverter.Unit(Quantity.Time, model.Metric));
            view.SetRealStartingTimeUnit(UnitConverter.Unit(Quantity.Time, model.Metric));
            view.SetStartingVoltageUnit(UnitConverter.Unit(Quantity.Percent, model.Metric));
            view.SetAbsStartingTorqueUnit(UnitConverter.Unit(Quantity.Torque, model.Metric));

            view.StartingVoltageLowerLimit = MinStartingVoltagePercent;
            view.StartingVoltageUpperLimit = MaxStartingVoltagePercent;
            view.StartingTimeLowerLimit = MinRampTime;
            view.StartingTimeUpperLimit = MaxRampTime;

            view.SetTextBoxProperties(v => v.StartingVoltage, false, StartingVoltageDecimals, StartingVoltageValueChanged);
            view.SetTextBoxProperties(v => v.StartingTime, false, TimeDecimals, StartingTimeValueChanged);
            view.SetTextBoxProperties(v => v.RealStartingTime, false, TimeDecimals, RealStartingTimeValueChanged);
            view.SetTextBoxProperties(v => v.RelStartingCurrent, false, RelCurrentDecimals, RelativeStartingCurrentValueChanged);
            view.SetTextBoxProperties(v => v.AbsStartingCurrent, false, AbsCurrentDecimals, AbsoluteStartingCurrentValueChanged);
            view.SetTextBoxProperties(v => v.RelStartingTorque, false, RelTorqueDecimals, RelativeStartingTorqueValueChanged);
            view.SetTextBoxProperties(v => v.AbsStartingTorque, false, AbsTorqueDecimals, AbsoluteStartingTorqueValueChanged);

            RefreshView();
        }

        public CalculationModel Model { get; }

        public string ApplicationParameters_StartingTime_Description => LocalizationHelper.GetString("ApplicationParameters_StartingTime_Description");

        public string ApplicationParameters_RealStartingTime_Description => LocalizationHelper.GetString("ApplicationParameters_RealStartingTime_Description");

        public string ModelPropertyDescription_AbsoluteStartingCurrentLimit => LocalizationHelper.GetString("ModelPropertyDescription_AbsoluteStartingCurrentLimit");

        public string ModelPropertyDescription_RelativeStartingCurrent => LocalizationHelper.GetString("ModelPropertyDescription_RelativeStartingCurrent");

        public string ApplicationParameters_StartingVoltage_Description => LocalizationHelper.GetString("ApplicationParameters_StartingVoltage_Description");

        public string ApplicationParameters_RelativeStartingTorque_Description => LocalizationHelper.GetString("ApplicationParameters_RelativeStartingTorque_Description");

        public string ApplicationParameters_AbsoluteStartingTorque_Description => LocalizationHelper.GetString("ApplicationParameters_AbsoluteStartingTorque_Description");

        private bool HasMotor => Model.Motor != null && !Model.Motor.IsEmpty && Model.Motor.RatedCurrent > 0;

        public void Accept(IPresenterVisitor visitor)
        {
            ArgumentHelper.IsArgumentNull(visitor);
            visitor.Visit(this);
        }

        /// <summary>
        /// Shows the parameters and results of the last calculation, redraws both charts and
        /// reports what the calculation found (e.g. a stalling start).
        /// </summary>
        public void RefreshView()
        {
            ShowParameters();
            DrawCharts();
            ReportSimulationMessages();
        }

        /// <summary>
        /// Shows the application parameters again from the model.
        /// </summary>
        public void ApplicationParametersSummaryClicked()
        {
            ShowParameters();
        }

        public void CurrentLimitingChecked()
        {
            Model.IsCurrentLimiting = view.IsCurrentLimiting;
            ShowParameters();
        }

        public void StartingVoltageValueChanged()
        {
            if (!view.StartingVoltage.TryParseDouble(out var percent)
                || percent < view.StartingVoltageLowerLimit || percent > view.StartingVoltageUpperLimit)
            {
                RaiseFieldError("GraphTab_StartingVoltage_OutOfRange_Error", nameof(ApplicationParameters_StartingVoltage_Description));
                ShowParameters();
                return;
            }

            ClearNotification();
            Model.StartingVoltage = UnitConverter.FromDisplay(percent, Quantity.Percent, Model.Metric);
            ShowParameters();
        }

        /// <summary>
        /// The ramp time.
        /// </summary>
        public void StartingTimeValueChanged()
        {
            if (!view.StartingTime.TryParseDouble(out var seconds)
                || seconds < view.StartingTimeLowerLimit || seconds > view.StartingTimeUpperLimit)
            {
                RaiseFieldError("GraphTab_StartingTime_OutOfRange_Error", nameof(ApplicationParameters_StartingTime_Description));
                ShowParameters();
                return;
            }

            ClearNotification();
            Model.RampTime = seconds;
            ShowParameters();
        }

        /// <summary>
        /// Sets the ramp time so the soft start takes the given time.
        /// </summary>
        public void RealStartingTimeValueChanged()
        {
            if (!HasMotor || !view.RealStartingTime.TryParseDouble(out var seconds) || seconds <= 0 || seconds > MaxRampTime)
            {
                RaiseFieldError("GraphTab_RealStartingTime_OutOfRange_Error", nameof(ApplicationParameters_RealStartingTime_Description));
                ShowParameters();
                return;
            }

            ClearNotification();
            Model.SetRealStartingTime(seconds);
            ShowParameters();
        }

        public void RelativeStartingCurrentValueChanged()
        {
            if (!view.RelStartingCurrent.TryParseDouble(out var factor)
                || factor < view.RelStartingCurrentLowerLimit || factor > view.RelStartingCurrentUpperLimit)
            {
                RaiseFieldError("GraphTab_RelativeStartingCurrent_OutOfRange_Error", nameof(ModelPropertyDescription_RelativeStartingCurrent));
                ShowParameters();
                return;
            }

            ClearNotification();
            Model.CurrentLimit = factor;
            ShowParameters();
        }

        public void AbsoluteStartingCurrentValueChanged()
        {
            var ratedCurrent = HasMotor ? Model.Motor.RatedCurrent : 0;
            var factor = 0.0;
            if (ratedCurrent <= 0 || !view.AbsStartingCurrent.TryParseDouble(out var ampere)
                || (factor = ampere / ratedCurrent) < view.RelStartingCurrentLowerLimit || factor > view.RelStartingCurrentUpperLimit)
            {
                RaiseFieldError("GraphTab_AbsoluteStartingCurrent_OutOfRange_Error", nameof(ModelPropertyDescription_AbsoluteStartingCurrentLimit));
                ShowParameters();
                return;
            }

            ClearNotification();
            Model.CurrentLimit = factor;
            ShowParameters();
        }

        public void RelativeStartingTorqueValueChanged()
        {
            if (!view.RelStartingTorque.TryParseDouble(out var factor) || !SetStartingTorque(factor))
            {
                RaiseFieldError("GraphTab_RelativeStartingTorque_OutOfRange_Error", nameof(ApplicationParameters_RelativeStartingTorque_Description));
                ShowParameters();
                return;
            }

            ClearNotification();
            ShowParameters();
        }

        public void AbsoluteStartingTorqueValueChanged()
        {
            var ratedTorque = HasMotor ? Model.Motor.EffectiveRatedTorque : 0;
            if (ratedTorque <= 0 || !view.AbsStartingTorque.TryParseDouble(out var shown)
                || !SetStartingTorque(UnitConverter.FromDisplay(shown, Quantity.Torque, Model.Metric) / ratedTorque))
            {
                RaiseFieldError("GraphTab_AbsoluteStartingTorque_OutOfRange_Error", nameof(ApplicationParameters_AbsoluteStartingTorque_Description));
                ShowParameters();
                return;
            }

            ClearNotification();
            ShowParameters();
        }

        /// <summary>
        /// Sets the starting voltage that gives the relative starting torque, when that voltage is
        /// within the field's limits.
        /// </summary>
        private bool SetStartingTorque(double relTorque)
        {
            var motorStartingTorque = HasMotor ? Model.Motor.RelStartingTorque : 0;
            if (motorStartingTorque <= 0 || relTorque <= 0)
            {
                return false;
            }

            var percent = UnitConverter.ToDisplay(Math.Sqrt(relTorque / motorStartingTorque), Quantity.Percent, Model.Metric);
            if (percent < view.StartingVoltageLowerLimit - 1e-9 || percent > view.StartingVoltageUpperLimit + 1e-9)
            {
                return false;
            }

            Model.RelStartingTorque = relTorque;
            return true;
        }

        private void ShowParameters()
        {
            var metric = Model.Metric;
            var motor = Model.Motor;
            var hasMotor = HasMotor;

            view.RelStartingCurrentLowerLimit = MinRelCurrentLimit;
            view.RelStartingCurrentUpperLimit = hasMotor && motor.StartingCurrentFactor > MinRelCurrentLimit
                ? Math.Max(motor.StartingCurrentFactor, Model.CurrentLimit)
                : Math.Max(MaxRelCurrentLimit, Model.CurrentLimit);

            view.StartingVoltage = UnitConverter.ToDisplay(Model.StartingVoltage, Quantity.Percent, metric).ToDisplayString(StartingVoltageDecimals);
            view.StartingTime = Model.RampTime.ToDisplayString(TimeDecimals);
            view.RealStartingTime = Model.RealStartingTime.ToDisplayString(TimeDecimals);
            view.IsCurrentLimiting = Model.IsCurrentLimiting;
            view.RelStartingCurrent = Model.CurrentLimit.ToDisplayString(RelCurrentDecimals);
            view.AbsStartingCurrent = hasMotor ? (Model.CurrentLimit * motor.RatedCurrent).ToDisplayString(AbsCurrentDecimals) : string.Empty;
            view.RelStartingTorque = hasMotor ? Model.RelStartingTorque.ToDisplayString(RelTorqueDecimals) : string.Empty;
            view.AbsStartingTorque = hasMotor
                ? UnitConverter.ToDisplay(Model.RelStartingTorque * motor.EffectiveRatedTorque, Quantity.Torque, metric).ToDisplayString(AbsTorqueDecimals)
                : string.Empty;

            // Without a motor nothing about the start can be given in absolute values.
            view.SetIsCurrentLimitingEnability(!hasMotor);
            view.SetRelStartingCurrentEnability(!hasMotor || !Model.IsCurrentLimiting);
            view.SetAbsStartingCurrentEnability(!hasMotor || !Model.IsCurrentLimiting);
            view.SetRealStartingTimeEnability(!hasMotor);
        }

        /// <summary>
        /// Torque (soft start, direct on line, load) and current (soft start, direct on line)
        /// over speed in rpm, in shown units.
        /// </summary>
        private void DrawCharts()
        {
            var metric = Model.Metric;

            view.ClearTorqueOverSpeedCurve();
            foreach (var point in Thin(Model.SoftStartCurve))
            {
                view.AddDataPointToSeriesSOSTTorqueOverSpeed(point.Speed, UnitConverter.ToDisplay(point.Torque, Quantity.Torque, metric), false, false);
            }

            foreach (var point in Thin(Model.DolCurve))
            {
                view.AddDataPointToSeriesDOLTorqueOverSpeed(point.Speed, UnitConverter.ToDisplay(point.Torque, Quantity.Torque, metric), false, false);
            }

            foreach (var point in Thin(Model.LoadCurve))
            {
                view.AddDataPointToSeriesLoadTorqueOverSpeed(point.Speed, UnitConverter.ToDisplay(point.Torque, Quantity.Torque, metric), false, false);
            }

            view.ClearCurrentOverSpeedCurve();
            foreach (var point in Thin(Model.SoftStartCurve))
            {
                view.AddDataPointToSeriesSOSTCurrentOverSpeed(point.Speed, point.Current, false, false);
            }

            foreach (var point in Thin(Model.DolCurve))
            {
                view.AddDataPointToSeriesDOLCurrentOverSpeed(point.Speed, point.Current, false, false);
            }
        }

        /// <summary>
        /// Raises the most severe message of the last calculation on the real starting time field,
        /// or drops a pending one when the calculation found nothing.
        /// </summary>
        private void ReportSimulationMessages()
        {
            var message = Model.Messages?.OrderBy(m => m.Type).FirstOrDefault();
            if (message == null)
            {
                ClearNotification();
                return;
            }

            RaiseNotification(new NotificationMessage(message.Type, message.Message,
                string.IsNullOrEmpty(message.FieldId) ? nameof(ApplicationParameters_RealStartingTime_Description) : message.FieldId,
                message.NotificationId));
        }

        /// <summary>
        /// At most MaxChartPoints points of a curve, evenly taken, always with its last point.
        /// </summary>
        private static IEnumerable<SimulationPoint> Thin(IReadOnlyList<SimulationPoint> curve)
        {
            if (curve == null || curve.Count == 0)
            {
                yield break;
            }

            var step = (curve.Count + MaxChartPoints - 1) / MaxChartPoints;
            for (var i = 0; i < curve.Count; i += step)
            {
                yield return curve[i];
            }

            if ((curve.Count - 1) % step != 0)
            {
                yield return curve[curve.Count - 1];
            }
        }

        private void RaiseFieldError(string messageId, string fieldId)
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(messageId), fieldId));
        }
    }
}
