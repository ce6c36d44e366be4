using System;
using STS_3RW.Model;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Opens the data form to create a custom item, empty (template null) or as a copy of the
    /// template, or to edit the template itself (isEdit); created gets the saved item (not called
    /// on Cancel).
    /// </summary>
    public class CreateItemCommandData<T>
    {
        public CreateItemCommandData(T template, Action<T> created)
            : this(template, created, false)
        {
        }

        public CreateItemCommandData(T template, Action<T> created, bool isEdit)
        {
            Template = template;
            Created = created;
            IsEdit = isEdit;
        }

        public T Template { get; }

        public Action<T> Created { get; }

        /// <summary>True: the template is a stored custom item to edit, not one to copy.</summary>
        public bool IsEdit { get; }
    }

    /// <summary>
    /// Opens the curve form for the load's 11 torque points in the given unit system;
    /// curveChanged gets the new points (factors of the torque at rated speed) on OK.
    /// </summary>
    public class EditCurveCommandData
    {
        public EditCurveCommandData(Load load, MetricSystem metric, Action<double[]> curveChanged)
        {
            Load = load;
            Metric = metric;
            CurveChanged = curveChanged;
        }

        public Load Load { get; }

        public MetricSystem Metric { get; }

        public Action<double[]> CurveChanged { get; }
    }

    /// <summary>
    /// Imports custom motors from a template chosen with the form's file dialog; the refused
    /// rows are shown in the form's error list. imported runs after every finished import.
    /// </summary>
    public class ImportMotorTemplateCommandData
    {
        public ImportMotorTemplateCommandData(IMotorSelectionForm form, MetricSystem metric, Action imported)
        {
            Form = form;
            Metric = metric;
            Imported = imported;
        }

        public IMotorSelectionForm Form { get; }

        public MetricSystem Metric { get; }

        public Action Imported { get; }
    }

    /// <summary>
    /// Imports custom loads from a template chosen with the form's file dialog; refused rows are
    /// reported as a notification. imported runs after every finished import.
    /// </summary>
    public class ImportLoadTemplateCommandData
    {
        public ImportLoadTemplateCommandData(ILoadSelectionForm form, MetricSystem metric, Action imported)
        {
            Form = form;
            Metric = metric;
            Imported = imported;
        }

        public ILoadSelectionForm Form { get; }

        public MetricSystem Metric { get; }

        public Action Imported { get; }
    }

    /// <summary>
    /// Asks for the custom motor repository's state to be reported (damaged or newer file).
    /// </summary>
    public class CheckCustomMotorRepositoryStateCommandData
    {
    }
}
