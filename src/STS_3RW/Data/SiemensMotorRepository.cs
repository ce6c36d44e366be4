using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The motor catalogue, read from the dBase table Motor.dbf. Each row is one motor for one rated
    /// voltage and frequency; ORDERNO is unique, and a motor for 50 Hz and one for 60 Hz with the
    /// same FRAME and POLES are frequency doubles of each other. For 60 Hz motors whose power the
    /// catalogue gives in hp (HP_CAT), POWER_HP is the exact value and the power in kW is derived.
    /// </summary>
    public class SiemensMotorRepository : ISiemensMotorRepository
    {
        /// <summary>
        /// Supply and motor frequencies closer than this (Hz) are the same.
        /// </summary>
        private const double FrequencyTolerance = 0.5;

        private readonly BackgroundLoad<IList<CatalogueMotor>> motors;

        /// <summary>
        /// Initializes an instance of the type <see cref="SiemensMotorRepository"/>.
        /// </summary>
        /// <param name="dbPath">The embedded resource name (or file path) of the motor table.</param>
        /// <param name="loadAsync">True to read the table on a background task.</param>
        public SiemensMotorRepository(string dbPath, bool loadAsync)
        {
            dbPath.IsArgumentNull();
            motors = new BackgroundLoad<IList<CatalogueMotor>>(() => Read(dbPath), loadAsync);
        }

        /// <inheritdoc/>
        public IEnumerable<Motor> GetMotors(MetricSystem metric)
        {
            return motors.Value.Select(m => Copy(m.Motor, metric)).ToList();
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
            var entry = Find(orderNo);
            return entry == null ? null : Copy(entry.Motor, entry.Motor.Metric);
        }

        /// <inheritdoc/>
        public Motor FindFrequencyDouble(Motor motor)
        {
            if (motor == null || motor.IsCustom)
            {
                return null;
            }

            var entry = Find(motor.OrderNo);
            if (entry == null)
            {
                return null;
            }

            var partner = motors.Value.Where(m => m.Frame == entry.Frame
                                                  && m.Motor.NumberOfPoles == entry.Motor.NumberOfPoles
                                                  && Math.Abs(m.Motor.Frequency - entry.Motor.Frequency) > FrequencyTolerance)
                                      .OrderBy(m => m.Motor.RatedPower)
                                      .FirstOrDefault();
            return partner == null ? null : Copy(partner.Motor, motor.Metric);
        }

        private CatalogueMotor Find(string orderNo)
        {
            if (string.IsNullOrWhiteSpace(orderNo))
            {
                return null;
            }

            var key = orderNo.Trim();
            return motors.Value.FirstOrDefault(m => string.Equals(m.Motor.OrderNo, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The motors of the frequency and poles, each wound for the supply voltage: the current of
        /// a motor listed for another voltage is scaled inversely with the voltage (same power,
        /// torque and speed), as a winding for that voltage would draw.
        /// </summary>
        private IEnumerable<Motor> ForSupply(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            foreach (var entry in motors.Value.Where(m => Math.Abs(m.Motor.Frequency - frequency) <= FrequencyTolerance
                                                          && Math.Abs(m.Motor.NumberOfPoles - numberOfPoles) < 0.5)
                                              .OrderBy(m => m.Motor.RatedPower))
            {
                var motor = Copy(entry.Motor, metric);
                if (voltage > 0 && Math.Abs(voltage - motor.Voltage) > 1e-9)
                {
                    motor.RatedCurrent = motor.RatedCurrent * motor.Voltage / voltage;
                    motor.Voltage = voltage;
                }

                yield return motor;
            }
        }

        private static Motor Copy(Motor motor, MetricSystem metric)
        {
            var copy = motor.Clone();
            copy.Metric = metric;
            return copy;
        }

        private static IList<CatalogueMotor> Read(string dbPath)
        {
            DbaseTable table;
            using (var stream = DataFile.Open(dbPath))
            {
                table = DbaseTable.Read(stream);
            }

            return table.Records.Select(ToMotor).ToList();
        }

        private static CatalogueMotor ToMotor(DbaseRecord record)
        {
            var orderNo = record.GetString("ORDERNO");
            bool hpFromCatalog = record.GetBool("HP_CAT");
            var frequency = record.GetDouble("FREQ");
            var motor = new Motor
            {
                Id = IdOf(orderNo),
                OrderNo = orderNo,
                Manufacturer = record.GetString("MANUFACT"),
                IsCustom = false,
                RatedPower = hpFromCatalog
                    ? UnitConverter.FromDisplay(record.GetDouble("POWER_HP"), Quantity.Power, MetricSystem.ASMS)
                    : record.GetDouble("POWER_KW"),
                IsHpValueFromCatalog = hpFromCatalog,
                RatedCurrent = record.GetDouble("CURRENT"),
                RatedTorque = record.GetDouble("TORQUE"),
                RatedSpeed = record.GetDouble("SPEED"),
                MomentOfInertia = record.GetDouble("INERTIA"),
                StartingCurrentFactor = record.GetDouble("IA_IN"),
                RelStartingTorque = record.GetDouble("MA_MN"),
                RelPullUpTorque = record.GetDouble("MPU_MN"),
                RelPullUpSpeed = record.GetDouble("NPU"),
                RelBreakdownTorque = record.GetDouble("MK_MN"),
                RelBreakdownSpeed = record.GetDouble("NK"),
                Voltage = record.GetDouble("VOLTAGE"),
                Frequency = frequency,
                NumberOfPoles = record.GetInt("POLES"),
                EfficiencyClass = record.GetString("EFFCLASS"),
                CurveType = MotorCurveType.WithPullUpAndBreakdownTorque,
                ServiceFactor = record.GetDouble("SERVFACT") > 0 ? record.GetDouble("SERVFACT") : 1.0,
                Metric = frequency > 55 ? MetricSystem.ASMS : MetricSystem.SI
            };
            return new CatalogueMotor(motor, record.GetString("FRAME"));
        }

        /// <summary>
        /// A fixed id per order number, so a catalogue motor keeps its id from one run to the next.
        /// </summary>
        private static Guid IdOf(string orderNo)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("catalogue-motor:" + orderNo)));
            }
        }

        /// <summary>
        /// A catalogue row: the motor and its frame size, which links the frequency doubles.
        /// </summary>
        private class CatalogueMotor
        {
            public CatalogueMotor(Motor motor, string frame)
            {
                Motor = motor;
                Frame = frame;
            }

            public Motor Motor { get; }

            public string Frame { get; }
        }
    }
}
