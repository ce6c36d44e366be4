using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>The load of the simulation changed (new simulation or a load chosen on the data tab).</summary>
    public record SelectedLoadChanged(Load Load);
}
