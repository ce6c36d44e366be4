using System;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Parses enum member names stored as text (list keys, settings, saved files).
    /// </summary>
    public static class StringEnumExtensions
    {
        /// <summary>
        /// Returns the member of <typeparamref name="T"/> named <paramref name="value"/> (exact
        /// name, as Enum.ToString writes it). Throws ArgumentNullException for null and
        /// ArgumentException for a text that names no member, numbers included.
        /// </summary>
        public static T AsEnum<T>(this string value) where T : struct, Enum
        {
            ArgumentHelper.IsArgumentNull(value);

            var name = value.Trim();
            if (Enum.TryParse(name, false, out T result) && Enum.IsDefined(result) && !IsNumber(name))
            {
                return result;
            }

            throw new ArgumentException($"'{value}' is not a member of {typeof(T).Name}.", nameof(value));
        }

        private static bool IsNumber(string name)
        {
            return name.Length > 0 && (char.IsDigit(name[0]) || name[0] == '-' || name[0] == '+');
        }
    }
}
