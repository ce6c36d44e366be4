namespace STS_3RW.Model
{
    /// <summary>
    /// The saved simulation the host keeps between runs (for example while the language changes):
    /// the JSON a project file holds, null when nothing was saved.
    /// </summary>
    public interface ISimulationState
    {
        string SavedState { get; set; }
    }

    public class SimulationState : ISimulationState
    {
        public string SavedState { get; set; }
    }
}
