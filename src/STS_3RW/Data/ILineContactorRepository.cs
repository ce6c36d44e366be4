using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Data
{
    /// <summary>
    /// The line contactors per soft starter.
    /// </summary>
    public interface ILineContactorRepository
    {
        /// <summary>
        /// The contactors that go with the starter, mandatory ones first.
        /// </summary>
        IEnumerable<LineContactor> GetContactors(string starterModel);
    }
}
