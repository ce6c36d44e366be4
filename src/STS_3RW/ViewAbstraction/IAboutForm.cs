using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The about page; unlike the other forms it is shown synchronously.
    /// </summary>
    public interface IAboutForm : IUserInteractionService
    {
        AboutFormPresenter Presenter { get; set; }

        void Run();
    }
}
