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

        public ViewMotor(Motor motor)
        {
            ArgumentHelper.IsArgumentNull(motor);
            Motor = motor;
        }

        /// <summary>The motor shown.</summary>
        public Motor Motor { get; }

        public string OrderNo => Motor.OrderNo;

        public string Manufacturer => Motor.Manufacturer;

        /// <summary>Rated current in A.</summary>
        public double RatedCurrent => Math.Round(Motor.RatedCurrent, 2);

        /// <summary>Rated power in kW or hp.</summary>
        public double RatedPower => Math.Round(Shown(Motor.RatedPower, Quantity.Power), 2);

        /// <summary>Rated torque in Nm or lb ft.</summary>
        public double RatedTorque => Math.Round(Shown(Motor.EffectiveRatedTorque, Quantity.Torque), 1);

        /// <summary>Starting current over rated current.</summary>
        public double DOLStartingCurrentFactor => Math.Round(Motor.StartingCurrentFactor, 2);

        public string EfficiencyClass => Motor.EfficiencyClass;

        /// <summary>Rated speed in rpm.</summary>
        public double RatedSpeed => Math.Round(Motor.RatedSpeed, 0);

        /// <summary>Moment of inertia in kgm² or lb ft².</summary>
        public double MomentOfInertia => Math.Round(Shown(Motor.MomentOfInertia, Quantity.MomentOfInertia), 4);

        /// <summary>Starting torque over rated torque.</summary>
        public double StartingTorque => Math.Round(Motor.RelStartingTorque, 2);

        /// <summary>Breakdown torque over rated torque, or "-" when the data lack it.</summary>
        public string StallingTorque =>
            Motor.CurveType != MotorCurveType.StartingTorqueOnly && Motor.RelBreakdownTorque > 0
                ? Motor.RelBreakdownTorque.ToDisplayString(2)
                : NotGiven;

        /// <summary>Pull-up torque over rated torque, or "-" when the data lack it.</summary>
        public string DOLRelPullUpTorque =>
            Motor.CurveType == MotorCurveType.WithPullUpAndBreakdownTorque && Motor.RelPullUpTorque > 0
                ? Motor.RelPullUpTorque.ToDisplayString(2)
                : NotGiven;

        public bool IsHpValueFromCatalog => Motor.IsHpValueFromCatalog;

        /// <summary>
        /// Sends the full-voltage torque curve point by point (speed in rpm, torque in shown
        /// units, marker on the characteristic points), from standstill to synchronous speed.
        /// </summary>
        public void GenerateTorqueCurve(Action<double, double, bool, bool, string> addDataPoint)
        {
            ArgumentHelper.IsArgumentNull(addDataPoint);
            var n0 = Motor.SynchronousSpeed;
            if (Motor.IsEmpty || n0 <= 0)
            {
                return;
            }

            var characteristic = Motor.TorquePoints().Select(p => p.Key).ToList();
            var speeds = Enumerable.Range(0, 21).Select(i => i / 20.0)
                .Where(s => characteristic.All(c => Math.Abs(c - s) > 1e-3))
                .Concat(characteristic)
                .OrderBy(s => s);
            foreach (var relSpeed in speeds)
            {
                var isCharacteristic = characteristic.Contains(relSpeed);
                addDataPoint(Math.Round(relSpeed * n0, 1), Shown(Motor.TorqueAt(relSpeed), Quantity.Torque), isCharacteristic, false, string.Empty);
            }
        }

        private double Shown(double si, Quantity quantity)
        {
            return UnitConverter.ToDisplay(si, quantity, Motor.Metric);
        }
    }
}
