using STS_3RW.Helpers;

namespace STS_3RW.Model.ThermalData
{
    /// <summary>
    /// Checks whether a starter can take the model's start cycle: it hands the start (current
    /// through the device and real starting time), the operating current, the on-period and the
    /// site conditions to the thermal library and accepts loads up to 100 %.
    /// </summary>
    public class ThermalValidator
    {
        /// <summary>Highest thermal load in percent a starter may reach.</summary>
        public const double MaxThermalLoadPercentage = 100.0;

        private readonly ThermalDllInvoker invoker;

        public ThermalValidator(ThermalDllInvoker invoker)
        {
            ArgumentHelper.IsArgumentNull(invoker);
            this.invoker = invoker;
        }

        /// <summary>
        /// Thermal load in percent at the given starts per hour. The starting current is the
        /// largest current of the soft start (conservative); the operating current is the motor's
        /// rated current. A start the model cannot complete, or a starter without thermal data,
        /// gives double.PositiveInfinity, so it never passes.
        /// </summary>
        public double ThermalLoadPercentage(SoftStarter starter, CalculationModel model, double startsPerHour)
        {
            ArgumentHelper.IsArgumentNull(starter);
            ArgumentHelper.IsArgumentNull(model);

            if (!model.IsStartPossible || model.Motor == null || starter.ThermalCapacity <= 0 || starter.ThermalTimeConstant <= 0)
            {
                return double.PositiveInfinity;
            }

            return this.invoker.CalculateThermalLoad(
                StarterCurrents.ThroughDevice(starter, model.StartingCurrent),
                model.RealStartingTime,
                StarterCurrents.ThroughDevice(starter, model.Motor.RatedCurrent),
                model.OnPeriod,
                startsPerHour,
                starter.ThermalCapacity,
                starter.ThermalTimeConstant,
                model.EnvironmentalCondition.Temperature,
                starter.MaxTemperature,
                model.EnvironmentalCondition.Altitude,
                starter.MaxAltitude);
        }

        /// <summary>
        /// True when the thermal load at the given starts per hour is at most 100 %.
        /// </summary>
        public bool IsValid(SoftStarter starter, CalculationModel model, double startsPerHour)
        {
            return this.ThermalLoadPercentage(starter, model, startsPerHour) <= MaxThermalLoadPercentage;
        }
    }
}
