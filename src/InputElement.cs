using System;

namespace Ralranor.Engine
{
    /// <summary>
    /// Generic input element whose property setters raise a change notice only when the new value
    /// differs, so bound views are not refreshed for no change.
    /// </summary>
    public class InputElement<T> : InputElementBase
    {
        private string unit;

        private string displayText;

        private T actualValue;

        private bool isVisible;

        private bool isEnabled;

        /// <summary>
        /// Kept out of JSON output; the builder always supplies a non-null no-op by default, and
        /// UpdateValue calls it without a null check.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        internal Action UpdateAction;

        /// <summary>
        /// A value for the unit. This will be shown behind the value field. It
        /// is currently used in the <see cref="NumericInputElement"/> and
        /// <see cref="TextInputElement"/>.
        /// </summary>
        public string Unit
        {
            get => unit;
            internal set
            {
                // Throws if a null unit is assigned, because Equals is called on the incoming
                // value.
                if (value.Equals(unit))
                {
                    return;
                }

                unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

        /// <summary>
        /// Disables the input element.
        /// </summary>
        /// <returns>The same input element</returns>
        public InputElement<T> Readonly()
        {
            isEnabled = false;
            return this;
        }

        /// <summary>
        /// The text displayed for the input element.
        /// </summary>
        public string DisplayText
        {
            get => displayText;
            internal set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a change
                // and raises a notice.
                if (value.Equals(displayText, StringComparison.Ordinal))
                {
                    return;
                }

                displayText = value;
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public T Value
        {
            get => actualValue;
            internal set
            {
                // A null value never matches here, so assigning null always raises a notice, even
                // when the value is already null.
                if (value != null && value.Equals(actualValue))
                {
                    return;
                }

                actualValue = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Defines the visibility of the UI element.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            internal set
            {
                if (value == isVisible)
                {
                    return;
                }

                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// Defines whether the UI element is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            internal set
            {
                if (value == isEnabled)
                {
                    return;
                }

                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Takes an untyped value, for example from a view, and converts it to T. Unlike the Value
        /// setter, this raises no change notice and always invokes UpdateAction afterwards.
        /// </summary>
        public override void UpdateValue(object value)
        {
            if (value is T v)
            {
                actualValue = v;
            }
            else
            {
                try
                {
                    // For example "3.5" becomes 3.5 when T is double under the current culture. A
                    // FormatException or OverflowException from Convert.ChangeType is not caught
                    // and passes to the caller.
                    actualValue = (T)Convert.ChangeType(value, typeof(T));
                }
                catch (InvalidCastException)
                {
                    // Only an InvalidCastException resets the value to default(T), for example 0
                    // for double.
                    actualValue = default;
                }
            }

            UpdateAction();
        }
    }
}
