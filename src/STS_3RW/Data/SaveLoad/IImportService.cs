using System.Collections.Generic;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Puts items that come with a project file or template into a custom repository.
    /// </summary>
    public interface IImportService<T>
    {
        /// <summary>
        /// Adds the valid items the repository lacks.
        /// </summary>
        void Import(IEnumerable<T> items);
    }
}
