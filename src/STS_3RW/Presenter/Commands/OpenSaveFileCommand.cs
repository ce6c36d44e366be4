using System;
using System.Collections.Generic;
using System.IO;
using STS_3RW.Data.SaveLoad;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SaveProject.UpdateRules;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Carries the form that shows errors and the update notice, and the file's path.
    /// </summary>
    public class OpenSaveFileCommandData
    {
        public OpenSaveFileCommandData(IProjectFileForm projectFileForm, string filePath)
        {
            ProjectFileForm = projectFileForm;
            FilePath = filePath;
        }

        public IProjectFileForm ProjectFileForm { get; }

        public string FilePath { get; }
    }

    /// <summary>
    /// Opens a project file with <see cref="ProjectFileReader"/>; a file that cannot be read
    /// raises a notification through the form.
    /// </summary>
    public class OpenSaveFileCommand : ICommand<OpenSaveFileCommandData>
    {
        private readonly ProjectFileReader reader;

        public OpenSaveFileCommand(IApplicationSettings settings, IImportService<Motor> motorImport, IImportService<Load> loadImport, IList<ISoftStarterFilter> filters, ISoftStarterStartsMaximizer maximizer, IList<SaveModelUpdateRule> updateRules)
        {
            reader = new ProjectFileReader(settings, motorImport, loadImport, filters, maximizer, updateRules);
        }

        public void Execute(OpenSaveFileCommandData data)
        {
            string json;
            try
            {
                json = File.ReadAllText(data.FilePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                ProjectFileReader.ShowError(data.ProjectFileForm, ProjectFileReader.CanNotOpenErrorId);
                return;
            }

            reader.Open(json, data.ProjectFileForm);
        }
    }
}
