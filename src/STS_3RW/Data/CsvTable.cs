using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace STS_3RW.Data
{
    /// <summary>
    /// A comma-separated table with a header row, read whole (RFC 4180: fields may be quoted with
    /// '"', a quote inside is doubled). Blank lines and lines starting with '#' are skipped.
    /// </summary>
    internal class CsvTable
    {
        private readonly Dictionary<string, int> columnIndex;

        private CsvTable(string[] header, List<string[]> rows)
        {
            Rows = rows;
            columnIndex = header.Select((name, i) => new KeyValuePair<string, int>(name, i))
                                .ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The data rows (without the header), in file order.
        /// </summary>
        public IList<string[]> Rows { get; }

        /// <summary>
        /// Reads a UTF-8 table from the stream.
        /// </summary>
        public static CsvTable Read(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string[] header = null;
                var rows = new List<string[]>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    var fields = ParseLine(line);
                    if (header == null)
                    {
                        header = fields.Select(f => f.Trim()).ToArray();
                    }
                    else
                    {
                        rows.Add(fields);
                    }
                }

                if (header == null)
                {
                    throw new InvalidDataException("The CSV table has no header row.");
                }

                return new CsvTable(header, rows);
            }
        }

        /// <summary>
        /// The trimmed value of the named column in a row; a row shorter than the header gives "".
        /// </summary>
        public string Get(string[] row, string column)
        {
            if (!columnIndex.TryGetValue(column, out int index))
            {
                throw new InvalidDataException($"The CSV table has no column '{column}'.");
            }

            return index < row.Length ? row[index].Trim() : string.Empty;
        }

        private static string[] ParseLine(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }

            if (quoted)
            {
                throw new InvalidDataException($"The CSV line '{line}' has an unclosed quote.");
            }

            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
