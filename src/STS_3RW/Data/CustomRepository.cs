using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using STS_3RW.Data.Json;
using STS_3RW.Helpers;

namespace STS_3RW.Data
{
    /// <summary>
    /// A custom repository kept in a JSON file (<see cref="RepositoryFile{T}"/>). The file is read
    /// once in the constructor and written again after each change, so nothing is lost when the
    /// host ends without closing the engine. A missing file is an empty repository; its folder is
    /// created with the first change. A file that cannot be read, or that a newer repository version
    /// wrote, makes the repository read-only (see <see cref="State"/>), so it is never overwritten
    /// with less than it held. Items are stored and returned as copies. A file that cannot be
    /// written makes the change throw (IOException or UnauthorizedAccessException) after it was
    /// made in memory.
    /// </summary>
    /// <typeparam name="T">The type of the stored items.</typeparam>
    public abstract class CustomRepository<T> : ICustomRepository<T>, IDisposable
        where T : class
    {
        private readonly object sync = new object();
        private readonly string repositoryVersion;
        private readonly string applicationVersion;
        private readonly List<T> items = new List<T>();
        private bool disposed;

        /// <summary>
        /// Reads the file through read, which returns null for a missing file and throws when the
        /// file cannot be read or parsed.
        /// </summary>
        protected CustomRepository(string dbPath, string repositoryVersion, string applicationVersion, Func<string, RepositoryFile<T>> read)
        {
            dbPath.IsArgumentNull();
            repositoryVersion.IsArgumentNull();
            read.IsArgumentNull();
            DbPath = dbPath;
            this.repositoryVersion = repositoryVersion;
            this.applicationVersion = applicationVersion;
            Load(read);
        }

        /// <summary>
        /// The path of the repository file.
        /// </summary>
        public string DbPath { get; }

        /// <summary>
        /// Whether the file was read, could not be read, or was written by a newer version.
        /// </summary>
        public RepositoryState State { get; private set; }

        /// <inheritdoc/>
        public bool IsReadOnly => State != RepositoryState.Ok;

        /// <inheritdoc/>
        public bool PrimaryKeyAvailable(string primaryKey)
        {
            if (string.IsNullOrWhiteSpace(primaryKey))
            {
                return false;
            }

            lock (sync)
            {
                return IndexOf(primaryKey) < 0;
            }
        }

        /// <inheritdoc/>
        public void Add(T item)
        {
            item.IsArgumentNull();
            var key = PrimaryKeyOf(item);
            lock (sync)
            {
                if (!CanChange() || string.IsNullOrWhiteSpace(key) || IndexOf(key) >= 0)
                {
                    return;
                }

                items.Add(Stored(item));
                Write();
            }
        }

        /// <inheritdoc/>
        public bool Contains(T item, IEqualityComparer<T> comparer = null)
        {
            return GetByComparer(item, comparer) != null;
        }

        /// <inheritdoc/>
        public void Delete(string primaryKey)
        {
            lock (sync)
            {
                int index = IndexOf(primaryKey);
                if (!CanChange() || index < 0)
                {
                    return;
                }

                items.RemoveAt(index);
                Write();
            }
        }

        /// <summary>
        /// Replaces the item stored under primaryKey by a copy of item; when nothing is stored
        /// under it the item is added. A new key that another item already has leaves the
        /// repository as it is.
        /// </summary>
        public void Update(string primaryKey, T item)
        {
            item.IsArgumentNull();
            var newKey = PrimaryKeyOf(item);
            lock (sync)
            {
                if (!CanChange() || string.IsNullOrWhiteSpace(newKey))
                {
                    return;
                }

                int index = IndexOf(primaryKey);
                int other = IndexOf(newKey);
                if (other >= 0 && other != index)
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
        }

        /// <inheritdoc/>
        public T GetById(Guid id)
        {
            lock (sync)
            {
                var item = items.FirstOrDefault(i => IdOf(i) == id);
                return item == null ? null : Copy(item);
            }
        }

        /// <inheritdoc/>
        public T GetByComparer(T item, IEqualityComparer<T> comparer = null)
        {
            if (item == null)
            {
                return null;
            }

            lock (sync)
            {
                var found = comparer == null
                    ? items.ElementAtOrDefault(IndexOf(PrimaryKeyOf(item)))
                    : items.FirstOrDefault(i => comparer.Equals(i, item));
                return found == null ? null : Copy(found);
            }
        }

        /// <summary>
        /// Ends the repository: later changes throw ObjectDisposedException. Every change is
        /// already on disk, so nothing is left to write.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
            }
        }

        /// <summary>
        /// Copies of all items, in the order they were added.
        /// </summary>
        protected IList<T> CopyOfItems()
        {
            lock (sync)
            {
                return items.Select(Copy).ToList();
            }
        }

        /// <summary>
        /// The primary key of the item (may be null or blank for an item that has none).
        /// </summary>
        protected abstract string PrimaryKeyOf(T item);

        /// <summary>
        /// The id of the item.
        /// </summary>
        protected abstract Guid IdOf(T item);

        /// <summary>
        /// An independent copy of the item with the same id.
        /// </summary>
        protected abstract T Copy(T item);

        /// <summary>
        /// The copy that is stored: marked as custom.
        /// </summary>
        protected abstract T Stored(T item);

        /// <summary>
        /// Primary keys are equal when they match without regard to case and blanks around them.
        /// </summary>
        protected static bool SameKey(string a, string b)
        {
            return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private int IndexOf(string primaryKey)
        {
            if (string.IsNullOrWhiteSpace(primaryKey))
            {
                return -1;
            }

            return items.FindIndex(i => SameKey(PrimaryKeyOf(i), primaryKey));
        }

        private bool CanChange()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            return !IsReadOnly;
        }

        private void Load(Func<string, RepositoryFile<T>> read)
        {
            RepositoryFile<T> file;
            try
            {
                file = read(DbPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is NotSupportedException)
            {
                State = RepositoryState.Damaged;
                return;
            }

            if (file == null)
            {
                State = RepositoryState.Ok;
                return;
            }

            if (!Version.TryParse(file.Version, out var fileVersion))
            {
                State = RepositoryState.Damaged;
                return;
            }

            State = Version.TryParse(repositoryVersion, out var ownVersion) && fileVersion > ownVersion
                ? RepositoryState.NewerVersion
                : RepositoryState.Ok;

            foreach (var item in file.Items)
            {
                var key = PrimaryKeyOf(item);
                if (!string.IsNullOrWhiteSpace(key) && IndexOf(key) < 0)
                {
                    items.Add(Stored(item));
                }
            }
        }

        /// <summary>
        /// Writes all items with this repository version, through a temporary file so a failed
        /// write never leaves half a file.
        /// </summary>
        private void Write()
        {
            var file = new RepositoryFile<T>
            {
                Version = repositoryVersion,
                ApplicationVersion = applicationVersion,
                Items = items.ToList()
            };
            var folder = Path.GetDirectoryName(Path.GetFullPath(DbPath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var temporary = DbPath + ".tmp";
            File.WriteAllText(temporary, file.ToJson());
            File.Move(temporary, DbPath, true);
        }
    }
}
