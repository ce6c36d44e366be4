/*
 * Backs the defaults part of the data tab with input elements that have no UI of their own: a
 * metric-system switch, lists for temperature, altitude, frequency and voltage, a load type list,
 * automatic motor selection and a reset button. Each of the four environment and supply quantities
 * exists twice, once for SI and once for ASMS. The IsSI switch decides which of each pair every
 * getter, setter and option update touches. Every element's update action calls the matching
 * presenter handler, and the presenter's notifications are raised again from this class.
 * RegisterElements hands all elements to a registry, both unit sets included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    public class DataTabDefaultsControlVirtual : IDataTabDefaultsControl, IVirtualUI
    {
        /// <summary>
        /// Its Value is the IsSI switch: true sends the four paired quantities to the SI elements,
        /// false sends them to the ASMS elements.
        /// </summary>
        private readonly BooleanInputElement isMetricSystemSIElement;
        /// <summary>
        /// SI set. Each element shares its label, tooltip and presenter handler with its ASMS twin
        /// and differs from it only in element name.
        /// </summary>
        private readonly ListInputElement temperatureElementSI;
        private readonly ListInputElement altitudeElementSI;
        private readonly ListInputElement voltageElementSI;
        private readonly ListInputElement frequencyElementSI;
        /// <summary>
        /// ASMS set, used whenever IsSI is false. Its elements keep their own unit, items and value
        /// while the SI set is active.
        /// </summary>
        private readonly ListInputElement temperatureElementASMS;
        private readonly ListInputElement altitudeElementASMS;
        private readonly ListInputElement voltageElementASMS;
        private readonly ListInputElement frequencyElementASMS;
        private readonly ListInputElement loadTypeElement;
        private readonly BooleanInputElement autoSelectionViaRatedCurrentElement;
        /// <summary>
        /// A boolean element that acts as a button. Its update action asks the presenter to reset
        /// to defaults.
        /// </summary>
        private readonly BooleanInputElement resetButtonElement;
        /// <summary>
        /// Backing field for Presenter. It stays null until the setter first runs.
        /// </summary>
        private DataTabDefaultsControlPresenter presenter;

        /// <summary>
        /// Event, which will be thrown in case of error and forwarded via primary presenter
        /// </summary>
        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        /// <summary>
        /// The update-action lambdas read the Presenter property when they fire, not when they are
        /// built, so they reach whichever presenter has been assigned by that time.
        /// </summary>
        public DataTabDefaultsControlVirtual()
        {
            // One builder makes every element. Each cast picks the builder's conversion to the
            // element type it names.
            var builder = new InputElementBuilder();

            resetButtonElement = (BooleanInputElement) builder
                .New("DataDefaults.ResetButton", LocalizationHelper.GetString("ResetDefaultButton_Description"))
                .WithUpdateAction(() => Presenter.ResetToDefaultsClicked());

            isMetricSystemSIElement = (BooleanInputElement)builder
                .New("DataDefaults.MetricSystem", LocalizationHelper.GetString("Metrics_Description"))
                .WithUpdateAction(() => Presenter.MetricSelectionChanged());

            // Temperature, altitude, frequency and voltage use the same presenter handler in both
            // unit sets, so the presenter gets one kind of call whichever set changed.
            temperatureElementSI = (ListInputElement)builder
                .New("DataDefaults.Environment.TemperatureElement.SI", LocalizationHelper.GetString("Temperature_Description"))
                .WithUpdateAction(() => Presenter.TemperatureValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Maximum_Ambient_Temperature_ToolTip"));

            altitudeElementSI = (ListInputElement)builder
                .New("DataDefaults.Environment.AltitudeElement.SI", LocalizationHelper.GetString("Altitude_Description"))
                .WithUpdateAction(() => Presenter.AltitudeValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Site_Altitude_ToolTip"));

            frequencyElementSI = (ListInputElement)builder
                .New("DataDefaults.Supply.FrequencyElement.SI", LocalizationHelper.GetString("Frequency_Description"))
                .WithUpdateAction(() => Presenter.FrequencyValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Frequency_ToolTip"));

            voltageElementSI = (ListInputElement)builder
                .New("DataDefaults.Supply.VoltageElement.SI", LocalizationHelper.GetString("Voltage_Description"))
                .WithUpdateAction(() => Presenter.VoltageValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Reference_Voltage_ToolTip"));

            temperatureElementASMS = (ListInputElement)builder
                .New("DataDefaults.Environment.TemperatureElement.ASMS", LocalizationHelper.GetString("Temperature_Description"))
                .WithUpdateAction(() => Presenter.TemperatureValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Maximum_Ambient_Temperature_ToolTip"));

            altitudeElementASMS = (ListInputElement)builder
                .New("DataDefaults.Environment.AltitudeElement.ASMS", LocalizationHelper.GetString("Altitude_Description"))
                .WithUpdateAction(() => Presenter.AltitudeValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Site_Altitude_ToolTip"));

            frequencyElementASMS = (ListInputElement)builder
                .New("DataDefaults.Supply.FrequencyElement.ASMS", LocalizationHelper.GetString("Frequency_Description"))
                .WithUpdateAction(() => Presenter.FrequencyValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Frequency_ToolTip"));

            voltageElementASMS = (ListInputElement)builder
                .New("DataDefaults.Supply.VoltageElement.ASMS", LocalizationHelper.GetString("Voltage_Description"))
                .WithUpdateAction(() => Presenter.VoltageValueChanged())
                .WithTooltip(LocalizationHelper.GetString("Reference_Voltage_ToolTip"));

            loadTypeElement = (ListInputElement)builder
                .New("DataDefaults.Load.LoadTypeElement", LocalizationHelper.GetString("DataTabLoadType_Description"))
                .WithUpdateAction(() => Presenter.SelectedLoadChanged())
                .WithTooltip(LocalizationHelper.GetString("Load_Curve_Type_ToolTip"));

            autoSelectionViaRatedCurrentElement = (BooleanInputElement)builder
                .New("DataDefaults.Motor.AutoSelectionViaRatedCurrent", LocalizationHelper.GetString("AutomaticMotorSelection_Description"))
                .WithUpdateAction(() => Presenter.MotorSelectionTypeChanged());
        }

        public DataTabDefaultsControlPresenter Presenter
        {
            get => presenter;
            // Unsubscribes the previous presenter before subscribing the new one. Swapping
            // presenters therefore leaves a single forwarder, and each notification is raised
            // once.
            set
            {
                if (presenter != null)
                {
                    presenter.NotificationRaised -= PresenterOnNotificationRaised;
                }

                presenter = value;
                presenter.NotificationRaised += PresenterOnNotificationRaised;
            }
        }

        /// <summary>
        /// Raises the event again with the original sender, so listeners see the presenter rather
        /// than this control as the source. With no subscribers, nothing happens.
        /// </summary>
        private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            NotificationRaised?.Invoke(sender, args);
        }

        /// <summary>
        /// Writes the unit and items into the SI or ASMS element, chosen by IsSI at call time, so
        /// IsSI has to be set before options are loaded. The other set keeps its old unit and
        /// items. ToList copies the sequence into a new list that the element keeps.
        /// </summary>
        public void UpdateTemperatureOptions(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            if (IsSI)
            {
                temperatureElementSI.Unit = unit;
                temperatureElementSI.Items = values.ToList();
            }
            else
            {
                temperatureElementASMS.Unit = unit;
                temperatureElementASMS.Items = values.ToList();
            }
        }

        /// <summary>
        /// Uses the same IsSI routing as the temperature options. Only the active altitude element
        /// changes.
        /// </summary>
        public void UpdateAltitudeOptions(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            if (IsSI)
            {
                altitudeElementSI.Unit = unit;
                altitudeElementSI.Items = values.ToList();
            }
            else
            {
                altitudeElementASMS.Unit = unit;
                altitudeElementASMS.Items = values.ToList();
            }
        }

        /// <summary>
        /// Uses the same IsSI routing. Loading frequency options while IsSI is false leaves the SI
        /// frequency list untouched.
        /// </summary>
        public void UpdateFrequencyOptions(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            if (IsSI)
            {
                frequencyElementSI.Unit = unit;
                frequencyElementSI.Items = values.ToList();
            }
            else
            {
                frequencyElementASMS.Unit = unit;
                frequencyElementASMS.Items = values.ToList();
            }
        }

        /// <summary>
        /// Uses the same IsSI routing. Only the voltage element of the active unit set receives the
        /// unit and items.
        /// </summary>
        public void UpdateVoltageOptions(string unit, IEnumerable<KeyValuePair<string, string>> values)
        {
            if (IsSI)
            {
                voltageElementSI.Unit = unit;
                voltageElementSI.Items = values.ToList();
            }
            else
            {
                voltageElementASMS.Unit = unit;
                voltageElementASMS.Items = values.ToList();
            }
        }

        /// <summary>
        /// Load type has one element for both unit systems, so there is no IsSI check.
        /// </summary>
        public void UpdateLoadTypeOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            loadTypeElement.Items = values.ToList();
        }

        /// <summary>
        /// Reads and writes the element picked by IsSI. Example: with IsSI false, setting
        /// Temperature to "40" changes only the ASMS element. After IsSI is switched to true, the
        /// getter returns the SI element's own value, not "40".
        /// </summary>
        public string Temperature
        {
            get
            {
                return IsSI ?
                    temperatureElementSI.Value :
                    temperatureElementASMS.Value;
            }
            set
            {
                if (IsSI)
                {
                    temperatureElementSI.Value = value;
                }
                else
                {
                    temperatureElementASMS.Value = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pairing as Temperature. Altitude values written in one unit system are
        /// not carried over to the other.
        /// </summary>
        public string Altitude
        {
            get
            {
                return IsSI ?
                    altitudeElementSI.Value :
                    altitudeElementASMS.Value;
            }
            set
            {
                if (IsSI)
                {
                    altitudeElementSI.Value = value;
                }
                else
                {
                    altitudeElementASMS.Value = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pairing as Temperature, choosing between the SI and ASMS frequency
        /// elements.
        /// </summary>
        public string Frequency
        {
            get
            {
                return IsSI ?
                    frequencyElementSI.Value :
                    frequencyElementASMS.Value;
            }
            set
            {
                if (IsSI)
                {
                    frequencyElementSI.Value = value;
                }
                else
                {
                    frequencyElementASMS.Value = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pairing as Temperature, choosing between the SI and ASMS voltage
        /// elements.
        /// </summary>
        public string Voltage
        {
            get
            {
                return IsSI ?
                    voltageElementSI.Value :
                    voltageElementASMS.Value;
            }
            set
            {
                if (IsSI)
                {
                    voltageElementSI.Value = value;
                }
                else
                {
                    voltageElementASMS.Value = value;
                }
            }
        }

        public string LoadType
        {
            get => loadTypeElement.Value;
            set => loadTypeElement.Value = value;
        }

        public bool IsRatedCurrentSelection
        {
            get => autoSelectionViaRatedCurrentElement.Value;
            set => autoSelectionViaRatedCurrentElement.Value = value;
        }

        /// <summary>
        /// Flipping this switches every paired getter, setter and option update to the other unit
        /// set at once. The inactive set's elements keep their contents and are not cleared.
        /// </summary>
        public bool IsSI
        {
            get => isMetricSystemSIElement.Value;
            set => isMetricSystemSIElement.Value = value;
        }

        /// <summary>
        /// Registers all twelve elements, including the inactive unit set, so both sets are in the
        /// registry whatever IsSI is. ArgumentHelper checks registry before any registration.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);

            registry.RegisterInputElement(isMetricSystemSIElement);
            registry.RegisterInputElement(temperatureElementSI);
            registry.RegisterInputElement(altitudeElementSI);
            registry.RegisterInputElement(voltageElementSI);
            registry.RegisterInputElement(frequencyElementSI);

            registry.RegisterInputElement(temperatureElementASMS);
            registry.RegisterInputElement(altitudeElementASMS);
            registry.RegisterInputElement(voltageElementASMS);
            registry.RegisterInputElement(frequencyElementASMS);

            registry.RegisterInputElement(loadTypeElement);
            registry.RegisterInputElement(autoSelectionViaRatedCurrentElement);
            registry.RegisterInputElement(resetButtonElement);
        }

        /// <summary>
        /// Set from outside. Nothing in this class reads it or FileDialogService.
        /// </summary>
        public ConfirmationElement ConfirmationElement { get; set; }

        public IFileDialogService FileDialogService { get; set; }
    }
}
