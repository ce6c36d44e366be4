/*
 * Lets the user pick a motor for the model's supply and pole count from the catalogue or the
 * custom repository, and returns a clone of it through the callback given to Open. Open stores the
 * callback, supply and metric, sets up the view and lists motors before running the form.
 * listedMotors is the shared state: selection, editing and deleting look up order numbers in it,
 * so RefreshMotors runs after every change of tab, poles or repository content. Create, copy, edit
 * and import go through the controller, with MotorSaved or an import callback bringing the custom
 * tab up to date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Commands;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Drives the motor selection form: lists the catalogue (tab 0) or custom motors (tab 1) for the
    /// supply and poles and hands the motor picked with OK to the caller.
    /// </summary>
    public class MotorSelectionFormPresenter : FormPresenter
    {
        private const int CatalogueTab = 0;
        private const int CustomTab = 1;

        private readonly IMotorSelectionForm view;
        private readonly ISiemensMotorRepository siemensRepository;
        private readonly ICustomMotorRepository customRepository;
        private readonly IApplicationController controller;
        private readonly IMotorImportErrorContainer importErrors;

        /// <summary>
        /// Motors last given to the view; SelectedMotor resolves the view's selection against this
        /// list only.
        /// </summary>
        private List<Motor> listedMotors = new List<Motor>();
        private Action<Motor> motorSelected;
        private MetricSystem metric = MetricSystem.SI;
        private double voltage;
        private double frequency;
        private int numberOfPoles;

        public MotorSelectionFormPresenter(IMotorSelectionForm view, ISiemensMotorRepository siemensRepository, ICustomMotorRepository customRepository, IApplicationController controller, IMotorImportErrorContainer importErrors)
            : base(view.Run, view.CloseForm)
        {
            this.view = view;
            this.siemensRepository = siemensRepository;
            this.customRepository = customRepository;
            this.controller = controller;
            this.importErrors = importErrors;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
            MarkClosed();
            // Without a custom repository only the catalogue is used, and CanChangeCustomMotors
            // refuses all changes.
            if (customRepository == null)
            {
                // Mobile platforms have no custom motors.
                view.HideCustomMotors();
            }
        }

        /// <summary>
        /// Opens the form for the model's supply, on the tab and with the poles of the current motor.
        /// </summary>
        public void Open(SelectMotorManualCommandData data)
        {
            motorSelected = data.MotorSelected;
            metric = data.Model.Metric;
            voltage = data.Model.Supply.Voltage;
            frequency = data.Model.Supply.Frequency;
            var current = data.Current;
            // Defaults to 4 poles when there is no current motor or its pole count is not
            // positive.
            numberOfPoles = current != null && current.NumberOfPoles > 0 ? current.NumberOfPoles : 4;

            view.InitFrequency(frequency.ToDisplayString(0), UnitConverter.Unit(Quantity.Frequency, metric));
            view.InitVoltage(voltage.ToDisplayString(0), UnitConverter.Unit(Quantity.Voltage, metric));
            view.InitNumberOfPoles(numberOfPoles.ToString(), PoleOptions());
            view.SetUnits(
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.Current, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric),
                UnitConverter.Unit(Quantity.Speed, metric),
                UnitConverter.Unit(Quantity.Torque, metric));
            // The custom tab opens only for a custom motor when custom motors exist.
            view.ActiveTab = current?.IsCustom == true && customRepository != null ? CustomTab : CatalogueTab;
            view.SetMotorImportErrorList(importErrors.Errors);

            // An empty current motor selects nothing.
            RefreshMotors(current == null || current.IsEmpty ? null : current.OrderNo);

            Run();
        }

        public void NumberOfPolesValueChanged()
        {
            if (int.TryParse(view.NumberOfPoles, out var poles) && poles > 0)
            {
                numberOfPoles = poles;
                // Keeps the previous selection when that motor is still listed for the new pole
                // count.
                RefreshMotors(SelectedOrderNo());
            }
        }

        public void SelectedTabChanged()
        {
            RefreshMotors(null);
        }

        public void OkButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor == null)
            {
                RefuseOk("MotorSelection_NoMotorSelected_Error");
                return;
            }

            // The form closes before the callback runs. The clone keeps the caller's changes off
            // the listed motor.
            CancelButtonClicked();
            motorSelected?.Invoke(motor.Clone());
        }

        /// <summary>
        /// Opens the motor data form empty, with the supply and poles of this form as defaults.
        /// </summary>
        public void CreateNewButtonClicked()
        {
            if (CanChangeCustomMotors())
            {
                // The new motor starts with this form's supply and poles, so after saving it fits
                // the list shown.
                var template = Motor.EmptyMotor(metric);
                template.Voltage = voltage;
                template.Frequency = frequency;
                template.NumberOfPoles = numberOfPoles;
                controller.Execute(new CreateItemCommandData<Motor>(template, MotorSaved));
            }
        }

        public void CreateCopyButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor != null && CanChangeCustomMotors())
            {
                controller.Execute(new CreateItemCommandData<Motor>(motor.Clone(), MotorSaved));
            }
        }

        public void EditButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor != null && motor.IsCustom && CanChangeCustomMotors())
            {
                // The last argument marks the command as an edit; copy and create omit it.
                controller.Execute(new CreateItemCommandData<Motor>(motor.Clone(), MotorSaved, true));
            }
        }

        /// <summary>
        /// Asks first; the data tab learns of the deletion through ItemDeleted.
        /// </summary>
        public void DeleteButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor != null && motor.IsCustom && CanChangeCustomMotors())
            {
                view.AskYesOrNo(
                    LocalizationHelper.GetString("DeleteButton_Description"),
                    LocalizationHelper.GetString("MotorSelection_DeleteMotor_Question"),
                    () =>
                    {
                        // Runs only when the user answers yes. The list is then rebuilt with
                        // nothing selected.
                        customRepository.Delete(motor.OrderNo);
                        EventAggregator.Instance.Publish(new ItemDeleted<Motor>(motor));
                        RefreshMotors(null);
                    });
            }
        }

        public void ImportButtonClicked()
        {
            if (CanChangeCustomMotors())
            {
                controller.Execute(new ImportMotorTemplateCommandData(view, metric, () =>
                {
                    // After an import the custom tab is shown, keeping the selection if that motor
                    // is still listed.
                    view.ActiveTab = CustomTab;
                    RefreshMotors(SelectedOrderNo());
                }));
            }
        }

        /// <summary>
        /// Shows the saved motor picked on the custom tab.
        /// </summary>
        private void MotorSaved(Motor motor)
        {
            view.ActiveTab = CustomTab;
            // A saved motor with other poles switches the list to those poles. PoleOptions re-adds
            // that value when it is not a standard option.
            if (motor.NumberOfPoles > 0 && motor.NumberOfPoles != numberOfPoles)
            {
                numberOfPoles = motor.NumberOfPoles;
                view.InitNumberOfPoles(numberOfPoles.ToString(), PoleOptions());
            }

            RefreshMotors(motor.OrderNo);
            // The stored motor's failed import rows are gone from the container.
            view.SetMotorImportErrorList(importErrors.Errors);
            // Matched by exact order number, as stored.
            if (!listedMotors.Any(m => m.OrderNo == motor.OrderNo))
            {
                // Saved for another supply voltage or frequency, so this supply does not list it.
                RaiseNotification(new NotificationMessage(NotificationType.Information, LocalizationHelper.GetString("MotorSelection_MotorForOtherSupply_Notice")));
            }
        }

        private void RefreshMotors(string orderNoToSelect)
        {
            // The tab only counts as custom when a custom repository exists; otherwise the
            // catalogue is listed.
            var onCustomTab = customRepository != null && view.ActiveTab == CustomTab;
            var motors = onCustomTab
                ? customRepository.GetMotors(metric, voltage, frequency, numberOfPoles)
                : siemensRepository.GetMotors(metric, voltage, frequency, numberOfPoles);
            listedMotors = motors.ToList();

            view.SetMotors(listedMotors.Select(m => new ViewMotor(m)).ToList());
            // Selection is by order number; null or empty clears it.
            view.SelectedMotors = string.IsNullOrEmpty(orderNoToSelect) ? Enumerable.Empty<string>() : new[] { orderNoToSelect };

            // Under ASMS the notice appears when any listed motor has a horsepower value not taken
            // from the catalogue.
            if (metric == MetricSystem.ASMS && listedMotors.Any(m => !m.IsHpValueFromCatalog))
            {
                view.ShowCalculatedFromKWNotice();
            }
            else
            {
                view.HideCalculatedFromKWNotice();
            }

            // Copying needs a listed motor; editing and deleting work on the custom tab only.
            var canChange = customRepository != null && !customRepository.IsReadOnly;
            var anyListed = listedMotors.Count > 0;
            view.CreateNewEnabled = canChange;
            view.ImportEnabled = canChange;
            view.CreateCopyEnabled = canChange && anyListed;
            view.EditEnabled = canChange && anyListed && onCustomTab;
            view.DeleteEnabled = canChange && anyListed && onCustomTab;
        }

        private bool CanChangeCustomMotors()
        {
            // Read-only shows an error; a missing repository refuses silently, since null
            // IsReadOnly is neither true nor false.
            if (customRepository?.IsReadOnly == true)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("CustomMotorRepository_ReadOnly_Error")));
            }

            return customRepository?.IsReadOnly == false;
        }

        private Motor SelectedMotor()
        {
            var orderNo = SelectedOrderNo()?.Trim();
            // Trimmed, case-insensitive match. An empty selection never matches, so null comes
            // back.
            return listedMotors.FirstOrDefault(m => !string.IsNullOrEmpty(orderNo) && string.Equals(m.OrderNo?.Trim(), orderNo, StringComparison.OrdinalIgnoreCase));
        }

        private string SelectedOrderNo()
        {
            return view.SelectedMotors?.FirstOrDefault();
        }

        private IEnumerable<KeyValuePair<string, string>> PoleOptions()
        {
            var options = SupplyOptions.NumberOfPoles().ToList();
            var key = numberOfPoles.ToString();
            // The current pole count is added when it is not a standard option, e.g. from a saved
            // custom motor.
            if (options.All(o => o.Key != key))
            {
                options.Add(new KeyValuePair<string, string>(key, key));
            }

            return options;
        }
    }
}
