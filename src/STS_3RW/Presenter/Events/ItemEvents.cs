namespace STS_3RW.Presenter.Events
{
    /// <summary>A custom motor or load was deleted from its repository.</summary>
    public record ItemDeleted<T>(T Item);

    /// <summary>A custom motor or load was changed in its repository.</summary>
    public record ItemUpdated<T>(T Item);
}
