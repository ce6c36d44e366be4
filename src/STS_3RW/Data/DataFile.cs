using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace STS_3RW.Data
{
    /// <summary>
    /// Opens the catalogue tables, which are resources embedded in this assembly under the names the
    /// settings give (e.g. "STS_3RW.DBFiles.Motor.dbf").
    /// </summary>
    internal static class DataFile
    {
        public static Stream Open(string dbPath)
        {
            return typeof(DataFile).Assembly.GetManifestResourceStream(dbPath)
                ?? throw new FileNotFoundException($"The data file '{dbPath}' is not an embedded resource.", dbPath);
        }
    }

    /// <summary>
    /// One row of a catalogue table (dBase or CSV), read by column name without regard to case.
    /// Values are trimmed; a row shorter than the header has "" in the missing columns.
    /// </summary>
    internal class DataRecord
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public DataRecord(IList<string> names, IList<string> texts)
        {
            for (int i = 0; i < names.Count; i++)
            {
                values[names[i]] = i < texts.Count ? texts[i].Trim() : string.Empty;
            }
        }

        public string GetString(string name)
        {
            return values[name];
        }

        /// <summary>
        /// The value of a numeric column; an empty one is 0.
        /// </summary>
        public double GetDouble(string name)
        {
            var text = GetString(name);
            return text.Length == 0 ? 0 : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// T, t, Y or y (dBase logical) or "true" is true; F, N, '?', "false" and blank are false.
        /// </summary>
        public bool GetBool(string name)
        {
            var text = GetString(name);
            return text.Length > 0 && "TtYy".IndexOf(text[0]) >= 0;
        }

        /// <summary>
        /// The non-blank values of a '|'-separated column.
        /// </summary>
        public string[] GetList(string name)
        {
            return GetString(name).Split('|').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        /// <summary>
        /// The "key=text" entries of a '|'-separated column; an entry without '=' is key and text.
        /// </summary>
        public IList<KeyValuePair<string, string>> GetPairs(string name)
        {
            return GetList(name).Select(entry => entry.Split('=', 2))
                                .Select(parts => new KeyValuePair<string, string>(parts[0].Trim(), parts[^1].Trim()))
                                .ToList();
        }
    }
}
