/*
 * Gives the defaults form's report tab a view contract: the tab carries a settable presenter and
 * exposes every report header field as a plain string property, so the presenter can read and
 * write the fields without touching any control.
 */
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>The defaults form's report tab: default project name and addresses.</summary>
    public interface IReportTabDefaultsControl : IReportHeaderFields
    {
        ReportTabDefaultsControlPresenter Presenter { get; set; }
    }

    /// <summary>The report header's text fields, named as on ReportHeaderData, on both report tabs.</summary>
    public interface IReportHeaderFields
    {
        /// <summary>
        /// These are string get/set pairs only; IReportTabControl inherits the same members, so
        /// code written against IReportHeaderFields can fill the header on either report tab.
        /// </summary>
        string ProjectName { get; set; }

        string CustomerName { get; set; }

        string CustomerCompany { get; set; }

        string CustomerDepartment { get; set; }

        string CustomerCityPostCode { get; set; }

        string CustomerCountry { get; set; }

        string CustomerStreet { get; set; }

        string CustomerPhone { get; set; }

        string CustomerEmail { get; set; }

        string CustomerReferenceNo { get; set; }

        string AuthorName { get; set; }

        string AuthorCompany { get; set; }

        string AuthorDepartment { get; set; }

        string AuthorCityPostCode { get; set; }

        string AuthorCountry { get; set; }

        string AuthorStreet { get; set; }

        string AuthorPhone { get; set; }

        string AuthorEmail { get; set; }

        string AuthorReferenceNo { get; set; }
    }
}
