using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// On an IT network (isolated neutral) keeps only starters approved for it; on other networks
    /// keeps all.
    /// </summary>
    public class ITNetworkFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            if (!context.Model.Supply.IsITNetwork)
            {
                return starters;
            }

            return starters.Where(s => s.Starter.SupportsITNetwork);
        }
    }

    /// <summary>
    /// Keeps starters whose main voltage range holds the supply voltage.
    /// </summary>
    public class SupplyVoltageFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            double voltage = context.Model.Supply.Voltage;
            return starters.Where(s => voltage >= s.Starter.MinVoltage && voltage <= s.Starter.MaxVoltage);
        }
    }
}
