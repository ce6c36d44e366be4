using System.Collections.Generic;
using STS_3RW.Helpers;
using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// The thermal selection: keeps starters whose thermal load at the model's starts per hour is
    /// at most 100 %, and records on each that load and the largest starts per hour it allows.
    /// </summary>
    public class SelectStarterFilter : ISoftStarterFilter
    {
        private readonly ThermalValidator validator;

        public SelectStarterFilter(ThermalValidator validator)
        {
            ArgumentHelper.IsArgumentNull(validator);
            this.validator = validator;
        }

        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            CalculationModel model = context.Model;
            var kept = new List<FilteredSoftStarter>();
            foreach (FilteredSoftStarter starter in starters)
            {
                double thermalLoad = this.validator.ThermalLoadPercentage(starter.Starter, model, model.StartsPerHour);
                if (thermalLoad <= ThermalValidator.MaxThermalLoadPercentage)
                {
                    starter.ThermalLoadPercentage = thermalLoad;
                    starter.MaxStartsPerHour = context.Maximizer.MaxStartsPerHour(starter.Starter, model);
                    kept.Add(starter);
                }
            }

            return kept;
        }
    }

    /// <summary>
    /// Tries the starts per hour from UpperLimit down, so no assumption is made about how the
    /// thermal load grows with the number of starts.
    /// </summary>
    public class NumberOfStartsMaximizer : ISoftStarterStartsMaximizer
    {
        public const int UpperLimit = 100;

        private readonly ThermalValidator validator;

        public NumberOfStartsMaximizer(ThermalValidator validator)
        {
            ArgumentHelper.IsArgumentNull(validator);
            this.validator = validator;
        }

        public int MaxStartsPerHour(SoftStarter starter, CalculationModel model)
        {
            for (int starts = UpperLimit; starts >= 1; starts--)
            {
                if (this.validator.IsValid(starter, model, starts))
                {
                    return starts;
                }
            }

            return 0;
        }
    }
}
