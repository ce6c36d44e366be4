/*
 * Backs the graph tab with input elements that have no UI of their own: starting parameters for
 * current, torque, time and voltage, read-only texts, and two charts plotted against speed. Each
 * editable element calls its presenter handler through its update action. The section header, the
 * two text elements and both charts are read-only. Some value setters also write a second element:
 * RelStartingCurrent fills the current-limiting text, and StartingVoltage fills the voltage ramp
 * text. The presenter feeds each chart by clearing it and adding points series by series. Its
 * notifications are raised again here, and RegisterElements hands every element to a registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Helpers;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    public class GraphTabControlVirtual : IGraphTabControl, IVirtualUI
    {
        /// <summary>
        /// Backing field for Presenter. It stays null until the setter first runs.
        /// </summary>
        private GraphTabPresenter presenter;
        private readonly TextInputElement sectionHeaderElement;
        private readonly BooleanInputElement isCurrentLimitingElement;
        private readonly NumericInputElement relStartingCurrentElement;
        private readonly NumericInputElement absStartingCurrentElement;
        private readonly NumericInputElement relStartingTorqueElement;
        private readonly NumericInputElement absStartingTorqueElement;
        private readonly NumericInputElement startingTimeElement;
        private readonly NumericInputElement startingVoltageElement;
        private readonly NumericInputElement realStartingTimeElement;
        private readonly TextInputElement voltageRampTextElement;
        private readonly TextInputElement currentLimitingTextElement;
        private readonly ChartElement torqueOverSpeedChartElement;
        private readonly ChartElement currentOverSpeedChartElement;

        public GraphTabPresenter Presenter
        {
            get => presenter;

            set
            {
                // Unsubscribes the old presenter before subscribing the new one, so each
                // notification is forwarded once after a swap.
                if (presenter != null)
                {
                    presenter.NotificationRaised -= PresenterOnNotificationRaised;
                }

                presenter = value;
                presenter.NotificationRaised += PresenterOnNotificationRaised;
            }
        }

        private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            // Keeps the presenter as sender. With no subscribers, nothing is raised.
            NotificationRaised?.Invoke(sender, args);
        }

        /// <summary>
        /// Event, which will be thrown in case of error and forwarded via primary presenter
        /// </summary>
        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        public GraphTabControlVirtual()
        {
            var builder = new InputElementBuilder();

            // Read-only header that carries only a label and has no update action.
            sectionHeaderElement = (TextInputElement)builder
                .New("GraphTab.SectionHeader", LocalizationHelper.GetString("GraphTab_ApplicationParameters_Description"))
                .Readonly();

            // The update lambdas read Presenter when they fire, so they reach the presenter
            // assigned by then.
            isCurrentLimitingElement = (BooleanInputElement)builder
                .New("GraphTab.IsCurrentLimiting", LocalizationHelper.GetString("GraphTab_StartWithCurrentLimiting_Text"))
                .WithUpdateAction(() => Presenter.CurrentLimitingChecked())
                .WithTooltip(LocalizationHelper.GetString("Start_With_Current_Limiting_ToolTip"));

            relStartingCurrentElement = (NumericInputElement)builder
                .New("GraphTab.RelStartingCurrent", LocalizationHelper.GetString("ApplicationParameters_RelativeStartingCurrent_Description"))
                .WithUpdateAction(() => Presenter.RelativeStartingCurrentValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Relative_Starting_Current_ToolTip"));

            absStartingCurrentElement = (NumericInputElement)builder
                .New("GraphTab.AbsStartingCurrent", LocalizationHelper.GetString("ApplicationParameters_AbsoluteStartingCurrent_Description"))
                .WithUpdateAction(() => Presenter.AbsoluteStartingCurrentValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Absolute_Starting_Current_ToolTip"));

            relStartingTorqueElement = (NumericInputElement)builder
                .New("GraphTab.RelStartingTorque", LocalizationHelper.GetString("ApplicationParameters_RelativeStartingTorque_Description"))
                .WithUpdateAction(() => Presenter.RelativeStartingTorqueValueChanged());

            absStartingTorqueElement = (NumericInputElement)builder
                .New("GraphTab.AbsStartingTorque", LocalizationHelper.GetString("ApplicationParameters_AbsoluteStartingTorque_Description"))
                .WithUpdateAction(() => Presenter.AbsoluteStartingTorqueValueChanged());

            startingTimeElement = (NumericInputElement)builder
                .New("GraphTab.StartingTime", LocalizationHelper.GetString("ApplicationParameters_StartingTime_Description"))
                .WithUpdateAction(() => Presenter.StartingTimeValueChanged()).
                WithTooltip(LocalizationHelper.GetString("Starting_Time_ToolTip"));

            // The only element given a unit at build time. The other numeric elements get theirs
            // from the Set...Unit methods, and SetRealStartingTimeUnit can replace this one.
            realStartingTimeElement = (NumericInputElement)builder
                .New("GraphTab.RealStartingTime", LocalizationHelper.GetString("ApplicationParameters_RealStartingTime_Description"))
                .WithUnit(LocalizationHelper.GetString("Time_AxisTitle"))
                .WithUpdateAction(() => Presenter.RealStartingTimeValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Real_Starting_Time_ToolTip"));

            startingVoltageElement = (NumericInputElement)builder
                .New("GraphTab.StartingVoltage", LocalizationHelper.GetString("ApplicationParameters_StartingVoltage_Description"))
                .WithUpdateAction(() => Presenter.StartingVoltageValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Starting_Voltage_ToolTip"));

            // The RelStartingCurrent setter uses this element's DisplayText as a format string.
            currentLimitingTextElement = (TextInputElement)builder
                .New("GraphTab.CurrentLimitingText", LocalizationHelper.GetString("ApplicationParameters_CurrentLimiting_Description"))
                .Readonly();

            // Shares the starting-voltage label. The StartingVoltage setter copies each new value
            // into it.
            voltageRampTextElement = (TextInputElement)builder
                .New("GraphTab.VoltageRampText", LocalizationHelper.GetString("ApplicationParameters_StartingVoltage_Description"))
                .Readonly();

            // Three series whose indices follow the legend order: 0 is SOST, 1 is DOL and 2 is
            // load torque. The three torque AddDataPoint methods rely on this order.
            torqueOverSpeedChartElement = (ChartElement)builder
                .New("GraphTab.TorqueChart", LocalizationHelper.GetString("GraphTab_TorqueOverSpeed_ChartTitle"))
                .WithSeriesCount(3)
                .WithTooltip(LocalizationHelper.GetString("Load_Torque_Curve_ToolTip"))
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Torque_AxisTitle"))
                .WithLegends(new List<Legend>
                {
                    LocalizationHelper.GetString("GraphTab_SOSTTorqueOverSpeed_LegendText"),
                    LocalizationHelper.GetString("GraphTab_DOLTorqueOverSpeed_LegendText"),
                    LocalizationHelper.GetString("GraphTab_LoadTorqueOverSpeed_LegendText")
                })
                .Readonly();

            // Two series in legend order: 0 is SOST and 1 is DOL, matching the two current
            // AddDataPoint methods.
            currentOverSpeedChartElement = (ChartElement)builder
                .New("GraphTab.CurrentChart", LocalizationHelper.GetString("GraphTab_CurrentOverSpeed_ChartTitle"))
                .WithSeriesCount(2)
                .WithTooltip(LocalizationHelper.GetString("Load_Torque_Curve_ToolTip"))
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Current_AxisTitle"))
                .WithLegends(new List<Legend>
                {
                    LocalizationHelper.GetString("GraphTab_SOSTCurrentOverSpeed_LegendText"),
                    LocalizationHelper.GetString("GraphTab_DOLCurrentOverSpeed_LegendText")
                })
                .Readonly();
        }

        public bool IsCurrentLimiting
        {
            get => isCurrentLimitingElement.Value;
            set => isCurrentLimitingElement.Value = value;
        }

        public string RelStartingCurrent
        {
            get => relStartingCurrentElement.Value;
            set
            {
                // DisplayText is the composite format string, and value fills its {0}. For
                // example, DisplayText "Limit {0}" with value "4.5" gives "Limit 4.5". The text is
                // written before the numeric element. If DisplayText has unbalanced braces,
                // string.Format throws before either element changes.
                currentLimitingTextElement.Value = string.Format(currentLimitingTextElement.DisplayText, value);
                relStartingCurrentElement.Value = value;
            }
        }

        /// <summary>
        /// The limits live on the element as MaximumValue and MinimumValue. This class does no
        /// range check of its own.
        /// </summary>
        public double RelStartingCurrentUpperLimit
        {
            get => relStartingCurrentElement.MaximumValue;
            set => relStartingCurrentElement.MaximumValue = value;
        }

        public double RelStartingCurrentLowerLimit
        {
            get => relStartingCurrentElement.MinimumValue;
            set => relStartingCurrentElement.MinimumValue = value;
        }

        public string AbsStartingCurrent
        {
            get => absStartingCurrentElement.Value;
            set => absStartingCurrentElement.Value = value;
        }

        /// <summary>
        /// Sets only the unit shown with the element. The value string is left unchanged.
        /// </summary>
        public void SetAbsStartingCurrentUnit(string unit)
        {
            absStartingCurrentElement.Unit = unit;
        }

        public string StartingTime
        {
            get => startingTimeElement.Value;
            set => startingTimeElement.Value = value;
        }

        public string RealStartingTime
        {
            get => realStartingTimeElement.Value;
            set => realStartingTimeElement.Value = value;
        }

        /// <summary>
        /// Like the relative starting current limits, these pass straight through to the element.
        /// </summary>
        public double StartingTimeUpperLimit
        {
            get => startingTimeElement.MaximumValue;
            set => startingTimeElement.MaximumValue = value;
        }

        public double StartingTimeLowerLimit
        {
            get => startingTimeElement.MinimumValue;
            set => startingTimeElement.MinimumValue = value;
        }

        public void SetStartingTimeUnit(string unit)
        {
            startingTimeElement.Unit = unit;
        }

        public string StartingVoltage
        {
            get => startingVoltageElement.Value;
            // The voltage ramp text shows the starting voltage under its label.
            set
            {
                startingVoltageElement.Value = value;
                voltageRampTextElement.Value = value;
            }
        }

        public void SetStartingVoltageUnit(string unit)
        {
            startingVoltageElement.Unit = unit;
        }

        /// <summary>
        /// Pass straight through to the starting voltage element. The voltage ramp text gets no
        /// limits.
        /// </summary>
        public double StartingVoltageUpperLimit
        {
            get => startingVoltageElement.MaximumValue;
            set => startingVoltageElement.MaximumValue = value;
        }

        public double StartingVoltageLowerLimit
        {
            get => startingVoltageElement.MinimumValue;
            set => startingVoltageElement.MinimumValue = value;
        }

        public void SetRealStartingTimeUnit(string unit)
        {
            realStartingTimeElement.Unit = unit;
        }

        public string RelStartingTorque
        {
            get => relStartingTorqueElement.Value;
            set => relStartingTorqueElement.Value = value;
        }

        public string AbsStartingTorque
        {
            get => absStartingTorqueElement.Value;
            set => absStartingTorqueElement.Value = value;
        }

        public void SetAbsStartingTorqueUnit(string unit)
        {
            absStartingTorqueElement.Unit = unit;
        }

        /// <summary>
        /// Sets AllowedDecimalDigits to scale on the numeric element that belongs to the property
        /// named by selector.
        /// </summary>
        public void SetTextBoxProperties(Expression<Func<IGraphTabControl, string>> selector, bool sign, int scale, Action action)
        {
            ArgumentHelper.IsArgumentNull(selector);

            // The name comes from the expression text. For example, x => x.StartingTime becomes
            // "x=>x.StartingTime" once spaces are removed, and the last dot-separated piece is
            // "StartingTime". A name that matches no case changes nothing.
            var elementName = selector.ToString().Replace(" ", "").Split('.').Last();

            switch (elementName)
            {
                case nameof(RelStartingTorque):
                    relStartingTorqueElement.AllowedDecimalDigits = scale;
                    break;
                case nameof(AbsStartingTorque):
                    absStartingTorqueElement.AllowedDecimalDigits = scale;
                    break;
                case nameof(StartingVoltage):
                    startingVoltageElement.AllowedDecimalDigits = scale;
                    break;
                case nameof(StartingTime):
                    startingTimeElement.AllowedDecimalDigits = scale;
                    break;
                case nameof(RelStartingCurrent):
                    relStartingCurrentElement.AllowedDecimalDigits = scale;
                    break;
                case nameof(AbsStartingCurrent):
                    absStartingCurrentElement.AllowedDecimalDigits = scale;
                    break;
                case nameof(RealStartingTime):
                    realStartingTimeElement.AllowedDecimalDigits = scale;
                    break;
            }
        }

        /// <summary>
        /// Clears the torque chart through ClearAndStart before its three series are filled again
        /// point by point.
        /// </summary>
        public void ClearTorqueOverSpeedCurve()
        {
            torqueOverSpeedChartElement.ClearAndStart();
        }

        /// <summary>
        /// Index 0 is the SOST torque series. The value and show flags pass straight to the chart,
        /// and value defaults to empty.
        /// </summary>
        public void AddDataPointToSeriesSOSTTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            torqueOverSpeedChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Index 1 is the DOL torque series.
        /// </summary>
        public void AddDataPointToSeriesDOLTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            torqueOverSpeedChartElement.AddDataPointToSeries(1, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Index 2 is the load torque series, the last of the three declared in the constructor.
        /// </summary>
        public void AddDataPointToSeriesLoadTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            torqueOverSpeedChartElement.AddDataPointToSeries(2, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Clears the current chart, which has its own series separate from the torque chart.
        /// </summary>
        public void ClearCurrentOverSpeedCurve()
        {
            currentOverSpeedChartElement.ClearAndStart();
        }

        /// <summary>
        /// Index 0 is the SOST current series.
        /// </summary>
        public void AddDataPointToSeriesSOSTCurrentOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            currentOverSpeedChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Index 1 is the DOL current series, the last of the two declared in the constructor.
        /// </summary>
        public void AddDataPointToSeriesDOLCurrentOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            currentOverSpeedChartElement.AddDataPointToSeries(1, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// The argument is inverted: isDisabled true sets IsEnabled false. For example,
        /// SetAbsStartingCurrentEnability(true) disables the absolute starting current.
        /// </summary>
        public void SetAbsStartingCurrentEnability(bool isDisabled)
        {
            absStartingCurrentElement.IsEnabled = !isDisabled;
        }

        /// <summary>
        /// Inverted in the same way. Passing false enables the real starting time.
        /// </summary>
        public void SetRealStartingTimeEnability(bool isDisabled)
        {
            realStartingTimeElement.IsEnabled = !isDisabled;
        }

        /// <summary>
        /// Inverted in the same way, for the relative starting current.
        /// </summary>
        public void SetRelStartingCurrentEnability(bool isDisabled)
        {
            relStartingCurrentElement.IsEnabled = !isDisabled;
        }

        /// <summary>
        /// Inverted in the same way, for the current-limiting switch.
        /// </summary>
        public void SetIsCurrentLimitingEnability(bool isDisabled)
        {
            isCurrentLimitingElement.IsEnabled = !isDisabled;
        }

        /// <summary>
        /// Registers all thirteen elements, including the read-only texts and both charts, in an
        /// order that differs from the field order. ArgumentHelper checks registry first.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);

            registry.RegisterInputElement(sectionHeaderElement);
            registry.RegisterInputElement(isCurrentLimitingElement);
            registry.RegisterInputElement(startingTimeElement);
            registry.RegisterInputElement(startingVoltageElement);
            registry.RegisterInputElement(relStartingCurrentElement);
            registry.RegisterInputElement(absStartingCurrentElement);
            registry.RegisterInputElement(absStartingTorqueElement);
            registry.RegisterInputElement(relStartingTorqueElement);
            registry.RegisterInputElement(realStartingTimeElement);
            registry.RegisterInputElement(currentLimitingTextElement);
            registry.RegisterInputElement(voltageRampTextElement);
            registry.RegisterInputElement(torqueOverSpeedChartElement);
            registry.RegisterInputElement(currentOverSpeedChartElement);
        }

        /// <summary>
        /// Set from outside. This class does not read it or FileDialogService.
        /// </summary>
        public ConfirmationElement ConfirmationElement { get; set; }

        public IFileDialogService FileDialogService { get; set; }
    }
}
