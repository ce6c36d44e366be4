using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The report tab of the application defaults form: the default project name and the default
    /// author and customer addresses of new simulations.
    /// </summary>
    public interface IReportTabDefaultsControl
    {
        ReportTabDefaultsControlPresenter Presenter { get; set; }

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
