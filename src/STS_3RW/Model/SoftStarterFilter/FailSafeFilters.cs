using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// When a safety level is asked for, keeps only fail-safe starters. Without one all starters
    /// stay, because a fail-safe starter also works as a standard one; ReplaceFailSafeFilter later
    /// removes a fail-safe starter that has a standard twin.
    /// </summary>
    public class FailSafesFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            if (!context.Functions.IsSafetyRequired)
            {
                return starters;
            }

            return starters.Where(s => s.Starter.IsFailSafe);
        }
    }

    /// <summary>
    /// When no safety level is asked for and both a fail-safe starter and a standard starter of the
    /// same size (same base family, rated current and connection) passed, drops the fail-safe one:
    /// the standard device does the job without the safety extras.
    /// </summary>
    public class ReplaceFailSafeFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            if (context.Functions.IsSafetyRequired)
            {
                return starters;
            }

            var list = starters.ToList();
            var standardSizes = new HashSet<string>(list.Where(s => !s.Starter.IsFailSafe).Select(s => StarterVariants.SizeKey(s.Starter)));
            return list.Where(s => !s.Starter.IsFailSafe || !standardSizes.Contains(StarterVariants.SizeKey(s.Starter))).ToList();
        }
    }

    /// <summary>
    /// Keys that tell which catalogue entries are variants of one device size.
    /// </summary>
    public static class StarterVariants
    {
        /// <summary>
        /// Family without the fail-safe suffix "F" (e.g. "3RW55F" gives "3RW55").
        /// </summary>
        public static string BaseFamily(SoftStarter starter)
        {
            string family = starter.Family ?? string.Empty;
            return family.EndsWith("F") ? family.Substring(0, family.Length - 1) : family;
        }

        /// <summary>
        /// Base family, rated current and inside-delta connection: the same size whatever the
        /// safety and fan options.
        /// </summary>
        public static string SizeKey(SoftStarter starter)
        {
            return BaseFamily(starter) + "|" + starter.RatedCurrent.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "|" + starter.IsInsideDelta;
        }

        /// <summary>
        /// Size and safety: two entries with this key differ only in the additional fan.
        /// </summary>
        public static string FanVariantKey(SoftStarter starter)
        {
            return SizeKey(starter) + "|" + starter.IsFailSafe;
        }
    }
}
