using System;

namespace STS_3RW.Model
{
    /// <summary>
    /// The physical quantity a value stands for; it decides how the value is converted between the
    /// SI value the model holds and the value shown in a unit system.
    /// </summary>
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

    /// <summary>
    /// Marks a model property with the quantity it holds, so UpdateProperty and GetScaledValue can
    /// convert it from a property selector alone.
    /// </summary>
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
    /// The one place where values are converted between SI (held by the model) and the shown unit
    /// system. Power, torque, moment of inertia, temperature and altitude differ between SI and
    /// ASMS; the other quantities are shown the same in both. Percent values are held as factors
    /// (1.0 = 100 %) and shown in percent.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>kW per hp (mechanical horsepower).</summary>
        private const double KilowattPerHorsepower = 0.745699872;

        /// <summary>Nm per lb ft.</summary>
        private const double NewtonMetrePerPoundFoot = 1.3558179483;

        /// <summary>kgm² per lb ft².</summary>
        private const double KilogramSquareMetrePerPoundSquareFoot = 0.0421401101;

        /// <summary>m per ft.</summary>
        private const double MetrePerFoot = 0.3048;

        /// <summary>
        /// Converts an SI value to the value shown in the given unit system.
        /// </summary>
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

            switch (quantity)
            {
                case Quantity.Power:
                    return si / KilowattPerHorsepower;
                case Quantity.Torque:
                    return si / NewtonMetrePerPoundFoot;
                case Quantity.MomentOfInertia:
                    return si / KilogramSquareMetrePerPoundSquareFoot;
                case Quantity.Temperature:
                    return si * 9.0 / 5.0 + 32.0;
                case Quantity.Altitude:
                    return si / MetrePerFoot;
                default:
                    return si;
            }
        }

        /// <summary>
        /// Converts a value shown in the given unit system back to SI.
        /// </summary>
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

            switch (quantity)
            {
                case Quantity.Power:
                    return shown * KilowattPerHorsepower;
                case Quantity.Torque:
                    return shown * NewtonMetrePerPoundFoot;
                case Quantity.MomentOfInertia:
                    return shown * KilogramSquareMetrePerPoundSquareFoot;
                case Quantity.Temperature:
                    return (shown - 32.0) * 5.0 / 9.0;
                case Quantity.Altitude:
                    return shown * MetrePerFoot;
                default:
                    return shown;
            }
        }

        /// <summary>
        /// The unit text of a quantity in a unit system; empty for <see cref="Quantity.None"/>.
        /// </summary>
        public static string Unit(Quantity quantity, MetricSystem metric)
        {
            var isSI = metric == MetricSystem.SI;
            switch (quantity)
            {
                case Quantity.Power:
                    return isSI ? "kW" : "hp";
                case Quantity.Torque:
                    return isSI ? "Nm" : "lb ft";
                case Quantity.MomentOfInertia:
                    return isSI ? "kgm²" : "lb ft²";
                case Quantity.Temperature:
                    return isSI ? "°C" : "°F";
                case Quantity.Altitude:
                    return isSI ? "m" : "ft";
                case Quantity.Speed:
                    return "rpm";
                case Quantity.Current:
                    return "A";
                case Quantity.Voltage:
                    return "V";
                case Quantity.Frequency:
                    return "Hz";
                case Quantity.Time:
                    return "s";
                case Quantity.Percent:
                    return "%";
                default:
                    return string.Empty;
            }
        }
    }
}
