using STS_3RW.Presenter.Interface;

namespace Ralranor.Engine.Report
{
    /// <summary>
    /// Runs an HTML report by passing it to the host's report handler; without a handler
    /// (the host supplies none) running a report does nothing.
    /// </summary>
    public class HtmlReportRunner : IReportRunner
    {
        private readonly IReportHandler reportHandler;

        public HtmlReportRunner(IReportHandler reportHandler)
        {
            this.reportHandler = reportHandler;
        }

        public void Run(string html)
        {
            reportHandler?.HandleReport(html);
        }
    }
}
