using System.Collections.Generic;

namespace STS_3RW.Model
{
    /// <summary>
    /// One soft starter of the catalogue, as read from the soft starter table. The values are those
    /// the filters, the thermal check, the article number calculator and the views read; all physical
    /// values are SI, relative values are plain factors (1.0 = 100 %).
    /// </summary>
    public class SoftStarter
    {
        /// <summary>
        /// The identifier of the starter in the catalogue (unique).
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// The device family, e.g. "3RW30" or "3RW55F" for the fail-safe version.
        /// </summary>
        public string Family { get; set; }

        /// <summary>
        /// The base article number; each '*' is a place the options of the order fill in.
        /// </summary>
        public string ArticleNumber { get; set; }

        /// <summary>
        /// The rated operational current Ie in A at 40 °C.
        /// </summary>
        public double RatedCurrent { get; set; }

        /// <summary>
        /// The smallest motor rated current in A the starter can be set to.
        /// </summary>
        public double MinCurrent { get; set; }

        public double MinVoltage { get; set; }

        public double MaxVoltage { get; set; }

        /// <summary>
        /// The installation altitude in m up to which no derating is needed.
        /// </summary>
        public double MaxAltitude { get; set; }

        /// <summary>
        /// The ambient temperature in °C up to which no derating is needed.
        /// </summary>
        public double MaxTemperature { get; set; }

        /// <summary>
        /// The smallest starting voltage the starter can be set to, as factor of the supply voltage.
        /// </summary>
        public double MinStartingVoltage { get; set; }

        /// <summary>
        /// The largest starting voltage the starter can be set to, as factor of the supply voltage.
        /// </summary>
        public double MaxStartingVoltage { get; set; }

        /// <summary>
        /// The longest ramp time in s.
        /// </summary>
        public double MaxRampTime { get; set; }

        public bool HasCurrentLimiting { get; set; }

        /// <summary>
        /// The largest current limit as factor of the rated current Ie.
        /// </summary>
        public double MaxCurrentLimit { get; set; }

        public bool SupportsITNetwork { get; set; }

        public bool IsFailSafe { get; set; }

        public bool HasAdditionalFan { get; set; }

        /// <summary>
        /// True when the starter is connected inside the motor's delta.
        /// </summary>
        public bool IsInsideDelta { get; set; }

        /// <summary>
        /// True when the starter has a bypass for the run state (RBA).
        /// </summary>
        public bool HasRba { get; set; }

        /// <summary>
        /// The overload (trip) class text, e.g. "10" or "10A/10E/20E".
        /// </summary>
        public string OverloadClass { get; set; }

        /// <summary>
        /// False when the starter has no motor overload protection, so the overload class does not apply.
        /// </summary>
        public bool IsOverloadClassApplicable { get; set; }

        /// <summary>
        /// The thermal time constant of the device in s (cooling and heating).
        /// </summary>
        public double ThermalTimeConstant { get; set; }

        /// <summary>
        /// The I²t in A² s the device absorbs from cold to its thermal limit (100 %).
        /// </summary>
        public double ThermalCapacity { get; set; }

        /// <summary>
        /// The names of the additional function options (AdditionalFunctions bool members) it supports.
        /// </summary>
        public string[] Functions { get; set; } = new string[0];

        /// <summary>
        /// The names of the stopping modes it supports.
        /// </summary>
        public string[] StoppingModes { get; set; } = new string[0];

        public string[] CommunicationModules { get; set; } = new string[0];

        /// <summary>
        /// The names of the safety levels it supports.
        /// </summary>
        public string[] SafetyLevels { get; set; } = new string[0];

        /// <summary>
        /// The names of the HMI types it supports.
        /// </summary>
        public string[] HMITypes { get; set; } = new string[0];

        /// <summary>
        /// The control supply voltages; key = the code in the article number, value = the text.
        /// </summary>
        public IList<KeyValuePair<string, string>> ControlSupplyVoltages { get; set; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The terminal types; key = the code in the article number, value = the text.
        /// </summary>
        public IList<KeyValuePair<string, string>> TerminalTypes { get; set; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The main voltage ranges; key = the code in the article number, value = the text.
        /// </summary>
        public IList<KeyValuePair<string, string>> MainVoltages { get; set; } = new List<KeyValuePair<string, string>>();

        public override string ToString()
        {
            return Model;
        }
    }
}
