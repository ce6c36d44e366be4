using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;

namespace STS_3RW.Model.SoftStarterRecommendedSettings
{
    /// <summary>
    /// Recommended parameter names and values for a chosen starter and the simulated start, for
    /// each setting the starter has, in list order.
    /// </summary>
    public interface IRecommendSoftStarterSettingsService
    {
        IEnumerable<KeyValuePair<string, string>> GetRecommendedSettings(SoftStarter starter, CalculationModel model);
    }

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
            return this.settings.Where(s => s.IsApplicable(starter, model))
                                .Select(s => new KeyValuePair<string, string>(s.Name, s.Value(starter, model)))
                                .ToList();
        }
    }
}
