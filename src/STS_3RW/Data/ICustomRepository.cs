using System;
using System.Collections.Generic;

namespace STS_3RW.Data
{
    /// <summary>
    /// A store of items the user creates (custom motors, custom loads). Each item has a primary key
    /// that is unique in the store; keys are compared without regard to case and surrounding blanks.
    /// Items are stored and returned as copies.
    /// </summary>
    public interface ICustomRepository<T>
    {
        /// <summary>
        /// True when the file is damaged or written by a newer version; Add, Update and Delete then do nothing.
        /// </summary>
        bool IsReadOnly { get; }

        bool PrimaryKeyAvailable(string primaryKey);

        /// <summary>
        /// Adds the item unless its primary key is already taken.
        /// </summary>
        void Add(T item);

        /// <summary>
        /// Without comparer, items are equal when their primary keys are.
        /// </summary>
        bool Contains(T item, IEqualityComparer<T> comparer = null);

        void Delete(string primaryKey);

        /// <summary>
        /// Replaces the item stored under the primary key (the item's own key may differ, which renames it).
        /// </summary>
        void Update(string primaryKey, T item);

        T GetById(Guid id);

        /// <summary>
        /// The stored item equal to the given one (by primary key without comparer), or null.
        /// </summary>
        T GetByComparer(T item, IEqualityComparer<T> comparer = null);
    }
}
