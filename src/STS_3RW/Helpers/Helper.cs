using System.Collections.Generic;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Small helpers for views.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Wraps one value in a sequence, e.g. a single selection exposed as a list of selections.
        /// </summary>
        public static IEnumerable<T> GetSingleValueAsEnumerable<T>(this T value)
        {
            return new[] { value };
        }
    }
}
