using System;
using System.Globalization;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Writes and reads the numbers shown in views, in the user's number culture (set by the
    /// settings from the UI locale), so a value written here parses back to the same number.
    /// </summary>
    public static class DoubleExtensions
    {
        private static CultureInfo culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// The number culture of the views; null sets the invariant culture.
        /// </summary>
        public static CultureInfo Culture
        {
            get => culture;
            set => culture = value ?? CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Formats with exactly <paramref name="decimals"/> decimals and no group separators, e.g.
        /// 1234.5 with 2 gives "1234.50" (or "1234,50" in a comma culture). A value that rounds to
        /// zero is shown without a minus sign.
        /// </summary>
        public static string ToDisplayString(this double value, int decimals)
        {
            if (decimals < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(decimals), decimals, "The number of decimals cannot be negative.");
            }

            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(Culture);
            }

            // Adding 0.0 turns a negative zero into a positive one.
            var rounded = Math.Round(value, Math.Min(decimals, 15), MidpointRounding.AwayFromZero) + 0.0;
            return rounded.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), Culture);
        }

        /// <summary>
        /// Parses a number typed by the user in Culture (group separators and an exponent are
        /// allowed). Null, empty or blank text, and texts that are not a finite number, give false
        /// and 0.
        /// </summary>
        public static bool TryParseDouble(this string text, out double value)
        {
            if (!string.IsNullOrWhiteSpace(text)
                && double.TryParse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, Culture, out value)
                && double.IsFinite(value))
            {
                return true;
            }

            value = 0;
            return false;
        }
    }
}
