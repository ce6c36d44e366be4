using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;

namespace STS_3RW.Model.SoftStarterRecommendedSettings
{
    /// <summary>
    /// Recommended parameter values for a chosen starter and the simulated start (for the report).
    /// </summary>
    public interface IRecommendSoftStarterSettingsService
    {
        /// <summary>
        /// Setting name text to value text, for each setting the starter has, in the order of the
        /// settings list.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> GetRecommendedSettings(SoftStarter starter, CalculationModel model);
    }

    /// <summary>
    /// Asks each setting of the list, in its order, whether it applies and what its value is.
    /// </summary>
    public class RecommendSoftStarterSettingsService : IRecommendSoftStarterSettingsService
    {
        private readonly List<RecommendedSetting> settings;

        public RecommendSoftStarterSettingsService(List<RecommendedSetting> settings)
        {
            ArgumentHelper.IsArgumentNull(settings);
            this.settings = settings;
        }

        public IEnumerable<KeyValuePair<string, string>> GetRecommendedSettings(SoftStarter starter, CalculationModel model)
        {
            ArgumentHelper.IsArgumentNull(starter);
            ArgumentHelper.IsArgumentNull(model);

            return this.settings.Where(s => s.IsApplicable(starter, model))
                                .Select(s => new KeyValuePair<string, string>(s.Name, s.Value(starter, model)))
                                .ToList();
        }
    }
}
