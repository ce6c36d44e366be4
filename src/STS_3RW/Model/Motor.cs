using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace STS_3RW.Model
{
    /// <summary>
    /// Which characteristic points of the torque curve a custom motor gives besides the starting
    /// torque.
    /// </summary>
    public enum MotorCurveType
    {
        StartingTorqueOnly,
        WithBreakdownTorque,
        WithPullUpAndBreakdownTorque
    }

    /// <summary>
    /// A three-phase cage motor from the catalogue or a custom one. Values are SI (kW, A, Nm, rpm,
    /// kgm², V, Hz); relative torques are factors of the rated torque and relative speeds
    /// factors of the synchronous speed. Metric only says how the motor is shown.
    /// </summary>
    public class Motor
    {
        /// <summary>
        /// Share of the rated current a motor draws at no load (at synchronous speed); typical for
        /// cage motors, since neither catalogue nor custom data give it.
        /// </summary>
        public const double RelNoLoadCurrent = 0.4;

        /// <summary>
        /// Breakdown torque assumed for the current curve of a motor whose data lack it.
        /// </summary>
        private const double AssumedRelBreakdownTorque = 2.5;

        public Motor()
        {
            Id = Guid.NewGuid();
            ServiceFactor = 1.0;
            CurveType = MotorCurveType.WithPullUpAndBreakdownTorque;
        }

        public Guid Id { get; set; }

        public string OrderNo { get; set; }

        public string Manufacturer { get; set; }

        public bool IsCustom { get; set; }

        /// <summary>Rated power in kW.</summary>
        public double RatedPower { get; set; }

        /// <summary>Rated current in A.</summary>
        public double RatedCurrent { get; set; }

        /// <summary>Rated torque in Nm.</summary>
        public double RatedTorque { get; set; }

        /// <summary>Rated speed in rpm.</summary>
        public double RatedSpeed { get; set; }

        /// <summary>Rotor moment of inertia in kgm².</summary>
        public double MomentOfInertia { get; set; }

        /// <summary>Starting (locked-rotor) current over rated current, Ia/In.</summary>
        public double StartingCurrentFactor { get; set; }

        /// <summary>Starting torque over rated torque, Ma/Mn.</summary>
        public double RelStartingTorque { get; set; }

        /// <summary>Pull-up (saddle) torque over rated torque.</summary>
        public double RelPullUpTorque { get; set; }

        /// <summary>Speed of the pull-up torque over synchronous speed.</summary>
        public double RelPullUpSpeed { get; set; }

        /// <summary>Breakdown torque over rated torque, Mk/Mn.</summary>
        public double RelBreakdownTorque { get; set; }

        /// <summary>Speed of the breakdown torque over synchronous speed.</summary>
        public double RelBreakdownSpeed { get; set; }

        /// <summary>Rated voltage in V.</summary>
        public double Voltage { get; set; }

        /// <summary>Rated frequency in Hz.</summary>
        public double Frequency { get; set; }

        public int NumberOfPoles { get; set; }

        public string EfficiencyClass { get; set; }

        public MotorCurveType CurveType { get; set; }

        /// <summary>Service factor (1.0 when the motor has none).</summary>
        public double ServiceFactor { get; set; }

        /// <summary>True when the hp rating is the catalogue's own, not converted from kW.</summary>
        public bool IsHpValueFromCatalog { get; set; }

        /// <summary>Unit system the motor is shown in.</summary>
        public MetricSystem Metric { get; set; }

        /// <summary>
        /// True for the placeholder motor of a new simulation: no order number and no rating.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty => string.IsNullOrEmpty(OrderNo) && RatedPower <= 0;

        /// <summary>
        /// Synchronous speed n0 = 120 f / p in rpm; 0 while frequency or poles are unknown.
        /// </summary>
        [JsonIgnore]
        public double SynchronousSpeed => Frequency > 0 && NumberOfPoles > 0 ? 120.0 * Frequency / NumberOfPoles : 0;

        /// <summary>
        /// Rated speed over synchronous speed; a rated speed outside (0, n0) is taken as 97 %.
        /// </summary>
        [JsonIgnore]
        public double RelRatedSpeed
        {
            get
            {
                var n0 = SynchronousSpeed;
                if (n0 <= 0 || RatedSpeed <= 0 || RatedSpeed >= n0)
                {
                    return 0.97;
                }

                return RatedSpeed / n0;
            }
        }

        /// <summary>
        /// The rated torque, or 9549.3 P/n from power and speed when no torque is given.
        /// </summary>
        [JsonIgnore]
        public double EffectiveRatedTorque
        {
            get
            {
                if (RatedTorque > 0)
                {
                    return RatedTorque;
                }

                return RatedSpeed > 0 ? RatedPower * 60000.0 / (2 * Math.PI * RatedSpeed) : 0;
            }
        }

        /// <summary>
        /// Motor torque in Nm at full voltage and the relative speed n/n0, by linear interpolation
        /// through the characteristic points the curve type gives: (0, Ma), (pull-up), (breakdown),
        /// (rated speed, Mn), (n0, 0).
        /// </summary>
        public double TorqueAt(double relSpeed)
        {
            return EffectiveRatedTorque * Interpolate(TorquePoints(), relSpeed);
        }

        /// <summary>
        /// Motor current in A at full voltage and the relative speed n/n0, by linear interpolation
        /// from Ia at standstill through the breakdown point (where a cage motor still draws about
        /// 75 % of Ia) to the rated current at rated speed and the no-load current at n0.
        /// </summary>
        public double CurrentAt(double relSpeed)
        {
            return RatedCurrent * Interpolate(CurrentPoints(), relSpeed);
        }

        /// <summary>
        /// Characteristic points (n/n0, M/Mn) of the torque curve in ascending speed; points that
        /// are missing or out of order are left out.
        /// </summary>
        public IList<KeyValuePair<double, double>> TorquePoints()
        {
            var rated = RelRatedSpeed;
            var points = new List<KeyValuePair<double, double>> { new(0, Math.Max(0, RelStartingTorque)) };
            if (CurveType == MotorCurveType.WithPullUpAndBreakdownTorque)
            {
                AddPoint(points, RelPullUpSpeed, RelPullUpTorque, rated);
            }

            if (CurveType != MotorCurveType.StartingTorqueOnly)
            {
                AddPoint(points, RelBreakdownSpeed, RelBreakdownTorque, rated);
            }

            points.Add(new(rated, 1));
            points.Add(new(1, 0));
            return points;
        }

        /// <summary>
        /// Characteristic points (n/n0, I/In) of the current curve in ascending speed.
        /// </summary>
        public IList<KeyValuePair<double, double>> CurrentPoints()
        {
            var rated = RelRatedSpeed;
            var ia = StartingCurrentFactor > 1 ? StartingCurrentFactor : 1;
            var breakdownSpeed = CurveType != MotorCurveType.StartingTorqueOnly && RelBreakdownSpeed > 0 && RelBreakdownSpeed < rated
                ? RelBreakdownSpeed
                : EstimatedRelBreakdownSpeed(rated);
            var points = new List<KeyValuePair<double, double>> { new(0, ia) };
            AddPoint(points, breakdownSpeed, Math.Max(1, 0.75 * ia), rated);
            points.Add(new(rated, 1));
            points.Add(new(1, Math.Min(1, RelNoLoadCurrent)));
            return points;
        }

        /// <summary>
        /// A copy with the same Id.
        /// </summary>
        public Motor Clone()
        {
            return (Motor)MemberwiseClone();
        }

        /// <summary>
        /// The placeholder motor of a new simulation (see <see cref="IsEmpty"/>).
        /// </summary>
        public static Motor EmptyMotor(MetricSystem metric)
        {
            return new Motor
            {
                Id = Guid.Empty,
                OrderNo = string.Empty,
                Manufacturer = string.Empty,
                EfficiencyClass = string.Empty,
                Metric = metric,
                Voltage = metric == MetricSystem.SI ? 400 : 460,
                Frequency = metric == MetricSystem.SI ? 50 : 60,
                NumberOfPoles = 4
            };
        }

        /// <summary>
        /// Breakdown slip by Kloss's formula s_k = s_n (k + sqrt(k² - 1)) for an assumed breakdown
        /// torque k, used when the data give no breakdown speed.
        /// </summary>
        private double EstimatedRelBreakdownSpeed(double relRatedSpeed)
        {
            var k = RelBreakdownTorque > 1 ? RelBreakdownTorque : AssumedRelBreakdownTorque;
            var slip = (1 - relRatedSpeed) * (k + Math.Sqrt(k * k - 1));
            return Math.Max(0.5, 1 - slip);
        }

        private static void AddPoint(List<KeyValuePair<double, double>> points, double relSpeed, double value, double relRatedSpeed)
        {
            if (relSpeed > points[points.Count - 1].Key && relSpeed < relRatedSpeed && value > 0)
            {
                points.Add(new(relSpeed, value));
            }
        }

        /// <summary>
        /// Linear interpolation through points in ascending x; outside the points the end values
        /// are held.
        /// </summary>
        internal static double Interpolate(IList<KeyValuePair<double, double>> points, double x)
        {
            if (x <= points[0].Key)
            {
                return points[0].Value;
            }

            for (var i = 1; i < points.Count; i++)
            {
                if (x <= points[i].Key)
                {
                    var x0 = points[i - 1].Key;
                    var y0 = points[i - 1].Value;
                    var x1 = points[i].Key;
                    var y1 = points[i].Value;
                    return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
                }
            }

            return points[points.Count - 1].Value;
        }
    }
}
