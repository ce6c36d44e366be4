namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published before the UI language is changed, so subscribers can refresh texts they
    /// keep. The engine publishes it with both arguments null.
    /// </summary>
    public class SelectedLanguageChanged
    {
        public SelectedLanguageChanged(object sender, object args)
        {
            Sender = sender;
            Args = args;
        }

        public object Sender { get; }

        public object Args { get; }
    }
}
