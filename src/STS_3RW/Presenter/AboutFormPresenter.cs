namespace STS_3RW.Presenter
{
    /// <summary>
    /// Presenter type of the about page and the project-file form, which show fixed texts and
    /// raise no notifications of their own.
    /// </summary>
    public class AboutFormPresenter : PresenterBase
    {
    }
}
