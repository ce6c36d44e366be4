/*
 * Reads the contactor table once, in the constructor, and answers each lookup from that list:
 * contactors whose starter model matches exactly, mandatory ones first.
 */
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The line contactors, read from LineContactors.csv (columns named as the properties).
    /// </summary>
    public class LineContactorRepository : ILineContactorRepository
    {
        private readonly IList<LineContactor> contactors;

        public LineContactorRepository(string dbPath)
        {
            contactors = CsvTable.Read(dbPath).Select(row => new LineContactor
            {
                StarterModel = row.GetString("StarterModel"),
                ArticleNumber = row.GetString("ArticleNumber"),
                Description = row.GetString("Description"),
                IsMandatory = row.GetBool("IsMandatory")
            }).ToList();
        }

        public IEnumerable<LineContactor> GetContactors(string starterModel)
        {
            // OrderByDescending on a bool puts true before false, and because the sort is stable,
            // contactors of the same rank keep their table order.
            return contactors.Where(c => c.StarterModel == starterModel)
                             .OrderByDescending(c => c.IsMandatory)
                             .ToList();
        }
    }
}
