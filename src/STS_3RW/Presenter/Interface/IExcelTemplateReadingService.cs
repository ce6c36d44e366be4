using System.Collections.Generic;

namespace STS_3RW.Presenter.Interface
{
    /// <summary>
    /// Supplied by the host: reads the first worksheet of an import template (.xlsx). The engine
    /// maps the columns itself, so the host only turns cells into text.
    /// </summary>
    public interface IExcelTemplateReadingService
    {
        /// <summary>
        /// One dictionary per data row, keyed by the text of the first row (the column names);
        /// empty cells may be left out or given as empty text.
        /// </summary>
        IList<IDictionary<string, string>> ReadRows(string filePath);
    }
}
