/*
 * Turns the rows of a picked template file into custom motors and hands each to
 * MotorDataFormPresenter.TryAdd. Execute reads the file through TemplateReading and clears the
 * shared import error container. It records there a file that could not be read, or each row that
 * failed parsing or TryAdd, named by OrderNo or by its 1-based row number. The form then gets a
 * copy of that list, and Imported runs. When no file name comes back, at most an error
 * notification is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Imports custom motors from a template (.xlsx) picked with the selection form's file dialog:
    /// one motor per row with TemplateVersion (first row), OrderNo, Manufacturer, EfficiencyClass
    /// and the number columns below (SI units). The breakdown pair is optional, the pull-up pair
    /// needs it; RatedTorque defaults from power and speed. Refused rows go to the error list.
    /// </summary>
    public class ImportMotorTemplateCommand : ICommand<ImportMotorTemplateCommandData>
    {
        /// <summary>
        /// An empty cell is refused only in a required column; both arrays are read in this order,
        /// so the first failing column gives the row's error.
        /// </summary>
        private static readonly string[] RequiredColumns = { "RatedPower", "RatedCurrent", "RatedSpeed", "MomentOfInertia", "StartingCurrentFactor", "RelStartingTorque", "Voltage", "Frequency", "NumberOfPoles" };
        private static readonly string[] OptionalColumns = { "RatedTorque", "RelBreakdownTorque", "RelBreakdownSpeed", "RelPullUpTorque", "RelPullUpSpeed" };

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
            var form = data.Form;
            var rows = TemplateReading.ReadPickedFile(templateService, settings, form.GetOpenFilePath, out var fileName, out var errorId);
            // Without a file name the import stops before the error container is cleared, so the
            // form's previous error list stays.
            if (fileName == null)
            {
                if (errorId != null)
                {
                    form.ShowNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId)));
                }

                return;
            }

            importErrors.Clear();
            if (rows == null)
            {
                // An unreadable file becomes one entry under its file name, and the loop below
                // then runs zero times.
                importErrors.Errors.Add(new MotorImportError(fileName, LocalizationHelper.GetString(errorId)));
            }

            for (var i = 0; i < (rows?.Count ?? 0); i++)
            {
                if (!TryReadMotor(rows[i], data.Metric, out var motor, out var error) || !presenter.TryAdd(motor, out error))
                {
                    importErrors.Errors.Add(new MotorImportError(TemplateReading.RowName(rows[i], "OrderNo", i + 1), error));
                }
            }

            // ToList passes a copy, separate from the container that the next import clears.
            form.SetMotorImportErrorList(importErrors.Errors.ToList());
            // Runs also after an unreadable file or refused rows.
            data.Imported?.Invoke();
        }

        /// <summary>
        /// Builds a motor from one row; the curve type follows from the relative points given.
        /// </summary>
        private static bool TryReadMotor(IDictionary<string, string> row, MetricSystem metric, out Motor motor, out string error)
        {
            motor = null;
            var numbers = new Dictionary<string, double>();
            foreach (var column in RequiredColumns.Concat(OptionalColumns))
            {
                // Each value is kept in numbers under its column name for the lookups below.
                if (!TemplateReading.TryNumber(row, column, RequiredColumns.Contains(column), out var value, out error))
                {
                    return false;
                }

                numbers[column] = value;
            }

            var poles = numbers["NumberOfPoles"];
            // Poles must be a whole number: 4 is kept and cast to int, while 4.5 is refused.
            if (poles != Math.Floor(poles))
            {
                error = "NumberOfPoles: " + LocalizationHelper.GetString("Validation_OutOfRange_Error");
                return false;
            }

            // A breakdown point counts only when both its torque and speed are positive. A pull-up
            // point also needs the breakdown point, so a pull-up pair given without breakdown is
            // dropped to zeros.
            var hasBreakdown = numbers["RelBreakdownTorque"] > 0 && numbers["RelBreakdownSpeed"] > 0;
            var hasPullUp = hasBreakdown && numbers["RelPullUpTorque"] > 0 && numbers["RelPullUpSpeed"] > 0;
            // The curve type follows the points kept: both points give
            // WithPullUpAndBreakdownTorque, breakdown alone gives WithBreakdownTorque, and none
            // gives StartingTorqueOnly.
            motor = new Motor
            {
                OrderNo = TemplateReading.Text(row, "OrderNo") ?? string.Empty,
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
            // Writes EffectiveRatedTorque back into RatedTorque, so the stored motor holds that
            // value rather than only what the RatedTorque cell held.
            motor.RatedTorque = motor.EffectiveRatedTorque;
            // A row that is read successfully returns a null error.
            error = null;
            return true;
        }
    }
}
