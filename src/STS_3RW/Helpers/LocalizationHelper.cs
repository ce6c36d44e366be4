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
        /// <summary>
        /// Logical name of the embedded strings resource (src/Resources/Strings.resx).
        /// </summary>
        private const string ResourceBaseName = "Ralranor.Engine.Resources.Strings";

        private static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en");

        private static readonly ResourceManager Resources =
            new ResourceManager(ResourceBaseName, typeof(LocalizationHelper).Assembly);

        private static CultureInfo cultureInf = DefaultCulture;

        /// <summary>
        /// The UI culture texts are looked up in; null sets English.
        /// </summary>
        public static CultureInfo CultureInf
        {
            get => cultureInf;
            set => cultureInf = value ?? DefaultCulture;
        }

        /// <summary>
        /// The text for <paramref name="id"/> in CultureInf, or the id itself when there is none.
        /// </summary>
        public static string GetString(string id)
        {
            return GetString(id, null);
        }

        /// <summary>
        /// The text for <paramref name="id"/> in <paramref name="culture"/> (null = CultureInf),
        /// falling back to English and then to the id itself. A null or empty id comes back as
        /// it is.
        /// </summary>
        public static string GetString(string id, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(id))
            {
                return id;
            }

            return Resources.GetString(id, culture ?? CultureInf) ?? id;
        }

        /// <summary>
        /// The text of the [Description] id on an enum member, or the member name when it has
        /// none (also for values that are no single member).
        /// </summary>
        public static string GetDescription(Enum value)
        {
            ArgumentHelper.IsArgumentNull(value);

            var name = value.ToString();
            var field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
            var description = field?.GetCustomAttribute<DescriptionAttribute>();

            return description == null || string.IsNullOrEmpty(description.Description)
                ? name
                : GetString(description.Description);
        }
    }
}
