using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// With current limiting on, keeps starters whose largest limit (MaxCurrentLimit x Ie) takes
    /// the chosen limit current through the device.
    /// </summary>
    public class CurrentLimitingFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            CalculationModel model = context.Model;
            double limitCurrent = model.CurrentLimit * FilterValues.MotorRatedCurrent(model);
            return !model.IsCurrentLimiting
                   || (starter.HasCurrentLimiting
                       && StarterCurrents.ThroughDevice(starter, limitCurrent) <= (starter.MaxCurrentLimit * starter.RatedCurrent) + FilterValues.Tolerance);
        }
    }

    public class StartingVoltageFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            double startingVoltage = context.Model.StartingVoltage;
            return startingVoltage >= starter.MinStartingVoltage - FilterValues.Tolerance
                   && startingVoltage <= starter.MaxStartingVoltage + FilterValues.Tolerance;
        }
    }

    /// <summary>
    /// Keeps starters whose MaxRampTime allows the real starting time; a start the model cannot
    /// complete removes every starter.
    /// </summary>
    public class StartingTimeFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            CalculationModel model = context.Model;
            return model.IsStartPossible && model.RealStartingTime <= starter.MaxRampTime + FilterValues.Tolerance;
        }
    }

    /// <summary>
    /// With a relative starting current limit set, keeps starters only when the largest soft-start
    /// current stays within it; the rule depends on the start alone, so it keeps all or none.
    /// </summary>
    public class RelativeStartingCurrentLimitFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            CalculationModel model = context.Model;
            double ratedCurrent = FilterValues.MotorRatedCurrent(model);
            return model.RelStartingCurrentLimit <= 0
                   || ratedCurrent <= 0
                   || model.StartingCurrent / ratedCurrent <= model.RelStartingCurrentLimit + FilterValues.Tolerance;
        }
    }

    public static class FilterValues
    {
        /// <summary>
        /// Allowance for rounding when a value meets a limit exactly.
        /// </summary>
        public const double Tolerance = 1e-9;

        public static double MotorRatedCurrent(CalculationModel model)
        {
            return model.Motor?.RatedCurrent ?? 0;
        }

        /// <summary>
        /// Motor service factor, 1 when none is given.
        /// </summary>
        public static double ServiceFactor(CalculationModel model)
        {
            return model.Motor == null || model.Motor.ServiceFactor <= 0 ? 1.0 : model.Motor.ServiceFactor;
        }
    }
}
