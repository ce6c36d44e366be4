using System;
using System.Linq;

namespace STS_3RW.Model.Application
{
    /// <summary>
    /// What a new simulation starts from in one unit system: supply, site, default load, how the
    /// motor is chosen automatically and the report header. Values are SI like every model object.
    /// </summary>
    public class ApplicationDefaults
    {
        /// <summary>
        /// The built-in defaults of the unit system: 400 V 50 Hz, 40 °C, 1000 m (SI) or 460 V 60 Hz,
        /// 104 °F, 3300 ft (ASMS); the linear load; motor chosen by rated power.
        /// </summary>
        public ApplicationDefaults(MetricSystem metric)
        {
            Metric = metric;
            Supply = new Supply(metric);
            EnvironmentalCondition = new EnvironmentalCondition(metric);
            LoadId = Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear).Id.ToString();
            MotorSelectionTypeIsRatedCurrent = false;
            ReportHeaderData = new ReportHeaderData
            {
                ProjectDate = DateTime.Today,
                ProjectName = string.Empty,
                ActiveCulture = "en",
                CoordinationType = CoordinationType.None,
                SCCRType = SCCRType.None
            };
        }

        public MetricSystem Metric { get; }

        public Supply Supply { get; }

        public EnvironmentalCondition EnvironmentalCondition { get; }

        /// <summary>Id (Guid text) of the predefined or custom load a new simulation uses.</summary>
        public string LoadId { get; set; }

        /// <summary>True: the motor is chosen by rated current; false: by rated power.</summary>
        public bool MotorSelectionTypeIsRatedCurrent { get; set; }

        public ReportHeaderData ReportHeaderData { get; set; }

        /// <summary>
        /// The built-in defaults of the unit system (same as the constructor).
        /// </summary>
        public static ApplicationDefaults BuiltIn(MetricSystem metric)
        {
            return new ApplicationDefaults(metric);
        }
    }
}
