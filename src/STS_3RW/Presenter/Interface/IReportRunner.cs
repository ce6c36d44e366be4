namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Runs a finished report, that is hands it to whatever prints or saves it.
    /// </summary>
    public interface IReportRunner
    {
        /// <summary>Runs the report given as a self-contained HTML document.</summary>
        void Run(string html);
    }
}
