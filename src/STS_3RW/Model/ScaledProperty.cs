using System;
using System.Linq.Expressions;
using System.Reflection;

namespace STS_3RW.Model
{
    /// <summary>
    /// Reads and writes a property named by a selector such as <c>s =&gt; s.Voltage</c> in shown
    /// units: double properties marked with <see cref="QuantityAttribute"/> pass through
    /// <see cref="UnitConverter"/>, every other property is read and written as it is.
    /// </summary>
    internal static class ScaledProperty
    {
        /// <summary>
        /// The property the selector names; a selector that is not a plain property access of the
        /// owner is a programming error.
        /// </summary>
        public static PropertyInfo GetProperty<TOwner, TProp>(Expression<Func<TOwner, TProp>> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }

            var body = selector.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member && member.Member is PropertyInfo property && property.CanWrite)
            {
                return property;
            }

            throw new ArgumentException("The selector must name a settable property.", nameof(selector));
        }

        /// <summary>
        /// The value of the property in shown units.
        /// </summary>
        public static TProp Get<TOwner, TProp>(TOwner owner, Expression<Func<TOwner, TProp>> selector, MetricSystem metric)
        {
            var property = GetProperty(selector);
            var value = property.GetValue(owner);
            var quantity = property.GetCustomAttribute<QuantityAttribute>()?.Quantity ?? Quantity.None;
            if (value is double si && quantity != Quantity.None)
            {
                value = UnitConverter.ToDisplay(si, quantity, metric);
            }

            return value is TProp typed ? typed : (TProp)Convert.ChangeType(value, typeof(TProp));
        }

        /// <summary>
        /// Converts the shown value to SI and sets it. Returns the property name when the stored
        /// value changed, otherwise null.
        /// </summary>
        public static string Set<TOwner, TProp>(TOwner owner, Expression<Func<TOwner, TProp>> selector, TProp shownValue, MetricSystem metric)
        {
            var property = GetProperty(selector);
            object value = shownValue;
            var quantity = property.GetCustomAttribute<QuantityAttribute>()?.Quantity ?? Quantity.None;
            if (property.PropertyType == typeof(double) && quantity != Quantity.None)
            {
                value = UnitConverter.FromDisplay(Convert.ToDouble(shownValue), quantity, metric);
            }
            else if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, property.PropertyType);
            }

            if (Equals(property.GetValue(owner), value))
            {
                return null;
            }

            property.SetValue(owner, value);
            return property.Name;
        }
    }
}
