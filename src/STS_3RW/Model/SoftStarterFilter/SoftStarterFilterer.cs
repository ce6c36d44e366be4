using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Presenter.Events;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// Runs the catalogue through the filters, in their order, whenever the model calculates or the
    /// additional functions change; keeps the result and the user's choice of starter and options.
    /// </summary>
    public class SoftStarterFilterer
    {
        // Current limits (factors of the motor rated current) tried when looking for the lowest
        // relative starting current limit that some starter allows.
        private const double SearchLowestCurrentLimit = 1.5;
        private const double SearchCurrentLimitStep = 0.5;

        private readonly ISoftStarterFilter[] filters;
        private readonly ISoftStarterStartsMaximizer maximizer;
        private List<SoftStarter> catalogue = new List<SoftStarter>();
        private List<FilteredSoftStarter> starters = new List<FilteredSoftStarter>();
        private AdditionalFunctions additionalFunctions = new AdditionalFunctions();
        private Action<SelectedLanguageChanged> languageChangedHandler;

        public SoftStarterFilterer(CalculationModel model, ISoftStarterFilter[] filters, ISoftStarterStartsMaximizer maximizer)
        {
            ArgumentHelper.IsArgumentNull(model);
            ArgumentHelper.IsArgumentNull(filters);

            this.Model = model;
            this.filters = filters;
            this.maximizer = maximizer;
            this.Model.CalculationHappened += this.OnCalculationHappened;
        }

        public CalculationModel Model { get; }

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

        public IReadOnlyList<FilteredSoftStarter> Starters
        {
            get { return this.starters; }
        }

        /// <summary>
        /// The chosen options plus a stopping mode, communication module, safety level and HMI.
        /// </summary>
        public int ActiveFilterCount
        {
            get
            {
                AdditionalFunctions functions = this.additionalFunctions;
                int count = functions.SelectedFunctions.Count();
                count += functions.StoppingMode != StoppingMode.Coasting ? 1 : 0;
                count += functions.HasCommunicationModule ? 1 : 0;
                count += functions.IsSafetyRequired ? 1 : 0;
                count += functions.HMIType != HMIType.NA ? 1 : 0;
                return count;
            }
        }

        /// <summary>
        /// When the relative starting current limit removes every starter: the lowest limit with
        /// which, using current limiting, some starter passes all other filters; otherwise 0.
        /// </summary>
        public double ExpectedMinimumRelStartingCurrentLimit { get; private set; }

        /// <summary>
        /// True while the model is calculated with trial current limits, which views should ignore.
        /// </summary>
        public bool IsAdjustingRelStartingCurrent { get; private set; }

        public string SelectedStarterId { get; set; }

        public string ControlSupplyVoltage { get; set; }

        public string TerminalType { get; set; }

        public string MainSupplyVoltage { get; set; }

        /// <summary>
        /// Null when the selected starter is not in the filtered list.
        /// </summary>
        public FilteredSoftStarter SelectedStarter
        {
            get { return this.starters.FirstOrDefault(s => s.Starter.Model == this.SelectedStarterId); }
        }

        public void SetCatalogue(IEnumerable<SoftStarter> starters)
        {
            this.catalogue = starters.ToList();
            this.Filter();
        }

        /// <summary>
        /// Does nothing during the current limit search, when the model holds trial values.
        /// </summary>
        public void Filter()
        {
            if (this.IsAdjustingRelStartingCurrent)
            {
                return;
            }

            this.starters = this.RunFilters(this.filters).ToList();
            this.UpdateExpectedMinimumRelStartingCurrentLimit();
        }

        public void SubscribeToLanguageChange()
        {
            this.languageChangedHandler = e => this.Filter();
            EventAggregator.Instance.Subscribe(this.languageChangedHandler);
        }

        public void SubscribeToSimulationTypeChange()
        {
            this.Model.SimulationTypeChanged += this.OnSimulationTypeChanged;
        }

        public void Unsubscribe()
        {
            this.Model.CalculationHappened -= this.OnCalculationHappened;
            this.Model.SimulationTypeChanged -= this.OnSimulationTypeChanged;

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
                // Materialised, so a filter that compares variants sees the final set of the one before.
                result = filter.Filter(result, context).ToList();
            }

            return result;
        }

        /// <summary>
        /// The relative limit does not depend on the starter, so it removes all starters or none.
        /// When it removes all, current limiting is switched on and the limit raised in steps until
        /// a starter passes the other filters; the model is restored afterwards.
        /// </summary>
        private void UpdateExpectedMinimumRelStartingCurrentLimit()
        {
            this.ExpectedMinimumRelStartingCurrentLimit = 0;

            double ratedCurrent = FilterValues.MotorRatedCurrent(this.Model);
            double limit = this.Model.RelStartingCurrentLimit;
            if (limit <= 0 || ratedCurrent <= 0 || this.catalogue.Count == 0
                || (this.Model.IsStartPossible && this.Model.StartingCurrent / ratedCurrent <= limit))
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
                for (double trial = SearchLowestCurrentLimit; trial <= highestTrial + FilterValues.Tolerance; trial += SearchCurrentLimitStep)
                {
                    this.Model.CurrentLimit = trial;
                    if (this.Model.IsStartPossible && this.RunFilters(otherFilters).Any())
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
