using System.Threading.Tasks;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>The defaults form with its data and report tabs, shown while Run is pending.</summary>
    public interface IApplicationsDefaultsForm : IUserInteractionService
    {
        ApplicationDefaultsFormPresenter Presenter { get; set; }

        IDataTabDefaultsControl DataTabDefaultsControl { get; }

        IReportTabDefaultsControl ReportTabDefaultsControl { get; }

        int ActiveTab { get; set; }

        /// <summary>Shows the form; the task completes when the form is closed.</summary>
        Task Run();

        void CloseForm();
    }
}
