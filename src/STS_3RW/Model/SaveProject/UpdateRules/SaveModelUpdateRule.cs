using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using STS_3RW.Helpers;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// One change of the project file form. A rule carries the save version it came with; a file
    /// saved before that version is in the older form, so opening it applies the rule, which
    /// changes the file's JSON into the form of its version. Rules run in ascending version order,
    /// each seeing the form the rules before it left.
    /// </summary>
    public abstract class SaveModelUpdateRule
    {
        /// <summary>The version of files without a SaveVersion: older than every rule.</summary>
        public const string OldestSaveVersion = "00.00";

        protected SaveModelUpdateRule(string saveVersion)
        {
            ArgumentHelper.IsArgumentNull(saveVersion);
            SaveVersion = saveVersion;
        }

        /// <summary>The save version the rule came with ("major.minor").</summary>
        public string SaveVersion { get; }

        /// <summary>
        /// The line the update notice shows when the rule changed a file.
        /// </summary>
        public string Notice => LocalizationHelper.GetString("UpdateNotice_" + GetType().Name);

        /// <summary>
        /// True when a file of the given save version was written before this rule.
        /// </summary>
        public bool AppliesTo(string fileSaveVersion)
        {
            return CompareVersions(fileSaveVersion, SaveVersion) < 0;
        }

        /// <summary>
        /// Changes the file's JSON as the rule's name says; returns true when something changed.
        /// </summary>
        public abstract bool Apply(JsonObject file);

        /// <summary>
        /// Compares two save versions part by part as numbers ("01.9" &lt; "01.10"); a missing or
        /// blank version counts as <see cref="OldestSaveVersion"/>. Throws FormatException for a
        /// version that is not dot-separated numbers.
        /// </summary>
        public static int CompareVersions(string first, string second)
        {
            var a = ParseVersion(first);
            var b = ParseVersion(second);
            for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                var x = i < a.Length ? a[i] : 0;
                var y = i < b.Length ? b[i] : 0;
                if (x != y)
                {
                    return x.CompareTo(y);
                }
            }

            return 0;
        }

        /// <summary>The child object of that name, or null.</summary>
        protected static JsonObject Section(JsonObject parent, string name)
        {
            return parent?[name] as JsonObject;
        }

        /// <summary>The child object of that name, added when missing.</summary>
        protected static JsonObject EnsureSection(JsonObject parent, string name)
        {
            if (parent[name] is JsonObject section)
            {
                return section;
            }

            section = new JsonObject();
            parent[name] = section;
            return section;
        }

        /// <summary>The number of that name, or null when missing or not a number.</summary>
        protected static double? GetDouble(JsonObject parent, string name)
        {
            return parent?[name] is JsonValue value && value.TryGetValue(out double number) ? number : null;
        }

        /// <summary>The flag of that name; false when missing or not a flag.</summary>
        protected static bool GetBool(JsonObject parent, string name)
        {
            return parent?[name] is JsonValue value && value.TryGetValue(out bool flag) && flag;
        }

        /// <summary>The text of that name, or null when missing or not a text.</summary>
        protected static string GetString(JsonObject parent, string name)
        {
            return parent?[name] is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        /// <summary>True when the object has a property of that name (also a JSON null).</summary>
        protected static bool Has(JsonObject parent, string name)
        {
            return parent != null && parent.ContainsKey(name);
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
        /// Moves a property to a new name, possibly in another object; an existing value under the
        /// new name wins. True when the old property was there.
        /// </summary>
        protected static bool Move(JsonObject from, string oldName, JsonObject to, string newName)
        {
            if (from == null || !from.ContainsKey(oldName))
            {
                return false;
            }

            var value = from[oldName];
            from.Remove(oldName);
            if (!to.ContainsKey(newName))
            {
                to[newName] = value;
            }

            return true;
        }

        /// <summary>The unit system the file names; SI when it names none.</summary>
        protected static MetricSystem MetricOf(JsonObject file)
        {
            var text = GetString(file, nameof(ProjectFile.Metric));
            return text != null && Enum.TryParse(text, out MetricSystem metric) ? metric : MetricSystem.SI;
        }

        private static int[] ParseVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                version = OldestSaveVersion;
            }

            return version.Trim().Split('.').Select(p => int.Parse(p, NumberStyles.None, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
