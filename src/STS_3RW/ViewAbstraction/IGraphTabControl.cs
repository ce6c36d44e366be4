/*
 * Declares the graph tab a presenter drives. Each starting parameter appears as text, mostly
 * paired with a unit setter and, for current, time and voltage, with numeric upper and lower
 * limits. The two charts are rebuilt by clearing them and then adding points series by series. The
 * Set...Enability methods take isDisabled, so true switches an input off.
 */
using System;
using System.Linq.Expressions;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The graph tab: application parameters as texts in shown units, and the torque and current
    /// over speed charts.
    /// </summary>
    public interface IGraphTabControl
    {
        GraphTabPresenter Presenter { get; set; }

        bool IsCurrentLimiting { get; set; }

        string RelStartingCurrent { get; set; }

        /// <summary>
        /// The limits are plain numbers, while the field itself holds text in the shown unit.
        /// </summary>
        double RelStartingCurrentUpperLimit { get; set; }

        double RelStartingCurrentLowerLimit { get; set; }

        string AbsStartingCurrent { get; set; }

        void SetAbsStartingCurrentUnit(string unit);

        /// <summary>Ramp time.</summary>
        string StartingTime { get; set; }

        string RealStartingTime { get; set; }

        double StartingTimeUpperLimit { get; set; }

        double StartingTimeLowerLimit { get; set; }

        void SetStartingTimeUnit(string unit);

        string StartingVoltage { get; set; }

        void SetStartingVoltageUnit(string unit);

        double StartingVoltageUpperLimit { get; set; }

        double StartingVoltageLowerLimit { get; set; }

        void SetRealStartingTimeUnit(string unit);

        string RelStartingTorque { get; set; }

        string AbsStartingTorque { get; set; }

        void SetAbsStartingTorqueUnit(string unit);

        /// <summary>Sets the decimal digits (scale) of the field the selector names.</summary>
        void SetTextBoxProperties(Expression<Func<IGraphTabControl, string>> selector, bool sign, int scale, Action action);

        /// <summary>
        /// Clears the torque chart, which holds the SOST, DOL and load series. Call it before
        /// adding a new set of points, or the new points are added to the old ones.
        /// </summary>
        void ClearTorqueOverSpeedCurve();

        /// <summary>
        /// Value defaults to an empty string, which matches ChartSeriePoint.Value never being null.
        /// </summary>
        void AddDataPointToSeriesSOSTTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToSeriesDOLTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToSeriesLoadTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>
        /// Clears only the current chart, which holds the SOST and DOL series.
        /// </summary>
        void ClearCurrentOverSpeedCurve();

        void AddDataPointToSeriesSOSTCurrentOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToSeriesDOLCurrentOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>
        /// Passing true disables the input and false enables it.
        /// </summary>
        void SetAbsStartingCurrentEnability(bool isDisabled);

        void SetRealStartingTimeEnability(bool isDisabled);

        void SetRelStartingCurrentEnability(bool isDisabled);

        void SetIsCurrentLimitingEnability(bool isDisabled);
    }
}
