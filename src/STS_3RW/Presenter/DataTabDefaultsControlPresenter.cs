using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the data tab of the application defaults form. Edits the defaults of both
    /// unit systems at once; the view's metric switch shows the other system's defaults. Edits go
    /// to the defaults given to Show; the form presenter stores them.
    /// </summary>
    public class DataTabDefaultsControlPresenter : PresenterBase
    {
        private readonly IDataTabDefaultsControl view;
        private readonly Dictionary<MetricSystem, ApplicationDefaults> defaults = new Dictionary<MetricSystem, ApplicationDefaults>();
        private List<KeyValuePair<string, string>> loadTypeOptions = new List<KeyValuePair<string, string>>();

        /// <summary>Set while the presenter writes the view, so no value is read back half written.</summary>
        private bool isRefreshing;

        public DataTabDefaultsControlPresenter(IDataTabDefaultsControl view)
        {
            this.view = view;
            view.Presenter = this;
        }

        private MetricSystem ShownMetric => view.IsSI ? MetricSystem.SI : MetricSystem.ASMS;

        /// <summary>The shown system's defaults; null before Show and while the view is written.</summary>
        private ApplicationDefaults Editable => isRefreshing ? null : GetDefaults(ShownMetric);

        public void Show(ApplicationDefaults siDefaults, ApplicationDefaults asmsDefaults, MetricSystem shownMetric, IEnumerable<KeyValuePair<string, string>> loadTypes)
        {
            defaults[MetricSystem.SI] = siDefaults;
            defaults[MetricSystem.ASMS] = asmsDefaults;
            loadTypeOptions = loadTypes.ToList();
            view.UpdateLoadTypeOptions(loadTypeOptions);

            // Both element sets are filled, the shown one last, so IsSI ends on the shown system.
            ShowDefaults(shownMetric == MetricSystem.SI ? MetricSystem.ASMS : MetricSystem.SI);
            ShowDefaults(shownMetric);
        }

        /// <summary>The defaults of a unit system as edited so far.</summary>
        public ApplicationDefaults GetDefaults(MetricSystem metric)
        {
            return defaults.TryGetValue(metric, out var value) ? value : null;
        }

        /// <summary>Puts the built-in values back for the shown unit system.</summary>
        public void ResetToDefaultsClicked()
        {
            var current = Editable;
            if (current == null)
            {
                return;
            }

            // The report header is the report tab's and stays.
            var builtIn = ApplicationDefaults.BuiltIn(ShownMetric);
            builtIn.ReportHeaderData = current.ReportHeaderData;
            defaults[ShownMetric] = builtIn;
            ShowDefaults(ShownMetric);
        }

        public void MetricSelectionChanged()
        {
            if (!isRefreshing)
            {
                ShowDefaults(ShownMetric);
            }
        }

        public void TemperatureValueChanged()
        {
            ReadShown(view.Temperature, (d, v) => d.EnvironmentalCondition.UpdateProperty(e => e.Temperature, v));
        }

        public void AltitudeValueChanged()
        {
            ReadShown(view.Altitude, (d, v) => d.EnvironmentalCondition.UpdateProperty(e => e.Altitude, v));
        }

        public void FrequencyValueChanged()
        {
            ReadShown(view.Frequency, (d, v) => d.Supply.UpdateProperty(s => s.Frequency, v));
        }

        public void VoltageValueChanged()
        {
            ReadShown(view.Voltage, (d, v) => d.Supply.UpdateProperty(s => s.Voltage, v));
        }

        /// <summary>Only an offered load is taken, so a new simulation always finds it.</summary>
        public void SelectedLoadChanged()
        {
            if (Editable != null && loadTypeOptions.Any(o => o.Key == view.LoadType))
            {
                Editable.LoadId = view.LoadType;
            }
        }

        public void MotorSelectionTypeChanged()
        {
            if (Editable != null)
            {
                Editable.MotorSelectionTypeIsRatedCurrent = view.IsRatedCurrentSelection;
            }
        }

        /// <summary>
        /// Sets a value the view shows (in its units) on the shown unit system's defaults. A text
        /// that is no number raises an error notification and changes nothing.
        /// </summary>
        private void ReadShown(string text, Action<ApplicationDefaults, double> update)
        {
            var current = Editable;
            if (current == null)
            {
                return;
            }

            if (!text.TryParseDouble(out var value))
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Error_Message_Description")));
                return;
            }

            ClearNotification();
            update(current, value);
        }

        /// <summary>Writes one unit system's values into the view and leaves IsSI on it.</summary>
        private void ShowDefaults(MetricSystem metric)
        {
            var current = GetDefaults(metric);
            if (current == null)
            {
                return;
            }

            isRefreshing = true;
            try
            {
                view.IsSI = metric == MetricSystem.SI;
                var environment = current.EnvironmentalCondition;
                view.Temperature = SelectOption(environment, e => e.Temperature, Quantity.Temperature, SupplyOptions.Temperatures(metric), view.UpdateTemperatureOptions);
                view.Altitude = SelectOption(environment, e => e.Altitude, Quantity.Altitude, SupplyOptions.Altitudes(metric), view.UpdateAltitudeOptions);
                view.Frequency = SelectOption(current.Supply, s => s.Frequency, Quantity.Frequency, SupplyOptions.Frequencies(metric), view.UpdateFrequencyOptions);
                view.Voltage = SelectOption(current.Supply, s => s.Voltage, Quantity.Voltage, SupplyOptions.Voltages(metric), view.UpdateVoltageOptions);

                // A stored load that is no longer offered is replaced, so what is shown is saved.
                current.LoadId = OfferedLoadId(current.LoadId);
                view.LoadType = current.LoadId;
                view.IsRatedCurrentSelection = current.MotorSelectionTypeIsRatedCurrent;
            }
            finally
            {
                isRefreshing = false;
            }
        }

        /// <summary>
        /// The stored load when it is offered (it may be a deleted custom load), else the linear
        /// predefined load, else the first offered one.
        /// </summary>
        private string OfferedLoadId(string loadId)
        {
            var linearId = Load.PredefinedLoadTypes.Single(l => l.LoadType == LoadType.Linear).Id.ToString();
            return new[] { loadId, linearId }.FirstOrDefault(id => loadTypeOptions.Any(o => o.Key == id))
                ?? loadTypeOptions.Select(o => o.Key).FirstOrDefault()
                ?? loadId;
        }

        /// <summary>
        /// Offers the options in the view and returns the key nearest to the shown value. A stored
        /// value more than half a unit from any option is set to that option, so what is shown is
        /// saved; rounding differences of a unit conversion are kept.
        /// </summary>
        private static string SelectOption<TOwner>(ScaledModel<TOwner> owner, Expression<Func<TOwner, double>> selector, Quantity quantity, IEnumerable<KeyValuePair<string, string>> options, Action<string, IEnumerable<KeyValuePair<string, string>>> updateOptions)
        {
            var optionList = options.ToList();
            updateOptions(UnitConverter.Unit(quantity, owner.Metric), optionList);
            var shownValue = owner.GetScaledValue(selector);
            var nearest = optionList
                .Select(o => (o.Key, IsNumber: o.Key.TryParseDouble(out var value), Value: value))
                .Where(o => o.IsNumber)
                .OrderBy(o => Math.Abs(o.Value - shownValue))
                .FirstOrDefault();
            if (nearest.Key == null)
            {
                return shownValue.ToDisplayString(0);
            }

            if (Math.Abs(nearest.Value - shownValue) > 0.5)
            {
                owner.UpdateProperty(selector, nearest.Value);
            }

            return nearest.Key;
        }
    }
}
