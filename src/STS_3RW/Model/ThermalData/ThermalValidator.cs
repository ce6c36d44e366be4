using System;
using STS_3RW.Helpers;

namespace STS_3RW.Model.ThermalData
{
    /// <summary>
    /// Hands the model's start cycle and site conditions to the thermal library and accepts
    /// thermal loads up to 100 %.
    /// </summary>
    public class ThermalValidator
    {
        public const double MaxThermalLoadPercentage = 100.0;

        private readonly ThermalDllInvoker invoker;

        public ThermalValidator(ThermalDllInvoker invoker)
        {
            ArgumentHelper.IsArgumentNull(invoker);
            this.invoker = invoker;
        }

        /// <summary>
        /// The largest current of the soft start is taken as the starting current (conservative).
        /// A start the model cannot complete, or a starter without thermal data, gives
        /// double.PositiveInfinity, so it never passes.
        /// </summary>
        public double ThermalLoadPercentage(SoftStarter starter, CalculationModel model, double startsPerHour)
        {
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

        public bool IsValid(SoftStarter starter, CalculationModel model, double startsPerHour)
        {
            return this.ThermalLoadPercentage(starter, model, startsPerHour) <= MaxThermalLoadPercentage;
        }
    }

    /// <summary>
    /// Currents as the starter sees them: inside the motor's delta it carries 1/sqrt(3) of the
    /// line current.
    /// </summary>
    public static class StarterCurrents
    {
        public static double ThroughDevice(SoftStarter starter, double lineCurrent)
        {
            return starter.IsInsideDelta ? lineCurrent / Math.Sqrt(3) : lineCurrent;
        }

        /// <summary>
        /// The rated current derated for ambient temperature and altitude (0 when it may not be
        /// operated there).
        /// </summary>
        public static double DeratedRatedCurrent(SoftStarter starter, double ambientTemperature, double altitude)
        {
            return starter.RatedCurrent * ThermalDllInvoker.DeratingFactor(ambientTemperature, starter.MaxTemperature, altitude, starter.MaxAltitude);
        }
    }
}
