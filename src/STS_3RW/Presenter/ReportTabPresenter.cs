using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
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
    /// Presenter of the report tab: keeps the report header in step with the view, offers only
    /// the feeder components the chosen starter has, and asks the engine for the report through
    /// the delegate it is given (culture, print, only the order model).
    /// </summary>
    public class ReportTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>Longest text a header field takes; the report prints every field on one line.</summary>
        private const int TextFieldCharacterLimit = 100;

        private readonly IReportTabControl view;
        private readonly IFeederComponentRepository feederComponentRepository;
        private readonly IApplicationSettings settings;
        private readonly Action<CultureInfo, bool, bool> generateReport;

        /// <summary>
        /// Set while the presenter writes the view, so the callbacks the view raises then do not
        /// copy half-written values back.
        /// </summary>
        private bool isRefreshing;

        public ReportTabPresenter(IReportTabControl view, IFeederComponentRepository feederComponentRepository, SoftStarterFilterer filterer, ReportHeaderData header, IApplicationSettings settings, Action<CultureInfo, bool, bool> generateReport)
        {
            this.view = view;
            this.feederComponentRepository = feederComponentRepository;
            Filterer = filterer;
            this.settings = settings;
            this.generateReport = generateReport;
            ReportHeaderData = header;

            view.Presenter = this;
            var parameter = Expression.Parameter(typeof(IReportTabControl));
            foreach (var field in typeof(IReportHeaderFields).GetProperties())
            {
                view.InitTextBox(Expression.Lambda<Func<IReportTabControl, string>>(Expression.Property(parameter, field), parameter), TextFieldCharacterLimit);
            }

            RefreshView();
        }

        /// <summary>The header the report is written with; the same object the engine saves.</summary>
        public ReportHeaderData ReportHeaderData { get; }

        public SoftStarterFilterer Filterer { get; }

        /// <summary>The chosen report language; the UI culture when it is unknown here.</summary>
        private CultureInfo ReportCulture
        {
            get
            {
                var name = ReportHeaderData.ActiveCulture;
                try
                {
                    return string.IsNullOrEmpty(name) ? LocalizationHelper.UICulture : CultureInfo.GetCultureInfo(name);
                }
                catch (CultureNotFoundException)
                {
                    return LocalizationHelper.UICulture;
                }
            }
        }

        private string StarterModel => Filterer?.SelectedStarter?.Starter?.Model;

        public void Accept(IPresenterVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Writes the header into the view and offers the feeder main components of the chosen
        /// starter; a header choice that starter cannot give is dropped.
        /// </summary>
        public void RefreshView()
        {
            if (StarterModel != null && !HasComponents(ReportHeaderData.CoordinationType))
            {
                ReportHeaderData.CoordinationType = CoordinationType.None;
            }

            if (StarterModel != null && !HasComponents(ReportHeaderData.SCCRType))
            {
                ReportHeaderData.SCCRType = SCCRType.None;
            }

            // IEC wins when the header names both, as the view's toggle does.
            if (ReportHeaderData.CoordinationType != CoordinationType.None)
            {
                ReportHeaderData.SCCRType = SCCRType.None;
            }

            var coordinationType1 = HasComponents(CoordinationType.One);
            var coordinationType2 = HasComponents(CoordinationType.Two);
            isRefreshing = true;
            try
            {
                ReportTabDefaultsControlPresenter.CopyTexts(ReportHeaderData, view);
                view.ProjectDate = ReportHeaderData.ProjectDate;
                view.InitLanguageList(settings.AvailableLanguages);
                view.ReportLanguage = ReportHeaderData.ActiveCulture;
                Enable(coordinationType1, view.EnableCoordinationType1, view.DisableCoordinationType1);
                Enable(coordinationType2, view.EnableCoordinationType2, view.DisableCoordinationType2);
                // Without a starter nothing is known to be missing; disabling IEC would leave UL chosen.
                Enable(StarterModel == null || coordinationType1 || coordinationType2, view.EnableIECCoordination, view.DisableIECCoordination);
                view.CoordinationType = ReportHeaderData.CoordinationType;
                view.SCCRType = ReportHeaderData.SCCRType;
                view.SetFeederMainComponentToggle(ReportHeaderData.CoordinationType != CoordinationType.None, ReportHeaderData.SCCRType != SCCRType.None);
            }
            finally
            {
                isRefreshing = false;
            }
        }

        /// <summary>A header field or the report language changed: copies them all into the header.</summary>
        public void TextChange()
        {
            if (isRefreshing)
            {
                return;
            }

            ReportTabDefaultsControlPresenter.CopyTexts(view, ReportHeaderData);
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

        /// <summary>IEC chosen: the report lists that coordination type's components, no UL ones.</summary>
        public void CoordinationTypeValueChanged()
        {
            if (isRefreshing)
            {
                return;
            }

            ReportHeaderData.CoordinationType = view.CoordinationType;
            ReportHeaderData.SCCRType = SCCRType.None;
        }

        /// <summary>UL chosen: the report lists that SCCR's components, no IEC ones.</summary>
        public void SCCRTypeValueChanged()
        {
            if (isRefreshing)
            {
                return;
            }

            ReportHeaderData.SCCRType = view.SCCRType;
            ReportHeaderData.CoordinationType = CoordinationType.None;
        }

        public void GenerateReport()
        {
            generateReport(ReportCulture, true, false);
        }

        /// <summary>Makes the report content only; the engine keeps it for its GetReportContent.</summary>
        public void GetReportContent()
        {
            generateReport(ReportCulture, false, false);
        }

        private static void Enable(bool enabled, Action enable, Action disable)
        {
            if (enabled)
            {
                enable();
            }
            else
            {
                disable();
            }
        }

        private bool HasComponents(CoordinationType type)
        {
            return type == CoordinationType.None || (StarterModel != null && feederComponentRepository.GetComponents(StarterModel, type).Any());
        }

        private bool HasComponents(SCCRType type)
        {
            return type == SCCRType.None || (StarterModel != null && feederComponentRepository.GetComponents(StarterModel, type).Any());
        }
    }
}
