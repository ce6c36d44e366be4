using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the additional functions form. The form edits a copy of the filterer's
    /// functions; OK publishes them (AdditionalFunctionsSelected), Cancel puts the previous ones
    /// back. ApplyRules keeps the options that depend on each other consistent.
    /// </summary>
    public class AdditionalFunctionsFormPresenter : PresenterBase
    {
        /// <summary>Ramp-down time in s set when a stopping mode other than coasting is chosen
        /// without a valid time.</summary>
        public const double DefaultRampDownTime = 10;

        private const double MaxRampDownTime = 360;
        private const int RampDownTimeDecimals = 1;

        private static readonly List<KeyValuePair<string, string>> DisplayConnectionCables = new[] { "1.0", "2.5", "5.0" }
            .Select(length => new KeyValuePair<string, string>(length, length + " m"))
            .ToList();

        // The bool options have the same names on the form and on AdditionalFunctions.
        private static readonly PropertyInfo[] BoolOptions = typeof(IAdditionalFunctionsForm).GetProperties()
            .Where(p => p.PropertyType == typeof(bool))
            .ToArray();

        private readonly IAdditionalFunctionsForm view;
        private readonly List<KeyValuePair<string, string>> stoppingModes;
        private AdditionalFunctions previous = new AdditionalFunctions();
        private bool isSimulationBasedOnLoadClass;

        /// <remarks>The form runs no commands; the controller is taken like every form presenter's.</remarks>
        public AdditionalFunctionsFormPresenter(IAdditionalFunctionsForm view, IApplicationController controller)
        {
            this.view = view;
            // The view builds its elements here.
            view.Presenter = this;

            // Declaration order puts the DC braking modes last, as UpdateStoppingModeItems needs.
            stoppingModes = Options.Of<StoppingMode>().ToList();
            view.InitStoppingMode(stoppingModes);
            view.InitSafetyLevel(Options.Of<SafetyLevel>().ToList());
            view.InitDisplayConnectionCable(DisplayConnectionCables.ToList());
            view.InitCommunicationModule(CommunicationModuleItems(Enumerable.Empty<string>()));
            view.SetTextBoxProperties(f => f.RampDownTime, false, RampDownTimeDecimals, RampDownTimeValueChanged);
            view.SetRampDownUnit(UnitConverter.Unit(Quantity.Time, MetricSystem.SI));
            Show(previous);
        }

        public string RampDownTime_Description => LocalizationHelper.GetString("RampDownTime_Description");

        public bool IsOpen { get; private set; }

        /// <summary>
        /// OK or Cancel close the form later. Motor overload protection can only be chosen when the
        /// simulation is based on a load class, which is the trip class of that protection.
        /// </summary>
        public void Open(AdditionalFunctions current, bool isSimulationBasedOnLoadClass, IEnumerable<string> communicationModules)
        {
            previous = current.Clone();
            this.isSimulationBasedOnLoadClass = isSimulationBasedOnLoadClass;

            view.InitCommunicationModule(CommunicationModuleItems(communicationModules));
            Show(previous);
            if (!IsOpen)
            {
                IsOpen = true;
                _ = view.Run();
            }
        }

        /// <summary>An invalid ramp-down time keeps the form open.</summary>
        public void OkButtonClicked()
        {
            if (NeedsRampDownTime(view.StoppingMode) && !CheckRampDownTime())
            {
                // The click marked the form closed; it is shown again.
                if (IsOpen)
                {
                    _ = view.Run();
                }

                return;
            }

            EventAggregator.Instance.Publish(new AdditionalFunctionsSelected(ReadFromView()));
            Close();
        }

        public void CancelButtonClicked()
        {
            Show(previous);
            Close();
        }

        /// <summary>Shows the choice a reset of the additional functions gives; OK publishes it.</summary>
        public void ResetButtonClicked() => Show(new AdditionalFunctions { MotorOverloadProtection = isSimulationBasedOnLoadClass });

        public void ConfigurationChanged() => ApplyRules();

        // Soft torque belongs to other devices than torque control, breakaway torque, motor
        // heating and slow speed mode; ApplyRules drops it when one of those is chosen.
        public void TorqueControlConfigurationChanged() => ApplyRules();

        public void BreakawayTorqueConfigurationChanged() => ApplyRules();

        public void SoftTorqueConfigurationChanged()
        {
            if (view.SoftTorque)
            {
                view.TorqueControl = false;
                view.BreakawayTorque = false;
                view.MotorHeating = false;
                view.SlowSpeedMode = false;
            }
        }

        // Switching a protection off also drops the ATEX variants that certify it.
        public void MotorOverloadProtectionChanged()
        {
            if (!view.MotorOverloadProtection)
            {
                SetAtexVariant(false, view.AtexCertificationWithThermistorMotorProtection, false);
            }
        }

        public void ThermistorMotorProtectionChanged()
        {
            if (!view.ThermistorMotorProtection)
            {
                SetAtexVariant(view.AtexCertificationWithMotorOverloadProtection, false, false);
            }
        }

        /// <summary>Pump cleaning runs its own pump stop (see ApplyRules), which needs a ramp-down time.</summary>
        public void PumpCleaningOptionChanged()
        {
            if (view.PumpCleaning)
            {
                EnsureRampDownTime();
            }
        }

        public void StoppingModeChanged()
        {
            if (NeedsRampDownTime(view.StoppingMode))
            {
                EnsureRampDownTime();
            }

            ApplyRules();
        }

        public void RampDownTimeValueChanged()
        {
            if (CheckRampDownTime())
            {
                ClearNotification();
            }
        }

        public void CommunicationModuleChanged() => ApplyRules();

        /// <summary>A safety level needs the safety functionality; Without drops it.</summary>
        public void SafetyLevelChanged()
        {
            view.SafetyFunctionality = SelectedSafetyLevel() != SafetyLevel.Without;

            ApplyRules();
        }

        /// <summary>The safety functionality needs a safety level.</summary>
        public void SafetyFunctionalityActivated()
        {
            if (view.SafetyFunctionality && SelectedSafetyLevel() == SafetyLevel.Without)
            {
                view.SafetyLevel = Enum.GetValues<SafetyLevel>().First(l => l != SafetyLevel.Without).ToString();
            }

            ApplyRules();
        }

        /// <summary>
        /// ATEX is always one of its variants (with motor overload, thermistor or complete motor
        /// protection): switching it on picks the variant that fits the chosen protections.
        /// </summary>
        public void ATEXOptionChanged()
        {
            if (!view.ATEXCertification)
            {
                SetAtexVariant(false, false, false);
            }
            else if (!HasAtexVariant())
            {
                var overload = isSimulationBasedOnLoadClass && view.MotorOverloadProtection;
                var thermistor = view.ThermistorMotorProtection;
                SetAtexVariant(overload && !thermistor, !overload, overload && thermistor);
            }
        }

        public void IntegratedDisplayOptionChanged() => ApplyRules();

        public void ExternalDisplayOptionChanged() => ApplyRules();

        public void WebServerChanged() => ServerOptionChanged();

        public void OpcUaServerChanged() => ServerOptionChanged();

        // The view re-applies the rules after each variant, which sets ATEXCertification.
        public void AtexCertificationWithMotorOverloadProtectionChanged()
        {
            if (view.AtexCertificationWithMotorOverloadProtection)
            {
                SetAtexVariant(true, false, false);
            }
        }

        public void AtexCertificationWithThermistorMotorProtectionChanged()
        {
            if (view.AtexCertificationWithThermistorMotorProtection)
            {
                SetAtexVariant(false, true, false);
            }
        }

        public void AtexCertificationWithCompleteMotorProtectionChanged()
        {
            if (view.AtexCertificationWithCompleteMotorProtection)
            {
                SetAtexVariant(false, false, true);
            }
        }

        private void ApplyRules()
        {
            // A chosen ATEX variant switches on the protections it certifies and keeps them on.
            if (!isSimulationBasedOnLoadClass)
            {
                view.MotorOverloadProtection = false;
                SetAtexVariant(false, view.AtexCertificationWithThermistorMotorProtection, false);
            }

            var overloadVariant = view.AtexCertificationWithMotorOverloadProtection || view.AtexCertificationWithCompleteMotorProtection;
            if (overloadVariant)
            {
                view.MotorOverloadProtection = true;
            }

            if (view.AtexCertificationWithThermistorMotorProtection || view.AtexCertificationWithCompleteMotorProtection)
            {
                view.ThermistorMotorProtection = true;
            }

            view.ATEXCertification = HasAtexVariant();
            view.SetAtexCertWithMotorOverLoadProtectionEnability(isSimulationBasedOnLoadClass);
            SetEnabled(isSimulationBasedOnLoadClass && !overloadVariant, view.EnableMotorOverloadProtection, view.DisableMotorOverloadProtection);

            var torqueControlled = view.TorqueControl || view.BreakawayTorque || view.MotorHeating || view.SlowSpeedMode;
            if (torqueControlled)
            {
                view.SoftTorque = false;
            }

            SetEnabled(!view.SoftTorque, view.EnableTorqueControl, view.DisableTorqueControl);
            SetEnabled(!view.SoftTorque, view.EnableBreakawayTorque, view.DisableBreakawayTorque);
            SetEnabled(!view.SoftTorque, view.EnableMotorHeating, view.DisableMotorHeating);
            SetEnabled(!view.SoftTorque, view.EnableSlowSpeedMode, view.DisableSlowSpeedMode);
            SetEnabled(!torqueControlled, view.EnableSoftTorque, view.DisableSoftTorque);

            if (!view.SafetyFunctionality)
            {
                view.SafetyLevel = SafetyLevel.Without.ToString();
            }

            SetEnabled(view.SafetyFunctionality, view.EnableSafetyLevelDisplay, view.DisableSafetyLevelDisplay);

            // Fail-safe operation offers no DC braking; pump cleaning fixes the mode to pump stop.
            view.UpdateStoppingModeItems(stoppingModes, view.SafetyFunctionality);
            var mode = view.StoppingMode;
            if (view.SafetyFunctionality && (mode == StoppingMode.DCBraking || mode == StoppingMode.DynamicDCBraking))
            {
                mode = StoppingMode.Coasting;
            }

            if (view.PumpCleaning)
            {
                mode = StoppingMode.PumpStop;
            }

            SetEnabled(!view.PumpCleaning, view.EnableStoppingMode, view.DisableStoppingMode);
            view.StoppingMode = mode;
            SetEnabled(NeedsRampDownTime(mode), view.EnableRampDownTimeInput, view.DisableRampDownTimeInput);

            // The HMI type, the cable and the door mounting kit belong to the external display;
            // setting ExternalDisplay again shows or hides them.
            var externalDisplay = view.ExternalDisplay;
            view.ExternalDisplay = externalDisplay;
            if (externalDisplay)
            {
                if (view.HMIType == HMIType.NA)
                {
                    view.HMIType = Enum.GetValues<HMIType>().First(h => h != HMIType.NA);
                }

                if (DisplayConnectionCables.All(c => c.Key != view.DisplayConnectionCable))
                {
                    view.DisplayConnectionCable = DisplayConnectionCables[0].Key;
                }
            }
            else
            {
                view.HMIType = HMIType.NA;
                view.IP65DoorMountingKit = false;
            }

            if (!HasCommunicationModule())
            {
                view.WebServer = false;
                view.OpcUaServer = false;
            }
        }

        private void Show(AdditionalFunctions functions)
        {
            foreach (var option in BoolOptions)
            {
                option.SetValue(view, typeof(AdditionalFunctions).GetProperty(option.Name).GetValue(functions));
            }

            view.HMIType = functions.HMIType;
            view.DisplayConnectionCable = functions.DisplayConnectionCable ?? string.Empty;
            view.StoppingMode = functions.StoppingMode;
            view.CommunicationModule = functions.HasCommunicationModule ? functions.CommunicationModule : AdditionalFunctions.NoCommunicationModule;
            view.SafetyLevel = functions.SafetyLevel.ToString();
            view.RampDownTime = functions.RampDownTime.ToDisplayString(RampDownTimeDecimals);
            ApplyRules();
            ClearNotification();
        }

        private AdditionalFunctions ReadFromView()
        {
            var functions = new AdditionalFunctions
            {
                HMIType = view.HMIType,
                DisplayConnectionCable = view.ExternalDisplay ? view.DisplayConnectionCable : null,
                StoppingMode = view.StoppingMode,
                CommunicationModule = HasCommunicationModule() ? view.CommunicationModule : AdditionalFunctions.NoCommunicationModule,
                SafetyLevel = SelectedSafetyLevel(),
                RampDownTime = NeedsRampDownTime(view.StoppingMode) && view.RampDownTime.TryParseDouble(out var time) ? time : 0
            };

            foreach (var option in BoolOptions)
            {
                typeof(AdditionalFunctions).GetProperty(option.Name).SetValue(functions, option.GetValue(view));
            }

            return functions;
        }

        /// <summary>Web server and OPC UA server need a communication module (ApplyRules drops them without).</summary>
        private void ServerOptionChanged()
        {
            if ((view.WebServer || view.OpcUaServer) && !HasCommunicationModule())
            {
                RaiseNotification(new NotificationMessage(NotificationType.Warning,
                    LocalizationHelper.GetString("AdditionalFunctions_CommunicationModuleRequired_Warning")));
            }

            ApplyRules();
        }

        private bool CheckRampDownTime()
        {
            if (HasValidRampDownTime())
            {
                return true;
            }

            RaiseNotification(new NotificationMessage(NotificationType.Error,
                LocalizationHelper.GetString("AdditionalFunctions_RampDownTime_OutOfRange_Error"),
                nameof(RampDownTime_Description)));
            return false;
        }

        private void EnsureRampDownTime()
        {
            if (!HasValidRampDownTime())
            {
                view.RampDownTime = DefaultRampDownTime.ToDisplayString(RampDownTimeDecimals);
                ClearNotification();
            }
        }

        private bool HasValidRampDownTime() => view.RampDownTime.TryParseDouble(out var time) && time > 0 && time <= MaxRampDownTime;

        private void Close()
        {
            if (IsOpen)
            {
                IsOpen = false;
                view.CloseForm();
            }
        }

        private void SetAtexVariant(bool withMotorOverload, bool withThermistor, bool withComplete)
        {
            view.AtexCertificationWithMotorOverloadProtection = withMotorOverload;
            view.AtexCertificationWithThermistorMotorProtection = withThermistor;
            view.AtexCertificationWithCompleteMotorProtection = withComplete;
        }

        private bool HasAtexVariant() => view.AtexCertificationWithMotorOverloadProtection
            || view.AtexCertificationWithThermistorMotorProtection
            || view.AtexCertificationWithCompleteMotorProtection;

        private bool HasCommunicationModule()
        {
            var module = view.CommunicationModule;
            return !string.IsNullOrWhiteSpace(module) && module != AdditionalFunctions.NoCommunicationModule;
        }

        private SafetyLevel SelectedSafetyLevel() => Enum.TryParse(view.SafetyLevel, out SafetyLevel level) ? level : SafetyLevel.Without;

        private static bool NeedsRampDownTime(StoppingMode mode) => mode != StoppingMode.Coasting;

        private static void SetEnabled(bool enabled, Action enable, Action disable)
        {
            if (enabled)
            {
                enable();
            }
            else
            {
                disable();
            }
        }

        /// <summary>"Without module" first, then the catalogue's modules.</summary>
        private static List<KeyValuePair<string, string>> CommunicationModuleItems(IEnumerable<string> modules)
        {
            var items = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AdditionalFunctions.NoCommunicationModule,
                    LocalizationHelper.GetString("AdditionalForm_CommunicationModule_None_Description"))
            };
            items.AddRange(modules.Where(m => m != AdditionalFunctions.NoCommunicationModule).Select(m => new KeyValuePair<string, string>(m, m)));
            return items;
        }
    }
}
