using System;
using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The user's own loads, kept in a JSON file; the primary key is the designation.
    /// </summary>
    public class CustomLoadRepository : CustomRepository<Load>, ICustomLoadRepository
    {
        public CustomLoadRepository(string dbPath, string repositoryVersion, string applicationVersion)
            : base(dbPath, repositoryVersion, applicationVersion, Repair)
        {
        }

        public IEnumerable<Load> GetLoads(MetricSystem metric)
        {
            var loads = CopyOfItems();
            foreach (var load in loads)
            {
                load.ChangeMetric(metric);
            }

            return loads;
        }

        protected override string PrimaryKeyOf(Load item)
        {
            return item.Designation;
        }

        protected override Guid IdOf(Load item)
        {
            return item.Id;
        }

        protected override Load Copy(Load item)
        {
            return new Load(item, false);
        }

        protected override Load Stored(Load item)
        {
            var stored = new Load(item, false);
            stored.Designation = stored.Designation?.Trim();
            stored.IsCustom = true;
            return stored;
        }

        /// <summary>
        /// A load read from the file gets an id when it has none, and the default curve when its
        /// curve lacks the 11 points.
        /// </summary>
        private static void Repair(Load load)
        {
            if (load.Id == Guid.Empty)
            {
                load.Id = Guid.NewGuid();
            }

            if (load.CurvePoints == null || load.CurvePoints.Length != Load.CurvePointCount)
            {
                load.CurvePoints = Load.DefaultCurvePoints(load.CurveType);
            }
        }
    }
}
