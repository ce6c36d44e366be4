using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The load selection form: the custom loads.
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

        Task Run();

        void CloseForm();

        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        string GetOpenFilePath(string folderPath, string filter);
    }
}
