using STS_3RW.Helpers;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// A catalogue starter that passed the filters, with the thermal results the selection list
    /// shows for it. The starter itself is shared with the catalogue and never changed.
    /// </summary>
    public class FilteredSoftStarter
    {
        public FilteredSoftStarter(SoftStarter starter)
        {
            ArgumentHelper.IsArgumentNull(starter);
            this.Starter = starter;
        }

        public SoftStarter Starter { get; }

        /// <summary>
        /// Largest number of starts per hour at which the starter stays within its thermal limit;
        /// 0 until the thermal selection has run or when not even one start passes.
        /// </summary>
        public int MaxStartsPerHour { get; set; }

        /// <summary>
        /// Thermal load in percent of the starter's limit at the model's starts per hour.
        /// </summary>
        public double ThermalLoadPercentage { get; set; }
    }
}
