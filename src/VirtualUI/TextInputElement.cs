namespace Ralranor.Engine.VirtualUI;

public class TextInputElement : InputElement<string> {
    /// <summary>
    /// Disables the text input element.
    /// </summary>
    public TextInputElement Disabled() {
        // Returns this so the call can be chained after creation.
        IsEnabled = false;
        return this;
    }
}
