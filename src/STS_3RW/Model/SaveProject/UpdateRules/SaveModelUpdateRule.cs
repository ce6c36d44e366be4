using System;
using System.Text.Json.Nodes;
using STS_3RW.Helpers;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// One change of the project file form, made in <see cref="SaveVersion"/>: opening an older
    /// file applies the rule to its JSON, after the rules of the versions before.
    /// </summary>
    public abstract class SaveModelUpdateRule
    {
        /// <summary>"major.minor", e.g. "01.07".</summary>
        public abstract string SaveVersion { get; }

        /// <summary>The line of the update notice when the rule changed a file.</summary>
        public string Notice => LocalizationHelper.GetString("UpdateNotice_" + GetType().Name);

        /// <summary>
        /// Changes the file's JSON as the rule's name says; true when something changed.
        /// </summary>
        public abstract bool Apply(JsonObject file);

        /// <summary>
        /// Compares save versions part by part as numbers ("01.9" &lt; "01.10"); a file without a
        /// version is older than every rule.
        /// </summary>
        public static int CompareVersions(string first, string second)
        {
            return ParseVersion(first).CompareTo(ParseVersion(second));
        }

        protected static JsonObject Section(JsonObject parent, string name)
        {
            return parent?[name] as JsonObject;
        }

        protected static JsonObject Functions(JsonObject file)
        {
            return Section(file, nameof(ProjectFile.AdditionalFunctions));
        }

        /// <summary>Null when missing or not a number.</summary>
        protected static double? GetDouble(JsonObject parent, string name)
        {
            return parent?[name] is JsonValue value && value.TryGetValue(out double number) ? number : null;
        }

        /// <summary>False when missing or not a flag.</summary>
        protected static bool GetBool(JsonObject parent, string name)
        {
            return parent?[name] is JsonValue value && value.TryGetValue(out bool flag) && flag;
        }

        protected static string GetString(JsonObject parent, string name)
        {
            return parent?[name] is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        /// <summary>True when the property was there.</summary>
        protected static bool Remove(JsonObject parent, string name)
        {
            return parent != null && parent.Remove(name);
        }

        /// <summary>Sets the property when the object lacks it; true when it was set.</summary>
        protected static bool SetIfMissing(JsonObject parent, string name, JsonNode value)
        {
            if (parent == null || parent.ContainsKey(name))
            {
                return false;
            }

            parent[name] = value;
            return true;
        }

        /// <summary>
        /// Moves a property to a new name, possibly in another object; a value already under the
        /// new name wins. True when the old property was there.
        /// </summary>
        protected static bool Move(JsonObject from, string oldName, JsonObject to, string newName)
        {
            if (from == null || !from.TryGetPropertyValue(oldName, out var value))
            {
                return false;
            }

            from.Remove(oldName);
            SetIfMissing(to, newName, value);
            return true;
        }

        /// <summary>
        /// Moves the file's fields named as the section type's properties into the section.
        /// </summary>
        protected static bool MoveIntoSection(JsonObject file, string sectionName, Type sectionType)
        {
            SetIfMissing(file, sectionName, new JsonObject());
            var section = Section(file, sectionName);
            var moved = false;
            foreach (var property in sectionType.GetProperties())
            {
                moved |= Move(file, property.Name, section, property.Name);
            }

            return moved;
        }

        /// <summary>
        /// Converts a number in a section of the file; rounded, so 308.15 K gives 35 °C and not
        /// 34.99999999999997 °C.
        /// </summary>
        protected static bool ConvertNumber(JsonObject file, string sectionName, string name, Func<double, double> convert)
        {
            var section = Section(file, sectionName);
            var value = GetDouble(section, name);
            if (value == null)
            {
                return false;
            }

            section[name] = Math.Round(convert(value.Value), 6);
            return true;
        }

        /// <summary>The unit system the file names; SI when it names none.</summary>
        protected static MetricSystem MetricOf(JsonObject file)
        {
            return Enum.TryParse(GetString(file, nameof(ProjectFile.Metric)), out MetricSystem metric) ? metric : MetricSystem.SI;
        }

        private static Version ParseVersion(string version)
        {
            return Version.Parse(string.IsNullOrWhiteSpace(version) ? "00.00" : version);
        }
    }
}
