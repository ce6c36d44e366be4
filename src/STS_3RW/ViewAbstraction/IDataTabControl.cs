/*
 * Defines the data tab surface a presenter drives: supply, site, motor and load values as display
 * texts, option lists for the selection fields, enable flags and two chart pairs. The presenter
 * first calls the Init and Update methods to give units and option lists, then sets and reads the
 * string properties. Charts are rebuilt by a Clear call followed by one AddDataPoint call per
 * point.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The data tab. Values are texts in shown units; list values are the keys of the options given
    /// by the Init/Update methods. Rated* are the requested ratings, ActualRated* the chosen motor's.
    /// </summary>
    public interface IDataTabControl
    {
        /// <summary>
        /// Set by the presenter, so the view can route user changes back to it.
        /// </summary>
        DataTabPresenter Presenter { get; set; }

        /// <summary>
        /// Values pairs each option key with the text shown for it; the Temperature and Altitude
        /// properties hold a chosen key.
        /// </summary>
        void InitTemperature(string unit, IEnumerable<KeyValuePair<string, string>> values);

        void InitAltitude(string unit, IEnumerable<KeyValuePair<string, string>> values);

        string Temperature { get; set; }

        string Altitude { get; set; }

        void InitFrequency(string unit, IEnumerable<KeyValuePair<string, string>> values);

        void InitVoltage(string unit, IEnumerable<KeyValuePair<string, string>> values);

        string Frequency { get; set; }

        string Voltage { get; set; }

        /// <summary>
        /// A flag with no unit or options, unlike the supply values around it.
        /// </summary>
        bool IsITNetwork { get; set; }

        /// <summary>
        /// These Init methods give only a unit, so their fields take free text rather than a list
        /// choice.
        /// </summary>
        void InitRatedCurrent(string unit);

        void InitRatedPower(string unit);

        void InitNumberOfPoles(IEnumerable<KeyValuePair<string, string>> values);

        void InitServiceFactor(IEnumerable<KeyValuePair<string, string>> values);

        string Manufacturer { get; set; }

        string MotorLabel { get; set; }

        string RatedCurrent { get; set; }

        string RatedPower { get; set; }

        /// <summary>
        /// The two mode flags are independent properties; nothing in this interface couples them.
        /// </summary>
        bool IsAutoSelectionWrtRatedCurrent { get; set; }

        bool IsSimulationBasedOnLoadClass { get; set; }

        string NumberOfPoles { get; set; }

        string ServiceFactor { get; set; }

        void ClearMotorTorqueCurve();

        /// <summary>
        /// The x and y values are plotted as given. ShowMarker and showValue switch a point marker
        /// and a value label, and value is the label's text.
        /// </summary>
        void AddDataPointToMotorTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void ClearMotorCurrentCurve();

        void AddDataPointToMotorCurrentCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>
        /// The ActualRated properties are separate from the requested RatedCurrent and RatedPower,
        /// so a request and the chosen motor can differ on screen.
        /// </summary>
        string ActualRatedCurrent { get; set; }

        string ActualRatedPower { get; set; }

        void InitRatedTorque(string unit);

        string ActualRatedTorque { get; set; }

        string ActualRelBreakDownTorque { get; set; }

        string ActualRelPullupTorque { get; set; }

        /// <summary>Call before setting LoadType; the first option stands for "no load".</summary>
        void UpdateLoadTypeOptions(IEnumerable<KeyValuePair<string, string>> values);

        string LoadType { get; set; }

        void InitTorqueAtRatedSpeed(string unit);

        void InitLoadClassList();

        string SelectedLoadClass { get; set; }

        string TorqueAtRatedSpeed { get; set; }

        /// <summary>
        /// Bounds for the TorqueAtRatedSpeed text as numbers, while the field itself stays a
        /// string.
        /// </summary>
        double TorqueAtRatedSpeedUpperLimit { get; set; }

        double TorqueAtRatedSpeedLowerLimit { get; set; }

        bool TorqueAtRatedSpeedFieldEnabled { get; set; }

        void InitMomentOfInertiaLoadShaft(string unit);

        string MomentOfInertia { get; set; }

        bool MomentOfInertiaFieldEnabled { get; set; }

        /// <summary>
        /// Gives a unit together with options, like the supply lists; RelStartingCurrentLimit holds
        /// the chosen key.
        /// </summary>
        void InitRelStartingCurrentLimitList(string unit, IEnumerable<KeyValuePair<string, string>> values);

        string RelStartingCurrentLimit { get; set; }

        /// <summary>Keys are MomentOfInertiaEstimatorType member names.</summary>
        void UpdateMomentOfInertiaEstimatorOptions(IEnumerable<KeyValuePair<string, string>> values);

        string EstimationMethod { get; set; }

        string StartingTime { get; set; }

        /// <summary>
        /// A separate flag beside StartingTime for the kind of start the measured time belongs to.
        /// </summary>
        bool IsDOLStartingType { get; set; }

        bool EstimationMethodFieldEnabled { get; set; }

        /// <summary>
        /// Enabled and Visible are separate, so the section can be shown but not editable.
        /// </summary>
        bool StartingTimeSectionEnabled { get; set; }

        bool StartingTimeSectionVisible { get; set; }

        /// <summary>
        /// Only the load torque has a chart on this tab; it follows the same clear-then-add pattern
        /// as the motor curves.
        /// </summary>
        void ClearLoadTorqueCurve();

        void AddDataPointToLoadTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>Sets the decimal digits (scale) of the field the selector names.</summary>
        void SetTextBoxProperties(Expression<Func<IDataTabControl, string>> selector, bool sign, int scale, Action action, DecimalScaleNumberCalculator calculatorFunction = null);
    }
}
