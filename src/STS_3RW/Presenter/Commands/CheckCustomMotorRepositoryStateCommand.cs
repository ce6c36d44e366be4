using System.Collections.Generic;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Tells the user, through the project-file form's notice, when the custom motor file could
    /// not be read (damaged) or was written by a newer version; in both cases the repository is
    /// read-only, so custom motors cannot be created or changed.
    /// </summary>
    public class CheckCustomMotorRepositoryStateCommand : ICommand<CheckCustomMotorRepositoryStateCommandData>
    {
        private readonly ICustomMotorRepository repository;
        private readonly IProjectFileForm projectFileForm;

        public CheckCustomMotorRepositoryStateCommand(ICustomMotorRepository repository, IProjectFileForm projectFileForm)
        {
            this.repository = repository;
            this.projectFileForm = projectFileForm;
        }

        public void Execute(CheckCustomMotorRepositoryStateCommandData data)
        {
            var messages = new List<string>();
            var state = (repository as CustomMotorRepository)?.State ?? RepositoryState.Ok;
            if (state == RepositoryState.Damaged)
            {
                messages.Add(LocalizationHelper.GetString("CustomMotorRepository_Damaged_Notice"));
            }
            else if (state == RepositoryState.NewerVersion)
            {
                messages.Add(LocalizationHelper.GetString("CustomMotorRepository_NewerVersion_Notice"));
            }

            if (messages.Count > 0)
            {
                projectFileForm?.ShowUpdateNotice(messages);
            }
        }
    }
}
