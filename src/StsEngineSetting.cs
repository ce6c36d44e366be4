/*
 * Keeps the engine's user settings in a key/value storage supplied at construction and derives
 * cultures, units and file paths from them. The constructor first writes "en" as the UI language
 * when none is stored. It then sets the UI culture from that language and the number-formatting
 * culture from the stored locale, falling back through the language to "en", and finally loads the
 * active metric system into a field. Language, locale, project folder and user defaults are read
 * from storage on every access. The metric system is cached, so it must be changed through the
 * SaveMetricSystem overloads to stay in step with storage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;

namespace Ralranor.Engine;

/// <summary>
/// Handles the setting for STS-Engine.
/// </summary>
public class StsEngineSetting : IApplicationSettings {
    #region Fields

    /// <summary>
    /// Every stored setting is read and written through this storage; the only value held in memory
    /// instead is activeMetricSystemKey.
    /// </summary>
    private readonly IApplicationSettingStorage settingsStorage;
    private const string UILocaleStorageKey = "UILocale";
    private const string UILanguageStorageKey = "UILanguage";
    private const string DefaultLanguageKey = "en";
    private const string MetricSystemStorageKey = "MetricSystem";
    /// <summary>
    /// Set once by InitializeMetric and afterwards only by the SaveMetricSystem overloads;
    /// ActiveMetricSystem reads this field rather than storage, so a metric value written to
    /// storage by other code is not seen until a new instance is built.
    /// </summary>
    private MetricSystem activeMetricSystemKey;
    private const string ProjectSaveFolderStorageKey = "ProjectSaveFolder";

    /// <summary>
    /// Order matters: ActiveUILanguage takes the first key containing the stored code, so a stored
    /// "pt" resolves to "pt-BR" and "zh" to "zh-CHS".
    /// </summary>
    private readonly KeyValuePair<string, string>[] availableLanguages = {
        new("zh-CHS", "中文(简体) - Chinese (Simplified)"),
        new("de", "Deutsch - German"),
        new("en", "English"),
        new("es", "Español - Spanish"),
        new("fr", "Français - French"),
        new("it", "Italiano - Italian"),
        new("pt-BR", "Português - Portuguese"),
        new("tr", "Türkçe - Turkish"),
        new("cs", "Čeština - Czech"),
        new("ru", "Русский - Russian")
    };

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes an instance of the type <see cref="StsEngineSetting"/>.
    /// </summary>
    /// <param name="applicationVersion">The application version.</param>
    /// <param name="storage">The storage containing the settings.</param>
    /// <param name="applicationPlatform">
    /// The platform X1 or X2 where the application is hosted from.
    /// </param>
    public StsEngineSetting(string applicationVersion, IApplicationSettingStorage storage, StsApplicationPlatform applicationPlatform = StsApplicationPlatform.OX1) {
        ApplicationVersion = applicationVersion;
        ApplicationPlatform = applicationPlatform;
        settingsStorage = storage;

        // Must run before ActiveUILanguage is read on the next line, so that the substring lookup
        // gets a non-empty stored code.
        InitialLanguageCheck();

        LocalizationHelper.UICulture = GetCultureInfo(ActiveUILanguage.Key);
        // Numbers are formatted by the stored locale; if that culture name is not found, the
        // active UI language is tried, then "en".
        DoubleExtensions.Culture = GetCultureInfo(UILocale, ActiveUILanguage.Key);
        InitializeMetric();
    }

    /// <summary>
    /// Falls back in up to three steps, each taken only when the previous name raises
    /// CultureNotFoundException: first code, then alternateCode (or "en" when it is null), then
    /// "en".
    /// </summary>
    private CultureInfo GetCultureInfo(string code, string alternateCode = null) {
        try {
            return new CultureInfo(code);
        }
        catch(CultureNotFoundException) {
            try {
                return new CultureInfo(alternateCode ?? DefaultLanguageKey);
            }
            catch(CultureNotFoundException) {
                return new CultureInfo(DefaultLanguageKey);
            }
        }
    }

    #endregion Constructors

    #region Properties

    /// <inheritdoc/>
    public StsApplicationPlatform ApplicationPlatform { get; }

    /// <inheritdoc/>
    public string ApplicationVersion { get; }

    /// <inheritdoc/>
    public string RepositoryVersion => "2.1";

    /// <inheritdoc/>
    public string SaveVersion => "01.22";

    /// <inheritdoc/>
    public string SupportedImportTemplateVersion => "1.5";

    /// <summary>
    /// If setting for ui language is not set, set the language to "en" as default.
    /// </summary>
    private void InitialLanguageCheck() {
        // An empty or missing language is replaced by "en" in storage; an existing value, even one
        // outside availableLanguages, is left as it is.
        if(!string.IsNullOrEmpty(settingsStorage.GetKey<string>(UILanguageStorageKey)))
            return;

        SaveUILanguage(DefaultLanguageKey);
    }

    #region General

    /// <inheritdoc/>
    public string UILocale {
        get {
            // A null or empty stored locale reads as "en".
            if(string.IsNullOrEmpty(settingsStorage.GetKey<string>(UILocaleStorageKey)))
                return DefaultLanguageKey;

            return settingsStorage.GetKey<string>(UILocaleStorageKey);
        }
    }

    /// <inheritdoc/>
    public KeyValuePair<string, string> ActiveUILanguage {
        get {
            var activeUILanguage = availableLanguages.FirstOrDefault(
                s => s.Key.Contains(settingsStorage.GetKey<string>(UILanguageStorageKey))
            );

            // A default KeyValuePair has a null Key, so no match selects the "en" entry; a stored
            // "en-US" is longer than every key, matches nothing and also ends there.
            return activeUILanguage.Key != null
                ? activeUILanguage
                : availableLanguages.First(l => l.Key == DefaultLanguageKey);
        }
    }

    /// <inheritdoc/>
    public IEnumerable<KeyValuePair<string, string>> AvailableLanguages => availableLanguages;

    /// <inheritdoc/>
    public bool IsLanguageInstalledInSystem(string culture) {
        return true;
    }

    /// <inheritdoc/>
    public void SaveUILanguage(string value) {
        settingsStorage.SaveKey(UILanguageStorageKey, value);
    }

    /// <inheritdoc/>
    public bool IsLanguageChinese() {
        // Substring test; among the listed keys only "zh-CHS" contains "zh".
        return ActiveUILanguage.Key.Contains("zh");
    }

    #endregion General

    #region Metrics

    /// <summary>
    /// If setting for metric is not set, set metric to SI as default.
    /// </summary>
    private void InitializeMetric() {
        var metric = settingsStorage.GetKey<string>(MetricSystemStorageKey);
        // A null or empty stored value gives SI; anything else is converted by AsEnum.
        activeMetricSystemKey = string.IsNullOrEmpty(metric)
            ? MetricSystem.SI
            : metric.AsEnum<MetricSystem>();
    }

    /// <inheritdoc/>
    public KeyValuePair<MetricSystem, string> ActiveMetricSystem =>
        GetAvailableMetricSystems()
           .Single(s => s.Key == activeMetricSystemKey);

    /// <inheritdoc/>
    public IEnumerable<KeyValuePair<MetricSystem, string>> AvailableMetricSystems {
        get => GetAvailableMetricSystems();
    }

    /// <summary>
    /// Built anew on each call, so every read of ActiveMetricSystem or AvailableMetricSystems
    /// fetches the descriptions from LocalizationHelper again.
    /// </summary>
    private static KeyValuePair<MetricSystem, string>[] GetAvailableMetricSystems() => new[] {
        new KeyValuePair<MetricSystem, string>(MetricSystem.SI, LocalizationHelper.GetString("ToolStripMenu_Metrics_" + MetricSystem.SI + "_Description")),
        new KeyValuePair<MetricSystem, string>(MetricSystem.ASMS, LocalizationHelper.GetString("ToolStripMenu_Metrics_" + MetricSystem.ASMS + "_Description"))
    };

    /// <inheritdoc/>
    public void SaveMetricSystem(MetricSystem key) {
        // Both the cached key and storage are updated; setting only one would let
        // ActiveMetricSystem and the next instance disagree.
        activeMetricSystemKey = key;
        settingsStorage.SaveKey(MetricSystemStorageKey, key.ToString());
    }

    /// <inheritdoc/>
    public void SaveMetricSystem(string value) {
        // Looks up the enum by its localized description, so value must equal a current
        // description exactly; Single throws InvalidOperationException when none matches.
        activeMetricSystemKey =
            GetAvailableMetricSystems()
               .Single(s => s.Value == value).Key;
        settingsStorage.SaveKey(MetricSystemStorageKey, activeMetricSystemKey.ToString());
    }

    #endregion Metrics

    /// <summary>
    /// Gets the resource path for the specified folder within the assembly.
    /// </summary>
    /// <param name="folder">The name of the folder.</param>
    /// <returns>
    /// The base path for the resource files in the specified folder.
    /// </returns>
    private string GetResourceBasePath(string folder) {
        // E.g. "DBFiles" gives "STS_3RW.DBFiles.", and MotorDbPath appends "Motor.dbf" to form
        // "STS_3RW.DBFiles.Motor.dbf".
        return $"STS_3RW.{folder}.";
    }

    /// <inheritdoc/>
    public string CustomLoadDbPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Siemens", "Automation", "STS", "DBFiles", "CustomLoad.dbf");

    /// <inheritdoc/>
    public string CustomMotorDbPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Siemens", "Automation", "STS", "DBFiles", "CustomMotor.dbf");

    /// <inheritdoc/>
    public string FeederComponentsDbPath => GetResourceBasePath("DBFiles") + "FeederComponents.csv";

    /// <inheritdoc/>
    public string LineContactorsDbPath => GetResourceBasePath("DBFiles") + "LineContactors.csv";

    /// <inheritdoc/>
    public string MotorDbPath => GetResourceBasePath("DBFiles") + "Motor.dbf";

    /// <inheritdoc/>
    public string SoftStarterDbPath => GetResourceBasePath("DBFiles") + "SoftStarter.dbf";

    /// <inheritdoc/>
    public string OrderUrl => @"https://shop.example/mall/entrypoints/product?articleNumber={0}&language={1}";

    /// <inheritdoc/>
    public string ProjectFileFolder {
        // Passes straight through to storage with no default or validation.
        get => settingsStorage.GetKey<string>(ProjectSaveFolderStorageKey);
        set => settingsStorage.SaveKey(ProjectSaveFolderStorageKey, value);
    }

    /// <inheritdoc/>
    public string ExcelFilesFilter => "Excel Files|*.xlsx;*.xlsm";

    /// <inheritdoc/>
    public string StsFilesFilter => "STS Project File|*.sts";

    /// <inheritdoc/>
    public ApplicationDefaults GetUserDefaults(MetricSystem metric) {
        // SI reads "DefaultsSI"; any other metric reads "DefaultsASMS".
        var response = metric == MetricSystem.SI
            ? settingsStorage.GetKey<ApplicationDefaultsDto>("DefaultsSI")
            : settingsStorage.GetKey<ApplicationDefaultsDto>("DefaultsASMS");

        // When nothing is stored, fresh defaults are built for the requested metric; a stored DTO
        // is converted explicitly.
        return response != null ? (ApplicationDefaults)response : new ApplicationDefaults(metric);
    }

    /// <inheritdoc/>
    public void SaveUserDefaults(ApplicationDefaults defaults) {
        defaults.IsArgumentNull();
        // The key follows the same SI/other split as GetUserDefaults, so defaults saved for a
        // metric are the ones read back for it.
        settingsStorage.SaveKey(defaults.Metric == MetricSystem.SI ? "DefaultsSI" : "DefaultsASMS",
            new ApplicationDefaultsDto(defaults));
    }

    #endregion Properties
}
