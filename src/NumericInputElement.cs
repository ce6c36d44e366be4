using System;
using System.Text.Json.Serialization;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine
{
    /// <summary>
    /// A numeric field that holds its value as a string. The minimum and maximum limits are stored
    /// here but not applied to Value.
    /// </summary>
    public class NumericInputElement : InputElement<string>
    {
        private double minimumValue;

        private double maximumValue;

        private int allowedDecimalDigits;

        private bool isDecimalDigitsDynamic;

        /// <summary>
        /// The minimum value this input element will accept. This should be always be ignored if it not an input element for
        /// number values.
        /// </summary>
        public double MinimumValue
        {
            get
            {
                return minimumValue;
            }

            internal set
            {
                // Exact double comparison. For NaN, Equals returns true, so setting NaN twice
                // raises only one notice.
                if (value.Equals(minimumValue))
                {
                    return;
                }

                minimumValue = value;
                OnPropertyChanged(nameof(MinimumValue));
            }
        }

        /// <summary>
        /// The maximum value this input element will accept. This should be always be ignored if it not an input element for
        /// number values.
        /// </summary>
        public double MaximumValue
        {
            get
            {
                return maximumValue;
            }

            internal set
            {
                if (value.Equals(maximumValue))
                {
                    return;
                }

                maximumValue = value;
                OnPropertyChanged(nameof(MaximumValue));
            }
        }

        public int AllowedDecimalDigits
        {
            get => allowedDecimalDigits;
            // Unlike the limit setters, this one raises a notice even when the value has not
            // changed.
            set
            {
                allowedDecimalDigits = value;
                OnPropertyChanged(nameof(AllowedDecimalDigits));
            }
        }

        public bool IsDecimalDigitsDynamic
        {
            get => isDecimalDigitsDynamic;
            set
            {
                isDecimalDigitsDynamic = value;
                OnPropertyChanged(nameof(IsDecimalDigitsDynamic));
            }
        }

        /// <summary>
        /// The calculator is kept out of JSON output along with its property, so it is lost when
        /// the element is serialized.
        /// </summary>
        [JsonIgnore]
        private DecimalScaleNumberCalculator calculateAllowedDecimalDigits;

        [JsonIgnore]
        public DecimalScaleNumberCalculator CalculateAllowedDecimalDigits
        {
            get => calculateAllowedDecimalDigits;
            set
            {
                calculateAllowedDecimalDigits = value;
                OnPropertyChanged(nameof(CalculateAllowedDecimalDigits));
            }
        }
    }
}
