using STS_3RW.Presenter.Interface;

namespace Ralranor.Engine
{
    /// <summary>
    /// data container of an input element
    /// </summary>
    internal class ImportMotorErrorElement
    {
        /// <summary>
        /// The name of the motor that the import error refers to.
        /// </summary>
        public InputElement<string> MotorName { get; set; }

        public InputElement<string> ErrorMessage { get; set; }
    }
}
