namespace STS_3RW.Presenter.Interface
{
    /// <summary>A presenter whose state save, report and state commands read through a visitor.</summary>
    public interface IVisitablePresenter
    {
        void Accept(IPresenterVisitor visitor);
    }

    public interface IPresenterVisitor
    {
        void Visit(DataTabPresenter presenter);

        void Visit(GraphTabPresenter presenter);

        void Visit(SelectionTabPresenter presenter);

        void Visit(ReportTabPresenter presenter);

        void Visit(DataQualityPresenter presenter);
    }
}
