/*
 * Hosts the soft starter simulation behind a virtual UI. The constructor builds a dependency
 * container, creates localized input elements, gives each IVirtualUI view the shared confirmation
 * element, the file dialog service and a notification handler, lets the views register their own
 * elements, and then starts a simulation. A simulation is one CalculationModel, one
 * SoftStarterFilterer, one report header and five presenters. NewSimulation and HandleProjectOpen
 * replace all of them, and ResetPresenters rewires the presenters to the current model. New
 * simulation, metric system change, opening a dragged file and exit all go through one
 * confirmation element, whose OkAction and NoAction are overwritten for each request.
 */
using Ralranor.Engine.VirtualUI;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Data.Json;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.View.ViewModel;
using STS_3RW.ViewAbstraction;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Ralranor.Engine
{
    /// <summary>
    /// Serves as the IInputElementRegistry passed to each view's RegisterElements, so every element
    /// a view registers lands in the same list as the engine's own elements.
    /// </summary>
    public class StsEngine : IInputElementRegistry, IDisposable
    {
        /// <summary>
        /// Built from the external dependencies in the constructor and used as the service locator
        /// for views, presenters, repositories and commands; Dispose also takes the custom
        /// repositories from it.
        /// </summary>
        private readonly IDependencyContainer dependencyContainer;
        /// <summary>
        /// Most user actions are passed to it as command data; only the report content and order
        /// model paths call GenerateReportCommand directly.
        /// </summary>
        private readonly IApplicationController applicationController;
        /// <summary>
        /// The five presenters are rebuilt together by ResetPresenters. Saving, state saving and
        /// reporting list them in the same order.
        /// </summary>
        private DataTabPresenter dataTabPresenter;
        private GraphTabPresenter graphTabPresenter;
        private SelectionTabPresenter selectionTabPresenter;
        private ReportTabPresenter reportTabPresenter;
        private DataQualityPresenter dataQualityPresenter;
        /// <summary>
        /// Replaced on each new simulation and on project open; the handlers hooked in
        /// ResetPresenters attach to whichever instance is current at that moment.
        /// </summary>
        private CalculationModel calculationModel;
        /// <summary>
        /// Bound to calculationModel; the previous instance is unsubscribed before a new one
        /// replaces it.
        /// </summary>
        private SoftStarterFilterer filterer;
        private readonly IApplicationSettings settings;
        /// <summary>
        /// Recreated on every GenerateReport call.
        /// </summary>
        private GenerateReportCommand reportCommand;
        /// <summary>
        /// Written only by the content branch of GenerateReport and returned by GetReportContent;
        /// null until that branch has run.
        /// </summary>
        private string reportContent;
        /// <summary>
        /// Passed unchanged to each new SelectionTabPresenter.
        /// </summary>
        private readonly bool shouldValidateAddFunc;
        private ReportHeaderData reportHeaderData;
        private ListInputElement metricSystemElement;
        private ListInputElement languageElement;
        private BooleanInputElement defaultsElement;
        private BooleanInputElement saveFileElement;
        private BooleanInputElement exitElement;
        /// <summary>
        /// Set when the exit confirmation is shown and cleared only by its No action, so after Yes
        /// any further exit clicks do nothing.
        /// </summary>
        private bool isExitClicked;
        private NotificationElement notificationElement;
        /// <summary>
        /// One shared element serves every confirmation; each request overwrites its OkAction and
        /// NoAction, so only the latest request's actions remain attached.
        /// </summary>
        private ConfirmationElement confirmationElement;

        /// <summary>
        /// Holds every element exposed to the UI, both those made here and those views add through
        /// RegisterInputElement; GetAllInputElements returns this same list, not a copy.
        /// </summary>
        private readonly List<object> elements = new List<object>(); 

        /// <summary>
        /// Order matters here. The notification and confirmation elements are created before the
        /// loop hands them to the views, and metricSystemElement exists before it is given to the
        /// project file form. NewSimulation runs last, once all elements and view wiring are in
        /// place.
        /// </summary>
        public StsEngine(StsEngineDependencies externalDependencies, bool shouldValidateAdditionalFunctions = false)
        {
            // Subscribed first, so a project opened at any later point replaces the model and
            // presenters through HandleProjectOpen.
            EventAggregator.Instance.Subscribe<ProjectOpened>(HandleProjectOpen);

            shouldValidateAddFunc = shouldValidateAdditionalFunctions;

            dependencyContainer = new DependencyContainer(externalDependencies);
            settings = dependencyContainer.GetInstance<IApplicationSettings>();
            applicationController = dependencyContainer.GetInstance<IApplicationController>();

            CreateExtraElements();
            CreateNotificationElement();
            CreateConfirmationElement();
            CreateHelpElement();
            CreateSaveFileElement();
            CreateInformationElements();
            CreateExitElement();

            // The settings header text has '&' removed, and its tooltip comes from a separate
            // localization key.
            var mainMenuElement = CreateElement("Main.Settings.Header", "ToolStripMenu_Settings_Description", RemoveAmpersand);
            mainMenuElement.Tooltip = LocalizationHelper.GetString("Dashboard_Settings_Tooltip_Description");
            elements.Add(mainMenuElement);

            ArgumentHelper.IsArgumentNull(externalDependencies);
            // The version is shown as a read-only text element built from the value supplied by
            // the caller.
            elements.Add((TextInputElement)new InputElementBuilder().New("Main.Version", externalDependencies.ApplicationVersion).Readonly());

            CreateMetricSystemElement();
            CreateLanguageElements();
            CreateApplicationDefaultsElement();

            // Each view gets the shared confirmation element and file dialog service and routes
            // its notifications to the single notification element. RegisterElements(this) lets
            // the view add its own elements via RegisterInputElement. After the loop, the project
            // file form, cast to its virtual type, receives metricSystemElement.
            foreach (var view in dependencyContainer.GetAll<IVirtualUI>())
            {
                view.ConfirmationElement = confirmationElement;
                view.FileDialogService = externalDependencies.FileDialogService;
                view.NotificationRaised += OnNotificationRaised;
                view.RegisterElements(this);
            }

            ((ProjectFileFormVirtual)dependencyContainer.GetInstance<IProjectFileForm>()).MetricSystemElement = metricSystemElement;
            // Starts the first simulation from the user defaults of the active metric system.
            NewSimulation();
        }

        /// <summary>
        /// Raised at the end of NewSimulation, after the model, filterer and presenters have all
        /// been replaced.
        /// </summary>
        public event EventHandler NewSimulationEvent;
        /// <summary>
        /// Builds a fresh simulation from the stored user defaults for the active metric system.
        /// The model comes first, because the filterer, the default load's metric conversion and
        /// the presenters all read calculationModel. Then come the filterer, quality model, report
        /// header and presenters. Finally the default load is published to aggregator subscribers.
        /// </summary>
        private void NewSimulation()
        {
            var metricSystem = settings.ActiveMetricSystem.Key;
            var defaults = settings.GetUserDefaults(metricSystem);

            NewCalculationModel(defaults);

            // The old filterer is detached before it is replaced; on the first call it is null.
            // Only the language-change subscription is made here, while HandleProjectOpen also
            // subscribes the filterer to simulation type changes.
            if (filterer != null)
            {
                filterer.Unsubscribe();
            }
            // The filterer receives the new model, every registered ISoftStarterFilter as an
            // array, and the starts maximizer.
            filterer = new SoftStarterFilterer(calculationModel, dependencyContainer.GetInstance<IList<ISoftStarterFilter>>().ToArray(), dependencyContainer.GetInstance<ISoftStarterStartsMaximizer>());
            filterer.SubscribeToLanguageChange();

            var qualityModel = new DataQualityModel(metricSystem);

            NewReportHeader(defaults);
            // The motor starts empty in the active metric system; whether auto selection is based
            // on rated current comes from the defaults.
            ResetPresenters(qualityModel, Motor.EmptyMotor(metricSystem), defaults.MotorSelectionTypeIsRatedCurrent);

            // GetUserDefaultLoad builds a new Load on each call, so the published load is a
            // separate object from the one NewCalculationModel set on the model.
            EventAggregator.Instance.Publish(new SelectedLoadChanged(GetUserDefaultLoad(defaults.LoadId)));

            NewSimulationEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Copies supply frequency and voltage and environmental altitude and temperature from the
        /// defaults as scaled values, then sets the default load. calculationModel must be assigned
        /// first, because GetUserDefaultLoad converts the load to that model's metric.
        /// </summary>
        private void NewCalculationModel(ApplicationDefaults defaults)
        {
            calculationModel = new CalculationModel(settings.ActiveMetricSystem.Key);
            calculationModel.Supply.UpdateProperty(s => s.Frequency, defaults.Supply.GetScaledValue(s => s.Frequency));
            calculationModel.Supply.UpdateProperty(s => s.Voltage, defaults.Supply.GetScaledValue(s => s.Voltage));
            calculationModel.EnvironmentalCondition.UpdateProperty(s => s.Altitude, defaults.EnvironmentalCondition.GetScaledValue(s => s.Altitude));
            calculationModel.EnvironmentalCondition.UpdateProperty(s => s.Temperature, defaults.EnvironmentalCondition.GetScaledValue(s => s.Temperature));
            calculationModel.SetLoad(GetUserDefaultLoad(defaults.LoadId));
        }
        /// <summary>
        /// Resolves a load id in three steps. First it looks for a predefined load whose Id string
        /// matches. Otherwise it looks up a custom load by the id parsed as a Guid. Otherwise it
        /// takes the predefined linear load. The result is always returned as a new Load object
        /// built from the one found.
        /// </summary>
        private Load GetUserDefaultLoad(string loadId)
        {
            var customLoadRepository = dependencyContainer.GetInstance<ICustomLoadRepository>();
            var userDefaultLoad = Load.PredefinedLoadTypes.FirstOrDefault(s => s.Id.ToString() == loadId);
            if (userDefaultLoad == null)
            {
                // new Guid throws if loadId is not in a Guid format, which only matters when no
                // predefined id matched. A null repository gives null here and falls through to
                // the linear load.
                userDefaultLoad = customLoadRepository?.GetById(new Guid(loadId));
                if (userDefaultLoad == null)
                {
                    // Single throws unless exactly one predefined load has LoadType.Linear.
                    userDefaultLoad = Load.PredefinedLoadTypes.Single(s => s.LoadType == LoadType.Linear);
                }
            }

            // The copy is converted to calculationModel.Metric, so the returned load matches the
            // current model whatever unit system the source load used.
            var load = new Load(userDefaultLoad, false);
            load.ChangeMetric(calculationModel.Metric);
            return load;
        }

        /// <summary>
        /// Raised at the end of ResetPresenters, after all handlers have been attached.
        /// </summary>
        public event EventHandler PresenterResetEvent;
        /// <summary>
        /// Callers set calculationModel, filterer and reportHeaderData before calling this, since
        /// the new presenters take them in their constructors. GenerateReport is handed to the
        /// report presenter as its callback.
        /// </summary>
        private void ResetPresenters(DataQualityModel qualityModel, Motor viewMotor, bool isAutoSelectionWrtRatedCurrent)
        {
            // Removes the previous presenters' aggregator subscriptions; on the first call all
            // presenters are null and nothing is removed.
            Unsubscribe();
            dataQualityPresenter = new DataQualityPresenter(dependencyContainer.GetInstance<IDataQualityControl>(), calculationModel.Supply, qualityModel);
            dataTabPresenter = new DataTabPresenter(applicationController, dependencyContainer.GetInstance<IDataTabControl>(), calculationModel, viewMotor, isAutoSelectionWrtRatedCurrent);
            graphTabPresenter = new GraphTabPresenter(dependencyContainer.GetInstance<IGraphTabControl>(), calculationModel);
            selectionTabPresenter = new SelectionTabPresenter(dependencyContainer.GetInstance<ISelectionTabControl>(), filterer, dependencyContainer, dependencyContainer.GetInstance<IApplicationSettings>(), shouldValidateAddFunc);
            reportTabPresenter = new ReportTabPresenter(dependencyContainer.GetInstance<IReportTabControl>(), dependencyContainer.GetInstance<IFeederComponentRepository>(), filterer, reportHeaderData, settings, GenerateReport);

            // FilterHappened is re-raised by the engine with itself as sender. SelectionChanged
            // rebuilds the order model through GetReportModel.
            selectionTabPresenter.FilterHappened += SelectionTabPresenter_FilterHappened;
            selectionTabPresenter.SelectionChanged += GetReportModel;

            // The selection view refreshes both on environmental property changes and on each
            // calculation. CalculationHappened handlers are added in this order: graph refresh,
            // selection refresh, data quality publish.
            calculationModel.EnvironmentalCondition.PropertyChanged += CalculationHappenedHandlerFromSelectionTabPresenter;
            calculationModel.CalculationHappened += CalculationHappenedHandlerFromGraphTabPresenter;
            calculationModel.CalculationHappened += CalculationHappenedHandlerFromSelectionTabPresenter;
            calculationModel.CalculationHappened += calculationModel.PublishSimulationDetailsForDataQuality;
            // Publishes the data quality details once right away, so the quality presenter does
            // not wait for the first CalculationHappened.
            calculationModel.PublishSimulationDetailsForDataQuality(null, null);
            calculationModel.InvokeSimulationTypeChangedHandlers(false);

            PresenterResetEvent?.Invoke(this, new EventArgs());
        }

        public event EventHandler FilterHappened;
        /// <summary>
        /// Forwards the selection presenter's filter event with the engine as sender. The host can
        /// then subscribe once to the engine, which stays while presenters are replaced.
        /// </summary>
        private void SelectionTabPresenter_FilterHappened(object sender, EventArgs e)
        {
            FilterHappened?.Invoke(this, e);
        }

        /// <summary>
        /// Only these aggregator handlers are removed. They are looked up through the current
        /// presenter fields, so this must run before the fields are reassigned.
        /// </summary>
        private void Unsubscribe()
        {
            if (dataTabPresenter != null)
            {
                EventAggregator.Instance.Unsubscribe<ItemDeleted<Motor>>(dataTabPresenter.HandleMotorDelete);
                EventAggregator.Instance.Unsubscribe<ItemUpdated<Motor>>(dataTabPresenter.HandleMotorUpdate);
                EventAggregator.Instance.Unsubscribe<FrequencyDoubleQueried>(dataTabPresenter.HandleFrequencyDoubleQueried);
                EventAggregator.Instance.Unsubscribe<ItemDeleted<Load>>(dataTabPresenter.HandleLoadDelete);
                EventAggregator.Instance.Unsubscribe<ItemUpdated<Load>>(dataTabPresenter.HandleLoadUpdate);
            }

            if (dataQualityPresenter != null)
            {
                EventAggregator.Instance.Unsubscribe<MotorSelected>(dataQualityPresenter.HandleMotorSelection);
                EventAggregator.Instance.Unsubscribe<SelectedLoadChanged>(dataQualityPresenter.HandleLoadChange);
                EventAggregator.Instance.Unsubscribe<SimulationHappened>(dataQualityPresenter.HandleSimulationHappened);
            }

            if (selectionTabPresenter != null)
            {
                EventAggregator.Instance.Unsubscribe<AdditionalFunctionsSelected>(selectionTabPresenter.HandleAdditionalFunctionsSelection);
            }
        }

        /// <summary>
        /// Copies the project, coordination, customer and author fields from the defaults into a
        /// new header. The culture comes from the active UI language rather than from the defaults.
        /// </summary>
        private void NewReportHeader(ApplicationDefaults defaults)
        {
            reportHeaderData = new ReportHeaderData()
            {
                ProjectDate = defaults.ReportHeaderData.ProjectDate,
                ProjectName = defaults.ReportHeaderData.ProjectName,
                ActiveCulture = settings.ActiveUILanguage.Key,
                CoordinationType = defaults.ReportHeaderData.CoordinationType,
                SCCRType = defaults.ReportHeaderData.SCCRType,

                CustomerName = defaults.ReportHeaderData.CustomerName,
                CustomerCompany = defaults.ReportHeaderData.CustomerCompany,
                CustomerDepartment = defaults.ReportHeaderData.CustomerDepartment,
                CustomerCityPostCode = defaults.ReportHeaderData.CustomerCityPostCode,
                CustomerCountry = defaults.ReportHeaderData.CustomerCountry,
                CustomerStreet = defaults.ReportHeaderData.CustomerStreet,
                CustomerPhone = defaults.ReportHeaderData.CustomerPhone,
                CustomerEmail = defaults.ReportHeaderData.CustomerEmail,
                CustomerReferenceNo = defaults.ReportHeaderData.CustomerReferenceNo,

                AuthorName = defaults.ReportHeaderData.AuthorName,
                AuthorCompany = defaults.ReportHeaderData.AuthorCompany,
                AuthorDepartment = defaults.ReportHeaderData.AuthorDepartment,
                AuthorCityPostCode = defaults.ReportHeaderData.AuthorCityPostCode,
                AuthorCountry = defaults.ReportHeaderData.AuthorCountry,
                AuthorStreet = defaults.ReportHeaderData.AuthorStreet,
                AuthorPhone = defaults.ReportHeaderData.AuthorPhone,
                AuthorEmail = defaults.ReportHeaderData.AuthorEmail,
                AuthorReferenceNo = defaults.ReportHeaderData.AuthorReferenceNo
            };
        }

        /// <summary>
        /// Asks for confirmation first; Yes starts a new simulation from the defaults, No does
        /// nothing.
        /// </summary>
        public void NewSimulationRequest()
        {
            var okAction = new Action(NewSimulation);
            var noAction = new Action(() => { return; });
            confirmationElement.Value = GenerateNewConfirmationValue(okAction, noAction);
        }

        /// <summary>
        /// Every view's notifications and the engine's own notifications end up in the single
        /// notification element.
        /// </summary>
        private void OnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            notificationElement.OnNotificationRaised(sender, args);
        }

        /// <summary>
        /// Hooked to both EnvironmentalCondition.PropertyChanged and CalculationHappened; it is
        /// detached from CalculationHappened only while GenerateReport runs.
        /// </summary>
        private void CalculationHappenedHandlerFromSelectionTabPresenter(object o, EventArgs args)
        {
            selectionTabPresenter.UpdateView();
        }

        /// <summary>
        /// Skips the redraw while the filterer is adjusting the relative starting current, so
        /// calculations made during that adjustment do not redraw the graph.
        /// </summary>
        public void CalculationHappenedHandlerFromGraphTabPresenter(object o, EventArgs args)
        {
            if (!filterer.IsAdjustingRelStartingCurrent)
            {
                graphTabPresenter.RefreshView();
            }
        }

        public event EventHandler CalculationModelChanged;
        /// <summary>
        /// Forwards the given sender and args unchanged. HandleProjectOpen calls it after replacing
        /// the model and before the presenters are rebuilt.
        /// </summary>
        public void EmitModelChangedEvent(object o, EventArgs args)
        {
            CalculationModelChanged?.Invoke(o, args);
        }
        /// <summary>
        /// The items map each metric system key, as a string, to its name without '&amp;'. The
        /// value is the active key as a string, which MetricSystemChanged parses back with AsEnum.
        /// </summary>
        private void CreateMetricSystemElement()
        {
            metricSystemElement = new ListInputElement()
            {
                Id = "Main.Settings.SystemOfUnits",
                Items = settings.AvailableMetricSystems.ToDictionary(s => s.Key.ToString(), s => RemoveAmpersand(s.Value)).ToList(),
                Value = settings.ActiveMetricSystem.Key.ToString(),
                RegisterUpdateAsync = true,
                UpdateAction = MetricSystemChanged,
                DisplayText = LocalizationHelper.GetString("Metrics_Description"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
            elements.Add(metricSystemElement);
        }
        /// <summary>
        /// Does nothing when the chosen value equals the active system. Otherwise Yes saves the
        /// choice, rewrites the element from settings and starts a new simulation, and No puts the
        /// element back. After either answer, the element shows the system stored in settings.
        /// </summary>
        private void MetricSystemChanged()
        {
            if (metricSystemElement.Value.AsEnum<MetricSystem>() != settings.ActiveMetricSystem.Key)
            {
                var okAction = new Action(() =>
                {
                    settings.SaveMetricSystem(metricSystemElement.Value.AsEnum<MetricSystem>());
                    metricSystemElement.Value = settings.ActiveMetricSystem.Key.ToString();
                    NewSimulation();
                });

                var noAction = new Action(() => { metricSystemElement.Value = settings.ActiveMetricSystem.Key.ToString(); });

                confirmationElement.Value = GenerateNewConfirmationValue(okAction, noAction);
            }
        }

        public event EventHandler<string> LanguageChangedEvent;
        /// <summary>
        /// Items are keyed by language key, and LanguageChanged compares the element value with
        /// settings.ActiveUILanguage.Key.
        /// </summary>
        private void CreateLanguageElements()
        {
            languageElement = new ListInputElement()
            {
                Id = "Main.Settings.Language",
                Items = settings.AvailableLanguages.ToDictionary(s => s.Key.ToString(), s => RemoveAmpersand(s.Value)).ToList(),
                Value = settings.ActiveUILanguage.Key,
                RegisterUpdateAsync = true,
                UpdateAction = LanguageChanged,
                DisplayText = RemoveAmpersand(LocalizationHelper.GetString("ToolStripMenu_Language_Description")),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
            elements.Add(languageElement);
        }
        /// <summary>
        /// Runs without confirmation when the value differs from the active language. It publishes
        /// SelectedLanguageChanged, saves the current state while the old language is still stored,
        /// saves the new language, and then raises LanguageChangedEvent with the new key.
        /// </summary>
        private void LanguageChanged()
        {
            if (languageElement.Value != settings.ActiveUILanguage.Key)
            {
                EventAggregator.Instance.Publish(new SelectedLanguageChanged(null, null));

                SaveState();
                settings.SaveUILanguage(languageElement.Value);
                LanguageChangedEvent?.Invoke(this, languageElement.Value);
            }
        }

        private void CreateApplicationDefaultsElement()
        {
            defaultsElement = new BooleanInputElement()
            {
                Id = "Main.Settings.DefaultsButton",
                Value = true,
                RegisterUpdateAsync = true,
                UpdateAction = ChangeDefaultsClicked,
                DisplayText = RemoveAmpersand(LocalizationHelper.GetString("ToolStripMenu_Defaults_Description")),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
            elements.Add(defaultsElement);
        }
        /// <summary>
        /// Hands the data tab's load type options to the defaults command; dataTabPresenter exists
        /// once the constructor's NewSimulation has run.
        /// </summary>
        private void ChangeDefaultsClicked()
        {
            applicationController.Execute(new ApplicationDefaultsCommandData(dataTabPresenter.LoadTypeOptions));
        }

        private void CreateSaveFileElement()
        {
            saveFileElement = new BooleanInputElement()
            {
                Id = "Main.SaveFile",
                UpdateAction = SaveProject,
                DisplayText = TrimEllipses(RemoveAmpersand(LocalizationHelper.GetString("ToolStripMenu_Save_Description"))),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
            saveFileElement.Tooltip = LocalizationHelper.GetString("Dashboard_Saveas_Tooltip_Description");
            elements.Add(saveFileElement);
        }
        /// <summary>
        /// Uses the same presenter list as SaveState and GenerateReport, but runs it as a save-file
        /// command.
        /// </summary>
        private void SaveProject()
        {
            var presentersToSave = new List<IVisitablePresenter>
            {
                dataTabPresenter,
                graphTabPresenter,
                selectionTabPresenter,
                reportTabPresenter,
                dataQualityPresenter
            };

            applicationController.Execute(new SaveFileCommandData(presentersToSave));
        }
        /// <summary>
        /// Adopts the filterer, calculation model, quality model and report header of the opened
        /// project in place of the current ones. The old filterer is unsubscribed before the field
        /// is replaced. The new one is subscribed to simulation type and language changes after the
        /// presenters are rebuilt. Of the event's notification messages only the last is shown, and
        /// none when the list is empty.
        /// </summary>
        private void HandleProjectOpen(ProjectOpened eventData)
        {
            var saveModel = eventData.SaveModel;
            var motor = saveModel.ViewMotor;
            filterer.Unsubscribe();
            filterer = saveModel.Filterer;
            calculationModel = saveModel.CalculationModel;
            var quality = saveModel.QualityModel;
            reportHeaderData = saveModel.ReportHeaderData;

            // CalculationModelChanged is raised before ResetPresenters, so its subscribers run
            // while the old presenters are still in place.
            EmitModelChangedEvent(this, new EventArgs());

            ResetPresenters(quality, motor, saveModel.IsAutoSelectionWrtRatedCurrent);
            filterer.SubscribeToSimulationTypeChange();
            filterer.SubscribeToLanguageChange();

            if (eventData.NotificationMessages.Any())
            {
                var notification = new Notification();
                notification.AddNotification(eventData.NotificationMessages.Last());
                OnNotificationRaised(this, new NotificationRaisedEventArgs
                {
                    Notification = notification
                });
            }
        }

        /// <summary>
        /// Null or empty paths are ignored; otherwise the project file form opens the file.
        /// </summary>
        public void OpenFile(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                var projectFileForm = dependencyContainer.GetInstance<IProjectFileForm>();
                projectFileForm.OpenProjectFile(filePath);
            }
        }

        /// <summary>
        /// The path check happens only inside the Yes action, after the user has confirmed; a blank
        /// path then does nothing. For any other path, the file's folder becomes the project file
        /// folder before the open command runs.
        /// </summary>
        public void OpenDraggedFile(string filePath)
        {
            var projectFileForm = (ProjectFileFormVirtual)dependencyContainer.GetInstance<IProjectFileForm>();
            var okAction = new Action(() =>
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return;
                }

                settings.ProjectFileFolder = Path.GetDirectoryName(filePath);

                applicationController.Execute(new OpenSaveFileCommandData(projectFileForm, filePath));
            });
            var noAction = new Action(() => { });

            confirmationElement.Value = GenerateNewConfirmationValue(okAction, noAction);
        }

        /// <summary>
        /// Executes a save-state command over the five presenters. LanguageChanged calls this
        /// before switching languages.
        /// </summary>
        public void SaveState()
        {
            var presentersToSave = new List<IVisitablePresenter>()
            {
                dataTabPresenter,
                graphTabPresenter,
                selectionTabPresenter,
                reportTabPresenter,
                dataQualityPresenter
            };

            applicationController.Execute(new SaveStateCommandData(presentersToSave));
        }

        public void LoadState()
        {
            // Runs a load-saved-state command through the project file form.
            applicationController.Execute(new LoadSavedStateCommandData(
                dependencyContainer.GetInstance<IProjectFileForm>()));
        }

        public event EventHandler ExitClickedEvent;
        private void CreateExitElement()
        {
            exitElement = new BooleanInputElement()
            {
                Id = "Main.Exit",
                UpdateAction = ExitClicked,
                DisplayText = RemoveAmpersand(LocalizationHelper.GetString("ToolStripMenu_Exit_Description")),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
            elements.Add(exitElement);
        }
        /// <summary>
        /// Ignored while an exit confirmation is pending or while the confirmation element is
        /// locked. Yes raises ExitClickedEvent and leaves isExitClicked set; No clears it so that
        /// exit can be asked again.
        /// </summary>
        private void ExitClicked()
        {
            if (!isExitClicked && !confirmationElement.Locked)
            {
                isExitClicked = true;
                confirmationElement.Value = GenerateNewConfirmationValue(
                    () => { ExitClickedEvent?.Invoke(this, new EventArgs()); }, () => { isExitClicked = false; });
            }
        }

        private void CreateHelpElement()
        {
            var helpElement = new InputElement<string>()
            {
                Id = "Main.Help.ShowHelp",
                UpdateAction = ShowHelp,
                DisplayText = TrimEllipses(LocalizationHelper.GetString("HelpButton_Description")),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false,
            };
            helpElement.Tooltip = LocalizationHelper.GetString("dashboard_help_tooltip_description");
            elements.Add(helpElement);
        }
        /// <summary>
        /// The action given to the command raises a CanNotRunHelpFile notification through the same
        /// path as view notifications.
        /// </summary>
        private void ShowHelp()
        {
            applicationController.Execute(new ShowHelpFileCommandData(() =>
            {
                var notification = new Notification();
                notification.AddNotification(NotificationMessage.CanNotRunHelpFile);
                OnNotificationRaised(this, new NotificationRaisedEventArgs
                {
                    Notification = notification
                });
            }));
        }

        /// <summary>
        /// Report generation runs with the selection-view refresh and the two views' notification
        /// handlers detached, so calculations made while building the report neither redraw the
        /// selection tab nor surface notifications. The three handlers are attached again at the
        /// end. print wins over getOnlyModel when both are true.
        /// </summary>
        private void GenerateReport(CultureInfo reportCulture, bool print, bool getOnlyModel)
        {
            // Both controls are cast with as; the detach and reattach calls below expect the
            // registered controls to implement IVirtualUI.
            var selectionTabControl = dependencyContainer.GetInstance<ISelectionTabControl>() as IVirtualUI;
            var graphTabControl = dependencyContainer.GetInstance<IGraphTabControl>() as IVirtualUI;
            reportCommand = new GenerateReportCommand(dependencyContainer);
            calculationModel.CalculationHappened -= CalculationHappenedHandlerFromSelectionTabPresenter;
            selectionTabControl.NotificationRaised -= OnNotificationRaised;
            graphTabControl.NotificationRaised -= OnNotificationRaised;
            // Passed to every branch; when invoked, it raises a CanNotRunReport notification.
            var invalidReportContentAction = new Action(() =>
            {
                var notification = new Notification();
                notification.AddNotification(NotificationMessage.CanNotRunReport);
                OnNotificationRaised(this, new NotificationRaisedEventArgs
                {
                    Notification = notification
                });
            });

            var presentersToGenerateReportFrom = new List<IVisitablePresenter>()
            {
                dataTabPresenter,
                graphTabPresenter,
                selectionTabPresenter,
                reportTabPresenter,
                dataQualityPresenter,
            };

            // Example: with print true and getOnlyModel true, the print branch runs; with both
            // false, the report content is stored in reportContent for GetReportContent.
            if (print)
            {
                applicationController.Execute(new GenerateReportCommandData(presentersToGenerateReportFrom, reportCulture, invalidReportContentAction));
            }
            else if (getOnlyModel)
            { 
                // The order model always uses CultureInfo.CurrentCulture instead of reportCulture,
                // and it is handed to the selection presenter instead of being stored.
                var orderModel = reportCommand.GetContactorsForOrder(new GenerateReportCommandData(presentersToGenerateReportFrom, CultureInfo.CurrentCulture, invalidReportContentAction)); 
                selectionTabPresenter.GetReportModel(orderModel); 
            } 
            else
            {
                reportContent = reportCommand.GetReportContent(new GenerateReportCommandData(presentersToGenerateReportFrom, reportCulture, invalidReportContentAction));
            }

            // Reattaches the three handlers detached at the start, each to the same source.
            calculationModel.CalculationHappened += CalculationHappenedHandlerFromSelectionTabPresenter;
            selectionTabControl.NotificationRaised += OnNotificationRaised;
            graphTabControl.NotificationRaised += OnNotificationRaised;
        }

        /// <summary>
        /// Subscribed to SelectionChanged, so each selection change rebuilds the order model with
        /// the current culture.
        /// </summary>
        public void GetReportModel(object o, EventArgs e)
        {
            GenerateReport(CultureInfo.CurrentCulture, false, true);
        }

        /// <summary>
        /// Loads all soft starters from the repository and returns the first whose Model equals
        /// starterId; First throws when none matches.
        /// </summary>
        public SoftStarter GetBasicStarterInfo(string starterId)
        {
            ISoftStarterRepository softStarterRepository = dependencyContainer.GetInstance<ISoftStarterRepository>();
            return softStarterRepository.GetSoftStarters().First(x => x.Model == starterId);
        }

        /// <summary>
        /// Read-only element that receives every notification forwarded through
        /// OnNotificationRaised.
        /// </summary>
        private void CreateNotificationElement()
        {
            notificationElement = new NotificationElement
            {
                Id = "NotificationElement",
                ReadOnly = true
            };

            elements.Add(notificationElement);
        }

        private void CreateConfirmationElement()
        {
            confirmationElement = new ConfirmationElement
            {
                Id = "ConfirmationElement",
                ReadOnly = false
            };

            // Any property change on the element sets Locked. ExitClicked checks Locked, and
            // nothing in this class sets it back to false.
            confirmationElement.PropertyChanged += (s, e) => confirmationElement.Locked = true;

            elements.Add(confirmationElement);
        }

        /// <summary>
        /// Builds the localized data-loss question with Yes and No texts and stores the two actions
        /// on the shared element. Callers assign the returned value to confirmationElement.Value
        /// after this returns, so the actions are in place before the value changes.
        /// </summary>
        private Confirmation GenerateNewConfirmationValue(Action okAction, Action noAction)
        {
            var confirmationHeader = LocalizationHelper.GetString("Report_Warning_Header");
            var confirmationMessage = LocalizationHelper.GetString("MainForm_IsDataLossOk_Question");
            var okText = LocalizationHelper.GetString("Yes_Description");
            var noText = LocalizationHelper.GetString("No_Description");

            var confirmation = new Confirmation(confirmationHeader, confirmationMessage, okText, noText);

            confirmationElement.OkAction = okAction;
            confirmationElement.NoAction = noAction;

            return confirmation;
        }

        /// <summary>
        /// Adds five read-only localized text elements for the information pages.
        /// </summary>
        private void CreateInformationElements()
        {
            elements.Add(CreateElement("Information.Header", "Information_Description"));
            elements.Add(CreateElement("Information.Imprint", "Information_Imprint_Description"));
            elements.Add(CreateElement("Information.TermsOfUse", "Information_TermsOfUse_Description"));
            elements.Add(CreateElement("Information.PrivacyPolicy", "Information_PrivacyPolicy_Description"));
            elements.Add(CreateElement("Information.License", "Information_License_Description"));
        }

        /// <summary>
        /// Adds read-only localized label elements. The Home and Simulation side bar entries also
        /// get tooltips, and the motor select label has its ellipsis trimmed. The last element
        /// added is clickable and refreshes the report presenter's view.
        /// </summary>
        private void CreateExtraElements()
        {
            elements.Add(CreateElement("Main.StsText", "Dashboard_WelcomeText_Description"));

            var SideBarHomeElement = CreateElement("SideBar.Home", "Dashboard_Home_Description");
            SideBarHomeElement.Tooltip = LocalizationHelper.GetString("Dashboard_Home_Description");
            elements.Add(SideBarHomeElement);
            var SideBarSimulationElement = CreateElement("SideBar.Simulation", "Simulation_Desciption");
            SideBarSimulationElement.Tooltip = LocalizationHelper.GetString("Dashboard_Simulation_Tooltip_Description");
            elements.Add(SideBarSimulationElement);
            elements.Add(CreateElement("ExpandableContainer.ShowLess", "ExpandableContainer_ShowLess_Description"));
            elements.Add(CreateElement("ExpandableContainer.ShowMore", "ExpandableContainer_ShowMore_Description"));
            elements.Add(CreateElement("DataTab.Load.Select", "LoadSelect_Text"));
            elements.Add(CreateElement("DataTab.Load.LoadDetails", "LoadDetails_Description"));
            elements.Add(CreateElement("DataTab.ShowGraph", "ShowGraph_Description"));
            elements.Add(CreateElement("DataTab.HideGraph", "HideGraph_Description"));
            elements.Add(CreateElement("DataTab.Motor.Select", "MotorSelectButton_Text", TrimEllipses));
            elements.Add(CreateElement("SoftStarterDetails.ShowSimulationGraphs", "Simulation_Desciption"));
            elements.Add(CreateElement("SoftStarters.Description", "SoftStarters_Description"));
            elements.Add(CreateElement("SoftStarterDetails.HideGraphs", "HideGraphs_Description"));
            elements.Add(CreateElement("SoftStarterDetails.ShowCycleGraphs", "ShowCycleGraphs_Description"));
            elements.Add(CreateElement("NewSimulation.Header", "NewSimulation_Text"));
            elements.Add(CreateElement("Notification.ErrorHeader", "NotificationPopUp_Error_Header"));
            elements.Add(CreateElement("Notification.WarningHeader", "NotificationPopUp_Warning_Header"));
            elements.Add(CreateElement("Notification.InfoHeader", "NotificationPopUp_Information_Header"));
            elements.Add(CreateElement("AndroidBackButton.TapAgain", "AndroidBackButton_TapAgain_Description"));
            elements.Add(CreateElement("Main.OK", "OKButton_Description"));
            elements.Add(CreateElement("Main.Cancel", "CancelButton_Description"));
            elements.Add(CreateElement("Notification.SeeMore", "SeeMore_Description"));
            elements.Add(CreateElement("Main.Yes", "Yes_Description"));
            elements.Add(CreateElement("Main.No", "No_Description"));

            elements.Add(CreateElement("Softstarters.Compare", "Add_to_Compare_Description"));
            elements.Add(CreateElement("Softstarters.Compare.Text", "Compare_Soft_Starters"));
            elements.Add(CreateElement("Softstarters.Compare.Button", "Add_to_Compare"));
            elements.Add(CreateElement("OrderList.Components.Text", "Components_Description"));
            elements.Add(CreateElement("OrderList.ArticleNo.Text", "ArticleNo_Description"));
            elements.Add(CreateElement("OrderList.Order.Text", "OrderDialogboxTitle"));
            elements.Add(CreateElement("Filename.Empty.Error.Text", "Filename_Empty_Error_Description"));   
            elements.Add(CreateElement("SoftStarter.Compare.OnlyInConjunctionWithSpecialAccessoriesNote", "CompareLegend_Only_In_Conjunction_With_Special_Accessories"));
            elements.Add(CreateElement("SoftStarter.Compare.SpecialDeviceVersionsOnlyNote", "CompareLegend_ Special_Device_Versions_Only"));
            elements.Add(CreateElement("SoftStarter.Compare.General", "General_Text"));
            elements.Add(CreateElement("SoftStarter.Compare.Miscellaneous", "Miscellaneous_Text"));
            elements.Add(CreateElement("ReportDetails.ExportToPdf", "ReportTab_GetReportContent"));
            elements.Add(CreateElement("Compare.HideSimilarities", "HideSimilarities_Text"));
            elements.Add(CreateElement("Compare.HighlightDifferences", "HighlightDifferences_Text"));
            elements.Add(CreateElement("AddedToComparison.Toast", "AddedToComparisonText"));
            elements.Add(CreateElement("RemovedFromComparison.Toast", "RemovedFromComparisonText"));

            // Its update action reads reportTabPresenter at click time, so it uses whichever
            // presenter ResetPresenters created last.
            var reportDetailsElement = new InputElement<string>()
            {
                Id = "SoftStarterDetails.OpenReportDetails",
                UpdateAction = () => { reportTabPresenter.RefreshView(); },
                DisplayText = LocalizationHelper.GetString("ReportForm_Header"),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };
            reportDetailsElement.Tooltip = LocalizationHelper.GetString("dashboard_report_tooltip_description");
            elements.Add(reportDetailsElement);
        }
        /// <summary>
        /// Creates a visible, enabled, read-only text element. When alterText is given, it
        /// transforms the localized string, as TrimEllipses or RemoveAmpersand do.
        /// </summary>
        private InputElement<string> CreateElement(string id, string locId, Func<string, string> alterText = null)
        {
            var locString = LocalizationHelper.GetString(locId);

            return new InputElement<string>()
            {
                Id = id,
                DisplayText = alterText == null ? locString : alterText(locString),
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = true
            };
        }
        /// <summary>
        /// Removes every "..." and then trims whitespace: "Save as..." becomes "Save as".
        /// </summary>
        private string TrimEllipses(string textWithEllipses)
        {
            return textWithEllipses.Replace("...", "").Trim();
        }
        /// <summary>
        /// Removes every '&amp;': "&amp;Exit" becomes "Exit".
        /// </summary>
        private string RemoveAmpersand(string textWithAmpersand)
        {
            return textWithAmpersand.Replace("&", "");
        }

        /// <summary>
        /// These forwarders act on the current presenter instances, which change after each new
        /// simulation or project open.
        /// </summary>
        public void OnMotorSummaryClicked()
        {
            dataTabPresenter.MotorSummaryClicked();
        }
        public void OnApplicationParametersSummaryClicked()
        {
            graphTabPresenter.ApplicationParametersSummaryClicked();
        }
        public void OnLoadSummaryClicked()
        {
            dataTabPresenter.LoadSummaryClicked();
        }
        public void OnAdditionalFunctionsSummaryClicked()
        {
            selectionTabPresenter.AdditionalFunctionsSummaryClicked();
        }
        /// <summary>
        /// Views call this during RegisterElements. Nothing checks for duplicates, so an element
        /// registered twice appears twice in the list.
        /// </summary>
        public void RegisterInputElement(InputElementBase element)
        {
            elements.Add(element);
        }

        public ISimulationState GetSimulationState()
        {
            return dependencyContainer.GetInstance<ISimulationState>();
        }

        public IEnumerable<object> GetAllInputElements()
        {
            return elements;
        }

        public SoftStarterCompareModel GetStarterInfo(string starterId)
        {
            return selectionTabPresenter.GetStarterInfo(starterId);
        }

        public void ResetAdditionalFunctions(string simulationBasedOnLoadClass)
        {
            selectionTabPresenter.ResetAdditionalFunctions(simulationBasedOnLoadClass);
        }

        /// <summary>
        /// Returns the selection presenter's result for MLFB unchanged.
        /// </summary>
        public bool AddToOrderList(string MLFB)
        {
            return selectionTabPresenter.AddToOrderList(MLFB);
        }

        public bool RemoveFromOrderList(string MLFB)
        {
            return selectionTabPresenter.RemoveFromOrderList(MLFB);
        }

        /// <summary>
        /// Asks the report presenter for the content and then returns the reportContent field. The
        /// field holds whatever the content branch of GenerateReport last stored, and stays null if
        /// that branch has never run.
        /// </summary>
        public string GetReportContent()
        {
            reportTabPresenter.GetReportContent();
            return reportContent;
        }

        public void CheckRepositoryState()
        {
            applicationController.Execute(new CheckCustomMotorRepositoryStateCommandData());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls Clear on the shared EventAggregator.Instance that all presenters use, then
        /// disposes the custom motor and load repositories. The casts throw if the registered
        /// instances are of other types, while ?. skips null. Four public events are set to null so
        /// their subscribers are released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Instance.Clear();
                ((CustomMotorRepository)dependencyContainer.GetInstance<ICustomMotorRepository>())?.Dispose();
                ((CustomLoadRepository)dependencyContainer.GetInstance<ICustomLoadRepository>())?.Dispose();

                LanguageChangedEvent = null;
                ExitClickedEvent = null;
                NewSimulationEvent = null;
                PresenterResetEvent = null;
            }
        }
    }
}
