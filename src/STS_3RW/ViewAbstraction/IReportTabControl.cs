using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The report tab: the report header (project, author and customer addresses), the report
    /// language and the feeder main components the report lists (IEC coordination type or UL
    /// SCCR).
    /// </summary>
    public interface IReportTabControl
    {
        ReportTabPresenter Presenter { get; set; }

        /// <summary>
        /// Offers IEC and/or UL as feeder main component standard; the toggle is enabled when at
        /// least one is offered.
        /// </summary>
        void SetFeederMainComponentToggle(bool isIEC, bool isUL);

        string AuthorCityPostCode { get; set; }

        string AuthorCompany { get; set; }

        string AuthorCountry { get; set; }

        string AuthorDepartment { get; set; }

        string AuthorEmail { get; set; }

        string AuthorName { get; set; }

        string AuthorPhone { get; set; }

        string AuthorReferenceNo { get; set; }

        string AuthorStreet { get; set; }

        /// <summary>None while the feeder components are not included.</summary>
        CoordinationType CoordinationType { get; set; }

        string CustomerCityPostCode { get; set; }

        string CustomerCompany { get; set; }

        string CustomerCountry { get; set; }

        string CustomerDepartment { get; set; }

        string CustomerEmail { get; set; }

        string CustomerName { get; set; }

        string CustomerPhone { get; set; }

        string CustomerReferenceNo { get; set; }

        string CustomerStreet { get; set; }

        DateTime ProjectDate { get; set; }

        string ProjectName { get; set; }

        /// <summary>Culture name of the report language (a key of the language list).</summary>
        string ReportLanguage { get; set; }

        /// <summary>None while the feeder components are not included.</summary>
        SCCRType SCCRType { get; set; }

        void DisableCoordinationType1();

        void EnableCoordinationType1();

        void DisableCoordinationType2();

        void EnableCoordinationType2();

        void DisableIECCoordination();

        void EnableIECCoordination();

        void InitLanguageList(IEnumerable<KeyValuePair<string, string>> languageList);

        void InitTextBox(Expression<Func<IReportTabControl, string>> selector, int characterLimit);
    }
}
