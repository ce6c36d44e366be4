/*
 * Declares the custom load form. Values are exchanged as typed texts, and the unit texts reach the
 * labels through InsertUnitsIntoLabels and FormatMetricDependentLabels. The load torque chart is
 * refilled with ClearCurve followed by one AddDataPointToLoadTorqueCurve per point.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The custom load data form; values are the typed texts in the shown units.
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

        /// <summary>
        /// Unlike the other forms, this takes no sign flag, only the decimal digits.
        /// </summary>
        void SetTextBoxProperties(Expression<Func<ILoadDataForm, string>> selector, int scale);

        void ChangeFormHeaderTextToEdit();

        void ChangeFormHeaderTextToCreate();

        void InsertUnitsIntoLabels(string absLoadTorqueAtRatedSpeedUnit, string ratedSpeedUnit, string ratedPowerUnit, string momentOfInertiaUnit, string motorRatedSpeedUnit);

        void FormatMetricDependentLabels(string powerUnit, string momentOfInertiaUnit, string torqueUnit);

        void ClearCurve();

        /// <summary>
        /// EnableAllFields is the only counterpart that switches the other fields back on.
        /// </summary>
        void DisableAllFieldsButLoadName();

        void EnableAllFields();

        Task Run();

        void CloseForm();
    }
}
