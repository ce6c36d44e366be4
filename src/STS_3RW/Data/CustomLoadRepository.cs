using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STS_3RW.Data.Json;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The user's own loads, kept in a JSON file; the primary key is the designation.
    /// </summary>
    public class CustomLoadRepository : CustomRepository<Load>, ICustomLoadRepository
    {
        /// <summary>
        /// Initializes an instance of the type <see cref="CustomLoadRepository"/>.
        /// </summary>
        /// <param name="dbPath">The path of the repository file.</param>
        /// <param name="repositoryVersion">The repository version this application writes.</param>
        /// <param name="applicationVersion">The application version, written into the file.</param>
        public CustomLoadRepository(string dbPath, string repositoryVersion, string applicationVersion)
            : base(dbPath, repositoryVersion, applicationVersion, Read)
        {
        }

        /// <inheritdoc/>
        public IEnumerable<Load> GetLoads(MetricSystem metric)
        {
            var loads = CopyOfItems();
            foreach (var load in loads)
            {
                load.ChangeMetric(metric);
            }

            return loads;
        }

        /// <inheritdoc/>
        public Load GetByDesignation(string designation)
        {
            return CopyOfItems().FirstOrDefault(l => SameKey(l.Designation, designation));
        }

        /// <inheritdoc/>
        protected override string PrimaryKeyOf(Load item)
        {
            return item.Designation;
        }

        /// <inheritdoc/>
        protected override Guid IdOf(Load item)
        {
            return item.Id;
        }

        /// <inheritdoc/>
        protected override Load Copy(Load item)
        {
            return new Load(item, false);
        }

        /// <inheritdoc/>
        protected override Load Stored(Load item)
        {
            var stored = new Load(item, false);
            stored.Designation = stored.Designation?.Trim();
            stored.IsCustom = true;
            return stored;
        }

        /// <summary>
        /// The file's content, or null when there is no file. Loads without designation are
        /// dropped; a missing id or a curve without its 11 points gets the default.
        /// </summary>
        private static RepositoryFile<Load> Read(string dbPath)
        {
            if (!File.Exists(dbPath))
            {
                return null;
            }

            var file = RepositoryFile<Load>.Parse(File.ReadAllText(dbPath));
            file.Items.RemoveAll(l => string.IsNullOrWhiteSpace(l.Designation));
            foreach (var load in file.Items)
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

            return file;
        }
    }
}
