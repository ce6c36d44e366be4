using System;

namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Creates and edits custom items (motors, loads) through their data form, and checks items
    /// that come from elsewhere (imports, opened projects) by the same rules as the form.
    /// The forms are not modal: opening one returns at once, and the item is saved when the user
    /// confirms the form later, so the saved item reaches the caller through a callback.
    /// </summary>
    public interface IItemCreationService<T>
    {
        /// <summary>
        /// Opens the data form empty (template null) or with a copy of the template. Returns the
        /// draft the form starts from (the saved item keeps its Id), or null when no form can be
        /// opened (no writable repository).
        /// </summary>
        T Create(T template);

        /// <summary>
        /// As <see cref="Create(T)"/>; saved gets the stored item when the user confirms the form
        /// (not called on Cancel).
        /// </summary>
        void Create(T template, Action<T> saved);

        /// <summary>
        /// Opens the data form for a stored custom item. Returns the draft the form starts from,
        /// or null when the item is not stored or the repository cannot be changed.
        /// </summary>
        T Edit(T item);

        /// <summary>
        /// As <see cref="Edit(T)"/>; saved gets the stored item when the user confirms the form.
        /// </summary>
        void Edit(T item, Action<T> saved);

        /// <summary>
        /// Checks the item by the data form's rules; error names the first offending field and
        /// why (null when valid).
        /// </summary>
        bool IsValid(T item, out string error);
    }
}
