using System.Collections.Generic;
using STS_3RW.Model;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Keeps the refused rows of the last motor template import until the next import clears them.
    /// </summary>
    public class MotorImportErrorContainer : IMotorImportErrorContainer
    {
        public IList<MotorImportError> Errors { get; } = new List<MotorImportError>();

        public void Clear()
        {
            Errors.Clear();
        }
    }
}
