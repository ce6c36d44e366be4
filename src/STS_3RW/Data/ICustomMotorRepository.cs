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
        IEnumerable<Motor> GetMotors(MetricSystem metric);

        /// <summary>
        /// The custom motors for this supply voltage (V), frequency (Hz) and number of poles.
        /// </summary>
        IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles);

        /// <summary>
        /// As <see cref="ISiemensMotorRepository.GetSuitableMotor"/>, over the custom motors.
        /// </summary>
        Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector);

        /// <summary>
        /// The largest selector value (SI) of the custom motors for the supply and poles, 0 when there are none.
        /// </summary>
        double MaxValue(MetricSystem metric, double voltage, double frequency, double numberOfPoles, Expression<Func<Motor, double>> selector);

        Motor GetByOrderNo(string orderNo);

        bool OrderNoAvailable(string orderNo);
    }
}
