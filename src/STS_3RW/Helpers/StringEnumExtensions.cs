using System;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Parses enum member names stored as text (list keys, settings, saved files).
    /// </summary>
    public static class StringEnumExtensions
    {
        /// <summary>
        /// The member of that name; throws ArgumentException for a text that names none.
        /// </summary>
        public static T AsEnum<T>(this string value) where T : struct, Enum
        {
            return Enum.Parse<T>(value);
        }
    }
}
