/*
 * Builds the engine's whole object graph once, at construction, and hands out the pieces by
 * interface type. Every object is created here and stored in one dictionary keyed by the type
 * callers will ask for. The constructor calls the Initialize methods in a fixed order, because
 * later steps read earlier entries back through GetInstance. On any platform other than Standard,
 * the custom motor and load features are skipped and their repository and import service keys are
 * stored as null. Callers then resolve single instances with GetInstance, replace them with
 * InjectInstance, or collect every instance of a type with GetAll.
 */
using STS_3RW.Data;
using STS_3RW.Data.SaveLoad;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SaveProject.UpdateRules;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Model.ThermalData;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;
using Ralranor.Engine.VirtualUI;
using System.Collections.Generic;
using System.Linq;

using STS_3RW.Core;
using STS_3RW.Model.SoftStarterRecommendedSettings;
using System;
using Ralranor.Engine.Report;

namespace Ralranor.Engine
{
    /// <summary>
    /// The one and only instance which creates a reference to all other objects 
    /// in the application and creates the linked list to all other objects by injecting 
    /// necessary instances into the constructors of the classes
    /// </summary>
    public class DependencyContainer : IDependencyContainer
    {
        /// <summary>
        /// Holds exactly one object per key type. Dictionary.Add throws on a duplicate key, so each
        /// type may be registered only once while the container is being built. Values may be null:
        /// the mobile paths store null on purpose.
        /// </summary>
        private readonly Dictionary<Type, object> typeDictionary = new Dictionary<Type, object>();
        private readonly IApplicationSettings applicationSettings;
        private readonly bool loadDbAsync;
        private readonly IApplicationController applicationController;
        /// <summary>
        /// True for every platform except Standard. It turns off the custom motor and load
        /// features, so their repositories resolve to null on those platforms.
        /// </summary>
        private readonly bool isMobile;
        /// <summary>
        /// One validator instance shared by NumberOfStartsMaximizer and SelectStarterFilter, so
        /// both work through the same ThermalDllInvoker.
        /// </summary>
        private ThermalValidator validator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyContainer"/> class.
        /// </summary>
        /// <param name="externalDependencies">The dependencies supplied by the hosting application.</param>
        public DependencyContainer(StsEngineDependencies externalDependencies)
        {
            // Rejects a missing dependency bundle before anything reads from it.
            ArgumentHelper.IsArgumentNull(externalDependencies);

            validator = new ThermalValidator(new ThermalDllInvoker());
            isMobile = externalDependencies.ApplicationPlatform != StsApplicationPlatform.Standard;

            this.applicationSettings = new StsEngineSetting(externalDependencies.ApplicationVersion, externalDependencies.SettingStorage, externalDependencies.ApplicationPlatform);
            this.typeDictionary.Add(typeof(IApplicationSettings), this.applicationSettings);
            // Only STSNet, XCRS and Standard load the motor and soft starter databases
            // asynchronously. This is independent of isMobile: on STSNet, for example, isMobile is
            // true and loadDbAsync is also true.
            this.loadDbAsync = (applicationSettings.ApplicationPlatform == StsApplicationPlatform.STSNet) || (applicationSettings.ApplicationPlatform == StsApplicationPlatform.XCRS) || (applicationSettings.ApplicationPlatform == StsApplicationPlatform.Standard);

            // The controller receives the container itself rather than individual services. At
            // this point only the settings entry has been registered.
            this.applicationController = new ApplicationController(this);
            this.typeDictionary.Add(typeof(IApplicationController), this.applicationController);

            // Registered before InitializeMotor, because both motor presenters and the template
            // import command resolve this container when they are built.
            typeDictionary.Add(typeof(STS_3RW.Presenter.Interface.IMotorImportErrorContainer), new MotorImportErrorContainer());
            typeDictionary.Add(typeof(ISimulationState), new SimulationState());

            // Must be registered before InitializeMotor, since CustomMotorFeature resolves
            // IProjectFileForm for the repository state check. The save commands also resolve it
            // later.
            typeDictionary.Add(typeof(STS_3RW.ViewAbstraction.IProjectFileForm), new ProjectFileFormVirtual(this.applicationSettings, applicationController));

            // Order matters. Motor and load register the import services and the custom load
            // repository, and soft starter registers the filters and the maximizer. State
            // load/save, defaults and open/save read those entries back, and GetInstance throws
            // KeyNotFoundException for a key that is not yet present.
            this.InitializeMotor(externalDependencies.TemplateReadingService);
            this.InitializeLoad(externalDependencies.TemplateReadingService);
            this.InitializeSoftStarter(externalDependencies.OrderService);
            this.InitializeReport(externalDependencies.ReportHandler);
            this.InitializeStateLoadSave();
            this.InitializeDefaults();
            this.InitializeOpenSave();

            typeDictionary.Add(typeof(IDataTabControl), new DataTabControlVirtual());
            typeDictionary.Add(typeof(STS_3RW.ViewAbstraction.IAboutForm), new AboutFormControlVirtual());
            typeDictionary.Add(typeof(IGraphTabControl), new GraphTabControlVirtual());
            typeDictionary.Add(typeof(ISelectionTabControl), new SelectionTabControlVirtual());
            typeDictionary.Add(typeof(IReportTabControl), new ReportTabControlVirtual());
            typeDictionary.Add(typeof(IDataQualityControl), new DataQualityControlVirtual());

            // The file dialog service is stored as supplied by the host, with no wrapping.
            typeDictionary.Add(typeof(IFileDialogService), externalDependencies.FileDialogService);
            typeDictionary.Add(typeof(ICommand<ShowHelpFileCommandData>), new ShowHelpFileCommand(externalDependencies.HelpService, this.applicationSettings));
        }

        private void InitializeMotor(STS_3RW.Presenter.Interface.IExcelTemplateReadingService templateService)
        {
            // The Siemens motor repository is created on every platform. Its load mode follows
            // loadDbAsync.
            ISiemensMotorRepository siemensMotorrepository = new SiemensMotorRepository(applicationSettings.MotorDbPath, loadDbAsync);
            typeDictionary.Add(typeof(ISiemensMotorRepository), siemensMotorrepository);
            // Yields null on mobile platforms. That null is stored under ICustomMotorRepository
            // and passed to the presenter and the automatic selection command below.
            ICustomMotorRepository customMotorRepository = CustomMotorFeature(templateService);
            typeDictionary.Add(typeof(ICustomMotorRepository), customMotorRepository);

            MotorSelectionFormControlVirtual motorSelectionFormControlVirtual = new MotorSelectionFormControlVirtual();
            typeDictionary.Add(typeof(IMotorSelectionForm), motorSelectionFormControlVirtual);

            // The manual selection command wraps this presenter, which is not registered on its
            // own. It is reachable only through that command.
            MotorSelectionFormPresenter motorSelectionFormPresenter = new MotorSelectionFormPresenter(motorSelectionFormControlVirtual, siemensMotorrepository, customMotorRepository, applicationController, this.GetInstance<IMotorImportErrorContainer>());
            typeDictionary.Add(typeof(ICommand<SelectMotorManualCommandData>), new SelectMotorManualCommand(motorSelectionFormPresenter));
            typeDictionary.Add(typeof(ICommand<SelectMotorAutomaticCommandData>), new SelectMotorAutomaticCommand(siemensMotorrepository, customMotorRepository));
            typeDictionary.Add(typeof(ICommand<FindFrequencyDoubleCommandData>), new FindFrequencyDoubleCommand(siemensMotorrepository));
        }

        private ICustomMotorRepository CustomMotorFeature(STS_3RW.Presenter.Interface.IExcelTemplateReadingService templateService)
        {
            // On mobile the import service key is still registered, with a null value, so that the
            // later GetInstance<IImportService<Motor>> calls in the save and load steps find a key
            // instead of throwing.
            if (isMobile)
            {
                typeDictionary.Add(typeof(IImportService<STS_3RW.Model.Motor>), null);
                return null;
            }

            ICustomMotorRepository customMotorRepository = new CustomMotorRepository(new CustomMotorRepositoryReader(), applicationSettings.CustomMotorDbPath, applicationSettings.RepositoryVersion, applicationSettings.ApplicationVersion);
            // Resolves IProjectFileForm, which the constructor must already have registered.
            typeDictionary.Add(typeof(ICommand<CheckCustomMotorRepositoryStateCommandData>), new CheckCustomMotorRepositoryStateCommand(customMotorRepository, this.GetInstance<IProjectFileForm>()));

            MotorDataFormVirtual motorDataFormControlVirtual = new MotorDataFormVirtual();
            typeDictionary.Add(typeof(IMotorDataForm), motorDataFormControlVirtual);
            // One presenter instance serves three roles: item creation service, create item
            // command and import source, so all three share its form and state.
            var motorDataPresenter = new MotorDataFormPresenter(motorDataFormControlVirtual, customMotorRepository, applicationController, this.GetInstance<IMotorImportErrorContainer>());
            typeDictionary.Add(typeof(IItemCreationService<Motor>), motorDataPresenter);
            typeDictionary.Add(typeof(ICommand<CreateItemCommandData<Motor>>), new CreateItemCommand<Motor>(motorDataPresenter));

            typeDictionary.Add(typeof(ICommand<ImportMotorTemplateCommandData>), new ImportMotorTemplateCommand(applicationSettings, motorDataPresenter, templateService, this.GetInstance<IMotorImportErrorContainer>()));
            // The import service pairs the repository with the same presenter used for manual
            // creation.
            typeDictionary.Add(typeof(IImportService<Motor>), new ImportService<Motor>(customMotorRepository, motorDataPresenter));
            return customMotorRepository;
        }

        private void InitializeLoad(STS_3RW.Presenter.Interface.IExcelTemplateReadingService templateService)
        {
            // Null on mobile. It is still registered, so InitializeDefaults can resolve it and
            // receives null.
            ICustomLoadRepository customLoadRepository = this.CustomLoadFeature(templateService);
            this.typeDictionary.Add(typeof(ICustomLoadRepository), customLoadRepository);
            LoadSelectionFormVirtual control = new LoadSelectionFormVirtual();
            // The presenter is reachable only through SelectLoadCommand. Note that its form is
            // registered after the presenter is built, which is harmless here because nothing is
            // resolved in between.
            LoadSelectionFormPresenter presenter = new LoadSelectionFormPresenter(control, customLoadRepository, applicationController);
            typeDictionary.Add(typeof(ILoadSelectionForm), control);
            typeDictionary.Add(typeof(ICommand<SelectLoadCommandData>), new SelectLoadCommand(presenter));
        }

        private ICustomLoadRepository CustomLoadFeature(STS_3RW.Presenter.Interface.IExcelTemplateReadingService templateService)
        {
            // Same mobile rule as the motor feature: the import service key exists but holds null.
            if (isMobile)
            {
                typeDictionary.Add(typeof(IImportService<Load>), null);
                return null;
            }

            ICustomLoadRepository customLoadRepository = new CustomLoadRepository(applicationSettings.CustomLoadDbPath, applicationSettings.RepositoryVersion, applicationSettings.ApplicationVersion);
            var loadDataFormControl = new LoadDataFormVirtual();
            typeDictionary.Add(typeof(ILoadDataForm), loadDataFormControl);
            var curveDataFormControl = new CurveDataFormVirtual();
            typeDictionary.Add(typeof(ICurveDataForm), curveDataFormControl);
            var loadDataPresenter = new LoadDataFormPresenter(loadDataFormControl, customLoadRepository, applicationController);
            typeDictionary.Add(typeof(IItemCreationService<Load>), loadDataPresenter);
            typeDictionary.Add(typeof(ICommand<CreateItemCommandData<Load>>), new CreateItemCommand<Load>(loadDataPresenter));
            // The curve presenter is not registered anywhere. The edit curve command is its only
            // holder.
            typeDictionary.Add(typeof(ICommand<EditCurveCommandData>), new EditCurveCommand(new CurveDataFormPresenter(curveDataFormControl, applicationController)));
            typeDictionary.Add(typeof(ICommand<ImportLoadTemplateCommandData>), new ImportLoadTemplateCommand(applicationSettings, loadDataPresenter, templateService));
            typeDictionary.Add(typeof(IImportService<Load>), new ImportService<Load>(customLoadRepository, loadDataPresenter));
            return customLoadRepository;
        }

        private void InitializeSoftStarter(STS_3RW.Presenter.Interface.IOrderSoftStarterService orderService)
        {
            // The soft starter repository follows the same async rule as the motor database.
            // GetUpdateRules later resolves it for SoftStarterRefactorUpdateRule.
            typeDictionary.Add(typeof(ISoftStarterRepository), new SoftStarterRepository(applicationSettings.SoftStarterDbPath, loadDbAsync));
            typeDictionary.Add(typeof(IMLFBCalculator), new MLFBCalculator());
            // Stored under the IList interface key, so callers must ask for
            // IList<ISoftStarterFilter>. Asking for List<ISoftStarterFilter> would not match this
            // key.
            typeDictionary.Add(typeof(IList<ISoftStarterFilter>), Filters());
            typeDictionary.Add(typeof(ISoftStarterStartsMaximizer), new NumberOfStartsMaximizer(validator));
            typeDictionary.Add(typeof(ICommand<OrderSoftStarterCommandData>), new OrderSoftStarterCommand(applicationSettings, orderService));
            // Additional functions are wired here. The presenter resolves IApplicationController,
            // which the constructor registered before this step.
            InitializeAdditionalFunctions();
        }

        private List<ISoftStarterFilter> Filters()
        {
            // Builds a new list on each call and keeps the order written here, so consumers see
            // the filters in this sequence. Two of them take dependencies: SoftStarter3RW51Filter
            // takes the settings and SelectStarterFilter takes the shared validator.
            return new List<ISoftStarterFilter>()
            {
                new ITNetworkFilter(),
                new FailSafesFilter(),
                new SoftStarter3RW51Filter(applicationSettings),
                new CurrentLimitingFilter(),
                new AdditionalFunctionsFilter(),
                new RbaFilter(),
                new SiteAltitudeFilter(),
                new StartingVoltageFilter(),
                new StartingTimeFilter(),
                new RatedCurrentFilter(),
                new MinimumSupportedCurrentFilter(),
                new RelativeStartingCurrentLimitFilter(),
                new SupplyVoltageFilter(),
                new SelectStarterFilter(validator),
                new OverloadClassFilter(),
                new WithAdditionalFanFilter(),
                new ReplaceFailSafeFilter(),
                new OrderByFamilyFilter()
            };
        }

        private void InitializeAdditionalFunctions()
        {
            AdditionalFunctionsControlVirtual control = new AdditionalFunctionsControlVirtual();
            AdditionalFunctionsFormPresenter presenter = new AdditionalFunctionsFormPresenter(control, this.GetInstance<IApplicationController>());
            typeDictionary.Add(typeof(IAdditionalFunctionsForm), control);
            typeDictionary.Add(typeof(ICommand<SelectAdditionalFunctionsCommandData>), new SelectAdditionalFunctionsCommand(presenter));
        }

        private void InitializeReport(IReportHandler reportHandler)
        {
            // Both database paths come from the settings. These repositories are created on every
            // platform.
            typeDictionary.Add(typeof(IFeederComponentRepository), new FeederComponentRepository(this.applicationSettings.FeederComponentsDbPath));
            typeDictionary.Add(typeof(ILineContactorRepository), new LineContactorRepository(this.applicationSettings.LineContactorsDbPath));
            typeDictionary.Add(typeof(IRecommendSoftStarterSettingsService), new RecommendSoftStarterSettingsService(RecommendedSettings()));
            typeDictionary.Add(typeof(IReportRunner), new HtmlReportRunner(reportHandler));
            // The report command receives the whole container rather than the entries it needs.
            typeDictionary.Add(typeof(ICommand<GenerateReportCommandData>), new GenerateReportCommand(this));
        }

        /// <summary>
        /// Static, because none of these settings needs an instance dependency. The list order is
        /// the order the recommendation service receives.
        /// </summary>
        private static List<RecommendedSetting> RecommendedSettings()
        {
            return new List<RecommendedSetting>()
            {
                new StartingVoltageSetting(),
                new StartingTorqueSetting(),
                new LimitingTorqueSetting(),
                new StartingTimeSetting(),
                new StartingCurrentLimitSetting(),
                new RatedOperationalCurrentSetting(),
                new OverloadClassSetting()
            };
        }

        #region StateSettings

        private void InitializeDefaults()
        {
            ApplicationDefaultsFormVirtual applicationDefaultsFormControl = new ApplicationDefaultsFormVirtual();
            typeDictionary.Add(typeof(IApplicationsDefaultsForm), applicationDefaultsFormControl);
            // Resolves ICustomLoadRepository, so this must run after InitializeLoad. On mobile the
            // presenter receives null.
            ApplicationDefaultsFormPresenter applicationDefaultsPresenter = new ApplicationDefaultsFormPresenter(applicationDefaultsFormControl, this.GetInstance<IApplicationController>(), this.GetInstance<IApplicationSettings>(), this.GetInstance<ICustomLoadRepository>());
            // The presenter object itself is stored under the command key, so resolving
            // ICommand<ApplicationDefaultsCommandData> returns this presenter.
            typeDictionary.Add(typeof(ICommand<ApplicationDefaultsCommandData>), applicationDefaultsPresenter);
        }

        private void InitializeOpenSave()
        {
            // Needs both import services, which may be null on mobile, plus the filter list and
            // the maximizer, all registered earlier. It gets its own freshly built list of update
            // rules.
            OpenSaveFileCommand openSaveFileCommand = new OpenSaveFileCommand(
                    this.applicationSettings,
                    this.GetInstance<IImportService<Motor>>(),
                    this.GetInstance<IImportService<Load>>(),
                    this.GetInstance<IList<ISoftStarterFilter>>(),
                    this.GetInstance<ISoftStarterStartsMaximizer>(),
                    GetUpdateRules());
            typeDictionary.Add(typeof(ICommand<OpenSaveFileCommandData>), openSaveFileCommand);

            typeDictionary.Add(typeof(ICommand<SaveFileCommandData>), new SaveFileCommand(applicationSettings, this.GetInstance<IProjectFileForm>()));
        }

        private void InitializeStateLoadSave()
        {
            // Shares the same filter list and maximizer instances as the open command, but calls
            // GetUpdateRules separately, so the two commands hold distinct rule objects. It also
            // takes the shared simulation state registered in the constructor.
            LoadSavedStateCommand loadSavedStateCommand = new LoadSavedStateCommand(
                this.applicationSettings,
                 this.GetInstance<IImportService<Motor>>(),
                 this.GetInstance<IImportService<Load>>(),
                 this.GetInstance<IList<ISoftStarterFilter>>(),
                 this.GetInstance<ISoftStarterStartsMaximizer>(),
                 GetUpdateRules(),
                 this.GetInstance<ISimulationState>());
            typeDictionary.Add(typeof(ICommand<LoadSavedStateCommandData>), loadSavedStateCommand);

            // Save and load of state use the one SimulationState instance registered in the
            // constructor.
            typeDictionary.Add(typeof(ICommand<SaveStateCommandData>), new SaveStateCommand(applicationSettings, this.GetInstance<IProjectFileForm>(), this.GetInstance<ISimulationState>()));
        }

        /// <summary>
        /// Builds a new rule list on each call, in the order written. Two rules take dependencies,
        /// resolving the Siemens motor and soft starter repositories. So this may only run after
        /// InitializeMotor and InitializeSoftStarter.
        /// </summary>
        private IList<SaveModelUpdateRule> GetUpdateRules()
        {
            return new List<SaveModelUpdateRule>()
            {
                new MetricSystemLogicChangeUpdateRule(),
                new MomentOfInertiaUpdateRule(),
                new LoadTypeUpdateRule(),
                new CalculationModelRefactorUpdateRule(),
                new ThermalLoadPercentageUpdateRule(),
                new SupplyVoltageChangeRule(),
                new TemperatureScaleRule(),
                new CustomMotorCurrentArrayUpdateRule(),
                new CalculationUpdateRule(),
                new StoppingModeChangeRule(),
                new MultipleAccessorySelectionRule(),
                new BeideMotorFromVersion2UpdateRule(this.GetInstance<ISiemensMotorRepository>()),
                new PumpCleaningIntenseUpdateRule(),
                new SelectionUpdateRule(),
                new EfficiencyClassStringToEnumRule(),
                new SoftStarterRefactorUpdateRule(this.GetInstance<ISoftStarterRepository>()),
                new MotorOverloadProtectionUpdateRule(),
                new PlausibilityUpdateRule(),
                new ReportHeaderDataUpdateRule(),
                new DisplayConnectionCableUpdateRule(),
                new SoftStoppingUpdateRule(),
                new HMITypeUpdateRule(),
                new AtexCertificationUpdateRule(),
                new LoadClassSimulationUpdateRule(),
                new Remove1LE77MotorsRule()
            };
        }
        #endregion StateSettings

        /// <summary>Finds an instance of a requested type.</summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <returns>Returns an instance of the requested type.</returns>
        public T GetInstance<T>()
        {
            // Looks up the exact key type, with no matching against base types or interfaces. A
            // missing key throws KeyNotFoundException, and a key registered as null returns null
            // for reference types.
            return (T)this.typeDictionary[typeof(T)];
        }

        /// <summary>Sets an instance of a requested type.</summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <param name="instance">Instance to set.</param>
        public void InjectInstance<T>(T instance)
        {
            // Uses the indexer rather than Add, so it replaces an existing entry instead of
            // throwing on a duplicate. Objects that already received the old instance during
            // construction keep holding it.
            this.typeDictionary[typeof(T)] = instance;
        }

        /// <summary>Finds all instances of a requested type.</summary>
        /// <typeparam name="T">The type of the instance.</typeparam>
        /// <returns>Returns an enumeration instances based of the given type in the container.</returns>
        public T[] GetAll<T>() where T : class
        {
            // Matches on the runtime type of each stored value and ignores the keys. An object
            // stored under two keys appears twice, null entries are skipped because "null is T" is
            // false, and the array follows dictionary enumeration order.
            return this.typeDictionary.Where(t => t.Value is T).Select<KeyValuePair<Type, object>, T>(t => t.Value as T).ToArray();
        }
    }
}
