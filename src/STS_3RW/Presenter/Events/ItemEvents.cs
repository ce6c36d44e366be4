namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published when a custom item (motor or load) was deleted from its repository.
    /// </summary>
    public class ItemDeleted<T>
    {
        public ItemDeleted(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }

    /// <summary>
    /// Published when a custom item (motor or load) was changed in its repository.
    /// </summary>
    public class ItemUpdated<T>
    {
        public ItemUpdated(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
