using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The feeder components, read from FeederComponents.csv with the columns StarterModel, Kind,
    /// ArticleNumber, Description, CoordinationType (None, One, Two) and SCCRType (None, Standard,
    /// High). The file is small and is read in the constructor.
    /// </summary>
    public class FeederComponentRepository : IFeederComponentRepository
    {
        private readonly IList<FeederComponent> components;

        /// <summary>
        /// Initializes an instance of the type <see cref="FeederComponentRepository"/>.
        /// </summary>
        /// <param name="dbPath">The embedded resource name (or file path) of the CSV table.</param>
        public FeederComponentRepository(string dbPath)
        {
            dbPath.IsArgumentNull();
            CsvTable table;
            using (var stream = DataFile.Open(dbPath))
            {
                table = CsvTable.Read(stream);
            }

            components = table.Rows.Select(row => new FeederComponent
            {
                StarterModel = table.Get(row, "StarterModel"),
                Kind = table.Get(row, "Kind"),
                ArticleNumber = table.Get(row, "ArticleNumber"),
                Description = table.Get(row, "Description"),
                CoordinationType = ParseEnum<CoordinationType>(table.Get(row, "CoordinationType")),
                SCCRType = ParseEnum<SCCRType>(table.Get(row, "SCCRType"))
            }).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<FeederComponent> GetComponents(string starterModel, CoordinationType type)
        {
            if (type == CoordinationType.None)
            {
                return Enumerable.Empty<FeederComponent>();
            }

            return components.Where(c => c.StarterModel == starterModel && c.CoordinationType == type).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<FeederComponent> GetComponents(string starterModel, SCCRType type)
        {
            if (type == SCCRType.None)
            {
                return Enumerable.Empty<FeederComponent>();
            }

            return components.Where(c => c.StarterModel == starterModel && c.SCCRType == type).ToList();
        }

        /// <summary>
        /// The enum member of the name; blank is the default (None).
        /// </summary>
        internal static TEnum ParseEnum<TEnum>(string text)
            where TEnum : struct
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return default;
            }

            if (!Enum.TryParse(text, true, out TEnum value))
            {
                throw new System.IO.InvalidDataException($"'{text}' is not a {typeof(TEnum).Name}.");
            }

            return value;
        }
    }
}
