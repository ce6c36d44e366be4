using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace STS_3RW.Model
{
    /// <summary>Which torque curve points a custom motor gives besides the starting torque.</summary>
    public enum MotorCurveType
    {
        StartingTorqueOnly,
        WithBreakdownTorque,
        WithPullUpAndBreakdownTorque
    }

    /// <summary>
    /// A three-phase cage motor from the catalogue or a custom one. Values are SI (kW, A, Nm, rpm,
    /// kgm², V, Hz); relative torques are factors of the rated torque, relative speeds factors of
    /// the synchronous speed, StartingCurrentFactor is Ia/In.
    /// </summary>
    public class Motor
    {
        // Typical no-load current share of a cage motor; neither catalogue nor custom data give it.
        private const double RelNoLoadCurrent = 0.4;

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

        public double RatedPower { get; set; }

        public double RatedCurrent { get; set; }

        public double RatedTorque { get; set; }

        public double RatedSpeed { get; set; }

        public double MomentOfInertia { get; set; }

        public double StartingCurrentFactor { get; set; }

        public double RelStartingTorque { get; set; }

        public double RelPullUpTorque { get; set; }

        public double RelPullUpSpeed { get; set; }

        public double RelBreakdownTorque { get; set; }

        public double RelBreakdownSpeed { get; set; }

        public double Voltage { get; set; }

        public double Frequency { get; set; }

        public int NumberOfPoles { get; set; }

        public string EfficiencyClass { get; set; }

        public MotorCurveType CurveType { get; set; }

        public double ServiceFactor { get; set; }

        /// <summary>True when the hp rating is the catalogue's own, not converted from kW.</summary>
        public bool IsHpValueFromCatalog { get; set; }

        public MetricSystem Metric { get; set; }

        /// <summary>True for the placeholder motor of a new simulation.</summary>
        [JsonIgnore]
        public bool IsEmpty => string.IsNullOrEmpty(OrderNo) && RatedPower <= 0;

        /// <summary>n0 = 120 f / p; 0 while frequency or poles are unknown.</summary>
        [JsonIgnore]
        public double SynchronousSpeed => Frequency > 0 && NumberOfPoles > 0 ? 120.0 * Frequency / NumberOfPoles : 0;

        /// <summary>A rated speed outside (0, n0) is taken as 97 % of n0.</summary>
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

        /// <summary>The rated torque, or 9549.3 P/n when no torque is given.</summary>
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

        /// <summary>Torque at full voltage and n/n0.</summary>
        public double TorqueAt(double relSpeed)
        {
            return EffectiveRatedTorque * Interpolate(TorquePoints(), relSpeed);
        }

        /// <summary>Current at full voltage and n/n0.</summary>
        public double CurrentAt(double relSpeed)
        {
            return RatedCurrent * Interpolate(CurrentPoints(), relSpeed);
        }

        /// <summary>
        /// Points (n/n0, M/Mn) of the torque curve in ascending speed: (0, Ma), the pull-up and
        /// breakdown points the curve type gives, (rated speed, 1), (1, 0).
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
        /// Points (n/n0, I/In) of the current curve in ascending speed: Ia at standstill, about
        /// 75 % of Ia at breakdown, In at rated speed, the no-load current at n0.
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
            points.Add(new(1, RelNoLoadCurrent));
            return points;
        }

        public Motor Clone()
        {
            return (Motor)MemberwiseClone();
        }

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

        /// <summary>Linear interpolation; outside the points the end values are held.</summary>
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

        // Kloss's formula s_k = s_n (k + sqrt(k² - 1)), for data without a breakdown speed.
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
    }
}
