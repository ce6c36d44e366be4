namespace STS_3RW.Model
{
    /// <summary>
    /// One point of a simulated start: speed (rpm), motor torque (Nm), motor current (A) and the
    /// time since the start (s).
    /// </summary>
    public class SimulationPoint
    {
        public double Speed { get; set; }

        public double Torque { get; set; }

        public double Current { get; set; }

        public double Time { get; set; }
    }
}
