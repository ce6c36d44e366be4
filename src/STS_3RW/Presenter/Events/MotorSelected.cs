using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>The data tab has set a new motor on the calculation model.</summary>
    public record MotorSelected(Motor Motor);
}
