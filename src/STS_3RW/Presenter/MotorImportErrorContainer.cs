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
        private readonly List<MotorImportError> errors = new List<MotorImportError>();

        public IList<MotorImportError> Errors => errors;

        public void Clear()
        {
            errors.Clear();
        }
    }
}
