using System.Collections.Generic;
using STS_3RW.Data.SaveLoad;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SaveProject.UpdateRules;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Carries the form that shows errors and the update notice.
    /// </summary>
    public class LoadSavedStateCommandData
    {
        public LoadSavedStateCommandData(IProjectFileForm projectFileForm)
        {
            ProjectFileForm = projectFileForm;
        }

        public IProjectFileForm ProjectFileForm { get; }
    }

    /// <summary>
    /// Opens the state saved by SaveStateCommand as a project file is opened. Nothing happens
    /// when no state was saved.
    /// </summary>
    public class LoadSavedStateCommand : ICommand<LoadSavedStateCommandData>
    {
        private readonly ProjectFileReader reader;
        private readonly ISimulationState simulationState;

        public LoadSavedStateCommand(IApplicationSettings settings, IImportService<Motor> motorImport, IImportService<Load> loadImport, IList<ISoftStarterFilter> filters, ISoftStarterStartsMaximizer maximizer, IList<SaveModelUpdateRule> updateRules, ISimulationState simulationState)
        {
            reader = new ProjectFileReader(settings, motorImport, loadImport, filters, maximizer, updateRules);
            this.simulationState = simulationState;
        }

        public void Execute(LoadSavedStateCommandData data)
        {
            if (!string.IsNullOrWhiteSpace(simulationState.SavedState))
            {
                reader.Open(simulationState.SavedState, data.ProjectFileForm);
            }
        }
    }
}
