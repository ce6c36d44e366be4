using System;
using System.Collections.Generic;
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

        protected RecommendedSetting(string nameId)
        {
            this.nameId = nameId;
        }

        /// <summary>
        /// The localized name of the setting.
        /// </summary>
        public string Name
        {
            get { return LocalizationHelper.GetString(this.nameId); }
        }

        public abstract bool IsApplicable(SoftStarter starter, CalculationModel model);

        /// <summary>
        /// The value text, with its unit.
        /// </summary>
        public abstract string Value(SoftStarter starter, CalculationModel model);

        protected static bool HasFunction(SoftStarter starter, string function)
        {
            return starter.Functions != null && starter.Functions.Contains(function);
        }

        protected static string Percent(double factor)
        {
            return (factor * 100.0).ToDisplayString(0) + " %";
        }
    }

    /// <summary>
    /// Starting voltage of the voltage ramp, for starters whose starting voltage can be set.
    /// </summary>
    public class StartingVoltageSetting : RecommendedSetting
    {
        public StartingVoltageSetting()
            : base("RecommendedSetting_StartingVoltage_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return starter.MaxStartingVoltage > starter.MinStartingVoltage;
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            return Percent(model.StartingVoltage);
        }
    }

    /// <summary>
    /// Starting torque (relative to the motor rated torque) for starters with torque control.
    /// </summary>
    public class StartingTorqueSetting : RecommendedSetting
    {
        public StartingTorqueSetting()
            : base("RecommendedSetting_StartingTorque_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return HasFunction(starter, nameof(AdditionalFunctions.TorqueControl));
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            return Percent(model.RelStartingTorque);
        }
    }

    /// <summary>
    /// Limiting torque for starters with torque control: the largest motor torque of the simulated
    /// soft start relative to the rated torque, rounded up to 5 %, so the ramp is not cut short.
    /// </summary>
    public class LimitingTorqueSetting : RecommendedSetting
    {
        public LimitingTorqueSetting()
            : base("RecommendedSetting_LimitingTorque_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return HasFunction(starter, nameof(AdditionalFunctions.TorqueControl))
                   && model.Motor != null
                   && model.Motor.RatedTorque > 0
                   && model.SoftStartCurve != null
                   && model.SoftStartCurve.Count > 0;
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            double peak = model.SoftStartCurve.Max(p => p.Torque) / model.Motor.RatedTorque;
            double roundedPercent = Math.Ceiling(peak * 100.0 / 5.0) * 5.0;
            return roundedPercent.ToDisplayString(0) + " %";
        }
    }

    /// <summary>
    /// Ramp (starting) time; every starter has it.
    /// </summary>
    public class StartingTimeSetting : RecommendedSetting
    {
        public StartingTimeSetting()
            : base("RecommendedSetting_StartingTime_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return starter.MaxRampTime > 0;
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            return Math.Min(model.RampTime, starter.MaxRampTime).ToDisplayString(1) + " s";
        }
    }

    /// <summary>
    /// Current limit as a multiple of the set rated operational current (the motor current), for
    /// starters with current limiting: the chosen limit when the start is current limited,
    /// otherwise the largest soft-start current rounded up to 0.5, so the limit does not act.
    /// </summary>
    public class StartingCurrentLimitSetting : RecommendedSetting
    {
        public StartingCurrentLimitSetting()
            : base("RecommendedSetting_StartingCurrentLimit_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return starter.HasCurrentLimiting && FilterValues.MotorRatedCurrent(model) > 0;
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            double factor = model.IsCurrentLimiting
                ? model.CurrentLimit
                : Math.Ceiling(model.StartingCurrent / FilterValues.MotorRatedCurrent(model) * 2.0) / 2.0;
            return factor.ToDisplayString(2) + " x Ie";
        }
    }

    /// <summary>
    /// Rated operational current to set (the motor rated current as the device carries it), for
    /// starters with motor overload protection.
    /// </summary>
    public class RatedOperationalCurrentSetting : RecommendedSetting
    {
        public RatedOperationalCurrentSetting()
            : base("RecommendedSetting_RatedOperationalCurrent_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return starter.IsOverloadClassApplicable && FilterValues.MotorRatedCurrent(model) > 0;
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            return StarterCurrents.ThroughDevice(starter, FilterValues.MotorRatedCurrent(model)).ToDisplayString(1) + " A";
        }
    }

    /// <summary>
    /// Overload (trip) class for starters with motor overload protection: the class the load class
    /// needs when the simulation is based on one; otherwise the smallest class the starter offers
    /// that lets the start through. A class N trips at 7.2 x Ie after N s, and with constant I^2 t
    /// after N x (7.2 / k)^2 s at k x Ie, which must exceed the starting time.
    /// </summary>
    public class OverloadClassSetting : RecommendedSetting
    {
        private const double ClassReferenceCurrentFactor = 7.2;

        public OverloadClassSetting()
            : base("RecommendedSetting_OverloadClass_Description")
        {
        }

        public override bool IsApplicable(SoftStarter starter, CalculationModel model)
        {
            return starter.IsOverloadClassApplicable && LoadClassRules.HighestOverloadClass(starter) > 0;
        }

        public override string Value(SoftStarter starter, CalculationModel model)
        {
            List<int> offered = System.Text.RegularExpressions.Regex.Matches(starter.OverloadClass ?? string.Empty, @"\d+")
                                      .Select(m => int.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture))
                                      .Distinct()
                                      .OrderBy(c => c)
                                      .ToList();

            double needed = this.NeededClass(model);
            int chosen = offered.FirstOrDefault(c => c >= needed);
            return "CLASS " + (chosen > 0 ? chosen : offered.Last()).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private double NeededClass(CalculationModel model)
        {
            int required = LoadClassRules.RequiredOverloadClass(model.LoadClass);
            if (model.IsSimulationBasedOnLoadClass && required > 0)
            {
                return required;
            }

            double ratedCurrent = FilterValues.MotorRatedCurrent(model);
            if (ratedCurrent <= 0)
            {
                return 0;
            }

            double factor = model.StartingCurrent / ratedCurrent;
            return model.RealStartingTime * Math.Pow(factor / ClassReferenceCurrentFactor, 2);
        }
    }
}
