using System.Collections.Generic;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the application defaults form with the data tab's load options (key = load Id,
    /// value = text), so the form offers the same loads.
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
