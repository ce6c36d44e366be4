using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the report tab of the application defaults form: the default project name
    /// and author and customer addresses. Edits go to the header given to Show; storing it is
    /// the form presenter's job.
    /// </summary>
    public class ReportTabDefaultsControlPresenter : PresenterBase
    {
        private readonly IReportTabDefaultsControl view;

        /// <summary>
        /// Set while the presenter writes the view, so no field is read back half written.
        /// </summary>
        private bool isRefreshing;

        public ReportTabDefaultsControlPresenter(IReportTabDefaultsControl view)
        {
            ArgumentHelper.IsArgumentNull(view);
            this.view = view;
            view.Presenter = this;
        }

        /// <summary>
        /// The header being edited (null before Show).
        /// </summary>
        public ReportHeaderData ReportHeaderData { get; private set; }

        public void Show(ReportHeaderData header)
        {
            ArgumentHelper.IsArgumentNull(header);
            ReportHeaderData = header;
            WriteView();
        }

        /// <summary>
        /// Any field changed: copies all fields into the header.
        /// </summary>
        public void TextChange()
        {
            if (isRefreshing || ReportHeaderData == null)
            {
                return;
            }

            ReportHeaderData.ProjectName = view.ProjectName;
            ReportHeaderData.AuthorName = view.AuthorName;
            ReportHeaderData.AuthorCompany = view.AuthorCompany;
            ReportHeaderData.AuthorDepartment = view.AuthorDepartment;
            ReportHeaderData.AuthorCityPostCode = view.AuthorCityPostCode;
            ReportHeaderData.AuthorCountry = view.AuthorCountry;
            ReportHeaderData.AuthorStreet = view.AuthorStreet;
            ReportHeaderData.AuthorPhone = view.AuthorPhone;
            ReportHeaderData.AuthorEmail = view.AuthorEmail;
            ReportHeaderData.AuthorReferenceNo = view.AuthorReferenceNo;
            ReportHeaderData.CustomerName = view.CustomerName;
            ReportHeaderData.CustomerCompany = view.CustomerCompany;
            ReportHeaderData.CustomerDepartment = view.CustomerDepartment;
            ReportHeaderData.CustomerCityPostCode = view.CustomerCityPostCode;
            ReportHeaderData.CustomerCountry = view.CustomerCountry;
            ReportHeaderData.CustomerStreet = view.CustomerStreet;
            ReportHeaderData.CustomerPhone = view.CustomerPhone;
            ReportHeaderData.CustomerEmail = view.CustomerEmail;
            ReportHeaderData.CustomerReferenceNo = view.CustomerReferenceNo;
        }

        /// <summary>
        /// Puts the built-in project name and addresses back (the other header values, such as
        /// the feeder component choice, are not on this tab and stay).
        /// </summary>
        public void ResetToDefaultsClicked()
        {
            if (ReportHeaderData == null)
            {
                return;
            }

            CopyTexts(ApplicationDefaults.BuiltIn(MetricSystem.SI).ReportHeaderData, ReportHeaderData);
            WriteView();
        }

        /// <summary>
        /// Copies the fields this tab edits (project name and both addresses) from one header to
        /// another.
        /// </summary>
        public static void CopyTexts(ReportHeaderData source, ReportHeaderData target)
        {
            target.ProjectName = source.ProjectName;
            target.AuthorName = source.AuthorName;
            target.AuthorCompany = source.AuthorCompany;
            target.AuthorDepartment = source.AuthorDepartment;
            target.AuthorCityPostCode = source.AuthorCityPostCode;
            target.AuthorCountry = source.AuthorCountry;
            target.AuthorStreet = source.AuthorStreet;
            target.AuthorPhone = source.AuthorPhone;
            target.AuthorEmail = source.AuthorEmail;
            target.AuthorReferenceNo = source.AuthorReferenceNo;
            target.CustomerName = source.CustomerName;
            target.CustomerCompany = source.CustomerCompany;
            target.CustomerDepartment = source.CustomerDepartment;
            target.CustomerCityPostCode = source.CustomerCityPostCode;
            target.CustomerCountry = source.CustomerCountry;
            target.CustomerStreet = source.CustomerStreet;
            target.CustomerPhone = source.CustomerPhone;
            target.CustomerEmail = source.CustomerEmail;
            target.CustomerReferenceNo = source.CustomerReferenceNo;
        }

        private void WriteView()
        {
            isRefreshing = true;
            try
            {
                view.ProjectName = ReportHeaderData.ProjectName;
                view.AuthorName = ReportHeaderData.AuthorName;
                view.AuthorCompany = ReportHeaderData.AuthorCompany;
                view.AuthorDepartment = ReportHeaderData.AuthorDepartment;
                view.AuthorCityPostCode = ReportHeaderData.AuthorCityPostCode;
                view.AuthorCountry = ReportHeaderData.AuthorCountry;
                view.AuthorStreet = ReportHeaderData.AuthorStreet;
                view.AuthorPhone = ReportHeaderData.AuthorPhone;
                view.AuthorEmail = ReportHeaderData.AuthorEmail;
                view.AuthorReferenceNo = ReportHeaderData.AuthorReferenceNo;
                view.CustomerName = ReportHeaderData.CustomerName;
                view.CustomerCompany = ReportHeaderData.CustomerCompany;
                view.CustomerDepartment = ReportHeaderData.CustomerDepartment;
                view.CustomerCityPostCode = ReportHeaderData.CustomerCityPostCode;
                view.CustomerCountry = ReportHeaderData.CustomerCountry;
                view.CustomerStreet = ReportHeaderData.CustomerStreet;
                view.CustomerPhone = ReportHeaderData.CustomerPhone;
                view.CustomerEmail = ReportHeaderData.CustomerEmail;
                view.CustomerReferenceNo = ReportHeaderData.CustomerReferenceNo;
            }
            finally
            {
                isRefreshing = false;
            }
        }
    }
}
