using System.Collections.Generic;
using System.IO;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SaveProject;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Collects what a project file holds by visiting the presenters (data tab: model, shown motor
    /// and motor choice; selection tab: functions and chosen starter; report tab: header) and
    /// writes it as a <see cref="ProjectFile"/> with the settings' save version. Used for project
    /// files and saved states alike.
    /// </summary>
    public class ProjectFileWriter : IPresenterVisitor
    {
        /// <summary>File name offered when the project has no name.</summary>
        public const string DefaultFileName = "Simulation";

        /// <summary>Extension of project files, as the settings' file filter names it.</summary>
        public const string FileExtension = ".sts";

        private readonly IApplicationSettings settings;
        private CalculationModel model;
        private Motor viewMotor;
        private bool isAutoSelectionWrtRatedCurrent;
        private SoftStarterFilterer filterer;
        private ReportHeaderData reportHeaderData;

        public ProjectFileWriter(IApplicationSettings settings)
        {
            ArgumentHelper.IsArgumentNull(settings);
            this.settings = settings;
        }

        /// <summary>
        /// True once a calculation model was collected; without one there is nothing to save.
        /// </summary>
        public bool HasProject => CollectedModel != null;

        /// <summary>
        /// "&lt;project name&gt;.sts" with characters a file name cannot hold replaced, or
        /// <see cref="DefaultFileName"/> when the project has no name.
        /// </summary>
        public string SuggestedFileName
        {
            get
            {
                var name = reportHeaderData?.ProjectName?.Trim();
                if (string.IsNullOrEmpty(name))
                {
                    name = DefaultFileName;
                }

                var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
                return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray()) + FileExtension;
            }
        }

        private CalculationModel CollectedModel => model ?? filterer?.Model;

        /// <summary>
        /// Visits every presenter (null entries are skipped) and returns the writer holding what
        /// they gave.
        /// </summary>
        public static ProjectFileWriter Collect(IApplicationSettings settings, IEnumerable<IVisitablePresenter> presenters)
        {
            var writer = new ProjectFileWriter(settings);
            foreach (var presenter in presenters ?? Enumerable.Empty<IVisitablePresenter>())
            {
                presenter?.Accept(writer);
            }

            return writer;
        }

        public void Visit(DataTabPresenter presenter)
        {
            AddDataTab(presenter.Model, presenter.ViewMotor, presenter.IsAutoSelectionWrtRatedCurrent);
        }

        public void Visit(GraphTabPresenter presenter)
        {
            // The graph tab edits the same model as the data tab; it only stands in when the data
            // tab was not visited.
            model ??= presenter.Model;
        }

        public void Visit(SelectionTabPresenter presenter)
        {
            AddSelection(presenter.Filterer);
        }

        public void Visit(ReportTabPresenter presenter)
        {
            AddReportHeader(presenter.ReportHeaderData);
            filterer ??= presenter.Filterer;
        }

        public void Visit(DataQualityPresenter presenter)
        {
            // The data quality follows from motor, load and model, which the file holds; opening
            // computes it again, so none of it is written.
        }

        /// <summary>
        /// Takes the data tab's state: the model, the motor it shows and how it chooses motors.
        /// </summary>
        public void AddDataTab(CalculationModel calculationModel, Motor shownMotor, bool isAutoSelectionWrtRatedCurrent)
        {
            model = calculationModel;
            viewMotor = shownMotor;
            this.isAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent;
        }

        /// <summary>
        /// Takes the selection tab's filterer: additional functions, chosen starter and options.
        /// </summary>
        public void AddSelection(SoftStarterFilterer softStarterFilterer)
        {
            filterer = softStarterFilterer ?? filterer;
        }

        /// <summary>
        /// Takes the report tab's header.
        /// </summary>
        public void AddReportHeader(ReportHeaderData header)
        {
            reportHeaderData = header;
        }

        /// <summary>
        /// The project file of what was collected, or null without a model. The data tab's motor
        /// is saved (also an empty one, which keeps the chosen poles and service factor), the
        /// model's when the data tab was not visited.
        /// </summary>
        public ProjectFile CreateProjectFile()
        {
            var calculationModel = CollectedModel;
            if (calculationModel == null)
            {
                return null;
            }

            var motor = viewMotor ?? calculationModel.Motor;
            return new ProjectFile
            {
                SaveVersion = settings.SaveVersion,
                ApplicationVersion = settings.ApplicationVersion,
                Metric = calculationModel.Metric,
                Supply = new ProjectSupply(calculationModel.Supply),
                Environment = new ProjectEnvironment(calculationModel.EnvironmentalCondition),
                Motor = motor?.Clone(),
                Load = calculationModel.Load == null ? null : new Load(calculationModel.Load, false),
                Parameters = new ProjectParameters(calculationModel),
                IsAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent,
                AdditionalFunctions = filterer?.AdditionalFunctions?.Clone() ?? new AdditionalFunctions(),
                Selection = new ProjectSelection
                {
                    SelectedStarterId = filterer?.SelectedStarterId,
                    ControlSupplyVoltage = filterer?.ControlSupplyVoltage,
                    TerminalType = filterer?.TerminalType,
                    MainSupplyVoltage = filterer?.MainSupplyVoltage
                },
                ReportHeaderData = reportHeaderData?.Clone()
            };
        }

        /// <summary>
        /// The JSON of <see cref="CreateProjectFile"/>, or null without a model.
        /// </summary>
        public string Write()
        {
            return CreateProjectFile()?.ToJson();
        }
    }
}
