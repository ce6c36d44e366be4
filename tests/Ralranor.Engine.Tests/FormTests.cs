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
        private readonly Dictionary<string, InputElementBase> elements = new Dictionary<string, InputElementBase>();
        private readonly Dictionary<Type, object> commands = new Dictionary<Type, object>();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "FormTests-" + Guid.NewGuid().ToString("N"));
        private IList<IDictionary<string, string>> template = new List<IDictionary<string, string>>();
        private readonly List<object> published = new List<object>();
        private readonly NotificationElement notification = new NotificationElement();
        private readonly ConfirmationElement confirmation = new ConfirmationElement { Id = "Confirmation" };
        private readonly CustomMotorRepository motors;
        private readonly CustomLoadRepository loads;
        private readonly CalculationModel model = new CalculationModel(MetricSystem.SI);
        private readonly MotorDataFormPresenter motorData;
        private readonly LoadDataFormPresenter loadData;

        public FormTests()
        {
            var settings = new StsEngineSetting("1.0", new TestSettingStorage(), StsApplicationPlatform.Standard);
            motors = new CustomMotorRepository(new CustomMotorRepositoryReader(), Path.Combine(folder, "CustomMotor.dbf"), settings.RepositoryVersion, "1.0");
            loads = new CustomLoadRepository(Path.Combine(folder, "CustomLoad.dbf"), settings.RepositoryVersion, "1.0");
            var siemens = new SiemensMotorRepository(settings.MotorDbPath, false);
            var errors = new MotorImportErrorContainer();

            var motorSelectionView = View(new MotorSelectionFormControlVirtual());
            var motorDataView = View(new MotorDataFormVirtual());
            var loadSelectionView = View(new LoadSelectionFormVirtual());
            var loadDataView = View(new LoadDataFormVirtual());
            var curveView = View(new CurveDataFormVirtual());
            motorData = new MotorDataFormPresenter(motorDataView, motors, this, errors);
            loadData = new LoadDataFormPresenter(loadDataView, loads, this);
            commands[typeof(SelectMotorManualCommandData)] = new SelectMotorManualCommand(new MotorSelectionFormPresenter(motorSelectionView, siemens, motors, this, errors));
            commands[typeof(SelectLoadCommandData)] = new SelectLoadCommand(new LoadSelectionFormPresenter(loadSelectionView, loads, this));
            commands[typeof(CreateItemCommandData<Motor>)] = new CreateItemCommand<Motor>(motorData);
            commands[typeof(CreateItemCommandData<Load>)] = new CreateItemCommand<Load>(loadData);
            commands[typeof(EditCurveCommandData)] = new EditCurveCommand(new CurveDataFormPresenter(curveView, this));
            commands[typeof(ImportMotorTemplateCommandData)] = new ImportMotorTemplateCommand(settings, motorData, this, errors);

            foreach (var view in new IVirtualUI[] { motorSelectionView, motorDataView, loadSelectionView, loadDataView, curveView })
            {
                view.RegisterElements(this);
            }

            RegisterInputElement(confirmation);

            model.Supply.Voltage = 400;
            model.Supply.Frequency = 50;
            EventAggregator.Instance.Subscribe<ItemUpdated<Motor>>(published.Add);
            EventAggregator.Instance.Subscribe<ItemDeleted<Motor>>(published.Add);
            EventAggregator.Instance.Subscribe<ItemUpdated<Load>>(published.Add);
            EventAggregator.Instance.Subscribe<ItemDeleted<Load>>(published.Add);
        }

        public void Dispose()
        {
            // The collection runs alone, so no other test has handlers here.
            EventAggregator.Instance.Clear();
            notification.Dispose();
            motors.Dispose();
            loads.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ACustomMotorIsCreatedEditedAndDeletedThroughTheForms()
        {
            Execute(new SelectMotorManualCommandData(model, Motor.EmptyMotor(MetricSystem.SI), m => { }));
            Update("MotorSelection.CreateNewButton", true);
            Assert.True(IsOpen("MotorDataForm.CreateMotorButton"));
            foreach (var (field, value) in new[] { ("ArticleNumber", "MY-11"), ("Manufacturer", "ACME"), ("RatedPower", "11"), ("RatedCurrent", "21"),
                ("RatedSpeed", "1460"), ("MomentOfInertia", "0.07"), ("StartingCurrentFactor", "7"), ("RelativeStartingTorque", "2.3"),
                ("RelativeBreakdownTorque", "3"), ("RelativeBreakdownSpeed", "0.85"), ("RelativePullUpTorque", "2"), ("RelativePullUpSpeed", "0.25") })
            {
                Update("MotorDataForm." + field, value);
            }

            Assert.Equal("71.9", Get<NumericInputElement>("MotorDataForm.RatedTorque").Value);
            Assert.NotEmpty(Get<ChartElement>("MotorDataForm.MotorTorqueChart").Value);
            Update("MotorDataForm.CreateMotorButton", true);

            Assert.False(IsOpen("MotorDataForm.CreateMotorButton"));
            Assert.Equal(11, motors.GetByOrderNo("MY-11").RatedPower);
            Assert.Equal("MY-11", Get<TextInputElement>("MotorSelection.SelectedMotor").Value);

            Update("MotorSelection.EditButton", true);
            Update("MotorDataForm.RatedPower", "15");
            Update("MotorDataForm.CreateMotorButton", true);
            Assert.Equal(15, motors.GetByOrderNo("MY-11").RatedPower);
            Assert.Equal(15, Assert.Single(published.OfType<ItemUpdated<Motor>>()).Item.RatedPower);

            Update("MotorSelection.DeleteButton", true);
            Assert.NotNull(motors.GetByOrderNo("MY-11"));
            Update("Confirmation", true);
            Assert.Null(motors.GetByOrderNo("MY-11"));
            Assert.Equal("MY-11", Assert.Single(published.OfType<ItemDeleted<Motor>>()).Item.OrderNo);
        }

        [Fact]
        public void ACustomLoadWithAnEditedCurveIsCreatedEditedDeletedAndSelected()
        {
            Load chosen = null;
            Execute(new SelectLoadCommandData(MetricSystem.SI, null, l => chosen = l));
            Update("LoadSelection.CreateNewButton", true);
            Update("LoadDataForm.LoadName", "Belt");
            Update("LoadDataForm.RatedSpeed", "1000");
            Update("LoadDataForm.RatedPower", "10");
            Update("LoadDataForm.MomentOfInertia", "2");
            Assert.Equal("95.5", Get<NumericInputElement>("LoadDataForm.LoadTorqueAtRatedSpeed").Value);

            Update("LoadDataForm.EditCurveButton", true);
            Assert.Equal((true, "100.0"), (IsOpen("CurveDataForm.OkButton"), Get<NumericInputElement>("CurveDataForm.LoadTorquePoints.10").Value));
            Update("CurveDataForm.LoadTorquePoints.0", "30");
            Update("CurveDataForm.OkButton", true);
            Assert.Equal((false, "Custom"), (IsOpen("CurveDataForm.OkButton"), Get<ListInputElement>("LoadDataForm.CurveType").Value));
            Update("LoadDataForm.CreateLoadButton", true);

            var stored = loads.GetByDesignation("Belt");
            Assert.Equal((LoadCurveType.Custom, 0.3, 1.0), (stored.CurveType, stored.CurvePoints[0], stored.CurvePoints[10]));
            Assert.Equal(95.49, stored.AbsTorqueAtRatedSpeed, 2);

            Update("LoadSelection.SelectedLoad", "Belt");
            Update("LoadSelection.EditButton", true);
            Update("LoadDataForm.IsRatedPower", false);
            Update("LoadDataForm.LoadTorqueAtRatedSpeed", "200");
            Update("LoadDataForm.CreateLoadButton", true);
            Assert.Equal(20.94, loads.GetByDesignation("Belt").RatedPower, 2);
            Assert.Equal(200, Assert.Single(published.OfType<ItemUpdated<Load>>()).Item.AbsTorqueAtRatedSpeed, 6);

            Update("LoadSelection.OkButton", true);
            Assert.Equal("Belt", chosen.Designation);

            Execute(new SelectLoadCommandData(MetricSystem.SI, chosen, l => { }));
            Update("LoadSelection.DeleteButton", true);
            Update("Confirmation", true);
            Assert.Empty(loads.GetLoads(MetricSystem.SI));
            Assert.Equal("Belt", Assert.Single(published.OfType<ItemDeleted<Load>>()).Item.Designation);
        }

        [Fact]
        public void AMotorImportAddsTheGoodRowsAndListsTheBadOne()
        {
            template = new[] { MotorRow("IMP-1", "5.5", "1.5"), MotorRow("IMP-2", "7.5", ""), MotorRow("IMP-3", "much", "") };
            Execute(new SelectMotorManualCommandData(model, Motor.EmptyMotor(MetricSystem.SI), m => { }));

            Update("MotorSelection.ImportButton", true);

            Assert.Equal(new[] { "IMP-1", "IMP-2" }, motors.GetMotors(MetricSystem.SI).Select(m => m.OrderNo).OrderBy(n => n));
            var error = Assert.Single(Get<CollectionElement<ImportMotorErrorElement>>("MotorSelectionForm.ImportMotorErrors").Value);
            Assert.Equal("IMP-3", error.MotorName.Value);
            Assert.Equal(2, Get<CollectionElement<MotorElement>>("MotorSelectionForm.Motors").Value.Count);
        }

        [Fact]
        public void AMotorStoredUnderAFailedImportRowLeavesTheShownErrorList()
        {
            template = new[] { MotorRow("IMP-3", "much", "1.5") };
            Execute(new SelectMotorManualCommandData(model, Motor.EmptyMotor(MetricSystem.SI), m => { }));
            Update("MotorSelection.ImportButton", true);
            Update("MotorSelection.CreateNewButton", true);
            foreach (var (field, value) in new[] { ("ArticleNumber", "IMP-3"), ("Manufacturer", "ACME"), ("RatedPower", "5.5"), ("RatedCurrent", "11"),
                ("RatedSpeed", "1450"), ("MomentOfInertia", "0.03"), ("StartingCurrentFactor", "6.5"), ("RelativeStartingTorque", "2.2"),
                ("RelativeBreakdownTorque", "2.8"), ("RelativeBreakdownSpeed", "0.8"), ("RelativePullUpTorque", "2"), ("RelativePullUpSpeed", "0.25") })
            {
                Update("MotorDataForm." + field, value);
            }

            Update("MotorDataForm.CreateMotorButton", true);

            Assert.NotNull(motors.GetByOrderNo("IMP-3"));
            Assert.Empty(Get<CollectionElement<ImportMotorErrorElement>>("MotorSelectionForm.ImportMotorErrors").Value);
        }

        [Theory]
        [InlineData("MotorDataForm.ArticleNumber")]
        [InlineData("LoadDataForm.MomentOfInertia")]
        public void AnEmptyRequiredFieldRaisesTheNotificationOfItsElement(string id)
        {
            if (id.StartsWith("Motor", StringComparison.Ordinal))
            {
                motorData.Create(null, null);
            }
            else
            {
                loadData.Create(null, null);
            }

            Update(id, "");

            Assert.True(SpinWait.SpinUntil(() => notification.Value != null, 3000));
            Assert.Equal((id, "Error"), (notification.Value.FieldId, notification.Value.Type));
        }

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

        private T View<T>(T view) where T : IVirtualUI
        {
            view.ConfirmationElement = confirmation;
            view.FileDialogService = this;
            view.NotificationRaised += notification.OnNotificationRaised;
            return view;
        }

        private bool IsOpen(string okButtonId) => !Get<BooleanInputElement>(okButtonId).Value;

        private T Get<T>(string id) where T : InputElementBase => (T)elements[id];

        private void Update(string id, object value) => elements[id].UpdateValue(value);

        public void Execute<TCommandData>(TCommandData data) => ((ICommand<TCommandData>)commands[typeof(TCommandData)]).Execute(data);

        public void RegisterInputElement(InputElementBase element) => elements[element.Id] = element;

        public string GetOpenFilePath(string folderPath, string filter) => "template.xlsx";

        public string GetSaveFilePath(string folderPath, string filter, string suggestedFileName) => suggestedFileName;

        public IList<IDictionary<string, string>> ReadRows(string filePath) => template;
    }

    /// <summary>
    /// Runs alone: the forms publish through EventAggregator.Instance and StsEngineSetting sets
    /// the static cultures.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class FormCollection
    {
        public const string Name = "Forms";
    }
}
