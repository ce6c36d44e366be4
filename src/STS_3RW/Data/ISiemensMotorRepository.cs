using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The motor catalogue. Motors are returned as new copies whose Metric is the asked one, so
    /// callers may change them.
    /// </summary>
    public interface ISiemensMotorRepository
    {
        /// <summary>
        /// The motors for a supply frequency (Hz) and number of poles, ordered by rated power and wound
        /// for the supply voltage (V): rated current scaled by listed voltage / supply voltage.
        /// </summary>
        IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles);

        /// <summary>
        /// Of the motors for the supply and poles, the one with the smallest selector value that is at
        /// least ratedValue (SI, e.g. kW or A); null when none is large enough.
        /// </summary>
        Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector);

        /// <summary>
        /// A copy of the catalogue motor with this order number (as listed), or null.
        /// </summary>
        Motor GetByOrderNo(string orderNo);

        /// <summary>
        /// The catalogue motor of the same frame and poles for the other frequency (50/60 Hz), in the
        /// motor's Metric; null for a custom motor or when there is none.
        /// </summary>
        Motor FindFrequencyDouble(Motor motor);
    }
}
