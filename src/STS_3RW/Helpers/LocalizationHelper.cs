using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Looks up user-facing texts by id. The embedded English resource holds only the texts that
    /// code formats with {0}; for every other id the id itself is returned, so the host can map
    /// ids to its own texts.
    /// </summary>
    public static class LocalizationHelper
    {
        private static readonly ResourceManager Resources =
            new ResourceManager("Ralranor.Engine.Resources.Strings", typeof(LocalizationHelper).Assembly);

        /// <summary>
        /// The UI culture texts are looked up in.
        /// </summary>
        public static CultureInfo UICulture { get; set; } = CultureInfo.GetCultureInfo("en");

        public static string GetString(string id)
        {
            return GetString(id, null);
        }

        /// <summary>
        /// The text for the id in the culture (null = UICulture), falling back to English and
        /// then to the id itself.
        /// </summary>
        public static string GetString(string id, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(id))
            {
                return id;
            }

            return Resources.GetString(id, culture ?? UICulture) ?? id;
        }

        /// <summary>
        /// The text of the [Description] id on an enum member, or the member name when it has none.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            var name = value.ToString();
            var description = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description;
            return string.IsNullOrEmpty(description) ? name : GetString(description);
        }
    }
}
