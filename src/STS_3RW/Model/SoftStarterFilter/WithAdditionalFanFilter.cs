using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// When a starter passed both with and without additional fan, drops the fan variant: the
    /// variant without fan is enough and needs no extra part. A fan variant whose twin without fan
    /// did not pass (e.g. thermally) stays.
    /// </summary>
    public class WithAdditionalFanFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            var list = starters.ToList();
            var withoutFan = new HashSet<string>(list.Where(s => !s.Starter.HasAdditionalFan).Select(s => StarterVariants.FanVariantKey(s.Starter)));
            return list.Where(s => !s.Starter.HasAdditionalFan || !withoutFan.Contains(StarterVariants.FanVariantKey(s.Starter))).ToList();
        }
    }

    /// <summary>
    /// Sorts the result by family and, within a family, by rated current; it runs last.
    /// </summary>
    public class OrderByFamilyFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            return starters.OrderBy(s => s.Starter.Family ?? string.Empty, System.StringComparer.Ordinal)
                           .ThenBy(s => s.Starter.RatedCurrent)
                           .ToList();
        }
    }
}
