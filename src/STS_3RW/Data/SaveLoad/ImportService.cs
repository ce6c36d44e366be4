using System.Collections.Generic;
using STS_3RW.Helpers;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Adds imported items (from a project file, saved state or template) to a custom repository.
    /// An item the repository already has (same primary key) is kept as it is there, so an import
    /// never overwrites the user's own data; items the data form would reject are skipped.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class ImportService<T> : IImportService<T>
    {
        private readonly ICustomRepository<T> repository;
        private readonly IItemCreationService<T> creationService;

        /// <summary>
        /// Initializes an instance of the type <see cref="ImportService{T}"/>.
        /// </summary>
        /// <param name="repository">The repository the items go to.</param>
        /// <param name="creationService">Checks each item by the rules of its data form.</param>
        public ImportService(ICustomRepository<T> repository, IItemCreationService<T> creationService)
        {
            repository.IsArgumentNull();
            creationService.IsArgumentNull();
            this.repository = repository;
            this.creationService = creationService;
        }

        /// <inheritdoc/>
        public void Import(IEnumerable<T> items)
        {
            // A read-only repository (damaged or newer file) takes no items at all.
            if (items == null || repository.IsReadOnly)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item == null || repository.Contains(item))
                {
                    continue;
                }

                if (!creationService.IsValid(item, out _))
                {
                    continue;
                }

                repository.Add(item);
            }
        }
    }
}
