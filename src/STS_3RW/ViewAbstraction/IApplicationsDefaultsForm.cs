using System;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The application defaults form with its data tab and report tab. Shown while Run is
    /// pending; CloseForm hides it again.
    /// </summary>
    public interface IApplicationsDefaultsForm
    {
        ApplicationDefaultsFormPresenter Presenter { get; set; }

        IDataTabDefaultsControl DataTabDefaultsControl { get; }

        IReportTabDefaultsControl ReportTabDefaultsControl { get; }

        int ActiveTab { get; set; }

        /// <summary>Shows the form; the task completes when the form is closed.</summary>
        Task Run();

        void CloseForm();

        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        void ShowMessageBox(string title, string msg);

        /// <summary>Returns the chosen path, or an empty string when none was chosen.</summary>
        string GetOpenFilePath(string folderPath, string filter);

        /// <summary>Returns the chosen path, or an empty string when none was chosen.</summary>
        string GetSaveFilePath(string folderPath, string filter, string suggestedFileName);
    }
}
