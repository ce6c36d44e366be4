using System;
using System.Collections.Generic;
using System.IO;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Imports custom loads from a template (.xlsx) chosen with the selection form's file dialog.
    /// Template layout, one load per row below a row of column names (units in brackets are
    /// ignored when matching; values in SI units):
    /// TemplateVersion (first data row; must equal the supported import template version),
    /// Designation, CurveType (Constant, Linear, Quadratic or Custom; optional: Custom when the
    /// points are given, else Linear), RatedSpeed [rpm], RatedPower [kW] and/or
    /// TorqueAtRatedSpeed [Nm] (one is enough: P = M 2 pi n / 60), MomentOfInertia [kgm²],
    /// GearRatio (optional, 1), TorquePoint0 .. TorquePoint10 [%] (load torque in percent of the
    /// torque at rated speed at 0, 10 .. 100 % of the rated speed; for Custom).
    /// Rows that pass the load data form's checks and whose designation is free are added; the
    /// others are named in a warning.
    /// </summary>
    public class ImportLoadTemplateCommand : ICommand<ImportLoadTemplateCommandData>
    {
        private const string DesignationColumn = "Designation";
        private const string PointColumnPrefix = "TorquePoint";

        private readonly IApplicationSettings settings;
        private readonly LoadDataFormPresenter presenter;
        private readonly IExcelTemplateReadingService templateService;

        public ImportLoadTemplateCommand(IApplicationSettings settings, LoadDataFormPresenter presenter, IExcelTemplateReadingService templateService)
        {
            this.settings = settings;
            this.presenter = presenter;
            this.templateService = templateService;
        }

        public void Execute(ImportLoadTemplateCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            var form = data.Form;
            if (templateService == null)
            {
                form.ShowNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Import_NoTemplateReader_Error")));
                return;
            }

            var path = form.GetOpenFilePath(settings.ProjectFileFolder ?? string.Empty, settings.ExcelFilesFilter);
            if (string.IsNullOrWhiteSpace(path))
            {
                // No dialog or cancelled.
                return;
            }

            IList<IDictionary<string, string>> rows;
            try
            {
                rows = TemplateReading.Normalize(templateService.ReadRows(path));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is InvalidDataException
                                              || exception is FormatException || exception is InvalidOperationException || exception is NotSupportedException)
            {
                // A file the host cannot read is reported, not thrown into the UI.
                form.ShowNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Import_TemplateNotReadable_Error")));
                return;
            }

            if (!TemplateReading.HasSupportedVersion(rows, settings.SupportedImportTemplateVersion))
            {
                form.ShowNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Import_TemplateVersion_Error")));
                return;
            }

            var refused = new List<string>();
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                if (!TryReadLoad(row, data.Metric, out var load, out var error) || !presenter.TryAdd(load, out error))
                {
                    refused.Add(TemplateReading.RowName(row, DesignationColumn, i + 1) + " (" + error + ")");
                }
            }

            if (refused.Count > 0)
            {
                form.ShowNotification(new NotificationMessage(NotificationType.Warning,
                    LocalizationHelper.GetString("Import_RowsNotImported_Warning") + " " + string.Join("; ", refused)));
            }

            data.Imported?.Invoke();
        }

        /// <summary>
        /// Builds a custom load from one row; the rating not given follows from the other.
        /// </summary>
        private static bool TryReadLoad(IDictionary<string, string> row, MetricSystem metric, out Load load, out string error)
        {
            load = null;
            if (!TemplateReading.TryNumber(row, "RatedSpeed", true, out var speed, out error)
                || !TemplateReading.TryNumber(row, "RatedPower", false, out var power, out error)
                || !TemplateReading.TryNumber(row, "TorqueAtRatedSpeed", false, out var torque, out error)
                || !TemplateReading.TryNumber(row, "MomentOfInertia", true, out var inertia, out error)
                || !TemplateReading.TryNumber(row, "GearRatio", false, out var gearRatio, out error))
            {
                return false;
            }

            var points = new double[Load.CurvePointCount];
            var pointsGiven = 0;
            for (var i = 0; i < Load.CurvePointCount; i++)
            {
                var column = PointColumnPrefix + i;
                if (!TemplateReading.TryNumber(row, column, false, out var percent, out error))
                {
                    return false;
                }

                if (TemplateReading.Text(row, column) != null)
                {
                    pointsGiven++;
                }

                points[i] = UnitConverter.FromDisplay(percent, Quantity.Percent, MetricSystem.SI);
            }

            LoadCurveType curveType;
            var curveText = TemplateReading.Text(row, "CurveType");
            if (curveText == null)
            {
                curveType = pointsGiven == Load.CurvePointCount ? LoadCurveType.Custom : LoadCurveType.Linear;
            }
            else if (!Enum.TryParse(curveText, true, out curveType) || !Enum.IsDefined(curveType))
            {
                error = "CurveType: " + LocalizationHelper.GetString("Validation_OutOfRange_Error");
                return false;
            }

            if (curveType == LoadCurveType.Custom && pointsGiven < Load.CurvePointCount)
            {
                error = PointColumnPrefix + ": " + LocalizationHelper.GetString("Validation_FieldEmpty_Error");
                return false;
            }

            var omega = 2 * Math.PI * speed / 60.0;
            if (power <= 0 && torque > 0)
            {
                power = torque * omega / 1000.0;
            }
            else if (torque <= 0 && power > 0 && omega > 0)
            {
                torque = power * 1000.0 / omega;
            }

            load = new Load
            {
                Designation = TemplateReading.Text(row, DesignationColumn) ?? string.Empty,
                LoadType = LoadType.Custom,
                IsCustom = true,
                CurveType = curveType,
                RatedSpeed = speed,
                RatedPower = power,
                AbsTorqueAtRatedSpeed = torque,
                MomentOfInertia = inertia,
                GearRatio = TemplateReading.Text(row, "GearRatio") == null ? 1 : gearRatio,
                CurvePoints = curveType == LoadCurveType.Custom ? points : Load.DefaultCurvePoints(curveType),
                Metric = metric
            };

            error = null;
            return true;
        }
    }
}
