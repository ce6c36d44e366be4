using System;
using System.Collections.Generic;

namespace STS_3RW.Model
{
    /// <summary>The physical quantity a value stands for; it decides how the value is shown.</summary>
    public enum Quantity
    {
        None,
        Power,
        Torque,
        MomentOfInertia,
        Temperature,
        Altitude,
        Speed,
        Current,
        Voltage,
        Frequency,
        Time,
        Percent
    }

    /// <summary>Marks a model property with the quantity it holds.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class QuantityAttribute : Attribute
    {
        public QuantityAttribute(Quantity quantity)
        {
            Quantity = quantity;
        }

        public Quantity Quantity { get; }
    }

    /// <summary>
    /// Converts values between SI (held by the model) and the shown unit system. Percent values
    /// are held as factors (1.0 = 100 %).
    /// </summary>
    public static class UnitConverter
    {
        // Temperature is not a plain factor, so its factor is unused.
        private static readonly Dictionary<Quantity, (string SIUnit, string ASMSUnit, double SIPerASMSUnit)> Units = new()
        {
            [Quantity.None] = (string.Empty, string.Empty, 1),
            [Quantity.Power] = ("kW", "hp", 0.745699872),
            [Quantity.Torque] = ("Nm", "lb ft", 1.3558179483),
            [Quantity.MomentOfInertia] = ("kgm²", "lb ft²", 0.0421401101),
            [Quantity.Temperature] = ("°C", "°F", 1),
            [Quantity.Altitude] = ("m", "ft", 0.3048),
            [Quantity.Speed] = ("rpm", "rpm", 1),
            [Quantity.Current] = ("A", "A", 1),
            [Quantity.Voltage] = ("V", "V", 1),
            [Quantity.Frequency] = ("Hz", "Hz", 1),
            [Quantity.Time] = ("s", "s", 1),
            [Quantity.Percent] = ("%", "%", 1)
        };

        public static double ToDisplay(double si, Quantity quantity, MetricSystem metric)
        {
            if (quantity == Quantity.Percent)
            {
                return si * 100.0;
            }

            if (metric == MetricSystem.SI)
            {
                return si;
            }

            return quantity == Quantity.Temperature ? si * 9.0 / 5.0 + 32.0 : si / Units[quantity].SIPerASMSUnit;
        }

        public static double FromDisplay(double shown, Quantity quantity, MetricSystem metric)
        {
            if (quantity == Quantity.Percent)
            {
                return shown / 100.0;
            }

            if (metric == MetricSystem.SI)
            {
                return shown;
            }

            return quantity == Quantity.Temperature ? (shown - 32.0) * 5.0 / 9.0 : shown * Units[quantity].SIPerASMSUnit;
        }

        public static string Unit(Quantity quantity, MetricSystem metric)
        {
            return metric == MetricSystem.SI ? Units[quantity].SIUnit : Units[quantity].ASMSUnit;
        }
    }
}
