using System;
using System.Globalization;
using System.Linq;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the report tab. Keeps the report header (addresses, project, report language
    /// and the feeder main components to list) in step with the view, offers only the feeder
    /// components the chosen starter has, and asks the engine for the report through the
    /// delegate it is given (culture, print, only the order model).
    /// </summary>
    public class ReportTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>
        /// Longest text a header field takes; the report prints every field on one line.
        /// </summary>
        private const int TextFieldCharacterLimit = 100;

        private readonly IReportTabControl view;
        private readonly IFeederComponentRepository feederComponentRepository;
        private readonly IApplicationSettings settings;
        private readonly Action<CultureInfo, bool, bool> generateReport;

        /// <summary>
        /// Set while the presenter writes the view, so the change callbacks the view raises on
        /// its own (e.g. DisableIECCoordination) do not copy half-written values back.
        /// </summary>
        private bool isRefreshing;

        public ReportTabPresenter(IReportTabControl view, IFeederComponentRepository feederComponentRepository, SoftStarterFilterer filterer, ReportHeaderData header, IApplicationSettings settings, Action<CultureInfo, bool, bool> generateReport)
        {
            ArgumentHelper.IsArgumentNull(view);
            ArgumentHelper.IsArgumentNull(header);
            ArgumentHelper.IsArgumentNull(settings);
            ArgumentHelper.IsArgumentNull(generateReport);

            this.view = view;
            this.feederComponentRepository = feederComponentRepository;
            Filterer = filterer;
            this.settings = settings;
            this.generateReport = generateReport;
            ReportHeaderData = header;

            view.Presenter = this;
            InitTextBoxes();
            RefreshView();
        }

        /// <summary>
        /// The header the report is written with; the same object the engine saves.
        /// </summary>
        public ReportHeaderData ReportHeaderData { get; }

        /// <summary>
        /// The filterer whose chosen starter the report describes.
        /// </summary>
        public SoftStarterFilterer Filterer { get; }

        /// <summary>
        /// Culture of the chosen report language; the UI culture when the language is unknown to
        /// this machine.
        /// </summary>
        private CultureInfo ReportCulture
        {
            get
            {
                var name = ReportHeaderData.ActiveCulture;
                if (!string.IsNullOrEmpty(name))
                {
                    try
                    {
                        return CultureInfo.GetCultureInfo(name);
                    }
                    catch (CultureNotFoundException)
                    {
                        // Falls through to the UI culture below.
                    }
                }

                return LocalizationHelper.CultureInf ?? CultureInfo.CurrentUICulture;
            }
        }

        public void Accept(IPresenterVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Writes the header into the view and offers the feeder main components of the chosen
        /// starter. A header choice the chosen starter cannot give is dropped (None).
        /// </summary>
        public void RefreshView()
        {
            var offer = FeederComponentOffer.For(feederComponentRepository, Filterer?.SelectedStarter?.Starter);
            if (offer.HasStarter)
            {
                if (!offer.Offers(ReportHeaderData.CoordinationType))
                {
                    ReportHeaderData.CoordinationType = CoordinationType.None;
                }

                if (!offer.Offers(ReportHeaderData.SCCRType))
                {
                    ReportHeaderData.SCCRType = SCCRType.None;
                }
            }

            // IEC wins when the header names both, as the view's toggle does.
            if (ReportHeaderData.CoordinationType != CoordinationType.None)
            {
                ReportHeaderData.SCCRType = SCCRType.None;
            }

            isRefreshing = true;
            try
            {
                WriteTextFields();
                view.InitLanguageList(settings.AvailableLanguages);
                view.ReportLanguage = ReportHeaderData.ActiveCulture;

                if (offer.CoordinationType1)
                {
                    view.EnableCoordinationType1();
                }
                else
                {
                    view.DisableCoordinationType1();
                }

                if (offer.CoordinationType2)
                {
                    view.EnableCoordinationType2();
                }
                else
                {
                    view.DisableCoordinationType2();
                }

                if (offer.IsIEC)
                {
                    view.EnableIECCoordination();
                }
                else
                {
                    view.DisableIECCoordination();
                }

                view.CoordinationType = ReportHeaderData.CoordinationType;
                view.SCCRType = ReportHeaderData.SCCRType;
                view.SetFeederMainComponentToggle(ReportHeaderData.CoordinationType != CoordinationType.None, ReportHeaderData.SCCRType != SCCRType.None);
            }
            finally
            {
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Any header field or the report language changed: copies all of them into the header.
        /// A project date the view cannot read (half typed) keeps the previous date.
        /// </summary>
        public void TextChange()
        {
            if (isRefreshing)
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

            if (!string.IsNullOrEmpty(view.ReportLanguage))
            {
                ReportHeaderData.ActiveCulture = view.ReportLanguage;
            }

            try
            {
                ReportHeaderData.ProjectDate = view.ProjectDate;
            }
            catch (FormatException)
            {
                // Keeps the last valid date until the user finishes typing.
            }
        }

        /// <summary>
        /// IEC chosen (or the feeder components switched on/off while IEC is shown): the report
        /// lists the components of the chosen coordination type and no UL components.
        /// </summary>
        public void CoordinationTypeValueChanged()
        {
            if (isRefreshing)
            {
                return;
            }

            ReportHeaderData.CoordinationType = view.CoordinationType;
            ReportHeaderData.SCCRType = SCCRType.None;
        }

        /// <summary>
        /// UL chosen (or switched on/off while UL is shown): the report lists the components of
        /// the chosen SCCR and no IEC components.
        /// </summary>
        public void SCCRTypeValueChanged()
        {
            if (isRefreshing)
            {
                return;
            }

            ReportHeaderData.SCCRType = view.SCCRType;
            ReportHeaderData.CoordinationType = CoordinationType.None;
        }

        /// <summary>
        /// Makes the report and hands it to the host to print or save.
        /// </summary>
        public void GenerateReport()
        {
            generateReport(ReportCulture, true, false);
        }

        /// <summary>
        /// Makes the report content only; the engine keeps it for its GetReportContent.
        /// </summary>
        public void GetReportContent()
        {
            generateReport(ReportCulture, false, false);
        }

        private void WriteTextFields()
        {
            view.ProjectName = ReportHeaderData.ProjectName;
            view.ProjectDate = ReportHeaderData.ProjectDate;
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

        private void InitTextBoxes()
        {
            view.InitTextBox(v => v.ProjectName, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorName, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorCompany, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorDepartment, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorCityPostCode, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorCountry, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorStreet, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorPhone, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorEmail, TextFieldCharacterLimit);
            view.InitTextBox(v => v.AuthorReferenceNo, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerName, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerCompany, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerDepartment, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerCityPostCode, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerCountry, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerStreet, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerPhone, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerEmail, TextFieldCharacterLimit);
            view.InitTextBox(v => v.CustomerReferenceNo, TextFieldCharacterLimit);
        }

        /// <summary>
        /// Which feeder main components the repository has for one starter.
        /// </summary>
        private sealed class FeederComponentOffer
        {
            public bool HasStarter { get; private set; }

            public bool CoordinationType1 { get; private set; }

            public bool CoordinationType2 { get; private set; }

            public bool StandardSCCR { get; private set; }

            public bool HighSCCR { get; private set; }

            public bool IsIEC => CoordinationType1 || CoordinationType2;

            public static FeederComponentOffer For(IFeederComponentRepository repository, SoftStarter starter)
            {
                var offer = new FeederComponentOffer();
                if (starter == null || repository == null)
                {
                    return offer;
                }

                offer.HasStarter = true;
                offer.CoordinationType1 = repository.GetComponents(starter.Model, CoordinationType.One).Any();
                offer.CoordinationType2 = repository.GetComponents(starter.Model, CoordinationType.Two).Any();
                offer.StandardSCCR = repository.GetComponents(starter.Model, SCCRType.Standard).Any();
                offer.HighSCCR = repository.GetComponents(starter.Model, SCCRType.High).Any();
                return offer;
            }

            public bool Offers(CoordinationType type)
            {
                return type == CoordinationType.None
                    || (type == CoordinationType.One && CoordinationType1)
                    || (type == CoordinationType.Two && CoordinationType2);
            }

            public bool Offers(SCCRType type)
            {
                return type == SCCRType.None
                    || (type == SCCRType.Standard && StandardSCCR)
                    || (type == SCCRType.High && HighSCCR);
            }
        }
    }
}
