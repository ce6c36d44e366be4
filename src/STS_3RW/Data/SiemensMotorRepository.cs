/*
 * Serves the motor catalogue. The table at dbPath is read through BackgroundLoad, and ToMotor maps
 * each record into a motor paired with its FRAME text; every query then filters that list. Results
 * are clones made by Copy and stamped with a unit system: the caller's for supply queries, the
 * partner's caller motor for frequency doubles, and the row's own for an order number. ForSupply
 * serves both supply queries and rescales each motor's current to the supply voltage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The motor catalogue, read from Motor.dbf. Each row is one motor for one rated voltage and
    /// frequency; a 50 Hz and a 60 Hz motor with the same FRAME and POLES are frequency doubles.
    /// For 60 Hz motors whose power the catalogue gives in hp (HP_CAT), POWER_HP is the exact value.
    /// </summary>
    public class SiemensMotorRepository : ISiemensMotorRepository
    {
        /// <summary>
        /// The frame text is kept beside each motor only so that FindFrequencyDouble can match
        /// frames.
        /// </summary>
        private readonly BackgroundLoad<IList<(Motor Motor, string Frame)>> motors;

        public SiemensMotorRepository(string dbPath, bool loadAsync)
        {
            motors = new BackgroundLoad<IList<(Motor Motor, string Frame)>>(() => DbaseTable.Read(dbPath).Select(ToMotor).ToList(), loadAsync);
        }

        public IEnumerable<Motor> GetMotors(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            // ToList runs the lazy ForSupply once, so the caller gets a finished list sorted by
            // rising rated power.
            return ForSupply(metric, voltage, frequency, numberOfPoles).ToList();
        }

        public Motor GetSuitableMotor(MetricSystem metric, double voltage, double frequency, double numberOfPoles, double ratedValue, Expression<Func<Motor, double>> selector)
        {
            // The rescaled candidates are passed on lazily; MotorSelection.Suitable decides which
            // one fits ratedValue under the selector.
            return MotorSelection.Suitable(ForSupply(metric, voltage, frequency, numberOfPoles), ratedValue, selector);
        }

        public Motor GetByOrderNo(string orderNo)
        {
            var motor = Find(orderNo).Motor;
            // An unknown order number gives the default tuple, whose Motor is null, so null is
            // returned. A match keeps the metric that ToMotor derived from its frequency.
            return motor == null ? null : Copy(motor, motor.Metric);
        }

        public Motor FindFrequencyDouble(Motor motor)
        {
            // Custom motors and null skip the lookup and get the default entry, whose null Motor
            // means there is no partner.
            var entry = motor == null || motor.IsCustom ? default : Find(motor.OrderNo);
            if (entry.Motor == null)
            {
                return null;
            }

            // A partner has the same frame and pole count but a frequency differing by more than
            // MotorSelection.FrequencyTolerance, such as the 60 Hz row of a 50 Hz motor. Among
            // several, the one with the lowest rated power wins.
            var partner = motors.Value.Where(m => m.Frame == entry.Frame
                                                  && m.Motor.NumberOfPoles == entry.Motor.NumberOfPoles
                                                  && Math.Abs(m.Motor.Frequency - entry.Motor.Frequency) > MotorSelection.FrequencyTolerance)
                                      .OrderBy(m => m.Motor.RatedPower)
                                      .FirstOrDefault();
            // The partner takes the metric of the motor passed in, not the one from its own row.
            return partner.Motor == null ? null : Copy(partner.Motor, motor.Metric);
        }

        private (Motor Motor, string Frame) Find(string orderNo)
        {
            // Only the query is trimmed, not the stored order numbers; case is ignored and the
            // first matching row wins.
            return motors.Value.FirstOrDefault(m => string.Equals(m.Motor.OrderNo, orderNo?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The motors of the frequency and poles, each wound for the supply voltage: the current of
        /// a motor listed for another voltage is scaled inversely with the voltage (same power,
        /// torque and speed), as a winding for that voltage would draw.
        /// </summary>
        private IEnumerable<Motor> ForSupply(MetricSystem metric, double voltage, double frequency, double numberOfPoles)
        {
            foreach (var entry in motors.Value.Where(m => MotorSelection.Fits(m.Motor, frequency, numberOfPoles)).OrderBy(m => m.Motor.RatedPower))
            {
                var motor = Copy(entry.Motor, metric);
                // A voltage of zero or less keeps the listed values. The 1e-9 margin stops a
                // rounding difference from counting as another voltage.
                if (voltage > 0 && Math.Abs(voltage - motor.Voltage) > 1e-9)
                {
                    // The listed voltage is still in place here. For example, 10 A listed at 400 V
                    // on a 690 V supply gives 10 × 400 / 690 ≈ 5.80 A.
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

        private static (Motor Motor, string Frame) ToMotor(DataRecord record)
        {
            bool hpFromCatalog = record.GetBool("HP_CAT");
            var frequency = record.GetDouble("FREQ");
            // HP_CAT rows take power from POWER_HP, converted from the ASMS display unit; other
            // rows take POWER_KW as it stands. A SERVFACT of zero or less becomes 1.0, POLES is
            // truncated to int, and rows above 55 Hz get ASMS, so 60 Hz rows are ASMS and 50 Hz
            // rows SI.
            var motor = new Motor
            {
                OrderNo = record.GetString("ORDERNO"),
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
                NumberOfPoles = (int)record.GetDouble("POLES"),
                EfficiencyClass = record.GetString("EFFCLASS"),
                CurveType = MotorCurveType.WithPullUpAndBreakdownTorque,
                ServiceFactor = record.GetDouble("SERVFACT") > 0 ? record.GetDouble("SERVFACT") : 1.0,
                Metric = frequency > 55 ? MetricSystem.ASMS : MetricSystem.SI
            };
            // FRAME is returned beside the motor rather than stored on it.
            return (motor, record.GetString("FRAME"));
        }
    }
}
