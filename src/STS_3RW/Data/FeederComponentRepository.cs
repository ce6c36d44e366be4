using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The feeder components, read from FeederComponents.csv (columns named as the properties). A
    /// row belongs to a coordination type or to an SCCR type, the other being None.
    /// </summary>
    public class FeederComponentRepository : IFeederComponentRepository
    {
        private readonly IList<FeederComponent> components;

        public FeederComponentRepository(string dbPath)
        {
            components = CsvTable.Read(dbPath).Select(row => new FeederComponent
            {
                StarterModel = row.GetString("StarterModel"),
                Kind = row.GetString("Kind"),
                ArticleNumber = row.GetString("ArticleNumber"),
                Description = row.GetString("Description"),
                CoordinationType = Enum.Parse<CoordinationType>(row.GetString("CoordinationType")),
                SCCRType = Enum.Parse<SCCRType>(row.GetString("SCCRType"))
            }).ToList();
        }

        public IEnumerable<FeederComponent> GetComponents(string starterModel, CoordinationType type)
        {
            return components.Where(c => type != CoordinationType.None && c.StarterModel == starterModel && c.CoordinationType == type).ToList();
        }

        public IEnumerable<FeederComponent> GetComponents(string starterModel, SCCRType type)
        {
            return components.Where(c => type != SCCRType.None && c.StarterModel == starterModel && c.SCCRType == type).ToList();
        }
    }
}
