/*
 * Exercises the data layer against the catalogue files named by the two constants and against
 * custom motor repositories in a temporary folder. The cases cover feeder lookups by coordination
 * or SCCR type, choosing the smallest catalogue motor, frequency doubles, persistence across
 * reopening, the read-only states of unreadable or newer files, and the import filter. xUnit
 * creates a new instance for each test, so each test gets its own folder name, and Dispose deletes
 * that folder afterwards.
 */
using System;
using System.IO;
using System.Linq;
using STS_3RW.Data;
using STS_3RW.Data.SaveLoad;
using STS_3RW.Model;
using STS_3RW.Presenter.Interface;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Rules of the data layer: catalogues, motor choice, custom repositories and the import.
    /// </summary>
    public class DataTests : IDisposable
    {
        private const string MotorDb = "STS_3RW.DBFiles.Motor.dbf";
        private const string FeederDb = "STS_3RW.DBFiles.FeederComponents.csv";

        /// <summary>
        /// Only a name is built here; the folder itself appears only when a repository or a test
        /// writes into it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ralranor-data-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Tests that never write leave no folder, so the check comes before the recursive
            // delete.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private string FilePath(string name)
        {
            // A sub-folder that does not exist yet: the repository must create it.
            return Path.Combine(folder, "DBFiles", name);
        }

        /// <summary>
        /// Fills the fields that motor matching compares: 400 V, 50 Hz and 4 poles, with a rated
        /// current of twice the power, so power 15 gives 30.
        /// </summary>
        private static Motor CustomMotor(string orderNo, double power)
        {
            return new Motor
            {
                OrderNo = orderNo, Manufacturer = "Own", RatedPower = power, RatedCurrent = power * 2, RatedSpeed = 1450,
                StartingCurrentFactor = 6, RelStartingTorque = 2, Voltage = 400, Frequency = 50, NumberOfPoles = 4
            };
        }

        [Fact]
        public void FeederComponentsAreTakenByCoordinationOrSccrTypeAndNoneGivesNone()
        {
            var feeder = new FeederComponentRepository(FeederDb);

            // Coordination type Two returns rows for this starter, while the None value of either
            // enum returns no rows.
            Assert.NotEmpty(feeder.GetComponents("3RW30-0065", CoordinationType.Two));
            Assert.Empty(feeder.GetComponents("3RW30-0065", SCCRType.None));
            Assert.Empty(feeder.GetComponents("3RW30-0065", CoordinationType.None));
        }

        /// <summary>
        /// Cases: 10 kW gives RM3-160L-4A and 7.5 kW gives RM3-132M-4A at 400 V and 50 Hz; 7 kW at
        /// 460 V and 60 Hz gives the B variant; 300 kW finds no motor, so null is expected.
        /// </summary>
        [Theory]
        [InlineData(400, 50, 4, 10.0, "RM3-160L-4A")]
        [InlineData(400, 50, 4, 7.5, "RM3-132M-4A")]
        [InlineData(460, 60, 4, 7.0, "RM3-132M-4B")]
        [InlineData(400, 50, 4, 300.0, null)]
        public void SuitableCatalogueMotorIsTheSmallestThatReachesTheRatedPower(double voltage, double frequency, int poles, double kW, string expected)
        {
            var repository = new SiemensMotorRepository(MotorDb, false);

            // The selector picks the motor value compared with the requested number; here that is
            // the rated power.
            var motor = repository.GetSuitableMotor(MetricSystem.ASMS, voltage, frequency, poles, kW, m => m.RatedPower);

            Assert.Equal(expected, motor?.OrderNo);
            // A motor that is found must carry the requested unit system and voltage.
            if (motor != null)
            {
                Assert.Equal(MetricSystem.ASMS, motor.Metric);
                Assert.Equal(voltage, motor.Voltage);
            }
        }

        [Fact]
        public void CatalogueMotorsAreWoundForTheSupplyVoltageAndComeAsCopies()
        {
            var repository = new SiemensMotorRepository(MotorDb, false);
            var listed = repository.GetByOrderNo("RM3-160L-4A");

            // At 230 V this asks for the 400 V motor's current scaled by 400/230, matched by rated
            // current; the same order number must come back with its current scaled the same way.
            var at230 = repository.GetSuitableMotor(MetricSystem.SI, 230, 50, 4, listed.RatedCurrent * 400 / 230, m => m.RatedCurrent);
            // Changing the returned motor must not reach the catalogue: the later GetByOrderNo
            // still reports 15 kW.
            at230.RatedPower = 1;

            Assert.Equal("RM3-160L-4A", at230.OrderNo);
            Assert.Equal(listed.RatedCurrent * 400 / 230, at230.RatedCurrent, 6);
            Assert.Equal(15, repository.GetByOrderNo("RM3-160L-4A").RatedPower);
        }

        [Theory]
        [InlineData("RM3-132M-4A", "RM3-132M-4B")]
        [InlineData("RM3-355M-4A", null)]
        public void FrequencyDoubleIsTheSameSizeForTheOtherFrequency(string orderNo, string expected)
        {
            var repository = new SiemensMotorRepository(MotorDb, false);

            // RM3-132M-4A maps to its 60 Hz B variant, RM3-355M-4A has no double, and the custom
            // motor here gets none.
            Assert.Equal(expected, repository.FindFrequencyDouble(repository.GetByOrderNo(orderNo))?.OrderNo);
            Assert.Null(repository.FindFrequencyDouble(CustomMotor("OWN-1", 15)));
        }

        [Fact]
        public void CustomMotorChangesSurviveANewRepositoryOnTheSameFile()
        {
            var path = FilePath("CustomMotor.dbf");
            using (var repository = new CustomMotorRepository(new CustomMotorRepositoryReader(), path, "2.1", "1.0"))
            {
                Assert.Equal(RepositoryState.Ok, repository.State);
                repository.Add(CustomMotor("OWN-1", 15));
                repository.Add(CustomMotor("OWN-2", 30));
                // This number differs from OWN-2 only in case and surrounding spaces; the reopened
                // repository holds a single motor, so no motor under it remains.
                repository.Add(CustomMotor(" own-2 ", 99));
                var renamed = CustomMotor("OWN-1B", 18.5);
                repository.Update("OWN-1", renamed);
                repository.Delete("OWN-2");
                // A lower-case query for OWN-1B still reports it as taken, so this lookup ignores
                // case.
                Assert.False(repository.OrderNoAvailable("own-1b"));
            }

            // A second repository on the same file sees only what the first one stored before it
            // was disposed.
            using (var reopened = new CustomMotorRepository(new CustomMotorRepositoryReader(), path, "2.1", "1.0"))
            {
                // Asked in ASMS, the one stored motor comes back with Metric set to ASMS and
                // IsCustom set.
                var motor = Assert.Single(reopened.GetMotors(MetricSystem.ASMS));
                Assert.Equal("OWN-1B", motor.OrderNo);
                Assert.Equal(18.5, motor.RatedPower);
                Assert.True(motor.IsCustom);
                Assert.Equal(MetricSystem.ASMS, motor.Metric);
                Assert.Equal(motor.Id, reopened.GetById(motor.Id).Id);
                // A 16 kW SI request at 400 V, 50 Hz and 4 poles finds the 18.5 kW custom motor,
                // while a request at 690 V finds none.
                Assert.Equal("OWN-1B", reopened.GetSuitableMotor(MetricSystem.SI, 400, 50, 4, 16, m => m.RatedPower).OrderNo);
                Assert.Empty(reopened.GetMotors(MetricSystem.SI, 690, 50, 4));
                // Deleting OWN-2 frees its order number again.
                Assert.True(reopened.OrderNoAvailable("OWN-2"));
            }
        }

        /// <summary>
        /// Cases: text that is not JSON gives Damaged with nothing loaded; version 9.0, above the
        /// 2.1 given to the constructor, gives NewerVersion with its one item loaded; 1.0 gives Ok,
        /// and that item plus the added motor are listed.
        /// </summary>
        [Theory]
        [InlineData("{ this is no json", RepositoryState.Damaged, 0)]
        [InlineData("{\"Version\":\"9.0\",\"Items\":[{\"OrderNo\":\"NEW-1\",\"RatedPower\":5}]}", RepositoryState.NewerVersion, 1)]
        [InlineData("{\"Version\":\"1.0\",\"Items\":[{\"OrderNo\":\"OLD-1\",\"RatedPower\":5}]}", RepositoryState.Ok, 1)]
        public void FileStateDecidesWhetherTheRepositoryMayChange(string content, RepositoryState state, int count)
        {
            var path = FilePath("CustomMotor.dbf");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);

            using (var repository = new CustomMotorRepository(new CustomMotorRepositoryReader(), path, "2.1", "1.0"))
            {
                // The add is attempted in every state; only an Ok repository keeps the motor.
                repository.Add(CustomMotor("OWN-1", 15));

                Assert.Equal(state, repository.State);
                // Any state other than Ok makes the repository read-only.
                Assert.Equal(state != RepositoryState.Ok, repository.IsReadOnly);
                Assert.Equal(count + (state == RepositoryState.Ok ? 1 : 0), repository.GetMotors(MetricSystem.SI).Count());
            }

            // A read-only repository must leave the file's text unchanged, even after Add and
            // Dispose.
            if (state != RepositoryState.Ok)
            {
                Assert.Equal(content, File.ReadAllText(path));
            }
        }

        [Fact]
        public void ImportAddsOnlyValidItemsTheRepositoryLacks()
        {
            using (var repository = new CustomMotorRepository(new CustomMotorRepositoryReader(), FilePath("CustomMotor.dbf"), "2.1", "1.0"))
            {
                repository.Add(CustomMotor("OWN-1", 15));
                // The import receives the target repository and the validity check applied to each
                // item.
                var import = new ImportService<Motor>(repository, new PowerRequired());

                import.Import(new[] { CustomMotor("OWN-1", 99), CustomMotor("OWN-2", 30), CustomMotor("BAD", 0), CustomMotor("OWN-2", 31) });

                // Of the four items, OWN-1 is skipped because the repository already has it and
                // keeps 15 kW, BAD fails the power check, and the second OWN-2 is skipped once the
                // first has been added.
                Assert.Equal(new[] { "OWN-1:15", "OWN-2:30" }, repository.GetMotors(MetricSystem.SI).Select(m => m.OrderNo + ":" + m.RatedPower));
            }
        }

        // The data form's check as far as the import needs it: a motor needs a rated power.
        private class PowerRequired : IItemCreationService<Motor>
        {
            /// <summary>
            /// Returns the template's Clone(), or null for a null template.
            /// </summary>
            public Motor Create(Motor template)
            {
                return template?.Clone();
            }

            /// <summary>
            /// The callback variants hand the same result straight to saved.
            /// </summary>
            public void Create(Motor template, Action<Motor> saved)
            {
                saved(Create(template));
            }

            public Motor Edit(Motor item)
            {
                return item?.Clone();
            }

            public void Edit(Motor item, Action<Motor> saved)
            {
                saved(Edit(item));
            }

            public bool IsValid(Motor item, out string error)
            {
                // Only the rated power decides: 0 or less gives the property name as the error, as
                // with BAD at power 0.
                error = item.RatedPower > 0 ? null : nameof(Motor.RatedPower);
                return error == null;
            }
        }
    }
}
