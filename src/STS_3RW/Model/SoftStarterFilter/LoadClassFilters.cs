using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// For a simulation based on the heavy load class, keeps only starters with RBA, whose bypass
    /// takes the run current so the device stays cool between long, heavy starts.
    /// </summary>
    public class RbaFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            CalculationModel model = context.Model;
            return !model.IsSimulationBasedOnLoadClass || model.LoadClass != ReducedOverLoadClassType.Heavy || starter.HasRba;
        }
    }

    /// <summary>
    /// For a simulation based on a load class other than None, keeps starters with motor overload
    /// protection whose highest overload class reaches the class the load class needs.
    /// </summary>
    public class OverloadClassFilter : StarterRuleFilter
    {
        protected override bool Keeps(SoftStarter starter, FilterContext context)
        {
            CalculationModel model = context.Model;
            int required = LoadClassRules.RequiredOverloadClass(model.LoadClass);
            return !model.IsSimulationBasedOnLoadClass
                   || required <= 0
                   || (starter.IsOverloadClassApplicable && LoadClassRules.OverloadClasses(starter).LastOrDefault() >= required);
        }
    }

    public static class LoadClassRules
    {
        /// <summary>
        /// None needs no class, Normal class 10 and Heavy class 20.
        /// </summary>
        public static int RequiredOverloadClass(ReducedOverLoadClassType loadClass)
        {
            return 10 * (int)loadClass;
        }

        /// <summary>
        /// The classes in the starter's overload class text ("10A/10E/20E" gives 10, 20), ascending.
        /// </summary>
        public static List<int> OverloadClasses(SoftStarter starter)
        {
            return Regex.Matches(starter.OverloadClass ?? string.Empty, @"\d+")
                        .Select(m => int.Parse(m.Value, CultureInfo.InvariantCulture))
                        .Distinct()
                        .OrderBy(c => c)
                        .ToList();
        }
    }
}
