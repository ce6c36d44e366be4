using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SaveProject;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Collects what a project file holds by visiting the presenters and writes it as a
    /// <see cref="ProjectFile"/> with the settings' save version; for project files and saved
    /// states alike.
    /// </summary>
    public class ProjectFileWriter : IPresenterVisitor
    {
        public const string FileExtension = ".sts";

        private readonly IApplicationSettings settings;
        private CalculationModel model;
        private Motor viewMotor;
        private bool isAutoSelectionWrtRatedCurrent;
        private SoftStarterFilterer filterer;
        private ReportHeaderData reportHeaderData;
        private MetricSystem? metric;

        public ProjectFileWriter(IApplicationSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// True once a calculation model was collected; without one there is nothing to save.
        /// </summary>
        public bool HasProject => CollectedModel != null;

        /// <summary>
        /// "&lt;project name&gt;.sts" with the characters a file name cannot hold replaced;
        /// "Simulation.sts" when the project has no name.
        /// </summary>
        public string SuggestedFileName
        {
            get
            {
                var name = reportHeaderData?.ProjectName?.Trim();
                if (string.IsNullOrEmpty(name))
                {
                    name = "Simulation";
                }

                // The characters Windows forbids, whatever system the engine runs on.
                return new string(name.Select(c => char.IsControl(c) || "/\\:*?\"<>|".Contains(c) ? '_' : c).ToArray()) + FileExtension;
            }
        }

        private CalculationModel CollectedModel => model ?? filterer?.Model;

        public static ProjectFileWriter Collect(IApplicationSettings settings, IEnumerable<IVisitablePresenter> presenters)
        {
            var writer = new ProjectFileWriter(settings);
            foreach (var presenter in presenters)
            {
                presenter.Accept(writer);
            }

            return writer;
        }

        public void Visit(DataTabPresenter presenter)
        {
            AddDataTab(presenter.Model, presenter.ViewMotor, presenter.IsAutoSelectionWrtRatedCurrent);
        }

        public void Visit(GraphTabPresenter presenter)
        {
            // The graph tab edits the data tab's model; it only stands in when that was not visited.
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
            // Opening computes the figures again from motor, load and model; the file keeps the
            // unit system they were shown in.
            metric = presenter.Model.Metric;
        }

        public void AddDataTab(CalculationModel calculationModel, Motor shownMotor, bool isAutoSelectionWrtRatedCurrent)
        {
            model = calculationModel;
            viewMotor = shownMotor;
            this.isAutoSelectionWrtRatedCurrent = isAutoSelectionWrtRatedCurrent;
        }

        /// <summary>
        /// Takes the filterer: additional functions, chosen starter and options.
        /// </summary>
        public void AddSelection(SoftStarterFilterer softStarterFilterer)
        {
            filterer = softStarterFilterer;
        }

        public void AddReportHeader(ReportHeaderData header)
        {
            reportHeaderData = header;
        }

        /// <summary>
        /// The JSON of what was collected. The data tab's motor is saved, also an empty one, which
        /// keeps the chosen poles and service factor.
        /// </summary>
        public string Write()
        {
            var calculationModel = CollectedModel;
            var file = new ProjectFile
            {
                SaveVersion = settings.SaveVersion,
                Metric = metric ?? calculationModel.Metric,
                Supply = new ProjectSupply(calculationModel.Supply),
                Environment = new ProjectEnvironment(calculationModel.EnvironmentalCondition),
                Motor = (viewMotor ?? calculationModel.Motor)?.Clone(),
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
            return JsonSerializer.Serialize(file, ProjectFile.SerializerOptions);
        }
    }
}
