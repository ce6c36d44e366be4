namespace STS_3RW.Model
{
    /// <summary>The mains supply the motor and soft starter are connected to.</summary>
    public class Supply : ScaledModel<Supply>
    {
        private double voltage;
        private double frequency;
        private bool isITNetwork;

        /// <summary>Supply with the built-in defaults of the unit system.</summary>
        public Supply(MetricSystem metric)
            : base(metric)
        {
            voltage = metric == MetricSystem.SI ? 400 : 460;
            frequency = metric == MetricSystem.SI ? 50 : 60;
        }

        [Quantity(Quantity.Voltage)]
        public double Voltage
        {
            get => voltage;
            set => SetField(ref voltage, value);
        }

        [Quantity(Quantity.Frequency)]
        public double Frequency
        {
            get => frequency;
            set => SetField(ref frequency, value);
        }

        /// <summary>True for an IT (isolated neutral) network, which not every starter supports.</summary>
        public bool IsITNetwork
        {
            get => isITNetwork;
            set => SetField(ref isITNetwork, value);
        }
    }
}
