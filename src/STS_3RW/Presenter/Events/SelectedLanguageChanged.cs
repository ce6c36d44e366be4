namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published before the UI language is changed, so subscribers can refresh texts they keep.
    /// The engine passes null for both.
    /// </summary>
    public record SelectedLanguageChanged(object Sender, object Args);
}
