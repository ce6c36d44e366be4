namespace STS_3RW.Core
{
    /// <summary>
    /// Holds the one instance of each service, view, presenter and command, keyed by type.
    /// </summary>
    public interface IDependencyContainer
    {
        T GetInstance<T>();

        void InjectInstance<T>(T instance);

        /// <summary>
        /// Every registered instance that is a T, whatever its key.
        /// </summary>
        T[] GetAll<T>() where T : class;
    }
}
