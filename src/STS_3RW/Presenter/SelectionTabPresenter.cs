using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Model.SoftStarterFilter;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.View.ViewModel;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the soft-starter selection tab. It shows the starters the filterer keeps, takes
    /// the duty inputs (starts per hour, on-period) into the model, and for the selected starter
    /// offers its options and shows the final article number, the soft-start cycle, the feeder
    /// components and the contactors. The choice itself is kept on the filterer, so that saving
    /// and the report see it.
    /// </summary>
    public class SelectionTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>Limits of the minimum number of starts per hour the user may ask for.</summary>
        public const double MinStartsPerHour = 1;
        public const double MaxStartsPerHour = 100;

        /// <summary>Limits of the on-period in percent of the cycle.</summary>
        public const double MinOnPeriodPercent = 1;
        public const double MaxOnPeriodPercent = 100;

        private const int StartsPerHourDecimals = 0;
        private const int OnPeriodDecimals = 0;
        private const int CycleCurvePointCount = 40;
        private const double SecondsPerHour = 3600;

        private readonly ISelectionTabControl view;
        private readonly IApplicationController controller;
        private readonly ISoftStarterRepository starterRepository;
        private readonly IMLFBCalculator mlfbCalculator;
        private readonly IFeederComponentRepository feederComponentRepository;
        private readonly ILineContactorRepository lineContactorRepository;
        private readonly bool shouldValidateAdditionalFunctions;
        private readonly List<string> orderList = new List<string>();
        private string lastNotifiedStarterId;
        private string lastNotifiedMlfb;

        public SelectionTabPresenter(ISelectionTabControl view, SoftStarterFilterer filterer, IDependencyContainer container, IApplicationSettings settings, bool shouldValidateAdditionalFunctions)
        {
            ArgumentHelper.IsArgumentNull(view);
            ArgumentHelper.IsArgumentNull(filterer);
            ArgumentHelper.IsArgumentNull(container);
            ArgumentHelper.IsArgumentNull(settings);

            this.view = view;
            this.Filterer = filterer;
            this.shouldValidateAdditionalFunctions = shouldValidateAdditionalFunctions;
            this.controller = container.GetInstance<IApplicationController>();
            this.starterRepository = container.GetInstance<ISoftStarterRepository>();
            this.mlfbCalculator = container.GetInstance<IMLFBCalculator>();
            this.feederComponentRepository = container.GetInstance<IFeederComponentRepository>();
            this.lineContactorRepository = container.GetInstance<ILineContactorRepository>();

            view.Presenter = this;
            view.SetTextBoxProperties(v => v.MinimumStartsPerHour, false, StartsPerHourDecimals, MinimumStartsPerHourValueChanged);
            view.SetTextBoxProperties(v => v.OnPeriod, false, OnPeriodDecimals, OnPeriodValueChanged);
            view.MinimumStartsPerHourLowerLimit = MinStartsPerHour;
            view.MinimumStartsPerHourUpperLimit = MaxStartsPerHour;
            view.OnPeriodLowerLimit = MinOnPeriodPercent;
            view.OnPeriodUpperLimit = MaxOnPeriodPercent;

            // The selection last published is the one the filterer brings along (e.g. from a
            // project file), so that only real changes raise SelectionChanged.
            lastNotifiedStarterId = filterer.SelectedStarterId ?? string.Empty;
            lastNotifiedMlfb = string.Empty;

            // StsEngine unsubscribes this handler when it replaces the presenters.
            EventAggregator.Instance.Subscribe<AdditionalFunctionsSelected>(HandleAdditionalFunctionsSelection);

            // Setting the catalogue runs the filters once.
            filterer.SetCatalogue(starterRepository.GetSoftStarters());
            UpdateView();
        }

        /// <summary>
        /// Raised after the starter list has been shown anew.
        /// </summary>
        public event EventHandler FilterHappened;

        /// <summary>
        /// Raised when the selected starter or its final article number changed (also to none).
        /// </summary>
        public event EventHandler SelectionChanged;

        public SoftStarterFilterer Filterer { get; }

        /// <summary>
        /// The article number of the selected starter with its chosen options; empty without a
        /// selection.
        /// </summary>
        public string FinalMLFB { get; private set; } = string.Empty;

        /// <summary>
        /// The article numbers the user put on the order list, in the order they were added.
        /// </summary>
        public IList<string> OrderList => orderList;

        /// <summary>
        /// The order-list model (starter with its contactors) the report command built for the
        /// current selection; null until it has been built.
        /// </summary>
        public object OrderModel { get; private set; }

        public string ModelPropertyDescription_NumberOfStartsPerHour => LocalizationHelper.GetString("ModelPropertyDescription_NumberOfStartsPerHour");

        public string ModelPropertyDescription_OnPeriod => LocalizationHelper.GetString("ModelPropertyDescription_OnPeriod");

        private CalculationModel Model => Filterer.Model;

        public void Accept(IPresenterVisitor visitor)
        {
            ArgumentHelper.IsArgumentNull(visitor);
            visitor.Visit(this);
        }

        /// <summary>
        /// Shows the filter result and the duty values of the model. Called after each
        /// calculation; calculations the filterer makes while searching a current limit are
        /// skipped, they are not the user's.
        /// </summary>
        public void UpdateView()
        {
            if (Filterer.IsAdjustingRelStartingCurrent)
            {
                return;
            }

            view.LoadingElement = true;

            view.InsertUnitIntoRatedCurrentHeader(UnitConverter.Unit(Quantity.Current, Model.Metric));
            view.SetList(Filterer.Starters.Select(s => new ViewSoftStarter(s)).ToList());

            view.MinimumStartsPerHour = Model.StartsPerHour.ToDisplayString(StartsPerHourDecimals);
            view.OnPeriod = (Model.OnPeriod * 100).ToDisplayString(OnPeriodDecimals);

            view.ActiveFilterCount(Filterer.ActiveFilterCount.ToString(DoubleExtensions.Culture));
            var expectedLimit = Filterer.ExpectedMinimumRelStartingCurrentLimit;
            view.SetExpectedMinimumRelStartingCurrentLimit(expectedLimit > 0 ? expectedLimit.ToDisplayString(2) : string.Empty);
            view.SetMaxCurrentValue(Model.IsStartPossible
                ? $"{Model.StartingCurrent.ToDisplayString(0)} {UnitConverter.Unit(Quantity.Current, Model.Metric)}"
                : string.Empty);
            view.UpdateSubHeaders(Filterer.AdditionalFunctions.SafetyLevel.ToString());

            if (Filterer.ActiveFilterCount > 0)
            {
                view.ShowAdditionalParametersNotice();
            }
            else
            {
                view.HideAdditionalParametersNotice();
            }

            var hasMotor = Model.Motor != null && !Model.Motor.IsEmpty;
            view.StartingProfileEnabled = hasMotor;
            if (hasMotor)
            {
                view.EnableStartCharacteristicFields();
            }
            else
            {
                view.DisableStartCharacteristicFields();
            }

            // A starter the filters removed can no longer be chosen.
            if (!string.IsNullOrEmpty(Filterer.SelectedStarterId) && Filterer.SelectedStarter == null)
            {
                Filterer.SelectedStarterId = null;
            }

            ShowSelection();

            view.LoadingElement = false;
            FilterHappened?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The comparison data of any catalogue starter (also one the filters removed); null for an
        /// unknown id.
        /// </summary>
        public SoftStarterCompareModel GetStarterInfo(string starterId)
        {
            if (string.IsNullOrEmpty(starterId))
            {
                return null;
            }

            var starter = starterRepository.GetByModel(starterId);
            return starter == null ? null : new SoftStarterCompareModel(starter);
        }

        /// <summary>
        /// Adds an article number to the order list; false when it is empty or already there.
        /// </summary>
        public bool AddToOrderList(string mlfb)
        {
            if (string.IsNullOrWhiteSpace(mlfb))
            {
                return false;
            }

            var number = mlfb.Trim();
            if (orderList.Contains(number))
            {
                return false;
            }

            orderList.Add(number);
            return true;
        }

        /// <summary>
        /// Removes an article number from the order list; false when it is not there.
        /// </summary>
        public bool RemoveFromOrderList(string mlfb)
        {
            return !string.IsNullOrWhiteSpace(mlfb) && orderList.Remove(mlfb.Trim());
        }

        /// <summary>
        /// Keeps the order-list model the report command built after a change of the selection.
        /// </summary>
        public void GetReportModel(object orderModel)
        {
            OrderModel = orderModel;
            if (Filterer.SelectedStarter == null)
            {
                ValidateStarterSelected();
            }
        }

        /// <summary>
        /// Goes back to the catalogue's default additional functions. Motor overload protection
        /// is part of the default only when the simulation is based on a load class (the load
        /// class is the trip class of that protection); a text that is not a bool keeps the
        /// model's simulation type.
        /// </summary>
        public void ResetAdditionalFunctions(string simulationBasedOnLoadClass)
        {
            var isBasedOnLoadClass = bool.TryParse(simulationBasedOnLoadClass, out var parsed)
                ? parsed
                : Model.IsSimulationBasedOnLoadClass;

            Filterer.AdditionalFunctions = new AdditionalFunctions
            {
                MotorOverloadProtection = isBasedOnLoadClass
            };
            UpdateView();
        }

        /// <summary>
        /// The summary of the additional functions opens the same form as the selection tab.
        /// </summary>
        public void AdditionalFunctionsSummaryClicked()
        {
            SelectAdditionalFunctionsClicked();
        }

        public void SelectAdditionalFunctionsClicked()
        {
            var communicationModules = starterRepository.GetSoftStarters()
                .SelectMany(s => s.CommunicationModules ?? new string[0])
                .Where(m => !string.IsNullOrWhiteSpace(m))
                .Distinct()
                .OrderBy(m => m, StringComparer.Ordinal)
                .ToList();

            controller.Execute(new SelectAdditionalFunctionsCommandData(Filterer.AdditionalFunctions, Model.IsSimulationBasedOnLoadClass, communicationModules));
        }

        /// <summary>
        /// Applies the functions chosen in the form: the filterer filters again.
        /// </summary>
        public void HandleAdditionalFunctionsSelection(AdditionalFunctionsSelected e)
        {
            ArgumentHelper.IsArgumentNull(e);

            Filterer.AdditionalFunctions = e.Functions;
            UpdateView();
        }

        /// <summary>
        /// Clicking the list title filters again and shows the list anew.
        /// </summary>
        public void StartersTitleClicked()
        {
            Filterer.Filter();
            UpdateView();
        }

        /// <summary>
        /// The user picked a starter; an id that is not on the list clears the selection.
        /// </summary>
        public void SoftStarterSelectionChanged()
        {
            var id = view.SelectedStarterId;
            Filterer.SelectedStarterId = string.IsNullOrWhiteSpace(id) || Filterer.Starters.All(s => s.Starter.Model != id)
                ? null
                : id;
            ShowSelection();
        }

        public void ControlSupplyVoltageChanged()
        {
            Filterer.ControlSupplyVoltage = view.ControlSupplyVoltage;
            ShowSelection();
        }

        public void TypeOfTerminalsChanged()
        {
            Filterer.TerminalType = view.TerminalsType;
            ShowSelection();
        }

        public void MainSupplyVoltageChanged()
        {
            Filterer.MainSupplyVoltage = view.MainSupplyVoltage;
            ShowSelection();
        }

        /// <summary>
        /// The user picked a complete article number of the selected starter: its options are
        /// taken over.
        /// </summary>
        public void ArticleNumberSelectionChanged_old()
        {
            var starter = Filterer.SelectedStarter?.Starter;
            var chosen = view.ArticleNumber_old;
            if (starter != null && !string.IsNullOrEmpty(chosen))
            {
                var variant = Variants(starter).FirstOrDefault(v => v.Mlfb == chosen);
                if (variant != null)
                {
                    Filterer.ControlSupplyVoltage = variant.ControlSupplyVoltage;
                    Filterer.TerminalType = variant.TerminalType;
                    Filterer.MainSupplyVoltage = variant.MainVoltage;
                }
            }

            ShowSelection();
        }

        /// <summary>
        /// The detailed article number list does not give its value to the presenter, so a change
        /// there only brings the list back in line with the chosen options.
        /// </summary>
        public void ArticleNumberSelectionChanged_new()
        {
            ShowSelection();
        }

        public void MinimumStartsPerHourValueChanged()
        {
            if (view.MinimumStartsPerHour.TryParseDouble(out var value) && value >= MinStartsPerHour && value <= MaxStartsPerHour)
            {
                ClearNotification();
                // The model recalculates; the filterer and this view follow.
                Model.StartsPerHour = value;
                return;
            }

            RaiseNotification(new NotificationMessage(NotificationType.Error,
                LocalizationHelper.GetString("SelectionTab_NumberOfStartsPerHour_OutOfRange_Error"),
                nameof(ModelPropertyDescription_NumberOfStartsPerHour)));
            view.MinimumStartsPerHour = Model.StartsPerHour.ToDisplayString(StartsPerHourDecimals);
        }

        public void OnPeriodValueChanged()
        {
            if (view.OnPeriod.TryParseDouble(out var percent) && percent >= MinOnPeriodPercent && percent <= MaxOnPeriodPercent)
            {
                ClearNotification();
                Model.OnPeriod = percent / 100;
                return;
            }

            RaiseNotification(new NotificationMessage(NotificationType.Error,
                LocalizationHelper.GetString("SelectionTab_OnPeriod_OutOfRange_Error"),
                nameof(ModelPropertyDescription_OnPeriod)));
            view.OnPeriod = (Model.OnPeriod * 100).ToDisplayString(OnPeriodDecimals);
        }

        /// <summary>
        /// Orders the selected starter with its final article number (the view has asked the
        /// user to confirm).
        /// </summary>
        public void OrderButtonClicked()
        {
            if (Filterer.SelectedStarter == null || string.IsNullOrEmpty(FinalMLFB))
            {
                ValidateStarterSelected();
                return;
            }

            controller.Execute(new OrderSoftStarterCommandData(FinalMLFB));
        }

        /// <summary>
        /// With validation on, asks the user to select a starter first.
        /// </summary>
        private void ValidateStarterSelected()
        {
            if (shouldValidateAdditionalFunctions)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error,
                    LocalizationHelper.GetString("SelectionTab_SelectASoftStarter_Error"),
                    notificationId: NotificationMessage.SelectASoftStarterErrorNotificationId));
            }
        }

        /// <summary>
        /// Shows the selected starter's options, article number, cycle, components and contactors,
        /// or empties them when nothing is selected.
        /// </summary>
        private void ShowSelection()
        {
            var selected = Filterer.SelectedStarter;
            view.SelectedStarterId = selected?.Starter.Model ?? string.Empty;

            if (selected == null)
            {
                ClearSelection();
            }
            else
            {
                ShowStarter(selected.Starter);
            }

            NotifySelectionChanged();
        }

        private void ClearSelection()
        {
            var none = new List<KeyValuePair<string, string>>();
            FinalMLFB = string.Empty;

            view.UpdateControlSupplyVoltageOptions(none);
            view.UpdateTypeOfTerminalsOptions(none);
            view.UpdateMainSupplyVoltageOptions(none);
            view.ControlSupplyVoltage = string.Empty;
            view.TerminalsType = string.Empty;
            view.MainSupplyVoltage = string.Empty;
            view.UpdateArticleNumbersOptions_old(none);
            view.UpdateArticleNumbersOptions_new(none);
            view.UpdateArticleNumbersOptionDetails_new(none);
            view.ArticleNumber_old = string.Empty;
            view.FinalMLFB = string.Empty;
            view.DisableOrder();

            view.ClearSoftStartCycleCurve();
            view.ClearSoftStartCycleCurveLabels();
            view.DisableSoftStartCycleCurve();

            view.UpdateFeederComponentsCoordinationType1Details(none, false);
            view.UpdateFeederComponentsCoordinationType2Details(none, false);
            view.UpdateProtectionOptionsElementDetails(none);
            view.UpdateContactorsListDetails(none, false);
            view.IsSelectedSoftStarterInsideDeltaElement = false;
        }

        private void ShowStarter(SoftStarter starter)
        {
            // A choice the starter does not offer falls back to its first option.
            Filterer.ControlSupplyVoltage = Choose(starter.ControlSupplyVoltages, Filterer.ControlSupplyVoltage);
            Filterer.TerminalType = Choose(starter.TerminalTypes, Filterer.TerminalType);
            Filterer.MainSupplyVoltage = Choose(starter.MainVoltages, Filterer.MainSupplyVoltage);

            view.UpdateControlSupplyVoltageOptions(Items(starter.ControlSupplyVoltages));
            view.ControlSupplyVoltage = Filterer.ControlSupplyVoltage ?? string.Empty;
            view.UpdateTypeOfTerminalsOptions(Items(starter.TerminalTypes));
            view.TerminalsType = Filterer.TerminalType ?? string.Empty;
            view.UpdateMainSupplyVoltageOptions(Items(starter.MainVoltages));
            view.MainSupplyVoltage = Filterer.MainSupplyVoltage ?? string.Empty;

            FinalMLFB = mlfbCalculator.Calculate(starter, Filterer.ControlSupplyVoltage, Filterer.TerminalType, Filterer.MainSupplyVoltage) ?? string.Empty;
            view.FinalMLFB = FinalMLFB;

            var variants = Variants(starter);
            view.UpdateArticleNumbersOptions_old(variants.Select(v => new KeyValuePair<string, string>(v.Mlfb, v.Mlfb)).ToList());
            view.UpdateArticleNumbersOptions_new(variants.Select(v => new KeyValuePair<string, string>(v.Mlfb, v.Mlfb)).ToList());
            view.UpdateArticleNumbersOptionDetails_new(variants.Select(v => new KeyValuePair<string, string>(v.Mlfb, v.Details)).ToList());
            view.ArticleNumber_old = FinalMLFB;

            if (string.IsNullOrEmpty(FinalMLFB))
            {
                view.DisableOrder();
            }
            else
            {
                view.EnableOrder();
            }

            ShowSoftStartCycle();
            ShowComponents(starter);
            view.IsSelectedSoftStarterInsideDeltaElement = starter.IsInsideDelta;
        }

        private void ShowComponents(SoftStarter starter)
        {
            var type1 = ComponentItems(feederComponentRepository.GetComponents(starter.Model, CoordinationType.One));
            var type2 = ComponentItems(feederComponentRepository.GetComponents(starter.Model, CoordinationType.Two));
            view.UpdateFeederComponentsCoordinationType1Details(type1, type1.Count > 0);
            view.UpdateFeederComponentsCoordinationType2Details(type2, type2.Count > 0);

            // The UL protection options: components for the standard and the high short-circuit
            // current rating.
            var sccr = feederComponentRepository.GetComponents(starter.Model, SCCRType.Standard)
                .Concat(feederComponentRepository.GetComponents(starter.Model, SCCRType.High));
            view.UpdateProtectionOptionsElementDetails(ComponentItems(sccr));

            var contactors = (lineContactorRepository.GetContactors(starter.Model) ?? Enumerable.Empty<LineContactor>())
                .Where(c => c != null && !string.IsNullOrEmpty(c.ArticleNumber))
                .GroupBy(c => c.ArticleNumber)
                .Select(g => g.First())
                .ToList();
            view.UpdateContactorsListDetails(
                contactors.Select(c => new KeyValuePair<string, string>(c.ArticleNumber, c.Description ?? string.Empty)).ToList(),
                contactors.Any(c => c.IsMandatory));
        }

        /// <summary>
        /// One item per article number (the view keys its details by it), text = description.
        /// </summary>
        private static List<KeyValuePair<string, string>> ComponentItems(IEnumerable<FeederComponent> components)
        {
            return (components ?? Enumerable.Empty<FeederComponent>())
                .Where(c => c != null && !string.IsNullOrEmpty(c.ArticleNumber))
                .GroupBy(c => c.ArticleNumber)
                .Select(g => new KeyValuePair<string, string>(g.Key, g.First().Description ?? string.Empty))
                .ToList();
        }

        /// <summary>
        /// Draws one duty cycle of 3600 / starts-per-hour seconds: the start (the simulated speed
        /// over time), running at speed until the on-period ends, stopping (the ramp-down time of
        /// the chosen stopping mode; coasting is drawn as an immediate drop) and standstill until
        /// the next start, which is drawn as the beginning of the next cycle. The on-period is
        /// marked as a bar above the curve.
        /// </summary>
        private void ShowSoftStartCycle()
        {
            view.ClearSoftStartCycleCurve();
            view.ClearSoftStartCycleCurveLabels();

            var startsPerHour = Model.StartsPerHour;
            if (startsPerHour <= 0 || double.IsNaN(startsPerHour))
            {
                view.DisableSoftStartCycleCurve();
                return;
            }

            var cycle = SecondsPerHour / startsPerHour;
            var onTime = Math.Clamp(Model.OnPeriod, 0, 1) * cycle;
            var startingTime = Model.IsStartPossible && Model.RealStartingTime > 0 ? Math.Min(Model.RealStartingTime, cycle) : 0;
            var functions = Filterer.AdditionalFunctions;
            var stoppingTime = functions.StoppingMode != StoppingMode.Coasting && functions.RampDownTime > 0 ? functions.RampDownTime : 0;

            var startEnd = startingTime;
            var operatingEnd = Math.Max(onTime, startEnd);
            var stopEnd = Math.Min(operatingEnd + stoppingTime, cycle);
            var operatingTime = operatingEnd - startEnd;
            var offTime = Math.Max(cycle - stopEnd, 0);

            var speed = Model.Motor != null && Model.Motor.RatedSpeed > 0 ? Model.Motor.RatedSpeed : 100;
            var start = StartingCurve(startingTime, speed);

            foreach (var point in start)
            {
                view.AddDataPointToFirstStartingPhaseSeriesSoftStartCycle(point.Key, point.Value, false, false);
            }

            view.AddDataPointToOperationalPhaseSeriesSoftStartCycle(startEnd, speed, true, false);
            view.AddDataPointToOperationalPhaseSeriesSoftStartCycle(operatingEnd, speed, true, false);
            view.AddDataPointToStoppingPhaseSeriesSoftStartCycle(operatingEnd, speed, true, false);
            view.AddDataPointToStoppingPhaseSeriesSoftStartCycle(stopEnd, 0, true, false);
            view.AddDataPointToOffPhaseSeriesSoftStartCycle(stopEnd, 0, true, false);
            view.AddDataPointToOffPhaseSeriesSoftStartCycle(cycle, 0, true, false);

            var barHeight = speed * 1.1;
            var onPeriodText = $"{(Model.OnPeriod * 100).ToDisplayString(OnPeriodDecimals)} %";
            view.AddDataPointToOnPeriodPhaseSeriesSoftStartCycle(0, barHeight, true, false);
            view.AddDataPointToOnPeriodPhaseSeriesSoftStartCycle(onTime, barHeight, true, true, onPeriodText);

            foreach (var point in start)
            {
                view.AddDataPointToSecondStartingPhaseSeriesSoftStartCycle(cycle + point.Key, point.Value, false, false);
            }

            view.SetSoftStartCycleStartingPhaseLabel(Seconds(startingTime));
            view.SetSoftStartCycleOperationalPhaseLabel(Seconds(operatingTime));
            view.SetSoftStartCycleStoppingPhaseLabel(Seconds(stopEnd - operatingEnd));
            view.SetSoftStartCycleOffPhaseLabel(Seconds(offTime));
            view.EnableSoftStartCycleCurve();
        }

        /// <summary>
        /// Speed over time of the start: the simulated soft start when there is one (thinned to
        /// a few points), otherwise a straight ramp; it ends at the running speed.
        /// </summary>
        private List<KeyValuePair<double, double>> StartingCurve(double startingTime, double speed)
        {
            var points = new List<KeyValuePair<double, double>>();
            var curve = Model.SoftStartCurve;
            if (startingTime > 0 && curve != null && curve.Count > 1)
            {
                var step = Math.Max(1, curve.Count / CycleCurvePointCount);
                for (var i = 0; i < curve.Count; i += step)
                {
                    if (curve[i].Time <= startingTime)
                    {
                        points.Add(new KeyValuePair<double, double>(curve[i].Time, Math.Min(curve[i].Speed, speed)));
                    }
                }
            }

            if (points.Count == 0)
            {
                points.Add(new KeyValuePair<double, double>(0, 0));
            }

            points.Add(new KeyValuePair<double, double>(startingTime, speed));
            return points;
        }

        private static string Seconds(double seconds)
        {
            return $"{seconds.ToDisplayString(1)} s";
        }

        /// <summary>
        /// Raises SelectionChanged when the starter or the final article number is not the one
        /// last published.
        /// </summary>
        private void NotifySelectionChanged()
        {
            var starterId = Filterer.SelectedStarterId ?? string.Empty;
            if (starterId == lastNotifiedStarterId && FinalMLFB == lastNotifiedMlfb)
            {
                return;
            }

            lastNotifiedStarterId = starterId;
            lastNotifiedMlfb = FinalMLFB;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string Choose(IList<KeyValuePair<string, string>> options, string current)
        {
            if (options == null || options.Count == 0)
            {
                return null;
            }

            return options.Any(o => o.Key == current) ? current : options[0].Key;
        }

        private static List<KeyValuePair<string, string>> Items(IList<KeyValuePair<string, string>> options)
        {
            return options == null ? new List<KeyValuePair<string, string>>() : options.ToList();
        }

        /// <summary>
        /// Every complete article number of the starter (all combinations of its options), each
        /// once.
        /// </summary>
        private List<Variant> Variants(SoftStarter starter)
        {
            var variants = new List<Variant>();
            foreach (var controlSupply in OptionsOrNone(starter.ControlSupplyVoltages))
            {
                foreach (var terminal in OptionsOrNone(starter.TerminalTypes))
                {
                    foreach (var main in OptionsOrNone(starter.MainVoltages))
                    {
                        var mlfb = mlfbCalculator.Calculate(starter, controlSupply.Key, terminal.Key, main.Key);
                        if (string.IsNullOrEmpty(mlfb) || variants.Any(v => v.Mlfb == mlfb))
                        {
                            continue;
                        }

                        var details = string.Join(", ", new[] { controlSupply.Value, terminal.Value, main.Value }.Where(t => !string.IsNullOrEmpty(t)));
                        variants.Add(new Variant(mlfb, controlSupply.Key, terminal.Key, main.Key, details));
                    }
                }
            }

            return variants;
        }

        private static IEnumerable<KeyValuePair<string, string>> OptionsOrNone(IList<KeyValuePair<string, string>> options)
        {
            return options == null || options.Count == 0
                ? new[] { new KeyValuePair<string, string>(null, null) }
                : options;
        }

        /// <summary>
        /// One orderable article number of a starter with the options it stands for.
        /// </summary>
        private sealed class Variant
        {
            public Variant(string mlfb, string controlSupplyVoltage, string terminalType, string mainVoltage, string details)
            {
                Mlfb = mlfb;
                ControlSupplyVoltage = controlSupplyVoltage;
                TerminalType = terminalType;
                MainVoltage = mainVoltage;
                Details = details;
            }

            public string Mlfb { get; }

            public string ControlSupplyVoltage { get; }

            public string TerminalType { get; }

            public string MainVoltage { get; }

            public string Details { get; }
        }
    }
}
