using System.Collections.Generic;

namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: reads the first worksheet of an import template (.xlsx) as text.
    /// </summary>
    public interface IExcelTemplateReadingService
    {
        /// <summary>
        /// One dictionary per data row, keyed by the column names of the first row.
        /// </summary>
        IList<IDictionary<string, string>> ReadRows(string filePath);
    }
}
