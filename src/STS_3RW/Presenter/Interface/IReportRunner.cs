namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Hands a finished report (a self-contained HTML document) to whatever prints or saves it.
    /// </summary>
    public interface IReportRunner
    {
        void Run(string html);
    }
}
