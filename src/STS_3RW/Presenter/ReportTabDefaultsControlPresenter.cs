using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the report tab of the application defaults form: the default project name
    /// and addresses. Edits go to the header given to Show; the form presenter stores it.
    /// </summary>
    public class ReportTabDefaultsControlPresenter : PresenterBase
    {
        private readonly IReportTabDefaultsControl view;

        /// <summary>Set while the presenter writes the view, so no field is read back half written.</summary>
        private bool isRefreshing;

        public ReportTabDefaultsControlPresenter(IReportTabDefaultsControl view)
        {
            this.view = view;
            view.Presenter = this;
        }

        /// <summary>The header being edited (null before Show).</summary>
        public ReportHeaderData ReportHeaderData { get; private set; }

        public void Show(ReportHeaderData header)
        {
            ReportHeaderData = header;
            WriteView();
        }

        public void TextChange()
        {
            if (isRefreshing || ReportHeaderData == null)
            {
                return;
            }

            CopyTexts(view, ReportHeaderData);
        }

        /// <summary>Puts the built-in project name and addresses back; the feeder choice stays.</summary>
        public void ResetToDefaultsClicked()
        {
            if (ReportHeaderData == null)
            {
                return;
            }

            CopyTexts(ApplicationDefaults.BuiltIn(MetricSystem.SI).ReportHeaderData, ReportHeaderData);
            WriteView();
        }

        /// <summary>Copies the text fields between headers and views (properties named alike).</summary>
        public static void CopyTexts(object source, object target)
        {
            foreach (var field in typeof(IReportHeaderFields).GetProperties())
            {
                target.GetType().GetProperty(field.Name).SetValue(target, source.GetType().GetProperty(field.Name).GetValue(source));
            }
        }

        private void WriteView()
        {
            isRefreshing = true;
            try
            {
                CopyTexts(ReportHeaderData, view);
            }
            finally
            {
                isRefreshing = false;
            }
        }
    }
}
