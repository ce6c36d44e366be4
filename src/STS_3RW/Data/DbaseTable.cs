using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace STS_3RW.Data
{
    /// <summary>
    /// A dBase III table (.dbf) read whole into memory: a 32-byte header, one 32-byte descriptor
    /// per field ended by 0x0D, then fixed-width records that each start with a deletion flag.
    /// Character (C), numeric (N, F), logical (L) and date (D) fields are read; deleted records
    /// are skipped. Text is read as Latin-1 and trimmed.
    /// </summary>
    internal class DbaseTable
    {
        private const int HeaderLength = 32;
        private const int DescriptorLength = 32;
        private const byte DescriptorTerminator = 0x0D;
        private const byte DeletedFlag = (byte)'*';

        private readonly Dictionary<string, int> fieldIndex;
        private readonly List<string[]> records;

        private DbaseTable(IList<DbaseField> fields, List<string[]> records)
        {
            Fields = fields;
            this.records = records;
            fieldIndex = fields.Select((f, i) => new KeyValuePair<string, int>(f.Name, i))
                               .ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The field descriptors in file order.
        /// </summary>
        public IList<DbaseField> Fields { get; }

        /// <summary>
        /// The records that are not deleted, in file order.
        /// </summary>
        public IEnumerable<DbaseRecord> Records => records.Select(r => new DbaseRecord(this, r));

        /// <summary>
        /// Reads a whole table from the stream.
        /// </summary>
        public static DbaseTable Read(Stream stream)
        {
            var encoding = Encoding.Latin1;
            using (var reader = new BinaryReader(stream, encoding, leaveOpen: false))
            {
                var header = reader.ReadBytes(HeaderLength);
                if (header.Length < HeaderLength || (header[0] & 0x07) != 0x03)
                {
                    throw new InvalidDataException("The data is not a dBase III table.");
                }

                int recordCount = BitConverter.ToInt32(header, 4);
                int headerLength = BitConverter.ToUInt16(header, 8);
                int recordLength = BitConverter.ToUInt16(header, 10);
                int fieldCount = (headerLength - HeaderLength - 1) / DescriptorLength;

                var fields = new List<DbaseField>();
                int offset = 1;
                for (int i = 0; i < fieldCount; i++)
                {
                    var descriptor = reader.ReadBytes(DescriptorLength);
                    if (descriptor.Length < DescriptorLength || descriptor[0] == DescriptorTerminator)
                    {
                        throw new InvalidDataException("The field descriptors of the dBase table are incomplete.");
                    }

                    string name = encoding.GetString(descriptor, 0, 11).TrimEnd('\0', ' ');
                    var field = new DbaseField(name, (char)descriptor[11], descriptor[16], descriptor[17], offset);
                    offset += field.Length;
                    fields.Add(field);
                }

                if (offset != recordLength)
                {
                    throw new InvalidDataException("The field lengths of the dBase table do not add up to its record length.");
                }

                // The rest of the header (terminator and any padding) up to the first record.
                reader.ReadBytes(headerLength - HeaderLength - (fieldCount * DescriptorLength));

                var records = new List<string[]>(recordCount);
                for (int r = 0; r < recordCount; r++)
                {
                    var data = reader.ReadBytes(recordLength);
                    if (data.Length < recordLength)
                    {
                        throw new InvalidDataException("The dBase table ends before its last record.");
                    }

                    if (data[0] == DeletedFlag)
                    {
                        continue;
                    }

                    records.Add(fields.Select(f => encoding.GetString(data, f.Offset, f.Length).Trim()).ToArray());
                }

                return new DbaseTable(fields, records);
            }
        }

        /// <summary>
        /// The position of the named field; throws InvalidDataException when the table lacks it.
        /// </summary>
        internal int IndexOf(string fieldName)
        {
            if (!fieldIndex.TryGetValue(fieldName, out int index))
            {
                throw new InvalidDataException($"The dBase table has no field '{fieldName}'.");
            }

            return index;
        }
    }

    /// <summary>
    /// A field descriptor of a dBase table.
    /// </summary>
    internal class DbaseField
    {
        public DbaseField(string name, char type, int length, int decimalCount, int offset)
        {
            Name = name;
            Type = type;
            Length = length;
            DecimalCount = decimalCount;
            Offset = offset;
        }

        public string Name { get; }

        /// <summary>
        /// The dBase type letter: C character, N/F numeric, L logical, D date.
        /// </summary>
        public char Type { get; }

        public int Length { get; }

        public int DecimalCount { get; }

        /// <summary>
        /// The offset of the field in a record, after the deletion flag.
        /// </summary>
        public int Offset { get; }
    }

    /// <summary>
    /// One record of a dBase table, read by field name.
    /// </summary>
    internal readonly struct DbaseRecord
    {
        private readonly DbaseTable table;
        private readonly string[] values;

        public DbaseRecord(DbaseTable table, string[] values)
        {
            this.table = table;
            this.values = values;
        }

        /// <summary>
        /// The trimmed text of the field.
        /// </summary>
        public string GetString(string fieldName)
        {
            return values[table.IndexOf(fieldName)];
        }

        /// <summary>
        /// The value of a numeric field; an empty field is 0.
        /// </summary>
        public double GetDouble(string fieldName)
        {
            var text = GetString(fieldName);
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                throw new InvalidDataException($"The field '{fieldName}' holds '{text}', which is not a number.");
            }

            return value;
        }

        public int GetInt(string fieldName)
        {
            return (int)Math.Round(GetDouble(fieldName));
        }

        /// <summary>
        /// The value of a logical field: T, t, Y or y is true; F, N, '?' and blank are false.
        /// </summary>
        public bool GetBool(string fieldName)
        {
            var text = GetString(fieldName);
            return text.Length > 0 && "TtYy".IndexOf(text[0]) >= 0;
        }

        /// <summary>
        /// The '|'-separated values of a character field; blank gives an empty array.
        /// </summary>
        public string[] GetList(string fieldName)
        {
            return SplitList(GetString(fieldName));
        }

        /// <summary>
        /// The "key=text" pairs of a '|'-separated character field.
        /// </summary>
        public IList<KeyValuePair<string, string>> GetPairs(string fieldName)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var entry in GetList(fieldName))
            {
                int separator = entry.IndexOf('=');
                pairs.Add(separator < 0
                    ? new KeyValuePair<string, string>(entry, entry)
                    : new KeyValuePair<string, string>(entry.Substring(0, separator).Trim(), entry.Substring(separator + 1).Trim()));
            }

            return pairs;
        }

        internal static string[] SplitList(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new string[0];
            }

            return text.Split('|').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }
    }
}
