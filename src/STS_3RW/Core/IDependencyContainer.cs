namespace STS_3RW.Core
{
    /// <summary>
    /// Holds the one instance of each service, view, presenter and command, keyed by type.
    /// </summary>
    public interface IDependencyContainer
    {
        /// <summary>
        /// The instance registered under <typeparamref name="T"/>.
        /// </summary>
        T GetInstance<T>();

        /// <summary>
        /// Registers or replaces the instance under <typeparamref name="T"/>.
        /// </summary>
        void InjectInstance<T>(T instance);

        /// <summary>
        /// Every registered instance that is a <typeparamref name="T"/>, whatever its key.
        /// </summary>
        T[] GetAll<T>() where T : class;
    }
}
