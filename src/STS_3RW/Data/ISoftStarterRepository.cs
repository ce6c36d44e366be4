using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The soft starter catalogue.
    /// </summary>
    public interface ISoftStarterRepository
    {
        IEnumerable<SoftStarter> GetSoftStarters();

        /// <summary>
        /// The starter with this model id, or null.
        /// </summary>
        SoftStarter GetByModel(string model);
    }
}
