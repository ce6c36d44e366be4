/*
 * Declares the custom motor form. Values are exchanged as typed texts. Frequency, voltage, poles,
 * efficiency class and curve type are set up by Init methods that each take a default plus
 * key/value options. Units reach the labels through InsertUnitsIntoLabels and
 * FormatMetricDependentLabels. The DOL torque and current charts are emptied together by
 * ClearCurves and refilled point by point.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The custom motor data form; values are the typed texts in the shown units.
    /// </summary>
    public interface IMotorDataForm
    {
        MotorDataFormPresenter Presenter { get; set; }

        bool IsMetricSystemSI { get; set; }

        string ArticleNo { get; set; }

        string RatedPower { get; set; }

        string Manufacturer { get; set; }

        string MomentOfInertia { get; set; }

        string StartingCurrentFactor { get; set; }

        string RatedTorque { get; set; }

        string RelativeStartingTorque { get; set; }

        string RelativeBreakdownTorque { get; set; }

        string RelativeBreakdownSpeed { get; set; }

        string RelativePullUpSpeed { get; set; }

        string RelativePullUpTorque { get; set; }

        string RatedSpeed { get; set; }

        string RatedCurrent { get; set; }

        string CurveType { get; set; }

        string Frequency { get; set; }

        string Voltage { get; set; }

        string NumberOfPoles { get; set; }

        string EfficiencyType { get; set; }

        /// <summary>
        /// The default value is passed next to the options, so it is expected to be one of the
        /// option keys.
        /// </summary>
        void InitFrequency(string defaultValue, IEnumerable<KeyValuePair<string, string>> values);

        void InitVoltage(string defaultValue, IEnumerable<KeyValuePair<string, string>> values);

        void InitNumberOfPoles(string defaultValue, IEnumerable<KeyValuePair<string, string>> values);

        void InitEfficiencyClass(string defaultValue, IEnumerable<KeyValuePair<string, string>> values);

        void InitCurveTypes(string type, IEnumerable<KeyValuePair<string, string>> values);

        void ChangeFormHeaderTextToEdit();

        void ChangeFormHeaderTextToCreate();

        /// <summary>
        /// When calculatorFunction is null, scale fixes the decimal digits; otherwise the
        /// calculator picks them from the typed value. Sign permits negative input.
        /// </summary>
        void SetTextBoxProperties(Expression<Func<IMotorDataForm, string>> selector, bool sign, int scale, DecimalScaleNumberCalculator calculatorFunction = null);

        void InsertUnitsIntoLabels(string currentUnit, string frequencyUnit, string speedUnit, string voltageUnit, string relativeSpeedUnit, string powerUnit, string momentOfInertiaUnit, string torqueUnit);

        void FormatMetricDependentLabels(string powerUnit, string momentOfInertiaUnit, string torqueUnit);

        void AddDataPointToSeriesDOLTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToSeriesDOLCurrentOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>
        /// Empties both DOL charts at once, so both must be refilled afterwards.
        /// </summary>
        void ClearCurves();

        /// <summary>
        /// None of the four Disable methods has a single Enable counterpart; only EnableAllFields
        /// switches these fields back on.
        /// </summary>
        void DisableRelativePullUpTorque();

        void DisableRelativePullUpSpeed();

        void DisableRelativeBreakdownSpeed();

        void DisableRelativeBreakdownTorque();

        void DisableAllFieldsButArticleNo();

        void EnableAllFields();

        Task Run();

        void CloseForm();
    }
}
