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
    /// rebuilds model, filterer and data quality, and publishes <see cref="ProjectOpened"/>.
    /// </summary>
    public class ProjectFileReader
    {
        public const string CanNotOpenErrorId = "ProjectFile_CanNotOpen_Error";

        public const string NewerVersionErrorId = "ProjectFile_NewerVersion_Error";

        private const string MetricSystemChangedId = "ProjectFile_MetricSystemChanged_Information";

        private readonly IApplicationSettings settings;
        private readonly IImportService<Motor> motorImport;
        private readonly IImportService<Load> loadImport;
        private readonly ISoftStarterFilter[] filters;
        private readonly ISoftStarterStartsMaximizer maximizer;
        private readonly IList<SaveModelUpdateRule> updateRules;

        /// <summary>
        /// The import services are null on mobile platforms, which keep no custom items.
        /// </summary>
        public ProjectFileReader(IApplicationSettings settings, IImportService<Motor> motorImport, IImportService<Load> loadImport, IList<ISoftStarterFilter> filters, ISoftStarterStartsMaximizer maximizer, IList<SaveModelUpdateRule> updateRules)
        {
            this.settings = settings;
            this.motorImport = motorImport;
            this.loadImport = loadImport;
            this.filters = filters.ToArray();
            this.maximizer = maximizer;
            this.updateRules = updateRules;
        }

        /// <summary>
        /// Shows the update notice when rules changed the file, an error when it cannot be read.
        /// </summary>
        public void Open(string json, IProjectFileForm form)
        {
            var notices = new List<string>();
            var file = Read(json, notices, out var errorId);
            if (file == null)
            {
                ShowError(form, errorId);
                return;
            }

            if (file.Motor?.IsCustom == true && !file.Motor.IsEmpty)
            {
                motorImport?.Import(new[] { file.Motor.Clone() });
            }

            if (file.Load?.IsCustom == true)
            {
                loadImport?.Import(new[] { new Load(file.Load, false) });
            }

            var messages = new List<NotificationMessage>();
            var metric = settings.ActiveMetricSystem.Key;
            if (file.Metric != metric)
            {
                messages.Add(new NotificationMessage(NotificationType.Information, LocalizationHelper.GetString(MetricSystemChangedId), notificationId: MetricSystemChangedId));
            }

            EventAggregator.Instance.Publish(new ProjectOpened(CreateSaveModel(file, metric), messages));
            if (notices.Count > 0)
            {
                form.ShowUpdateNotice(notices);
            }
        }

        public static void ShowError(IProjectFileForm form, string errorId)
        {
            ((IUserInteractionService)form).ShowNotification(
                new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), notificationId: errorId));
        }

        /// <summary>
        /// Applies every rule newer than the file's save version. Null, with the error's text id,
        /// for a text that is no project or comes from a newer version.
        /// </summary>
        private ProjectFile Read(string json, ICollection<string> notices, out string errorId)
        {
            errorId = CanNotOpenErrorId;
            try
            {
                if (!(JsonNode.Parse(json) is JsonObject root))
                {
                    return null;
                }

                var version = root[nameof(ProjectFile.SaveVersion)] is JsonValue value && value.TryGetValue(out string text) ? text : null;
                if (SaveModelUpdateRule.CompareVersions(version, settings.SaveVersion) > 0)
                {
                    errorId = NewerVersionErrorId;
                    return null;
                }

                foreach (var rule in updateRules.Where(r => SaveModelUpdateRule.CompareVersions(version, r.SaveVersion) < 0))
                {
                    if (rule.Apply(root))
                    {
                        notices.Add(rule.Notice);
                    }
                }

                root[nameof(ProjectFile.SaveVersion)] = settings.SaveVersion;
                return root.Deserialize<ProjectFile>(ProjectFile.SerializerOptions);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is OverflowException || e is InvalidOperationException || e is NotSupportedException || e is ArgumentException)
            {
                // Damaged JSON, a version that is no number, or values of the wrong kind.
                return null;
            }
        }

        /// <summary>
        /// Builds the opened project in the active unit system (the values are SI, the unit system
        /// only says how they are shown).
        /// </summary>
        private SaveModel CreateSaveModel(ProjectFile file, MetricSystem metric)
        {
            var motor = file.Motor ?? Motor.EmptyMotor(metric);
            motor.Metric = metric;
            var load = file.Load ?? Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear);
            load.ChangeMetric(metric);

            var model = new CalculationModel(metric)
            {
                Supply = new Supply(metric) { Voltage = file.Supply.Voltage, Frequency = file.Supply.Frequency, IsITNetwork = file.Supply.IsITNetwork },
                EnvironmentalCondition = new EnvironmentalCondition(metric) { Temperature = file.Environment.Temperature, Altitude = file.Environment.Altitude }
            };
            model.SetMotor(motor);
            model.SetLoad(load);
            file.Parameters.ApplyTo(model);

            var filterer = new SoftStarterFilterer(model, filters, maximizer)
            {
                AdditionalFunctions = file.AdditionalFunctions,
                SelectedStarterId = file.Selection.SelectedStarterId,
                ControlSupplyVoltage = file.Selection.ControlSupplyVoltage,
                TerminalType = file.Selection.TerminalType,
                MainSupplyVoltage = file.Selection.MainSupplyVoltage
            };

            var quality = new DataQualityModel(metric);
            quality.Update(motor);
            quality.Update(load);
            quality.Update(model);

            var header = file.ReportHeaderData ?? ApplicationDefaults.BuiltIn(metric).ReportHeaderData;
            return new SaveModel(motor, filterer, quality, header, file.IsAutoSelectionWrtRatedCurrent);
        }
    }
}
