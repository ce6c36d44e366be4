using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The store of the user's own loads; the primary key is the designation.
    /// </summary>
    public interface ICustomLoadRepository : ICustomRepository<Load>
    {
        /// <summary>
        /// Copies of all custom loads, changed to the asked metric.
        /// </summary>
        IEnumerable<Load> GetLoads(MetricSystem metric);

        /// <summary>
        /// A copy of the load with this designation, or null.
        /// </summary>
        Load GetByDesignation(string designation);
    }
}
