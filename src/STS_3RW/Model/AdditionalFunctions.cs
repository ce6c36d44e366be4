using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.Json.Serialization;

namespace STS_3RW.Model
{
    /// <summary>
    /// How the motor is stopped. The DC braking modes come last: without DC braking the form offers
    /// only the first four.
    /// </summary>
    public enum StoppingMode
    {
        [Description("StoppingMode_Coasting_Description")]
        Coasting,

        [Description("StoppingMode_SoftStop_Description")]
        SoftStop,

        [Description("StoppingMode_PumpStop_Description")]
        PumpStop,

        [Description("StoppingMode_TorqueControlledStop_Description")]
        TorqueControlledStop,

        [Description("StoppingMode_DCBraking_Description")]
        DCBraking,

        [Description("StoppingMode_DynamicDCBraking_Description")]
        DynamicDCBraking
    }

    /// <summary>
    /// The operator panel asked for; NA means none.
    /// </summary>
    public enum HMIType
    {
        [Description("HMIType_NA_Description")]
        NA,

        [Description("HMIType_Standard_Description")]
        Standard,

        [Description("HMIType_HighFeature_Description")]
        HighFeature
    }

    /// <summary>
    /// The functional safety level asked for; any level but Without needs a fail-safe starter.
    /// </summary>
    public enum SafetyLevel
    {
        [Description("SafetyLevel_Without_Description")]
        Without,

        [Description("SafetyLevel_SIL1_Description")]
        SIL1,

        [Description("SafetyLevel_SIL3_Description")]
        SIL3
    }

    /// <summary>
    /// The options chosen in the additional functions form. Each bool has the name of the matching
    /// form option, because SoftStarter.Functions lists supported options by these names.
    /// </summary>
    public class AdditionalFunctions
    {
        // An empty communication module means "none" as well.
        public const string NoCommunicationModule = "None";

        // The options are the settable bools; the computed flags below have no setter.
        private static readonly PropertyInfo[] BoolOptions = typeof(AdditionalFunctions).GetProperties()
            .Where(p => p.PropertyType == typeof(bool) && p.CanWrite)
            .ToArray();

        public bool SideBySideMounting { get; set; }

        public bool HorizontalMounting { get; set; }

        public bool MotorOverloadProtection { get; set; }

        public bool ThermistorMotorProtection { get; set; }

        public bool DeviceOverloadProtection { get; set; }

        public bool MotorHeating { get; set; }

        public bool SlowSpeedMode { get; set; }

        public bool Autoparameterization { get; set; }

        public bool PumpCleaning { get; set; }

        public bool AnalogOutput { get; set; }

        public bool ConditionMonitoring { get; set; }

        public bool FullSpeedReverse { get; set; }

        public bool IntegratedDisplay { get; set; }

        public bool ExternalDisplay { get; set; }

        public bool IP65DoorMountingKit { get; set; }

        public bool ATEXCertification { get; set; }

        public bool TorqueControl { get; set; }

        public bool BreakawayTorque { get; set; }

        public bool SoftTorque { get; set; }

        public bool SafetyFunctionality { get; set; }

        public bool ExternalBypassOperation { get; set; }

        public bool AlternativeStoppingFunction { get; set; }

        public bool WebServer { get; set; }

        public bool OpcUaServer { get; set; }

        public bool AtexCertificationWithMotorOverloadProtection { get; set; }

        public bool AtexCertificationWithThermistorMotorProtection { get; set; }

        public bool AtexCertificationWithCompleteMotorProtection { get; set; }

        public StoppingMode StoppingMode { get; set; } = StoppingMode.Coasting;

        public HMIType HMIType { get; set; } = HMIType.NA;

        public SafetyLevel SafetyLevel { get; set; } = SafetyLevel.Without;

        public string CommunicationModule { get; set; }

        public string DisplayConnectionCable { get; set; }

        /// <summary>
        /// Ramp-down time in s for the stopping modes other than coasting.
        /// </summary>
        public double RampDownTime { get; set; }

        /// <summary>
        /// Names of the bool options that are on, in declaration order.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> SelectedFunctions
        {
            get { return BoolOptions.Where(p => (bool)p.GetValue(this)).Select(p => p.Name).ToList(); }
        }

        [JsonIgnore]
        public bool HasCommunicationModule
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.CommunicationModule)
                       && this.CommunicationModule != NoCommunicationModule;
            }
        }

        [JsonIgnore]
        public bool IsSafetyRequired
        {
            get { return this.SafetyLevel != SafetyLevel.Without; }
        }

        public static IEnumerable<string> OptionNames
        {
            get { return BoolOptions.Select(p => p.Name).ToList(); }
        }

        /// <summary>
        /// The form's text id for an option; a few options have older ids.
        /// </summary>
        public static string TextId(string optionName)
        {
            switch (optionName)
            {
                case nameof(SlowSpeedMode):
                    return "AdditionalForm_CreepSpeedMode_Description";
                case nameof(SafetyFunctionality):
                    return "AdditionalForm_FailsafeFunctionality_Description";
                case nameof(AtexCertificationWithMotorOverloadProtection):
                    return "AdditionalFunctions_WithMotorOverloadProtection_Description";
                case nameof(AtexCertificationWithThermistorMotorProtection):
                    return "AdditionalFunctions_WithThermistorMotorProtection_Description";
                case nameof(AtexCertificationWithCompleteMotorProtection):
                    return "AdditionalFunctions_WithCompleteMotorProtection_Description";
                default:
                    return "AdditionalForm_" + optionName + "_Description";
            }
        }

        public AdditionalFunctions Clone()
        {
            return (AdditionalFunctions)this.MemberwiseClone();
        }
    }
}
