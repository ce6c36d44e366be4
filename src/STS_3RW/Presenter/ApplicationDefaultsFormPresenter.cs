using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Commands;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the application defaults form, and the command that opens it. The form edits
    /// the defaults of both unit systems and the report header defaults; Save stores them for the
    /// next new simulation, Cancel drops the edits.
    /// </summary>
    public class ApplicationDefaultsFormPresenter : PresenterBase, ICommand<ApplicationDefaultsCommandData>
    {
        private readonly IApplicationsDefaultsForm view;
        private readonly IApplicationSettings settings;
        private readonly ICustomLoadRepository customLoadRepository;
        private readonly DataTabDefaultsControlPresenter dataTabPresenter;
        private readonly ReportTabDefaultsControlPresenter reportTabPresenter;

        /// <summary>True between Execute and Save/Cancel, so the form is closed once per opening.</summary>
        private bool isOpen;

        /// <summary>The customLoadRepository is null on platforms without custom loads.</summary>
        public ApplicationDefaultsFormPresenter(IApplicationsDefaultsForm view, IApplicationController controller, IApplicationSettings settings, ICustomLoadRepository customLoadRepository)
        {
            this.view = view;
            this.settings = settings;
            this.customLoadRepository = customLoadRepository;

            // Builds the form's elements before StsEngine registers them.
            view.Presenter = this;
            dataTabPresenter = new DataTabDefaultsControlPresenter(view.DataTabDefaultsControl);
            reportTabPresenter = new ReportTabDefaultsControlPresenter(view.ReportTabDefaultsControl);

            // The tab views are not wired to the engine, so their notifications go out through
            // this form.
            dataTabPresenter.NotificationRaised += ForwardNotification;
        }

        /// <summary>
        /// Opens the form (not awaited: it stays open until Save or Cancel) with the stored
        /// defaults of both unit systems, showing the active one.
        /// </summary>
        public void Execute(ApplicationDefaultsCommandData data)
        {
            var activeMetric = settings.ActiveMetricSystem.Key;
            dataTabPresenter.Show(settings.GetUserDefaults(MetricSystem.SI), settings.GetUserDefaults(MetricSystem.ASMS), activeMetric, LoadTypeOptions(data.LoadTypeOptions, activeMetric));
            reportTabPresenter.Show(dataTabPresenter.GetDefaults(activeMetric).ReportHeaderData);
            view.ActiveTab = 0;

            if (!isOpen)
            {
                isOpen = true;
                _ = view.Run();
            }
        }

        /// <summary>Stores the defaults of both unit systems (the report defaults go to both).</summary>
        public void SaveButtonClicked()
        {
            if (!isOpen)
            {
                return;
            }

            foreach (var metric in new[] { MetricSystem.SI, MetricSystem.ASMS })
            {
                var defaults = dataTabPresenter.GetDefaults(metric);
                ReportTabDefaultsControlPresenter.CopyTexts(reportTabPresenter.ReportHeaderData, defaults.ReportHeaderData);
                settings.SaveUserDefaults(defaults);
            }

            CancelButtonClicked();
        }

        public void CancelButtonClicked()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            view.CloseForm();
        }

        /// <summary>The data tab's load options plus the stored custom loads it lacks (by Id).</summary>
        private IEnumerable<KeyValuePair<string, string>> LoadTypeOptions(IEnumerable<KeyValuePair<string, string>> given, MetricSystem metric)
        {
            var options = given.ToList();
            foreach (var load in customLoadRepository?.GetLoads(metric) ?? Enumerable.Empty<Load>())
            {
                var key = load.Id.ToString();
                if (!options.Any(o => o.Key == key))
                {
                    options.Add(new KeyValuePair<string, string>(key, load.Designation));
                }
            }

            return options;
        }

        private void ForwardNotification(object sender, NotificationRaisedEventArgs args)
        {
            var message = args.Notification.NotificationMessages.FirstOrDefault();
            if (message == null)
            {
                ClearNotification();
            }
            else
            {
                RaiseNotification(message);
            }
        }
    }
}
