/*
 * Declares what a presenter needs from the additional functions form. Each option is a bool
 * property. Stopping mode and HMI type are enum properties, while safety level, communication
 * module, display cable and ramp-down time are strings. The Init methods hand in key/value choice
 * lists for the list-backed fields, and the Enable/Disable pairs switch individual inputs on or
 * off. Run returns a task for the shown form, and CloseForm ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The additional functions form. The Enable/Disable members only change whether an option
    /// can be used, never its value.
    /// </summary>
    public interface IAdditionalFunctionsForm
    {
        AdditionalFunctionsFormPresenter Presenter { get; set; }

        bool SideBySideMounting { get; set; }

        bool HorizontalMounting { get; set; }

        bool MotorOverloadProtection { get; set; }

        void SetAtexCertWithMotorOverLoadProtectionEnability(bool isSimulationBasedOnLoadType);

        bool ThermistorMotorProtection { get; set; }

        bool DeviceOverloadProtection { get; set; }

        bool MotorHeating { get; set; }

        bool SlowSpeedMode { get; set; }

        bool Autoparameterization { get; set; }

        bool PumpCleaning { get; set; }

        bool AnalogOutput { get; set; }

        bool ConditionMonitoring { get; set; }

        bool FullSpeedReverse { get; set; }

        bool IntegratedDisplay { get; set; }

        bool ExternalDisplay { get; set; }

        /// <summary>
        /// HMIType is exchanged as an enum value, whereas SafetyLevel further down is exchanged as
        /// its enum name.
        /// </summary>
        HMIType HMIType { get; set; }

        string DisplayConnectionCable { get; set; }

        void InitDisplayConnectionCable(IEnumerable<KeyValuePair<string, string>> values);

        bool IP65DoorMountingKit { get; set; }

        /// <summary>
        /// Fills the stopping mode choices as key/value pairs. UpdateStoppingModeItems replaces
        /// them later.
        /// </summary>
        void InitStoppingMode(IEnumerable<KeyValuePair<string, string>> values);

        /// <summary>With isDcBrakingDisabled only the first four modes are offered.</summary>
        void UpdateStoppingModeItems(IEnumerable<KeyValuePair<string, string>> values, bool isDcBrakingDisabled);

        void InitCommunicationModule(IEnumerable<KeyValuePair<string, string>> values);

        bool ATEXCertification { get; set; }

        bool TorqueControl { get; set; }

        void EnableTorqueControl();

        void DisableTorqueControl();

        bool BreakawayTorque { get; set; }

        void EnableBreakawayTorque();

        void DisableBreakawayTorque();

        bool SoftTorque { get; set; }

        void EnableSoftTorque();

        void DisableSoftTorque();

        /// <summary>
        /// Typed as the StoppingMode enum, although the choices were handed in as string pairs.
        /// </summary>
        StoppingMode StoppingMode { get; set; }

        string CommunicationModule { get; set; }

        bool SafetyFunctionality { get; set; }

        /// <summary>The safety level as its enum name.</summary>
        string SafetyLevel { get; set; }

        bool ExternalBypassOperation { get; set; }

        void EnableStoppingMode();

        void DisableStoppingMode();

        bool AlternativeStoppingFunction { get; set; }

        /// <summary>
        /// Text in the unit passed to SetRampDownUnit. Its numeric format comes from
        /// SetTextBoxProperties.
        /// </summary>
        string RampDownTime { get; set; }

        bool WebServer { get; set; }

        bool OpcUaServer { get; set; }

        void SetRampDownUnit(string unitString);

        bool AtexCertificationWithMotorOverloadProtection { get; set; }

        bool AtexCertificationWithThermistorMotorProtection { get; set; }

        bool AtexCertificationWithCompleteMotorProtection { get; set; }

        void DisableRampDownTimeInput();

        void EnableRampDownTimeInput();

        void DisableMotorOverloadProtection();

        void EnableMotorOverloadProtection();

        void EnableMotorHeating();

        void DisableMotorHeating();

        void EnableSlowSpeedMode();

        void DisableSlowSpeedMode();

        /// <summary>
        /// The selector is an expression so the form can tell which string property is meant. Sign
        /// permits negative input. When calculatorFunction is null, the fixed scale sets the
        /// decimal digits; otherwise the calculator gives them for the typed value. The action is
        /// passed along with the field.
        /// </summary>
        void SetTextBoxProperties(Expression<Func<IAdditionalFunctionsForm, string>> selector, bool sign, int scale, Action action, DecimalScaleNumberCalculator calculatorFunction = null);

        void InitSafetyLevel(IEnumerable<KeyValuePair<string, string>> values);

        void EnableSafetyLevelDisplay();

        void DisableSafetyLevelDisplay();

        Task Run();

        void CloseForm();
    }
}
