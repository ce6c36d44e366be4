using STS_3RW.Helpers;
using STS_3RW.Model.ThermalData;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Finds the largest number of starts per hour, up to UpperLimit, at which the thermal
    /// validator still accepts the starter. The candidates are tried from the top down, so no
    /// assumption is made about how the thermal load grows with the number of starts.
    /// </summary>
    public class NumberOfStartsMaximizer : ISoftStarterStartsMaximizer
    {
        /// <summary>The largest number of starts per hour reported.</summary>
        public const int UpperLimit = 100;

        private readonly ThermalValidator validator;

        public NumberOfStartsMaximizer(ThermalValidator validator)
        {
            ArgumentHelper.IsArgumentNull(validator);
            this.validator = validator;
        }

        public int MaxStartsPerHour(SoftStarter starter, CalculationModel model)
        {
            ArgumentHelper.IsArgumentNull(starter);
            ArgumentHelper.IsArgumentNull(model);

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
