using System.Collections.Generic;

namespace STS_3RW.Model.Application
{
    /// <summary>
    /// Application-wide settings: versions, language, unit system, data file paths and the user's
    /// defaults for a new simulation. Values the user changes are kept in the host's storage.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>The host platform; decides whether custom motors and loads are offered.</summary>
        StsApplicationPlatform ApplicationPlatform { get; }

        /// <summary>Version of the application, shown and written to files.</summary>
        string ApplicationVersion { get; }

        /// <summary>Version written to the custom motor and load repository files.</summary>
        string RepositoryVersion { get; }

        /// <summary>Version written to project files and saved states.</summary>
        string SaveVersion { get; }

        /// <summary>The version an import template must carry.</summary>
        string SupportedImportTemplateVersion { get; }

        /// <summary>Culture used for numbers ("en" when none is stored).</summary>
        string UILocale { get; }

        /// <summary>The active UI language (culture key and its text).</summary>
        KeyValuePair<string, string> ActiveUILanguage { get; }

        /// <summary>Languages the user can choose (culture key and text).</summary>
        IEnumerable<KeyValuePair<string, string>> AvailableLanguages { get; }

        /// <summary>Whether the host can show the language.</summary>
        bool IsLanguageInstalledInSystem(string culture);

        /// <summary>Stores the UI language key.</summary>
        void SaveUILanguage(string value);

        /// <summary>True while the UI language is a Chinese one.</summary>
        bool IsLanguageChinese();

        /// <summary>The active unit system and its text.</summary>
        KeyValuePair<MetricSystem, string> ActiveMetricSystem { get; }

        /// <summary>Unit systems the user can choose and their texts.</summary>
        IEnumerable<KeyValuePair<MetricSystem, string>> AvailableMetricSystems { get; }

        /// <summary>Makes the unit system active and stores it.</summary>
        void SaveMetricSystem(MetricSystem key);

        /// <summary>Makes the unit system with this text active and stores it.</summary>
        void SaveMetricSystem(string value);

        /// <summary>File of the custom load repository.</summary>
        string CustomLoadDbPath { get; }

        /// <summary>File of the custom motor repository.</summary>
        string CustomMotorDbPath { get; }

        /// <summary>Embedded resource name of the feeder components table.</summary>
        string FeederComponentsDbPath { get; }

        /// <summary>Embedded resource name of the line contactors table.</summary>
        string LineContactorsDbPath { get; }

        /// <summary>Embedded resource name of the motor catalogue.</summary>
        string MotorDbPath { get; }

        /// <summary>Embedded resource name of the soft starter catalogue.</summary>
        string SoftStarterDbPath { get; }

        /// <summary>Order address with {0} = article number and {1} = language.</summary>
        string OrderUrl { get; }

        /// <summary>Folder project files were last saved to.</summary>
        string ProjectFileFolder { get; set; }

        /// <summary>File dialog filter of import templates.</summary>
        string ExcelFilesFilter { get; }

        /// <summary>File dialog filter of project files.</summary>
        string StsFilesFilter { get; }

        /// <summary>The user's defaults for the unit system, or the built-in ones.</summary>
        ApplicationDefaults GetUserDefaults(MetricSystem metric);

        /// <summary>Stores the user's defaults of their unit system.</summary>
        void SaveUserDefaults(ApplicationDefaults defaults);
    }
}
