namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: shows the help (online help or manual) in the given language.
    /// </summary>
    public interface IShowHelpService
    {
        /// <summary>
        /// Shows the help for the culture name (e.g. "en"). Returns false, or throws, when the
        /// help could not be shown; the engine then raises CanNotRunHelpFile.
        /// </summary>
        bool ShowHelp(string culture);
    }
}
