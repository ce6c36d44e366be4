using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The load selection form: the custom loads, with create, copy, edit, delete and import.
    /// </summary>
    public interface ILoadSelectionForm
    {
        LoadSelectionFormPresenter Presenter { get; set; }

        /// <summary>Designations of the picked loads (at most one); empty when none.</summary>
        IEnumerable<string> SelectedCustomLoads { get; set; }

        /// <summary>Replaces the listed loads; call InsertUnitsIntoDataGridViewHeaders first.</summary>
        void SetLoads(IEnumerable<ViewLoad> loads);

        void InsertUnitsIntoDataGridViewHeaders(string ratedPowerUnit = "", string ratedSpeedUnit = "", string torqueAtRatedSpeedUnit = "", string momentOfInertiaUnit = "");

        bool EditEnabled { get; set; }

        bool DeleteEnabled { get; set; }

        bool CreateCopyEnabled { get; set; }

        bool CreateNewEnabled { get; set; }

        bool ImportEnabled { get; set; }

        /// <summary>Shows the form; completes when CloseForm is called.</summary>
        Task Run();

        void CloseForm();

        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        void ShowMessageBox(string title, string msg);

        string GetOpenFilePath(string folderPath, string filter);

        string GetSaveFilePath(string folderPath, string filter, string suggestedFileName);
    }
}
