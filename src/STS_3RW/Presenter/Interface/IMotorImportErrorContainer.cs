using System.Collections.Generic;
using STS_3RW.Model;

namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Rows of the last motor template import that were not added.
    /// </summary>
    public interface IMotorImportErrorContainer
    {
        IList<MotorImportError> Errors { get; }

        void Clear();
    }
}
