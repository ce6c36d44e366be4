using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace STS_3RW.Model.SaveProject
{
    /// <summary>
    /// The form a project file (.sts) and a saved state are written in: plain JSON of this class,
    /// values SI like the model objects, enums by name. The update rules change the JSON of older
    /// files into this form before it is read.
    /// </summary>
    public class ProjectFile
    {
        /// <summary>
        /// The serializer options every project file is written and read with: indented, enums as
        /// their names, property names as declared (read without regard to case).
        /// </summary>
        public static readonly JsonSerializerOptions SerializerOptions = CreateOptions();

        /// <summary>Save version of the application that wrote the file (e.g. "01.22").</summary>
        public string SaveVersion { get; set; }

        /// <summary>Application version that wrote the file; for information only.</summary>
        public string ApplicationVersion { get; set; }

        /// <summary>Unit system the project was shown in when it was saved.</summary>
        public MetricSystem Metric { get; set; }

        public ProjectSupply Supply { get; set; } = new ProjectSupply();

        public ProjectEnvironment Environment { get; set; } = new ProjectEnvironment();

        /// <summary>The motor of the data tab (catalogue or custom).</summary>
        public Motor Motor { get; set; }

        /// <summary>The load with its curve (predefined or custom).</summary>
        public Load Load { get; set; }

        /// <summary>The load-side and application parameters of the calculation model.</summary>
        public ProjectParameters Parameters { get; set; } = new ProjectParameters();

        /// <summary>True: the data tab chooses the motor by rated current, false: by rated power.</summary>
        public bool IsAutoSelectionWrtRatedCurrent { get; set; }

        public AdditionalFunctions AdditionalFunctions { get; set; } = new AdditionalFunctions();

        /// <summary>The chosen soft starter and its options.</summary>
        public ProjectSelection Selection { get; set; } = new ProjectSelection();

        public ReportHeaderData ReportHeaderData { get; set; }

        /// <summary>
        /// The file as JSON text.
        /// </summary>
        public string ToJson()
        {
            return JsonSerializer.Serialize(this, SerializerOptions);
        }

        /// <summary>
        /// Reads a file from its (updated) JSON; a JSON null gives null.
        /// </summary>
        public static ProjectFile FromJson(JsonObject json)
        {
            return json.Deserialize<ProjectFile>(SerializerOptions);
        }

        private static JsonSerializerOptions CreateOptions()
        {
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNameCaseInsensitive = true,
                // A value the model could not compute (NaN) must not make the whole file unwritable.
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
            };
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }
    }

    /// <summary>
    /// The mains supply: line voltage in V, frequency in Hz.
    /// </summary>
    public class ProjectSupply
    {
        /// <summary>
        /// The built-in SI supply, so a file lacking a value gets the default.
        /// </summary>
        public ProjectSupply()
            : this(new Supply(MetricSystem.SI))
        {
        }

        public ProjectSupply(Supply supply)
        {
            Voltage = supply.Voltage;
            Frequency = supply.Frequency;
            IsITNetwork = supply.IsITNetwork;
        }

        public double Voltage { get; set; }

        public double Frequency { get; set; }

        public bool IsITNetwork { get; set; }
    }

    /// <summary>
    /// The site: ambient temperature in °C, altitude in m.
    /// </summary>
    public class ProjectEnvironment
    {
        /// <summary>
        /// The built-in SI site, so a file lacking a value gets the default.
        /// </summary>
        public ProjectEnvironment()
            : this(new EnvironmentalCondition(MetricSystem.SI))
        {
        }

        public ProjectEnvironment(EnvironmentalCondition environment)
        {
            Temperature = environment.Temperature;
            Altitude = environment.Altitude;
        }

        public double Temperature { get; set; }

        public double Altitude { get; set; }
    }

    /// <summary>
    /// The parameters of <see cref="CalculationModel"/> besides supply, site, motor and load, with
    /// the model's names and units.
    /// </summary>
    public class ProjectParameters
    {
        /// <summary>
        /// The defaults of a new model, so a file lacking a value gets the model's default.
        /// </summary>
        public ProjectParameters()
            : this(new CalculationModel(MetricSystem.SI))
        {
        }

        public ProjectParameters(CalculationModel model)
        {
            LoadTorqueAtRatedSpeed = model.LoadTorqueAtRatedSpeed;
            LoadMomentOfInertia = model.LoadMomentOfInertia;
            EstimatorType = model.EstimatorType;
            MeasuredStartingTime = model.MeasuredStartingTime;
            MeasuredStartingType = model.MeasuredStartingType;
            IsSimulationBasedOnLoadClass = model.IsSimulationBasedOnLoadClass;
            LoadClass = model.LoadClass;
            RelStartingCurrentLimit = model.RelStartingCurrentLimit;
            StartingVoltage = model.StartingVoltage;
            RampTime = model.RampTime;
            IsCurrentLimiting = model.IsCurrentLimiting;
            CurrentLimit = model.CurrentLimit;
            StartsPerHour = model.StartsPerHour;
            OnPeriod = model.OnPeriod;
        }

        public double LoadTorqueAtRatedSpeed { get; set; }

        public double LoadMomentOfInertia { get; set; }

        public MomentOfInertiaEstimatorType EstimatorType { get; set; }

        public double MeasuredStartingTime { get; set; }

        public StartingTimeType MeasuredStartingType { get; set; }

        public bool IsSimulationBasedOnLoadClass { get; set; }

        public ReducedOverLoadClassType LoadClass { get; set; }

        public double RelStartingCurrentLimit { get; set; }

        public double StartingVoltage { get; set; }

        public double RampTime { get; set; }

        public bool IsCurrentLimiting { get; set; }

        public double CurrentLimit { get; set; }

        public double StartsPerHour { get; set; }

        public double OnPeriod { get; set; }
    }

    /// <summary>
    /// The soft starter chosen on the selection tab (its model id) and the options of its final
    /// article number; null values mean nothing chosen.
    /// </summary>
    public class ProjectSelection
    {
        public string SelectedStarterId { get; set; }

        public string ControlSupplyVoltage { get; set; }

        public string TerminalType { get; set; }

        public string MainSupplyVoltage { get; set; }
    }
}
