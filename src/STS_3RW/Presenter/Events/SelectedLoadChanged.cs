using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published when the load of the simulation changes (new simulation or a new load type on
    /// the data tab).
    /// </summary>
    public class SelectedLoadChanged
    {
        public SelectedLoadChanged(Load load)
        {
            Load = load;
        }

        public Load Load { get; }
    }
}
