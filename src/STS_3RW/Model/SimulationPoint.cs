namespace STS_3RW.Model
{
    /// <summary>
    /// One point of a simulated start: speed (rpm), motor torque (Nm), current (A), time (s).
    /// </summary>
    public class SimulationPoint
    {
        public double Speed { get; set; }

        public double Torque { get; set; }

        public double Current { get; set; }

        public double Time { get; set; }
    }
}
