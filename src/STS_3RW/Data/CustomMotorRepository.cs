/*
 * Keeps user-defined motors through the CustomRepository base, which gets reader.Repair to fix
 * motors read from the file, and answers motor queries for one supply. ForSupply filters the items
 * from CopyOfItems by frequency and poles through MotorSelection.Fits and by voltage, orders them
 * by rated power and sets the requested metric. The supply-specific list, suitable-motor and
 * maximum queries all build on it. Copy and Stored both clone the motor, and Stored also trims the
 * order number and marks the motor custom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The user's own motors, kept in a JSON file; the primary key is the order number. A custom
    /// motor is used only on a supply it was entered for: same frequency and poles, and a rated
    /// voltage within ±5 % of the supply voltage (the voltage tolerance of a motor nameplate).
    /// </summary>
    public class CustomMotorRepository : CustomRepository<Motor>, ICustomMotorRepository
    {
        /// <summary>
        /// Worked example: a 400 V supply accepts rated voltages from 380 to 420 V, because 0.05 ×
        /// 400 = 20.
        /// </summary>
        private const double RelativeVoltageTolerance = 0.05;

        public CustomMotorRepository(CustomMotorRepositoryReader reader, string dbPath, string repositoryVersion, string applicationVersion)
            : base(dbPath, repositoryVersion, applicationVersion, reader.Repair)
        {
        }

        public IEnumerable<Motor> GetMotors(MetricSystem metric)
        {
            // Each returned motor gets the requested metric, and ToList fixes the result.
            return CopyOfItems().Select(m => WithMetric(m, metric)).ToList();
        }

        public IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            return ForSupply(metric, voltage, frequency, numberOfPoles).ToList();
        }

        public Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector)
        {
            // Passes the lazy sequence, already in rated-power order, to MotorSelection.
            return MotorSelection.Suitable(ForSupply(metric, voltage, frequency, numberOfPoles), ratedValue, selector);
        }

        public double MaxValue(MetricSystem metric, double voltage, double frequency, double numberOfPoles, Expression<Func<Motor, double>> selector)
        {
            return MotorSelection.Max(ForSupply(metric, voltage, frequency, numberOfPoles), selector);
        }

        public Motor GetByOrderNo(string orderNo)
        {
            return Find(orderNo);
        }

        public bool OrderNoAvailable(string orderNo)
        {
            return PrimaryKeyAvailable(orderNo);
        }

        protected override string PrimaryKeyOf(Motor item)
        {
            return item.OrderNo;
        }

        protected override Guid IdOf(Motor item)
        {
            return item.Id;
        }

        protected override Motor Copy(Motor item)
        {
            return item.Clone();
        }

        protected override Motor Stored(Motor item)
        {
            var stored = item.Clone();
            // Trimming makes "A1 " and "A1" the same primary key.
            stored.OrderNo = stored.OrderNo?.Trim();
            stored.IsCustom = true;
            return stored;
        }

        private IEnumerable<Motor> ForSupply(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            // The tolerance grows with the supply voltage, and the check is inclusive, so a 420 V
            // motor passes on a 400 V supply.
            return CopyOfItems().Where(m => MotorSelection.Fits(m, frequency, numberOfPoles)
                                            && Math.Abs(m.Voltage - voltage) <= RelativeVoltageTolerance * voltage)
                                .OrderBy(m => m.RatedPower)
                                .Select(m => WithMetric(m, metric));
        }

        private static Motor WithMetric(Motor motor, MetricSystem metric)
        {
            // Sets Metric on the motor object that is passed in and returns it; the callers pass
            // items from CopyOfItems.
            motor.Metric = metric;
            return motor;
        }
    }
}
