namespace STS_3RW.Model
{
    /// <summary>
    /// The saved simulation the host keeps between runs (for example while the language
    /// changes): the same JSON a project file holds.
    /// </summary>
    public interface ISimulationState
    {
        /// <summary>Gets or sets the saved simulation; null when nothing was saved.</summary>
        string SavedState { get; set; }
    }

    /// <summary>
    /// Holds the saved simulation in memory for the host to read and give back.
    /// </summary>
    public class SimulationState : ISimulationState
    {
        /// <inheritdoc/>
        public string SavedState { get; set; }
    }
}
