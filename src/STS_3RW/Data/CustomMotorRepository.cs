using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Helpers;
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
        private const double RelativeVoltageTolerance = 0.05;
        private const double FrequencyTolerance = 0.5;

        /// <summary>
        /// Initializes an instance of the type <see cref="CustomMotorRepository"/>.
        /// </summary>
        /// <param name="reader">Reads and parses the file.</param>
        /// <param name="dbPath">The path of the repository file.</param>
        /// <param name="repositoryVersion">The repository version this application writes.</param>
        /// <param name="applicationVersion">The application version, written into the file.</param>
        public CustomMotorRepository(CustomMotorRepositoryReader reader, string dbPath, string repositoryVersion, string applicationVersion)
            : base(dbPath, repositoryVersion, applicationVersion, ReadWith(reader))
        {
        }

        /// <inheritdoc/>
        public IEnumerable<Motor> GetMotors(MetricSystem metric)
        {
            return CopyOfItems().Select(m => WithMetric(m, metric)).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            return ForSupply(metric, voltage, frequency, numberOfPoles).ToList();
        }

        /// <inheritdoc/>
        public Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector)
        {
            return MotorSelection.Suitable(ForSupply(metric, voltage, frequency, numberOfPoles), ratedValue, selector);
        }

        /// <inheritdoc/>
        public double MaxValue(MetricSystem metric, double voltage, double frequency, double numberOfPoles, Expression<Func<Motor, double>> selector)
        {
            return MotorSelection.Max(ForSupply(metric, voltage, frequency, numberOfPoles), selector);
        }

        /// <inheritdoc/>
        public Motor GetByOrderNo(string orderNo)
        {
            return CopyOfItems().FirstOrDefault(m => SameKey(m.OrderNo, orderNo));
        }

        /// <inheritdoc/>
        public bool OrderNoAvailable(string orderNo)
        {
            return PrimaryKeyAvailable(orderNo);
        }

        /// <inheritdoc/>
        protected override string PrimaryKeyOf(Motor item)
        {
            return item.OrderNo;
        }

        /// <inheritdoc/>
        protected override Guid IdOf(Motor item)
        {
            return item.Id;
        }

        /// <inheritdoc/>
        protected override Motor Copy(Motor item)
        {
            return item.Clone();
        }

        /// <inheritdoc/>
        protected override Motor Stored(Motor item)
        {
            var stored = item.Clone();
            stored.OrderNo = stored.OrderNo?.Trim();
            stored.IsCustom = true;
            return stored;
        }

        private IEnumerable<Motor> ForSupply(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            return CopyOfItems().Where(m => Math.Abs(m.Frequency - frequency) <= FrequencyTolerance
                                            && Math.Abs(m.NumberOfPoles - numberOfPoles) < 0.5
                                            && Math.Abs(m.Voltage - voltage) <= RelativeVoltageTolerance * voltage)
                                .OrderBy(m => m.RatedPower)
                                .Select(m => WithMetric(m, metric));
        }

        private static Motor WithMetric(Motor motor, MetricSystem metric)
        {
            motor.Metric = metric;
            return motor;
        }

        private static Func<string, Json.RepositoryFile<Motor>> ReadWith(CustomMotorRepositoryReader reader)
        {
            reader.IsArgumentNull();
            return reader.Read;
        }
    }
}
