/*
 * Checks the calculation model's start simulation and related rules on one 11 kW, 21.5 A, 4-pole
 * motor. Model builds a fresh model per test from a predefined load type, a load torque, a load
 * inertia and a 10 s ramp. Tests then change one input at a time and read derived values such as
 * RealStartingTime, DolStartingTime, the curves and Messages. Derived values are read right after
 * each assignment, so they are expected to follow the latest inputs. Further tests cover load
 * curve interpolation, SI to ASMS conversion, scaled property updates and stored settings.
 */
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Rules of the model: the start simulation, the load curves, unit conversion and the
    /// stored settings and defaults.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// A motor with both pull-up and breakdown points on its torque curve.
        /// </summary>
        private static Motor TestMotor()
        {
            return new Motor
            {
                OrderNo = "TEST-11KW-4P", Manufacturer = "Test", RatedPower = 11, RatedCurrent = 21.5, RatedTorque = 71.7,
                RatedSpeed = 1465, MomentOfInertia = 0.055, StartingCurrentFactor = 7, RelStartingTorque = 2.3,
                RelPullUpTorque = 2.0, RelPullUpSpeed = 0.25, RelBreakdownTorque = 2.9, RelBreakdownSpeed = 0.86,
                Voltage = 400, Frequency = 50, NumberOfPoles = 4, CurveType = MotorCurveType.WithPullUpAndBreakdownTorque
            };
        }

        /// <summary>
        /// The ramp is fixed at 10 s, so time differences come from voltage, inertia or load.
        /// Single throws unless exactly one predefined load has the type.
        /// </summary>
        private static CalculationModel Model(LoadType loadType, double loadTorque, double loadInertia)
        {
            var model = new CalculationModel(MetricSystem.SI);
            model.SetMotor(TestMotor());
            model.SetLoad(Load.PredefinedLoadTypes.Single(l => l.LoadType == loadType));
            model.LoadTorqueAtRatedSpeed = loadTorque;
            model.LoadMomentOfInertia = loadInertia;
            model.RampTime = 10;
            return model;
        }

        [Fact]
        public void SoftStartIsShorterWithHigherStartingVoltageAndLongerWithMoreInertia()
        {
            // A constant load of 36, about half the rated torque of 71.7.
            var model = Model(LoadType.Constant, 36, 0.5);
            model.StartingVoltage = 0.3;
            // Each read follows one change, so the three times isolate starting voltage and then
            // inertia.
            var lowVoltageTime = model.RealStartingTime;
            model.StartingVoltage = 0.6;
            var highVoltageTime = model.RealStartingTime;
            model.LoadMomentOfInertia = 2;
            var heavyTime = model.RealStartingTime;

            Assert.True(model.IsStartPossible);
            Assert.True(highVoltageTime > 0 && highVoltageTime < lowVoltageTime);
            Assert.True(heavyTime > highVoltageTime);
            Assert.True(model.DolStartingTime > 0 && model.DolStartingTime < heavyTime);
            // Direct on line draws 21.5 × 7 = 150.5 A, checked to one decimal.
            Assert.Equal(21.5 * 7, model.DolStartingCurrent, 1);
            Assert.True(model.StartingCurrent < model.DolStartingCurrent);
        }

        [Fact]
        public void CurrentLimitCapsTheSoftStartCurrent()
        {
            // A quadratic load at full rated torque with a high starting voltage, so the limit has
            // something to cap.
            var model = Model(LoadType.Quadratic, 71.7, 0.2);
            model.StartingVoltage = 0.8;
            model.IsCurrentLimiting = true;
            model.CurrentLimit = 3.5;

            Assert.True(model.IsStartPossible);
            // 3.5 × 21.5 = 75.25 A; the 1e-6 allows for rounding.
            Assert.True(model.SoftStartCurve.All(p => p.Current <= 3.5 * 21.5 + 1e-6));
            // Direct on line still peaks above 6 × 21.5 = 129 A, so the limit is what holds the
            // soft start down.
            Assert.True(model.DolCurve.Max(p => p.Current) > 6 * 21.5);
        }

        [Theory]
        [InlineData(LoadType.Constant, 200, false)]
        [InlineData(LoadType.Quadratic, 60, true)]
        public void LoadTheMotorCannotTurnIsReported(LoadType loadType, double loadTorque, bool isPossible)
        {
            // The test expects 200, about 2.8 times rated torque under a constant load, to stall
            // the motor, while 60 under a quadratic load does not.
            var model = Model(loadType, loadTorque, 0.2);

            Assert.Equal(isPossible, model.IsStartPossible);
            Assert.Equal(isPossible, !model.Messages.Any(m => m.Type == NotificationType.Error));
            // Stall messages are not tied to any input field.
            Assert.True(model.Messages.All(m => string.IsNullOrEmpty(m.FieldId)));
        }

        [Fact]
        public void TooLowCurrentLimitIsReported()
        {
            var model = Model(LoadType.Quadratic, 71.7, 0.2);
            model.IsCurrentLimiting = true;
            // 2 × 21.5 = 43 A is too low for this start, which passed at 3.5.
            model.CurrentLimit = 2;

            Assert.False(model.IsStartPossible);
            Assert.Contains(model.Messages, m => m.Type == NotificationType.Error);
        }

        [Fact]
        public void EmptyMotorGivesNoCurvesAndNoMessage()
        {
            // Without SetMotor the model holds the empty motor and gives empty results rather than
            // errors.
            var model = new CalculationModel(MetricSystem.SI);

            Assert.True(model.Motor.IsEmpty);
            Assert.Empty(model.SoftStartCurve);
            Assert.Empty(model.DolCurve);
            Assert.Empty(model.Messages);
        }

        [Theory]
        [InlineData(StartingTimeType.DOL)]
        [InlineData(StartingTimeType.SD)]
        public void InertiaFromMeasuredStartingTimeReproducesTheStart(StartingTimeType startingType)
        {
            // Load inertia starts at 0; the estimator replaces it with a value derived from the
            // measured time.
            var model = Model(LoadType.Linear, 50, 0);
            model.MeasuredStartingType = startingType;
            model.MeasuredStartingTime = 3;
            model.EstimatorType = MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime;

            Assert.True(model.LoadMomentOfInertia > 0);
            if (startingType == StartingTimeType.DOL)
            {
                // For direct on line, the derived inertia reproduces the measured 3 s start to one
                // decimal.
                Assert.Equal(3, model.DolStartingTime, 1);
            }
            else
            {
                // Star-delta has less torque, so the same time means less inertia than direct on line.
                model.MeasuredStartingType = StartingTimeType.DOL;
                // Switching the measured type recomputes the inertia for the same 3 s.
                var dolInertia = model.LoadMomentOfInertia;
                model.MeasuredStartingType = StartingTimeType.SD;
                Assert.True(model.LoadMomentOfInertia < dolInertia);
            }
        }

        [Fact]
        public void MeasuredStartingTimeShorterThanTheMotorAloneIsReported()
        {
            var model = Model(LoadType.Linear, 50, 0);
            // 0.01 s is shorter than the motor alone needs to reach speed, so no positive inertia
            // fits.
            model.MeasuredStartingTime = 0.01;
            model.EstimatorType = MomentOfInertiaEstimatorType.MomentOfInertiaEstimatorWithKnownStartingTime;

            // The estimate falls to 0, with a warning rather than an error.
            Assert.Equal(0, model.LoadMomentOfInertia);
            Assert.Contains(model.Messages, m => m.Type == NotificationType.Warning);
        }

        [Fact]
        public void RealStartingTimeSetsTheRampTime()
        {
            var model = Model(LoadType.Quadratic, 60, 0.3);
            // Solves for the ramp time that makes the real starting time 6 s.
            model.SetRealStartingTime(6);

            Assert.Equal(6, model.RealStartingTime, 1);

            // No ramp finishes a start the load stalls: the ramp stays.
            var stalled = Model(LoadType.Constant, 200, 0.3);
            // A stalled start returns false and leaves the 10 s ramp from Model unchanged.
            Assert.Equal((false, 10.0), (stalled.SetRealStartingTime(5), stalled.RampTime));
        }

        [Theory]
        [InlineData(LoadCurveType.Constant, 0.5, 1.0)]
        [InlineData(LoadCurveType.Linear, 0.5, 0.5)]
        [InlineData(LoadCurveType.Quadratic, 0.5, 0.25)]
        [InlineData(LoadCurveType.Custom, 0.55, 0.35)]
        public void LoadCurveTypesGiveTheirRelativeTorque(LoadCurveType curveType, double relSpeed, double expected)
        {
            // Eleven points, read as torque at relative speeds 0, 0.1 … 1. 0.55 lies halfway
            // between 0.3 at 0.5 and 0.4 at 0.6, giving 0.35. The other curve types ignore the
            // points: constant gives 1, linear gives the speed, quadratic its square.
            var load = new Load
            {
                CurveType = curveType,
                CurvePoints = new[] { 0.3, 0.2, 0.2, 0.2, 0.3, 0.3, 0.4, 0.5, 0.6, 0.8, 1.0 }
            };

            Assert.Equal(expected, load.RelTorqueAt(relSpeed), 6);
        }

        [Theory]
        [InlineData(Quantity.Power, 11.0, 14.751)]
        [InlineData(Quantity.Temperature, 40.0, 104.0)]
        [InlineData(Quantity.Speed, 1465.0, 1465.0)]
        [InlineData(Quantity.Percent, 0.4, 40.0)]
        public void UnitsRoundTripBetweenSIAndASMS(Quantity quantity, double si, double asms)
        {
            // 11 kW shows as 14.751 hp and 40 degC as 104 degF; speed is unchanged, and a percent
            // fraction of 0.4 shows as 40.
            var shown = UnitConverter.ToDisplay(si, quantity, MetricSystem.ASMS);

            Assert.Equal(asms, shown, 3);
            // Converting back must recover the SI value to 9 decimals.
            Assert.Equal(si, UnitConverter.FromDisplay(shown, quantity, MetricSystem.ASMS), 9);
            // In SI, only percent changes on display, multiplied by 100.
            Assert.Equal(quantity == Quantity.Percent ? si * 100 : si, UnitConverter.ToDisplay(si, quantity, MetricSystem.SI), 9);
        }

        [Fact]
        public void SupplyAndSiteAreSetInShownUnits()
        {
            // Values are stored in SI but entered in the shown unit system, here ASMS.
            var site = new EnvironmentalCondition(MetricSystem.ASMS);
            var changed = new List<string>();
            site.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Enters 122 degF, which is stored as 50 degC.
            site.UpdateProperty(e => e.Temperature, 122.0);

            Assert.Equal(50, site.Temperature, 9);
            Assert.Equal(122, site.GetScaledValue(e => e.Temperature), 9);
            // Exactly one change event, named Temperature.
            Assert.Equal(new[] { nameof(EnvironmentalCondition.Temperature) }, changed);
        }

        [Fact]
        public void SettingsStoreTheMetricAndGiveTheBuiltInDefaultsOfTheUnitSystem()
        {
            // This storage is shared with a second settings object below, to check that the choice
            // persists.
            var storage = new TestSettingStorage();
            var settings = new StsEngineSetting("1.0", storage, StsApplicationPlatform.Standard);
            // The built-in ASMS defaults: 60 Hz, a temperature of 104 in Fahrenheit, and 3300 for
            // altitude.
            var builtIn = settings.GetUserDefaults(MetricSystem.ASMS);

            // A fresh storage starts in SI.
            Assert.Equal(MetricSystem.SI, settings.ActiveMetricSystem.Key);
            Assert.Equal(60, builtIn.Supply.GetScaledValue(s => s.Frequency));
            Assert.Equal(104, builtIn.EnvironmentalCondition.GetScaledValue(e => e.Temperature), 6);
            Assert.Equal(3300, builtIn.EnvironmentalCondition.GetScaledValue(e => e.Altitude), 6);
            settings.SaveMetricSystem(MetricSystem.ASMS);
            // A new settings object on the same storage reads back the saved ASMS.
            Assert.Equal(MetricSystem.ASMS, new StsEngineSetting("1.0", storage, StsApplicationPlatform.Standard).ActiveMetricSystem.Key);
        }
    }
}
