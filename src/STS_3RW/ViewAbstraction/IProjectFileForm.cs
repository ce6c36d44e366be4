using System;
using System.Collections.Generic;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// The project-file part of the main form: opening files, the unit-system question and the
    /// notice shown after an older file was updated.
    /// </summary>
    public interface IProjectFileForm
    {
        /// <summary>A blank path does nothing.</summary>
        void OpenProjectFile(string filePath);

        /// <summary>Asks whether the unit system may change; okAction runs only on yes.</summary>
        void IsMetricSystemChangeOk(Action okAction);

        string ActiveMetricSystem { get; set; }

        void ShowUpdateNotice(IEnumerable<string> messages);
    }
}
