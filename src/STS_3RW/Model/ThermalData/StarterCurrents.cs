using System;

namespace STS_3RW.Model.ThermalData
{
    /// <summary>
    /// Currents as the starter sees them. A starter connected inside the motor's delta carries
    /// the phase current, 1/sqrt(3) of the line current, so all line currents of the model are
    /// converted here before they are compared with the starter's data.
    /// </summary>
    public static class StarterCurrents
    {
        /// <summary>
        /// Current through the starter for a line current of the motor, A.
        /// </summary>
        public static double ThroughDevice(SoftStarter starter, double lineCurrent)
        {
            return starter.IsInsideDelta ? lineCurrent / Math.Sqrt(3) : lineCurrent;
        }

        /// <summary>
        /// The starter's rated current after derating for ambient temperature and altitude, A
        /// (0 when it may not be operated there).
        /// </summary>
        public static double DeratedRatedCurrent(SoftStarter starter, double ambientTemperature, double altitude)
        {
            return starter.RatedCurrent * ThermalDllInvoker.DeratingFactor(ambientTemperature, starter.MaxTemperature, altitude, starter.MaxAltitude);
        }
    }
}
