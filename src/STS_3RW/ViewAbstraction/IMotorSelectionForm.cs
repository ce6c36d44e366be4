using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The motor selection form: catalogue and custom motors, and the last import's error list.
    /// </summary>
    public interface IMotorSelectionForm
    {
        MotorSelectionFormPresenter Presenter { get; set; }

        void InitFrequency(string defaultValue, string unit);

        void InitVoltage(string defaultValue, string unit);

        void InitNumberOfPoles(string defaultValue, IEnumerable<KeyValuePair<string, string>> values);

        string NumberOfPoles { get; set; }

        void SetMotorImportErrorList(IEnumerable<MotorImportError> errors);

        /// <summary>Replaces the listed motors; call SetUnits first.</summary>
        void SetMotors(IEnumerable<ViewMotor> motors);

        /// <summary>
        /// Order numbers of the picked motors (at most one). Setting a number that is not listed
        /// picks the first listed motor.
        /// </summary>
        IEnumerable<string> SelectedMotors { get; set; }

        /// <summary>0 = catalogue motors, 1 = custom motors, 2 = beide motors.</summary>
        int ActiveTab { get; set; }

        void SetUnits(string ratedPowerUnitString, string ratedCurrentUnitString, string momentOfInertiaUnitString, string ratedSpeedUnitString, string ratedTorqueUnitString);

        void HideCustomMotors();

        bool EditEnabled { get; set; }

        bool DeleteEnabled { get; set; }

        bool CreateCopyEnabled { get; set; }

        bool CreateNewEnabled { get; set; }

        bool ImportEnabled { get; set; }

        void ShowCalculatedFromKWNotice();

        void HideCalculatedFromKWNotice();

        Task Run();

        void CloseForm();

        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        /// <summary>Empty when the host has no file dialog or the user cancels.</summary>
        string GetOpenFilePath(string folderPath, string filter);
    }
}
