using STS_3RW.Helpers;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter of the about page. The page shows fixed texts only, so the presenter just
    /// attaches itself to the view.
    /// </summary>
    public class AboutFormPresenter : PresenterBase
    {
        public AboutFormPresenter(IAboutForm view)
        {
            view.IsArgumentNull();
            view.Presenter = this;
        }
    }
}
