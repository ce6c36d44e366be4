using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine;

/// <summary>
/// Is used to configure the STS-Engine.
/// </summary>
/// <remarks>
/// Only the dependencies must be provided that are going to be used.
/// Check the documentations for dependencies that must be provided.
/// </remarks>
public class StsEngineDependencies {
    /// <summary>
    /// Gets or sets the application platform that hosts the app.
    /// </summary>
    public StsApplicationPlatform ApplicationPlatform { get; set; }

    /// <summary>
    /// Gets or sets the application version as a <see cref="string"/>.
    /// </summary>
    public string ApplicationVersion { get; set; }

    /// <summary>
    /// Gets or sets the setting storage that stores and returns the stored
    /// application settings.
    /// </summary>
    /// <remarks>
    /// e.g. algorithm version and ui language settings.
    /// </remarks>
    public IApplicationSettingStorage SettingStorage { get; set; }

    /// <summary>
    /// Gets or sets the order service that provides information based on
    /// given order number.
    /// </summary>
    public IOrderSoftStarterService OrderService { get; set; }

    /// <summary>
    /// Gets or sets the report handler that prints the devices as a
    /// report.
    /// </summary>
    public IReportHandler ReportHandler { get; set; }

    /// <summary>
    /// Gets or sets the help service, that displays the online help
    /// or the offline pdf manual.
    /// </summary>
    public IShowHelpService HelpService { get; set; }

    /// <summary>
    /// Gets or sets the excel template reading service that reads the
    /// excel files with data that should be imported.
    /// </summary>
    public IExcelTemplateReadingService TemplateReadingService { get; set; }

    /// <summary>
    /// Gets or sets a service to interact with files.
    /// </summary>
    public IFileDialogService FileDialogService { get; set; }
}
