namespace Ralranor.Engine.VirtualUI
{
    /// <summary>
    /// Items and controls both register through this one entry point.
    /// </summary>
    public interface IInputElementRegistry
    {
        /// <summary>
        /// InputElement를 등록 (Item, Control).
        /// </summary>
        void RegisterInputElement(InputElementBase element);
    }

}
