using System;
using System.Collections.Generic;
using System.IO;
using STS_3RW.Data.SaveLoad;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Carries the presenters whose state the project file holds.
    /// </summary>
    public class SaveFileCommandData
    {
        public SaveFileCommandData(List<IVisitablePresenter> presenters)
        {
            Presenters = presenters;
        }

        public List<IVisitablePresenter> Presenters { get; }
    }

    /// <summary>
    /// Saves the project as a file the user chooses in the save dialog, named after the project.
    /// A cancelled dialog saves nothing; the chosen folder is remembered for the next dialog.
    /// </summary>
    public class SaveFileCommand : ICommand<SaveFileCommandData>
    {
        public const string CanNotSaveErrorId = "ProjectFile_CanNotSave_Error";

        private readonly IApplicationSettings settings;
        private readonly IProjectFileForm projectFileForm;

        public SaveFileCommand(IApplicationSettings settings, IProjectFileForm projectFileForm)
        {
            this.settings = settings;
            this.projectFileForm = projectFileForm;
        }

        public void Execute(SaveFileCommandData data)
        {
            var writer = ProjectFileWriter.Collect(settings, data.Presenters);
            if (!writer.HasProject)
            {
                return;
            }

            var path = ((IUserInteractionService)projectFileForm).GetSaveFilePath(settings.ProjectFileFolder, settings.StsFilesFilter, writer.SuggestedFileName);
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            if (string.IsNullOrEmpty(Path.GetExtension(path)))
            {
                path += ProjectFileWriter.FileExtension;
            }

            try
            {
                File.WriteAllText(path, writer.Write());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                ProjectFileReader.ShowError(projectFileForm, CanNotSaveErrorId);
                return;
            }

            settings.ProjectFileFolder = Path.GetDirectoryName(Path.GetFullPath(path));
        }
    }
}
