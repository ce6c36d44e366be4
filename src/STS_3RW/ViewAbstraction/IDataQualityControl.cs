using STS_3RW.Presenter;

namespace STS_3RW.ViewAbstraction
{
    /// <summary>The data-quality panel.</summary>
    public interface IDataQualityControl
    {
        DataQualityPresenter Presenter { get; set; }

        int DataQualityPercentage { get; set; }

        /// <summary>
        /// Four messages in the order total, motor, load, moment of inertia. Each: a heading line
        /// ending in "&lt;percent&gt; %", a blank line, the summary lines, and optionally a blank
        /// line, a caption line and the tips (one per line, prefixed with two tabs and a dash).
        /// </summary>
        void SetInfoMessage(string[] qualityMessage);
    }
}
