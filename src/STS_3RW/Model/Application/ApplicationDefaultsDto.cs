/*
 * Holds the application defaults as flat values for storage and turns them back into defaults. The
 * constructor copies supply, site, load id, selection mode and a header clone out of an
 * ApplicationDefaults. The explicit conversion starts from the built-in defaults of the stored
 * unit system and overwrites them with the stored values.
 */
using System;

namespace STS_3RW.Model.Application
{
    /// <summary>The stored (JSON) form of <see cref="ApplicationDefaults"/>.</summary>
    public class ApplicationDefaultsDto
    {
        /// <summary>
        /// Leaves every value at its type default; the stored values arrive through the setters.
        /// </summary>
        public ApplicationDefaultsDto()
        {
        }

        public ApplicationDefaultsDto(ApplicationDefaults defaults)
        {
            Metric = defaults.Metric;
            Voltage = defaults.Supply.Voltage;
            Frequency = defaults.Supply.Frequency;
            IsITNetwork = defaults.Supply.IsITNetwork;
            Temperature = defaults.EnvironmentalCondition.Temperature;
            Altitude = defaults.EnvironmentalCondition.Altitude;
            LoadId = defaults.LoadId;
            MotorSelectionTypeIsRatedCurrent = defaults.MotorSelectionTypeIsRatedCurrent;
            // A null header stays null here, and the conversion back then keeps the built-in
            // header.
            ReportHeaderData = defaults.ReportHeaderData?.Clone();
        }

        public MetricSystem Metric { get; set; }

        public double Voltage { get; set; }

        public double Frequency { get; set; }

        public bool IsITNetwork { get; set; }

        public double Temperature { get; set; }

        public double Altitude { get; set; }

        public string LoadId { get; set; }

        public bool MotorSelectionTypeIsRatedCurrent { get; set; }

        public ReportHeaderData ReportHeaderData { get; set; }

        /// <summary>A missing load id or header falls back to the built-in one.</summary>
        public static explicit operator ApplicationDefaults(ApplicationDefaultsDto dto)
        {
            // Because the conversion starts from the built-in defaults, only the load id and
            // header can fall back; supply and site values are always overwritten, even when they
            // are zero.
            var defaults = new ApplicationDefaults(dto.Metric);
            defaults.Supply.Voltage = dto.Voltage;
            defaults.Supply.Frequency = dto.Frequency;
            defaults.Supply.IsITNetwork = dto.IsITNetwork;
            defaults.EnvironmentalCondition.Temperature = dto.Temperature;
            defaults.EnvironmentalCondition.Altitude = dto.Altitude;
            // A null or empty load id keeps the built-in linear load.
            if (!string.IsNullOrEmpty(dto.LoadId))
            {
                defaults.LoadId = dto.LoadId;
            }

            defaults.MotorSelectionTypeIsRatedCurrent = dto.MotorSelectionTypeIsRatedCurrent;
            if (dto.ReportHeaderData != null)
            {
                // A new simulation is dated on its own day, not on the day the defaults were saved.
                defaults.ReportHeaderData = dto.ReportHeaderData.Clone();
                defaults.ReportHeaderData.ProjectDate = DateTime.Today;
            }

            return defaults;
        }
    }
}
