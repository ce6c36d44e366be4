using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using STS_3RW.Model;
using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The report tab: the report header, the report language and the feeder main components the
    /// report lists (IEC coordination type or UL SCCR).
    /// </summary>
    public interface IReportTabControl : IReportHeaderFields
    {
        ReportTabPresenter Presenter { get; set; }

        /// <summary>
        /// Offers IEC and/or UL as feeder main component standard; the toggle is enabled when at
        /// least one is offered.
        /// </summary>
        void SetFeederMainComponentToggle(bool isIEC, bool isUL);

        /// <summary>None while the feeder components are not included.</summary>
        CoordinationType CoordinationType { get; set; }

        DateTime ProjectDate { get; set; }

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
