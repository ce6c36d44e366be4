using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published when the data tab has set a new motor on the calculation model.
    /// </summary>
    public class MotorSelected
    {
        public MotorSelected(Motor motor)
        {
            Motor = motor;
        }

        public Motor Motor { get; }
    }
}
