using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using STS_3RW.Data.Json;

namespace STS_3RW.Data
{
    /// <summary>
    /// A custom repository kept in a JSON file, read in the constructor and written again after each
    /// change (so nothing is lost when the host ends without closing the engine). A missing file is an
    /// empty repository; a file that cannot be read, or that a newer repository version wrote, makes
    /// it read-only (see <see cref="State"/>), so it is never overwritten with less than it held.
    /// </summary>
    public abstract class CustomRepository<T> : ICustomRepository<T>, IDisposable
        where T : class
    {
        // Enums by name, so a file stays readable and survives reordered enum members.
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly string dbPath;
        private readonly string repositoryVersion;
        private readonly string applicationVersion;
        private readonly List<T> items = new List<T>();
        private bool disposed;

        /// <summary>
        /// Reads the file; repair brings each item read into the form this version keeps.
        /// </summary>
        protected CustomRepository(string dbPath, string repositoryVersion, string applicationVersion, Action<T> repair)
        {
            this.dbPath = dbPath;
            this.repositoryVersion = repositoryVersion;
            this.applicationVersion = applicationVersion;
            State = Load(repair);
        }

        public RepositoryState State { get; }

        public bool IsReadOnly => State != RepositoryState.Ok;

        public bool PrimaryKeyAvailable(string primaryKey)
        {
            return !string.IsNullOrWhiteSpace(primaryKey) && IndexOf(primaryKey) < 0;
        }

        public void Add(T item)
        {
            if (!IsReadOnly && PrimaryKeyAvailable(PrimaryKeyOf(item)))
            {
                items.Add(Stored(item));
                Write();
            }
        }

        public bool Contains(T item, IEqualityComparer<T> comparer = null)
        {
            return GetByComparer(item, comparer) != null;
        }

        public void Delete(string primaryKey)
        {
            int index = IndexOf(primaryKey);
            if (!IsReadOnly && index >= 0)
            {
                items.RemoveAt(index);
                Write();
            }
        }

        /// <summary>
        /// When nothing is stored under primaryKey the item is added; a new key that another item
        /// already has leaves the repository as it is.
        /// </summary>
        public void Update(string primaryKey, T item)
        {
            var newKey = PrimaryKeyOf(item);
            int index = IndexOf(primaryKey);
            int other = IndexOf(newKey);
            if (IsReadOnly || string.IsNullOrWhiteSpace(newKey) || (other >= 0 && other != index))
            {
                return;
            }

            if (index < 0)
            {
                items.Add(Stored(item));
            }
            else
            {
                items[index] = Stored(item);
            }

            Write();
        }

        public T GetById(Guid id)
        {
            return CopyOrNull(items.FirstOrDefault(i => IdOf(i) == id));
        }

        public T GetByComparer(T item, IEqualityComparer<T> comparer = null)
        {
            return comparer == null ? Find(PrimaryKeyOf(item)) : CopyOrNull(items.FirstOrDefault(i => comparer.Equals(i, item)));
        }

        /// <summary>
        /// Every change is already on disk; a closed repository takes no further changes.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
        }

        protected IList<T> CopyOfItems()
        {
            return items.Select(Copy).ToList();
        }

        /// <summary>
        /// A copy of the item with this primary key, or null.
        /// </summary>
        protected T Find(string primaryKey)
        {
            return CopyOrNull(items.ElementAtOrDefault(IndexOf(primaryKey)));
        }

        /// <summary>
        /// The primary key of the item (null or blank for an item that has none).
        /// </summary>
        protected abstract string PrimaryKeyOf(T item);

        protected abstract Guid IdOf(T item);

        /// <summary>
        /// An independent copy of the item with the same id.
        /// </summary>
        protected abstract T Copy(T item);

        /// <summary>
        /// The copy that is stored: marked as custom, its key trimmed.
        /// </summary>
        protected abstract T Stored(T item);

        private T CopyOrNull(T item)
        {
            return item == null ? null : Copy(item);
        }

        private int IndexOf(string primaryKey)
        {
            return string.IsNullOrWhiteSpace(primaryKey)
                ? -1
                : items.FindIndex(i => string.Equals(PrimaryKeyOf(i).Trim(), primaryKey.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private RepositoryState Load(Action<T> repair)
        {
            RepositoryFile<T> file;
            try
            {
                if (!File.Exists(dbPath))
                {
                    return RepositoryState.Ok;
                }

                file = JsonSerializer.Deserialize<RepositoryFile<T>>(File.ReadAllText(dbPath), JsonOptions);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is NotSupportedException)
            {
                return RepositoryState.Damaged;
            }

            if (!Version.TryParse(file?.Version, out var fileVersion) || file.Items == null)
            {
                return RepositoryState.Damaged;
            }

            foreach (var item in file.Items)
            {
                if (item != null && PrimaryKeyAvailable(PrimaryKeyOf(item)))
                {
                    repair(item);
                    items.Add(Stored(item));
                }
            }

            return Version.TryParse(repositoryVersion, out var ownVersion) && fileVersion > ownVersion
                ? RepositoryState.NewerVersion
                : RepositoryState.Ok;
        }

        private void Write()
        {
            ObjectDisposedException.ThrowIf(disposed, this);
            var file = new RepositoryFile<T>
            {
                Version = repositoryVersion,
                ApplicationVersion = applicationVersion,
                Items = items
            };
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dbPath)));
            File.WriteAllText(dbPath, JsonSerializer.Serialize(file, JsonOptions));
        }
    }
}
