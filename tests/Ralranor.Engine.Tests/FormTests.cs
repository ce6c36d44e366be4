/*
 * Drives the motor and load data forms through their virtual views the way a host would. The
 * constructor wires views, presenters and commands, and each view registers its input elements by
 * id into elements; tests then set values with Update and read them with Get. The class also acts
 * as the controller, running commands looked up by their data type in commands. It serves as the
 * file dialog too, returning fixed paths, and as the Excel reader, returning the rows in template.
 * Custom motor and load repositories live in a temporary folder per instance, which Dispose
 * deletes after clearing the shared event aggregator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>
    /// The motor and load forms, driven through their virtual views by element id as a host does,
    /// with custom repositories on temporary files; the test class plays host and controller.
    /// </summary>
    [Collection(FormCollection.Name)]
    public sealed class FormTests : IDisposable, IApplicationController, IInputElementRegistry, IFileDialogService, IExcelTemplateReadingService
    {
        /// <summary>
        /// Every registered input element by id; registering the same id again replaces the earlier
        /// element.
        /// </summary>
        private readonly Dictionary<string, InputElementBase> elements = new Dictionary<string, InputElementBase>();
        /// <summary>
        /// One command per command-data type. Data without an entry makes Execute throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, object> commands = new Dictionary<Type, object>();
        /// <summary>
        /// A unique folder per test instance, so repository files never collide between tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FormTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The rows ReadRows returns; a test assigns it before triggering an import.
        /// </summary>
        private IList<IDictionary<string, string>> template = new List<IDictionary<string, string>>();
        /// <summary>
        /// Receives notifications from all three views, since View subscribes it to each one.
        /// </summary>
        private readonly NotificationElement notification = new NotificationElement();
        private readonly ConfirmationElement confirmation = new ConfirmationElement { Id = "Confirmation" };
        private readonly CustomMotorRepository motors;
        private readonly CustomLoadRepository loads;
        /// <summary>
        /// Only supply voltage and frequency are set here; the motor selection command receives
        /// this model.
        /// </summary>
        private readonly CalculationModel model = new CalculationModel(MetricSystem.SI);
        private readonly MotorDataFormPresenter motorData;
        private readonly LoadDataFormPresenter loadData;

        public FormTests()
        {
            var settings = new StsEngineSetting("1.0", new TestSettingStorage(), StsApplicationPlatform.Standard);
            // Both repositories are files under folder, versioned from the settings.
            motors = new CustomMotorRepository(new CustomMotorRepositoryReader(), Path.Combine(folder, "CustomMotor.dbf"), settings.RepositoryVersion, "1.0");
            loads = new CustomLoadRepository(Path.Combine(folder, "CustomLoad.dbf"), settings.RepositoryVersion, "1.0");
            // The built-in motor repository, used only by the selection presenter.
            var siemens = new SiemensMotorRepository(settings.MotorDbPath, false);
            var errors = new MotorImportErrorContainer();

            // Each view is prepared by View before its presenter is built on it.
            var motorSelectionView = View(new MotorSelectionFormControlVirtual());
            var motorDataView = View(new MotorDataFormVirtual());
            var loadDataView = View(new LoadDataFormVirtual());
            motorData = new MotorDataFormPresenter(motorDataView, motors, this, errors);
            loadData = new LoadDataFormPresenter(loadDataView, loads, this);
            // The selection presenter is reachable only through this command, which tests execute
            // to open the form.
            commands[typeof(SelectMotorManualCommandData)] = new SelectMotorManualCommand(new MotorSelectionFormPresenter(motorSelectionView, siemens, motors, this, errors));
            commands[typeof(CreateItemCommandData<Motor>)] = new CreateItemCommand<Motor>(motorData);
            commands[typeof(ImportMotorTemplateCommandData)] = new ImportMotorTemplateCommand(settings, motorData, this, errors);

            // Each view hands its elements to RegisterInputElement, which makes them addressable
            // by id.
            foreach (var view in new IVirtualUI[] { motorSelectionView, motorDataView, loadDataView })
            {
                view.RegisterElements(this);
            }

            // The confirmation element belongs to no view, so it is registered directly.
            RegisterInputElement(confirmation);

            model.Supply.Voltage = 400;
            model.Supply.Frequency = 50;
        }

        public void Dispose()
        {
            // The collection runs alone, so no other test has handlers here.
            EventAggregator.Instance.Clear();
            notification.Dispose();
            // The repositories are disposed before their folder is deleted.
            motors.Dispose();
            loads.Dispose();
            // Guarded, since a test may never have created a repository file or the folder.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AMotorStoredUnderAFailedImportRowLeavesTheShownErrorList()
        {
            // One template row whose power, much, is not a number, so the import reports an error
            // for IMP-3.
            template = new[] { MotorRow("IMP-3", "much", "1.5") };
            // Opens motor selection for the model with an empty motor and a callback that ignores
            // the selection.
            Execute(new SelectMotorManualCommandData(model, Motor.EmptyMotor(MetricSystem.SI), m => { }));
            // The import reads template through ReadRows, since GetOpenFilePath returns a fixed
            // name.
            Update("MotorSelection.ImportButton", true);
            Update("MotorSelection.CreateNewButton", true);
            // Fills the form with valid values under the same article number as the failed row.
            foreach (var (field, value) in new[] { ("ArticleNumber", "IMP-3"), ("Manufacturer", "ACME"), ("RatedPower", "5.5"), ("RatedCurrent", "11"),
                ("RatedSpeed", "1450"), ("MomentOfInertia", "0.03"), ("StartingCurrentFactor", "6.5"), ("RelativeStartingTorque", "2.2"),
                ("RelativeBreakdownTorque", "2.8"), ("RelativeBreakdownSpeed", "0.8"), ("RelativePullUpTorque", "2"), ("RelativePullUpSpeed", "0.25") })
            {
                Update("MotorDataForm." + field, value);
            }

            // Storing the motor must also clear its row's import error from the shown list.
            Update("MotorDataForm.CreateMotorButton", true);

            Assert.NotNull(motors.GetByOrderNo("IMP-3"));
            Assert.Empty(Get<CollectionElement<ImportMotorErrorElement>>("MotorSelectionForm.ImportMotorErrors").Value);
        }

        [Theory]
        [InlineData("MotorDataForm.ArticleNumber")]
        [InlineData("LoadDataForm.MomentOfInertia")]
        public void AnEmptyRequiredFieldRaisesTheNotificationOfItsElement(string id)
        {
            // The id prefix picks which form is opened for a new item.
            if (id.StartsWith("Motor", StringComparison.Ordinal))
            {
                motorData.Create(null, null);
            }
            else
            {
                loadData.Create(null, null);
            }

            Update(id, "");

            // The notification may arrive later, so the test waits up to 3 s for it.
            Assert.True(SpinWait.SpinUntil(() => notification.Value != null, 3000));
            // The notification names the blanked element's id and has type Error.
            Assert.Equal((id, "Error"), (notification.Value.FieldId, notification.Value.Type));
        }

        /// <summary>
        /// One template row keyed by column headings; the caller picks order number, power and
        /// template version, and the other values match those typed into the form.
        /// </summary>
        private static IDictionary<string, string> MotorRow(string orderNo, string power, string version)
        {
            return new Dictionary<string, string>
            {
                ["TemplateVersion"] = version, ["OrderNo"] = orderNo, ["Manufacturer"] = "ACME", ["Rated power [kW]"] = power,
                ["Rated current [A]"] = "11", ["Rated speed [rpm]"] = "1450", ["Moment of inertia [kgm²]"] = "0.03",
                ["StartingCurrentFactor"] = "6.5", ["RelStartingTorque"] = "2.2", ["RelBreakdownTorque"] = "2.8",
                ["RelBreakdownSpeed"] = "0.8", ["Voltage [V]"] = "400", ["Frequency [Hz]"] = "50", ["NumberOfPoles"] = "4"
            };
        }

        /// <summary>
        /// Connects a view to the shared confirmation element, to this class as file dialog, and to
        /// the shared notification collector.
        /// </summary>
        private T View<T>(T view) where T : IVirtualUI
        {
            view.ConfirmationElement = confirmation;
            view.FileDialogService = this;
            view.NotificationRaised += notification.OnNotificationRaised;
            return view;
        }

        /// <summary>
        /// A form counts as open while its OK button's value is false.
        /// </summary>
        private bool IsOpen(string okButtonId) => !Get<BooleanInputElement>(okButtonId).Value;

        /// <summary>
        /// An element of another type makes the cast throw InvalidCastException.
        /// </summary>
        private T Get<T>(string id) where T : InputElementBase => (T)elements[id];

        private void Update(string id, object value) => elements[id].UpdateValue(value);

        /// <summary>
        /// Looks the command up by the compile-time type argument, not by the runtime type of data.
        /// </summary>
        public void Execute<TCommandData>(TCommandData data) => ((ICommand<TCommandData>)commands[typeof(TCommandData)]).Execute(data);

        public void RegisterInputElement(InputElementBase element) => elements[element.Id] = element;

        /// <summary>
        /// Every open dialog gets the same name; the content comes from ReadRows.
        /// </summary>
        public string GetOpenFilePath(string folderPath, string filter) => "template.xlsx";

        public string GetSaveFilePath(string folderPath, string filter, string suggestedFileName) => suggestedFileName;

        /// <summary>
        /// Ignores the path and returns whatever template holds.
        /// </summary>
        public IList<IDictionary<string, string>> ReadRows(string filePath) => template;
    }

    /// <summary>
    /// Runs alone: the forms publish through EventAggregator.Instance and StsEngineSetting sets
    /// the static cultures.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class FormCollection
    {
        /// <summary>
        /// Shared by this definition and the Collection attribute on FormTests.
        /// </summary>
        public const string Name = "Forms";
    }
}
