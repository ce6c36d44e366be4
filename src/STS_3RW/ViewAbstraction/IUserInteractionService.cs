using System;
using STS_3RW.Model;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// Dialogs a command may need from the form that started it: questions, notifications and
    /// the file dialogs.
    /// </summary>
    public interface IUserInteractionService
    {
        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        void ShowMessageBox(string title, string msg);

        /// <summary>Returns the chosen path, or an empty string when none was chosen.</summary>
        string GetOpenFilePath(string folderPath, string filter);

        /// <summary>Returns the chosen path, or an empty string when none was chosen.</summary>
        string GetSaveFilePath(string folderPath, string filter, string suggestedFileName);
    }
}
