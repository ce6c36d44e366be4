namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the load selection form; the custom load picked with OK goes to the data's callback.
    /// </summary>
    public class SelectLoadCommand : ICommand<SelectLoadCommandData>
    {
        private readonly LoadSelectionFormPresenter presenter;

        public SelectLoadCommand(LoadSelectionFormPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Execute(SelectLoadCommandData data)
        {
            presenter.Open(data);
        }
    }
}
