using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Presenter.Events;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Runs the catalogue through the filters, in their given order, whenever the model calculates
    /// or the additional functions change, and keeps the result and the user's choice of starter
    /// and options for the selection tab, the report and the project file.
    /// </summary>
    public class SoftStarterFilterer
    {
        /// <summary>
        /// Current limits tried, as factors of the motor rated current, when looking for the lowest
        /// relative starting current limit that some starter allows.
        /// </summary>
        private const double SearchLowestCurrentLimit = 1.5;
        private const double SearchCurrentLimitStep = 0.5;

        private readonly ISoftStarterFilter[] filters;
        private readonly ISoftStarterStartsMaximizer maximizer;
        private List<SoftStarter> catalogue = new List<SoftStarter>();
        private List<FilteredSoftStarter> starters = new List<FilteredSoftStarter>();
        private AdditionalFunctions additionalFunctions = new AdditionalFunctions();
        private Action<SelectedLanguageChanged> languageChangedHandler;
        private bool isSubscribedToSimulationType;

        public SoftStarterFilterer(CalculationModel model, ISoftStarterFilter[] filters, ISoftStarterStartsMaximizer maximizer)
        {
            ArgumentHelper.IsArgumentNull(model);
            ArgumentHelper.IsArgumentNull(filters);

            this.Model = model;
            this.filters = filters;
            this.maximizer = maximizer;
            this.Model.CalculationHappened += this.OnCalculationHappened;
        }

        /// <summary>
        /// Raised after each run of the filters, when Starters holds the new result.
        /// </summary>
        public event EventHandler Filtered;

        public CalculationModel Model { get; }

        /// <summary>
        /// Setting a new set of options runs the filters again. A null value means no options.
        /// </summary>
        public AdditionalFunctions AdditionalFunctions
        {
            get
            {
                return this.additionalFunctions;
            }
            set
            {
                this.additionalFunctions = value ?? new AdditionalFunctions();
                this.Filter();
            }
        }

        /// <summary>
        /// Starters that passed every filter, in the order the last filter left them.
        /// </summary>
        public IReadOnlyList<FilteredSoftStarter> Starters
        {
            get { return this.starters; }
        }

        /// <summary>
        /// The number of additional-function choices that restrict the list.
        /// </summary>
        public int ActiveFilterCount
        {
            get { return this.additionalFunctions.ActiveOptionCount; }
        }

        /// <summary>
        /// When the relative starting current limit removes every starter: the lowest limit
        /// (factor of the motor rated current) with which, using current limiting, some catalogue
        /// starter passes all other filters. 0 when the limit removes nothing or no limit helps.
        /// </summary>
        public double ExpectedMinimumRelStartingCurrentLimit { get; private set; }

        /// <summary>
        /// True while the filterer recalculates the model with trial current limits; calculations
        /// raised meanwhile are not the user's and views should not redraw for them.
        /// </summary>
        public bool IsAdjustingRelStartingCurrent { get; private set; }

        public string SelectedStarterId { get; set; }

        public string ControlSupplyVoltage { get; set; }

        public string TerminalType { get; set; }

        public string MainSupplyVoltage { get; set; }

        /// <summary>
        /// The selected starter when it is still in the filtered list, otherwise null.
        /// </summary>
        public FilteredSoftStarter SelectedStarter
        {
            get
            {
                if (string.IsNullOrEmpty(this.SelectedStarterId))
                {
                    return null;
                }

                return this.starters.FirstOrDefault(s => s.Starter.Model == this.SelectedStarterId);
            }
        }

        /// <summary>
        /// Sets the starters to choose from and runs the filters.
        /// </summary>
        public void SetCatalogue(IEnumerable<SoftStarter> starters)
        {
            this.catalogue = starters == null ? new List<SoftStarter>() : starters.Where(s => s != null).ToList();
            this.Filter();
        }

        /// <summary>
        /// Runs every filter on the catalogue and publishes the result through Filtered. Calls
        /// made while the current limit search runs are ignored, because the model then holds
        /// trial values, not the user's.
        /// </summary>
        public void Filter()
        {
            if (this.IsAdjustingRelStartingCurrent)
            {
                return;
            }

            this.starters = this.RunFilters(this.filters).ToList();
            this.UpdateExpectedMinimumRelStartingCurrentLimit();
            this.Filtered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-filters when the language changes, so texts derived from the list are rebuilt.
        /// </summary>
        public void SubscribeToLanguageChange()
        {
            if (this.languageChangedHandler != null)
            {
                return;
            }

            this.languageChangedHandler = e => this.Filter();
            EventAggregator.Instance.Subscribe(this.languageChangedHandler);
        }

        /// <summary>
        /// Re-filters when the model switches between simulation by load class and by load data.
        /// </summary>
        public void SubscribeToSimulationTypeChange()
        {
            if (this.isSubscribedToSimulationType)
            {
                return;
            }

            this.Model.SimulationTypeChanged += this.OnSimulationTypeChanged;
            this.isSubscribedToSimulationType = true;
        }

        /// <summary>
        /// Removes every handler this filterer added, so a replaced filterer stops reacting.
        /// </summary>
        public void Unsubscribe()
        {
            this.Model.CalculationHappened -= this.OnCalculationHappened;
            this.Model.SimulationTypeChanged -= this.OnSimulationTypeChanged;
            this.isSubscribedToSimulationType = false;

            if (this.languageChangedHandler != null)
            {
                EventAggregator.Instance.Unsubscribe(this.languageChangedHandler);
                this.languageChangedHandler = null;
            }
        }

        private void OnCalculationHappened(object sender, EventArgs e)
        {
            this.Filter();
        }

        private void OnSimulationTypeChanged(object sender, bool isBasedOnLoadClass)
        {
            this.Filter();
        }

        private IEnumerable<FilteredSoftStarter> RunFilters(IEnumerable<ISoftStarterFilter> filtersToRun)
        {
            var context = new FilterContext(this.Model, this.additionalFunctions, this.maximizer);
            IEnumerable<FilteredSoftStarter> result = this.catalogue.Select(s => new FilteredSoftStarter(s)).ToList();
            foreach (ISoftStarterFilter filter in filtersToRun)
            {
                // Materialised after each filter, so a later filter that compares variants sees
                // the final set of the filter before it.
                result = filter.Filter(result, context).ToList();
            }

            return result;
        }

        /// <summary>
        /// Only searched when the limit is what empties the list: the relative starting current
        /// limit does not depend on the starter, so it removes all starters or none. The search
        /// switches current limiting on and raises the limit in steps until the start succeeds
        /// and a starter passes the other filters; the model is restored afterwards.
        /// </summary>
        private void UpdateExpectedMinimumRelStartingCurrentLimit()
        {
            this.ExpectedMinimumRelStartingCurrentLimit = 0;

            double ratedCurrent = this.Model.Motor == null ? 0 : this.Model.Motor.RatedCurrent;
            double limit = this.Model.RelStartingCurrentLimit;
            if (limit <= 0 || ratedCurrent <= 0 || this.catalogue.Count == 0)
            {
                return;
            }

            double currentFactor = this.Model.StartingCurrent / ratedCurrent;
            if (this.Model.IsStartPossible && currentFactor <= limit)
            {
                return;
            }

            var otherFilters = this.filters.Where(f => !(f is RelativeStartingCurrentLimitFilter)).ToArray();
            double highestTrial = Math.Max(this.Model.Motor.StartingCurrentFactor, SearchLowestCurrentLimit);
            bool wasCurrentLimiting = this.Model.IsCurrentLimiting;
            double oldCurrentLimit = this.Model.CurrentLimit;

            this.IsAdjustingRelStartingCurrent = true;
            try
            {
                this.Model.IsCurrentLimiting = true;
                for (double trial = SearchLowestCurrentLimit; trial <= highestTrial + 1e-9; trial += SearchCurrentLimitStep)
                {
                    this.Model.CurrentLimit = trial;
                    if (!this.Model.IsStartPossible)
                    {
                        continue;
                    }

                    if (this.RunFilters(otherFilters).Any())
                    {
                        this.ExpectedMinimumRelStartingCurrentLimit = Math.Round(this.Model.StartingCurrent / ratedCurrent, 2);
                        break;
                    }
                }
            }
            finally
            {
                this.Model.CurrentLimit = oldCurrentLimit;
                this.Model.IsCurrentLimiting = wasCurrentLimiting;
                this.IsAdjustingRelStartingCurrent = false;
            }
        }
    }
}
