using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using STS_3RW.Data;
using STS_3RW.Model.Application;

namespace STS_3RW.Model.SaveProject.UpdateRules
{
    /// <summary>
    /// Before 00.98 a file said "IsMetric": true/false; since then it names its unit system.
    /// </summary>
    public class MetricSystemLogicChangeUpdateRule : SaveModelUpdateRule
    {
        private const string OldName = "IsMetric";

        public MetricSystemLogicChangeUpdateRule()
            : base("00.98")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var metric = !Has(file, OldName) || GetBool(file, OldName) ? MetricSystem.SI : MetricSystem.ASMS;
            var removed = file.Remove(OldName);
            return SetIfMissing(file, nameof(ProjectFile.Metric), metric.ToString()) | removed;
        }
    }

    /// <summary>
    /// Before 01.01 the calculation parameters were fields of the file itself; since then they
    /// are in its Parameters section.
    /// </summary>
    public class CalculationModelRefactorUpdateRule : SaveModelUpdateRule
    {
        public CalculationModelRefactorUpdateRule()
            : base("01.01")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var parameters = EnsureSection(file, nameof(ProjectFile.Parameters));
            var moved = false;
            foreach (var name in typeof(ProjectParameters).GetProperties().Select(p => p.Name))
            {
                moved |= Move(file, name, parameters, name);
            }

            return moved;
        }
    }

    /// <summary>
    /// Before 01.11 the chosen starter ("SelectedSoftStarter") and its options were fields of the
    /// file itself; since then they are in its Selection section.
    /// </summary>
    public class SelectionUpdateRule : SaveModelUpdateRule
    {
        public SelectionUpdateRule()
            : base("01.11")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var selection = EnsureSection(file, nameof(ProjectFile.Selection));
            var moved = Move(file, "SelectedSoftStarter", selection, nameof(ProjectSelection.SelectedStarterId));
            moved |= Move(file, nameof(ProjectSelection.ControlSupplyVoltage), selection, nameof(ProjectSelection.ControlSupplyVoltage));
            moved |= Move(file, nameof(ProjectSelection.TerminalType), selection, nameof(ProjectSelection.TerminalType));
            moved |= Move(file, nameof(ProjectSelection.MainSupplyVoltage), selection, nameof(ProjectSelection.MainSupplyVoltage));
            return moved;
        }
    }

    /// <summary>
    /// Since 01.13 the starter catalogue is restructured: a chosen starter it no longer has is
    /// cleared together with its options.
    /// </summary>
    public class SoftStarterRefactorUpdateRule : SaveModelUpdateRule
    {
        private readonly ISoftStarterRepository repository;

        public SoftStarterRefactorUpdateRule(ISoftStarterRepository repository)
            : base("01.13")
        {
            this.repository = repository;
        }

        public override bool Apply(JsonObject file)
        {
            var selection = Section(file, nameof(ProjectFile.Selection));
            var starterId = GetString(selection, nameof(ProjectSelection.SelectedStarterId));
            if (string.IsNullOrEmpty(starterId) || repository == null || repository.GetByModel(starterId) != null)
            {
                return false;
            }

            selection[nameof(ProjectSelection.SelectedStarterId)] = null;
            selection[nameof(ProjectSelection.ControlSupplyVoltage)] = null;
            selection[nameof(ProjectSelection.TerminalType)] = null;
            selection[nameof(ProjectSelection.MainSupplyVoltage)] = null;
            return true;
        }
    }

    /// <summary>
    /// Since 01.16 the report header is saved with every field; a missing header or field takes
    /// the built-in default of the file's unit system.
    /// </summary>
    public class ReportHeaderDataUpdateRule : SaveModelUpdateRule
    {
        public ReportHeaderDataUpdateRule()
            : base("01.16")
        {
        }

        public override bool Apply(JsonObject file)
        {
            var defaults = JsonSerializer.SerializeToNode(ApplicationDefaults.BuiltIn(MetricOf(file)).ReportHeaderData, ProjectFile.SerializerOptions).AsObject();
            var header = Section(file, nameof(ProjectFile.ReportHeaderData));
            if (header == null)
            {
                file[nameof(ProjectFile.ReportHeaderData)] = defaults;
                return true;
            }

            var changed = false;
            foreach (var field in defaults)
            {
                changed |= SetIfMissing(header, field.Key, field.Value?.DeepClone());
            }

            return changed;
        }
    }
}
