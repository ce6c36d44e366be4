/*
 * Upgrade steps for saved project JSON. Each rule is keyed to the save version that brought in a
 * change, and each rewrites the Motor or Load section of the file in place. Apply returns false
 * where it finds nothing to change and true after it wrote something. Most rules work only on the
 * JSON. The catalogue rule also needs a motor repository: it looks up the order number and
 * rebuilds the whole motor section from the catalogue entry.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using STS_3RW.Data;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 01.00 a load had only its type; since then it carries its curve type.
    /// </summary>
    public class LoadTypeUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.00";

        public override bool Apply(JsonObject file)
        {
            var load = Section(file, nameof(ProjectFile.Load));
            // A load that already has CurveType is treated as upgraded, so it is left alone and
            // the rule returns false.
            if (load == null || load.ContainsKey(nameof(Load.CurveType)))
            {
                return false;
            }

            var loadType = GetString(load, nameof(Load.LoadType));
            // Compares the stored LoadType string with each predefined load's enum name. A custom
            // or unknown type gives null.
            var predefined = Load.PredefinedLoadTypes.FirstOrDefault(l => l.LoadType.ToString() == loadType);
            // Curve points count as a custom curve only when there are exactly
            // Load.CurvePointCount of them. A missing or wrongly sized array falls back to Linear.
            var hasCurve = load[nameof(Load.CurvePoints)] is JsonArray points && points.Count == Load.CurvePointCount;
            // A predefined load's curve type is chosen first, then Custom for a full point array,
            // then Linear. For example, an unknown load type with a full point array becomes
            // Custom.
            load[nameof(Load.CurveType)] = (predefined?.CurveType ?? (hasCurve ? LoadCurveType.Custom : LoadCurveType.Linear)).ToString();
            // Only predefined loads supply an inertia factor to add.
            if (predefined != null)
            {
                SetIfMissing(load, nameof(Load.InertiaFactor), predefined.InertiaFactor);
            }

            return true;
        }
    }

    /// <summary>
    /// Before 01.05 a custom motor had a current curve; since then only its first value, the
    /// starting current factor, is kept.
    /// </summary>
    public class CustomMotorCurrentArrayUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.05";

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            // Element 0 is used only when it is a JSON value readable as a double. A missing
            // section, a missing or empty array, or a non-numeric first element skips this step.
            if ((motor?["CurrentArray"] as JsonArray)?.FirstOrDefault() is JsonValue first && first.TryGetValue(out double startingCurrentFactor))
            {
                SetIfMissing(motor, nameof(Motor.StartingCurrentFactor), startingCurrentFactor);
            }

            // The array is removed whether or not a factor could be read. The rule's result is
            // whatever Remove reports.
            return Remove(motor, "CurrentArray");
        }
    }

    /// <summary>
    /// Since 01.09 catalogue motors take the data of catalogue version 2, keeping the file's id
    /// and service factor.
    /// </summary>
    public class BeideMotorFromVersion2UpdateRule : SaveModelUpdateRule
    {
        private readonly ISiemensMotorRepository repository;

        public BeideMotorFromVersion2UpdateRule(ISiemensMotorRepository repository)
        {
            this.repository = repository;
        }

        public override string SaveVersion => "01.09";

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            var orderNo = GetString(motor, nameof(Motor.OrderNo));
            // Custom motors and blank order numbers are never looked up. An order number the
            // repository returns nothing for leaves the file unchanged.
            var catalogueMotor = string.IsNullOrWhiteSpace(orderNo) || GetBool(motor, nameof(Motor.IsCustom)) ? null : repository.GetByOrderNo(orderNo);
            if (catalogueMotor == null)
            {
                return false;
            }

            // The catalogue object is changed before it is serialized: its metric comes from the
            // file, and the file's service factor replaces the catalogue's when present.
            catalogueMotor.Metric = MetricOf(file);
            catalogueMotor.ServiceFactor = GetDouble(motor, nameof(Motor.ServiceFactor)) ?? catalogueMotor.ServiceFactor;
            var updated = JsonSerializer.SerializeToNode(catalogueMotor, ProjectFile.SerializerOptions).AsObject();
            // The Id is cloned because a JsonNode can have only one parent, and the original still
            // belongs to the stored motor section.
            updated[nameof(Motor.Id)] = motor[nameof(Motor.Id)]?.DeepClone();
            // A stored section that already equals the rebuilt one counts as unchanged, so nothing
            // is replaced.
            if (JsonNode.DeepEquals(motor, updated))
            {
                return false;
            }

            file[nameof(ProjectFile.Motor)] = updated;
            return true;
        }
    }

    /// <summary>
    /// Before 01.12 the efficiency class was free text ("IE 3", "ie-2"); since then "IE3".
    /// </summary>
    public class EfficiencyClassStringToEnumRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.12";

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            var text = GetString(motor, nameof(Motor.EfficiencyClass));
            // Strips all whitespace and hyphens, then upper-cases. For example, "ie-2" becomes
            // "IE2". A null text stays null.
            var name = text == null ? null : new string(text.Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray()).ToUpperInvariant();
            // Equality means the text is already normalised; this includes the null case.
            if (name == text)
            {
                return false;
            }

            motor[nameof(Motor.EfficiencyClass)] = name;
            return true;
        }
    }

    /// <summary>
    /// Since 01.22 the catalogue has no 1LE77 motors: a file with one gets the empty motor.
    /// </summary>
    public class Remove1LE77MotorsRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.22";

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            var orderNo = GetString(motor, nameof(Motor.OrderNo));
            // The prefix test ignores case and surrounding spaces, so " 1le77…" matches. Custom
            // motors keep their data.
            if (orderNo == null || GetBool(motor, nameof(Motor.IsCustom)) || !orderNo.Trim().StartsWith("1LE77", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The replacement is an empty motor in the file's unit system. Nothing from the old
            // section is kept, not even its Id.
            file[nameof(ProjectFile.Motor)] = JsonSerializer.SerializeToNode(Motor.EmptyMotor(MetricOf(file)), ProjectFile.SerializerOptions);
            return true;
        }
    }
}
