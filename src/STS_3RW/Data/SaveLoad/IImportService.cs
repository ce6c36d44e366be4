using System.Collections.Generic;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Puts items that come with a project file or template into a custom repository.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public interface IImportService<T>
    {
        /// <summary>
        /// Adds the valid items the repository lacks; items already there and invalid ones are skipped.
        /// </summary>
        void Import(IEnumerable<T> items);
    }
}
