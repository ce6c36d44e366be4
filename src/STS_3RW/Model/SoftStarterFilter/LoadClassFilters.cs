using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// For a simulation based on a heavy load class (one that needs overload class 20 or more),
    /// keeps only starters with RBA, whose bypass takes the run current so the device stays cool
    /// between long, heavy starts. Other simulations keep all starters.
    /// </summary>
    public class RbaFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            if (!LoadClassRules.IsHeavy(context.Model))
            {
                return starters;
            }

            return starters.Where(s => s.Starter.HasRba);
        }
    }

    /// <summary>
    /// For a simulation based on a load class other than None, keeps starters with motor overload
    /// protection whose highest settable overload class reaches the class the load class needs.
    /// Other simulations keep all starters.
    /// </summary>
    public class OverloadClassFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            int required = LoadClassRules.RequiredOverloadClass(model.LoadClass);
            if (!model.IsSimulationBasedOnLoadClass || required <= 0)
            {
                return starters;
            }

            return starters.Where(s => s.Starter.IsOverloadClassApplicable
                                       && LoadClassRules.HighestOverloadClass(s.Starter) >= required);
        }
    }

    /// <summary>
    /// Overload classes (trip classes: 10, 20, 30) of load classes and starters.
    /// </summary>
    public static class LoadClassRules
    {
        /// <summary>Lowest overload class that counts as heavy starting.</summary>
        public const int HeavyOverloadClass = 20;

        /// <summary>
        /// The overload class a load class needs: a number in the load class's name (e.g.
        /// "Class20") when it has one; otherwise 10 per position in the enum, which is ordered
        /// from no load class (None, 0 = no requirement) over Normal (10) to Heavy (20).
        /// </summary>
        public static int RequiredOverloadClass(ReducedOverLoadClassType loadClass)
        {
            Match number = Regex.Match(loadClass.ToString(), @"\d+");
            if (number.Success)
            {
                return int.Parse(number.Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            int position = Array.IndexOf(Enum.GetValues(typeof(ReducedOverLoadClassType)), loadClass);
            return 10 * Math.Max(position, 0);
        }

        /// <summary>
        /// True for a simulation based on a load class that needs at least HeavyOverloadClass.
        /// </summary>
        public static bool IsHeavy(CalculationModel model)
        {
            return model.IsSimulationBasedOnLoadClass && RequiredOverloadClass(model.LoadClass) >= HeavyOverloadClass;
        }

        /// <summary>
        /// The highest class in the starter's overload class text ("10A/10E/20E" gives 20); 0 when
        /// the text has no number.
        /// </summary>
        public static int HighestOverloadClass(SoftStarter starter)
        {
            return Regex.Matches(starter.OverloadClass ?? string.Empty, @"\d+")
                        .Select(m => int.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture))
                        .DefaultIfEmpty(0)
                        .Max();
        }
    }
}
