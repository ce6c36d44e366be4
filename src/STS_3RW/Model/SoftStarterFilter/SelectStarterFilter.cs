using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// The thermal selection: keeps starters whose thermal load at the model's starts per hour is
    /// at most 100 %, and records on each kept starter that load and the largest number of starts
    /// per hour it allows (from the context's maximizer, or one on the same validator).
    /// </summary>
    public class SelectStarterFilter : ISoftStarterFilter
    {
        private readonly ThermalValidator validator;
        private readonly ISoftStarterStartsMaximizer ownMaximizer;

        public SelectStarterFilter(ThermalValidator validator)
        {
            ArgumentHelper.IsArgumentNull(validator);
            this.validator = validator;
            this.ownMaximizer = new NumberOfStartsMaximizer(validator);
        }

        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            ISoftStarterStartsMaximizer maximizer = context.Maximizer ?? this.ownMaximizer;
            var kept = new List<FilteredSoftStarter>();
            foreach (FilteredSoftStarter starter in starters)
            {
                double load = this.validator.ThermalLoadPercentage(starter.Starter, model, model.StartsPerHour);
                if (load > ThermalValidator.MaxThermalLoadPercentage)
                {
                    continue;
                }

                starter.ThermalLoadPercentage = load;
                starter.MaxStartsPerHour = maximizer.MaxStartsPerHour(starter.Starter, model);
                kept.Add(starter);
            }

            return kept;
        }
    }
}
