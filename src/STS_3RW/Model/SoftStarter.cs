using System.Collections.Generic;

namespace STS_3RW.Model
{
    /// <summary>
    /// One soft starter of the catalogue. Physical values are SI, relative values plain factors
    /// (1.0 = 100 %).
    /// </summary>
    public class SoftStarter
    {
        /// <summary>
        /// The unique identifier of the starter in the catalogue.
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
        /// The altitude in m up to which no derating is needed.
        /// </summary>
        public double MaxAltitude { get; set; }

        /// <summary>
        /// The ambient temperature in °C up to which no derating is needed.
        /// </summary>
        public double MaxTemperature { get; set; }

        /// <summary>
        /// The starting voltage range, as factors of the supply voltage.
        /// </summary>
        public double MinStartingVoltage { get; set; }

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
        /// False when the starter has no motor overload protection.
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
        /// The names of the AdditionalFunctions bool options it supports.
        /// </summary>
        public string[] Functions { get; set; } = new string[0];

        public string[] StoppingModes { get; set; } = new string[0];

        public string[] CommunicationModules { get; set; } = new string[0];

        public string[] SafetyLevels { get; set; } = new string[0];

        public string[] HMITypes { get; set; } = new string[0];

        /// <summary>
        /// Key = the code in the article number, value = the text (so too for the two lists below).
        /// </summary>
        public IList<KeyValuePair<string, string>> ControlSupplyVoltages { get; set; } = new List<KeyValuePair<string, string>>();

        public IList<KeyValuePair<string, string>> TerminalTypes { get; set; } = new List<KeyValuePair<string, string>>();

        public IList<KeyValuePair<string, string>> MainVoltages { get; set; } = new List<KeyValuePair<string, string>>();

        public override string ToString()
        {
            return Model;
        }
    }
}
