namespace STS_3RW.Model
{
    /// <summary>
    /// A template row that was not imported: the motor it names and why it was refused.
    /// </summary>
    public class MotorImportError
    {
        public MotorImportError(string motorName, string errorMessage)
        {
            MotorName = motorName;
            ErrorMessage = errorMessage;
        }

        public string MotorName { get; }

        public string ErrorMessage { get; }
    }
}
