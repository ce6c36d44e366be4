namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// A presenter whose state is read by save, report and state commands through a visitor.
    /// </summary>
    public interface IVisitablePresenter
    {
        void Accept(IPresenterVisitor visitor);
    }

    /// <summary>
    /// Reads the state of each kind of visitable presenter (for saving or reporting).
    /// </summary>
    public interface IPresenterVisitor
    {
        void Visit(DataTabPresenter presenter);

        void Visit(GraphTabPresenter presenter);

        void Visit(SelectionTabPresenter presenter);

        void Visit(ReportTabPresenter presenter);

        void Visit(DataQualityPresenter presenter);
    }
}
