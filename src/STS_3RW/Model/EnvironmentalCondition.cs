namespace STS_3RW.Model
{
    /// <summary>The site the soft starter works at; temperature and altitude derate the starter.</summary>
    public class EnvironmentalCondition : ScaledModel<EnvironmentalCondition>
    {
        private double temperature;
        private double altitude;

        /// <summary>Site with the built-in defaults of the unit system.</summary>
        public EnvironmentalCondition(MetricSystem metric)
            : base(metric)
        {
            temperature = 40;
            altitude = metric == MetricSystem.SI ? 1000 : UnitConverter.FromDisplay(3300, Quantity.Altitude, MetricSystem.ASMS);
        }

        [Quantity(Quantity.Temperature)]
        public double Temperature
        {
            get => temperature;
            set => SetField(ref temperature, value);
        }

        [Quantity(Quantity.Altitude)]
        public double Altitude
        {
            get => altitude;
            set => SetField(ref altitude, value);
        }
    }
}
