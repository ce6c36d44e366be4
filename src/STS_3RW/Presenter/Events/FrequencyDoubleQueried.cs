using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Answer of a frequency-double query: the catalogue motor of the same size for the other
    /// frequency, or null.
    /// </summary>
    public record FrequencyDoubleQueried(Motor Motor);
}
