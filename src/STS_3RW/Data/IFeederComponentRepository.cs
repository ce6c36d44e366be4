using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The main feeder components (circuit breaker, fuse, contactor) per soft starter.
    /// </summary>
    public interface IFeederComponentRepository
    {
        /// <summary>
        /// The components for an IEC coordination type; empty for None.
        /// </summary>
        IEnumerable<FeederComponent> GetComponents(string starterModel, CoordinationType type);

        /// <summary>
        /// The components for a UL short-circuit current rating; empty for None.
        /// </summary>
        IEnumerable<FeederComponent> GetComponents(string starterModel, SCCRType type);
    }
}
