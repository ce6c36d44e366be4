namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: shows the help in the given language (culture name, e.g. "en").
    /// Returns false, or throws, when it could not; the engine then raises CanNotRunHelpFile.
    /// </summary>
    public interface IShowHelpService
    {
        bool ShowHelp(string culture);
    }
}
