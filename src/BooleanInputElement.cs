namespace Ralranor.Engine
{
    /// <summary>
    /// A check box or button: a host click or tick arrives through UpdateValue (true, false or
    /// their texts); forms use Value false to mark themselves open (see BaseFormVirtual.Run).
    /// </summary>
    public class BooleanInputElement : InputElement<bool>
    {
    }
}
