/*
 * Drives the soft-starter selection tab. The constructor loads the repository's whole catalogue
 * into the shared filterer and draws the view once. Each view callback then writes its input to
 * the filterer or the calculation model and redraws. UpdateView redraws the filtered list and the
 * duty data, then calls ShowSelection. ShowSelection settles the chosen options against what the
 * selected starter offers, computes the final article number through the MLFB calculator, and
 * redraws the options, variants, components and duty-cycle chart. Input errors go out through the
 * base class's notifications, and SelectionChanged fires only when the starter id or the final
 * article number differs from the last one published.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// Presenter of the soft-starter selection tab. The choice is kept on the filterer, so that
    /// saving and the report see it.
    /// </summary>
    public class SelectionTabPresenter : PresenterBase, IVisitablePresenter
    {
        /// <summary>
        /// Inclusive bounds that CheckDutyInput enforces and that the constructor also gives the
        /// view as its own limits; the on-period bounds are percent, while the model stores a
        /// fraction.
        /// </summary>
        private const double MinStartsPerHour = 1;
        private const double MaxStartsPerHour = 100;
        private const double MinOnPeriodPercent = 1;
        private const double MaxOnPeriodPercent = 100;
        private const int StartsPerHourDecimals = 0;
        private const int OnPeriodDecimals = 0;
        /// <summary>
        /// Dividing the hour by the starts per hour gives the length of one duty cycle, e.g. 10
        /// starts give 360 s.
        /// </summary>
        private const double SecondsPerHour = 3600;

        private readonly ISelectionTabControl view;
        private readonly IApplicationController controller;
        private readonly ISoftStarterRepository starterRepository;
        private readonly IMLFBCalculator mlfbCalculator;
        private readonly IFeederComponentRepository feederComponentRepository;
        private readonly ILineContactorRepository lineContactorRepository;
        private readonly IAdditionalFunctionsForm additionalFunctionsForm;
        /// <summary>
        /// Gates only the select-a-starter error in ValidateStarterSelected; the duty-input checks
        /// ignore it.
        /// </summary>
        private readonly bool shouldValidateAdditionalFunctions;
        /// <summary>
        /// Starter id and final article number last sent with SelectionChanged;
        /// NotifySelectionChanged compares the current pair against these and stores a missing id
        /// as empty.
        /// </summary>
        private string lastNotifiedStarterId;
        private string lastNotifiedMlfb = string.Empty;

        public SelectionTabPresenter(ISelectionTabControl view, SoftStarterFilterer filterer, IDependencyContainer container, IApplicationSettings settings, bool shouldValidateAdditionalFunctions)
        {
            this.view = view;
            Filterer = filterer;
            this.shouldValidateAdditionalFunctions = shouldValidateAdditionalFunctions;
            // Dependencies are taken from the container once, here, and kept for the presenter's
            // lifetime.
            controller = container.GetInstance<IApplicationController>();
            starterRepository = container.GetInstance<ISoftStarterRepository>();
            mlfbCalculator = container.GetInstance<IMLFBCalculator>();
            feederComponentRepository = container.GetInstance<IFeederComponentRepository>();
            lineContactorRepository = container.GetInstance<ILineContactorRepository>();
            additionalFunctionsForm = container.GetInstance<IAdditionalFunctionsForm>();

            view.Presenter = this;
            // Each registered text box gets its decimals and the handler to call on a change; both
            // duty fields take whole numbers.
            view.SetTextBoxProperties(v => v.MinimumStartsPerHour, false, StartsPerHourDecimals, MinimumStartsPerHourValueChanged);
            view.SetTextBoxProperties(v => v.OnPeriod, false, OnPeriodDecimals, OnPeriodValueChanged);
            view.MinimumStartsPerHourLowerLimit = MinStartsPerHour;
            view.MinimumStartsPerHourUpperLimit = MaxStartsPerHour;
            view.OnPeriodLowerLimit = MinOnPeriodPercent;
            view.OnPeriodUpperLimit = MaxOnPeriodPercent;

            // The selection the filterer brings along (e.g. from a project file) counts as
            // published, so that only real changes raise SelectionChanged.
            lastNotifiedStarterId = filterer.SelectedStarterId ?? string.Empty;

            // StsEngine unsubscribes this handler when it replaces the presenters.
            EventAggregator.Instance.Subscribe<AdditionalFunctionsSelected>(HandleAdditionalFunctionsSelection);

            // The whole catalogue reaches the filterer before the first UpdateView, which reads
            // the filtered starters from it.
            filterer.SetCatalogue(starterRepository.GetSoftStarters());
            UpdateView();
        }

        public event EventHandler FilterHappened;

        /// <summary>Raised when the selected starter or its final article number changed.</summary>
        public event EventHandler SelectionChanged;

        public SoftStarterFilterer Filterer { get; }

        /// <summary>Empty without a selection.</summary>
        public string FinalMLFB { get; private set; } = string.Empty;

        /// <summary>
        /// AddToOrderList keeps this free of blank and duplicate entries; nothing else in this
        /// class reads it.
        /// </summary>
        public IList<string> OrderList { get; } = new List<string>();

        /// <summary>
        /// Read through nameof as the field id of duty-input errors; the text is looked up anew at
        /// each read.
        /// </summary>
        public string ModelPropertyDescription_NumberOfStartsPerHour => LocalizationHelper.GetString("ModelPropertyDescription_NumberOfStartsPerHour");

        public string ModelPropertyDescription_OnPeriod => LocalizationHelper.GetString("ModelPropertyDescription_OnPeriod");

        /// <summary>
        /// Read through the filterer at each use rather than stored here.
        /// </summary>
        private CalculationModel Model => Filterer.Model;

        public void Accept(IPresenterVisitor visitor) => visitor.Visit(this);

        /// <summary>
        /// Called after each calculation; those the filterer makes while searching a current limit
        /// are skipped.
        /// </summary>
        public void UpdateView()
        {
            // Returning here also skips LoadingElement and FilterHappened, so a skipped call
            // raises no event.
            if (Filterer.IsAdjustingRelStartingCurrent)
            {
                return;
            }

            // Brackets the whole redraw; it goes back to false only at the end, just before
            // FilterHappened.
            view.LoadingElement = true;

            view.InsertUnitIntoRatedCurrentHeader(UnitConverter.Unit(Quantity.Current, Model.Metric));
            // Each filtered starter is wrapped for display, and the list is rebuilt on every
            // update.
            view.SetList(Filterer.Starters.Select(s => new ViewSoftStarter(s)).ToList());
            ShowDutyInputs();

            view.ActiveFilterCount(Filterer.ActiveFilterCount.ToString(DoubleExtensions.Culture));
            var expectedLimit = Filterer.ExpectedMinimumRelStartingCurrentLimit;
            // A limit of zero or less shows an empty box; a positive one shows two decimals.
            view.SetExpectedMinimumRelStartingCurrentLimit(expectedLimit > 0 ? expectedLimit.ToDisplayString(2) : string.Empty);
            // When no start is possible, the starting current is left blank instead of showing a
            // number.
            view.SetMaxCurrentValue(Model.IsStartPossible
                ? $"{Model.StartingCurrent.ToDisplayString(0)} {UnitConverter.Unit(Quantity.Current, Model.Metric)}"
                : string.Empty);
            view.UpdateSubHeaders(Filterer.AdditionalFunctions.SafetyLevel.ToString());
            Switch(Filterer.ActiveFilterCount > 0, view.ShowAdditionalParametersNotice, view.HideAdditionalParametersNotice);

            // A null or empty motor disables the starting profile and the start characteristic
            // inputs.
            var hasMotor = Model.Motor != null && !Model.Motor.IsEmpty;
            view.StartingProfileEnabled = hasMotor;
            Switch(hasMotor, view.EnableStartCharacteristicFields, view.DisableStartCharacteristicFields);

            // A starter the filters removed can no longer be chosen.
            if (!string.IsNullOrEmpty(Filterer.SelectedStarterId) && Filterer.SelectedStarter == null)
            {
                // Clearing the id before ShowSelection makes it empty the option lists, and raise
                // SelectionChanged if this was the published starter.
                Filterer.SelectedStarterId = null;
            }

            ShowSelection();

            view.LoadingElement = false;
            // Raised only after the selection has been settled, so handlers see its final state.
            FilterHappened?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Also for starters the filters removed; null for an unknown id.</summary>
        public SoftStarterCompareModel GetStarterInfo(string starterId)
        {
            var starter = starterRepository.GetByModel(starterId);
            // Values are converted to the model's current metric system.
            return starter == null ? null : new SoftStarterCompareModel(starter, Filterer.Model.Metric);
        }

        public bool AddToOrderList(string mlfb)
        {
            // Blank text and an article number already listed both return false and change
            // nothing; the match is an exact, case-sensitive string comparison.
            if (string.IsNullOrWhiteSpace(mlfb) || OrderList.Contains(mlfb))
            {
                return false;
            }

            OrderList.Add(mlfb);
            return true;
        }

        /// <summary>
        /// Returns false when the article number was not in the list.
        /// </summary>
        public bool RemoveFromOrderList(string mlfb) => OrderList.Remove(mlfb);

        /// <summary>
        /// The engine hands over the order-list model after each change of the selection; only
        /// a missing selection matters here.
        /// </summary>
        public void GetReportModel(object orderModel)
        {
            // The order model itself is not read.
            if (Filterer.SelectedStarter == null)
            {
                ValidateStarterSelected();
            }
        }

        /// <summary>
        /// Motor overload protection is a default only when the simulation is based on a load
        /// class (its trip class); a text that is not a bool keeps the model's simulation type.
        /// An open additional functions form shows the reset choice.
        /// </summary>
        public void ResetAdditionalFunctions(string simulationBasedOnLoadClass)
        {
            // Replaces the whole options object, so every setting except motor overload protection
            // takes the values of a new AdditionalFunctions. bool.TryParse accepts "true" or
            // "false" in any letter case; other text, e.g. "yes" or null, falls back to the model.
            Filterer.AdditionalFunctions = new AdditionalFunctions
            {
                MotorOverloadProtection = bool.TryParse(simulationBasedOnLoadClass, out var parsed) ? parsed : Model.IsSimulationBasedOnLoadClass
            };
            UpdateView();
            // Re-running the select command while the form is open refreshes it with the reset
            // options.
            if (additionalFunctionsForm?.Presenter?.IsOpen == true)
            {
                SelectAdditionalFunctionsClicked();
            }
        }

        public void AdditionalFunctionsSummaryClicked() => SelectAdditionalFunctionsClicked();

        public void SelectAdditionalFunctionsClicked()
        {
            // Modules come from the whole catalogue, not the filtered starters, so a filter cannot
            // hide its own choices; duplicates are removed and the list is sorted ordinally.
            var communicationModules = starterRepository.GetSoftStarters()
                .SelectMany(s => s.CommunicationModules)
                .Distinct()
                .OrderBy(m => m, StringComparer.Ordinal)
                .ToList();

            controller.Execute(new SelectAdditionalFunctionsCommandData(Filterer.AdditionalFunctions, Model.IsSimulationBasedOnLoadClass, communicationModules));
        }

        public void HandleAdditionalFunctionsSelection(AdditionalFunctionsSelected e)
        {
            // The received options replace the filterer's, and UpdateView then redraws the list
            // and the selection with them.
            Filterer.AdditionalFunctions = e.Functions;
            UpdateView();
        }

        public void StartersTitleClicked()
        {
            // Runs the filter explicitly before the redraw.
            Filterer.Filter();
            UpdateView();
        }

        public void SoftStarterSelectionChanged()
        {
            var id = view.SelectedStarterId;
            // An id not among the filtered starters, an empty one included, clears the selection
            // instead of keeping a stale choice.
            Filterer.SelectedStarterId = Filterer.Starters.Any(s => s.Starter.Model == id) ? id : null;
            // Only the selection part is redrawn; the starter list stays as it is.
            ShowSelection();
        }

        public void ControlSupplyVoltageChanged()
        {
            // ShowSelection may still replace this choice when the selected starter does not offer
            // it.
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

        /// <summary>The options of the picked complete article number are taken over.</summary>
        public void ArticleNumberSelectionChanged_old()
        {
            var starter = Filterer.SelectedStarter?.Starter;
            // Matched by exact article number against the starter's variants; no match leaves the
            // options unchanged and only redraws.
            var variant = starter == null ? null : Variants(starter).FirstOrDefault(v => v.Mlfb == view.ArticleNumber_old);
            if (variant != null)
            {
                Filterer.ControlSupplyVoltage = variant.ControlSupplyVoltage;
                Filterer.TerminalType = variant.TerminalType;
                Filterer.MainSupplyVoltage = variant.MainVoltage;
            }

            ShowSelection();
        }

        /// <summary>
        /// The detailed list does not give its value to the presenter; it is only brought back in
        /// line with the chosen options.
        /// </summary>
        public void ArticleNumberSelectionChanged_new() => ShowSelection();

        public void MinimumStartsPerHourValueChanged()
        {
            // Text that cannot be parsed or lies out of range raises an error and puts the model's
            // value back, so the model only ever receives a valid number; e.g. "150" is refused.
            if (CheckDutyInput(view.MinimumStartsPerHour, MinStartsPerHour, MaxStartsPerHour, out var value,
                "SelectionTab_NumberOfStartsPerHour_OutOfRange_Error", nameof(ModelPropertyDescription_NumberOfStartsPerHour)))
            {
                // The model recalculates; the filterer and this view follow.
                Model.StartsPerHour = value;
            }
        }

        public void OnPeriodValueChanged()
        {
            if (CheckDutyInput(view.OnPeriod, MinOnPeriodPercent, MaxOnPeriodPercent, out var percent,
                "SelectionTab_OnPeriod_OutOfRange_Error", nameof(ModelPropertyDescription_OnPeriod)))
            {
                // The view shows percent and the model holds a fraction: 40 becomes 0.4.
                Model.OnPeriod = percent / 100;
            }
        }

        public void OrderButtonClicked()
        {
            // Ordering needs both a selected starter and a computed article number; a starter for
            // which the calculator gives no number cannot be ordered.
            if (Filterer.SelectedStarter == null || string.IsNullOrEmpty(FinalMLFB))
            {
                ValidateStarterSelected();
                return;
            }

            // The final article number goes to the application controller as a command.
            controller.Execute(new OrderSoftStarterCommandData(FinalMLFB));
        }

        private bool CheckDutyInput(string text, double min, double max, out double value, string errorId, string fieldId)
        {
            // Both bounds are inclusive, so 1 and 100 pass.
            if (text.TryParseDouble(out value) && value >= min && value <= max)
            {
                // A valid value clears the pending notification by raising an empty one.
                ClearNotification();
                return true;
            }

            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), fieldId));
            // Rewriting the inputs from the model replaces the rejected text.
            ShowDutyInputs();
            return false;
        }

        private void ShowDutyInputs()
        {
            view.MinimumStartsPerHour = Model.StartsPerHour.ToDisplayString(StartsPerHourDecimals);
            // The stored fraction is shown as a whole percent, e.g. 0.4 shows as 40.
            view.OnPeriod = (Model.OnPeriod * 100).ToDisplayString(OnPeriodDecimals);
        }

        private void ValidateStarterSelected()
        {
            if (shouldValidateAdditionalFunctions)
            {
                // The message carries a notification id instead of a field id, since it concerns
                // the selection and not one input.
                RaiseNotification(new NotificationMessage(NotificationType.Error,
                    LocalizationHelper.GetString("SelectionTab_SelectASoftStarter_Error"),
                    notificationId: NotificationMessage.SelectASoftStarterErrorNotificationId));
            }
        }

        /// <summary>Empties the selection's elements when nothing is selected.</summary>
        private void ShowSelection()
        {
            // With no selection this is null, and every option below becomes null or empty.
            var starter = Filterer.SelectedStarter?.Starter;
            view.SelectedStarterId = starter?.Model ?? string.Empty;

            // A choice the starter does not offer falls back to its first option.
            var controlSupply = Choose(starter?.ControlSupplyVoltages, Filterer.ControlSupplyVoltage);
            var terminal = Choose(starter?.TerminalTypes, Filterer.TerminalType);
            // The main voltage is chosen only among ranges that hold the supply voltage, while the
            // view still lists every range.
            var main = Choose(MainVoltagesForSupply(starter), Filterer.MainSupplyVoltage);
            // Reset first, so it stays empty when there is no starter or the calculator returns
            // null.
            FinalMLFB = string.Empty;
            if (starter != null)
            {
                // Writing the settled choices back keeps the filterer in step with the article
                // number; with no starter the filterer keeps its last choices, and Choose tries
                // them on the next starter.
                Filterer.ControlSupplyVoltage = controlSupply;
                Filterer.TerminalType = terminal;
                Filterer.MainSupplyVoltage = main;
                FinalMLFB = mlfbCalculator.Calculate(starter, controlSupply, terminal, main) ?? string.Empty;
            }

            view.UpdateControlSupplyVoltageOptions(Items(starter?.ControlSupplyVoltages));
            view.ControlSupplyVoltage = controlSupply ?? string.Empty;
            view.UpdateTypeOfTerminalsOptions(Items(starter?.TerminalTypes));
            view.TerminalsType = terminal ?? string.Empty;
            view.UpdateMainSupplyVoltageOptions(Items(starter?.MainVoltages));
            view.MainSupplyVoltage = main ?? string.Empty;
            view.FinalMLFB = FinalMLFB;

            // Both article number lists use the number as key and as text; only the new list also
            // receives details.
            var variants = starter == null ? new List<Variant>() : Variants(starter);
            var articleNumbers = variants.Select(v => new KeyValuePair<string, string>(v.Mlfb, v.Mlfb)).ToList();
            view.UpdateArticleNumbersOptions_old(articleNumbers);
            view.UpdateArticleNumbersOptions_new(articleNumbers);
            view.UpdateArticleNumbersOptionDetails_new(variants.Select(v => new KeyValuePair<string, string>(v.Mlfb, v.Details)).ToList());
            // The old list is set to the computed number, so it follows the option choices.
            view.ArticleNumber_old = FinalMLFB;
            Switch(FinalMLFB.Length > 0, view.EnableOrder, view.DisableOrder);

            ShowSoftStartCycle(starter != null);
            ShowComponents(starter?.Model);
            view.IsSelectedSoftStarterInsideDeltaElement = starter != null && starter.IsInsideDelta;
            // Called last, after FinalMLFB is set, because the comparison reads it.
            NotifySelectionChanged();
        }

        /// <summary>Without a starter (model null) the lists are empty.</summary>
        private void ShowComponents(string starterModel)
        {
            var type1 = Details(feederComponentRepository.GetComponents(starterModel, CoordinationType.One), c => c.ArticleNumber, c => c.Description);
            var type2 = Details(feederComponentRepository.GetComponents(starterModel, CoordinationType.Two), c => c.ArticleNumber, c => c.Description);
            // Each coordination list is flagged by whether it has any entries.
            view.UpdateFeederComponentsCoordinationType1Details(type1, type1.Count > 0);
            view.UpdateFeederComponentsCoordinationType2Details(type2, type2.Count > 0);

            // The UL protection options: components for the standard and the high short-circuit
            // current rating.
            var sccr = feederComponentRepository.GetComponents(starterModel, SCCRType.Standard)
                .Concat(feederComponentRepository.GetComponents(starterModel, SCCRType.High));
            // Standard components come before high ones, so an article number found in both shows
            // the standard description.
            view.UpdateProtectionOptionsElementDetails(Details(sccr, c => c.ArticleNumber, c => c.Description));

            var contactors = lineContactorRepository.GetContactors(starterModel).ToList();
            // The contactor list counts as mandatory as soon as any one contactor is.
            view.UpdateContactorsListDetails(Details(contactors, c => c.ArticleNumber, c => c.Description), contactors.Any(c => c.IsMandatory));
        }

        /// <summary>One item per article number, as the view keys its details by it.</summary>
        private static List<KeyValuePair<string, string>> Details<T>(IEnumerable<T> items, Func<T, string> articleNumber, Func<T, string> description)
        {
            // GroupBy keeps the order in which keys first appear, and each key keeps the
            // description of its first item; two items with article number A give one entry
            // carrying the first item's description.
            return items.GroupBy(articleNumber)
                .Select(g => new KeyValuePair<string, string>(g.Key, description(g.First())))
                .ToList();
        }

        /// <summary>
        /// Draws one duty cycle of 3600 / starts-per-hour seconds: the start (a ramp to the rated
        /// speed), running until the on-period ends, stopping (the ramp-down time; coasting drops
        /// at once), standstill, and the next start. The on-period is a bar above the curve.
        /// </summary>
        private void ShowSoftStartCycle(bool hasStarter)
        {
            view.ClearSoftStartCycleCurve();
            view.ClearSoftStartCycleCurveLabels();

            var startsPerHour = Model.StartsPerHour;
            if (!hasStarter || startsPerHour <= 0 || double.IsNaN(startsPerHour))
            {
                view.DisableSoftStartCycleCurve();
                return;
            }

            // Example: 10 starts per hour give a 360 s cycle, and an on-period of 0.4 gives 144 s
            // on.
            var cycle = SecondsPerHour / startsPerHour;
            var onTime = Math.Clamp(Model.OnPeriod, 0, 1) * cycle;
            // Starting time counts only when a start is possible and is capped at the cycle
            // length.
            var startingTime = Model.IsStartPossible && Model.RealStartingTime > 0 ? Math.Min(Model.RealStartingTime, cycle) : 0;
            var functions = Filterer.AdditionalFunctions;
            // Coasting, or a ramp-down time of zero or less, draws no stopping phase.
            var stoppingTime = functions.StoppingMode != StoppingMode.Coasting && functions.RampDownTime > 0 ? functions.RampDownTime : 0;
            // Operation lasts until the later of on-period end and starting end, and stopping is
            // cut off at the cycle end; with 8 s starting and 5 s ramp-down the example gives 144
            // s and 149 s.
            var operatingEnd = Math.Max(onTime, startingTime);
            var stopEnd = Math.Min(operatingEnd + stoppingTime, cycle);
            // Without a positive rated speed the curve uses a height of 100.
            var speed = Model.Motor != null && Model.Motor.RatedSpeed > 0 ? Model.Motor.RatedSpeed : 100;

            view.AddDataPointToFirstStartingPhaseSeriesSoftStartCycle(0, 0, false, false);
            view.AddDataPointToFirstStartingPhaseSeriesSoftStartCycle(startingTime, speed, false, false);
            view.AddDataPointToOperationalPhaseSeriesSoftStartCycle(startingTime, speed, true, false);
            view.AddDataPointToOperationalPhaseSeriesSoftStartCycle(operatingEnd, speed, true, false);
            view.AddDataPointToStoppingPhaseSeriesSoftStartCycle(operatingEnd, speed, true, false);
            view.AddDataPointToStoppingPhaseSeriesSoftStartCycle(stopEnd, 0, true, false);
            view.AddDataPointToOffPhaseSeriesSoftStartCycle(stopEnd, 0, true, false);
            view.AddDataPointToOffPhaseSeriesSoftStartCycle(cycle, 0, true, false);
            // The on-period bar sits ten percent above the curve, e.g. at 1650 for a rated speed
            // of 1500.
            view.AddDataPointToOnPeriodPhaseSeriesSoftStartCycle(0, speed * 1.1, true, false);
            view.AddDataPointToOnPeriodPhaseSeriesSoftStartCycle(onTime, speed * 1.1, true, true, $"{(Model.OnPeriod * 100).ToDisplayString(OnPeriodDecimals)} %");
            // The next cycle's start repeats the ramp shifted by one cycle, e.g. from 360 s to 368
            // s.
            view.AddDataPointToSecondStartingPhaseSeriesSoftStartCycle(cycle, 0, false, false);
            view.AddDataPointToSecondStartingPhaseSeriesSoftStartCycle(cycle + startingTime, speed, false, false);

            // Labels for the example are 8.0 s, 136.0 s, 5.0 s and 211.0 s, which add up to the
            // cycle.
            view.SetSoftStartCycleStartingPhaseLabel(Seconds(startingTime));
            view.SetSoftStartCycleOperationalPhaseLabel(Seconds(operatingEnd - startingTime));
            view.SetSoftStartCycleStoppingPhaseLabel(Seconds(stopEnd - operatingEnd));
            // A long on-period cuts the stopping phase at the cycle end: 358 s on with a 5 s
            // ramp-down shows 2.0 s stopping and 0.0 s off.
            view.SetSoftStartCycleOffPhaseLabel(Seconds(Math.Max(cycle - stopEnd, 0)));
            view.EnableSoftStartCycleCurve();
        }

        private static string Seconds(double seconds) => $"{seconds.ToDisplayString(1)} s";

        private void NotifySelectionChanged()
        {
            var starterId = Filterer.SelectedStarterId ?? string.Empty;
            // No event when neither the starter id nor the article number differs from the last
            // published pair.
            if (starterId == lastNotifiedStarterId && FinalMLFB == lastNotifiedMlfb)
            {
                return;
            }

            lastNotifiedStarterId = starterId;
            lastNotifiedMlfb = FinalMLFB;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void Switch(bool on, Action switchOn, Action switchOff)
        {
            if (on)
            {
                switchOn();
            }
            else
            {
                switchOff();
            }
        }

        private static string Choose(IList<KeyValuePair<string, string>> options, string current)
        {
            if (options == null || options.Count == 0)
            {
                return null;
            }

            // Keeps the current key when it is offered, else takes the first; options A and B with
            // current C give A.
            return options.Any(o => o.Key == current) ? current : options[0].Key;
        }

        /// <summary>
        /// The main voltage ranges ("200-480 V") that hold the supply voltage, or all of them when
        /// none does, so the article number fits the supply.
        /// </summary>
        private IList<KeyValuePair<string, string>> MainVoltagesForSupply(SoftStarter starter)
        {
            var supply = Filterer.Model.Supply.Voltage;
            var fitting = starter?.MainVoltages.Where(o =>
            {
                // Ranges are read from the display text: "200-480 V" loses its trailing V and
                // spaces, splits into 200 and 480, and matches a supply voltage between them
                // inclusive; text of any other form never matches.
                var limits = o.Value.TrimEnd('V', ' ').Split('-');
                return limits.Length == 2
                    && double.TryParse(limits[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var low)
                    && double.TryParse(limits[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var high)
                    && supply >= low && supply <= high;
            }).ToList();
            // When no range holds the supply voltage, every range is returned, so a starter still
            // gets a main voltage.
            return fitting?.Count > 0 ? fitting : starter?.MainVoltages;
        }

        private static List<KeyValuePair<string, string>> Items(IList<KeyValuePair<string, string>> options)
        {
            // Returns a copy, or an empty list without a starter, so the view never receives null.
            return options?.ToList() ?? new List<KeyValuePair<string, string>>();
        }

        /// <summary>Every complete article number of the starter, each once.</summary>
        private List<Variant> Variants(SoftStarter starter)
        {
            var variants = new List<Variant>();
            // Every combination of the three option lists goes to the calculator; 2 control
            // voltages, 2 terminal types and 1 main voltage give up to 4 variants.
            foreach (var controlSupply in OptionsOrNone(starter.ControlSupplyVoltages))
            {
                foreach (var terminal in OptionsOrNone(starter.TerminalTypes))
                {
                    foreach (var main in OptionsOrNone(starter.MainVoltages))
                    {
                        var mlfb = mlfbCalculator.Calculate(starter, controlSupply.Key, terminal.Key, main.Key);
                        // Empty results are skipped, and an article number already listed keeps
                        // its first combination.
                        if (string.IsNullOrEmpty(mlfb) || variants.Any(v => v.Mlfb == mlfb))
                        {
                            continue;
                        }

                        // Details join the non-empty display texts with commas, in the order
                        // control supply, terminals, main voltage.
                        var details = string.Join(", ", new[] { controlSupply.Value, terminal.Value, main.Value }.Where(t => !string.IsNullOrEmpty(t)));
                        variants.Add(new Variant(mlfb, controlSupply.Key, terminal.Key, main.Key, details));
                    }
                }
            }

            return variants;
        }

        private static IEnumerable<KeyValuePair<string, string>> OptionsOrNone(IList<KeyValuePair<string, string>> options)
        {
            // An empty list becomes a single null option, so it does not empty the whole product,
            // and the calculator receives null for that option.
            return options.Count == 0 ? new[] { new KeyValuePair<string, string>(null, null) } : options;
        }

        /// <summary>
        /// Holds the option keys that produced the article number;
        /// ArticleNumberSelectionChanged_old writes them back to the filterer.
        /// </summary>
        private sealed record Variant(string Mlfb, string ControlSupplyVoltage, string TerminalType, string MainVoltage, string Details);
    }
}
