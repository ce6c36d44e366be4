using System;
using System.Globalization;

namespace STS_3RW.Helpers
{
    /// <summary>
    /// Writes and reads the numbers shown in views in the user's number culture (set by the
    /// settings from the UI locale).
    /// </summary>
    public static class DoubleExtensions
    {
        public static CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// Formats with exactly that many decimals and no group separators, e.g. 1234.5 with 2
        /// gives "1234.50" (or "1234,50" in a comma culture).
        /// </summary>
        public static string ToDisplayString(this double value, int decimals)
        {
            // Adding 0.0 turns a negative zero into a positive one, so -0.0001 is shown as 0.00.
            var rounded = Math.Round(value, decimals, MidpointRounding.AwayFromZero) + 0.0;
            return rounded.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), Culture);
        }

        /// <summary>
        /// Parses a number typed by the user in Culture (group separators and an exponent are
        /// allowed). Texts that are no finite number give false and 0.
        /// </summary>
        public static bool TryParseDouble(this string text, out double value)
        {
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, Culture, out value) && double.IsFinite(value))
            {
                return true;
            }

            value = 0;
            return false;
        }
    }
}
