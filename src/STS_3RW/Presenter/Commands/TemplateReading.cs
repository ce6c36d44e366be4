using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using STS_3RW.Helpers;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Reading of import template rows as IExcelTemplateReadingService gives them (column name ->
    /// cell text). Column names are matched without case, blanks, punctuation and a unit in
    /// brackets, so "Rated power [kW]" is the column "RatedPower". The template version sits in
    /// the column "TemplateVersion" of the first data row.
    /// </summary>
    internal static class TemplateReading
    {
        public const string VersionColumn = "TemplateVersion";

        /// <summary>
        /// The rows with normalized column names, without rows whose cells are all empty.
        /// </summary>
        public static IList<IDictionary<string, string>> Normalize(IEnumerable<IDictionary<string, string>> rows)
        {
            var result = new List<IDictionary<string, string>>();
            foreach (var row in rows ?? Enumerable.Empty<IDictionary<string, string>>())
            {
                if (row == null || row.Values.All(string.IsNullOrWhiteSpace))
                {
                    continue;
                }

                var normalized = new Dictionary<string, string>();
                foreach (var cell in row.Where(c => c.Key != null))
                {
                    normalized[NormalizeName(cell.Key)] = cell.Value?.Trim();
                }

                result.Add(normalized);
            }

            return result;
        }

        /// <summary>
        /// True when the first row's version cell names the supported template version.
        /// </summary>
        public static bool HasSupportedVersion(IList<IDictionary<string, string>> rows, string supportedVersion)
        {
            var version = rows.Count > 0 ? Text(rows[0], VersionColumn) : null;
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }

            if (Version.TryParse(version, out var given) && Version.TryParse(supportedVersion, out var supported))
            {
                return given == supported;
            }

            return string.Equals(version, supportedVersion?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The trimmed cell text, or null when the column is missing or the cell empty.
        /// </summary>
        public static string Text(IDictionary<string, string> row, string column)
        {
            return row.TryGetValue(NormalizeName(column), out var text) && !string.IsNullOrWhiteSpace(text) ? text.Trim() : null;
        }

        /// <summary>
        /// Reads a number; a missing cell is an error only when required (value 0 then).
        /// error holds "column: reason" when false is returned.
        /// </summary>
        public static bool TryNumber(IDictionary<string, string> row, string column, bool required, out double value, out string error)
        {
            value = 0;
            error = null;
            var text = Text(row, column);
            if (text == null)
            {
                if (!required)
                {
                    return true;
                }

                error = column + ": " + LocalizationHelper.GetString("Validation_FieldEmpty_Error");
                return false;
            }

            if (!TryParseNumber(text, out value))
            {
                error = column + ": " + LocalizationHelper.GetString("Validation_NotANumber_Error");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cells are usually written by the host in invariant culture ("5.5"); a text that is not
        /// is read in the number culture of the engine.
        /// </summary>
        public static bool TryParseNumber(string text, out double value)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && double.IsFinite(value))
            {
                return true;
            }

            return text.TryParseDouble(out value);
        }

        /// <summary>
        /// The name of the row for the error list: the key cell, or the row number.
        /// </summary>
        public static string RowName(IDictionary<string, string> row, string keyColumn, int rowNumber)
        {
            return Text(row, keyColumn) ?? LocalizationHelper.GetString("Import_Row_Description") + " " + rowNumber.ToString(CultureInfo.InvariantCulture);
        }

        private static string NormalizeName(string name)
        {
            var builder = new StringBuilder();
            var depth = 0;
            foreach (var c in name)
            {
                if (c == '[' || c == '(')
                {
                    depth++;
                }
                else if ((c == ']' || c == ')') && depth > 0)
                {
                    depth--;
                }
                else if (depth == 0 && char.IsLetterOrDigit(c))
                {
                    builder.Append(char.ToLowerInvariant(c));
                }
            }

            return builder.ToString();
        }
    }
}
