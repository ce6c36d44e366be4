using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Keeps starters whose rated current, derated for ambient temperature and altitude, carries
    /// the motor rated current times the service factor.
    /// </summary>
    public class RatedCurrentFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            CalculationModel model = context.Model;
            double motorCurrent = FilterValues.MotorRatedCurrent(model) * FilterValues.ServiceFactor(model);
            double temperature = model.EnvironmentalCondition.Temperature;
            double altitude = model.EnvironmentalCondition.Altitude;
            return StarterCurrents.DeratedRatedCurrent(starter, temperature, altitude) + FilterValues.Tolerance
                   >= StarterCurrents.ThroughDevice(starter, motorCurrent);
        }
    }

    /// <summary>
    /// Keeps starters that can be set as low as the motor rated current.
    /// </summary>
    public class MinimumSupportedCurrentFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            return StarterCurrents.ThroughDevice(starter, FilterValues.MotorRatedCurrent(context.Model)) + FilterValues.Tolerance >= starter.MinCurrent;
        }
    }

    /// <summary>
    /// Above MaxInstallationAltitude no starter may be installed. Below it, keeps starters whose
    /// rated current, derated for the altitude alone, still carries the motor rated current.
    /// </summary>
    public class SiteAltitudeFilter : StarterRuleFilter
    {
        private const double MaxInstallationAltitude = 4000.0;

        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            double altitude = context.Model.EnvironmentalCondition.Altitude;
            double motorCurrent = FilterValues.MotorRatedCurrent(context.Model);

            // Ambient at the starter's own limit: RatedCurrentFilter applies the temperature derating.
            return altitude <= MaxInstallationAltitude + FilterValues.Tolerance
                   && StarterCurrents.DeratedRatedCurrent(starter, starter.MaxTemperature, altitude) + FilterValues.Tolerance
                      >= StarterCurrents.ThroughDevice(starter, motorCurrent);
        }
    }

    /// <summary>
    /// On an IT network (isolated neutral) keeps only starters approved for it.
    /// </summary>
    public class ITNetworkFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            return !context.Model.Supply.IsITNetwork || starter.SupportsITNetwork;
        }
    }

    public class SupplyVoltageFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            double voltage = context.Model.Supply.Voltage;
            return voltage >= starter.MinVoltage && voltage <= starter.MaxVoltage;
        }
    }
}
