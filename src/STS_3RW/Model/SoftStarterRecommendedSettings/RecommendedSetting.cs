using System;
using System.Globalization;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterRecommendedSettings
{
    /// <summary>
    /// One parameter to set on the chosen starter, with the value the simulated start needs. A
    /// setting the starter does not have is not applicable and left out of the report.
    /// </summary>
    public abstract class RecommendedSetting
    {
        private readonly string nameId;

        protected RecommendedSetting(string nameId, Func<SoftStarter, CalculationModel, bool> isApplicable, Func<SoftStarter, CalculationModel, string> value)
        {
            this.nameId = nameId;
            this.IsApplicable = isApplicable;
            this.Value = value;
        }

        public string Name
        {
            get { return LocalizationHelper.GetString(this.nameId); }
        }

        public Func<SoftStarter, CalculationModel, bool> IsApplicable { get; }

        /// <summary>
        /// The value text, with its unit.
        /// </summary>
        public Func<SoftStarter, CalculationModel, string> Value { get; }

        protected static bool HasTorqueControl(SoftStarter starter)
        {
            return starter.Functions != null && starter.Functions.Contains(nameof(AdditionalFunctions.TorqueControl));
        }

        protected static string Percent(double factor)
        {
            return (factor * 100.0).ToDisplayString(0) + " %";
        }
    }

    public class StartingVoltageSetting : RecommendedSetting
    {
        public StartingVoltageSetting()
            : base(
                "RecommendedSetting_StartingVoltage_Description",
                (starter, model) => starter.MaxStartingVoltage > starter.MinStartingVoltage,
                (starter, model) => Percent(model.StartingVoltage))
        {
        }
    }

    public class StartingTorqueSetting : RecommendedSetting
    {
        public StartingTorqueSetting()
            : base(
                "RecommendedSetting_StartingTorque_Description",
                (starter, model) => HasTorqueControl(starter),
                (starter, model) => Percent(model.RelStartingTorque))
        {
        }
    }

    /// <summary>
    /// The largest motor torque of the simulated soft start relative to the rated torque, rounded
    /// up to 5 %, so the ramp is not cut short.
    /// </summary>
    public class LimitingTorqueSetting : RecommendedSetting
    {
        public LimitingTorqueSetting()
            : base(
                "RecommendedSetting_LimitingTorque_Description",
                (starter, model) => HasTorqueControl(starter) && model.Motor?.RatedTorque > 0 && model.SoftStartCurve?.Count > 0,
                (starter, model) => (Math.Ceiling(model.SoftStartCurve.Max(p => p.Torque) / model.Motor.RatedTorque * 100.0 / 5.0) * 5.0).ToDisplayString(0) + " %")
        {
        }
    }

    public class StartingTimeSetting : RecommendedSetting
    {
        public StartingTimeSetting()
            : base(
                "RecommendedSetting_StartingTime_Description",
                (starter, model) => starter.MaxRampTime > 0,
                (starter, model) => Math.Min(model.RampTime, starter.MaxRampTime).ToDisplayString(1) + " s")
        {
        }
    }

    /// <summary>
    /// Current limit as a multiple of the motor current: the chosen limit when the start is current
    /// limited, otherwise the largest soft-start current rounded up to 0.5, so the limit does not act.
    /// </summary>
    public class StartingCurrentLimitSetting : RecommendedSetting
    {
        public StartingCurrentLimitSetting()
            : base(
                "RecommendedSetting_StartingCurrentLimit_Description",
                (starter, model) => starter.HasCurrentLimiting && FilterValues.MotorRatedCurrent(model) > 0,
                (starter, model) => (model.IsCurrentLimiting
                    ? model.CurrentLimit
                    : Math.Ceiling(model.StartingCurrent / FilterValues.MotorRatedCurrent(model) * 2.0) / 2.0).ToDisplayString(2) + " x Ie")
        {
        }
    }

    /// <summary>
    /// The motor rated current as the device carries it.
    /// </summary>
    public class RatedOperationalCurrentSetting : RecommendedSetting
    {
        public RatedOperationalCurrentSetting()
            : base(
                "RecommendedSetting_RatedOperationalCurrent_Description",
                (starter, model) => starter.IsOverloadClassApplicable && FilterValues.MotorRatedCurrent(model) > 0,
                (starter, model) => StarterCurrents.ThroughDevice(starter, FilterValues.MotorRatedCurrent(model)).ToDisplayString(1) + " A")
        {
        }
    }

    /// <summary>
    /// The class the load class needs when the simulation is based on one; otherwise the smallest
    /// class the starter offers that lets the start through. Class N trips at 7.2 x Ie after N s,
    /// so (constant I^2 t) at k x Ie after N x (7.2 / k)^2 s, which must exceed the starting time.
    /// </summary>
    public class OverloadClassSetting : RecommendedSetting
    {
        private const double ClassReferenceCurrentFactor = 7.2;

        public OverloadClassSetting()
            : base(
                "RecommendedSetting_OverloadClass_Description",
                (starter, model) => starter.IsOverloadClassApplicable && LoadClassRules.OverloadClasses(starter).LastOrDefault() > 0,
                Class)
        {
        }

        private static string Class(SoftStarter starter, CalculationModel model)
        {
            double needed = LoadClassRules.RequiredOverloadClass(model.LoadClass);
            double ratedCurrent = FilterValues.MotorRatedCurrent(model);
            if (!model.IsSimulationBasedOnLoadClass || needed <= 0)
            {
                needed = ratedCurrent > 0 ? model.RealStartingTime * Math.Pow(model.StartingCurrent / ratedCurrent / ClassReferenceCurrentFactor, 2) : 0;
            }

            var offered = LoadClassRules.OverloadClasses(starter);
            return "CLASS " + offered.FirstOrDefault(c => c >= needed, offered.Last()).ToString(CultureInfo.InvariantCulture);
        }
    }
}
