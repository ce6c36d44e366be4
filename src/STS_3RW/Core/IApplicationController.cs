namespace STS_3RW.Core
{
    /// <summary>
    /// Runs use cases by their data object, so callers need not know the command classes.
    /// </summary>
    public interface IApplicationController
    {
        /// <summary>
        /// Runs the ICommand registered for <typeparamref name="TCommandData"/> with
        /// <paramref name="commandData"/>.
        /// </summary>
        void Execute<TCommandData>(TCommandData commandData);
    }
}
