namespace STS_3RW.Core
{
    /// <summary>
    /// Runs use cases by their data object, so callers need not know the command classes.
    /// </summary>
    public interface IApplicationController
    {
        void Execute<TCommandData>(TCommandData commandData);
    }
}
