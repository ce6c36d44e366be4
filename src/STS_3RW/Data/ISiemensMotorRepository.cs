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
        /// All catalogue motors as listed.
        /// </summary>
        IEnumerable<Motor> GetMotors(MetricSystem metric);

        /// <summary>
        /// The catalogue motors for a supply frequency (Hz) and number of poles, wound for the supply
        /// voltage (V): a motor listed for another voltage is given with that voltage and its rated
        /// current scaled by listed voltage / supply voltage. Ordered by rated power.
        /// </summary>
        IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles);

        /// <summary>
        /// Of the motors for the supply and poles, the one with the smallest selector value that is at
        /// least ratedValue (SI, e.g. kW or A); null when none is large enough.
        /// </summary>
        Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector);

        /// <summary>
        /// The largest selector value (SI) of the motors for the supply and poles, 0 when there are none.
        /// </summary>
        double MaxValue(MetricSystem metric, double voltage, double frequency, double numberOfPoles, Expression<Func<Motor, double>> selector);

        /// <summary>
        /// A copy of the catalogue motor with this order number (as listed), or null.
        /// </summary>
        Motor GetByOrderNo(string orderNo);

        /// <summary>
        /// The catalogue motor of the same frame size and poles for the other frequency (50 Hz for
        /// 60 Hz and back), in the motor's Metric; null when the motor is not from the catalogue or
        /// has no such partner.
        /// </summary>
        Motor FindFrequencyDouble(Motor motor);
    }
}
