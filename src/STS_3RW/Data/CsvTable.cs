/*
 * Reads a table file opened through DataFile into DataRecord rows keyed by the header's field
 * names. Read splits the whole text into lines, and Fields splits each line at the commas that are
 * outside quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace STS_3RW.Data
{
    /// <summary>
    /// Reads a UTF-8 comma-separated table with a header row; a field in '"' may hold commas.
    /// </summary>
    internal static class CsvTable
    {
        /// <summary>
        /// The data rows, in file order.
        /// </summary>
        public static IList<DataRecord> Read(string dbPath)
        {
            string[] lines;
            using (var reader = new StreamReader(DataFile.Open(dbPath)))
            {
                // Splitting on both '\r' and '\n' with RemoveEmptyEntries handles CRLF and LF and
                // drops blank lines, but a quoted field cannot span lines. An empty file leaves no
                // lines, so lines[0] throws.
                lines = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }

            var header = Fields(lines[0]);
            return lines.Skip(1).Select(line => new DataRecord(header, Fields(line))).ToList();
        }

        private static IList<string> Fields(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    // A quote only toggles the mode and is never kept: "x,y",z gives x,y and z,
                    // and a doubled quote adds nothing.
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }

            // The last field has no trailing comma, so it is added here; "a," gives "a" and an
            // empty field.
            fields.Add(field.ToString());
            return fields;
        }
    }
}
