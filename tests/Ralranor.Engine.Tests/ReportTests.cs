/*
 * Tests the report tab by building a calculation model, a soft starter filterer with two test
 * starters, and a report tab presenter over a virtual view. Each test then sets values on the
 * view's registered input elements, as a user would. The presenter's delegate wraps the registered
 * presenters in command data and runs the generate-report command. That command's HTML runner
 * hands the finished page to an in-memory handler, where the tests inspect it. Each test calls
 * CreateReportTab first, because it assigns the filterer, presenter and elements fields the test
 * then uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ralranor.Engine.Report;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Model.SoftStarterRecommendedSettings;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Interface;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>Tests of the report tab and the report, driven through the report tab's elements.</summary>
    [Collection(ReportAndDefaultsCollection.Name)]
    public class ReportTests
    {
        /// <summary>
        /// Feeder catalogue for the tests: S25 has a type-2 breaker and a standard-SCCR fuse, and
        /// S38 has only a high-SCCR fuse. The repository below matches on starter model plus
        /// coordination or SCCR type, so the feeder choices the tab offers follow this list.
        /// </summary>
        private static readonly List<FeederComponent> FeederComponents = new List<FeederComponent>
        {
            new FeederComponent { StarterModel = "S25", Kind = "CircuitBreaker", ArticleNumber = "CB-25-T2", Description = "Breaker", CoordinationType = CoordinationType.Two },
            new FeederComponent { StarterModel = "S25", Kind = "Fuse", ArticleNumber = "FU-25-STD", Description = "Fuse", SCCRType = SCCRType.Standard },
            new FeederComponent { StarterModel = "S38", Kind = "Fuse", ArticleNumber = "FU-38-HIGH", Description = "Fuse", SCCRType = SCCRType.High }
        };

        /// <summary>
        /// Keeps only the last HTML it received, so each assertion reads the most recent report.
        /// </summary>
        private readonly TestReportHandler handler = new TestReportHandler();
        /// <summary>
        /// Passed into every GenerateReportCommandData; the delegate reads it only when a report is
        /// run, by which time CreateReportTab has added the presenter.
        /// </summary>
        private readonly List<IVisitablePresenter> presenters = new List<IVisitablePresenter>();
        private SoftStarterFilterer filterer;
        private ReportTabPresenter presenter;
        private Dictionary<string, InputElementBase> elements;
        /// <summary>
        /// Counts calls of the callback handed to the command data; a valid report leaves it at
        /// zero.
        /// </summary>
        private int invalidReports;

        [Fact]
        public void ReportOfTheChosenStarterHoldsItsMlfbTheMotorDataAndTwoCharts()
        {
            CreateReportTab("S25");
            // The angle brackets and ampersand check that the report HTML-escapes user text.
            elements["ReportDetails.AuthorName"].UpdateValue("<Ann & Co>");

            // Updating the GenerateReport element is how the test triggers report generation.
            elements["ReportDetails.GenerateReport"].UpdateValue("");

            var html = handler.Html;
            Assert.NotNull(html);
            // With control supply voltage and terminal type both set to "1", the S25 starter's
            // article number is expected to read 3RW4026-1BB14.
            Assert.Contains("3RW4026-1BB14", html);
            Assert.Contains("1TEST-11KW", html);
            Assert.Contains("Starting voltage", html);
            // Two charts are expected, each rendered as its own svg element.
            Assert.Equal(2, Regex.Matches(html, "<svg").Count);
            Assert.Contains("&lt;Ann &amp; Co&gt;", html);
            Assert.DoesNotContain("<Ann", html);
            Assert.Equal(0, invalidReports);
        }

        [Fact]
        public void FeederChoicesFollowTheChosenStartersComponents()
        {
            // The returned header lets the test check what the presenter writes back into it.
            var header = CreateReportTab("S25", CoordinationType.One);
            // Type 1 is not offered for S25, so the header's choice is dropped.
            Assert.Equal(CoordinationType.None, header.CoordinationType);
            // Only "Two" appears, because S25's one coordination-typed component is the type-2
            // breaker.
            Assert.Equal(new[] { "Two" }, Items("ReportDetails.CoordinationType"));
            Assert.Contains("IEC", Items("ReportDetails.FeederMainComponent"));

            // Feeder components are switched on before a coordination type is chosen.
            elements["ReportDetails.FeederMainComponentEnabled"].UpdateValue(true);
            elements["ReportDetails.CoordinationType"].UpdateValue("Two");
            Assert.Equal((CoordinationType.Two, SCCRType.None), (header.CoordinationType, header.SCCRType));

            // Switching the main component to UL clears the coordination type; an SCCR type is
            // chosen instead.
            elements["ReportDetails.FeederMainComponent"].UpdateValue("UL");
            elements["ReportDetails.SCCRType"].UpdateValue("Standard");
            Assert.Equal((CoordinationType.None, SCCRType.Standard), (header.CoordinationType, header.SCCRType));

            // S38 has only high-SCCR components: no IEC choice, and standard SCCR is dropped.
            filterer.SelectedStarterId = "S38";
            // RefreshView makes the presenter reread the filterer's newly chosen starter.
            presenter.RefreshView();
            Assert.Empty(Items("ReportDetails.CoordinationType"));
            Assert.DoesNotContain("IEC", Items("ReportDetails.FeederMainComponent"));
            Assert.Equal(SCCRType.None, header.SCCRType);

            // The dropped choice switched the feeder components off; the user switches them on again.
            elements["ReportDetails.FeederMainComponentEnabled"].UpdateValue(true);
            elements["ReportDetails.SCCRType"].UpdateValue("High");
            Assert.Equal(SCCRType.High, header.SCCRType);
            elements["ReportDetails.GenerateReport"].UpdateValue("");
            // Only the S38 high-SCCR fuse may reach the report, not S25's standard fuse.
            Assert.Contains("FU-38-HIGH", handler.Html);
            Assert.DoesNotContain("FU-25-STD", handler.Html);
        }

        [Fact]
        public void AStarterChosenAfterNoneKeepsIECTheFeederStandard()
        {
            // Starts with no starter chosen; one is picked afterwards.
            CreateReportTab(null);
            filterer.SelectedStarterId = "S25";
            presenter.RefreshView();

            Assert.Equal("IEC", ((ListInputElement)elements["ReportDetails.FeederMainComponent"]).Value);
        }

        /// <summary>
        /// Builds a simulated 11 kW start, two test starters (the given one chosen) and the report
        /// tab, whose delegate runs the report command as the engine does.
        /// </summary>
        private ReportHeaderData CreateReportTab(string starterId, CoordinationType coordination = CoordinationType.None)
        {
            var settings = new StsEngineSetting("1.0", new TestSettingStorage(), StsApplicationPlatform.Standard);
            var model = new CalculationModel(MetricSystem.SI);
            model.SetMotor(new Motor
            {
                OrderNo = "1TEST-11KW", Manufacturer = "Test", RatedPower = 11, RatedCurrent = 21, RatedTorque = 72, RatedSpeed = 1460,
                MomentOfInertia = 0.05, StartingCurrentFactor = 7, RelStartingTorque = 2.2, RelPullUpTorque = 1.9, RelPullUpSpeed = 0.2,
                RelBreakdownTorque = 2.8, RelBreakdownSpeed = 0.85, Voltage = 400, Frequency = 50, NumberOfPoles = 4,
                EfficiencyClass = "IE3", CurveType = MotorCurveType.WithPullUpAndBreakdownTorque, ServiceFactor = 1, Metric = MetricSystem.SI
            });
            model.SetLoad(Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear));
            model.LoadTorqueAtRatedSpeed = 40;
            model.LoadMomentOfInertia = 0.2;

            // An empty filter list, so the catalogue below is not narrowed by any filter.
            filterer = new SoftStarterFilterer(model, new ISoftStarterFilter[0], null);
            filterer.SetCatalogue(new[] { Starter("S25", "3RW4026-*BB*4", 25), Starter("S38", "3RW4036-*BB*4", 38) });
            filterer.SelectedStarterId = starterId;
            // The key "1" exists in both starters' voltage and terminal lists built by Starter.
            filterer.ControlSupplyVoltage = "1";
            filterer.TerminalType = "1";

            var container = new TestContainer();
            var feederRepository = new TestFeederComponentRepository();
            // The runner writes into the shared handler, which the tests read as handler.Html.
            container.InjectInstance<IReportRunner>(new HtmlReportRunner(handler));
            container.InjectInstance<IFeederComponentRepository>(feederRepository);
            container.InjectInstance<ILineContactorRepository>(new TestLineContactorRepository());
            container.InjectInstance<IRecommendSoftStarterSettingsService>(new TestRecommendedSettings());
            container.InjectInstance<IMLFBCalculator>(new MLFBCalculator());
            // The command receives the container holding the services injected above.
            var command = new GenerateReportCommand(container);

            // Built-in defaults, with the coordination type overwritten so a test can check
            // whether the presenter keeps or drops it.
            var header = ApplicationDefaults.BuiltIn(MetricSystem.SI).ReportHeaderData;
            header.CoordinationType = coordination;
            var view = new ReportTabControlVirtual();
            // The delegate runs Execute when print is true and GetReportContent otherwise, each
            // time with freshly built command data.
            presenter = new ReportTabPresenter(view, feederRepository, filterer, header, settings, (culture, print, onlyModel) =>
            {
                var data = new GenerateReportCommandData(presenters, culture, () => invalidReports++);
                if (print)
                {
                    command.Execute(data);
                }
                else
                {
                    command.GetReportContent(data);
                }
            });
            // Added after construction, so the command data built later includes the report tab.
            presenters.Add(presenter);

            var registry = new TestRegistry();
            // Registration fills the registry's dictionary with the view's elements, keyed by ids
            // such as "ReportDetails.AuthorName".
            view.RegisterElements(registry);
            elements = registry.Elements;
            return header;
        }

        private IEnumerable<string> Items(string id)
        {
            // Returns the keys of a list element's items, which the tests compare against the
            // expected choices.
            return ((ListInputElement)elements[id]).Items.Select(i => i.Key);
        }

        /// <summary>
        /// Both test starters share a family, overload class, two supply voltages and two terminal
        /// types, and differ only in model, article pattern and rated current.
        /// </summary>
        private static SoftStarter Starter(string model, string articleNumber, double ratedCurrent)
        {
            return new SoftStarter
            {
                Model = model, Family = "3RW40", ArticleNumber = articleNumber, RatedCurrent = ratedCurrent, OverloadClass = "10",
                ControlSupplyVoltages = new List<KeyValuePair<string, string>> { new("0", "24 V"), new("1", "230 V") },
                TerminalTypes = new List<KeyValuePair<string, string>> { new("1", "Screw"), new("2", "Spring") }
            };
        }

        /// <summary>
        /// Records the report instead of showing it.
        /// </summary>
        private sealed class TestReportHandler : IReportHandler
        {
            public string Html { get; private set; }

            public void HandleReport(string html)
            {
                Html = html;
            }
        }

        /// <summary>
        /// Looks components up in the static FeederComponents list instead of a data store.
        /// </summary>
        private sealed class TestFeederComponentRepository : IFeederComponentRepository
        {
            public IEnumerable<FeederComponent> GetComponents(string starterModel, CoordinationType type)
            {
                return FeederComponents.Where(c => c.StarterModel == starterModel && c.CoordinationType == type);
            }

            public IEnumerable<FeederComponent> GetComponents(string starterModel, SCCRType type)
            {
                return FeederComponents.Where(c => c.StarterModel == starterModel && c.SCCRType == type);
            }
        }

        private sealed class TestLineContactorRepository : ILineContactorRepository
        {
            /// <summary>
            /// Returns one contactor per starter model, with an article number prefixed "LC-".
            /// </summary>
            public IEnumerable<LineContactor> GetContactors(string starterModel)
            {
                return new[] { new LineContactor { StarterModel = starterModel, ArticleNumber = "LC-" + starterModel, Description = "Line contactor" } };
            }
        }

        private sealed class TestRecommendedSettings : IRecommendSoftStarterSettingsService
        {
            /// <summary>
            /// Returns a fixed setting whatever the starter and model, which the first test finds
            /// in the report.
            /// </summary>
            public IEnumerable<KeyValuePair<string, string>> GetRecommendedSettings(SoftStarter starter, CalculationModel model)
            {
                return new[] { new KeyValuePair<string, string>("Starting voltage", "40 %") };
            }
        }

        /// <summary>
        /// Dictionary container keyed by the exact type given to InjectInstance.
        /// </summary>
        private sealed class TestContainer : IDependencyContainer
        {
            private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

            /// <summary>
            /// Throws KeyNotFoundException for a type that was never injected.
            /// </summary>
            public T GetInstance<T>() => (T)instances[typeof(T)];

            /// <summary>
            /// Injecting the same type again replaces the earlier instance.
            /// </summary>
            public void InjectInstance<T>(T instance) => instances[typeof(T)] = instance;

            /// <summary>
            /// Returns every stored instance assignable to T, whatever key it was injected under.
            /// </summary>
            public T[] GetAll<T>() where T : class => instances.Values.OfType<T>().ToArray();
        }
    }
}
