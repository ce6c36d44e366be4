using System;
using STS_3RW.Model;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the data form to create a custom item, empty (template null) or as a copy of the
    /// template, or to edit the stored template itself; Created gets the saved item (not on Cancel).
    /// </summary>
    public record CreateItemCommandData<T>(T Template, Action<T> Created, bool IsEdit = false);

    /// <summary>
    /// Opens the curve form for the load's 11 torque points; CurveChanged gets the new points
    /// (factors of the torque at rated speed) on OK.
    /// </summary>
    public record EditCurveCommandData(Load Load, MetricSystem Metric, Action<double[]> CurveChanged);

    /// <summary>
    /// Imports custom motors from a template picked with the form's file dialog; the refused rows
    /// go to the form's error list. Imported runs after every finished import.
    /// </summary>
    public record ImportMotorTemplateCommandData(IMotorSelectionForm Form, MetricSystem Metric, Action Imported);

    /// <summary>
    /// Imports custom loads from a template picked with the form's file dialog; the refused rows
    /// are reported as a notification. Imported runs after every finished import.
    /// </summary>
    public record ImportLoadTemplateCommandData(ILoadSelectionForm Form, MetricSystem Metric, Action Imported);

    /// <summary>
    /// Asks for the custom motor repository's state to be reported (damaged or newer file).
    /// </summary>
    public record CheckCustomMotorRepositoryStateCommandData;
}
