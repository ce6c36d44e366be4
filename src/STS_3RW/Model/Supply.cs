using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace STS_3RW.Model
{
    /// <summary>
    /// The mains supply the motor and soft starter are connected to. Values are SI; the metric
    /// decides the built-in defaults and how UpdateProperty/GetScaledValue show them.
    /// </summary>
    public class Supply : INotifyPropertyChanged
    {
        private double voltage;
        private double frequency;
        private bool isITNetwork;

        /// <summary>
        /// Used by JSON; same as SI defaults.
        /// </summary>
        public Supply()
            : this(MetricSystem.SI)
        {
        }

        /// <summary>
        /// Supply with the built-in defaults of the unit system: 400 V 50 Hz (SI) or 460 V 60 Hz
        /// (ASMS).
        /// </summary>
        public Supply(MetricSystem metric)
        {
            Metric = metric;
            voltage = metric == MetricSystem.SI ? 400 : 460;
            frequency = metric == MetricSystem.SI ? 50 : 60;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unit system the values are shown in.
        /// </summary>
        public MetricSystem Metric { get; set; }

        /// <summary>
        /// Line voltage in V.
        /// </summary>
        [Quantity(Quantity.Voltage)]
        public double Voltage
        {
            get => voltage;
            set => SetField(ref voltage, value, nameof(Voltage));
        }

        /// <summary>
        /// Frequency in Hz.
        /// </summary>
        [Quantity(Quantity.Frequency)]
        public double Frequency
        {
            get => frequency;
            set => SetField(ref frequency, value, nameof(Frequency));
        }

        /// <summary>
        /// True for an IT (isolated neutral) network, which not every starter supports.
        /// </summary>
        public bool IsITNetwork
        {
            get => isITNetwork;
            set
            {
                if (isITNetwork == value)
                {
                    return;
                }

                isITNetwork = value;
                OnPropertyChanged(nameof(IsITNetwork));
            }
        }

        /// <summary>
        /// Sets a property from a value in shown units and raises PropertyChanged when it changed.
        /// </summary>
        public void UpdateProperty<T>(Expression<Func<Supply, T>> selector, T shownValue)
        {
            // The setters raise PropertyChanged themselves.
            ScaledProperty.Set(this, selector, shownValue, Metric);
        }

        /// <summary>
        /// The value of a property in shown units.
        /// </summary>
        public T GetScaledValue<T>(Expression<Func<Supply, T>> selector)
        {
            return ScaledProperty.Get(this, selector, Metric);
        }

        /// <summary>
        /// A copy without the event subscribers.
        /// </summary>
        public Supply Clone()
        {
            return new Supply(Metric) { voltage = voltage, frequency = frequency, isITNetwork = isITNetwork };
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
