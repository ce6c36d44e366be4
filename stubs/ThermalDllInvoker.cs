// Stand-in for the native thermal-calculation library of the soft starters (the vendor DLL that
// the original ThermalDllInvoker called through P/Invoke to get a starter's thermal load for a
// start cycle). That library is not available here, so this class computes the same quantity with
// a small first-order thermal model of the starter. The call shape stays that of a flat native
// entry point: plain numbers in, one number out.
using System;

namespace STS_3RW.Model.ThermalData
{
    /// <summary>
    /// First-order thermal model of a soft starter. The temperature rise x (1.0 = the allowed rise)
    /// follows dx/dt = I^2 / C - x / tau, where C is the device's thermal capacity (A^2 s that heat
    /// it from cold to the allowed rise without cooling) and tau its thermal time constant. A cycle
    /// of 3600 / startsPerHour s is: the start at the starting current, the rest of the on-period
    /// at the operating current, and the off time without current. The result is the peak rise of
    /// the periodic steady state, in percent of the allowed rise after derating.
    /// </summary>
    public class ThermalDllInvoker
    {
        /// <summary>
        /// Ambient temperature in degC up to which a device needs no derating when its data gives
        /// no temperature of its own.
        /// </summary>
        public const double ReferenceTemperature = 40.0;

        /// <summary>
        /// How far, in K, the ambient may exceed the temperature without derating; above that the
        /// device may not be operated.
        /// </summary>
        public const double DeratingTemperatureRange = 20.0;

        /// <summary>Current derating per K above the temperature without derating (factor).</summary>
        public const double TemperatureDeratingPerKelvin = 0.01;

        /// <summary>Current derating per m above the altitude without derating (1 % per 100 m).</summary>
        public const double AltitudeDeratingPerMetre = 0.0001;

        /// <summary>
        /// Fewer starts per hour than this are computed as this many; the cycle is then so long
        /// that every start begins from the state after a long pause.
        /// </summary>
        public const double MinimumStartsPerHour = 0.01;

        /// <summary>
        /// Thermal load in percent of the allowed temperature rise. Returns
        /// double.PositiveInfinity when the device may not be operated at all under the given
        /// conditions (ambient more than DeratingTemperatureRange above its temperature without
        /// derating, or derated to nothing).
        /// </summary>
        /// <param name="startingCurrent">Current through the device during the start, A.</param>
        /// <param name="startingTime">Duration of the start, s.</param>
        /// <param name="operatingCurrent">Current through the device after the start, A.</param>
        /// <param name="onPeriod">Share of the cycle the motor runs, start included (0..1).</param>
        /// <param name="startsPerHour">Number of starts per hour.</param>
        /// <param name="thermalCapacity">Device thermal capacity, A^2 s.</param>
        /// <param name="thermalTimeConstant">Device thermal time constant, s.</param>
        /// <param name="ambientTemperature">Ambient temperature, degC.</param>
        /// <param name="maxTemperature">Ambient temperature up to which the device needs no
        /// derating, degC (0 or less: ReferenceTemperature).</param>
        /// <param name="altitude">Site altitude, m.</param>
        /// <param name="maxAltitude">Altitude up to which the device needs no derating, m.</param>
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
            if (thermalCapacity <= 0 || thermalTimeConstant <= 0)
            {
                throw new ArgumentException("The device needs a positive thermal capacity and time constant.");
            }

            double derating = DeratingFactor(ambientTemperature, maxTemperature, altitude, maxAltitude);
            if (derating <= 0)
            {
                return double.PositiveInfinity;
            }

            double cycleTime = 3600.0 / Math.Max(startsPerHour, MinimumStartsPerHour);
            double start = Math.Min(Math.Max(startingTime, 0), cycleTime);
            double onTime = Math.Min(Math.Max(Math.Max(onPeriod, 0) * cycleTime, start), cycleTime);
            double run = onTime - start;
            double off = cycleTime - onTime;

            // Each phase maps the rise at its beginning x0 to a * x0 + b at its end. Composing the
            // three maps and asking x(end of cycle) = x(beginning) gives the periodic steady state.
            double startA = Decay(start, thermalTimeConstant);
            double startB = Final(startingCurrent, thermalCapacity, thermalTimeConstant) * (1 - startA);
            double runA = Decay(run, thermalTimeConstant);
            double runB = Final(operatingCurrent, thermalCapacity, thermalTimeConstant) * (1 - runA);
            double offA = Decay(off, thermalTimeConstant);

            double cycleA = startA * runA * offA;
            double cycleB = ((startB * runA) + runB) * offA;
            double atCycleStart = cycleB / (1 - cycleA);

            // The rise only grows while current flows, so the peak is at the end of the start or
            // at the end of the run.
            double afterStart = (startA * atCycleStart) + startB;
            double afterRun = (runA * afterStart) + runB;
            double peak = Math.Max(afterStart, afterRun);

            // Derating lowers the allowed current by the factor, so the allowed heat by its square.
            return peak / (derating * derating) * 100.0;
        }

        /// <summary>
        /// Current derating factor (1 = none) for ambient temperature and altitude: 1 % per K above
        /// the temperature without derating and 1 % per 100 m above the altitude without derating;
        /// 0 when the ambient is beyond the derating range.
        /// </summary>
        public static double DeratingFactor(double ambientTemperature, double maxTemperature, double altitude, double maxAltitude)
        {
            double noDeratingTemperature = maxTemperature > 0 ? maxTemperature : ReferenceTemperature;
            double excessTemperature = Math.Max(0, ambientTemperature - noDeratingTemperature);
            if (excessTemperature > DeratingTemperatureRange)
            {
                return 0;
            }

            double temperatureFactor = 1 - (TemperatureDeratingPerKelvin * excessTemperature);
            double altitudeFactor = 1 - (AltitudeDeratingPerMetre * Math.Max(0, altitude - maxAltitude));
            return Math.Max(0, temperatureFactor) * Math.Max(0, altitudeFactor);
        }

        /// <summary>Steady-state rise for a constant current.</summary>
        private static double Final(double current, double capacity, double timeConstant)
        {
            return current * current * timeConstant / capacity;
        }

        private static double Decay(double duration, double timeConstant)
        {
            return Math.Exp(-duration / timeConstant);
        }
    }
}
