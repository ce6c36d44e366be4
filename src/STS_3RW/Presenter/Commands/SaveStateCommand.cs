using System;
using System.Collections.Generic;
using STS_3RW.Data.SaveLoad;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Carries the presenters whose state is saved.
    /// </summary>
    public class SaveStateCommandData
    {
        public SaveStateCommandData(List<IVisitablePresenter> presenters)
        {
            Presenters = presenters;
        }

        public List<IVisitablePresenter> Presenters { get; }
    }

    /// <summary>
    /// Saves the simulation, in the project file form, into the state the host keeps (e.g.
    /// across a language change). Without a model the saved state stays as it was.
    /// </summary>
    public class SaveStateCommand : ICommand<SaveStateCommandData>
    {
        private readonly IApplicationSettings settings;
        private readonly IProjectFileForm projectFileForm;
        private readonly ISimulationState simulationState;

        public SaveStateCommand(IApplicationSettings settings, IProjectFileForm projectFileForm, ISimulationState simulationState)
        {
            this.settings = settings;
            this.projectFileForm = projectFileForm;
            this.simulationState = simulationState;
        }

        public void Execute(SaveStateCommandData data)
        {
            var writer = ProjectFileWriter.Collect(settings, data.Presenters);
            if (!writer.HasProject)
            {
                return;
            }

            try
            {
                simulationState.SavedState = writer.Write();
            }
            catch (NotSupportedException)
            {
                // A value the serializer cannot write; the previous state is kept.
                ProjectFileReader.ShowError(projectFileForm, SaveFileCommand.CanNotSaveErrorId);
            }
        }
    }
}
