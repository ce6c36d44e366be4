using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using STS_3RW.Helpers;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Reading of import template rows (column name -> cell text). Column names are matched
    /// without case, blanks, punctuation and a unit in brackets: "Rated power [kW]" is "RatedPower".
    /// </summary>
    internal static class TemplateReading
    {
        /// <summary>
        /// The non-empty rows of the template the user picks; null when no file was picked (fileName
        /// null) or errorId says why the rows cannot be used.
        /// </summary>
        public static IList<IDictionary<string, string>> ReadPickedFile(IExcelTemplateReadingService service, IApplicationSettings settings, Func<string, string, string> getOpenFilePath,
            out string fileName, out string errorId)
        {
            fileName = null;
            errorId = service == null ? "Import_NoTemplateReader_Error" : null;
            var path = service == null ? null : getOpenFilePath(settings.ProjectFileFolder ?? string.Empty, settings.ExcelFilesFilter);
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            fileName = Path.GetFileName(path);
            IList<IDictionary<string, string>> rows;
            try
            {
                rows = service.ReadRows(path).Where(r => r != null && !r.Values.All(string.IsNullOrWhiteSpace))
                    .Select(r => (IDictionary<string, string>)r.GroupBy(c => NormalizeName(c.Key)).ToDictionary(g => g.Key, g => g.Last().Value?.Trim()))
                    .ToList();
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is InvalidDataException
                                              || exception is FormatException || exception is InvalidOperationException || exception is NotSupportedException)
            {
                // A file the host cannot read is reported, not thrown into the UI.
                errorId = "Import_TemplateNotReadable_Error";
                return null;
            }

            var version = rows.Count > 0 ? Text(rows[0], "TemplateVersion") : null;
            var isSupported = Version.TryParse(version, out var given) && Version.TryParse(settings.SupportedImportTemplateVersion, out var supported)
                ? given == supported
                : version != null && string.Equals(version, settings.SupportedImportTemplateVersion?.Trim(), StringComparison.OrdinalIgnoreCase);
            errorId = isSupported ? null : "Import_TemplateVersion_Error";
            return isSupported ? rows : null;
        }

        /// <summary>
        /// The trimmed cell text, or null when the column is missing or the cell empty.
        /// </summary>
        public static string Text(IDictionary<string, string> row, string column)
        {
            return row.TryGetValue(NormalizeName(column), out var text) && !string.IsNullOrWhiteSpace(text) ? text.Trim() : null;
        }

        /// <summary>
        /// Reads a number; a missing cell is an error only when required (value 0 then). error holds
        /// "column: reason" when false is returned.
        /// </summary>
        public static bool TryNumber(IDictionary<string, string> row, string column, bool required, out double value, out string error)
        {
            value = 0;
            error = null;
            var text = Text(row, column);
            if (text == null && required)
            {
                error = column + ": " + LocalizationHelper.GetString("Validation_FieldEmpty_Error");
            }
            else if (text != null && !TryParseNumber(text, out value))
            {
                error = column + ": " + LocalizationHelper.GetString("Validation_NotANumber_Error");
            }

            return error == null;
        }

        /// <summary>
        /// The name of the row for the error list: the key cell, or the row number.
        /// </summary>
        public static string RowName(IDictionary<string, string> row, string keyColumn, int rowNumber)
        {
            return Text(row, keyColumn) ?? LocalizationHelper.GetString("Import_Row_Description") + " " + rowNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Cells are usually in invariant culture ("5.5"); others are read in the engine's culture.
        /// </summary>
        private static bool TryParseNumber(string text, out double value)
        {
            return (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && double.IsFinite(value)) || text.TryParseDouble(out value);
        }

        private static string NormalizeName(string name)
        {
            return Regex.Replace(name, @"\[[^\]]*\]|\([^)]*\)|[^\p{L}\p{Nd}]", string.Empty).ToLowerInvariant();
        }
    }
}
