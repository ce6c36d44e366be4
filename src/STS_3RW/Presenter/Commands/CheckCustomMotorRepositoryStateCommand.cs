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
            var state = (repository as CustomMotorRepository)?.State ?? RepositoryState.Ok;
            if (state != RepositoryState.Ok)
            {
                var noticeId = state == RepositoryState.Damaged ? "CustomMotorRepository_Damaged_Notice" : "CustomMotorRepository_NewerVersion_Notice";
                projectFileForm.ShowUpdateNotice(new[] { LocalizationHelper.GetString(noticeId) });
            }
        }
    }
}
