/*
 * Drives the application defaults form through its registered input elements, found by id, on a
 * fresh StsEngineSetting over an in-memory JSON storage, then checks what the settings return for
 * each unit system. OpenForm fixes the order: build the form and presenter, register the elements,
 * then execute the open command, after which a false save button marks the form as open. Saving
 * keeps voltage and load per unit system, cancelling stores nothing, and the reset buttons bring
 * back ApplicationDefaults.BuiltIn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Ralranor.Engine.VirtualUI;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using Xunit;

namespace Ralranor.Engine.Tests
{
    /// <summary>Tests of the defaults form, driven through its elements as the host does.</summary>
    [Collection(ReportAndDefaultsCollection.Name)]
    public class DefaultsTests
    {
        /// <summary>
        /// Ids of the predefined linear and pump loads, in the form the load type element takes as
        /// values.
        /// </summary>
        private static readonly string LinearLoadId = LoadId(LoadType.Linear);
        private static readonly string PumpLoadId = LoadId(LoadType.Pump);

        /// <summary>
        /// Cases: SI saves 415 over a built-in 400 while ASMS keeps 460; ASMS saves 480 over 460
        /// while SI keeps 400.
        /// </summary>
        [Theory]
        [InlineData(MetricSystem.SI, "415", "400", 460d)]
        [InlineData(MetricSystem.ASMS, "480", "460", 400d)]
        public void SavedVoltageAndLoadAreStoredForThatUnitSystemOnly(MetricSystem metric, string voltage, string builtInVoltage, double otherSystemVoltage)
        {
            OpenForm(out var settings, out var elements, out _);
            var suffix = metric == MetricSystem.SI ? ".SI" : ".ASMS";
            // Before any change, the element shows the built-in voltage for that unit system.
            Assert.Equal(builtInVoltage, ((InputElement<string>)elements["DataDefaults.Supply.VoltageElement" + suffix]).Value);

            // The metric-system element takes true for SI and false for ASMS.
            elements["DataDefaults.MetricSystem"].UpdateValue(metric == MetricSystem.SI);
            elements["DataDefaults.Supply.VoltageElement" + suffix].UpdateValue(voltage);
            elements["DataDefaults.Load.LoadTypeElement"].UpdateValue(PumpLoadId);
            elements["ReportTabDefaults.AuthorName"].UpdateValue("Ann");
            // Pressing save is modelled as setting the save button element to true.
            elements["ApplicationDefaultsForm.SaveButton"].UpdateValue(true);

            var saved = settings.GetUserDefaults(metric);
            var other = settings.GetUserDefaults(metric == MetricSystem.SI ? MetricSystem.ASMS : MetricSystem.SI);
            Assert.Equal(double.Parse(voltage), saved.Supply.GetScaledValue(s => s.Voltage), 6);
            Assert.Equal(PumpLoadId, saved.LoadId);
            Assert.Equal(otherSystemVoltage, other.Supply.GetScaledValue(s => s.Voltage), 6);
            Assert.Equal(LinearLoadId, other.LoadId);
            // The author name appears in both unit systems' defaults, unlike the voltage and the
            // load.
            Assert.Equal(new[] { "Ann", "Ann" }, new[] { saved.ReportHeaderData.AuthorName, other.ReportHeaderData.AuthorName });
        }

        [Fact]
        public void CancelStoresNothing()
        {
            OpenForm(out var settings, out var elements, out var storage);

            elements["DataDefaults.Supply.VoltageElement.SI"].UpdateValue("690");
            elements["DataDefaults.Motor.AutoSelectionViaRatedCurrent"].UpdateValue(true);
            elements["ApplicationDefaultsForm.CancelButton"].UpdateValue(true);

            // No key starting with "Defaults" reaches the storage, and the SI voltage stays 400.
            Assert.DoesNotContain(storage.Keys, k => k.StartsWith("Defaults"));
            Assert.Equal(400, settings.GetUserDefaults(MetricSystem.SI).Supply.Voltage);
            // The save button's value also tells the form's state: true once cancel has closed it.
            Assert.True(((BooleanInputElement)elements["ApplicationDefaultsForm.SaveButton"]).Value, "the form is closed");
        }

        [Fact]
        public void ResetRestoresTheBuiltInDefaults()
        {
            var form = OpenForm(out var settings, out var elements, out _);
            elements["DataDefaults.Supply.VoltageElement.SI"].UpdateValue("690");
            elements["DataDefaults.Environment.TemperatureElement.SI"].UpdateValue("55");
            elements["DataDefaults.Load.LoadTypeElement"].UpdateValue(PumpLoadId);
            elements["DataDefaults.Motor.AutoSelectionViaRatedCurrent"].UpdateValue(true);
            elements["ReportTabDefaults.ProjectName"].UpdateValue("Plant 7");
            elements["ApplicationDefaultsForm.SaveButton"].UpdateValue(true);

            // Reopens the form to confirm the saved 690 before the reset.
            form.Presenter.Execute(new ApplicationDefaultsCommandData(LoadOptions()));
            Assert.Equal("690", ((InputElement<string>)elements["DataDefaults.Supply.VoltageElement.SI"]).Value);
            // Both reset buttons are pressed, one per tab, before saving.
            elements["DataDefaults.ResetButton"].UpdateValue(true);
            elements["ReportTabDefaults.ResetButton"].UpdateValue(true);
            elements["ApplicationDefaultsForm.SaveButton"].UpdateValue(true);

            var saved = settings.GetUserDefaults(MetricSystem.SI);
            var builtIn = ApplicationDefaults.BuiltIn(MetricSystem.SI);
            // A tuple comparison shows all five values together on failure; a null project name
            // compares as empty text.
            Assert.Equal(
                (builtIn.Supply.Voltage, builtIn.EnvironmentalCondition.Temperature, builtIn.LoadId, builtIn.MotorSelectionTypeIsRatedCurrent, builtIn.ReportHeaderData.ProjectName ?? ""),
                (saved.Supply.Voltage, saved.EnvironmentalCondition.Temperature, saved.LoadId, saved.MotorSelectionTypeIsRatedCurrent, saved.ReportHeaderData.ProjectName ?? ""));
        }

        /// <summary>
        /// Creates the form on fresh settings, registers its elements and opens it as the engine's
        /// defaults button does.
        /// </summary>
        private static ApplicationDefaultsFormVirtual OpenForm(out StsEngineSetting settings, out Dictionary<string, InputElementBase> elements, out TestSettingStorage storage)
        {
            storage = new TestSettingStorage();
            settings = new StsEngineSetting("1.0", storage, StsApplicationPlatform.Standard);
            var form = new ApplicationDefaultsFormVirtual();
            // The second and fourth constructor arguments are null here.
            var presenter = new ApplicationDefaultsFormPresenter(form, null, settings, null);
            var registry = new TestRegistry();
            form.RegisterElements(registry);
            elements = registry.Elements;

            // Executing the open command with the load options opens the form; the save button
            // reading false afterwards marks it as open.
            presenter.Execute(new ApplicationDefaultsCommandData(LoadOptions()));
            Assert.False(((BooleanInputElement)elements["ApplicationDefaultsForm.SaveButton"]).Value, "the form is open");
            return form;
        }

        private static List<KeyValuePair<string, string>> LoadOptions()
        {
            // Each option pairs a predefined load's Id text with its LoadType name.
            return Load.PredefinedLoadTypes.Select(l => new KeyValuePair<string, string>(l.Id.ToString(), l.LoadType.ToString())).ToList();
        }

        private static string LoadId(LoadType type)
        {
            // Single throws if a load type is missing or listed twice among the predefined loads.
            return Load.PredefinedLoadTypes.Single(l => l.LoadType == type).Id.ToString();
        }
    }

    /// <summary>Runs alone: StsEngineSetting sets the static text and number cultures.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ReportAndDefaultsCollection
    {
        /// <summary>
        /// The name that the Collection attribute on the test classes refers to.
        /// </summary>
        public const string Name = "Report and defaults";
    }

    /// <summary>Collects registered elements by id, as the engine does.</summary>
    internal sealed class TestRegistry : IInputElementRegistry
    {
        public Dictionary<string, InputElementBase> Elements { get; } = new Dictionary<string, InputElementBase>();

        public void RegisterInputElement(InputElementBase element)
        {
            // Assignment through the indexer, so an id registered again replaces the earlier
            // element instead of throwing.
            Elements[element.Id] = element;
        }
    }

    /// <summary>Keeps settings as JSON text, like a host's storage, so stored objects round-trip.</summary>
    internal sealed class TestSettingStorage : IApplicationSettingStorage
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public IEnumerable<string> Keys => values.Keys;

        public void SaveKey<T>(string key, T value)
        {
            // Each save serializes the value to JSON text, so reading it back yields a new object
            // rather than the stored instance.
            values[key] = JsonSerializer.Serialize(value);
        }

        public T GetKey<T>(string key) where T : class
        {
            // A missing key gives null rather than throwing, which the class constraint on T
            // permits.
            return values.TryGetValue(key, out var json) ? JsonSerializer.Deserialize<T>(json) : null;
        }
    }
}
