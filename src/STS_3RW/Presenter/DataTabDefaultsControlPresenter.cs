using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the data tab of the application defaults form. Edits the defaults of both
    /// unit systems at once (supply, environment, default load, motor selection type); the
    /// view's metric switch shows the other system's defaults. The edits go to the defaults
    /// objects given to Show; storing them is the form presenter's job.
    /// </summary>
    public class DataTabDefaultsControlPresenter : PresenterBase
    {
        private readonly IDataTabDefaultsControl view;
        private readonly Dictionary<MetricSystem, ApplicationDefaults> defaults = new Dictionary<MetricSystem, ApplicationDefaults>();
        private List<KeyValuePair<string, string>> loadTypeOptions = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Set while the presenter writes the view, so no value is read back half written.
        /// </summary>
        private bool isRefreshing;

        public DataTabDefaultsControlPresenter(IDataTabDefaultsControl view)
        {
            ArgumentHelper.IsArgumentNull(view);
            this.view = view;
            view.Presenter = this;
        }

        /// <summary>
        /// The unit system whose defaults the view shows.
        /// </summary>
        public MetricSystem ShownMetric => view.IsSI ? MetricSystem.SI : MetricSystem.ASMS;

        /// <summary>
        /// Shows the given defaults of both unit systems, the shown system first.
        /// </summary>
        public void Show(ApplicationDefaults siDefaults, ApplicationDefaults asmsDefaults, MetricSystem shownMetric, IEnumerable<KeyValuePair<string, string>> loadTypes)
        {
            ArgumentHelper.IsArgumentNull(siDefaults);
            ArgumentHelper.IsArgumentNull(asmsDefaults);

            defaults[MetricSystem.SI] = siDefaults;
            defaults[MetricSystem.ASMS] = asmsDefaults;
            loadTypeOptions = (loadTypes ?? Enumerable.Empty<KeyValuePair<string, string>>()).ToList();
            view.UpdateLoadTypeOptions(loadTypeOptions);

            // Both element sets are filled, the shown one last, so IsSI ends on the shown system.
            var otherMetric = shownMetric == MetricSystem.SI ? MetricSystem.ASMS : MetricSystem.SI;
            ShowDefaults(otherMetric);
            ShowDefaults(shownMetric);
        }

        /// <summary>
        /// The defaults of a unit system as edited so far.
        /// </summary>
        public ApplicationDefaults GetDefaults(MetricSystem metric)
        {
            return defaults.TryGetValue(metric, out var value) ? value : null;
        }

        /// <summary>
        /// Puts the built-in supply, environment, load and motor selection type back for the shown
        /// unit system (the report header is the report tab's).
        /// </summary>
        public void ResetToDefaultsClicked()
        {
            var metric = ShownMetric;
            var current = GetDefaults(metric);
            if (current == null)
            {
                return;
            }

            var builtIn = ApplicationDefaults.BuiltIn(metric);
            current.Supply.UpdateProperty(s => s.Voltage, builtIn.Supply.GetScaledValue(s => s.Voltage));
            current.Supply.UpdateProperty(s => s.Frequency, builtIn.Supply.GetScaledValue(s => s.Frequency));
            current.Supply.UpdateProperty(s => s.IsITNetwork, builtIn.Supply.IsITNetwork);
            current.EnvironmentalCondition.UpdateProperty(e => e.Temperature, builtIn.EnvironmentalCondition.GetScaledValue(e => e.Temperature));
            current.EnvironmentalCondition.UpdateProperty(e => e.Altitude, builtIn.EnvironmentalCondition.GetScaledValue(e => e.Altitude));
            current.LoadId = builtIn.LoadId;
            current.MotorSelectionTypeIsRatedCurrent = builtIn.MotorSelectionTypeIsRatedCurrent;
            ShowDefaults(metric);
        }

        /// <summary>
        /// The metric switch changed: shows the defaults of the now shown unit system.
        /// </summary>
        public void MetricSelectionChanged()
        {
            if (isRefreshing)
            {
                return;
            }

            ShowDefaults(ShownMetric);
        }

        public void TemperatureValueChanged()
        {
            if (TryReadShown(view.Temperature, out var current, out var value))
            {
                current.EnvironmentalCondition.UpdateProperty(e => e.Temperature, value);
            }
        }

        public void AltitudeValueChanged()
        {
            if (TryReadShown(view.Altitude, out var current, out var value))
            {
                current.EnvironmentalCondition.UpdateProperty(e => e.Altitude, value);
            }
        }

        public void FrequencyValueChanged()
        {
            if (TryReadShown(view.Frequency, out var current, out var value))
            {
                current.Supply.UpdateProperty(s => s.Frequency, value);
            }
        }

        public void VoltageValueChanged()
        {
            if (TryReadShown(view.Voltage, out var current, out var value))
            {
                current.Supply.UpdateProperty(s => s.Voltage, value);
            }
        }

        /// <summary>
        /// Only a load of the offered list is taken, so a new simulation always finds it.
        /// </summary>
        public void SelectedLoadChanged()
        {
            var current = GetDefaults(ShownMetric);
            if (isRefreshing || current == null || !loadTypeOptions.Any(o => o.Key == view.LoadType))
            {
                return;
            }

            current.LoadId = view.LoadType;
        }

        public void MotorSelectionTypeChanged()
        {
            var current = GetDefaults(ShownMetric);
            if (isRefreshing || current == null)
            {
                return;
            }

            current.MotorSelectionTypeIsRatedCurrent = view.IsRatedCurrentSelection;
        }

        /// <summary>
        /// Reads a value the view shows for the shown unit system (in its units). A text that is
        /// no number raises an error notification and changes nothing.
        /// </summary>
        private bool TryReadShown(string text, out ApplicationDefaults current, out double value)
        {
            current = GetDefaults(ShownMetric);
            value = 0;
            if (isRefreshing || current == null)
            {
                return false;
            }

            if (!text.TryParseDouble(out value))
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Error_Message_Description")));
                return false;
            }

            ClearNotification();
            return true;
        }

        /// <summary>
        /// Writes one unit system's options and values into the view and leaves IsSI on it.
        /// </summary>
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

                var temperatures = SupplyOptions.Temperatures(metric).ToList();
                view.UpdateTemperatureOptions(UnitConverter.Unit(Quantity.Temperature, metric), temperatures);
                view.Temperature = SelectOption(temperatures, current.EnvironmentalCondition.GetScaledValue(e => e.Temperature), v => current.EnvironmentalCondition.UpdateProperty(e => e.Temperature, v));

                var altitudes = SupplyOptions.Altitudes(metric).ToList();
                view.UpdateAltitudeOptions(UnitConverter.Unit(Quantity.Altitude, metric), altitudes);
                view.Altitude = SelectOption(altitudes, current.EnvironmentalCondition.GetScaledValue(e => e.Altitude), v => current.EnvironmentalCondition.UpdateProperty(e => e.Altitude, v));

                var frequencies = SupplyOptions.Frequencies(metric).ToList();
                view.UpdateFrequencyOptions(UnitConverter.Unit(Quantity.Frequency, metric), frequencies);
                view.Frequency = SelectOption(frequencies, current.Supply.GetScaledValue(s => s.Frequency), v => current.Supply.UpdateProperty(s => s.Frequency, v));

                var voltages = SupplyOptions.Voltages(metric).ToList();
                view.UpdateVoltageOptions(UnitConverter.Unit(Quantity.Voltage, metric), voltages);
                view.Voltage = SelectOption(voltages, current.Supply.GetScaledValue(s => s.Voltage), v => current.Supply.UpdateProperty(s => s.Voltage, v));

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
            if (loadTypeOptions.Any(o => o.Key == loadId))
            {
                return loadId;
            }

            var linearId = Load.PredefinedLoadTypes.Where(l => l.LoadType == LoadType.Linear).Select(l => l.Id.ToString()).FirstOrDefault();
            if (loadTypeOptions.Any(o => o.Key == linearId))
            {
                return linearId;
            }

            return loadTypeOptions.Select(o => o.Key).FirstOrDefault() ?? loadId;
        }

        /// <summary>
        /// The option key whose value is nearest to the shown value. A stored value that is no
        /// option at all (more than half a unit away) is set to the selected option, so what is
        /// shown is what is saved; rounding differences of a unit conversion are kept as they are.
        /// </summary>
        private static string SelectOption(IList<KeyValuePair<string, string>> options, double shownValue, Action<double> setShownValue)
        {
            string best = null;
            var bestValue = shownValue;
            var bestDistance = double.MaxValue;
            foreach (var option in options)
            {
                if (option.Key.TryParseDouble(out var optionValue) && Math.Abs(optionValue - shownValue) < bestDistance)
                {
                    best = option.Key;
                    bestValue = optionValue;
                    bestDistance = Math.Abs(optionValue - shownValue);
                }
            }

            if (best == null)
            {
                return shownValue.ToDisplayString(0);
            }

            if (bestDistance > 0.5)
            {
                setShownValue(bestValue);
            }

            return best;
        }
    }
}
