using System.Collections.Generic;
using System.Linq;

namespace Ralranor.Engine
{
    /// <summary>
    /// A table of rows (e.g. motors, loads, soft starters) that the view fills by assigning Value;
    /// each row groups the display elements of one item.
    /// </summary>
    public class CollectionElement<T> : InputElement<List<T>>
    {
        /// <summary>
        /// The view produces the rows, so anything but a sequence of rows from the host is ignored.
        /// </summary>
        public override void UpdateValue(object value)
        {
            if (value is IEnumerable<T> rows)
            {
                Value = rows.ToList();
                UpdateAction?.Invoke();
            }
        }
    }
}
