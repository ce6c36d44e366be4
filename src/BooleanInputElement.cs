namespace Ralranor.Engine
{
    /// <summary>
    /// A check box or button. A host click or tick arrives through UpdateValue (true, false or
    /// their texts), which stores the value and runs the update action; forms use Value false to
    /// mark themselves open (see BaseFormVirtual.Run). All behaviour comes from InputElement.
    /// </summary>
    public class BooleanInputElement : InputElement<bool>
    {
    }
}
