using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published after each calculation of the model, so the data quality can follow it.
    /// </summary>
    public class SimulationHappened
    {
        public SimulationHappened(CalculationModel model)
        {
            Model = model;
        }

        public CalculationModel Model { get; }
    }
}
