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
        /// Supply and motor frequencies closer than this (Hz) are the same.
        /// </summary>
        public const double FrequencyTolerance = 0.5;

        // So that a value converted from shown units (e.g. hp to kW and back) still reaches the motor it names.
        private const double RelativeTolerance = 1e-6;

        public static bool Fits(Motor motor, double frequency, double numberOfPoles)
        {
            return Math.Abs(motor.Frequency - frequency) <= FrequencyTolerance && Math.Abs(motor.NumberOfPoles - numberOfPoles) < 0.5;
        }

        /// <summary>
        /// The motor with the smallest selector value that is at least ratedValue (ties: the
        /// smaller rated power first), or null.
        /// </summary>
        public static Motor Suitable(IEnumerable<Motor> motors, double ratedValue, Expression<Func<Motor, double>> selector)
        {
            var value = selector.Compile();
            double threshold = ratedValue - (RelativeTolerance * Math.Max(1.0, Math.Abs(ratedValue)));
            return motors.Where(m => value(m) >= threshold)
                         .OrderBy(value)
                         .ThenBy(m => m.RatedPower)
                         .FirstOrDefault();
        }

        public static double Max(IEnumerable<Motor> motors, Expression<Func<Motor, double>> selector)
        {
            return motors.Select(selector.Compile()).DefaultIfEmpty(0).Max();
        }
    }
}
