/*
 * Turns the rows of a picked template file into custom loads and hands each to
 * LoadDataFormPresenter.TryAdd. Execute reads the file through TemplateReading and shows any read
 * error. It then parses each row with TryReadLoad. A row that fails parsing or TryAdd is named in
 * one warning by its designation, or by its 1-based row number, together with its error text.
 * Imported runs once the rows are processed, but not when no rows were read.
 */
using System;
using System.Collections.Generic;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Imports custom loads from a template (.xlsx) picked with the selection form's file dialog:
    /// one load per row with TemplateVersion (first row), Designation, CurveType (optional: Custom
    /// when all points are given, else Linear), RatedSpeed, RatedPower and/or TorqueAtRatedSpeed,
    /// MomentOfInertia, GearRatio (optional) in SI units, and TorquePoint0 .. TorquePoint10 (percent
    /// of the torque at rated speed at 0, 10 .. 100 % speed). Refused rows are named in a warning.
    /// </summary>
    public class ImportLoadTemplateCommand : ICommand<ImportLoadTemplateCommandData>
    {
        /// <summary>
        /// Joined with the index 0 .. Load.CurvePointCount - 1 to form each point column's name,
        /// and reused as the field name in the missing-points error.
        /// </summary>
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
            var form = data.Form;
            var rows = TemplateReading.ReadPickedFile(templateService, settings, form.GetOpenFilePath, out _, out var errorId);
            // A read error is shown even when rows came back; only a null row list stops the
            // import.
            if (errorId != null)
            {
                form.ShowNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId)));
            }

            if (rows == null)
            {
                return;
            }

            var refused = new List<string>();
            for (var i = 0; i < rows.Count; i++)
            {
                // TryAdd runs only for a row that parsed, and whichever step failed leaves its
                // text in error for the refused entry.
                if (!TryReadLoad(rows[i], data.Metric, out var load, out var error) || !presenter.TryAdd(load, out error))
                {
                    refused.Add(TemplateReading.RowName(rows[i], "Designation", i + 1) + " (" + error + ")");
                }
            }

            if (refused.Count > 0)
            {
                form.ShowNotification(new NotificationMessage(NotificationType.Warning,
                    LocalizationHelper.GetString("Import_RowsNotImported_Warning") + " " + string.Join("; ", refused)));
            }

            // Runs even when every row was refused.
            data.Imported?.Invoke();
        }

        /// <summary>
        /// Builds a custom load from one row; the rating not given follows from the other.
        /// </summary>
        private static bool TryReadLoad(IDictionary<string, string> row, MetricSystem metric, out Load load, out string error)
        {
            load = null;
            // Only RatedSpeed and MomentOfInertia are required; the first column that fails stops
            // the row, and its error is returned.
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
                if (!TemplateReading.TryNumber(row, PointColumnPrefix + i, false, out var percent, out error))
                {
                    return false;
                }

                // A point counts as given only when its cell has text, so an empty cell does not
                // count toward a full custom curve.
                pointsGiven += TemplateReading.Text(row, PointColumnPrefix + i) != null ? 1 : 0;
                points[i] = UnitConverter.FromDisplay(percent, Quantity.Percent, MetricSystem.SI);
            }

            var curveText = TemplateReading.Text(row, "CurveType");
            var curveType = pointsGiven == Load.CurvePointCount ? LoadCurveType.Custom : LoadCurveType.Linear;
            // A given CurveType overrides the default; IsDefined is needed because Enum.TryParse
            // also accepts numeric text such as 7 that names no member.
            if (curveText != null && (!Enum.TryParse(curveText, true, out curveType) || !Enum.IsDefined(curveType)))
            {
                error = "CurveType: " + LocalizationHelper.GetString("Validation_OutOfRange_Error");
                return false;
            }

            // Custom, whether defaulted or given, needs all Load.CurvePointCount points, so naming
            // Custom with ten points is refused.
            if (curveType == LoadCurveType.Custom && pointsGiven < Load.CurvePointCount)
            {
                error = PointColumnPrefix + ": " + LocalizationHelper.GetString("Validation_FieldEmpty_Error");
                return false;
            }

            // Rated speed in rpm to angular speed in rad/s; 1500 rpm gives 2·π·1500/60 ≈ 157.08.
            var omega = 2 * Math.PI * speed / 60.0;
            // Fills in whichever of power and torque is missing: 100 Nm at 1500 rpm gives
            // 100·157.08/1000 ≈ 15.71 kW, and 15 kW gives 15·1000/157.08 ≈ 95.49 Nm. When both are
            // positive, both are kept as read.
            if (power <= 0 && torque > 0)
            {
                power = torque * omega / 1000.0;
            }
            else if (torque <= 0 && power > 0 && omega > 0)
            {
                // The omega guard keeps a zero rated speed from dividing by zero.
                torque = power * 1000.0 / omega;
            }

            // An empty GearRatio cell means 1, and only a Custom curve keeps the points read from
            // the row; other types take Load.DefaultCurvePoints.
            load = new Load
            {
                Designation = TemplateReading.Text(row, "Designation") ?? string.Empty,
                CurveType = curveType,
                RatedSpeed = speed,
                RatedPower = power,
                AbsTorqueAtRatedSpeed = torque,
                MomentOfInertia = inertia,
                GearRatio = TemplateReading.Text(row, "GearRatio") == null ? 1 : gearRatio,
                CurvePoints = curveType == LoadCurveType.Custom ? points : Load.DefaultCurvePoints(curveType),
                Metric = metric
            };
            return true;
        }
    }
}
