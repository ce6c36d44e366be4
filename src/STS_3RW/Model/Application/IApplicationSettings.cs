using System.Collections.Generic;

namespace STS_3RW.Model.Application
{
    /// <summary>
    /// Application-wide settings: versions, language, unit system, data file paths and the user's
    /// defaults for a new simulation. Values the user changes are kept in the host's storage.
    /// </summary>
    public interface IApplicationSettings
    {
        StsApplicationPlatform ApplicationPlatform { get; }

        string ApplicationVersion { get; }

        string RepositoryVersion { get; }

        string SaveVersion { get; }

        string SupportedImportTemplateVersion { get; }

        string UILocale { get; }

        KeyValuePair<string, string> ActiveUILanguage { get; }

        IEnumerable<KeyValuePair<string, string>> AvailableLanguages { get; }

        bool IsLanguageInstalledInSystem(string culture);

        void SaveUILanguage(string value);

        bool IsLanguageChinese();

        KeyValuePair<MetricSystem, string> ActiveMetricSystem { get; }

        IEnumerable<KeyValuePair<MetricSystem, string>> AvailableMetricSystems { get; }

        void SaveMetricSystem(MetricSystem key);

        void SaveMetricSystem(string value);

        string CustomLoadDbPath { get; }

        string CustomMotorDbPath { get; }

        string FeederComponentsDbPath { get; }

        string LineContactorsDbPath { get; }

        string MotorDbPath { get; }

        string SoftStarterDbPath { get; }

        /// <summary>Order address with {0} = article number and {1} = language.</summary>
        string OrderUrl { get; }

        /// <summary>Folder project files were last saved to.</summary>
        string ProjectFileFolder { get; set; }

        string ExcelFilesFilter { get; }

        string StsFilesFilter { get; }

        /// <summary>The user's defaults for the unit system, or the built-in ones.</summary>
        ApplicationDefaults GetUserDefaults(MetricSystem metric);

        void SaveUserDefaults(ApplicationDefaults defaults);
    }
}
