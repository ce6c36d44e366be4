using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model.Application;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// OX1, the first host, has no pages for the 3RW51 family, so there its starters are dropped.
    /// </summary>
    public class SoftStarter3RW51Filter : StarterRuleFilter
    {
        private readonly IApplicationSettings settings;

        public SoftStarter3RW51Filter(IApplicationSettings settings)
        {
            ArgumentHelper.IsArgumentNull(settings);
            this.settings = settings;
        }

        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            return this.settings.ApplicationPlatform != StsApplicationPlatform.OX1 || StarterVariants.BaseFamily(starter) != "3RW51";
        }
    }

    /// <summary>
    /// When a safety level is asked for, keeps only fail-safe starters. Without one all stay,
    /// because a fail-safe starter also works as a standard one.
    /// </summary>
    public class FailSafesFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            return !context.Functions.IsSafetyRequired || starter.IsFailSafe;
        }
    }

    /// <summary>
    /// Without a safety level, drops a fail-safe starter when a standard starter of the same size
    /// passed: the standard device does the job without the safety extras.
    /// </summary>
    public class ReplaceFailSafeFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            return context.Functions.IsSafetyRequired ? starters : StarterVariants.DropVariants(starters, s => s.IsFailSafe, StarterVariants.SizeKey);
        }
    }

    /// <summary>
    /// Tells which catalogue entries are variants of one device size.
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

        // The same whatever the safety and fan options.
        public static string SizeKey(SoftStarter starter)
        {
            return BaseFamily(starter) + "|" + starter.RatedCurrent.ToString("R", CultureInfo.InvariantCulture) + "|" + starter.IsInsideDelta;
        }

        /// <summary>
        /// Drops each starter with the extra when one without it and with the same key passed.
        /// </summary>
        public static IEnumerable<FilteredSoftStarter> DropVariants(IEnumerable<FilteredSoftStarter> starters, Func<SoftStarter, bool> hasExtra, Func<SoftStarter, string> key)
        {
            var list = starters.ToList();
            var plain = new HashSet<string>(list.Where(s => !hasExtra(s.Starter)).Select(s => key(s.Starter)));
            return list.Where(s => !hasExtra(s.Starter) || !plain.Contains(key(s.Starter))).ToList();
        }
    }

    /// <summary>
    /// When a starter passed both with and without additional fan, drops the fan variant; a fan
    /// variant whose twin without fan did not pass (e.g. thermally) stays.
    /// </summary>
    public class WithAdditionalFanFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            return StarterVariants.DropVariants(starters, s => s.HasAdditionalFan, s => StarterVariants.SizeKey(s) + "|" + s.IsFailSafe);
        }
    }

    /// <summary>
    /// Sorts the result by family and, within a family, by rated current; it runs last.
    /// </summary>
    public class OrderByFamilyFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            return starters.OrderBy(s => s.Starter.Family ?? string.Empty, StringComparer.Ordinal)
                           .ThenBy(s => s.Starter.RatedCurrent)
                           .ToList();
        }
    }
}
