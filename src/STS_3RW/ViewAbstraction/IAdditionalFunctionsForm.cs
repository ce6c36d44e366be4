using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The additional functions form: mounting, starting modes, protections, stopping mode and
    /// ramp-down time, communication and safety, displays and HMI, certifications. The
    /// Enable/Disable members only change whether an option can be used, never its value.
    /// </summary>
    public interface IAdditionalFunctionsForm
    {
        AdditionalFunctionsFormPresenter Presenter { get; set; }

        bool SideBySideMounting { get; set; }

        bool HorizontalMounting { get; set; }

        bool MotorOverloadProtection { get; set; }

        void SetMotorOverloadProtectionEnability(bool isSimulationBasedOnLoadType);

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

        /// <summary>Also shows or hides the cable choice and the door mounting kit.</summary>
        bool ExternalDisplay { get; set; }

        /// <summary>NA hides the HMI list.</summary>
        HMIType HMIType { get; set; }

        string DisplayConnectionCable { get; set; }

        void InitDisplayConnectionCable(IEnumerable<KeyValuePair<string, string>> values);

        bool IP65DoorMountingKit { get; set; }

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

        StoppingMode StoppingMode { get; set; }

        string CommunicationModule { get; set; }

        bool SafetyFunctionality { get; set; }

        /// <summary>The safety level as its enum name.</summary>
        string SafetyLevel { get; set; }

        bool ExternalBypassOperation { get; set; }

        void EnableStoppingMode();

        void DisableStoppingMode();

        bool AlternativeStoppingFunction { get; set; }

        /// <summary>The ramp-down time in s as shown.</summary>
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

        void SetTextBoxProperties(Expression<Func<IAdditionalFunctionsForm, string>> selector, bool sign, int scale, Action action, DecimalScaleNumberCalculator calculatorFunction = null);

        void InitSafetyLevel(IEnumerable<KeyValuePair<string, string>> values);

        void EnableSafetyLevelDisplay();

        void DisableSafetyLevelDisplay();

        /// <summary>Shows the form; completes when CloseForm is called.</summary>
        Task Run();

        void CloseForm();

        void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null);

        void ShowNotification(NotificationMessage notification);

        void ShowMessageBox(string title, string msg);

        string GetOpenFilePath(string folderPath, string filter);

        string GetSaveFilePath(string folderPath, string filter, string suggestedFileName);
    }
}
