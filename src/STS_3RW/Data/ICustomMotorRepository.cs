using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The store of the user's own motors; the primary key is the order number. Motors are returned
    /// as copies whose Metric is the asked one, so callers may change them.
    /// </summary>
    public interface ICustomMotorRepository : ICustomRepository<Motor>
    {
        /// <summary>
        /// All custom motors.
        /// </summary>
        IEnumerable<Motor> GetMotors(MetricSystem metric);

        /// <summary>
        /// The custom motors with this rated voltage (V), frequency (Hz) and number of poles.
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
        /// A copy of the motor with this order number, or null.
        /// </summary>
        Motor GetByOrderNo(string orderNo);

        /// <summary>
        /// True when no custom motor has this order number, so a new motor may take it.
        /// </summary>
        bool OrderNoAvailable(string orderNo);
    }
}
