using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Commands;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the application defaults form, and the command that opens it. The form edits
    /// the stored defaults of both unit systems (data tab) and the report header defaults (report
    /// tab); Save stores them for the next new simulation, Cancel drops the edits.
    /// </summary>
    public class ApplicationDefaultsFormPresenter : PresenterBase, ICommand<ApplicationDefaultsCommandData>
    {
        private readonly IApplicationsDefaultsForm view;
        private readonly IApplicationSettings settings;
        private readonly ICustomLoadRepository customLoadRepository;
        private readonly DataTabDefaultsControlPresenter dataTabPresenter;
        private readonly ReportTabDefaultsControlPresenter reportTabPresenter;

        /// <summary>
        /// True between Execute and Save/Cancel; the form can be closed only once per opening.
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// The customLoadRepository may be null (platforms without custom loads). The form runs
        /// no other command, so the controller is not kept.
        /// </summary>
        public ApplicationDefaultsFormPresenter(IApplicationsDefaultsForm view, IApplicationController controller, IApplicationSettings settings, ICustomLoadRepository customLoadRepository)
        {
            ArgumentHelper.IsArgumentNull(view);
            ArgumentHelper.IsArgumentNull(settings);

            this.view = view;
            this.settings = settings;
            this.customLoadRepository = customLoadRepository;

            // Builds the form's elements before StsEngine registers them.
            view.Presenter = this;
            dataTabPresenter = new DataTabDefaultsControlPresenter(view.DataTabDefaultsControl);
            reportTabPresenter = new ReportTabDefaultsControlPresenter(view.ReportTabDefaultsControl);

            // The tab views are not wired to the engine themselves, so their presenters'
            // notifications go out through this form.
            dataTabPresenter.NotificationRaised += ForwardNotification;
            reportTabPresenter.NotificationRaised += ForwardNotification;
        }

        /// <summary>
        /// Opens the form (not awaited: it stays open until Save or Cancel) with the stored
        /// defaults of both unit systems, showing the active one.
        /// </summary>
        public void Execute(ApplicationDefaultsCommandData data)
        {
            var activeMetric = settings.ActiveMetricSystem.Key;
            var siDefaults = settings.GetUserDefaults(MetricSystem.SI);
            var asmsDefaults = settings.GetUserDefaults(MetricSystem.ASMS);

            dataTabPresenter.Show(siDefaults, asmsDefaults, activeMetric, LoadTypeOptions(data?.LoadTypeOptions, activeMetric));
            reportTabPresenter.Show(dataTabPresenter.GetDefaults(activeMetric).ReportHeaderData ?? new ReportHeaderData());
            view.ActiveTab = 0;

            if (!isOpen)
            {
                isOpen = true;
                _ = view.Run();
            }
        }

        /// <summary>
        /// Stores the defaults of both unit systems (the report defaults go to both) and closes
        /// the form.
        /// </summary>
        public void SaveButtonClicked()
        {
            if (!isOpen)
            {
                return;
            }

            var header = reportTabPresenter.ReportHeaderData;
            foreach (var metric in new[] { MetricSystem.SI, MetricSystem.ASMS })
            {
                var defaults = dataTabPresenter.GetDefaults(metric);
                if (defaults.ReportHeaderData == null)
                {
                    defaults.ReportHeaderData = new ReportHeaderData();
                }

                if (!ReferenceEquals(defaults.ReportHeaderData, header))
                {
                    ReportTabDefaultsControlPresenter.CopyTexts(header, defaults.ReportHeaderData);
                }

                settings.SaveUserDefaults(defaults);
            }

            Close();
        }

        /// <summary>
        /// Closes the form; nothing is stored, the next opening reads the stored defaults again.
        /// </summary>
        public void CancelButtonClicked()
        {
            Close();
        }

        private void Close()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            view.CloseForm();
        }

        /// <summary>
        /// The data tab's load options, plus the custom loads of the repository it lacks (by Id).
        /// Without any given options the predefined loads are offered.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> LoadTypeOptions(IEnumerable<KeyValuePair<string, string>> given, MetricSystem metric)
        {
            var options = given?.ToList() ?? new List<KeyValuePair<string, string>>();
            if (!options.Any())
            {
                options.AddRange(Load.PredefinedLoadTypes
                    .Where(l => l.LoadType != LoadType.None)
                    .Select(l => new KeyValuePair<string, string>(l.Id.ToString(), string.IsNullOrEmpty(l.Designation) ? LocalizationHelper.GetDescription(l.LoadType) : LocalizationHelper.GetString(l.Designation))));
            }

            var customLoads = customLoadRepository?.GetLoads(metric) ?? Enumerable.Empty<Load>();
            foreach (var load in customLoads)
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
            var messages = args?.Notification?.NotificationMessages;
            if (messages == null || !messages.Any())
            {
                ClearNotification();
                return;
            }

            foreach (var message in messages)
            {
                RaiseNotification(message);
            }
        }
    }
}
