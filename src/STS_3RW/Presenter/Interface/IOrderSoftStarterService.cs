namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: opens (or otherwise hands on) the shop address at which the chosen
    /// soft starter can be ordered.
    /// </summary>
    public interface IOrderSoftStarterService
    {
        void Order(string orderAddress);
    }
}
