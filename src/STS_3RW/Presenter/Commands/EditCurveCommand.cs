namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the curve form for a load's eleven torque points; the points confirmed with OK go
    /// to the data's callback.
    /// </summary>
    public class EditCurveCommand : ICommand<EditCurveCommandData>
    {
        private readonly CurveDataFormPresenter presenter;

        public EditCurveCommand(CurveDataFormPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Execute(EditCurveCommandData data)
        {
            presenter.Open(data);
        }
    }
}
