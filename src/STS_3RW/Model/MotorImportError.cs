namespace STS_3RW.Model
{
    /// <summary>
    /// A template row that was not imported: the motor it names and why it was refused.
    /// </summary>
    public record MotorImportError(string MotorName, string ErrorMessage);
}
