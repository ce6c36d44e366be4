using System;
using System.Collections.Generic;
using System.Linq;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Builds list items from an enum.
    /// </summary>
    public static class Options
    {
        /// <summary>
        /// One item per member, in declaration order: key = member name (read back with AsEnum),
        /// value = its localized description.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> Of<TEnum>() where TEnum : struct, Enum
        {
            return Enum.GetValues<TEnum>()
                .Select(member => new KeyValuePair<string, string>(member.ToString(), LocalizationHelper.GetDescription(member)))
                .ToList();
        }
    }
}
