using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace STS_3RW.Data
{
    /// <summary>
    /// Reads a dBase III table (.dbf): a 32-byte header, one 32-byte descriptor per field ended by
    /// 0x0D, then fixed-width Latin-1 records that each start with a deletion flag.
    /// </summary>
    internal static class DbaseTable
    {
        private const int BlockLength = 32;

        /// <summary>
        /// The records that are not deleted, in file order.
        /// </summary>
        public static IList<DataRecord> Read(string dbPath)
        {
            var encoding = Encoding.Latin1;
            using (var reader = new BinaryReader(DataFile.Open(dbPath), encoding))
            {
                var header = reader.ReadBytes(BlockLength);
                int recordCount = BitConverter.ToInt32(header, 4);
                int headerLength = BitConverter.ToUInt16(header, 8);
                int recordLength = BitConverter.ToUInt16(header, 10);

                var names = new List<string>();
                var lengths = new List<int>();
                for (int i = 0; i < (headerLength - BlockLength - 1) / BlockLength; i++)
                {
                    var descriptor = reader.ReadBytes(BlockLength);
                    names.Add(encoding.GetString(descriptor, 0, 11).TrimEnd('\0', ' '));
                    lengths.Add(descriptor[16]);
                }

                // The terminator and any padding up to the first record.
                reader.ReadBytes(headerLength - BlockLength - (names.Count * BlockLength));

                var records = new List<DataRecord>();
                for (int r = 0; r < recordCount; r++)
                {
                    var data = reader.ReadBytes(recordLength);
                    if (data[0] == '*')
                    {
                        continue;
                    }

                    var texts = new List<string>();
                    int offset = 1;
                    foreach (var length in lengths)
                    {
                        texts.Add(encoding.GetString(data, offset, length));
                        offset += length;
                    }

                    records.Add(new DataRecord(names, texts));
                }

                return records;
            }
        }
    }
}
