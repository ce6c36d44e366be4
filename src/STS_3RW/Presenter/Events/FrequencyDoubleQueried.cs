using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Answer of a frequency-double query: the catalogue motor of the same size for the other
    /// supply frequency, or null when the catalogue has none.
    /// </summary>
    public class FrequencyDoubleQueried
    {
        public FrequencyDoubleQueried(Motor motor)
        {
            Motor = motor;
        }

        public Motor Motor { get; }
    }
}
