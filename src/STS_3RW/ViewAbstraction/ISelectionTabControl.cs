/*
 * Describes the view side of the soft-starter selection tab as its presenter drives it. The
 * presenter pushes starter rows, option lists, limits and notices into the view and reads the
 * user's entries back through string properties. Numeric entries such as starts per hour travel as
 * text, with their bounds held in separate double properties. The soft-start cycle chart is drawn
 * by clearing it and then feeding points and labels phase by phase.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The soft-starter selection tab.
    /// </summary>
    public interface ISelectionTabControl
    {
        SelectionTabPresenter Presenter { get; set; }

        void InsertUnitIntoRatedCurrentHeader(string ratedCurrentUnitValue = "");

        /// <summary>
        /// Takes ViewSoftStarter rows, which already hold display-ready values such as the thermal
        /// load rounded up to whole percent.
        /// </summary>
        void SetList(IEnumerable<ViewSoftStarter> starters);

        /// <summary>
        /// Kept as text; its lower and upper bounds are the two double properties that follow.
        /// </summary>
        string MinimumStartsPerHour { get; set; }

        double MinimumStartsPerHourUpperLimit { get; set; }

        double MinimumStartsPerHourLowerLimit { get; set; }

        string OnPeriod { get; set; }

        double OnPeriodUpperLimit { get; set; }

        double OnPeriodLowerLimit { get; set; }

        bool StartingProfileEnabled { get; set; }

        void DisableStartCharacteristicFields();

        void EnableStartCharacteristicFields();

        bool LoadingElement { get; set; }

        bool IsSelectedSoftStarterInsideDeltaElement { get; set; }

        void ShowAdditionalParametersNotice();

        void HideAdditionalParametersNotice();

        void ActiveFilterCount(string count);

        void SetMaxCurrentValue(string current);

        void SetExpectedMinimumRelStartingCurrentLimit(string value);

        /// <summary>
        /// The selector is an expression naming one of this interface's string properties, which
        /// identifies the text box meant; the sign flag, the scale and the action travel with it.
        /// </summary>
        void SetTextBoxProperties(Expression<Func<ISelectionTabControl, string>> selector, bool sign, int scale, Action action);

        /// <summary>Updates the section headers for the chosen safety level (enum name).</summary>
        void UpdateSubHeaders(string safetyLevel);

        /// <summary>The model id of the starter the user picked (empty = none).</summary>
        string SelectedStarterId { get; set; }

        void UpdateArticleNumbersOptions_old(IEnumerable<KeyValuePair<string, string>> values);

        void UpdateArticleNumbersOptions_new(IEnumerable<KeyValuePair<string, string>> values);

        void UpdateArticleNumbersOptionDetails_new(IEnumerable<KeyValuePair<string, string>> details);

        /// <summary>
        /// The bool tells the view whether this coordination type's details are enabled; type 2
        /// below takes the same shape.
        /// </summary>
        void UpdateFeederComponentsCoordinationType1Details(IEnumerable<KeyValuePair<string, string>> feederComponentsDetails, bool isEnabled);

        void UpdateFeederComponentsCoordinationType2Details(IEnumerable<KeyValuePair<string, string>> feederComponentsDetails, bool isEnabled);

        void UpdateProtectionOptionsElementDetails(IEnumerable<KeyValuePair<string, string>> feederComponentsDetails);

        void UpdateContactorsListDetails(IEnumerable<KeyValuePair<string, string>> contactorsDetails, bool isContactorMandatory);

        string ArticleNumber_old { get; set; }

        void UpdateControlSupplyVoltageOptions(IEnumerable<KeyValuePair<string, string>> values);

        string ControlSupplyVoltage { get; set; }

        void UpdateTypeOfTerminalsOptions(IEnumerable<KeyValuePair<string, string>> values);

        string TerminalsType { get; set; }

        void UpdateMainSupplyVoltageOptions(IEnumerable<KeyValuePair<string, string>> values);

        string MainSupplyVoltage { get; set; }

        string FinalMLFB { get; set; }

        void EnableOrder();

        void DisableOrder();

        void EnableSoftStartCycleCurve();

        void DisableSoftStartCycleCurve();

        /// <summary>
        /// Clearing the curve and clearing its labels are separate calls, so a redraw that replaces
        /// both needs both.
        /// </summary>
        void ClearSoftStartCycleCurve();

        void ClearSoftStartCycleCurveLabels();

        /// <summary>
        /// Each AddDataPoint method takes the arguments of ViewMotor.GenerateTorqueCurve's
        /// callback: x, y, whether to show a marker, whether to show a value label, and the label
        /// text, which defaults to empty.
        /// </summary>
        void AddDataPointToFirstStartingPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToOperationalPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToStoppingPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToOffPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToOnPeriodPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        void AddDataPointToSecondStartingPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "");

        /// <summary>
        /// The phase labels take already formatted time text, not numbers.
        /// </summary>
        void SetSoftStartCycleStartingPhaseLabel(string startingTime);

        void SetSoftStartCycleOperationalPhaseLabel(string operationalTime);

        void SetSoftStartCycleStoppingPhaseLabel(string stoppingTime);

        void SetSoftStartCycleOffPhaseLabel(string offTime);
    }
}
