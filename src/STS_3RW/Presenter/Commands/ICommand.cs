namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// A use case run through IApplicationController.Execute with its data object; registered in
    /// the dependency container under ICommand of its data type.
    /// </summary>
    public interface ICommand<TCommandData>
    {
        void Execute(TCommandData data);
    }
}
