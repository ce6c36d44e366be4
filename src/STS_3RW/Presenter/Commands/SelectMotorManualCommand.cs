namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the motor selection form; the motor picked with OK goes to the data's callback.
    /// </summary>
    public class SelectMotorManualCommand : ICommand<SelectMotorManualCommandData>
    {
        private readonly MotorSelectionFormPresenter presenter;

        public SelectMotorManualCommand(MotorSelectionFormPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Execute(SelectMotorManualCommandData data)
        {
            presenter.Open(data);
        }
    }
}
