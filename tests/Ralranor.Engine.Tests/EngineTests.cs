/*
 * Drives a whole StsEngine the way a host does, by element id, with a fresh engine, settings store
 * and temp folder for each test; xUnit creates a new instance of this class for every test. Tests
 * write values as strings through Set, answer the engine's yes/no questions through Answer, and
 * read results back with Get, Number, Json and StarterIds. The host-service methods at the end
 * supply the user's side of the engine. They return file paths queued in advance and fixed
 * template rows, they make help fail, and they record each generated report and order address so
 * tests can check them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;
using Xunit;

// The engine and several presenter tests share the one EventAggregator, which StsEngine.Dispose
// clears, so no two tests may run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// One test per use of the engine, through StsEngine as a host uses it: elements by id, UpdateValue, the
    /// confirmation element and the engine's public methods, with test host services.
    /// </summary>
    public sealed class EngineTests : IDisposable, IApplicationSettingStorage, IFileDialogService, IReportHandler,
        IShowHelpService, IOrderSoftStarterService, IExcelTemplateReadingService
    {
        /// <summary>
        /// Settings the engine saves through IApplicationSettingStorage, kept as JSON text per key.
        /// The dictionary belongs to one test instance, so defaults saved in one test never reach
        /// another.
        /// </summary>
        private readonly Dictionary<string, string> storage = new Dictionary<string, string>();
        /// <summary>
        /// A unique folder per instance; the "N" format gives 32 hex digits with no dashes. The
        /// constructor creates it and Dispose deletes it with everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EngineTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Answers for the open and save dialogs, in first-in first-out order; a test enqueues a
        /// path just before the action that opens a dialog. When the queue is empty, both dialogs
        /// return an empty string.
        /// </summary>
        private readonly Queue<string> dialogPaths = new Queue<string>();
        /// <summary>
        /// Every HTML report handed to HandleReport, so a test can count the reports.
        /// </summary>
        private readonly List<string> reports = new List<string>();
        /// <summary>
        /// Every address handed to Order, in call order.
        /// </summary>
        private readonly List<string> orders = new List<string>();
        /// <summary>
        /// Rows that ReadRows returns for any file path; a test replaces the list before it starts
        /// an import.
        /// </summary>
        private IList<IDictionary<string, string>> templateRows = new List<IDictionary<string, string>>();
        private StsEngine engine;

        public EngineTests()
        {
            // Created before the engine, so saving a project or a dialog answer into the folder
            // finds it there.
            Directory.CreateDirectory(folder);
            engine = NewEngine();
        }

        public void Dispose()
        {
            // The engine is disposed before the folder is removed; the recursive delete also takes
            // any project files a test saved there.
            engine.Dispose();
            Directory.Delete(folder, true);
        }

        private StsEngine NewEngine()
        {
            // Every host service is this instance. Tests that rebuild StsEngineSetting pass the
            // same version, storage and platform, so the repository paths they read are the ones
            // this engine writes.
            return new StsEngine(new StsEngineDependencies
            {
                ApplicationPlatform = StsApplicationPlatform.Standard,
                ApplicationVersion = "1.0.0",
                SettingStorage = this,
                OrderService = this,
                ReportHandler = this,
                HelpService = this,
                TemplateReadingService = this,
                FileDialogService = this
            });
        }

        /// <summary>
        /// The constructor has already started the engine. Get throws when no element has an id, so
        /// calling it for each id shows that every listed view registered its elements.
        /// </summary>
        [Fact]
        public void StartRegistersEveryViewAndSimulatesTheDefaults()
        {
            Assert.Equal("400", Get<ListInputElement>("DataTab.Supply.VoltageElement").Value);
            Assert.NotEmpty(Get<ChartElement>("DataTab.Load.LoadTorqueChartElement").Value);
            foreach (var id in new[] { "GraphTab.TorqueChart", "SelectionTab.SoftStarters", "ReportDetails.GenerateReport", "DataQuality.Total",
                "MotorSelection.OkButton", "LoadDataForm.LoadName", "AdditionalFunctions.OkButton", "ApplicationDefaultsForm.SaveButton", "AboutForm.About" })
            {
                Get<InputElementBase>(id);
            }
        }

        [Fact]
        public void SupplyAndEnvironmentChangesRecalculate()
        {
            // Sets a rated power first, so that a motor is chosen and its rated current and the
            // starter list have values to compare.
            Set("DataTab.Motor.RatedPowerElement", "11");
            var current = Number("SelectedMotor.RatedCurrentElement");
            var starters = StarterIds();

            // The same motor power needs less current at 690 V than at 400 V, so the chosen
            // motor's rated current must drop.
            Set("DataTab.Supply.VoltageElement", "690");
            Assert.True(Number("SelectedMotor.RatedCurrentElement") < current);

            // Voltage goes back to 400 so that only the temperature differs from the baseline; the
            // test expects fewer starters to qualify at 60 than at the default.
            Set("DataTab.Supply.VoltageElement", "400");
            Set("DataTab.Environment.TemperatureElement", "60");
            Assert.True(StarterIds().Count < starters.Count);
        }

        [Fact]
        public void AMotorIsChosenByRatedPowerOrCurrent()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            Assert.Contains("Ralranor", Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value);
            Assert.True(Number("SelectedMotor.RatedPowerElement") >= 11);
            Assert.NotEmpty(Get<ChartElement>("DataTab.SelectedMotorTorqueChart").Value);

            // After the switch to selection by current, the chosen motor must reach at least the
            // requested 50.
            Set("DataTab.Motor.AutoSelectionViaRatedCurrent", "true");
            Set("DataTab.Motor.RatedCurrentElement", "50");
            Assert.True(Number("SelectedMotor.RatedCurrentElement") >= 50);
        }

        [Fact]
        public void AMotorPickedInTheSelectionFormReachesTheDataTab()
        {
            // An empty value is enough to open the motor selection form; its OK element stays
            // false until the choice is confirmed.
            Set("DataTab.Motor.AdvancedOptions", "");
            Assert.False(Get<BooleanInputElement>("MotorSelection.OkButton").Value);
            // Takes the second listed motor, so at least two motors must be listed.
            var picked = Get<CollectionElement<MotorElement>>("MotorSelectionForm.Motors").Value[1].ArticleNumber.Value;

            Set("MotorSelection.SelectedMotor", picked);
            Set("MotorSelection.OkButton", "true");

            Assert.True(Get<BooleanInputElement>("MotorSelection.OkButton").Value);
            Assert.Contains(picked, Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value);
        }

        [Fact]
        public void ACustomMotorIsCreatedAndDeletedInTheRepositoryFile()
        {
            // A unique order number lets the test find exactly its own motor, both in the
            // repository file and in the motor list.
            var orderNo = "T-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Set("DataTab.Motor.AdvancedOptions", "");
            Set("MotorSelection.CreateNewButton", "true");
            foreach (var (field, value) in new[] { ("ArticleNumber", orderNo), ("Manufacturer", "ACME"), ("RatedPower", "11"), ("RatedCurrent", "21"),
                ("RatedSpeed", "1460"), ("MomentOfInertia", "0.07"), ("StartingCurrentFactor", "7"), ("RelativeStartingTorque", "2.3"),
                ("RelativeBreakdownTorque", "3"), ("RelativeBreakdownSpeed", "0.85"), ("RelativePullUpTorque", "2"), ("RelativePullUpSpeed", "0.25") })
            {
                Set("MotorDataForm." + field, value);
            }

            Set("MotorDataForm.CreateMotorButton", "true");
            Assert.Equal(orderNo, Get<TextInputElement>("MotorSelection.SelectedMotor").Value);
            // The setting is built with the engine's own version, storage and platform, so
            // CustomMotorDbPath is the file the engine just wrote.
            Assert.Contains(orderNo, File.ReadAllText(new StsEngineSetting("1.0.0", this, StsApplicationPlatform.Standard).CustomMotorDbPath));

            Set("MotorSelection.EditButton", "true");
            Set("MotorDataForm.RatedPower", "15");
            // Saving an edited motor uses the same create button; the check below then expects a
            // single entry with the new power of 15.
            Set("MotorDataForm.CreateMotorButton", "true");
            Assert.Equal(15, Get<CollectionElement<MotorElement>>("MotorSelectionForm.Motors").Value.Single(m => m.ArticleNumber.Value == orderNo).RatedPower.Value);

            Set("MotorSelection.DeleteButton", "true");
            // Deleting asks for confirmation, so the motor leaves the file only after the yes
            // answer.
            Answer(true);
            Assert.DoesNotContain(orderNo, File.ReadAllText(new StsEngineSetting("1.0.0", this, StsApplicationPlatform.Standard).CustomMotorDbPath));
            engine.CheckRepositoryState();
            // After the deletion, a repository check leaves no update notice.
            Assert.Null(Get<ConfirmationElement>("UpdateNoticeElement").Value);
        }

        [Fact]
        public void AMotorTemplateImportListsItsBadRow()
        {
            var orderNo = "I-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Two rows that differ only in OrderNo, the second one being empty. The import must
            // take the first row and list exactly one error, for the second.
            templateRows = new[] { orderNo, "" }.Select(no => (IDictionary<string, string>)new Dictionary<string, string>
            {
                ["TemplateVersion"] = "1.5", ["OrderNo"] = no, ["Manufacturer"] = "ACME", ["RatedPower"] = "7.5", ["RatedCurrent"] = "15",
                ["RatedSpeed"] = "1455", ["MomentOfInertia"] = "0.04", ["StartingCurrentFactor"] = "6.5", ["RelStartingTorque"] = "2.1",
                ["Voltage"] = "400", ["Frequency"] = "50", ["NumberOfPoles"] = "4"
            }).ToList();
            // The open dialog returns this path; the file is never created, because ReadRows
            // ignores the path.
            dialogPaths.Enqueue(Path.Combine(folder, "motors.xlsx"));

            Set("DataTab.Motor.AdvancedOptions", "");
            Set("MotorSelection.ImportButton", "true");

            Assert.Single(Get<CollectionElement<ImportMotorErrorElement>>("MotorSelectionForm.ImportMotorErrors").Value);
            Assert.Contains(Get<CollectionElement<MotorElement>>("MotorSelectionForm.Motors").Value, m => m.ArticleNumber.Value == orderNo);
            // Deletes the imported motor again, so the repository does not keep it after this
            // test.
            Set("MotorSelection.SelectedMotor", orderNo);
            Set("MotorSelection.DeleteButton", "true");
            Answer(true);
        }

        [Fact]
        public void ALoadTypeAndItsTorqueChangeTheLoadChart()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            // The chart is captured as JSON, so the comparison after the change covers every
            // serialized property.
            var chart = Json("DataTab.Load.LoadTorqueChartElement");
            var loadTypes = Get<ListInputElement>("DataTab.Load.LoadTypeElement").Items;

            Set("DataTab.Load.LoadTypeElement", loadTypes.Last().Key);
            Set("DataTab.Load.TorqueAtRatedSpeedElement", "40");

            Assert.NotEqual(chart, Json("DataTab.Load.LoadTorqueChartElement"));
            // The value may carry decimals, so only the part before '.' is compared: "40.00" gives
            // "40".
            Assert.Equal("40", Get<NumericInputElement>("DataTab.Load.TorqueAtRatedSpeedElement").Value.Split('.')[0]);
        }

        [Fact]
        public void ACustomLoadIsCreatedWithItsCurve()
        {
            var name = "L-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // An empty value opens the load selection.
            Set("DataTab.Load.LoadSelectButton", "");
            Set("LoadSelection.CreateNewButton", "true");
            foreach (var (field, value) in new[] { ("LoadName", name), ("RatedSpeed", "1450"), ("RatedPower", "7.5"), ("MomentOfInertia", "0.2") })
            {
                Set("LoadDataForm." + field, value);
            }

            Set("LoadDataForm.EditCurveButton", "true");
            // The first curve point is entered as 80. The stored curve must hold 0.8, as checked
            // below, so the input is kept as a fraction of 100.
            Set("CurveDataForm.LoadTorquePoints.0", "80");
            Set("CurveDataForm.OkButton", "true");
            Set("LoadDataForm.CreateLoadButton", "true");

            Assert.True(Get<BooleanInputElement>("LoadDataForm.CreateLoadButton").Value);
            // Reads the saved load file as JSON and picks the one entry in "Items" whose
            // Designation is this test's name.
            var stored = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(new StsEngineSetting("1.0.0", this, StsApplicationPlatform.Standard).CustomLoadDbPath))["Items"]
                .AsArray().Single(l => (string)l["Designation"] == name);
            Assert.Equal(0.8, (double)stored["CurvePoints"][0], 6);
            Set("LoadSelection.SelectedLoad", name);
            // Deletes the test load after the yes answer, so it does not stay in the repository.
            Set("LoadSelection.DeleteButton", "true");
            Answer(true);
        }

        [Fact]
        public void TheStartingVoltageChangesTheSoftStart()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            // The torque chart is captured before the starting voltage changes, so the assertion
            // can show the chart was recalculated.
            var torque = Json("GraphTab.TorqueChart");

            Set("GraphTab.StartingVoltage", "80");

            Assert.Equal("80", Get<TextInputElement>("GraphTab.VoltageRampText").Value);
            Assert.NotEqual(torque, Json("GraphTab.TorqueChart"));
            Assert.NotEmpty(Get<ChartElement>("GraphTab.CurrentChart").Value);
        }

        [Fact]
        public void ASelectedStarterGivesItsArticleNumberAndCanBeOrdered()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            // The first listed starter; StarterIds keeps the order of the list.
            var starter = StarterIds().First();

            Set("SelectionTab.SelectedStarterId", starter);
            var mlfb = Get<TextInputElement>("SelectionTab.FinalArticleNumber").Value;

            // No '*' may remain, so every option place of the article number has been filled.
            Assert.DoesNotContain("*", mlfb);
            Assert.Equal(starter, engine.GetStarterInfo(starter).Model);
            // Adding the new number succeeds, and removing it succeeds as well, which leaves the
            // list empty again.
            Assert.True(engine.AddToOrderList(mlfb));
            Assert.True(engine.RemoveFromOrderList(mlfb));
            Set("SoftStarterDetails.Order", "true");
            Answer(true);
            // Ordering takes effect only after the yes answer. The single recorded address must
            // hold the article number escaped as a URI data string.
            Assert.Contains(Uri.EscapeDataString(mlfb), Assert.Single(orders));
        }

        [Fact]
        public void AnAdditionalFunctionReFiltersTheStarters()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            var starters = StarterIds();

            Set("SelectionTab.OpenAdditionalFunctions", "true");
            Set("AdditionalFunctions.SafetyFunctionality", "true");
            Set("AdditionalFunctions.OkButton", "true");
            // Requiring the safety function must change the list of starters.
            Assert.NotEqual(starters, StarterIds());

            // Resetting through the engine's method must bring back exactly the list from before,
            // in the same order.
            engine.ResetAdditionalFunctions("false");
            Assert.Equal(starters, StarterIds());

            Set("SelectionTab.OpenAdditionalFunctions", "true");
            Set("AdditionalFunctions.SafetyFunctionality", "true");
            // The Reset button inside the form must clear the box that was ticked just before.
            Set("AdditionalFunctions.Reset", "true");
            Assert.False(Get<BooleanInputElement>("AdditionalFunctions.SafetyFunctionality").Value);
        }

        [Fact]
        public void DataQualityFollowsTheMotorChoice()
        {
            // Captured before any motor is chosen, so the later value must differ from it.
            var before = Json("DataQuality.Total");

            Set("DataTab.Motor.RatedPowerElement", "11");

            Assert.NotEqual(before, Json("DataQuality.Total"));
        }

        [Fact]
        public void TheReportNeedsAStarterAndHoldsItsArticleNumberAndCharts()
        {
            // With no starter selected there is no report content, and a notification with the key
            // "Error_CanNotRunReport" is raised instead.
            Assert.Null(engine.GetReportContent());
            Assert.NotNull(Notified(n => n.Text == "Error_CanNotRunReport"));

            Set("DataTab.Motor.RatedPowerElement", "11");
            Set("SelectionTab.SelectedStarterId", StarterIds().First());
            var report = engine.GetReportContent();

            Assert.Contains(Get<TextInputElement>("SelectionTab.FinalArticleNumber").Value, report);
            // Splitting on "<svg" gives more than two parts only when there are at least two SVG
            // elements, which means at least two charts.
            Assert.True(report.Split("<svg").Length > 2);
            // The largest speed and value of a chart lie on its right and top edge (x 260, y 50), not beyond.
            var points = Regex.Matches(report, "points ='([^']*)'").SelectMany(m => m.Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
            // Each points attribute is a list of "x,y" pairs separated by spaces, read in
            // invariant culture. SVG y grows downward, so "not above the top edge" means y >= 50.
            Assert.All(points, p => Assert.True(p[0] <= 260 && p[1] >= 50, string.Join(",", p)));
            Set("ReportDetails.GenerateReport", "true");
            // Generating the report hands exactly one HTML document to HandleReport.
            Assert.Single(reports);
        }

        [Fact]
        public void ASavedProjectOpensAgainAndAnOlderOneShowsTheUpdateNotice()
        {
            var path = Path.Combine(folder, "project.sts");
            Set("DataTab.Motor.RatedPowerElement", "11");
            var motor = Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value;
            // The save dialog returns this path, so the project is written into the test folder.
            dialogPaths.Enqueue(path);
            Set("Main.SaveFile", "true");

            engine.NewSimulationRequest();
            // After the yes answer the new simulation runs, and the motor label must differ from
            // the one saved.
            Answer(true);
            Assert.NotEqual(motor, Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value);
            // OpenFile takes the path directly, without a dialog.
            engine.OpenFile(path);
            Assert.Equal(motor, Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value);

            // Before save version 01.03 the temperature was kept in kelvin.
            var older = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path));
            older["SaveVersion"] = "01.02";
            // Adds 273.15, so the stored temperature is in kelvin as an older file would hold it;
            // 40 becomes 313.15.
            older["Environment"]["Temperature"] = (double)older["Environment"]["Temperature"] + 273.15;
            File.WriteAllText(path, older.ToJsonString());
            engine.OpenDraggedFile(path);
            // Opening the dragged file asks a question first; after the yes answer the update
            // notice must be set.
            Answer(true);
            Assert.NotNull(Get<ConfirmationElement>("UpdateNoticeElement").Value);
        }

        [Fact]
        public void SaveStateAndLoadStateRestoreTheSimulation()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            var motor = Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value;
            // SaveState keeps the current simulation, so that LoadState can restore it after the
            // power is changed to 55.
            engine.SaveState();

            Set("DataTab.Motor.RatedPowerElement", "55");
            engine.LoadState();

            Assert.Equal(motor, Get<TextInputElement>("DataTab.Motor.MotorLabelElement").Value);
        }

        [Fact]
        public void UnitSystemLanguageAndDefaultsApplyToTheNextSimulation()
        {
            Set("Main.Settings.SystemOfUnits", "ASMS");
            // Changing the unit system asks for confirmation. After the yes answer the default
            // voltage is 460, and the starter's 40 °C limit shows as 104 °F (40 × 9/5 + 32).
            Answer(true);
            Assert.Equal("460", Get<ListInputElement>("DataTab.Supply.VoltageElement").Value);
            Assert.Contains(engine.GetStarterInfo("3RW40-0380").Properties, p => p.Value == "104 °F");

            string language = null;
            engine.LanguageChangedEvent += (s, e) => language = e;
            Set("Main.Settings.Language", "de");
            Assert.Equal("de", language);

            Set("Main.Settings.DefaultsButton", "true");
            // The defaults of each unit system have their own element; this one sets 575 V as the
            // ASMS default.
            Set("DataDefaults.Supply.VoltageElement.ASMS", "575");
            Set("ApplicationDefaultsForm.SaveButton", "true");
            engine.NewSimulationRequest();
            // Saved defaults apply only to the next simulation, so a new simulation is requested
            // and confirmed before the voltage is checked.
            Answer(true);
            Assert.Equal("575", Get<ListInputElement>("DataTab.Supply.VoltageElement").Value);
        }

        [Fact]
        public void NewSimulationExitHelpAboutAndVersion()
        {
            Set("DataTab.Motor.RatedPowerElement", "11");
            engine.NewSimulationRequest();
            // A no answer keeps the current simulation, so the chosen motor still has at least 11.
            Answer(false);
            Assert.True(Number("SelectedMotor.RatedPowerElement") >= 11);

            // A second answer finds no open question and runs nothing.
            var exits = 0;
            engine.ExitClickedEvent += (s, e) => exits++;
            Set("Main.Exit", "true");
            // The first yes answer runs the exit once; the second must not raise the event again.
            Answer(true);
            Answer(true);
            Assert.Equal(1, exits);

            Set("Main.Help.ShowHelp", "");
            // ShowHelp always returns false here, so the engine must report
            // "Error_CanNotRunHelpFile".
            Assert.NotNull(Notified(n => n.Text == "Error_CanNotRunHelpFile"));
            // The last element with the id "Main.Version" must show the version passed to the
            // engine.
            Assert.Contains("1.0.0", engine.GetAllInputElements().OfType<TextInputElement>().Last(e => e.Id == "Main.Version").DisplayText);
        }

        [Fact]
        public void AnInvalidInputIsNotifiedOnItsElement()
        {
            // Text that is not a number must raise a notification tied to the field that received
            // it.
            Set("DataTab.Motor.RatedPowerElement", "abc");

            Assert.NotNull(Notified(n => n.FieldId == "DataTab.Motor.RatedPowerElement"));

            // The test expects a starting voltage of 5 to be refused, and the refusal to be tied
            // to that field.
            Set("GraphTab.StartingVoltage", "5");
            Assert.NotNull(Notified(n => n.FieldId == "GraphTab.StartingVoltage"));
        }

        private T Get<T>(string id) where T : InputElementBase
        {
            // OfType first filters by type, so an element with the right id but another type is
            // not found. Last then takes the most recently registered match and throws when there
            // is none.
            return engine.GetAllInputElements().OfType<T>().Last(e => e.Id == id);
        }

        private void Set(string id, string value)
        {
            // Values are passed as strings; each element parses its own input.
            Get<InputElementBase>(id).UpdateValue(value);
        }

        private void Answer(bool yes)
        {
            // The confirmation element takes a bool, not text: true answers yes to the question
            // that is open.
            Get<ConfirmationElement>("ConfirmationElement").UpdateValue(yes);
        }

        private double Number(string id)
        {
            // The element's Value is parsed in invariant culture, so it must use '.' as decimal
            // separator whatever the machine's culture is.
            return double.Parse(Get<NumericInputElement>(id).Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string Json(string id)
        {
            // Serializing as object uses the runtime type, so the JSON includes the properties of
            // the element's actual subclass.
            return JsonSerializer.Serialize<object>(Get<InputElementBase>(id));
        }

        private List<string> StarterIds()
        {
            // Keeps the displayed order, and tests compare these lists in order.
            return Get<StarterCollection>("SelectionTab.SoftStarters").Value.Select(s => s.IdElement.Value).ToList();
        }

        /// <summary>
        /// Waits, at most a few seconds, for the notification element (600 ms window) to show a
        /// message that fits; null when none does.
        /// </summary>
        private NotificationValue Notified(Func<NotificationValue, bool> fits)
        {
            var element = Get<NotificationElement>("NotificationElement");
            // SpinUntil checks the condition again and again for up to 5000 ms, then returns
            // whether it became true.
            return SpinWait.SpinUntil(() => element.Value != null && fits(element.Value), 5000) ? element.Value : null;
        }

        /// <summary>
        /// Each value is stored as JSON, so the engine gets a separate object back each time it
        /// reads.
        /// </summary>
        void IApplicationSettingStorage.SaveKey<T>(string key, T value) => storage[key] = JsonSerializer.Serialize(value);

        /// <summary>
        /// An unknown key gives null, which the engine receives as "nothing saved".
        /// </summary>
        T IApplicationSettingStorage.GetKey<T>(string key) => storage.TryGetValue(key, out var json) ? JsonSerializer.Deserialize<T>(json) : null;

        /// <summary>
        /// The open and save dialogs share one queue, so a test queues paths in the order its
        /// actions open dialogs.
        /// </summary>
        string IFileDialogService.GetOpenFilePath(string folderPath, string filter) => dialogPaths.Count > 0 ? dialogPaths.Dequeue() : "";

        string IFileDialogService.GetSaveFilePath(string folderPath, string filter, string suggestedFileName) => dialogPaths.Count > 0 ? dialogPaths.Dequeue() : "";

        void IReportHandler.HandleReport(string html) => reports.Add(html);

        bool IShowHelpService.ShowHelp(string culture) => false;

        void IOrderSoftStarterService.Order(string orderAddress) => orders.Add(orderAddress);

        /// <summary>
        /// Ignores filePath and returns whatever rows the test set.
        /// </summary>
        IList<IDictionary<string, string>> IExcelTemplateReadingService.ReadRows(string filePath) => templateRows;
    }
}
