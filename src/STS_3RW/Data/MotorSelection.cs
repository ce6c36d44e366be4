using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The choice of a motor by a rated value, shared by the catalogue and the custom motors.
    /// </summary>
    internal static class MotorSelection
    {
        /// <summary>
        /// Relative tolerance so that a value converted from shown units (e.g. hp to kW and back)
        /// still reaches the motor it names.
        /// </summary>
        private const double RelativeTolerance = 1e-6;

        /// <summary>
        /// The motor with the smallest selector value that is at least ratedValue (ties: the
        /// smaller rated power first), or null.
        /// </summary>
        public static Motor Suitable(IEnumerable<Motor> motors, double ratedValue, Expression<Func<Motor, double>> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            var value = selector.Compile();
            double threshold = ratedValue - (RelativeTolerance * Math.Max(1.0, Math.Abs(ratedValue)));
            return motors.Select(m => new { Motor = m, Value = value(m) })
                         .Where(m => m.Value >= threshold)
                         .OrderBy(m => m.Value)
                         .ThenBy(m => m.Motor.RatedPower)
                         .Select(m => m.Motor)
                         .FirstOrDefault();
        }

        /// <summary>
        /// The largest selector value of the motors, 0 when there are none.
        /// </summary>
        public static double Max(IEnumerable<Motor> motors, Expression<Func<Motor, double>> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            var value = selector.Compile();
            return motors.Select(value).DefaultIfEmpty(0).Max();
        }
    }
}
