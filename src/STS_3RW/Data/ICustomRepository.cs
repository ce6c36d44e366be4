using System;
using System.Collections.Generic;

namespace STS_3RW.Data
{
    /// <summary>
    /// A store of items the user creates (custom motors, custom loads). Each item has a primary key
    /// (the order number of a motor, the designation of a load) that is unique in the store; keys
    /// are compared without regard to case and surrounding blanks.
    /// </summary>
    /// <typeparam name="T">The type of the stored items.</typeparam>
    public interface ICustomRepository<T>
    {
        /// <summary>
        /// True when changes are not possible (the file is damaged or written by a newer version);
        /// Add, Update and Delete then do nothing.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// True when no stored item has this primary key, so a new item may take it.
        /// </summary>
        bool PrimaryKeyAvailable(string primaryKey);

        /// <summary>
        /// Stores a copy of the item; an item whose primary key is already taken is not added.
        /// </summary>
        void Add(T item);

        /// <summary>
        /// True when an item equal to the given one is stored; without comparer items are equal when
        /// their primary keys are.
        /// </summary>
        bool Contains(T item, IEqualityComparer<T> comparer = null);

        /// <summary>
        /// Removes the item with this primary key (nothing happens when there is none).
        /// </summary>
        void Delete(string primaryKey);

        /// <summary>
        /// Replaces the item stored under the primary key by a copy of the given item (whose key may
        /// differ, which renames it).
        /// </summary>
        void Update(string primaryKey, T item);

        /// <summary>
        /// A copy of the item with this id, or null.
        /// </summary>
        T GetById(Guid id);

        /// <summary>
        /// A copy of the stored item equal to the given one (by primary key without comparer), or null.
        /// </summary>
        T GetByComparer(T item, IEqualityComparer<T> comparer = null);
    }
}
