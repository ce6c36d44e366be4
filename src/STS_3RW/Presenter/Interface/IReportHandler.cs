namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: receives the report (a self-contained HTML document) to print, show
    /// or save it.
    /// </summary>
    public interface IReportHandler
    {
        void HandleReport(string html);
    }
}
