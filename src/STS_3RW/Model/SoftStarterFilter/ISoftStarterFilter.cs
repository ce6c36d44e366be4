using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// One selection rule. A filter returns the starters it keeps, in the order it got them
    /// (only the ordering filter reorders); it may set the thermal results on the kept entries.
    /// </summary>
    public interface ISoftStarterFilter
    {
        IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context);
    }

    /// <summary>
    /// A rule that looks at one starter at a time.
    /// </summary>
    public abstract class StarterRuleFilter : ISoftStarterFilter
    {
        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            return starters.Where(s => this.Keeps(s.Starter, context));
        }

        protected abstract bool Keeps(SoftStarter starter, FilterContext context);
    }

    public class FilterContext
    {
        public FilterContext(CalculationModel model, AdditionalFunctions functions, ISoftStarterStartsMaximizer maximizer = null)
        {
            this.Model = model;
            this.Functions = functions ?? new AdditionalFunctions();
            this.Maximizer = maximizer;
        }

        public CalculationModel Model { get; }

        public AdditionalFunctions Functions { get; }

        public ISoftStarterStartsMaximizer Maximizer { get; }
    }

    public interface ISoftStarterStartsMaximizer
    {
        /// <summary>
        /// The largest whole number of starts per hour whose thermal load is at most 100 %, or 0.
        /// </summary>
        int MaxStartsPerHour(SoftStarter starter, CalculationModel model);
    }

    /// <summary>
    /// A catalogue starter that passed the filters, with its thermal results; the starter itself is
    /// shared with the catalogue and never changed.
    /// </summary>
    public class FilteredSoftStarter
    {
        public FilteredSoftStarter(SoftStarter starter)
        {
            this.Starter = starter;
        }

        public SoftStarter Starter { get; }

        /// <summary>
        /// 0 until the thermal selection has run or when not even one start passes.
        /// </summary>
        public int MaxStartsPerHour { get; set; }

        /// <summary>
        /// In percent of the starter's limit, at the model's starts per hour.
        /// </summary>
        public double ThermalLoadPercentage { get; set; }
    }
}
