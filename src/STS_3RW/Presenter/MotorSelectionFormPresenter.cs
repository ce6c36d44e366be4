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
    /// Drives the motor selection form: lists the catalogue motors for the supply and the chosen
    /// number of poles (tab 0) or the custom motors (tab 1), and hands the motor picked with OK to
    /// the caller. Creating, copying and editing custom motors go to the motor data form through
    /// CreateItemCommandData; deleting and importing are done from here.
    /// </summary>
    public class MotorSelectionFormPresenter : PresenterBase
    {
        /// <summary>Index of the catalogue tab in the view's tab list.</summary>
        public const int CatalogueTab = 0;

        /// <summary>Index of the custom motor tab in the view's tab list.</summary>
        public const int CustomTab = 1;

        private const int DefaultNumberOfPoles = 4;

        private readonly IMotorSelectionForm view;
        private readonly ISiemensMotorRepository siemensRepository;
        private readonly ICustomMotorRepository customRepository;
        private readonly IApplicationController controller;
        private readonly IMotorImportErrorContainer importErrors;

        private List<Motor> listedMotors = new List<Motor>();
        private Action<Motor> motorSelected;
        private MetricSystem metric = MetricSystem.SI;
        private double voltage;
        private double frequency;
        private int numberOfPoles = DefaultNumberOfPoles;
        private int activeTab = CatalogueTab;
        private bool isOpen;

        public MotorSelectionFormPresenter(IMotorSelectionForm view, ISiemensMotorRepository siemensRepository, ICustomMotorRepository customRepository, IApplicationController controller, IMotorImportErrorContainer importErrors)
        {
            ArgumentHelper.IsArgumentNull(view);
            ArgumentHelper.IsArgumentNull(siemensRepository);
            this.view = view;
            this.siemensRepository = siemensRepository;
            this.customRepository = customRepository;
            this.controller = controller;
            this.importErrors = importErrors;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
            MarkClosed();
            view.HideBeideMotors();
            if (customRepository == null)
            {
                // Mobile platforms have no custom motors.
                view.HideCustomMotors();
            }
        }

        /// <summary>
        /// Opens the form for the supply of the command data's model, on the tab and with the
        /// poles of the current motor; the motor chosen with OK goes to data.MotorSelected.
        /// </summary>
        public void Open(SelectMotorManualCommandData data)
        {
            ArgumentHelper.IsArgumentNull(data);
            ArgumentHelper.IsArgumentNull(data.Model);

            motorSelected = data.MotorSelected;
            metric = data.Model.Metric;
            voltage = data.Model.Supply.Voltage;
            frequency = data.Model.Supply.Frequency;
            var current = data.Current;
            numberOfPoles = current != null && current.NumberOfPoles > 0 ? current.NumberOfPoles : DefaultNumberOfPoles;
            activeTab = current != null && current.IsCustom && customRepository != null ? CustomTab : CatalogueTab;

            view.InitFrequency(frequency.ToDisplayString(0), UnitConverter.Unit(Quantity.Frequency, metric));
            view.InitVoltage(voltage.ToDisplayString(0), UnitConverter.Unit(Quantity.Voltage, metric));
            view.InitNumberOfPoles(numberOfPoles.ToString(), PoleOptions(numberOfPoles));
            view.SetUnits(
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.Current, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric),
                UnitConverter.Unit(Quantity.Speed, metric),
                UnitConverter.Unit(Quantity.Torque, metric));
            view.ActiveTab = activeTab;
            view.SetMotorImportErrorList(importErrors?.Errors ?? new List<MotorImportError>());

            RefreshMotors(current == null || current.IsEmpty ? null : current.OrderNo);

            isOpen = true;
            // Not awaited: the form stays open until OK or Cancel closes it.
            _ = view.Run();
        }

        public void NumberOfPolesValueChanged()
        {
            if (int.TryParse(view.NumberOfPoles, out var poles) && poles > 0)
            {
                numberOfPoles = poles;
                RefreshMotors(SelectedOrderNo());
            }
        }

        public void SelectedTabChanged()
        {
            var tab = view.ActiveTab;
            activeTab = tab == CustomTab && customRepository != null ? CustomTab : CatalogueTab;
            RefreshMotors(null);
        }

        /// <summary>
        /// Hands the picked motor to the caller and closes the form; without a pick the form stays
        /// open with a notice.
        /// </summary>
        public void OkButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor == null)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("MotorSelection_NoMotorSelected_Error")));
                KeepOpen();
                return;
            }

            Close();
            motorSelected?.Invoke(motor.Clone());
        }

        public void CancelButtonClicked()
        {
            Close();
        }

        /// <summary>
        /// Opens the motor data form empty, with the supply and poles of this form as defaults.
        /// </summary>
        public void CreateNewButtonClicked()
        {
            if (!CanChangeCustomMotors())
            {
                return;
            }

            var template = Motor.EmptyMotor(metric);
            template.Voltage = voltage;
            template.Frequency = frequency;
            template.NumberOfPoles = numberOfPoles;
            controller.Execute(new CreateItemCommandData<Motor>(template, MotorSaved));
        }

        /// <summary>
        /// Opens the motor data form with a copy of the picked motor (catalogue or custom).
        /// </summary>
        public void CreateCopyButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor == null || !CanChangeCustomMotors())
            {
                return;
            }

            controller.Execute(new CreateItemCommandData<Motor>(motor.Clone(), MotorSaved));
        }

        /// <summary>
        /// Opens the motor data form for the picked custom motor.
        /// </summary>
        public void EditButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor == null || !motor.IsCustom || !CanChangeCustomMotors())
            {
                return;
            }

            controller.Execute(new CreateItemCommandData<Motor>(motor.Clone(), MotorSaved, true));
        }

        /// <summary>
        /// Asks first, then removes the picked custom motor from the repository and tells the data
        /// tab (ItemDeleted).
        /// </summary>
        public void DeleteButtonClicked()
        {
            var motor = SelectedMotor();
            if (motor == null || !motor.IsCustom || !CanChangeCustomMotors())
            {
                return;
            }

            view.AskYesOrNo(
                LocalizationHelper.GetString("DeleteButton_Description"),
                LocalizationHelper.GetString("MotorSelection_DeleteMotor_Question"),
                () => DeleteMotor(motor));
        }

        /// <summary>
        /// Imports custom motors from a template; the custom tab then shows them and the error
        /// list the refused rows.
        /// </summary>
        public void ImportButtonClicked()
        {
            if (!CanChangeCustomMotors())
            {
                return;
            }

            controller.Execute(new ImportMotorTemplateCommandData(view, metric, () =>
            {
                activeTab = CustomTab;
                view.ActiveTab = CustomTab;
                view.SetMotorImportErrorList(importErrors?.Errors ?? new List<MotorImportError>());
                RefreshMotors(SelectedOrderNo());
            }));
        }

        private void DeleteMotor(Motor motor)
        {
            customRepository.Delete(motor.OrderNo);
            EventAggregator.Instance.Publish(new ItemDeleted<Motor>(motor));
            RefreshMotors(null);
        }

        /// <summary>
        /// After the data form saved a motor: show it on the custom tab, with its poles, picked.
        /// </summary>
        private void MotorSaved(Motor motor)
        {
            if (motor == null)
            {
                return;
            }

            activeTab = CustomTab;
            view.ActiveTab = CustomTab;
            if (motor.NumberOfPoles > 0 && motor.NumberOfPoles != numberOfPoles)
            {
                numberOfPoles = motor.NumberOfPoles;
                view.InitNumberOfPoles(numberOfPoles.ToString(), PoleOptions(numberOfPoles));
            }

            RefreshMotors(motor.OrderNo);
            if (!listedMotors.Any(m => SameOrderNo(m.OrderNo, motor.OrderNo)))
            {
                // Saved for another supply voltage or frequency, so this supply does not list it.
                RaiseNotification(new NotificationMessage(NotificationType.Information, LocalizationHelper.GetString("MotorSelection_MotorForOtherSupply_Notice")));
            }
        }

        private void RefreshMotors(string orderNoToSelect)
        {
            IEnumerable<Motor> motors;
            if (activeTab == CustomTab && customRepository != null)
            {
                motors = customRepository.GetMotors(metric, voltage, frequency, numberOfPoles);
            }
            else
            {
                motors = siemensRepository.GetMotors(metric, voltage, frequency, numberOfPoles);
            }

            listedMotors = motors.ToList();
            listedMotors.ForEach(m => m.Metric = metric);

            view.SetMotors(listedMotors.Select(m => new ViewMotor(m)).ToList());
            view.SelectedMotors = string.IsNullOrEmpty(orderNoToSelect) ? Enumerable.Empty<string>() : new[] { orderNoToSelect };

            if (metric == MetricSystem.ASMS && listedMotors.Any(m => !m.IsHpValueFromCatalog))
            {
                view.ShowCalculatedFromKWNotice();
            }
            else
            {
                view.HideCalculatedFromKWNotice();
            }

            UpdateButtons();
        }

        /// <summary>
        /// Creating and importing need a writable custom repository; copying needs a listed motor;
        /// editing and deleting work on the custom tab only.
        /// </summary>
        private void UpdateButtons()
        {
            var canChange = customRepository != null && !customRepository.IsReadOnly;
            var anyListed = listedMotors.Count > 0;
            view.CreateNewEnabled = canChange;
            view.ImportEnabled = canChange;
            view.CreateCopyEnabled = canChange && anyListed;
            view.EditEnabled = canChange && anyListed && activeTab == CustomTab;
            view.DeleteEnabled = canChange && anyListed && activeTab == CustomTab;
        }

        private bool CanChangeCustomMotors()
        {
            if (customRepository == null)
            {
                return false;
            }

            if (customRepository.IsReadOnly)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("CustomMotorRepository_ReadOnly_Error")));
                return false;
            }

            return true;
        }

        private Motor SelectedMotor()
        {
            var orderNo = SelectedOrderNo();
            return string.IsNullOrEmpty(orderNo) ? null : listedMotors.FirstOrDefault(m => SameOrderNo(m.OrderNo, orderNo));
        }

        private string SelectedOrderNo()
        {
            return view.SelectedMotors?.FirstOrDefault();
        }

        private static bool SameOrderNo(string a, string b)
        {
            return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The pole options, with the given count added when the list lacks it.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> PoleOptions(int poles)
        {
            var options = SupplyOptions.NumberOfPoles().ToList();
            var key = poles.ToString();
            if (options.All(o => o.Key != key))
            {
                options.Add(new KeyValuePair<string, string>(key, key));
            }

            return options;
        }

        /// <summary>
        /// The OK click has already set the OK element's value to true, which the host reads as
        /// "closed"; running the form again marks it open while the user corrects the input.
        /// </summary>
        private void KeepOpen()
        {
            if (isOpen)
            {
                _ = view.Run();
            }
        }

        /// <summary>
        /// The view builds its OK element with the value false, which the host reads as "shown";
        /// one open-and-close pair gives the element the closed state before the first Open.
        /// </summary>
        private void MarkClosed()
        {
            _ = view.Run();
            view.CloseForm();
        }

        private void Close()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            view.CloseForm();
        }
    }
}
