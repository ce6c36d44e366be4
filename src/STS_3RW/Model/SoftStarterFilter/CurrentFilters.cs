using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Keeps starters whose rated current, derated for the ambient temperature and the altitude
    /// (1 % per K above the starter's temperature without derating, 1 % per 100 m above its
    /// altitude without derating), carries the motor rated current times the service factor.
    /// </summary>
    public class RatedCurrentFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            double motorCurrent = FilterValues.MotorRatedCurrent(model) * FilterValues.ServiceFactor(model);
            double temperature = model.EnvironmentalCondition.Temperature;
            double altitude = model.EnvironmentalCondition.Altitude;
            return starters.Where(s => StarterCurrents.DeratedRatedCurrent(s.Starter, temperature, altitude) + FilterValues.Tolerance
                                       >= StarterCurrents.ThroughDevice(s.Starter, motorCurrent));
        }
    }

    /// <summary>
    /// Keeps starters that can be set as low as the motor rated current (through the device).
    /// </summary>
    public class MinimumSupportedCurrentFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            double motorCurrent = FilterValues.MotorRatedCurrent(context.Model);
            return starters.Where(s => StarterCurrents.ThroughDevice(s.Starter, motorCurrent) + FilterValues.Tolerance >= s.Starter.MinCurrent);
        }
    }

    /// <summary>
    /// Above MaxInstallationAltitude no starter may be installed. Below it, keeps starters whose
    /// rated current, derated for the altitude alone (1 % per 100 m above the starter's
    /// MaxAltitude), still carries the motor rated current.
    /// </summary>
    public class SiteAltitudeFilter : ISoftStarterFilter
    {
        /// <summary>Highest installation altitude of any starter, m.</summary>
        public const double MaxInstallationAltitude = 4000.0;

        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            double altitude = context.Model.EnvironmentalCondition.Altitude;
            if (altitude > MaxInstallationAltitude + FilterValues.Tolerance)
            {
                return Enumerable.Empty<FilteredSoftStarter>();
            }

            double motorCurrent = FilterValues.MotorRatedCurrent(context.Model);
            return starters.Where(s => AltitudeDeratedCurrent(s.Starter, altitude) + FilterValues.Tolerance
                                       >= StarterCurrents.ThroughDevice(s.Starter, motorCurrent));
        }

        private static double AltitudeDeratedCurrent(SoftStarter starter, double altitude)
        {
            // The temperature derating is left out here (ambient at the starter's own limit);
            // RatedCurrentFilter applies both.
            return starter.RatedCurrent * ThermalDllInvoker.DeratingFactor(starter.MaxTemperature, starter.MaxTemperature, altitude, starter.MaxAltitude);
        }
    }
}
