using System;
using STS_3RW.Model;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// Dialogs a command may need from the form that started it.
    /// </summary>
    public interface IUserInteractionService
    {
        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        void ShowMessageBox(string title, string msg);

        /// <summary>An empty string when no path was chosen.</summary>
        string GetOpenFilePath(string folderPath, string filter);

        /// <summary>An empty string when no path was chosen.</summary>
        string GetSaveFilePath(string folderPath, string filter, string suggestedFileName);
    }
}
