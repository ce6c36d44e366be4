using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the additional functions form. The form shows a copy of the functions the
    /// starters are filtered with; OK publishes the edited functions (AdditionalFunctionsSelected),
    /// Cancel puts the previous ones back. The rules that tie options together:
    /// <list type="bullet">
    /// <item>Motor overload protection (and ATEX with it) can only be chosen when the simulation is
    /// based on a load class, the load class being the trip class of that protection.</item>
    /// <item>Soft torque belongs to other devices than torque control, breakaway torque, motor
    /// heating and slow speed mode: choosing one side disables the other.</item>
    /// <item>ATEX certification is one of three variants (with motor overload, thermistor or
    /// complete motor protection); a variant switches on the protections it certifies, and these
    /// cannot be switched off while it is chosen.</item>
    /// <item>Pump cleaning runs its own pump stop, so the stopping mode is then fixed to pump stop.
    /// Fail-safe operation does not offer the DC braking modes. Every mode but coasting needs a
    /// ramp-down time.</item>
    /// <item>The HMI type, the display connection cable and the door mounting kit belong to the
    /// external display.</item>
    /// <item>A safety level needs the safety functionality and the other way round.</item>
    /// <item>Web server and OPC UA server need a communication module.</item>
    /// </list>
    /// </summary>
    public class AdditionalFunctionsFormPresenter : PresenterBase
    {
        /// <summary>Ramp-down time in s set when a stopping mode other than coasting is chosen
        /// without a valid time.</summary>
        public const double DefaultRampDownTime = 10;

        /// <summary>Longest ramp-down time in s accepted.</summary>
        public const double MaxRampDownTime = 360;

        private const int RampDownTimeDecimals = 1;

        /// <summary>
        /// The cables that connect an external display (key = length in m, value = text).
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> DisplayConnectionCables = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("1.0", "1.0 m"),
            new KeyValuePair<string, string>("2.5", "2.5 m"),
            new KeyValuePair<string, string>("5.0", "5.0 m")
        };

        private readonly IAdditionalFunctionsForm view;
        private readonly List<KeyValuePair<string, string>> stoppingModes;
        private AdditionalFunctions previous = new AdditionalFunctions();
        private bool isSimulationBasedOnLoadClass;
        private bool isOpen;

        /// <remarks>
        /// The form runs no commands of its own; the controller is taken like every form
        /// presenter's, so the container builds them alike.
        /// </remarks>
        public AdditionalFunctionsFormPresenter(IAdditionalFunctionsForm view, IApplicationController controller)
        {
            ArgumentHelper.IsArgumentNull(view);

            this.view = view;
            // The view builds its elements here.
            view.Presenter = this;

            // Declaration order puts the DC braking modes last, as UpdateStoppingModeItems needs.
            stoppingModes = Options.Of<StoppingMode>().ToList();
            view.InitStoppingMode(stoppingModes);
            view.InitSafetyLevel(Options.Of<SafetyLevel>().ToList());
            view.InitDisplayConnectionCable(DisplayConnectionCables.ToList());
            view.InitCommunicationModule(CommunicationModuleItems(null));
            view.SetTextBoxProperties(f => f.RampDownTime, false, RampDownTimeDecimals, RampDownTimeValueChanged);
            view.SetRampDownUnit(UnitConverter.Unit(Quantity.Time, MetricSystem.SI));

            WriteToView(previous);
            ApplyRules();
        }

        public string RampDownTime_Description => LocalizationHelper.GetString("RampDownTime_Description");

        /// <summary>
        /// True while the form is shown.
        /// </summary>
        public bool IsOpen => isOpen;

        /// <summary>
        /// Fills the form with <paramref name="current"/> and shows it. The form's task is not
        /// awaited: OK or Cancel close it later.
        /// </summary>
        public void Open(AdditionalFunctions current, bool isSimulationBasedOnLoadClass, IEnumerable<string> communicationModules)
        {
            previous = (current ?? new AdditionalFunctions()).Clone();
            this.isSimulationBasedOnLoadClass = isSimulationBasedOnLoadClass;

            view.InitCommunicationModule(CommunicationModuleItems(communicationModules));
            WriteToView(previous);
            ApplyRules();
            ClearNotification();

            if (!isOpen)
            {
                isOpen = true;
                _ = view.Run();
            }
        }

        /// <summary>
        /// Publishes the chosen functions and closes the form; an invalid ramp-down time keeps it
        /// open.
        /// </summary>
        public void OkButtonClicked()
        {
            if (NeedsRampDownTime(view.StoppingMode) && !CheckRampDownTime())
            {
                return;
            }

            var chosen = ReadFromView();
            previous = chosen.Clone();
            EventAggregator.Instance.Publish(new AdditionalFunctionsSelected(chosen));
            Close();
        }

        /// <summary>
        /// Puts the functions the form was opened with back and closes it.
        /// </summary>
        public void CancelButtonClicked()
        {
            WriteToView(previous);
            ApplyRules();
            ClearNotification();
            Close();
        }

        /// <summary>
        /// Re-applies the rules after any option changed.
        /// </summary>
        public void ConfigurationChanged()
        {
            ApplyRules();
        }

        public void TorqueControlConfigurationChanged()
        {
            if (view.TorqueControl)
            {
                view.SoftTorque = false;
            }
        }

        public void BreakawayTorqueConfigurationChanged()
        {
            if (view.BreakawayTorque)
            {
                view.SoftTorque = false;
            }
        }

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

        /// <summary>
        /// Switching the protection off also drops the ATEX variants that certify it.
        /// </summary>
        public void MotorOverloadProtectionChanged()
        {
            if (!view.MotorOverloadProtection)
            {
                view.AtexCertificationWithMotorOverloadProtection = false;
                view.AtexCertificationWithCompleteMotorProtection = false;
            }
        }

        /// <summary>
        /// Switching the protection off also drops the ATEX variants that certify it.
        /// </summary>
        public void ThermistorMotorProtectionChanged()
        {
            if (!view.ThermistorMotorProtection)
            {
                view.AtexCertificationWithThermistorMotorProtection = false;
                view.AtexCertificationWithCompleteMotorProtection = false;
            }
        }

        /// <summary>
        /// Pump cleaning fixes the stopping mode to pump stop (see ApplyRules), which needs a
        /// ramp-down time; without it the mode is free again and stays as it is.
        /// </summary>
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

        public void CommunicationModuleChanged()
        {
            ApplyRules();
        }

        /// <summary>
        /// A safety level other than "without" switches the safety functionality on.
        /// </summary>
        public void SafetyLevelChanged()
        {
            if (SelectedSafetyLevel() != SafetyLevel.Without)
            {
                view.SafetyFunctionality = true;
            }

            ApplyRules();
        }

        /// <summary>
        /// The safety functionality asks for a safety level: the first one above "without" is
        /// chosen when none is.
        /// </summary>
        public void SafetyFunctionalityActivated()
        {
            if (view.SafetyFunctionality && SelectedSafetyLevel() == SafetyLevel.Without)
            {
                view.SafetyLevel = Enum.GetValues<SafetyLevel>().First(l => l != SafetyLevel.Without).ToString();
            }

            ApplyRules();
        }

        /// <summary>
        /// ATEX is always one of its variants: switching it on picks the variant that fits the
        /// chosen protections, switching it off drops the variant.
        /// </summary>
        public void ATEXOptionChanged()
        {
            if (!view.ATEXCertification)
            {
                view.AtexCertificationWithMotorOverloadProtection = false;
                view.AtexCertificationWithThermistorMotorProtection = false;
                view.AtexCertificationWithCompleteMotorProtection = false;
                return;
            }

            if (HasAtexVariant())
            {
                return;
            }

            var overloadPossible = isSimulationBasedOnLoadClass;
            if (overloadPossible && view.MotorOverloadProtection && view.ThermistorMotorProtection)
            {
                view.AtexCertificationWithCompleteMotorProtection = true;
            }
            else if (overloadPossible && view.MotorOverloadProtection)
            {
                view.AtexCertificationWithMotorOverloadProtection = true;
            }
            else
            {
                view.AtexCertificationWithThermistorMotorProtection = true;
            }
        }

        public void IntegratedDisplayOptionChanged()
        {
            ApplyRules();
        }

        public void ExternalDisplayOptionChanged()
        {
            ApplyRules();
        }

        public void WebServerChanged()
        {
            if (view.WebServer && !HasCommunicationModule())
            {
                view.WebServer = false;
                RaiseCommunicationModuleRequired();
            }

            ApplyRules();
        }

        public void OpcUaServerChanged()
        {
            if (view.OpcUaServer && !HasCommunicationModule())
            {
                view.OpcUaServer = false;
                RaiseCommunicationModuleRequired();
            }

            ApplyRules();
        }

        public void AtexCertificationWithMotorOverloadProtectionChanged()
        {
            AtexVariantChanged(view.AtexCertificationWithMotorOverloadProtection, () =>
            {
                view.AtexCertificationWithThermistorMotorProtection = false;
                view.AtexCertificationWithCompleteMotorProtection = false;
            });
        }

        public void AtexCertificationWithThermistorMotorProtectionChanged()
        {
            AtexVariantChanged(view.AtexCertificationWithThermistorMotorProtection, () =>
            {
                view.AtexCertificationWithMotorOverloadProtection = false;
                view.AtexCertificationWithCompleteMotorProtection = false;
            });
        }

        public void AtexCertificationWithCompleteMotorProtectionChanged()
        {
            AtexVariantChanged(view.AtexCertificationWithCompleteMotorProtection, () =>
            {
                view.AtexCertificationWithMotorOverloadProtection = false;
                view.AtexCertificationWithThermistorMotorProtection = false;
            });
        }

        private void AtexVariantChanged(bool isChosen, Action clearOtherVariants)
        {
            if (isChosen)
            {
                clearOtherVariants();
            }

            view.ATEXCertification = HasAtexVariant();
        }

        /// <summary>
        /// Brings the form into a consistent state with the current choices (see the class
        /// summary) and enables or disables the options accordingly.
        /// </summary>
        private void ApplyRules()
        {
            // Motor overload protection and the ATEX variants that need it.
            if (!isSimulationBasedOnLoadClass)
            {
                view.MotorOverloadProtection = false;
                view.AtexCertificationWithMotorOverloadProtection = false;
                view.AtexCertificationWithCompleteMotorProtection = false;
            }

            if (view.AtexCertificationWithMotorOverloadProtection || view.AtexCertificationWithCompleteMotorProtection)
            {
                view.MotorOverloadProtection = true;
            }

            if (view.AtexCertificationWithThermistorMotorProtection || view.AtexCertificationWithCompleteMotorProtection)
            {
                view.ThermistorMotorProtection = true;
            }

            view.ATEXCertification = HasAtexVariant();
            view.SetAtexCertWithMotorOverLoadProtectionEnability(isSimulationBasedOnLoadClass);
            view.SetMotorOverloadProtectionEnability(isSimulationBasedOnLoadClass);
            if (isSimulationBasedOnLoadClass && !view.AtexCertificationWithMotorOverloadProtection && !view.AtexCertificationWithCompleteMotorProtection)
            {
                view.EnableMotorOverloadProtection();
            }
            else
            {
                view.DisableMotorOverloadProtection();
            }

            // Soft torque against the functions of the torque-controlled devices.
            var torqueControlled = view.TorqueControl || view.BreakawayTorque || view.MotorHeating || view.SlowSpeedMode;
            if (view.SoftTorque && torqueControlled)
            {
                view.SoftTorque = false;
            }

            if (view.SoftTorque)
            {
                view.DisableTorqueControl();
                view.DisableBreakawayTorque();
                view.DisableMotorHeating();
                view.DisableSlowSpeedMode();
            }
            else
            {
                view.EnableTorqueControl();
                view.EnableBreakawayTorque();
                view.EnableMotorHeating();
                view.EnableSlowSpeedMode();
            }

            if (torqueControlled)
            {
                view.DisableSoftTorque();
            }
            else
            {
                view.EnableSoftTorque();
            }

            // Safety level and safety functionality.
            if (view.SafetyFunctionality)
            {
                view.EnableSafetyLevelDisplay();
            }
            else
            {
                view.SafetyLevel = SafetyLevel.Without.ToString();
                view.DisableSafetyLevelDisplay();
            }

            // Stopping mode and ramp-down time.
            var isDcBrakingDisabled = view.SafetyFunctionality;
            view.UpdateStoppingModeItems(stoppingModes, isDcBrakingDisabled);
            var mode = view.StoppingMode;
            if (isDcBrakingDisabled && IsDcBraking(mode))
            {
                mode = StoppingMode.Coasting;
            }

            if (view.PumpCleaning)
            {
                mode = StoppingMode.PumpStop;
                view.DisableStoppingMode();
            }
            else
            {
                view.EnableStoppingMode();
            }

            view.StoppingMode = mode;
            if (NeedsRampDownTime(mode))
            {
                view.EnableRampDownTimeInput();
            }
            else
            {
                view.DisableRampDownTimeInput();
            }

            // External display with its HMI, cable and door mounting kit.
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

            // Servers of the communication module.
            if (!HasCommunicationModule())
            {
                view.WebServer = false;
                view.OpcUaServer = false;
            }
        }

        private void WriteToView(AdditionalFunctions functions)
        {
            view.SideBySideMounting = functions.SideBySideMounting;
            view.HorizontalMounting = functions.HorizontalMounting;
            view.MotorOverloadProtection = functions.MotorOverloadProtection;
            view.ThermistorMotorProtection = functions.ThermistorMotorProtection;
            view.DeviceOverloadProtection = functions.DeviceOverloadProtection;
            view.MotorHeating = functions.MotorHeating;
            view.SlowSpeedMode = functions.SlowSpeedMode;
            view.Autoparameterization = functions.Autoparameterization;
            view.PumpCleaning = functions.PumpCleaning;
            view.AnalogOutput = functions.AnalogOutput;
            view.ConditionMonitoring = functions.ConditionMonitoring;
            view.FullSpeedReverse = functions.FullSpeedReverse;
            view.IntegratedDisplay = functions.IntegratedDisplay;
            view.ExternalDisplay = functions.ExternalDisplay;
            view.HMIType = functions.HMIType;
            view.DisplayConnectionCable = functions.DisplayConnectionCable ?? string.Empty;
            view.IP65DoorMountingKit = functions.IP65DoorMountingKit;
            view.ATEXCertification = functions.ATEXCertification;
            view.TorqueControl = functions.TorqueControl;
            view.BreakawayTorque = functions.BreakawayTorque;
            view.SoftTorque = functions.SoftTorque;
            view.StoppingMode = functions.StoppingMode;
            view.CommunicationModule = functions.HasCommunicationModule ? functions.CommunicationModule : AdditionalFunctions.NoCommunicationModule;
            view.SafetyFunctionality = functions.SafetyFunctionality;
            view.SafetyLevel = functions.SafetyLevel.ToString();
            view.ExternalBypassOperation = functions.ExternalBypassOperation;
            view.AlternativeStoppingFunction = functions.AlternativeStoppingFunction;
            view.RampDownTime = functions.RampDownTime.ToDisplayString(RampDownTimeDecimals);
            view.WebServer = functions.WebServer;
            view.OpcUaServer = functions.OpcUaServer;
            view.AtexCertificationWithMotorOverloadProtection = functions.AtexCertificationWithMotorOverloadProtection;
            view.AtexCertificationWithThermistorMotorProtection = functions.AtexCertificationWithThermistorMotorProtection;
            view.AtexCertificationWithCompleteMotorProtection = functions.AtexCertificationWithCompleteMotorProtection;
        }

        private AdditionalFunctions ReadFromView()
        {
            var stoppingMode = view.StoppingMode;
            var rampDownTime = NeedsRampDownTime(stoppingMode) && view.RampDownTime.TryParseDouble(out var time) ? time : 0;
            var externalDisplay = view.ExternalDisplay;

            return new AdditionalFunctions
            {
                SideBySideMounting = view.SideBySideMounting,
                HorizontalMounting = view.HorizontalMounting,
                MotorOverloadProtection = view.MotorOverloadProtection,
                ThermistorMotorProtection = view.ThermistorMotorProtection,
                DeviceOverloadProtection = view.DeviceOverloadProtection,
                MotorHeating = view.MotorHeating,
                SlowSpeedMode = view.SlowSpeedMode,
                Autoparameterization = view.Autoparameterization,
                PumpCleaning = view.PumpCleaning,
                AnalogOutput = view.AnalogOutput,
                ConditionMonitoring = view.ConditionMonitoring,
                FullSpeedReverse = view.FullSpeedReverse,
                IntegratedDisplay = view.IntegratedDisplay,
                ExternalDisplay = externalDisplay,
                HMIType = view.HMIType,
                DisplayConnectionCable = externalDisplay ? view.DisplayConnectionCable : null,
                IP65DoorMountingKit = view.IP65DoorMountingKit,
                ATEXCertification = view.ATEXCertification,
                TorqueControl = view.TorqueControl,
                BreakawayTorque = view.BreakawayTorque,
                SoftTorque = view.SoftTorque,
                StoppingMode = stoppingMode,
                CommunicationModule = HasCommunicationModule() ? view.CommunicationModule : AdditionalFunctions.NoCommunicationModule,
                SafetyFunctionality = view.SafetyFunctionality,
                SafetyLevel = SelectedSafetyLevel(),
                ExternalBypassOperation = view.ExternalBypassOperation,
                AlternativeStoppingFunction = view.AlternativeStoppingFunction,
                RampDownTime = rampDownTime,
                WebServer = view.WebServer,
                OpcUaServer = view.OpcUaServer,
                AtexCertificationWithMotorOverloadProtection = view.AtexCertificationWithMotorOverloadProtection,
                AtexCertificationWithThermistorMotorProtection = view.AtexCertificationWithThermistorMotorProtection,
                AtexCertificationWithCompleteMotorProtection = view.AtexCertificationWithCompleteMotorProtection
            };
        }

        /// <summary>
        /// Checks the ramp-down time (0 &lt; t &lt;= MaxRampDownTime s) and raises the field's
        /// notification when it is not valid.
        /// </summary>
        private bool CheckRampDownTime()
        {
            if (view.RampDownTime.TryParseDouble(out var time) && time > 0 && time <= MaxRampDownTime)
            {
                return true;
            }

            RaiseNotification(new NotificationMessage(NotificationType.Error,
                LocalizationHelper.GetString("AdditionalFunctions_RampDownTime_OutOfRange_Error"),
                nameof(RampDownTime_Description)));
            return false;
        }

        /// <summary>
        /// Puts the default ramp-down time in when the shown one is not valid.
        /// </summary>
        private void EnsureRampDownTime()
        {
            if (!view.RampDownTime.TryParseDouble(out var time) || time <= 0 || time > MaxRampDownTime)
            {
                view.RampDownTime = DefaultRampDownTime.ToDisplayString(RampDownTimeDecimals);
                ClearNotification();
            }
        }

        private void RaiseCommunicationModuleRequired()
        {
            RaiseNotification(new NotificationMessage(NotificationType.Warning,
                LocalizationHelper.GetString("AdditionalFunctions_CommunicationModuleRequired_Warning")));
        }

        private void Close()
        {
            if (isOpen)
            {
                isOpen = false;
                view.CloseForm();
            }
        }

        private bool HasAtexVariant()
        {
            return view.AtexCertificationWithMotorOverloadProtection
                   || view.AtexCertificationWithThermistorMotorProtection
                   || view.AtexCertificationWithCompleteMotorProtection;
        }

        private bool HasCommunicationModule()
        {
            var module = view.CommunicationModule;
            return !string.IsNullOrWhiteSpace(module) && module != AdditionalFunctions.NoCommunicationModule;
        }

        private SafetyLevel SelectedSafetyLevel()
        {
            return Enum.TryParse(view.SafetyLevel, out SafetyLevel level) && Enum.IsDefined(level) ? level : SafetyLevel.Without;
        }

        private static bool NeedsRampDownTime(StoppingMode mode)
        {
            return mode != StoppingMode.Coasting;
        }

        private static bool IsDcBraking(StoppingMode mode)
        {
            return mode == StoppingMode.DCBraking || mode == StoppingMode.DynamicDCBraking;
        }

        /// <summary>
        /// "Without module" first, then the modules of the catalogue (key = text = module name).
        /// </summary>
        private static List<KeyValuePair<string, string>> CommunicationModuleItems(IEnumerable<string> modules)
        {
            var items = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AdditionalFunctions.NoCommunicationModule,
                    LocalizationHelper.GetString("AdditionalForm_CommunicationModule_None_Description"))
            };
            items.AddRange((modules ?? Enumerable.Empty<string>())
                .Where(m => !string.IsNullOrWhiteSpace(m) && m != AdditionalFunctions.NoCommunicationModule)
                .Distinct()
                .Select(m => new KeyValuePair<string, string>(m, m)));
            return items;
        }
    }
}
