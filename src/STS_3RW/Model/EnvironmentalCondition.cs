using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace STS_3RW.Model
{
    /// <summary>
    /// The site the soft starter works at: ambient temperature (°C) and altitude (m), which derate
    /// the starter.
    /// </summary>
    public class EnvironmentalCondition : INotifyPropertyChanged
    {
        private double temperature;
        private double altitude;

        /// <summary>
        /// Used by JSON; same as SI defaults.
        /// </summary>
        public EnvironmentalCondition()
            : this(MetricSystem.SI)
        {
        }

        /// <summary>
        /// Site with the built-in defaults of the unit system: 40 °C and 1000 m (SI), or 104 °F
        /// and 3300 ft (ASMS).
        /// </summary>
        public EnvironmentalCondition(MetricSystem metric)
        {
            Metric = metric;
            temperature = 40;
            altitude = metric == MetricSystem.SI ? 1000 : UnitConverter.FromDisplay(3300, Quantity.Altitude, MetricSystem.ASMS);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unit system the values are shown in.
        /// </summary>
        public MetricSystem Metric { get; set; }

        /// <summary>
        /// Ambient temperature in °C.
        /// </summary>
        [Quantity(Quantity.Temperature)]
        public double Temperature
        {
            get => temperature;
            set => SetField(ref temperature, value, nameof(Temperature));
        }

        /// <summary>
        /// Site altitude in m above sea level.
        /// </summary>
        [Quantity(Quantity.Altitude)]
        public double Altitude
        {
            get => altitude;
            set => SetField(ref altitude, value, nameof(Altitude));
        }

        /// <summary>
        /// Sets a property from a value in shown units and raises PropertyChanged when it changed.
        /// </summary>
        public void UpdateProperty<T>(Expression<Func<EnvironmentalCondition, T>> selector, T shownValue)
        {
            ScaledProperty.Set(this, selector, shownValue, Metric);
        }

        /// <summary>
        /// The value of a property in shown units.
        /// </summary>
        public T GetScaledValue<T>(Expression<Func<EnvironmentalCondition, T>> selector)
        {
            return ScaledProperty.Get(this, selector, Metric);
        }

        /// <summary>
        /// A copy without the event subscribers.
        /// </summary>
        public EnvironmentalCondition Clone()
        {
            return new EnvironmentalCondition(Metric) { temperature = temperature, altitude = altitude };
        }

        private void SetField(ref double field, double value, string propertyName)
        {
            if (field.Equals(value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(propertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
