using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The line contactors, read from LineContactors.csv with the columns StarterModel,
    /// ArticleNumber, Description and IsMandatory (true/false). The file is small and is read in
    /// the constructor.
    /// </summary>
    public class LineContactorRepository : ILineContactorRepository
    {
        private readonly IList<LineContactor> contactors;

        /// <summary>
        /// Initializes an instance of the type <see cref="LineContactorRepository"/>.
        /// </summary>
        /// <param name="dbPath">The embedded resource name (or file path) of the CSV table.</param>
        public LineContactorRepository(string dbPath)
        {
            dbPath.IsArgumentNull();
            CsvTable table;
            using (var stream = DataFile.Open(dbPath))
            {
                table = CsvTable.Read(stream);
            }

            contactors = table.Rows.Select(row => new LineContactor
            {
                StarterModel = table.Get(row, "StarterModel"),
                ArticleNumber = table.Get(row, "ArticleNumber"),
                Description = table.Get(row, "Description"),
                IsMandatory = string.Equals(table.Get(row, "IsMandatory"), "true", StringComparison.OrdinalIgnoreCase)
            }).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<LineContactor> GetContactors(string starterModel)
        {
            return contactors.Where(c => c.StarterModel == starterModel)
                             .OrderByDescending(c => c.IsMandatory)
                             .ToList();
        }
    }
}
