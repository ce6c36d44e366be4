using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using STS_3RW.Data;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 01.00 a load had only its type; since then it carries its curve type: a predefined
    /// type's own (with its inertia factor), for a custom load "Custom" when it has a full curve
    /// and "Linear" otherwise.
    /// </summary>
    public class LoadTypeUpdateRule : SaveModelUpdateRule
    {
        public LoadTypeUpdateRule()
            : base("01.00")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var load = Section(file, nameof(ProjectFile.Load));
            if (load == null || Has(load, nameof(Load.CurveType)))
            {
                return false;
            }

            var loadType = GetString(load, nameof(Load.LoadType));
            var predefined = Load.PredefinedLoadTypes.FirstOrDefault(l => l.LoadType.ToString() == loadType);
            var hasCurve = load[nameof(Load.CurvePoints)] is JsonArray points && points.Count == Load.CurvePointCount;
            var curveType = predefined?.CurveType ?? (hasCurve ? LoadCurveType.Custom : LoadCurveType.Linear);
            load[nameof(Load.CurveType)] = curveType.ToString();
            if (predefined != null)
            {
                SetIfMissing(load, nameof(Load.InertiaFactor), predefined.InertiaFactor);
            }

            return true;
        }
    }

    /// <summary>
    /// Before 01.05 a custom motor's current curve was an array of currents over rated current
    /// from standstill on ("CurrentArray"); since then only its first value, the starting current
    /// factor Ia/In, is kept.
    /// </summary>
    public class CustomMotorCurrentArrayUpdateRule : SaveModelUpdateRule
    {
        private const string OldName = "CurrentArray";

        public CustomMotorCurrentArrayUpdateRule()
            : base("01.05")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            if (!(motor?[OldName] is JsonArray currents))
            {
                return false;
            }

            motor.Remove(OldName);
            if (currents.Count > 0 && currents[0] is JsonValue first && first.TryGetValue(out double startingCurrentFactor))
            {
                SetIfMissing(motor, nameof(Motor.StartingCurrentFactor), startingCurrentFactor);
            }

            return true;
        }
    }

    /// <summary>
    /// Since 01.09 catalogue motors are saved with the data of catalogue version 2: a catalogue
    /// motor the catalogue still has takes its current data, keeping the file's id and service
    /// factor.
    /// </summary>
    public class BeideMotorFromVersion2UpdateRule : SaveModelUpdateRule
    {
        private readonly ISiemensMotorRepository repository;

        public BeideMotorFromVersion2UpdateRule(ISiemensMotorRepository repository)
            : base("01.09")
        {
            this.repository = repository;
        }

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            var orderNo = GetString(motor, nameof(Motor.OrderNo));
            if (repository == null || string.IsNullOrWhiteSpace(orderNo) || GetBool(motor, nameof(Motor.IsCustom)))
            {
                return false;
            }

            var current = repository.GetByOrderNo(orderNo);
            if (current == null)
            {
                return false;
            }

            current.Metric = MetricOf(file);
            current.ServiceFactor = GetDouble(motor, nameof(Motor.ServiceFactor)) ?? current.ServiceFactor;
            var updated = JsonSerializer.SerializeToNode(current, ProjectFile.SerializerOptions).AsObject();
            updated[nameof(Motor.Id)] = motor[nameof(Motor.Id)]?.DeepClone();
            if (JsonNode.DeepEquals(motor, updated))
            {
                return false;
            }

            file[nameof(ProjectFile.Motor)] = updated;
            return true;
        }
    }

    /// <summary>
    /// Before 01.12 the efficiency class was free text ("IE 3", "ie-2"); since then it is written
    /// as the class name ("IE3").
    /// </summary>
    public class EfficiencyClassStringToEnumRule : SaveModelUpdateRule
    {
        public EfficiencyClassStringToEnumRule()
            : base("01.12")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            var text = GetString(motor, nameof(Motor.EfficiencyClass));
            if (text == null)
            {
                return false;
            }

            var name = new string(text.Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray()).ToUpperInvariant();
            if (name == text)
            {
                return false;
            }

            motor[nameof(Motor.EfficiencyClass)] = name;
            return true;
        }
    }

    /// <summary>
    /// Since 01.22 the catalogue no longer has the 1LE77 motors: a file with one gets the empty
    /// motor, so a current motor is chosen again.
    /// </summary>
    public class Remove1LE77MotorsRule : SaveModelUpdateRule
    {
        private const string RemovedSeries = "1LE77";

        public Remove1LE77MotorsRule()
            : base("01.22")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var motor = Section(file, nameof(ProjectFile.Motor));
            var orderNo = GetString(motor, nameof(Motor.OrderNo));
            if (orderNo == null || GetBool(motor, nameof(Motor.IsCustom)) || !orderNo.Trim().StartsWith(RemovedSeries, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            file[nameof(ProjectFile.Motor)] = JsonSerializer.SerializeToNode(Motor.EmptyMotor(MetricOf(file)), ProjectFile.SerializerOptions);
            return true;
        }
    }
}
