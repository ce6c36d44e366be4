namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: receives the report to print, show or save it. The engine does not
    /// care what the host does with it.
    /// </summary>
    public interface IReportHandler
    {
        /// <summary>Receives the report as a self-contained HTML document.</summary>
        void HandleReport(string html);
    }
}
