using System;

namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Creates and edits custom items through their data form, and checks items from elsewhere by
    /// the form's rules. The forms are not modal: saved gets the stored item on OK (not on Cancel).
    /// </summary>
    public interface IItemCreationService<T>
    {
        /// <summary>
        /// Opens the data form empty (template null) or with a copy of the template.
        /// </summary>
        void Create(T template, Action<T> saved);

        void Edit(T item, Action<T> saved);

        /// <summary>
        /// Checks the item by the data form's rules; error names the first offending field and why.
        /// </summary>
        bool IsValid(T item, out string error);
    }
}
