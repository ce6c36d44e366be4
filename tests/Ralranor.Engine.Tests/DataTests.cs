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
        private const string SoftStarterDb = "STS_3RW.DBFiles.SoftStarter.dbf";
        private const string FeederDb = "STS_3RW.DBFiles.FeederComponents.csv";
        private const string ContactorDb = "STS_3RW.DBFiles.LineContactors.csv";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "ralranor-data-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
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

        private static Motor CustomMotor(string orderNo, double power)
        {
            return new Motor
            {
                OrderNo = orderNo, Manufacturer = "Own", RatedPower = power, RatedCurrent = power * 2, RatedSpeed = 1450,
                StartingCurrentFactor = 6, RelStartingTorque = 2, Voltage = 400, Frequency = 50, NumberOfPoles = 4
            };
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CataloguesReadFromTheirEmbeddedFiles(bool loadAsync)
        {
            var motors = new SiemensMotorRepository(MotorDb, loadAsync).GetMotors(MetricSystem.SI).ToList();
            var starters = new SoftStarterRepository(SoftStarterDb, loadAsync).GetSoftStarters().ToList();
            var feeder = new FeederComponentRepository(FeederDb);
            var contactors = new LineContactorRepository(ContactorDb);

            Assert.InRange(motors.Count, 25, 40);
            Assert.Equal(new[] { 2, 4, 6 }, motors.Select(m => m.NumberOfPoles).Distinct().OrderBy(p => p));
            Assert.All(motors, m =>
            {
                Assert.False(m.IsCustom);
                Assert.InRange(m.StartingCurrentFactor, 6, 8);
                Assert.InRange(m.RelStartingTorque, 1.8, 2.6);
                Assert.True(m.RelPullUpSpeed < m.RelBreakdownSpeed && m.RelBreakdownSpeed < m.RatedSpeed / m.SynchronousSpeed);
                Assert.Equal(m.Frequency == 60, m.IsHpValueFromCatalog);
            });
            Assert.Equal(motors.Count, motors.Select(m => m.Id).Distinct().Count());

            Assert.InRange(starters.Count, 12, 20);
            Assert.Equal(new[] { "3RW30", "3RW40", "3RW44", "3RW51", "3RW52", "3RW55", "3RW55F" }, starters.Select(s => s.Family).Distinct().OrderBy(f => f, StringComparer.Ordinal));
            Assert.All(starters, s =>
            {
                Assert.Equal(3, s.ArticleNumber.Count(c => c == '*'));
                Assert.True(s.ThermalCapacity > s.RatedCurrent * s.RatedCurrent * s.ThermalTimeConstant);
                Assert.NotEmpty(s.ControlSupplyVoltages);
                Assert.NotEmpty(feeder.GetComponents(s.Model, CoordinationType.Two));
                Assert.NotEmpty(feeder.GetComponents(s.Model, SCCRType.Standard));
                Assert.NotEmpty(contactors.GetContactors(s.Model));
            });
            Assert.Contains(starters, s => s.IsFailSafe && s.SafetyLevels.Contains("SIL3"));
            Assert.Contains("SafetyFunctionality", starters.Single(s => s.Model == "3RW55F-1430").Functions);
            Assert.Empty(feeder.GetComponents("3RW30-0065", SCCRType.None));
            Assert.True(contactors.GetContactors("3RW44-1340-ID").All(c => c.IsMandatory));
        }

        [Theory]
        [InlineData(400, 50, 4, 10.0, "RM3-160L-4A")]
        [InlineData(400, 50, 4, 7.5, "RM3-132M-4A")]
        [InlineData(460, 60, 4, 7.0, "RM3-132M-4B")]
        [InlineData(400, 50, 4, 300.0, null)]
        public void SuitableCatalogueMotorIsTheSmallestThatReachesTheRatedPower(double voltage, double frequency, int poles, double kW, string expected)
        {
            var repository = new SiemensMotorRepository(MotorDb, false);

            var motor = repository.GetSuitableMotor(MetricSystem.ASMS, voltage, frequency, poles, kW, m => m.RatedPower);

            Assert.Equal(expected, motor?.OrderNo);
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

            var at230 = repository.GetSuitableMotor(MetricSystem.SI, 230, 50, 4, listed.RatedCurrent * 400 / 230, m => m.RatedCurrent);
            at230.RatedPower = 1;

            Assert.Equal("RM3-160L-4A", at230.OrderNo);
            Assert.Equal(listed.RatedCurrent * 400 / 230, at230.RatedCurrent, 6);
            Assert.Equal(15, repository.GetByOrderNo("RM3-160L-4A").RatedPower);
            Assert.Equal(repository.GetMotors(MetricSystem.SI, 400, 50, 4).Max(m => m.RatedPower), repository.MaxValue(MetricSystem.SI, 400, 50, 4, m => m.RatedPower));
        }

        [Theory]
        [InlineData("RM3-132M-4A", "RM3-132M-4B")]
        [InlineData("RM3-355M-4A", null)]
        public void FrequencyDoubleIsTheSameSizeForTheOtherFrequency(string orderNo, string expected)
        {
            var repository = new SiemensMotorRepository(MotorDb, false);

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
                repository.Add(CustomMotor(" own-2 ", 99));
                var renamed = CustomMotor("OWN-1B", 18.5);
                repository.Update("OWN-1", renamed);
                repository.Delete("OWN-2");
                Assert.False(repository.OrderNoAvailable("own-1b"));
            }

            using (var reopened = new CustomMotorRepository(new CustomMotorRepositoryReader(), path, "2.1", "1.0"))
            {
                var motor = Assert.Single(reopened.GetMotors(MetricSystem.ASMS));
                Assert.Equal("OWN-1B", motor.OrderNo);
                Assert.Equal(18.5, motor.RatedPower);
                Assert.True(motor.IsCustom);
                Assert.Equal(MetricSystem.ASMS, motor.Metric);
                Assert.Equal(motor.Id, reopened.GetById(motor.Id).Id);
                Assert.Equal("OWN-1B", reopened.GetSuitableMotor(MetricSystem.SI, 400, 50, 4, 16, m => m.RatedPower).OrderNo);
                Assert.Empty(reopened.GetMotors(MetricSystem.SI, 690, 50, 4));
                Assert.True(reopened.OrderNoAvailable("OWN-2"));
            }
        }

        [Fact]
        public void CustomLoadChangesSurviveANewRepositoryOnTheSameFile()
        {
            var path = FilePath("CustomLoad.dbf");
            var load = new Load { Designation = "Belt 3", RatedPower = 7.5, RatedSpeed = 1450, AbsTorqueAtRatedSpeed = 40 };
            var id = load.Id;
            using (var repository = new CustomLoadRepository(path, "2.1", "1.0"))
            {
                repository.Add(load);
                repository.Add(new Load { Designation = "Mixer 1" });
                load.AbsTorqueAtRatedSpeed = 55;
                repository.Update("Belt 3", load);
                repository.Delete("Mixer 1");
            }

            using (var reopened = new CustomLoadRepository(path, "2.1", "1.0"))
            {
                var stored = Assert.Single(reopened.GetLoads(MetricSystem.ASMS));
                Assert.Equal(id, stored.Id);
                Assert.Equal(55, stored.AbsTorqueAtRatedSpeed);
                Assert.Equal(MetricSystem.ASMS, stored.Metric);
                Assert.Equal(Load.CurvePointCount, stored.CurvePoints.Length);
                Assert.Equal("Belt 3", reopened.GetById(id).Designation);
                Assert.True(reopened.Contains(new Load { Designation = "BELT 3" }));
            }
        }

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
                repository.Add(CustomMotor("OWN-1", 15));

                Assert.Equal(state, repository.State);
                Assert.Equal(state != RepositoryState.Ok, repository.IsReadOnly);
                Assert.Equal(count + (state == RepositoryState.Ok ? 1 : 0), repository.GetMotors(MetricSystem.SI).Count());
            }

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
                var import = new ImportService<Motor>(repository, new PowerRequired());

                import.Import(new[] { CustomMotor("OWN-1", 99), CustomMotor("OWN-2", 30), CustomMotor("BAD", 0), CustomMotor("OWN-2", 31) });

                Assert.Equal(new[] { "OWN-1:15", "OWN-2:30" }, repository.GetMotors(MetricSystem.SI).Select(m => m.OrderNo + ":" + m.RatedPower));
            }
        }

        // The data form's check as far as the import needs it: a motor needs a rated power.
        private class PowerRequired : IItemCreationService<Motor>
        {
            public Motor Create(Motor template)
            {
                return template?.Clone();
            }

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
                error = item.RatedPower > 0 ? null : nameof(Motor.RatedPower);
                return error == null;
            }
        }
    }
}
