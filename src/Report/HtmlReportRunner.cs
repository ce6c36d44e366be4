using STS_3RW.Helpers;
using STS_3RW.Presenter.Interface;

namespace Ralranor.Engine.Report
{
    /// <summary>
    /// Runs an HTML report by passing it on to the host's report handler, which prints, shows or
    /// saves it.
    /// </summary>
    public class HtmlReportRunner : IReportRunner
    {
        private readonly IReportHandler reportHandler;

        /// <summary>
        /// The handler may be null when the host supplies none; running a report then does nothing.
        /// </summary>
        public HtmlReportRunner(IReportHandler reportHandler)
        {
            this.reportHandler = reportHandler;
        }

        /// <inheritdoc/>
        public void Run(string html)
        {
            html.IsArgumentNull();
            reportHandler?.HandleReport(html);
        }
    }
}
