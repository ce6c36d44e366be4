using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Drives the custom motor data form: creates (empty or as a copy) and edits custom motors in
    /// the custom motor repository. Every field is checked when it changes and again on OK; a bad
    /// field raises a notification whose FieldId is the nameof of its *_Description member, which
    /// NotificationElement maps to the field's element. The form shows the DOL torque and current
    /// curves of the values typed so far, in SI or ASMS units (IsMetricSystemSI).
    /// </summary>
    public class MotorDataFormPresenter : PresenterBase, IItemCreationService<Motor>
    {
        private const string DefaultEfficiencyClass = "IE3";
        private const string EmptyFieldError = "Validation_FieldEmpty_Error";
        private const string NotANumberError = "Validation_NotANumber_Error";
        private const string OutOfRangeError = "Validation_OutOfRange_Error";
        private const string OrderNoNotAvailableError = "MotorDataForm_OrderNoNotAvailable_Error";
        private const string ReadOnlyError = "CustomMotorRepository_ReadOnly_Error";

        private static readonly string[] EfficiencyClasses = { "IE1", "IE2", "IE3", "IE4" };

        private readonly IMotorDataForm view;
        private readonly ICustomMotorRepository repository;
        private readonly IMotorImportErrorContainer importErrors;
        private readonly List<NumericField> numericFields;
        private readonly NumericField ratedPowerField;
        private readonly NumericField ratedSpeedField;
        private readonly NumericField ratedTorqueField;

        private Motor draft = Motor.EmptyMotor(MetricSystem.SI);
        private string editedOrderNo;
        private Action<Motor> saved;
        private MetricSystem metric = MetricSystem.SI;
        private bool isOpen;

        /// <param name="controller">Taken for the container's uniform wiring; this form starts no
        /// further command.</param>
        /// <param name="importErrors">A motor saved here drops its entry from the import error list.</param>
        public MotorDataFormPresenter(IMotorDataForm view, ICustomMotorRepository repository, IApplicationController controller, IMotorImportErrorContainer importErrors)
        {
            ArgumentHelper.IsArgumentNull(view);
            this.view = view;
            this.repository = repository;
            this.importErrors = importErrors;

            ratedPowerField = new NumericField(nameof(RatedPower_Description), f => f.RatedPower, (f, v) => f.RatedPower = v, Quantity.Power, 2,
                m => m.RatedPower, (m, v) => m.RatedPower = v, (m, v) => v > 0 && v <= 10000);
            ratedSpeedField = new NumericField(nameof(RatedSpeed_Description), f => f.RatedSpeed, (f, v) => f.RatedSpeed = v, Quantity.Speed, 0,
                m => m.RatedSpeed, (m, v) => m.RatedSpeed = v, IsRatedSpeedInRange);
            ratedTorqueField = new NumericField(nameof(RatedTorque_Description), f => f.RatedTorque, (f, v) => f.RatedTorque = v, Quantity.Torque, 1,
                m => m.RatedTorque, (m, v) => m.RatedTorque = v, (m, v) => v > 0 && v <= 200000);

            // Order of the checks on OK: the first bad field is the one reported.
            numericFields = new List<NumericField>
            {
                ratedPowerField,
                new NumericField(nameof(RatedCurrent_Description), f => f.RatedCurrent, (f, v) => f.RatedCurrent = v, Quantity.Current, 2,
                    m => m.RatedCurrent, (m, v) => m.RatedCurrent = v, (m, v) => v > 0 && v <= 20000),
                ratedSpeedField,
                ratedTorqueField,
                new NumericField(nameof(MomentOfInertiaColumn_Description), f => f.MomentOfInertia, (f, v) => f.MomentOfInertia = v, Quantity.MomentOfInertia, 4,
                    m => m.MomentOfInertia, (m, v) => m.MomentOfInertia = v, (m, v) => v > 0 && v <= 10000),
                new NumericField(nameof(StartingCurrentFactorColumn_Description), f => f.StartingCurrentFactor, (f, v) => f.StartingCurrentFactor = v, Quantity.None, 2,
                    m => m.StartingCurrentFactor, (m, v) => m.StartingCurrentFactor = v, (m, v) => v >= 1 && v <= 20),
                new NumericField(nameof(ModelPropertyDescription_RelativeStartingTorque), f => f.RelativeStartingTorque, (f, v) => f.RelativeStartingTorque = v, Quantity.None, 2,
                    m => m.RelStartingTorque, (m, v) => m.RelStartingTorque = v, (m, v) => v > 0 && v <= 10),
                new NumericField(nameof(RelativeBreakdownTorque_Description), f => f.RelativeBreakdownTorque, (f, v) => f.RelativeBreakdownTorque = v, Quantity.None, 2,
                    m => m.RelBreakdownTorque, (m, v) => m.RelBreakdownTorque = v, (m, v) => v > 1 && v <= 10, HasBreakdownPoint),
                new NumericField(nameof(RelativeBreakdownSpeed_Description), f => f.RelativeBreakdownSpeed, (f, v) => f.RelativeBreakdownSpeed = v, Quantity.None, 2,
                    m => m.RelBreakdownSpeed, (m, v) => m.RelBreakdownSpeed = v, IsBreakdownSpeedInRange, HasBreakdownPoint),
                new NumericField(nameof(ModelPropertyDescription_RelativePullUpTorque), f => f.RelativePullUpTorque, (f, v) => f.RelativePullUpTorque = v, Quantity.None, 2,
                    m => m.RelPullUpTorque, (m, v) => m.RelPullUpTorque = v, IsPullUpTorqueInRange, HasPullUpPoint),
                new NumericField(nameof(ModelPropertyDescription_RelativePullUpSpeed), f => f.RelativePullUpSpeed, (f, v) => f.RelativePullUpSpeed = v, Quantity.None, 2,
                    m => m.RelPullUpSpeed, (m, v) => m.RelPullUpSpeed = v, IsPullUpSpeedInRange, HasPullUpPoint)
            };

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
        }

        #region Field descriptions (label texts; their names are the notification field ids)

        public string OrderNoColumn_Description => LocalizationHelper.GetString(nameof(OrderNoColumn_Description));

        public string Manufacturer_Description => LocalizationHelper.GetString(nameof(Manufacturer_Description));

        public string RatedPower_Description => LocalizationHelper.GetString(nameof(RatedPower_Description));

        public string MomentOfInertiaColumn_Description => LocalizationHelper.GetString(nameof(MomentOfInertiaColumn_Description));

        public string StartingCurrentFactorColumn_Description => LocalizationHelper.GetString(nameof(StartingCurrentFactorColumn_Description));

        public string RatedTorque_Description => LocalizationHelper.GetString(nameof(RatedTorque_Description));

        public string ModelPropertyDescription_RelativeStartingTorque => LocalizationHelper.GetString(nameof(ModelPropertyDescription_RelativeStartingTorque));

        public string RelativeBreakdownTorque_Description => LocalizationHelper.GetString(nameof(RelativeBreakdownTorque_Description));

        public string RelativeBreakdownSpeed_Description => LocalizationHelper.GetString(nameof(RelativeBreakdownSpeed_Description));

        public string ModelPropertyDescription_RelativePullUpSpeed => LocalizationHelper.GetString(nameof(ModelPropertyDescription_RelativePullUpSpeed));

        public string ModelPropertyDescription_RelativePullUpTorque => LocalizationHelper.GetString(nameof(ModelPropertyDescription_RelativePullUpTorque));

        public string RatedSpeed_Description => LocalizationHelper.GetString(nameof(RatedSpeed_Description));

        public string RatedCurrent_Description => LocalizationHelper.GetString(nameof(RatedCurrent_Description));

        #endregion

        #region IItemCreationService<Motor>

        /// <inheritdoc/>
        public Motor Create(Motor template)
        {
            return OpenForCreate(template, null);
        }

        /// <inheritdoc/>
        public void Create(Motor template, Action<Motor> saved)
        {
            OpenForCreate(template, saved);
        }

        /// <inheritdoc/>
        public Motor Edit(Motor item)
        {
            return OpenForEdit(item, null);
        }

        /// <inheritdoc/>
        public void Edit(Motor item, Action<Motor> saved)
        {
            OpenForEdit(item, saved);
        }

        /// <inheritdoc/>
        public bool IsValid(Motor item, out string error)
        {
            if (item == null)
            {
                error = LocalizationHelper.GetString(EmptyFieldError);
                return false;
            }

            if (string.IsNullOrWhiteSpace(item.OrderNo))
            {
                error = FieldError(OrderNoColumn_Description, EmptyFieldError);
                return false;
            }

            if (string.IsNullOrWhiteSpace(item.Manufacturer))
            {
                error = FieldError(Manufacturer_Description, EmptyFieldError);
                return false;
            }

            if (item.Voltage <= 0 || item.Frequency <= 0 || item.NumberOfPoles <= 0 || item.NumberOfPoles % 2 != 0)
            {
                error = FieldError(LocalizationHelper.GetString("Voltage_Description") + " / " + LocalizationHelper.GetString("Frequency_Description") + " / "
                    + LocalizationHelper.GetString("NumberOfPoles_Description"), OutOfRangeError);
                return false;
            }

            foreach (var field in numericFields.Where(f => f.IsUsed(item)))
            {
                if (!field.IsInRange(item, field.Get(item)))
                {
                    error = FieldError(LocalizationHelper.GetString(field.FieldId), OutOfRangeError);
                    return false;
                }
            }

            error = null;
            return true;
        }

        #endregion

        /// <summary>
        /// Adds a motor read from a template when it passes the form's checks and its order number
        /// is free; error says why not otherwise.
        /// </summary>
        public bool TryAdd(Motor motor, out string error)
        {
            if (repository == null || repository.IsReadOnly)
            {
                error = LocalizationHelper.GetString(ReadOnlyError);
                return false;
            }

            if (!IsValid(motor, out error))
            {
                return false;
            }

            if (!repository.OrderNoAvailable(motor.OrderNo.Trim()))
            {
                error = FieldError(OrderNoColumn_Description, OrderNoNotAvailableError);
                return false;
            }

            var stored = motor.Clone();
            stored.OrderNo = stored.OrderNo.Trim();
            stored.IsCustom = true;
            stored.IsHpValueFromCatalog = false;
            if (stored.Id == Guid.Empty)
            {
                stored.Id = Guid.NewGuid();
            }

            repository.Add(stored);
            return true;
        }

        #region View handlers

        /// <summary>
        /// Checks all fields; a bad one is reported and the form stays open. Otherwise the motor
        /// is stored (added, or updated under its old order number, which publishes ItemUpdated),
        /// the form closes and the caller gets the stored motor.
        /// </summary>
        public void OkButtonClicked()
        {
            if (!isOpen)
            {
                return;
            }

            if (!ReadAllFields())
            {
                KeepOpen();
                return;
            }

            if (repository == null || repository.IsReadOnly)
            {
                RaiseReadOnlyError();
                KeepOpen();
                return;
            }

            var motor = draft.Clone();
            motor.OrderNo = motor.OrderNo.Trim();
            motor.Manufacturer = motor.Manufacturer.Trim();
            motor.IsCustom = true;
            motor.IsHpValueFromCatalog = false;
            motor.Metric = metric;

            if (editedOrderNo == null)
            {
                repository.Add(motor);
            }
            else
            {
                repository.Update(editedOrderNo, motor);
            }

            var stored = repository.GetByOrderNo(motor.OrderNo) ?? motor;
            stored.Metric = metric;
            if (editedOrderNo != null)
            {
                EventAggregator.Instance.Publish(new ItemUpdated<Motor>(stored.Clone()));
            }

            RemoveImportErrors(stored.OrderNo);
            var callback = saved;
            Close();
            callback?.Invoke(stored);
        }

        public void CancelButtonClicked()
        {
            Close();
        }

        /// <summary>
        /// Empties the manufacturer and every numeric field; order number, supply, poles,
        /// efficiency class and curve type stay.
        /// </summary>
        public void ClearFormButtonClicked()
        {
            draft.Manufacturer = string.Empty;
            view.Manufacturer = string.Empty;
            foreach (var field in numericFields)
            {
                field.Set(draft, 0);
                field.Write(view, string.Empty);
            }

            ClearNotification();
            DrawCurves();
        }

        /// <summary>
        /// Shown values are converted to the other unit system; what is stored stays SI.
        /// </summary>
        public void MetricChanged()
        {
            var newMetric = view.IsMetricSystemSI ? MetricSystem.SI : MetricSystem.ASMS;
            if (newMetric == metric)
            {
                return;
            }

            foreach (var field in numericFields.Where(f => f.Quantity != Quantity.None))
            {
                if (field.Read(view).TryParseDouble(out var shown))
                {
                    var si = UnitConverter.FromDisplay(shown, field.Quantity, metric);
                    field.Write(view, UnitConverter.ToDisplay(si, field.Quantity, newMetric).ToDisplayString(field.Decimals));
                }
            }

            metric = newMetric;
            draft.Metric = newMetric;
            view.FormatMetricDependentLabels(
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric),
                UnitConverter.Unit(Quantity.Torque, metric));
            DrawCurves();
        }

        /// <summary>
        /// The order number is the motor's key: it must be given (all other fields stay disabled
        /// until it is) and must not belong to another custom motor.
        /// </summary>
        public void ArticleNoValueChanged()
        {
            var orderNo = view.ArticleNo?.Trim() ?? string.Empty;
            draft.OrderNo = orderNo;
            UpdateFieldStates();
            CheckOrderNo(orderNo);
        }

        public void ManufacturerValueChanged()
        {
            var manufacturer = view.Manufacturer?.Trim() ?? string.Empty;
            draft.Manufacturer = manufacturer;
            if (manufacturer.Length == 0)
            {
                RaiseFieldError(nameof(Manufacturer_Description), EmptyFieldError);
                return;
            }

            ClearNotification();
        }

        public void RatedPowerValueChanged()
        {
            if (NumericValueChanged(ratedPowerField))
            {
                UpdateRatedTorqueFromPower();
            }
        }

        public void MomentOfInertiaValueChanged()
        {
            NumericValueChanged(Field(nameof(MomentOfInertiaColumn_Description)));
        }

        public void StartingCurrentFactorValueChanged()
        {
            NumericValueChanged(Field(nameof(StartingCurrentFactorColumn_Description)));
        }

        public void RatedTorqueValueChanged()
        {
            NumericValueChanged(ratedTorqueField);
        }

        public void RelativeStartingTorqueValueChanged()
        {
            NumericValueChanged(Field(nameof(ModelPropertyDescription_RelativeStartingTorque)));
        }

        public void RelativeBreakdownTorqueValueChanged()
        {
            NumericValueChanged(Field(nameof(RelativeBreakdownTorque_Description)));
        }

        public void RelativeBreakdownSpeedValueChanged()
        {
            NumericValueChanged(Field(nameof(RelativeBreakdownSpeed_Description)));
        }

        public void RelativePullUpSpeedValueChanged()
        {
            NumericValueChanged(Field(nameof(ModelPropertyDescription_RelativePullUpSpeed)));
        }

        public void RelativePullUpTorqueValueChanged()
        {
            NumericValueChanged(Field(nameof(ModelPropertyDescription_RelativePullUpTorque)));
        }

        public void RatedSpeedValueChanged()
        {
            if (NumericValueChanged(ratedSpeedField))
            {
                UpdateRatedTorqueFromPower();
            }
        }

        public void RatedCurrentValueChanged()
        {
            NumericValueChanged(Field(nameof(RatedCurrent_Description)));
        }

        /// <summary>
        /// The curve type decides which of the pull-up and breakdown fields are used.
        /// </summary>
        public void CurveTypeValueChanged()
        {
            if (Enum.TryParse<MotorCurveType>(view.CurveType, out var curveType))
            {
                draft.CurveType = curveType;
            }

            UpdateFieldStates();
            DrawCurves();
        }

        public void FrequencyValueChanged()
        {
            if (view.Frequency.TryParseDouble(out var value) && value > 0)
            {
                draft.Frequency = value;
            }

            DrawCurves();
        }

        public void VoltageValueChanged()
        {
            if (view.Voltage.TryParseDouble(out var value) && value > 0)
            {
                draft.Voltage = value;
            }
        }

        public void NumberOfPolesValueChanged()
        {
            if (int.TryParse(view.NumberOfPoles, out var poles) && poles > 0)
            {
                draft.NumberOfPoles = poles;
            }

            DrawCurves();
        }

        public void EfficiencyClassValueChanged()
        {
            draft.EfficiencyClass = view.EfficiencyType ?? string.Empty;
        }

        #endregion

        private Motor OpenForCreate(Motor template, Action<Motor> onSaved)
        {
            if (!CanChangeRepository())
            {
                return null;
            }

            var isCopy = template != null && !template.IsEmpty;
            if (template != null)
            {
                metric = template.Metric;
            }

            draft = template == null ? Motor.EmptyMotor(metric) : template.Clone();
            draft.Id = Guid.NewGuid();
            draft.IsCustom = true;
            draft.IsHpValueFromCatalog = false;
            if (isCopy)
            {
                // The order number is the key; a copy needs its own.
                draft.OrderNo = string.Empty;
            }

            editedOrderNo = null;
            saved = onSaved;
            Show(false);
            return draft.Clone();
        }

        private Motor OpenForEdit(Motor item, Action<Motor> onSaved)
        {
            ArgumentHelper.IsArgumentNull(item);
            if (!CanChangeRepository())
            {
                return null;
            }

            var stored = repository.GetByOrderNo(item.OrderNo);
            if (stored == null)
            {
                return null;
            }

            metric = item.Metric;
            draft = stored.Clone();
            draft.Metric = metric;
            editedOrderNo = stored.OrderNo;
            saved = onSaved;
            Show(true);
            return draft.Clone();
        }

        private void Show(bool isEdit)
        {
            if (isEdit)
            {
                view.ChangeFormHeaderTextToEdit();
            }
            else
            {
                view.ChangeFormHeaderTextToCreate();
            }

            view.IsMetricSystemSI = metric == MetricSystem.SI;
            view.InitFrequency(draft.Frequency.ToDisplayString(0), WithValue(SupplyOptions.Frequencies(metric), draft.Frequency.ToDisplayString(0)));
            view.InitVoltage(draft.Voltage.ToDisplayString(0), WithValue(SupplyOptions.Voltages(MetricSystem.SI).Concat(SupplyOptions.Voltages(MetricSystem.ASMS))
                .GroupBy(o => o.Key).Select(g => g.First())
                .OrderBy(o => o.Key.TryParseDouble(out var v) ? v : 0), draft.Voltage.ToDisplayString(0)));
            view.InitNumberOfPoles(draft.NumberOfPoles.ToString(), WithValue(SupplyOptions.NumberOfPoles(), draft.NumberOfPoles.ToString()));

            if (string.IsNullOrEmpty(draft.EfficiencyClass))
            {
                draft.EfficiencyClass = DefaultEfficiencyClass;
            }

            view.InitEfficiencyClass(draft.EfficiencyClass, WithValue(EfficiencyClasses.Select(c => new KeyValuePair<string, string>(c, c)), draft.EfficiencyClass));
            view.InitCurveTypes(draft.CurveType.ToString(), Enum.GetValues<MotorCurveType>()
                .Select(t => new KeyValuePair<string, string>(t.ToString(), LocalizationHelper.GetString("MotorCurveType_" + t + "_Description"))));
            view.InsertUnitsIntoLabels(
                UnitConverter.Unit(Quantity.Current, metric),
                UnitConverter.Unit(Quantity.Frequency, metric),
                UnitConverter.Unit(Quantity.Speed, metric),
                UnitConverter.Unit(Quantity.Voltage, metric),
                string.Empty,
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric),
                UnitConverter.Unit(Quantity.Torque, metric));

            foreach (var field in numericFields)
            {
                view.SetTextBoxProperties(field.Selector, false, field.Decimals);
                var value = field.Get(draft);
                field.Write(view, value > 0 ? UnitConverter.ToDisplay(value, field.Quantity, metric).ToDisplayString(field.Decimals) : string.Empty);
            }

            view.ArticleNo = draft.OrderNo ?? string.Empty;
            view.Manufacturer = draft.Manufacturer ?? string.Empty;
            UpdateFieldStates();
            ClearNotification();
            DrawCurves();

            isOpen = true;
            // Not awaited: the form stays open until OK or Cancel closes it.
            _ = view.Run();
        }

        /// <summary>
        /// Applies the typed value of one field when it is valid (and redraws the curves);
        /// otherwise reports it. Returns whether the value was applied.
        /// </summary>
        private bool NumericValueChanged(NumericField field)
        {
            if (!TryReadField(field, out var value, out var errorId))
            {
                RaiseFieldError(field.FieldId, errorId);
                return false;
            }

            field.Set(draft, value);
            ClearNotification();
            DrawCurves();
            return true;
        }

        /// <summary>
        /// The rated torque follows rated power and speed: M = P / (2 pi n / 60).
        /// </summary>
        private void UpdateRatedTorqueFromPower()
        {
            if (draft.RatedPower <= 0 || draft.RatedSpeed <= 0)
            {
                return;
            }

            draft.RatedTorque = draft.RatedPower * 1000.0 * 60.0 / (2 * Math.PI * draft.RatedSpeed);
            ratedTorqueField.Write(view, UnitConverter.ToDisplay(draft.RatedTorque, Quantity.Torque, metric).ToDisplayString(ratedTorqueField.Decimals));
            DrawCurves();
        }

        /// <summary>
        /// Reads every field into the draft first (so checks between fields see the final values),
        /// then checks them in order and reports the first bad one.
        /// </summary>
        private bool ReadAllFields()
        {
            draft.OrderNo = view.ArticleNo?.Trim() ?? string.Empty;
            draft.Manufacturer = view.Manufacturer?.Trim() ?? string.Empty;
            if (Enum.TryParse<MotorCurveType>(view.CurveType, out var curveType))
            {
                draft.CurveType = curveType;
            }

            if (view.Frequency.TryParseDouble(out var frequency) && frequency > 0)
            {
                draft.Frequency = frequency;
            }

            if (view.Voltage.TryParseDouble(out var voltage) && voltage > 0)
            {
                draft.Voltage = voltage;
            }

            if (int.TryParse(view.NumberOfPoles, out var poles) && poles > 0)
            {
                draft.NumberOfPoles = poles;
            }

            draft.EfficiencyClass = view.EfficiencyType ?? string.Empty;

            if (!CheckOrderNo(draft.OrderNo))
            {
                return false;
            }

            if (draft.Manufacturer.Length == 0)
            {
                RaiseFieldError(nameof(Manufacturer_Description), EmptyFieldError);
                return false;
            }

            var used = numericFields.Where(f => f.IsUsed(draft)).ToList();
            var errors = new Dictionary<NumericField, string>();
            foreach (var field in used)
            {
                var text = field.Read(view);
                if (string.IsNullOrWhiteSpace(text))
                {
                    errors[field] = EmptyFieldError;
                }
                else if (!text.TryParseDouble(out var shown))
                {
                    errors[field] = NotANumberError;
                }
                else
                {
                    field.Set(draft, UnitConverter.FromDisplay(shown, field.Quantity, metric));
                }
            }

            foreach (var field in used)
            {
                if (errors.TryGetValue(field, out var errorId))
                {
                    RaiseFieldError(field.FieldId, errorId);
                    return false;
                }

                if (!field.IsInRange(draft, field.Get(draft)))
                {
                    RaiseFieldError(field.FieldId, OutOfRangeError);
                    return false;
                }
            }

            return true;
        }

        private bool TryReadField(NumericField field, out double value, out string errorId)
        {
            value = 0;
            var text = field.Read(view);
            if (string.IsNullOrWhiteSpace(text))
            {
                errorId = EmptyFieldError;
                return false;
            }

            if (!text.TryParseDouble(out var shown))
            {
                errorId = NotANumberError;
                return false;
            }

            value = UnitConverter.FromDisplay(shown, field.Quantity, metric);
            if (!field.IsInRange(draft, value))
            {
                errorId = OutOfRangeError;
                return false;
            }

            errorId = null;
            return true;
        }

        private bool CheckOrderNo(string orderNo)
        {
            if (string.IsNullOrEmpty(orderNo))
            {
                RaiseFieldError(nameof(OrderNoColumn_Description), EmptyFieldError);
                return false;
            }

            var isOwnKey = editedOrderNo != null && string.Equals(editedOrderNo.Trim(), orderNo, StringComparison.OrdinalIgnoreCase);
            if (!isOwnKey && repository != null && !repository.OrderNoAvailable(orderNo))
            {
                RaiseFieldError(nameof(OrderNoColumn_Description), OrderNoNotAvailableError);
                return false;
            }

            ClearNotification();
            return true;
        }

        /// <summary>
        /// Without an order number only that field is open; otherwise everything is, except the
        /// pull-up and breakdown fields the curve type does not use.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (string.IsNullOrEmpty(draft.OrderNo))
            {
                view.DisableAllFieldsButArticleNo();
                return;
            }

            view.EnableAllFields();
            if (HasPullUpPoint(draft))
            {
                view.EnableRelativePullUpTorque();
                view.EnableRelativePullUpSpeed();
            }
            else
            {
                view.DisableRelativePullUpTorque();
                view.DisableRelativePullUpSpeed();
            }

            if (HasBreakdownPoint(draft))
            {
                view.EnableRelativeBreakdownTorque();
                view.EnableRelativeBreakdownSpeed();
            }
            else
            {
                view.DisableRelativeBreakdownTorque();
                view.DisableRelativeBreakdownSpeed();
            }
        }

        /// <summary>
        /// DOL torque and current over speed (rpm) of the values typed so far, with markers on the
        /// characteristic points; nothing is drawn while speed, supply or rating are missing.
        /// </summary>
        private void DrawCurves()
        {
            view.ClearCurves();
            var n0 = draft.SynchronousSpeed;
            if (n0 <= 0 || draft.RatedSpeed <= 0 || draft.EffectiveRatedTorque <= 0)
            {
                return;
            }

            var torquePoints = draft.TorquePoints().Select(p => p.Key).ToList();
            foreach (var relSpeed in CurveSpeeds(torquePoints))
            {
                var torque = UnitConverter.ToDisplay(draft.TorqueAt(relSpeed), Quantity.Torque, metric);
                view.AddDataPointToSeriesDOLTorqueOverSpeed(Math.Round(relSpeed * n0, 1), torque, torquePoints.Contains(relSpeed), false);
            }

            if (draft.RatedCurrent <= 0)
            {
                return;
            }

            var currentPoints = draft.CurrentPoints().Select(p => p.Key).ToList();
            foreach (var relSpeed in CurveSpeeds(currentPoints))
            {
                view.AddDataPointToSeriesDOLCurrentOverSpeed(Math.Round(relSpeed * n0, 1), draft.CurrentAt(relSpeed), currentPoints.Contains(relSpeed), false);
            }
        }

        /// <summary>
        /// Relative speeds 0, 0.05 .. 1 merged with the characteristic points, ascending.
        /// </summary>
        private static IEnumerable<double> CurveSpeeds(IList<double> characteristic)
        {
            return Enumerable.Range(0, 21).Select(i => i / 20.0)
                .Where(s => characteristic.All(c => Math.Abs(c - s) > 1e-3))
                .Concat(characteristic)
                .OrderBy(s => s)
                .ToList();
        }

        private bool CanChangeRepository()
        {
            if (repository != null && !repository.IsReadOnly)
            {
                return true;
            }

            RaiseReadOnlyError();
            return false;
        }

        private void RemoveImportErrors(string orderNo)
        {
            if (importErrors == null)
            {
                return;
            }

            foreach (var error in importErrors.Errors.Where(e => string.Equals(e.MotorName?.Trim(), orderNo, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                importErrors.Errors.Remove(error);
            }
        }

        private void RaiseFieldError(string fieldId, string errorId)
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), fieldId));
        }

        /// <summary>
        /// Reported on the key field: NotificationElement maps this presenter's messages by field
        /// id, so every message of it carries one.
        /// </summary>
        private void RaiseReadOnlyError()
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(ReadOnlyError), nameof(OrderNoColumn_Description)));
        }

        private static string FieldError(string fieldText, string errorId)
        {
            return fieldText + ": " + LocalizationHelper.GetString(errorId);
        }

        private NumericField Field(string fieldId)
        {
            return numericFields.Single(f => f.FieldId == fieldId);
        }

        /// <summary>
        /// The options with the given key added when they lack it (e.g. a copied motor's voltage).
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> WithValue(IEnumerable<KeyValuePair<string, string>> options, string key)
        {
            var list = options.ToList();
            if (!string.IsNullOrEmpty(key) && list.All(o => o.Key != key))
            {
                list.Add(new KeyValuePair<string, string>(key, key));
            }

            return list;
        }

        private static bool HasPullUpPoint(Motor motor)
        {
            return motor.CurveType == MotorCurveType.WithPullUpAndBreakdownTorque;
        }

        private static bool HasBreakdownPoint(Motor motor)
        {
            return motor.CurveType != MotorCurveType.StartingTorqueOnly;
        }

        /// <summary>
        /// Between half the synchronous speed and the synchronous speed (a motor runs with slip).
        /// </summary>
        private static bool IsRatedSpeedInRange(Motor motor, double value)
        {
            var n0 = motor.SynchronousSpeed;
            return n0 > 0 ? value >= 0.5 * n0 && value < n0 : value > 0 && value <= 100000;
        }

        /// <summary>
        /// Below the rated speed and above the pull-up speed.
        /// </summary>
        private static bool IsBreakdownSpeedInRange(Motor motor, double value)
        {
            if (value <= 0 || value >= 1)
            {
                return false;
            }

            var n0 = motor.SynchronousSpeed;
            if (n0 > 0 && motor.RatedSpeed > 0 && value >= motor.RatedSpeed / n0)
            {
                return false;
            }

            return !HasPullUpPoint(motor) || motor.RelPullUpSpeed <= 0 || value > motor.RelPullUpSpeed;
        }

        /// <summary>
        /// Below the breakdown speed.
        /// </summary>
        private static bool IsPullUpSpeedInRange(Motor motor, double value)
        {
            return value > 0 && value < 1 && (motor.RelBreakdownSpeed <= 0 || value < motor.RelBreakdownSpeed);
        }

        /// <summary>
        /// The pull-up (saddle) torque is not above the breakdown torque.
        /// </summary>
        private static bool IsPullUpTorqueInRange(Motor motor, double value)
        {
            return value > 0 && value <= 10 && (motor.RelBreakdownTorque <= 0 || value <= motor.RelBreakdownTorque);
        }

        private void KeepOpen()
        {
            if (isOpen)
            {
                // The OK click already set the OK element to true, which the host reads as closed.
                _ = view.Run();
            }
        }

        private void Close()
        {
            if (!isOpen)
            {
                return;
            }

            isOpen = false;
            saved = null;
            view.CloseForm();
        }

        /// <summary>
        /// One numeric field of the form: how it is read and written, its unit, its decimals, the
        /// motor value behind it (SI) and its range.
        /// </summary>
        private sealed class NumericField
        {
            private readonly Func<IMotorDataForm, string> read;
            private readonly Action<IMotorDataForm, string> write;
            private readonly Func<Motor, double, bool> isInRange;
            private readonly Func<Motor, bool> isUsed;

            public NumericField(string fieldId, Expression<Func<IMotorDataForm, string>> selector, Action<IMotorDataForm, string> write, Quantity quantity, int decimals,
                Func<Motor, double> get, Action<Motor, double> set, Func<Motor, double, bool> isInRange, Func<Motor, bool> isUsed = null)
            {
                FieldId = fieldId;
                Selector = selector;
                read = selector.Compile();
                this.write = write;
                Quantity = quantity;
                Decimals = decimals;
                Get = get;
                Set = set;
                this.isInRange = isInRange;
                this.isUsed = isUsed ?? (m => true);
            }

            public string FieldId { get; }

            public Expression<Func<IMotorDataForm, string>> Selector { get; }

            public Quantity Quantity { get; }

            public int Decimals { get; }

            public Func<Motor, double> Get { get; }

            public Action<Motor, double> Set { get; }

            public string Read(IMotorDataForm form) => read(form);

            public void Write(IMotorDataForm form, string text) => write(form, text);

            public bool IsInRange(Motor motor, double value) => isInRange(motor, value);

            public bool IsUsed(Motor motor) => isUsed(motor);
        }
    }
}
