/*
 * Exercises the soft-starter selection pipeline on one simulated motor. Each test builds starters
 * with Starter and a model with Model, then hands both to a single filter through Keeps, which
 * runs the filter with a FilterContext and compares the surviving ids in order. Later tests cover
 * the thermal validator and the starts maximizer built on it, the recommended overload class and
 * the article number calculator. The last test covers SoftStarterFilterer, which reruns a filter
 * chain whenever the model or the additional functions change, until it is unsubscribed. Validator
 * is static, so every test shares one thermal invoker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Model.SoftStarterRecommendedSettings;
using STS_3RW.Model.ThermalData;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// Filter rules, thermal check, starts maximizer, settings, MLFB and the filterer, with a
    /// simulated 11 kW, 21 A motor.
    /// </summary>
    public class FilterTests
    {
        /// <summary>
        /// Shared by the thermal, maximizer and filterer tests; the maximizer and
        /// SelectStarterFilter receive this same instance.
        /// </summary>
        private static readonly ThermalValidator Validator = new ThermalValidator(new ThermalDllInvoker());

        /// <summary>
        /// Builds the baseline starter the tests expect to pass: ie defaults to 38 A, above the
        /// motor's 21 A, with a minimum current of 20 % of ie, 200 to 480 V, 1000 m, 40 degC and
        /// current limiting up to 5. The change callback runs after these defaults, so a test
        /// overrides only the property it probes.
        /// </summary>
        private static SoftStarter Starter(string id, double ie = 38, Action<SoftStarter> change = null, string family = "3RW40")
        {
            var s = new SoftStarter
            {
                Model = id, Family = family, RatedCurrent = ie, MinCurrent = ie * 0.2, MinVoltage = 200, MaxVoltage = 480,
                MaxAltitude = 1000, MaxTemperature = 40, MinStartingVoltage = 0.3, MaxStartingVoltage = 1, MaxRampTime = 60,
                HasCurrentLimiting = true, MaxCurrentLimit = 5, OverloadClass = "10", IsOverloadClassApplicable = true,
                ThermalTimeConstant = 900, ThermalCapacity = 2e7
            };
            change?.Invoke(s);
            return s;
        }

        /// <summary>
        /// Keeps the default 38 A and the 3RW40 family and only applies the change.
        /// </summary>
        private static SoftStarter Starter(string id, Action<SoftStarter> change) => Starter(id, 38, change);

        /// <summary>
        /// Builds a fresh model on every call, so one test's edits never reach another. It uses an
        /// 11 kW, 21 A, 4-pole motor with a starting current factor of 7 (21 × 7 = 147 A direct on
        /// line) and a load torque of 50 at rated speed. The change callback runs last.
        /// </summary>
        private static CalculationModel Model(Action<CalculationModel> change = null)
        {
            // The SI defaults: 400 V, 40 degC, 1000 m, 10 starts per hour.
            var m = new CalculationModel(MetricSystem.SI);
            m.SetMotor(new Motor
            {
                OrderNo = "T11", RatedPower = 11, RatedCurrent = 21, RatedTorque = 72, RatedSpeed = 1460, MomentOfInertia = 0.07,
                StartingCurrentFactor = 7, RelStartingTorque = 2.3, RelPullUpTorque = 2, RelPullUpSpeed = 0.25,
                RelBreakdownTorque = 3, RelBreakdownSpeed = 0.85, Voltage = 400, Frequency = 50, NumberOfPoles = 4
            });
            // Set after SetMotor, at 50 against the motor's rated torque of 72.
            m.LoadTorqueAtRatedSpeed = 50;
            change?.Invoke(m);
            return m;
        }

        /// <summary>Runs the filter and checks the ids it keeps, comma separated.</summary>
        private static void Keeps(string expected, ISoftStarterFilter filter, CalculationModel model, AdditionalFunctions functions, params SoftStarter[] starters)
        {
            // Each starter is wrapped in a new FilteredSoftStarter, so no state carries over
            // between calls. The joined string keeps the filter's output order, so sorting filters
            // are checked the same way as removing ones.
            var kept = filter.Filter(starters.Select(s => new FilteredSoftStarter(s)).ToList(), new FilterContext(model, functions));
            Assert.Equal(expected, string.Join(",", kept.Select(s => s.Starter.Model)));
        }

        /// <summary>
        /// Fresh in-memory storage each time; only the platform differs between the 3RW51 cases.
        /// </summary>
        private static IApplicationSettings Settings(StsApplicationPlatform platform) => new StsEngineSetting("1.0", new TestSettingStorage(), platform);

        [Fact]
        public void SupplyAndSiteFiltersFollowSupplyAndSite()
        {
            var it = Starter("IT", s => s.SupportsITNetwork = true);
            var plain = Starter("Plain");

            // On an IT supply, only the starter flagged for IT networks survives.
            Keeps("IT", new ITNetworkFilter(), Model(m => m.Supply.IsITNetwork = true), null, it, plain);
            // The default 400 V supply is below HV's 500 V minimum.
            Keeps("Plain", new SupplyVoltageFilter(), Model(), null, plain, Starter("HV", s => s.MinVoltage = 500));
            // At 4500 m even the 38 A starter goes, so the filter can empty the list rather than
            // keep a best match.
            Keeps("", new SiteAltitudeFilter(), Model(m => m.EnvironmentalCondition.Altitude = 4500), null, plain);
            // 3000 m derates 25 A by 20 %, below the motor's 21 A.
            Keeps("Plain", new SiteAltitudeFilter(), Model(m => m.EnvironmentalCondition.Altitude = 3000), null, plain, Starter("Small", 25));
        }

        [Fact]
        public void CurrentFiltersDerateAndCompareWithTheMotor()
        {
            // 22 A is just above the motor's 21 A.
            var exact = Starter("Exact", 22);
            // Rated only 13 A, but inside-delta; the test expects it to pass the rated-current
            // check against the 21 A motor.
            var delta = Starter("Delta", 13, s => s.IsInsideDelta = true);
            // The 40 A minimum current is above the motor's 21 A, which the minimum-current check
            // below rejects.
            var big = Starter("Big", 200, s => s.MinCurrent = 40);

            Keeps("Exact,Delta,Big", new RatedCurrentFilter(), Model(), null, exact, delta, big);
            // 50 degC derates by 10 % (19.8 A < 21 A); a service factor of 1.15 needs 24.15 A.
            Keeps("Big", new RatedCurrentFilter(), Model(m => m.EnvironmentalCondition.Temperature = 50), null, exact, big);
            // The service factor raises the requirement rather than derating the starter: 21 ×
            // 1.15 = 24.15 A, above Exact's 22 A.
            Keeps("Big", new RatedCurrentFilter(), Model(m => m.Motor.ServiceFactor = 1.15), null, exact, big);
            // The minimum currents of Exact (22 × 0.2 = 4.4 A) and Delta (13 × 0.2 = 2.6 A) are
            // below 21 A; Big's 40 A is not.
            Keeps("Exact,Delta", new MinimumSupportedCurrentFilter(), Model(), null, exact, delta, big);
        }

        [Fact]
        public void ApplicationFiltersFollowTheStartParameters()
        {
            var ok = Starter("Ok");
            // CurrentLimit is relative to rated current, so 3 means 3 × 21 = 63 A.
            var limited = Model(m => { m.IsCurrentLimiting = true; m.CurrentLimit = 3; });

            // Starters without current limiting, or with a maximum of 1.5 below the requested 3,
            // are dropped; Ok allows up to 5.
            Keeps("Ok", new CurrentLimitingFilter(), limited, null,
                ok, Starter("NoLimiting", s => s.HasCurrentLimiting = false), Starter("LowLimit", s => s.MaxCurrentLimit = 1.5));
            // Raising the minimum starting voltage to 0.5 excludes HighU under the default model.
            Keeps("Ok", new StartingVoltageFilter(), Model(), null, ok, Starter("HighU", s => s.MinStartingVoltage = 0.5));
            // A 0.5 s maximum ramp excludes ShortRamp under the default ramp time.
            Keeps("Ok", new StartingTimeFilter(), Model(), null, ok, Starter("ShortRamp", s => s.MaxRampTime = 0.5));
            // A limit of 1 × rated current is below what this start draws, so even Ok goes; 20 is
            // above the direct-on-line factor of 7 and keeps it.
            Keeps("", new RelativeStartingCurrentLimitFilter(), Model(m => m.RelStartingCurrentLimit = 1), null, ok);
            Keeps("Ok", new RelativeStartingCurrentLimitFilter(), Model(m => m.RelStartingCurrentLimit = 20), null, ok);
        }

        [Fact]
        public void AdditionalFunctionsFilterKeepsStartersOfferingEveryChoice()
        {
            // Rich offers one entry in each option category; Bare sets none of them.
            var rich = Starter("Rich", s =>
            {
                s.Functions = new[] { "TorqueControl", "PumpCleaning" };
                s.StoppingModes = new[] { "PumpStop" };
                s.CommunicationModules = new[] { "PROFINET" };
                s.HMITypes = new[] { "HighFeature" };
            });
            var bare = Starter("Bare");
            var model = Model();
            var f = new AdditionalFunctionsFilter();

            // With nothing chosen, both starters pass.
            Keeps("Rich,Bare", f, model, new AdditionalFunctions(), rich, bare);
            // Each choice touches one category; Bare fails every one and Rich passes every one.
            foreach (var chosen in new[]
            {
                new AdditionalFunctions { TorqueControl = true, PumpCleaning = true }, new AdditionalFunctions { StoppingMode = StoppingMode.PumpStop, RampDownTime = 10 },
                new AdditionalFunctions { CommunicationModule = "PROFINET" }, new AdditionalFunctions { HMIType = HMIType.HighFeature }
            })
            {
                Keeps("Rich", f, model, chosen, rich, bare);
            }

            // The same pump stop with a 100 s ramp-down removes Rich, so the filter also checks
            // the ramp-down time, not only the offered stopping mode.
            Keeps("", f, model, new AdditionalFunctions { StoppingMode = StoppingMode.PumpStop, RampDownTime = 100 }, rich);
        }

        [Fact]
        public void SafetyPlatformAndLoadClassFiltersFollowTheirSettings()
        {
            // Same 45 A in a standard and a fail-safe family, plus a larger fail-safe starter, so
            // the safety and replacement rules can be told apart.
            var std = Starter("Std", 45, null, "3RW55");
            var safe = Starter("Safe", 45, s => s.IsFailSafe = true, "3RW55F");
            var bigSafe = Starter("BigSafe", 90, s => s.IsFailSafe = true, "3RW55F");
            var model = Model();

            // Asking for SIL1 keeps only the fail-safe starters.
            Keeps("Safe,BigSafe", new FailSafesFilter(), model, new AdditionalFunctions { SafetyLevel = SafetyLevel.SIL1 }, std, safe, bigSafe);
            Keeps("Std,Safe,BigSafe", new FailSafesFilter(), model, null, std, safe, bigSafe);
            // The test expects Safe, which matches Std's 45 A, to be dropped, and BigSafe, with no
            // standard counterpart at 90 A, to stay.
            Keeps("Std,BigSafe", new ReplaceFailSafeFilter(), model, null, std, safe, bigSafe);

            var s51 = Starter("S51", 38, null, "3RW51");
            // On the OX1 platform the 3RW51 family is excluded; on Standard it is kept.
            Keeps("Std", new SoftStarter3RW51Filter(Settings(StsApplicationPlatform.OX1)), model, null, std, s51);
            Keeps("Std,S51", new SoftStarter3RW51Filter(Settings(StsApplicationPlatform.Standard)), model, null, std, s51);

            // The load class counts only while the simulation is based on load class, so both
            // flags are set.
            var heavy = Model(m => { m.IsSimulationBasedOnLoadClass = true; m.LoadClass = ReducedOverLoadClassType.Heavy; });
            // C20 offers 10E/20E and has Rba, while the default starter offers only class 10 and
            // no Rba, so both filters below keep C20 alone.
            var class20 = Starter("C20", s => { s.OverloadClass = "10E/20E"; s.HasRba = true; });
            Keeps("C20", new OverloadClassFilter(), heavy, null, class20, Starter("C10"));
            Keeps("C20", new RbaFilter(), heavy, null, class20, Starter("C10"));
        }

        [Fact]
        public void VariantFiltersPreferTheSimplerVariantAndTheListIsSortedByFamilyAndCurrent()
        {
            var model = Model();
            // Fan duplicates NoFan's 38 A and is dropped; LoneFan, the only 72 A starter, stays
            // although it has a fan.
            Keeps("NoFan,LoneFan", new WithAdditionalFanFilter(), model, null,
                Starter("NoFan"), Starter("Fan", s => s.HasAdditionalFan = true), Starter("LoneFan", 72, s => s.HasAdditionalFan = true));
            // Sorting is by family first (3RW30, 3RW40, 3RW55), then by rated current within a
            // family: B40's 38 A comes before C40's 72 A, and D55's 10 A does not move it ahead of
            // 3RW40.
            Keeps("A30,B40,C40,D55", new OrderByFamilyFilter(), model, null,
                Starter("D55", 10, null, "3RW55"), Starter("C40", 72), Starter("A30", 90, null, "3RW30"), Starter("B40", 38));
        }

        [Fact]
        public void ThermalLoadRisesWithStartsPerHour()
        {
            var model = Model();
            // Only the starts per hour changes between the three calls, so any difference in the
            // percentage comes from it.
            double[] loads = new[] { 5.0, 20, 60 }.Select(n => Validator.ThermalLoadPercentage(Starter("T"), model, n)).ToArray();
            Assert.True(loads[0] > 0 && loads[0] < loads[1] && loads[1] < loads[2]);
        }

        [Fact]
        public void MaximizerFindsTheLargestPassingStartsPerHour()
        {
            var model = Model();
            var maximizer = new NumberOfStartsMaximizer(Validator);
            // The load is inversely proportional to the capacity: this one gives 100 % at 30.5 starts.
            double capacity = 2e7 * Validator.ThermalLoadPercentage(Starter("R"), model, 30.5) / 100;

            // The result is a whole count: 30 starts stay under 100 % and 31 exceed it, so the
            // answer is 30, not 30.5.
            Assert.Equal(30, maximizer.MaxStartsPerHour(Starter("M", s => s.ThermalCapacity = capacity), model));
            // A capacity of 10 fails even one start and yields 0 rather than a negative count or
            // an exception.
            Assert.Equal(0, maximizer.MaxStartsPerHour(Starter("Tiny", s => s.ThermalCapacity = 10), model));
        }

        [Fact]
        public void RecommendedOverloadClassIsTheSmallestOfferedThatTheStartOrLoadClassNeeds()
        {
            // Offers classes 10, 20 and 30, so the smallest sufficient one can be picked from
            // three.
            var starter = Starter("R", s => s.OverloadClass = "10E/20E/30E");
            var setting = new OverloadClassSetting();

            Assert.Equal("CLASS 10", setting.Value(starter, Model()));
            // A heavy load class needs class 20, the smallest offered that suffices.
            Assert.Equal("CLASS 20", setting.Value(starter, Model(m => { m.IsSimulationBasedOnLoadClass = true; m.LoadClass = ReducedOverLoadClassType.Heavy; })));
        }

        [Fact]
        public void MlfbFillsThePlaceholdersFromTheChosenOptions()
        {
            var starter = Starter("M", s =>
            {
                // The asterisks are placeholders, filled in order with the control supply,
                // terminal and main voltage keys.
                s.ArticleNumber = "3RW4026-*B*4*";
                s.ControlSupplyVoltages = new List<KeyValuePair<string, string>> { new("0", "24 V"), new("1", "110-230 V") };
                s.TerminalTypes = new List<KeyValuePair<string, string>> { new("1", "Screw"), new("2", "Spring") };
                s.MainVoltages = new List<KeyValuePair<string, string>> { new("4", "200-480 V") };
            });

            // The keys are passed as control supply, terminal, main voltage: 3RW4026-*B*4* becomes
            // 3RW4026-1B244.
            Assert.Equal("3RW4026-1B244", new MLFBCalculator().Calculate(starter, "1", "2", "4"));
            // Key 9 is not among the control supply voltages, so the calculator throws instead of
            // writing an unknown code.
            Assert.Throws<ArgumentException>(() => new MLFBCalculator().Calculate(starter, "9", "2", "4"));
        }

        [Fact]
        public void FiltererRunsOnEachCalculationAndOnChangedAdditionalFunctions()
        {
            var model = Model();
            // The chain the filterer applies, ending with the family sort, so the surviving list
            // comes out ordered.
            ISoftStarterFilter[] filters =
            {
                new FailSafesFilter(), new AdditionalFunctionsFilter(), new SiteAltitudeFilter(), new RatedCurrentFilter(),
                new RelativeStartingCurrentLimitFilter(), new SelectStarterFilter(Validator), new WithAdditionalFanFilter(),
                new ReplaceFailSafeFilter(), new OrderByFamilyFilter()
            };
            // Holds the model, and rerunning follows later model edits with no explicit call.
            var filterer = new SoftStarterFilterer(model, filters, new NumberOfStartsMaximizer(Validator));
            var torque = new[] { "TorqueControl" };
            // Once the catalogue is set, Starters already shows the filtered result.
            filterer.SetCatalogue(new[]
            {
                Starter("S55F", 45, s => { s.IsFailSafe = true; s.SafetyLevels = new[] { "SIL1" }; s.Functions = torque; }, "3RW55F"),
                Starter("S55", 45, s => s.Functions = torque, "3RW55"), Starter("S40Fan", s => s.HasAdditionalFan = true), Starter("S40"),
                Starter("S30", 18, null, "3RW30")
            });

            // S30's 18 A is below the motor's 21 A. S55F and S40Fan each have a same-rated
            // standard or fanless twin, the cases the replacement and fan tests above drop. 3RW40
            // sorts before 3RW55.
            Assert.Equal(new[] { "S40", "S55" }, filterer.Starters.Select(s => s.Starter.Model));
            // Each survivor carries the maximizer's count and its thermal load; at least 10 starts
            // matches the model's default of 10 per hour.
            Assert.All(filterer.Starters, s => Assert.True(s.MaxStartsPerHour >= 10 && s.ThermalLoadPercentage <= 100));

            // Assigning new additional functions reruns the chain; only the fail-safe starter
            // offers both torque control and SIL1.
            filterer.AdditionalFunctions = new AdditionalFunctions { TorqueControl = true, SafetyLevel = SafetyLevel.SIL1 };
            Assert.Equal(new[] { "S55F" }, filterer.Starters.Select(s => s.Starter.Model));
            Assert.Equal(2, filterer.ActiveFilterCount);

            // A model edit alone reruns the chain; 4500 m removes everything, as in the site test.
            model.EnvironmentalCondition.Altitude = 4500;
            Assert.Empty(filterer.Starters);

            // A relative starting current limit below the soft start's current removes all; the
            // search finds a lower, helping limit with current limiting and restores the model.
            model.EnvironmentalCondition.Altitude = 1000;
            // Soft start current before the limit is set, used to bound the search and to check
            // the model is restored.
            double current = model.StartingCurrent;
            model.RelStartingCurrentLimit = 2.5;
            Assert.Empty(filterer.Starters);
            // current / 21 turns amperes into multiples of the motor's 21 A, the unit of
            // RelStartingCurrentLimit.
            Assert.InRange(filterer.ExpectedMinimumRelStartingCurrentLimit, 1.4, current / 21);
            Assert.False(model.IsCurrentLimiting);
            // Compared to 6 decimal places, so float noise from the trial runs still passes.
            Assert.Equal(current, model.StartingCurrent, 6);

            // After Unsubscribe, model changes no longer rerun the chain: removing the limit
            // leaves the list empty.
            filterer.Unsubscribe();
            model.RelStartingCurrentLimit = 0;
            Assert.Empty(filterer.Starters);
        }
    }
}
