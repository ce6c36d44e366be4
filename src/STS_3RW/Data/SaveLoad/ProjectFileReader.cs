using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SaveProject;
using STS_3RW.Model.SaveProject.UpdateRules;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter.Events;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Opens a project from its JSON (a project file's text or a saved state): brings an older
    /// form up to date with the update rules, imports the custom motor and load it carries,
    /// rebuilds model, filterer and data quality, and publishes <see cref="ProjectOpened"/>. A
    /// text that cannot be read is reported through the form and nothing is published.
    /// </summary>
    public class ProjectFileReader
    {
        /// <summary>Text id of the error for a missing, damaged or non-project file.</summary>
        public const string CanNotOpenErrorId = "ProjectFile_CanNotOpen_Error";

        /// <summary>Text id of the error for a file of a newer save version.</summary>
        public const string NewerVersionErrorId = "ProjectFile_NewerVersion_Error";

        /// <summary>Text id of the note that the project is shown in the active unit system.</summary>
        public const string MetricSystemChangedId = "ProjectFile_MetricSystemChanged_Information";

        private readonly IApplicationSettings settings;
        private readonly IImportService<Motor> motorImport;
        private readonly IImportService<Load> loadImport;
        private readonly ISoftStarterFilter[] filters;
        private readonly ISoftStarterStartsMaximizer maximizer;
        private readonly IList<SaveModelUpdateRule> updateRules;

        /// <param name="motorImport">Null on mobile platforms, which keep no custom motors.</param>
        /// <param name="loadImport">Null on mobile platforms, which keep no custom loads.</param>
        public ProjectFileReader(IApplicationSettings settings, IImportService<Motor> motorImport, IImportService<Load> loadImport, IList<ISoftStarterFilter> filters, ISoftStarterStartsMaximizer maximizer, IList<SaveModelUpdateRule> updateRules)
        {
            ArgumentHelper.IsArgumentNull(settings);

            this.settings = settings;
            this.motorImport = motorImport;
            this.loadImport = loadImport;
            this.filters = filters?.ToArray() ?? new ISoftStarterFilter[0];
            this.maximizer = maximizer;
            this.updateRules = updateRules ?? new List<SaveModelUpdateRule>();
        }

        /// <summary>
        /// Opens the project and publishes it; shows the update notice when rules changed the
        /// file. Returns false, after showing an error through the form, when the text cannot be
        /// read.
        /// </summary>
        public bool Open(string json, IProjectFileForm form)
        {
            var notices = new List<string>();
            var file = Read(json, notices, out var errorId);
            if (file == null)
            {
                ShowError(form, errorId);
                return false;
            }

            ImportCustomItems(file);

            var messages = new List<NotificationMessage>();
            var metric = settings.ActiveMetricSystem.Key;
            if (file.Metric != metric)
            {
                messages.Add(new NotificationMessage(NotificationType.Information, LocalizationHelper.GetString(MetricSystemChangedId), notificationId: MetricSystemChangedId));
            }

            EventAggregator.Instance.Publish(new ProjectOpened(CreateSaveModel(file, metric), messages));

            if (notices.Count > 0)
            {
                form?.ShowUpdateNotice(notices);
            }

            return true;
        }

        /// <summary>
        /// Parses the JSON and applies every rule newer than the file's save version, adding the
        /// notice of each rule that changed something. Returns null with the text id of the error
        /// when the text is no project (not JSON, damaged) or comes from a newer version.
        /// </summary>
        public ProjectFile Read(string json, ICollection<string> notices, out string errorId)
        {
            errorId = CanNotOpenErrorId;
            try
            {
                if (!(JsonNode.Parse(json ?? string.Empty) is JsonObject root))
                {
                    return null;
                }

                var version = root[nameof(ProjectFile.SaveVersion)] is JsonValue value && value.TryGetValue(out string text) ? text : null;
                if (SaveModelUpdateRule.CompareVersions(version, settings.SaveVersion) > 0)
                {
                    errorId = NewerVersionErrorId;
                    return null;
                }

                foreach (var rule in updateRules.Where(r => r.AppliesTo(version)))
                {
                    if (rule.Apply(root))
                    {
                        notices?.Add(rule.Notice);
                    }
                }

                root[nameof(ProjectFile.SaveVersion)] = settings.SaveVersion;
                var file = ProjectFile.FromJson(root);
                errorId = file == null ? CanNotOpenErrorId : null;
                return file;
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is OverflowException || e is InvalidOperationException || e is NotSupportedException || e is ArgumentException)
            {
                // Damaged JSON, a version that is no number, or values of the wrong kind: the
                // text is no project this version can read.
                return null;
            }
        }

        /// <summary>
        /// Builds the opened project in the given unit system (values are SI, the unit system only
        /// says how they are shown): a new model with supply, site, motor, load and parameters,
        /// the filterer over it with the file's functions and starter, and the data quality of
        /// motor, load and model. The model computes with the motor the data tab shows.
        /// </summary>
        public SaveModel CreateSaveModel(ProjectFile file, MetricSystem metric)
        {
            ArgumentHelper.IsArgumentNull(file);

            var motor = file.Motor ?? Motor.EmptyMotor(metric);
            motor.Metric = metric;
            var load = file.Load ?? Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear);
            load.ChangeMetric(metric);
            var supply = file.Supply ?? new ProjectSupply();
            var environment = file.Environment ?? new ProjectEnvironment();
            var parameters = file.Parameters ?? new ProjectParameters();

            var model = new CalculationModel(metric)
            {
                Supply = new Supply(metric) { Voltage = supply.Voltage, Frequency = supply.Frequency, IsITNetwork = supply.IsITNetwork },
                EnvironmentalCondition = new EnvironmentalCondition(metric) { Temperature = environment.Temperature, Altitude = environment.Altitude }
            };
            model.SetMotor(motor);
            model.SetLoad(load);
            ApplyParameters(model, parameters);

            var filterer = new SoftStarterFilterer(model, filters, maximizer)
            {
                AdditionalFunctions = file.AdditionalFunctions ?? new AdditionalFunctions()
            };
            var selection = file.Selection ?? new ProjectSelection();
            filterer.SelectedStarterId = selection.SelectedStarterId;
            filterer.ControlSupplyVoltage = selection.ControlSupplyVoltage;
            filterer.TerminalType = selection.TerminalType;
            filterer.MainSupplyVoltage = selection.MainSupplyVoltage;

            var quality = new DataQualityModel(metric);
            quality.Update(motor);
            quality.Update(load);
            quality.Update(model);

            var header = file.ReportHeaderData ?? ApplicationDefaults.BuiltIn(metric).ReportHeaderData;
            return new SaveModel(motor, filterer, quality, header, file.IsAutoSelectionWrtRatedCurrent);
        }

        /// <summary>
        /// Shows the error of the text id through the form (when it can show notifications).
        /// </summary>
        public static void ShowError(IProjectFileForm form, string errorId)
        {
            (form as IUserInteractionService)?.ShowNotification(
                new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), notificationId: errorId));
        }

        /// <summary>
        /// The order matters: the estimator comes before the inertia (with an estimator on, each
        /// calculation replaces the entered inertia), and the load torque after SetLoad, which
        /// resets it; a saved torque equal to the motor's keeps following the motor.
        /// </summary>
        private static void ApplyParameters(CalculationModel model, ProjectParameters parameters)
        {
            model.EstimatorType = parameters.EstimatorType;
            model.MeasuredStartingType = parameters.MeasuredStartingType;
            model.MeasuredStartingTime = parameters.MeasuredStartingTime;
            model.LoadTorqueAtRatedSpeed = parameters.LoadTorqueAtRatedSpeed;
            model.LoadMomentOfInertia = parameters.LoadMomentOfInertia;
            model.LoadClass = parameters.LoadClass;
            model.IsSimulationBasedOnLoadClass = parameters.IsSimulationBasedOnLoadClass;
            model.RelStartingCurrentLimit = parameters.RelStartingCurrentLimit;
            model.StartingVoltage = parameters.StartingVoltage;
            model.RampTime = parameters.RampTime;
            model.IsCurrentLimiting = parameters.IsCurrentLimiting;
            model.CurrentLimit = parameters.CurrentLimit;
            model.StartsPerHour = parameters.StartsPerHour;
            model.OnPeriod = parameters.OnPeriod;
        }

        /// <summary>
        /// Puts the file's custom motor and load into the custom repositories (the import skips
        /// what is already there); platforms without custom items have no import services.
        /// </summary>
        private void ImportCustomItems(ProjectFile file)
        {
            if (file.Motor != null && file.Motor.IsCustom && !file.Motor.IsEmpty)
            {
                motorImport?.Import(new[] { file.Motor.Clone() });
            }

            if (file.Load != null && file.Load.IsCustom)
            {
                loadImport?.Import(new[] { new Load(file.Load, false) });
            }
        }
    }
}
