/*
 * Wraps a Motor for the motor lists. Each property reads the motor on demand, converts power,
 * torque and inertia with UnitConverter for the motor's own unit system, and rounds to a fixed
 * number of decimals. GenerateTorqueCurve samples the motor's torque curve and hands each point to
 * a plotting callback supplied by the caller.
 */
using System;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW
{
    /// <summary>
    /// A motor as the motor lists show it: values in the motor's unit system, relative torques
    /// that a motor's curve type lacks shown as "-".
    /// </summary>
    public class ViewMotor
    {
        private const string NotGiven = "-";

        private readonly Motor motor;

        public ViewMotor(Motor motor)
        {
            this.motor = motor;
        }

        public string OrderNo => motor.OrderNo;

        public string Manufacturer => motor.Manufacturer;

        public double RatedCurrent => Math.Round(motor.RatedCurrent, 2);

        public double RatedPower => Math.Round(Shown(motor.RatedPower, Quantity.Power), 2);

        public double RatedTorque => Math.Round(Shown(motor.EffectiveRatedTorque, Quantity.Torque), 1);

        public double DOLStartingCurrentFactor => Math.Round(motor.StartingCurrentFactor, 2);

        public string EfficiencyClass => motor.EfficiencyClass;

        public double RatedSpeed => Math.Round(motor.RatedSpeed, 0);

        public double MomentOfInertia => Math.Round(Shown(motor.MomentOfInertia, Quantity.MomentOfInertia), 4);

        public double StartingTorque => Math.Round(motor.RelStartingTorque, 2);

        /// <summary>
        /// For example, a StartingTorqueOnly motor shows "-" even when RelBreakdownTorque is 2.5; a
        /// zero or negative value also shows "-".
        /// </summary>
        public string StallingTorque =>
            motor.CurveType != MotorCurveType.StartingTorqueOnly && motor.RelBreakdownTorque > 0
                ? motor.RelBreakdownTorque.ToDisplayString(2)
                : NotGiven;

        /// <summary>
        /// Stricter than the stalling torque: only WithPullUpAndBreakdownTorque curves can show a
        /// pull-up value.
        /// </summary>
        public string DOLRelPullUpTorque =>
            motor.CurveType == MotorCurveType.WithPullUpAndBreakdownTorque && motor.RelPullUpTorque > 0
                ? motor.RelPullUpTorque.ToDisplayString(2)
                : NotGiven;

        public bool IsHpValueFromCatalog => motor.IsHpValueFromCatalog;

        /// <summary>
        /// Sends the full-voltage torque curve point by point (rpm, shown torque, marker on the
        /// characteristic points).
        /// </summary>
        public void GenerateTorqueCurve(Action<double, double, bool, bool, string> addDataPoint)
        {
            var n0 = motor.SynchronousSpeed;
            // Nothing is sent for an empty motor or one without a positive synchronous speed,
            // because every x value is scaled by that speed.
            if (motor.IsEmpty || n0 <= 0)
            {
                return;
            }

            // The keys of TorquePoints are used as relative speeds, on the same 0-to-1 scale as
            // the grid below.
            var characteristic = motor.TorquePoints().Select(p => p.Key).ToList();
            // A grid of 21 relative speeds from 0 to 1 in steps of 0.05, minus any grid speed
            // within 0.001 of a characteristic point, plus those points, sorted; a point at 0.8
            // replaces the grid's 0.8, while one at 0.83 is added between 0.8 and 0.85.
            var speeds = Enumerable.Range(0, 21).Select(i => i / 20.0)
                .Where(s => characteristic.All(c => Math.Abs(c - s) > 1e-3))
                .Concat(characteristic)
                .OrderBy(s => s);
            foreach (var relSpeed in speeds)
            {
                // An exact match works because the characteristic values themselves were
                // concatenated into the sequence.
                var isCharacteristic = characteristic.Contains(relSpeed);
                // x is the speed in rpm rounded to one decimal, so 0.5 of 1500 gives 750; the
                // torque is converted for display but not rounded, and the value label is never
                // shown.
                addDataPoint(Math.Round(relSpeed * n0, 1), Shown(motor.TorqueAt(relSpeed), Quantity.Torque), isCharacteristic, false, string.Empty);
            }
        }

        private double Shown(double si, Quantity quantity)
        {
            return UnitConverter.ToDisplay(si, quantity, motor.Metric);
        }
    }
}
