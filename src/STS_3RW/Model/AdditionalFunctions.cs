using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;

namespace STS_3RW.Model
{
    /// <summary>
    /// How the motor is brought to standstill. The DC braking modes come last, because the
    /// additional functions view offers only the first four entries when DC braking is disabled.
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
    /// The operator panel asked for. NA means no panel; the view hides its list instead of
    /// offering NA as an entry.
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
    /// The functional safety level asked for. Any level other than Without needs a fail-safe
    /// starter.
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
    /// The options chosen in the additional functions form. The soft-starter filters read it to
    /// keep only starters that offer every chosen option. Each bool has the name of the matching
    /// IAdditionalFunctionsForm option, because SoftStarter.Functions lists supported options by
    /// these names.
    /// </summary>
    public class AdditionalFunctions
    {
        /// <summary>
        /// Communication module value that means "no module asked for"; an empty value means the
        /// same.
        /// </summary>
        public const string NoCommunicationModule = "None";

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

        /// <summary>
        /// Key of the chosen communication module; null, empty or NoCommunicationModule for none.
        /// </summary>
        public string CommunicationModule { get; set; }

        /// <summary>
        /// Key of the chosen display connection cable (only meaningful with an external display).
        /// </summary>
        public string DisplayConnectionCable { get; set; }

        /// <summary>
        /// Ramp-down time in s for the stopping modes other than coasting.
        /// </summary>
        public double RampDownTime { get; set; }

        /// <summary>
        /// Names of the bool options that are switched on, in declaration order.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> SelectedFunctions
        {
            get
            {
                return this.Options().Where(o => o.Value).Select(o => o.Key).ToList();
            }
        }

        /// <summary>
        /// True when a communication module other than "none" is chosen.
        /// </summary>
        [JsonIgnore]
        public bool HasCommunicationModule
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.CommunicationModule)
                       && this.CommunicationModule != NoCommunicationModule;
            }
        }

        /// <summary>
        /// True when a safety level is asked for, which needs a fail-safe starter.
        /// </summary>
        [JsonIgnore]
        public bool IsSafetyRequired
        {
            get { return this.SafetyLevel != SafetyLevel.Without; }
        }

        /// <summary>
        /// Number of choices that restrict the starter list: the selected bool options plus a
        /// stopping mode other than coasting, a communication module, a safety level and an HMI.
        /// The selection tab shows it as the count of active filters.
        /// </summary>
        [JsonIgnore]
        public int ActiveOptionCount
        {
            get
            {
                int count = this.SelectedFunctions.Count();
                count += this.StoppingMode != StoppingMode.Coasting ? 1 : 0;
                count += this.HasCommunicationModule ? 1 : 0;
                count += this.IsSafetyRequired ? 1 : 0;
                count += this.HMIType != HMIType.NA ? 1 : 0;
                return count;
            }
        }

        /// <summary>
        /// The text id the additional functions form shows for a bool option name, e.g.
        /// "AdditionalForm_TorqueControl_Description"; a few options have older ids.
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

        /// <summary>
        /// Names of all bool options, in declaration order.
        /// </summary>
        public static IEnumerable<string> OptionNames
        {
            get { return new AdditionalFunctions().Options().Select(o => o.Key).ToList(); }
        }

        /// <summary>
        /// A copy, so the form can be edited and cancelled without touching the applied options.
        /// </summary>
        public AdditionalFunctions Clone()
        {
            return (AdditionalFunctions)this.MemberwiseClone();
        }

        /// <summary>
        /// Every bool option with its name. Written out rather than found by reflection, so that a
        /// renamed option is a compile error here and not a silently missing filter.
        /// </summary>
        private IEnumerable<KeyValuePair<string, bool>> Options()
        {
            yield return new KeyValuePair<string, bool>(nameof(this.SideBySideMounting), this.SideBySideMounting);
            yield return new KeyValuePair<string, bool>(nameof(this.HorizontalMounting), this.HorizontalMounting);
            yield return new KeyValuePair<string, bool>(nameof(this.MotorOverloadProtection), this.MotorOverloadProtection);
            yield return new KeyValuePair<string, bool>(nameof(this.ThermistorMotorProtection), this.ThermistorMotorProtection);
            yield return new KeyValuePair<string, bool>(nameof(this.DeviceOverloadProtection), this.DeviceOverloadProtection);
            yield return new KeyValuePair<string, bool>(nameof(this.MotorHeating), this.MotorHeating);
            yield return new KeyValuePair<string, bool>(nameof(this.SlowSpeedMode), this.SlowSpeedMode);
            yield return new KeyValuePair<string, bool>(nameof(this.Autoparameterization), this.Autoparameterization);
            yield return new KeyValuePair<string, bool>(nameof(this.PumpCleaning), this.PumpCleaning);
            yield return new KeyValuePair<string, bool>(nameof(this.AnalogOutput), this.AnalogOutput);
            yield return new KeyValuePair<string, bool>(nameof(this.ConditionMonitoring), this.ConditionMonitoring);
            yield return new KeyValuePair<string, bool>(nameof(this.FullSpeedReverse), this.FullSpeedReverse);
            yield return new KeyValuePair<string, bool>(nameof(this.IntegratedDisplay), this.IntegratedDisplay);
            yield return new KeyValuePair<string, bool>(nameof(this.ExternalDisplay), this.ExternalDisplay);
            yield return new KeyValuePair<string, bool>(nameof(this.IP65DoorMountingKit), this.IP65DoorMountingKit);
            yield return new KeyValuePair<string, bool>(nameof(this.ATEXCertification), this.ATEXCertification);
            yield return new KeyValuePair<string, bool>(nameof(this.TorqueControl), this.TorqueControl);
            yield return new KeyValuePair<string, bool>(nameof(this.BreakawayTorque), this.BreakawayTorque);
            yield return new KeyValuePair<string, bool>(nameof(this.SoftTorque), this.SoftTorque);
            yield return new KeyValuePair<string, bool>(nameof(this.SafetyFunctionality), this.SafetyFunctionality);
            yield return new KeyValuePair<string, bool>(nameof(this.ExternalBypassOperation), this.ExternalBypassOperation);
            yield return new KeyValuePair<string, bool>(nameof(this.AlternativeStoppingFunction), this.AlternativeStoppingFunction);
            yield return new KeyValuePair<string, bool>(nameof(this.WebServer), this.WebServer);
            yield return new KeyValuePair<string, bool>(nameof(this.OpcUaServer), this.OpcUaServer);
            yield return new KeyValuePair<string, bool>(nameof(this.AtexCertificationWithMotorOverloadProtection), this.AtexCertificationWithMotorOverloadProtection);
            yield return new KeyValuePair<string, bool>(nameof(this.AtexCertificationWithThermistorMotorProtection), this.AtexCertificationWithThermistorMotorProtection);
            yield return new KeyValuePair<string, bool>(nameof(this.AtexCertificationWithCompleteMotorProtection), this.AtexCertificationWithCompleteMotorProtection);
        }
    }
}
