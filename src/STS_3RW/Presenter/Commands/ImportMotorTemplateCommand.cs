using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Imports custom motors from a template (.xlsx) chosen with the selection form's file dialog.
    /// Template layout, one motor per row below a row of column names (units in brackets are
    /// ignored when matching; values in SI units):
    /// TemplateVersion (first data row; must equal the supported import template version),
    /// OrderNo, Manufacturer, RatedPower [kW], RatedCurrent [A], RatedSpeed [rpm],
    /// RatedTorque [Nm] (optional, else from power and speed), MomentOfInertia [kgm²],
    /// StartingCurrentFactor (Ia/In), RelStartingTorque (Ma/Mn), RelBreakdownTorque and
    /// RelBreakdownSpeed (n/n0) (optional pair), RelPullUpTorque and RelPullUpSpeed (n/n0)
    /// (optional pair, needs the breakdown pair), Voltage [V], Frequency [Hz], NumberOfPoles,
    /// EfficiencyClass (optional).
    /// Rows that pass the motor data form's checks and whose order number is free are added;
    /// the others are listed as MotorImportError in the selection form.
    /// </summary>
    public class ImportMotorTemplateCommand : ICommand<ImportMotorTemplateCommandData>
    {
        private const string OrderNoColumn = "OrderNo";

        private readonly IApplicationSettings settings;
        private readonly MotorDataFormPresenter presenter;
        private readonly IExcelTemplateReadingService templateService;
        private readonly IMotorImportErrorContainer importErrors;

        public ImportMotorTemplateCommand(IApplicationSettings settings, MotorDataFormPresenter presenter, IExcelTemplateReadingService templateService, IMotorImportErrorContainer importErrors)
        {
            this.settings = settings;
            this.presenter = presenter;
            this.templateService = templateService;
            this.importErrors = importErrors;
        }

        public void Execute(ImportMotorTemplateCommandData data)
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

            importErrors.Clear();
            var fileName = Path.GetFileName(path);
            IList<IDictionary<string, string>> rows;
            try
            {
                rows = TemplateReading.Normalize(templateService.ReadRows(path));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is InvalidDataException
                                              || exception is FormatException || exception is InvalidOperationException || exception is NotSupportedException)
            {
                // A file the host cannot read is reported in the error list, not thrown into the UI.
                rows = null;
                importErrors.Errors.Add(new MotorImportError(fileName, LocalizationHelper.GetString("Import_TemplateNotReadable_Error")));
            }

            if (rows != null)
            {
                if (TemplateReading.HasSupportedVersion(rows, settings.SupportedImportTemplateVersion))
                {
                    ImportRows(rows, data.Metric);
                }
                else
                {
                    importErrors.Errors.Add(new MotorImportError(fileName, LocalizationHelper.GetString("Import_TemplateVersion_Error")));
                }
            }

            form.SetMotorImportErrorList(importErrors.Errors.ToList());
            data.Imported?.Invoke();
        }

        private void ImportRows(IList<IDictionary<string, string>> rows, MetricSystem metric)
        {
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                var name = TemplateReading.RowName(row, OrderNoColumn, i + 1);
                if (!TryReadMotor(row, metric, out var motor, out var error) || !presenter.TryAdd(motor, out error))
                {
                    importErrors.Errors.Add(new MotorImportError(name, error));
                }
            }
        }

        /// <summary>
        /// Builds a motor from one row; the curve type follows from the relative points given.
        /// </summary>
        private static bool TryReadMotor(IDictionary<string, string> row, MetricSystem metric, out Motor motor, out string error)
        {
            motor = null;
            var numbers = new Dictionary<string, double>();
            var required = new[] { "RatedPower", "RatedCurrent", "RatedSpeed", "MomentOfInertia", "StartingCurrentFactor", "RelStartingTorque", "Voltage", "Frequency", "NumberOfPoles" };
            var optional = new[] { "RatedTorque", "RelBreakdownTorque", "RelBreakdownSpeed", "RelPullUpTorque", "RelPullUpSpeed" };
            foreach (var column in required.Concat(optional))
            {
                if (!TemplateReading.TryNumber(row, column, required.Contains(column), out var value, out error))
                {
                    return false;
                }

                numbers[column] = value;
            }

            var poles = numbers["NumberOfPoles"];
            if (poles != Math.Floor(poles))
            {
                error = "NumberOfPoles: " + LocalizationHelper.GetString("Validation_OutOfRange_Error");
                return false;
            }

            var hasBreakdown = numbers["RelBreakdownTorque"] > 0 && numbers["RelBreakdownSpeed"] > 0;
            var hasPullUp = hasBreakdown && numbers["RelPullUpTorque"] > 0 && numbers["RelPullUpSpeed"] > 0;
            motor = new Motor
            {
                OrderNo = TemplateReading.Text(row, OrderNoColumn) ?? string.Empty,
                Manufacturer = TemplateReading.Text(row, "Manufacturer") ?? string.Empty,
                IsCustom = true,
                RatedPower = numbers["RatedPower"],
                RatedCurrent = numbers["RatedCurrent"],
                RatedSpeed = numbers["RatedSpeed"],
                RatedTorque = numbers["RatedTorque"],
                MomentOfInertia = numbers["MomentOfInertia"],
                StartingCurrentFactor = numbers["StartingCurrentFactor"],
                RelStartingTorque = numbers["RelStartingTorque"],
                RelBreakdownTorque = hasBreakdown ? numbers["RelBreakdownTorque"] : 0,
                RelBreakdownSpeed = hasBreakdown ? numbers["RelBreakdownSpeed"] : 0,
                RelPullUpTorque = hasPullUp ? numbers["RelPullUpTorque"] : 0,
                RelPullUpSpeed = hasPullUp ? numbers["RelPullUpSpeed"] : 0,
                Voltage = numbers["Voltage"],
                Frequency = numbers["Frequency"],
                NumberOfPoles = (int)poles,
                EfficiencyClass = TemplateReading.Text(row, "EfficiencyClass") ?? string.Empty,
                CurveType = hasPullUp ? MotorCurveType.WithPullUpAndBreakdownTorque
                    : hasBreakdown ? MotorCurveType.WithBreakdownTorque
                    : MotorCurveType.StartingTorqueOnly,
                Metric = metric
            };

            if (motor.RatedTorque <= 0 && motor.RatedSpeed > 0)
            {
                // M = P / (2 pi n / 60)
                motor.RatedTorque = motor.RatedPower * 1000.0 * 60.0 / (2 * Math.PI * motor.RatedSpeed);
            }

            error = null;
            return true;
        }
    }
}
