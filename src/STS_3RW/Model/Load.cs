using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using STS_3RW.Helpers;

namespace STS_3RW.Model
{
    /// <summary>
    /// Kinds of load. The predefined loads (<see cref="Load.PredefinedLoadTypes"/>) have one each;
    /// every load the user creates is <see cref="Custom"/>.
    /// </summary>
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

    /// <summary>
    /// Shape of the load torque over speed, relative to the torque at rated speed.
    /// </summary>
    public enum LoadCurveType
    {
        /// <summary>The same torque at every speed.</summary>
        Constant,

        /// <summary>Torque rises in proportion to speed.</summary>
        Linear,

        /// <summary>Torque rises with the square of speed (pumps, fans).</summary>
        Quadratic,

        /// <summary>Eleven points given by the user (<see cref="Load.CurvePoints"/>).</summary>
        Custom
    }

    /// <summary>
    /// The driven machine. Values are SI (kW, rpm, Nm, kgm²) at the load shaft; GearRatio is
    /// motor speed over load speed. Predefined loads carry only a curve type and an inertia
    /// factor, since their torque and inertia follow from the chosen motor.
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

        /// <summary>
        /// A new custom load with a new Id, a linear curve and gear ratio 1.
        /// </summary>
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

        /// <summary>
        /// A copy of source; createNewId false keeps its Id (the same load), true makes a new one.
        /// </summary>
        public Load(Load source, bool createNewId)
        {
            ArgumentHelper.IsArgumentNull(source);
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

        /// <summary>
        /// Name of a custom load (its primary key), or the text id of a predefined one (see
        /// <see cref="DisplayName"/>).
        /// </summary>
        public string Designation { get; set; }

        public LoadType LoadType { get; set; }

        public LoadCurveType CurveType { get; set; }

        public bool IsCustom { get; set; }

        /// <summary>Rated power of the load in kW.</summary>
        public double RatedPower { get; set; }

        /// <summary>Rated speed of the load shaft in rpm.</summary>
        public double RatedSpeed { get; set; }

        /// <summary>Torque at rated speed at the load shaft in Nm.</summary>
        public double AbsTorqueAtRatedSpeed { get; set; }

        /// <summary>Moment of inertia at the load shaft in kgm².</summary>
        public double MomentOfInertia { get; set; }

        /// <summary>Motor speed over load speed (1 without a gear).</summary>
        public double GearRatio { get; set; }

        /// <summary>
        /// For predefined loads: the load's moment of inertia as a multiple of the motor's.
        /// </summary>
        public double InertiaFactor { get; set; }

        /// <summary>
        /// Torque relative to the torque at rated speed at n/n_rated = 0, 0.1 .. 1.0; used by
        /// <see cref="LoadCurveType.Custom"/>.
        /// </summary>
        public double[] CurvePoints { get; set; }

        /// <summary>Unit system the load is shown in.</summary>
        public MetricSystem Metric { get; set; }

        /// <summary>
        /// Text to show: the designation of a custom load, the localized text of a predefined one.
        /// </summary>
        [JsonIgnore]
        public string DisplayName => IsCustom ? Designation : LocalizationHelper.GetString(Designation);

        /// <summary>
        /// The predefined load types (fixed Ids, so stored defaults and files find them again).
        /// Each call gives new copies.
        /// </summary>
        public static IEnumerable<Load> PredefinedLoadTypes => predefinedLoads.Select(l => new Load(l, false));

        /// <summary>
        /// Sets the unit system the load is shown in; values stay SI.
        /// </summary>
        public void ChangeMetric(MetricSystem metric)
        {
            Metric = metric;
        }

        /// <summary>
        /// Load torque relative to the torque at rated speed at relSpeed = n/n_rated. Above rated
        /// speed the curve continues with its last slope; it never goes below zero.
        /// </summary>
        public double RelTorqueAt(double relSpeed)
        {
            var x = Math.Max(0, relSpeed);
            return CurveType == LoadCurveType.Custom ? CustomRelTorqueAt(x) : StandardRelTorqueAt(CurveType, x);
        }

        /// <summary>
        /// The eleven points of a standard curve type, so a custom curve can start from it.
        /// </summary>
        public static double[] DefaultCurvePoints(LoadCurveType curveType)
        {
            return Enumerable.Range(0, CurvePointCount).Select(i => StandardRelTorqueAt(curveType, i / 10.0)).ToArray();
        }

        /// <summary>
        /// Constant 1, linear x or quadratic x²; a custom type counts as linear here.
        /// </summary>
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
