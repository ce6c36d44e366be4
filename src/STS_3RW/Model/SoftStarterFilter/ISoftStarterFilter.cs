using System.Collections.Generic;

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
    /// What a filter may look at: the calculated model, the chosen additional functions and the
    /// starts maximizer (null when the caller has none; the thermal filter then uses its own).
    /// </summary>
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

    /// <summary>
    /// Finds how often per hour a starter can start the model's motor and load.
    /// </summary>
    public interface ISoftStarterStartsMaximizer
    {
        /// <summary>
        /// The largest whole number of starts per hour whose thermal load is at most 100 %, or 0
        /// when none is.
        /// </summary>
        int MaxStartsPerHour(SoftStarter starter, CalculationModel model);
    }
}
