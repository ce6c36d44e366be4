using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>Published after each calculation, so the data quality can follow it.</summary>
    public record SimulationHappened(CalculationModel Model);
}
