// Stand-in for the native thermal-calculation library of the soft starters, which rates a
// starter's thermal load for a start cycle. That library is not available here, so this class
// computes the thermal load with a small first-order thermal model of the starter.
using System;

namespace STS_3RW.Model.ThermalData
{
    /// <summary>
    /// First-order model: the rise x (1.0 = allowed) follows dx/dt = I^2 / C - x / tau. A cycle is
    /// the start, the rest of the on-period at the operating current, and the off time.
    /// </summary>
    public class ThermalDllInvoker
    {
        // Temperature without derating for a device whose data gives none, degC.
        private const double ReferenceTemperature = 40.0;

        // How far, in K, the ambient may exceed the temperature without derating.
        private const double DeratingTemperatureRange = 20.0;

        // Fewer starts are computed as this many; every start then begins after a long pause.
        private const double MinimumStartsPerHour = 0.01;

        /// <summary>
        /// The peak rise of the periodic steady state in percent of the allowed rise after
        /// derating; double.PositiveInfinity when the device may not be operated there.
        /// </summary>
        public double CalculateThermalLoad(
            double startingCurrent,
            double startingTime,
            double operatingCurrent,
            double onPeriod,
            double startsPerHour,
            double thermalCapacity,
            double thermalTimeConstant,
            double ambientTemperature,
            double maxTemperature,
            double altitude,
            double maxAltitude)
        {
            double derating = DeratingFactor(ambientTemperature, maxTemperature, altitude, maxAltitude);
            if (derating <= 0)
            {
                return double.PositiveInfinity;
            }

            double cycleTime = 3600.0 / Math.Max(startsPerHour, MinimumStartsPerHour);
            double start = Math.Min(Math.Max(startingTime, 0), cycleTime);
            double onTime = Math.Min(Math.Max(Math.Max(onPeriod, 0) * cycleTime, start), cycleTime);

            // Each phase maps the rise at its beginning x0 to a * x0 + b (b: steady-state rise I^2 tau / C
            // times 1 - a) at its end; x(end of cycle) = x(beginning) gives the periodic steady state.
            double startA = Decay(start, thermalTimeConstant);
            double startB = startingCurrent * startingCurrent * thermalTimeConstant / thermalCapacity * (1 - startA);
            double runA = Decay(onTime - start, thermalTimeConstant);
            double runB = operatingCurrent * operatingCurrent * thermalTimeConstant / thermalCapacity * (1 - runA);
            double offA = Decay(cycleTime - onTime, thermalTimeConstant);

            double atCycleStart = ((startB * runA) + runB) * offA / (1 - (startA * runA * offA));

            // The rise only grows while current flows, so the peak ends the start or the run.
            double afterStart = (startA * atCycleStart) + startB;
            double afterRun = (runA * afterStart) + runB;

            // Derating lowers the allowed current by the factor, so the allowed heat by its square.
            return Math.Max(afterStart, afterRun) / (derating * derating) * 100.0;
        }

        /// <summary>
        /// Current derating factor (1 = none): 1 % per K above the temperature without derating
        /// and 1 % per 100 m above the altitude without derating; 0 beyond the derating range.
        /// </summary>
        public static double DeratingFactor(double ambientTemperature, double maxTemperature, double altitude, double maxAltitude)
        {
            double noDeratingTemperature = maxTemperature > 0 ? maxTemperature : ReferenceTemperature;
            double excessTemperature = Math.Max(0, ambientTemperature - noDeratingTemperature);
            if (excessTemperature > DeratingTemperatureRange)
            {
                return 0;
            }

            double temperatureFactor = 1 - (0.01 * excessTemperature);
            double altitudeFactor = 1 - (0.0001 * Math.Max(0, altitude - maxAltitude));
            return Math.Max(0, temperatureFactor) * Math.Max(0, altitudeFactor);
        }

        private static double Decay(double duration, double timeConstant)
        {
            return Math.Exp(-duration / timeConstant);
        }
    }
}
