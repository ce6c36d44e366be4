using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Asks for the catalogue motor of the same size as Motor for the other supply frequency.
    /// </summary>
    public class FindFrequencyDoubleCommandData
    {
        public FindFrequencyDoubleCommandData(Motor motor)
        {
            Motor = motor;
        }

        public Motor Motor { get; }
    }

    /// <summary>
    /// Looks the frequency double up in the catalogue and publishes the answer as
    /// FrequencyDoubleQueried (with null when there is none, e.g. for a custom or empty motor).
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
            ArgumentHelper.IsArgumentNull(data);

            Motor frequencyDouble = null;
            if (data.Motor != null && !data.Motor.IsEmpty && !data.Motor.IsCustom)
            {
                frequencyDouble = siemensRepository?.FindFrequencyDouble(data.Motor);
            }

            EventAggregator.Instance.Publish(new FrequencyDoubleQueried(frequencyDouble));
        }
    }
}
