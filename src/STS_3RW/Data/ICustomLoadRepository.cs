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
        /// All custom loads, changed to the asked metric.
        /// </summary>
        IEnumerable<Load> GetLoads(MetricSystem metric);
    }
}
