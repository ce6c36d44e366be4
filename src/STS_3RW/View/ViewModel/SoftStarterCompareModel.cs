/*
 * Builds the rows of one soft starter for a comparison table, with temperature and altitude in the
 * chosen unit system. The constructor copies Model and ArticleNumber from the starter and calls
 * BuildProperties once, so later changes to the starter are not reflected. BuildProperties lists
 * 19 fixed rows, then one row per entry of AdditionalFunctions.OptionNames. Each row passes
 * through Row, which localizes the name id and turns a null value into an empty string. Shown,
 * Range, YesNo, List and Describe turn numbers, flags, name arrays and enum names into display
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;

namespace STS_3RW.View.ViewModel
{
    /// <summary>
    /// One starter for the host's comparison table. Every starter gives the same rows in the same
    /// order, so several starters line up side by side.
    /// </summary>
    public class SoftStarterCompareModel
    {
        /// <summary>
        /// The starter is dereferenced at once, so it must not be null. The metric is only used for
        /// the temperature and altitude rows.
        /// </summary>
        public SoftStarterCompareModel(SoftStarter starter, MetricSystem metric)
        {
            this.Model = starter.Model;
            this.ArticleNumber = starter.ArticleNumber;
            this.Properties = BuildProperties(starter, metric);
        }

        public string Model { get; }

        public string ArticleNumber { get; }

        public IList<KeyValuePair<string, string>> Properties { get; }

        /// <summary>
        /// The row order is what aligns several starters side by side, so inserting or moving a row
        /// must be done here for every starter alike.
        /// </summary>
        private static IList<KeyValuePair<string, string>> BuildProperties(SoftStarter starter, MetricSystem metric)
        {
            // Starting voltages are stored as fractions and shown times 100, so 0.3 and 0.8 become
            // "30 - 80 %". A starter without current limiting shows the localized "no" instead of
            // a limit. A starter whose overload class does not apply shows "-". Communication
            // module names are shown as they are stored.
            var rows = new List<KeyValuePair<string, string>>
            {
                Row("Compare_Family_Description", starter.Family),
                Row("RatedCurrent_Description", starter.RatedCurrent.ToDisplayString(1) + " A"),
                Row("Compare_MinCurrent_Description", starter.MinCurrent.ToDisplayString(1) + " A"),
                Row("Compare_VoltageRange_Description", Range(starter.MinVoltage, starter.MaxVoltage, " V")),
                Row("Compare_StartingVoltageRange_Description", Range(starter.MinStartingVoltage * 100, starter.MaxStartingVoltage * 100, " %")),
                Row("Compare_MaxRampTime_Description", starter.MaxRampTime.ToDisplayString(0) + " s"),
                Row("Compare_CurrentLimiting_Description", starter.HasCurrentLimiting ? starter.MaxCurrentLimit.ToDisplayString(1) + " x Ie" : YesNo(false)),
                Row("Compare_MaxTemperature_Description", Shown(starter.MaxTemperature, Quantity.Temperature, metric)),
                Row("Compare_MaxAltitude_Description", Shown(starter.MaxAltitude, Quantity.Altitude, metric)),
                Row("SelectionTab_OLType_Description", starter.IsOverloadClassApplicable ? starter.OverloadClass : "-"),
                Row("Compare_ITNetwork_Description", YesNo(starter.SupportsITNetwork)),
                Row("Compare_FailSafe_Description", YesNo(starter.IsFailSafe)),
                Row("Compare_AdditionalFan_Description", YesNo(starter.HasAdditionalFan)),
                Row("Compare_InsideDelta_Description", YesNo(starter.IsInsideDelta)),
                Row("Compare_Rba_Description", YesNo(starter.HasRba)),
                Row("AdditionalForm_groupBoxStoppingMode_Description", List(starter.StoppingModes, name => Describe<StoppingMode>(name))),
                Row("AdditionalForm_CommunicationModule_Description", List(starter.CommunicationModules, name => name)),
                Row("AdditionalForm_SafetyLevel_Description", List(starter.SafetyLevels, name => Describe<SafetyLevel>(name))),
                Row("AdditionalForm_groupBoxHMIType_Description", List(starter.HMITypes, name => Describe<HMIType>(name)))
            };

            // One row per option, so missing functions show as "no".
            rows.AddRange(AdditionalFunctions.OptionNames.Select(name =>
                Row(AdditionalFunctions.TextId(name), YesNo(starter.Functions != null && starter.Functions.Contains(name)))));

            return rows;
        }

        /// <summary>
        /// Converts the stored value with UnitConverter.ToDisplay into the given unit system,
        /// formats it with the argument 0, and appends the matching unit after a space.
        /// </summary>
        private static string Shown(double value, Quantity quantity, MetricSystem metric)
        {
            return UnitConverter.ToDisplay(value, quantity, metric).ToDisplayString(0) + " " + UnitConverter.Unit(quantity, metric);
        }

        /// <summary>
        /// The name is localized when the row is built, so a later language change is not reflected
        /// in an existing model.
        /// </summary>
        private static KeyValuePair<string, string> Row(string nameId, string value)
        {
            return new KeyValuePair<string, string>(LocalizationHelper.GetString(nameId), value ?? string.Empty);
        }

        private static string Range(double min, double max, string unit)
        {
            // The unit is appended without a separator, so callers pass it with its leading space,
            // as in " V".
            return min.ToDisplayString(0) + " - " + max.ToDisplayString(0) + unit;
        }

        private static string YesNo(bool value)
        {
            return LocalizationHelper.GetString(value ? "Yes_Description" : "No_Description");
        }

        private static string List(string[] values, System.Func<string, string> text)
        {
            // A null or empty array gives "-". Otherwise each name is mapped through text and
            // joined with ", ", so ["A", "B"] gives "A, B".
            return values == null || values.Length == 0 ? "-" : string.Join(", ", values.Select(text));
        }

        // The name itself when it is no member of the enum.
        private static string Describe<TEnum>(string name) where TEnum : struct, System.Enum
        {
            // The enum match is case-sensitive. A name that does not match exactly is shown
            // unchanged rather than localized.
            return System.Enum.TryParse(name, out TEnum value) ? LocalizationHelper.GetDescription(value) : name;
        }
    }
}
