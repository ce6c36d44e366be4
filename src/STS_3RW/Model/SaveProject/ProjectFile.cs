using System.Text.Json;
using System.Text.Json.Serialization;

namespace STS_3RW.Model.SaveProject
{
    /// <summary>
    /// The form a project file (.sts) and a saved state are written in: plain JSON of this class,
    /// values SI like the model objects, enums by name. The update rules bring older files' JSON
    /// into this form before it is read.
    /// </summary>
    public class ProjectFile
    {
        public static readonly JsonSerializerOptions SerializerOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            // A value the model could not compute (NaN) must not make the whole file unwritable.
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>Save version of the application that wrote the file (e.g. "01.22").</summary>
        public string SaveVersion { get; set; }

        /// <summary>Unit system the project was shown in when it was saved.</summary>
        public MetricSystem Metric { get; set; }

        public ProjectSupply Supply { get; set; } = new ProjectSupply();

        public ProjectEnvironment Environment { get; set; } = new ProjectEnvironment();

        public Motor Motor { get; set; }

        public Load Load { get; set; }

        public ProjectParameters Parameters { get; set; } = new ProjectParameters();

        /// <summary>True: the data tab chooses the motor by rated current, false: by rated power.</summary>
        public bool IsAutoSelectionWrtRatedCurrent { get; set; }

        public AdditionalFunctions AdditionalFunctions { get; set; } = new AdditionalFunctions();

        public ProjectSelection Selection { get; set; } = new ProjectSelection();

        public ReportHeaderData ReportHeaderData { get; set; }
    }

    /// <summary>
    /// The mains supply: line voltage in V, frequency in Hz. A file lacking a value gets the
    /// built-in default.
    /// </summary>
    public class ProjectSupply
    {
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
    /// The site: ambient temperature in °C, altitude in m. A file lacking a value gets the
    /// built-in default.
    /// </summary>
    public class ProjectEnvironment
    {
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
    /// The parameters of <see cref="CalculationModel"/> besides supply, site, motor and load, under
    /// the model's names and units; a file lacking a value gets a new model's. They are declared
    /// in the order the model must take them: the estimator before the inertia (with an estimator
    /// on, each calculation replaces the inertia).
    /// </summary>
    public class ProjectParameters
    {
        public ProjectParameters()
            : this(new CalculationModel(MetricSystem.SI))
        {
        }

        public ProjectParameters(CalculationModel model)
        {
            Copy(model, this);
        }

        public MomentOfInertiaEstimatorType EstimatorType { get; set; }

        public StartingTimeType MeasuredStartingType { get; set; }

        public double MeasuredStartingTime { get; set; }

        public double LoadTorqueAtRatedSpeed { get; set; }

        public double LoadMomentOfInertia { get; set; }

        public ReducedOverLoadClassType LoadClass { get; set; }

        public bool IsSimulationBasedOnLoadClass { get; set; }

        public double RelStartingCurrentLimit { get; set; }

        public double StartingVoltage { get; set; }

        public double RampTime { get; set; }

        public bool IsCurrentLimiting { get; set; }

        public double CurrentLimit { get; set; }

        public double StartsPerHour { get; set; }

        public double OnPeriod { get; set; }

        /// <summary>
        /// Sets the parameters on the model; after SetLoad, which resets the load torque.
        /// </summary>
        public void ApplyTo(CalculationModel model)
        {
            Copy(this, model);
        }

        private static void Copy(object source, object target)
        {
            foreach (var property in typeof(ProjectParameters).GetProperties())
            {
                var value = source.GetType().GetProperty(property.Name).GetValue(source);
                target.GetType().GetProperty(property.Name).SetValue(target, value);
            }
        }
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
