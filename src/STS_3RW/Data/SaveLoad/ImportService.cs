using System;
using System.Collections.Generic;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Data.SaveLoad
{
    /// <summary>
    /// Adds imported items (from a project file, saved state or template) to a custom repository.
    /// An item the repository already has (same primary key, or same Id under a name the user has
    /// changed since) is kept as it is there, so an import never overwrites the user's own data
    /// nor stores an Id twice; items the data form would reject are skipped.
    /// </summary>
    public class ImportService<T> : IImportService<T>
    {
        private readonly ICustomRepository<T> repository;
        private readonly IItemCreationService<T> creationService;

        public ImportService(ICustomRepository<T> repository, IItemCreationService<T> creationService)
        {
            this.repository = repository;
            this.creationService = creationService;
        }

        public void Import(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                var hasId = typeof(T).GetProperty("Id")?.GetValue(item) is Guid id && repository.GetById(id) != null;
                if (!hasId && !repository.Contains(item) && creationService.IsValid(item, out _))
                {
                    repository.Add(item);
                }
            }
        }
    }
}
