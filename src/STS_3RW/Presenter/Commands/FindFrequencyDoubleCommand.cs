using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Asks for the catalogue motor of the same size as Motor for the other supply frequency.
    /// </summary>
    public record FindFrequencyDoubleCommandData(Motor Motor);

    /// <summary>
    /// Publishes the catalogue's frequency double as FrequencyDoubleQueried (null when there is none).
    /// </summary>
    public class FindFrequencyDoubleCommand : ICommand<FindFrequencyDoubleCommandData>
    {
        private readonly ISiemensMotorRepository siemensRepository;

        public FindFrequencyDoubleCommand(ISiemensMotorRepository siemens)
        {
            siemensRepository = siemens;
        }

        public void Execute(FindFrequencyDoubleCommandData data)
        {
            EventAggregator.Instance.Publish(new FrequencyDoubleQueried(siemensRepository.FindFrequencyDouble(data.Motor)));
        }
    }
}
