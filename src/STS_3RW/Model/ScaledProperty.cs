using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace STS_3RW.Model
{
    /// <summary>
    /// A model object whose properties can be read and written in shown units by a selector such
    /// as <c>s =&gt; s.Voltage</c>: properties marked with <see cref="QuantityAttribute"/> pass
    /// through <see cref="UnitConverter"/>, the others are taken as they are.
    /// </summary>
    public abstract class ScaledModel<TOwner> : INotifyPropertyChanged
    {
        protected ScaledModel(MetricSystem metric)
        {
            Metric = metric;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MetricSystem Metric { get; }

        // The setter raises PropertyChanged when the value changed.
        public void UpdateProperty<T>(Expression<Func<TOwner, T>> selector, T shownValue)
        {
            var property = Property(selector, out var quantity);
            object value = shownValue;
            if (quantity != Quantity.None)
            {
                value = UnitConverter.FromDisplay((double)value, quantity, Metric);
            }

            property.SetValue(this, value);
        }

        public T GetScaledValue<T>(Expression<Func<TOwner, T>> selector)
        {
            var property = Property(selector, out var quantity);
            var value = property.GetValue(this);
            if (quantity != Quantity.None)
            {
                value = UnitConverter.ToDisplay((double)value, quantity, Metric);
            }

            return (T)value;
        }

        protected void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static PropertyInfo Property<T>(Expression<Func<TOwner, T>> selector, out Quantity quantity)
        {
            var property = (PropertyInfo)((MemberExpression)selector.Body).Member;
            quantity = property.GetCustomAttribute<QuantityAttribute>()?.Quantity ?? Quantity.None;
            return property;
        }
    }
}
