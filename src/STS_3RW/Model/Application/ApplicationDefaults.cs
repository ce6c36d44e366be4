using System;
using System.Linq;

namespace STS_3RW.Model.Application
{
    /// <summary>
    /// What a new simulation starts from in one unit system: supply, site, default load, how the
    /// motor is chosen automatically and the report header.
    /// </summary>
    public class ApplicationDefaults
    {
        /// <summary>The built-in defaults of the unit system.</summary>
        public ApplicationDefaults(MetricSystem metric)
        {
            Metric = metric;
            Supply = new Supply(metric);
            EnvironmentalCondition = new EnvironmentalCondition(metric);
            LoadId = Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear).Id.ToString();
            ReportHeaderData = new ReportHeaderData
            {
                ProjectDate = DateTime.Today,
                ProjectName = string.Empty,
                ActiveCulture = "en"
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

        public static ApplicationDefaults BuiltIn(MetricSystem metric)
        {
            return new ApplicationDefaults(metric);
        }
    }
}
