using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// With current limiting switched on, keeps starters that have current limiting and can be set
    /// to the chosen limit: the limit current through the device (limit factor x motor rated
    /// current) must not exceed the starter's largest limit (MaxCurrentLimit x Ie).
    /// </summary>
    public class CurrentLimitingFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            if (!model.IsCurrentLimiting)
            {
                return starters;
            }

            double limitCurrent = model.CurrentLimit * FilterValues.MotorRatedCurrent(model);
            return starters.Where(s => s.Starter.HasCurrentLimiting
                                       && StarterCurrents.ThroughDevice(s.Starter, limitCurrent) <= (s.Starter.MaxCurrentLimit * s.Starter.RatedCurrent) + FilterValues.Tolerance);
        }
    }

    /// <summary>
    /// Keeps starters whose starting voltage range holds the model's starting voltage.
    /// </summary>
    public class StartingVoltageFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            double startingVoltage = context.Model.StartingVoltage;
            return starters.Where(s => startingVoltage >= s.Starter.MinStartingVoltage - FilterValues.Tolerance
                                       && startingVoltage <= s.Starter.MaxStartingVoltage + FilterValues.Tolerance);
        }
    }

    /// <summary>
    /// Keeps starters that allow the real starting time of the soft start (at most MaxRampTime).
    /// A start the model cannot complete has no finite starting time, so it removes every starter.
    /// </summary>
    public class StartingTimeFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            if (!model.IsStartPossible)
            {
                return Enumerable.Empty<FilteredSoftStarter>();
            }

            return starters.Where(s => model.RealStartingTime <= s.Starter.MaxRampTime + FilterValues.Tolerance);
        }
    }

    /// <summary>
    /// With a relative starting current limit set (greater than 0), keeps the starters only when
    /// the largest soft-start current divided by the motor rated current stays within it. The rule
    /// depends on the start rather than the starter, so it keeps all or none;
    /// SoftStarterFilterer.ExpectedMinimumRelStartingCurrentLimit tells the user which limit helps.
    /// </summary>
    public class RelativeStartingCurrentLimitFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            double ratedCurrent = FilterValues.MotorRatedCurrent(model);
            if (model.RelStartingCurrentLimit <= 0 || ratedCurrent <= 0)
            {
                return starters;
            }

            bool withinLimit = model.StartingCurrent / ratedCurrent <= model.RelStartingCurrentLimit + FilterValues.Tolerance;
            return withinLimit ? starters : Enumerable.Empty<FilteredSoftStarter>();
        }
    }

    /// <summary>
    /// Values of the model several filters read.
    /// </summary>
    public static class FilterValues
    {
        /// <summary>
        /// Allowance for rounding when a value meets a limit exactly.
        /// </summary>
        public const double Tolerance = 1e-9;

        /// <summary>
        /// Motor rated current in A, 0 without a motor.
        /// </summary>
        public static double MotorRatedCurrent(CalculationModel model)
        {
            return model.Motor == null ? 0 : model.Motor.RatedCurrent;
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
