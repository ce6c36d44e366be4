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
        public override string SaveVersion => "00.98";

        public override bool Apply(JsonObject file)
        {
            var metric = !file.ContainsKey("IsMetric") || GetBool(file, "IsMetric") ? MetricSystem.SI : MetricSystem.ASMS;
            var removed = file.Remove("IsMetric");
            return SetIfMissing(file, nameof(ProjectFile.Metric), metric.ToString()) | removed;
        }
    }

    /// <summary>
    /// Before 01.01 the calculation parameters were fields of the file itself.
    /// </summary>
    public class CalculationModelRefactorUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.01";

        public override bool Apply(JsonObject file)
        {
            return MoveIntoSection(file, nameof(ProjectFile.Parameters), typeof(ProjectParameters));
        }
    }

    /// <summary>
    /// Before 01.11 the chosen starter and its options were fields of the file itself.
    /// </summary>
    public class SelectionUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.11";

        public override bool Apply(JsonObject file)
        {
            Move(file, "SelectedSoftStarter", file, nameof(ProjectSelection.SelectedStarterId));
            return MoveIntoSection(file, nameof(ProjectFile.Selection), typeof(ProjectSelection));
        }
    }

    /// <summary>
    /// Since 01.13 a chosen starter the catalogue no longer has is cleared with its options.
    /// </summary>
    public class SoftStarterRefactorUpdateRule : SaveModelUpdateRule
    {
        private readonly ISoftStarterRepository repository;

        public SoftStarterRefactorUpdateRule(ISoftStarterRepository repository)
        {
            this.repository = repository;
        }

        public override string SaveVersion => "01.13";

        public override bool Apply(JsonObject file)
        {
            var selection = Section(file, nameof(ProjectFile.Selection));
            var starterId = GetString(selection, nameof(ProjectSelection.SelectedStarterId));
            if (string.IsNullOrEmpty(starterId) || repository.GetByModel(starterId) != null)
            {
                return false;
            }

            foreach (var property in typeof(ProjectSelection).GetProperties())
            {
                selection[property.Name] = null;
            }

            return true;
        }
    }

    /// <summary>
    /// Since 01.16 the report header is saved with every field; missing ones take the defaults.
    /// </summary>
    public class ReportHeaderDataUpdateRule : SaveModelUpdateRule
    {
        public override string SaveVersion => "01.16";

        public override bool Apply(JsonObject file)
        {
            var defaults = JsonSerializer.SerializeToNode(ApplicationDefaults.BuiltIn(MetricOf(file)).ReportHeaderData, ProjectFile.SerializerOptions).AsObject();
            SetIfMissing(file, nameof(ProjectFile.ReportHeaderData), new JsonObject());
            var header = Section(file, nameof(ProjectFile.ReportHeaderData));
            var changed = false;
            foreach (var field in defaults)
            {
                changed |= SetIfMissing(header, field.Key, field.Value?.DeepClone());
            }

            return changed;
        }
    }
}
