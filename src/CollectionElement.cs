using System.Collections.Generic;
using System.Linq;

namespace Ralranor.Engine
{
    /// <summary>
    /// A table of rows (e.g. motors, loads, soft starters) that the view fills by assigning Value;
    /// each row groups the display elements of one item. Selection is done through a separate
    /// element, so the rows only change through the view.
    /// </summary>
    public class CollectionElement<T> : InputElement<List<T>>
    {
        /// <summary>
        /// Accepts only a sequence of rows; anything else from a host is ignored and leaves the
        /// rows as they are, so Value never becomes null through input.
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
