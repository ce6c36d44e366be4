using System.Collections.Generic;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the application defaults form. Carries the data tab's load type options (key = load
    /// Id string, value = text; predefined and custom loads), so the form offers the same loads.
    /// </summary>
    public class ApplicationDefaultsCommandData
    {
        public ApplicationDefaultsCommandData(IEnumerable<KeyValuePair<string, string>> loadTypeOptions)
        {
            LoadTypeOptions = loadTypeOptions;
        }

        public IEnumerable<KeyValuePair<string, string>> LoadTypeOptions { get; }
    }
}
