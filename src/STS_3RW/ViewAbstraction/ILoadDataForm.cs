using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The custom load data form. Values are the texts the user typed, in the units the form
    /// shows (IsMetricSystemSI); either the rated power or the torque at rated speed is typed
    /// (IsRatedPowerValueBeingTyped) and the other one follows.
    /// </summary>
    public interface ILoadDataForm
    {
        LoadDataFormPresenter Presenter { get; set; }

        string LoadCurveType { get; set; }

        string LoadName { get; set; }

        string MomentOfInertia { get; set; }

        string RatedSpeed { get; set; }

        string MotorRatedSpeed { get; set; }

        string RatedPower { get; set; }

        string AbsLoadTorqueAtRatedSpeed { get; set; }

        string GearRatio { get; set; }

        bool IsRatedPowerValueBeingTyped { get; set; }

        bool IsMetricSystemSI { get; set; }

        void AddDataPointToLoadTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>Replaces the options and selects the first one.</summary>
        void UpdateCurveTypeOptions(IEnumerable<KeyValuePair<string, string>> values);

        void SetTextBoxProperties(Expression<Func<ILoadDataForm, string>> selector, int scale);

        void ChangeFormHeaderTextToEdit();

        void ChangeFormHeaderTextToCreate();

        void InsertUnitsIntoLabels(string absLoadTorqueAtRatedSpeedUnit, string ratedSpeedUnit, string ratedPowerUnit, string momentOfInertiaUnit, string motorRatedSpeedUnit);

        void FormatMetricDependentLabels(string powerUnit, string momentOfInertiaUnit, string torqueUnit);

        void ClearCurve();

        void DisableAllFieldsButLoadName();

        void EnableAllFields();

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
