using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using STS_3RW.Helpers;

namespace STS_3RW.Model
{
    /// <summary>Kinds of load: one per predefined load, Custom for every load the user creates.</summary>
    public enum LoadType
    {
        None,
        Linear,
        Constant,
        Quadratic,
        Pump,
        Fan,
        Compressor,
        Conveyor,
        Mixer,
        Mill,
        Crusher,
        Custom
    }

    /// <summary>Shape of the load torque over speed; Custom takes <see cref="Load.CurvePoints"/>.</summary>
    public enum LoadCurveType
    {
        Constant,
        Linear,
        Quadratic,
        Custom
    }

    /// <summary>
    /// The driven machine. Values are SI at the load shaft; GearRatio is motor speed over load
    /// speed. Predefined loads carry only a curve type and an inertia factor (load inertia over
    /// motor inertia), since their torque and inertia follow from the motor.
    /// </summary>
    public class Load
    {
        /// <summary>Number of points of a custom curve, at n/n_rated = 0, 0.1 .. 1.0.</summary>
        public const int CurvePointCount = 11;

        private static readonly Load[] predefinedLoads =
        {
            Predefined("212f43f1-15db-416c-94ad-d03478d845ed", LoadType.None, LoadCurveType.Constant, 0),
            Predefined("33606682-4cdf-4ace-a99f-a75dea43170b", LoadType.Linear, LoadCurveType.Linear, 2),
            Predefined("56722afc-7b6b-4a60-bad6-8b707e67bd79", LoadType.Constant, LoadCurveType.Constant, 2),
            Predefined("42477b68-f16a-4551-a6e7-b126694cdc79", LoadType.Quadratic, LoadCurveType.Quadratic, 2),
            Predefined("7d53cc77-8be8-4614-a513-725167d9c9e4", LoadType.Pump, LoadCurveType.Quadratic, 1),
            Predefined("2465abc5-3742-4fdd-ba0e-965e9a29deff", LoadType.Fan, LoadCurveType.Quadratic, 10),
            Predefined("f9e9b64c-5266-40af-a329-108387f6524a", LoadType.Compressor, LoadCurveType.Linear, 3),
            Predefined("7f2b3f9b-35bb-4a05-83b2-9b8f06e56a40", LoadType.Conveyor, LoadCurveType.Constant, 5),
            Predefined("6e8c9ce8-5bf0-4a76-81d8-e8ec2f9c1f38", LoadType.Mixer, LoadCurveType.Linear, 4),
            Predefined("4f154358-e66d-443d-945e-ae91e63e71af", LoadType.Mill, LoadCurveType.Constant, 10),
            Predefined("c13a0297-fee1-40e0-8f1d-9b3fe40549be", LoadType.Crusher, LoadCurveType.Constant, 10)
        };

        public Load()
        {
            Id = Guid.NewGuid();
            Designation = string.Empty;
            LoadType = LoadType.Custom;
            CurveType = LoadCurveType.Linear;
            IsCustom = true;
            GearRatio = 1;
            CurvePoints = DefaultCurvePoints(LoadCurveType.Linear);
        }

        /// <summary>A copy of source, with a new Id if createNewId.</summary>
        public Load(Load source, bool createNewId)
        {
            Id = createNewId ? Guid.NewGuid() : source.Id;
            Designation = source.Designation;
            LoadType = source.LoadType;
            CurveType = source.CurveType;
            IsCustom = source.IsCustom;
            RatedPower = source.RatedPower;
            RatedSpeed = source.RatedSpeed;
            AbsTorqueAtRatedSpeed = source.AbsTorqueAtRatedSpeed;
            MomentOfInertia = source.MomentOfInertia;
            GearRatio = source.GearRatio;
            InertiaFactor = source.InertiaFactor;
            CurvePoints = source.CurvePoints?.ToArray();
            Metric = source.Metric;
        }

        public Guid Id { get; set; }

        /// <summary>Name of a custom load, or the text id of a predefined one.</summary>
        public string Designation { get; set; }

        public LoadType LoadType { get; set; }

        public LoadCurveType CurveType { get; set; }

        public bool IsCustom { get; set; }

        public double RatedPower { get; set; }

        public double RatedSpeed { get; set; }

        public double AbsTorqueAtRatedSpeed { get; set; }

        public double MomentOfInertia { get; set; }

        public double GearRatio { get; set; }

        public double InertiaFactor { get; set; }

        /// <summary>Relative torque at n/n_rated = 0, 0.1 .. 1.0 of a custom curve.</summary>
        public double[] CurvePoints { get; set; }

        public MetricSystem Metric { get; set; }

        [JsonIgnore]
        public string DisplayName => IsCustom ? Designation : LocalizationHelper.GetString(Designation);

        /// <summary>New copies of the predefined loads, whose Ids are fixed so stored files find them again.</summary>
        public static IEnumerable<Load> PredefinedLoadTypes => predefinedLoads.Select(l => new Load(l, false));

        public void ChangeMetric(MetricSystem metric)
        {
            Metric = metric;
        }

        /// <summary>
        /// Torque over the torque at rated speed at n/n_rated; above rated speed the curve goes on
        /// with its last slope.
        /// </summary>
        public double RelTorqueAt(double relSpeed)
        {
            var x = Math.Max(0, relSpeed);
            return CurveType == LoadCurveType.Custom ? CustomRelTorqueAt(x) : StandardRelTorqueAt(CurveType, x);
        }

        public static double[] DefaultCurvePoints(LoadCurveType curveType)
        {
            return Enumerable.Range(0, CurvePointCount).Select(i => StandardRelTorqueAt(curveType, i / 10.0)).ToArray();
        }

        private static double StandardRelTorqueAt(LoadCurveType curveType, double x)
        {
            switch (curveType)
            {
                case LoadCurveType.Constant:
                    return 1;
                case LoadCurveType.Quadratic:
                    return x * x;
                default:
                    return x;
            }
        }

        private double CustomRelTorqueAt(double x)
        {
            var points = CurvePoints;
            if (points == null || points.Length < 2)
            {
                return 1;
            }

            var step = 1.0 / (points.Length - 1);
            var index = Math.Min((int)(x / step), points.Length - 2);
            var y = points[index] + (points[index + 1] - points[index]) * (x - index * step) / step;
            return Math.Max(0, y);
        }

        private static Load Predefined(string id, LoadType type, LoadCurveType curveType, double inertiaFactor)
        {
            return new Load
            {
                Id = new Guid(id),
                Designation = "LoadType_" + type + "_Description",
                LoadType = type,
                CurveType = curveType,
                IsCustom = false,
                InertiaFactor = inertiaFactor,
                CurvePoints = DefaultCurvePoints(curveType)
            };
        }
    }
}
