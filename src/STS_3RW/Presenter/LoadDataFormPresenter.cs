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
    /// Drives the custom load data form: creates (empty or as a copy) and edits custom loads in the
    /// custom load repository. Either the rated power or the torque at rated speed is typed
    /// (IsRatedPowerValueBeingTyped) and the other follows from P = M 2 pi n / 60. Every field is
    /// checked when it changes and again on OK; a bad field raises a notification whose FieldId is
    /// the nameof of its *_Description member. The chart shows the load torque in percent of the
    /// torque at rated speed; the curve form (EditCurveCommandData) edits a custom curve.
    /// </summary>
    public class LoadDataFormPresenter : PresenterBase, IItemCreationService<Load>
    {
        private const string EmptyFieldError = "Validation_FieldEmpty_Error";
        private const string NotANumberError = "Validation_NotANumber_Error";
        private const string OutOfRangeError = "Validation_OutOfRange_Error";
        private const string NameNotAvailableError = "LoadDataForm_LoadNameNotAvailable_Error";
        private const string ReadOnlyError = "CustomLoadRepository_ReadOnly_Error";
        private const int PowerDecimals = 2;
        private const int TorqueDecimals = 1;
        private const int SpeedDecimals = 0;
        private const int InertiaDecimals = 4;
        private const double MaxRatedSpeed = 100000;
        private const double MaxRatedPower = 100000;
        private const double MaxTorque = 10000000;
        private const double MaxMomentOfInertia = 1000000;

        /// <summary>Largest point of a custom curve, as a factor of the torque at rated speed.</summary>
        private const double MaxRelCurveTorque = 10;

        private readonly ILoadDataForm view;
        private readonly ICustomLoadRepository repository;
        private readonly IApplicationController controller;

        private Load draft = new Load();
        private string editedDesignation;
        private Action<Load> saved;
        private MetricSystem metric = MetricSystem.SI;
        private bool isOpen;

        public LoadDataFormPresenter(ILoadDataForm view, ICustomLoadRepository repository, IApplicationController controller)
        {
            ArgumentHelper.IsArgumentNull(view);
            this.view = view;
            this.repository = repository;
            this.controller = controller;

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
        }

        #region Field descriptions (label texts; their names are the notification field ids)

        public string LoadName_Description => LocalizationHelper.GetString(nameof(LoadName_Description));

        public string ModelPropertyDescription_MomentOfInertiaLoad => LocalizationHelper.GetString(nameof(ModelPropertyDescription_MomentOfInertiaLoad));

        public string RatedSpeed_Description => LocalizationHelper.GetString(nameof(RatedSpeed_Description));

        public string RatedPower_Description => LocalizationHelper.GetString(nameof(RatedPower_Description));

        public string AbsLoadTorque_Description => LocalizationHelper.GetString(nameof(AbsLoadTorque_Description));

        #endregion

        #region IItemCreationService<Load>

        /// <inheritdoc/>
        public Load Create(Load template)
        {
            return OpenForCreate(template, null);
        }

        /// <inheritdoc/>
        public void Create(Load template, Action<Load> saved)
        {
            OpenForCreate(template, saved);
        }

        /// <inheritdoc/>
        public Load Edit(Load item)
        {
            return OpenForEdit(item, null);
        }

        /// <inheritdoc/>
        public void Edit(Load item, Action<Load> saved)
        {
            OpenForEdit(item, saved);
        }

        /// <inheritdoc/>
        public bool IsValid(Load item, out string error)
        {
            if (item == null || string.IsNullOrWhiteSpace(item.Designation))
            {
                error = FieldError(LoadName_Description, EmptyFieldError);
                return false;
            }

            if (!IsRatedSpeedInRange(item.RatedSpeed))
            {
                error = FieldError(RatedSpeed_Description, OutOfRangeError);
                return false;
            }

            if (!IsRatedPowerInRange(item.RatedPower))
            {
                error = FieldError(RatedPower_Description, OutOfRangeError);
                return false;
            }

            if (!IsTorqueInRange(item.AbsTorqueAtRatedSpeed))
            {
                error = FieldError(AbsLoadTorque_Description, OutOfRangeError);
                return false;
            }

            if (!IsMomentOfInertiaInRange(item.MomentOfInertia))
            {
                error = FieldError(ModelPropertyDescription_MomentOfInertiaLoad, OutOfRangeError);
                return false;
            }

            if (item.GearRatio <= 0)
            {
                error = FieldError(LocalizationHelper.GetString("GearRatio_Description"), OutOfRangeError);
                return false;
            }

            if (item.CurveType == LoadCurveType.Custom && !IsCurveValid(item.CurvePoints))
            {
                error = FieldError(LocalizationHelper.GetString("LoadTorqueCurve_Description"), OutOfRangeError);
                return false;
            }

            error = null;
            return true;
        }

        #endregion

        /// <summary>
        /// Adds a load read from a template when it passes the form's checks and its designation is
        /// free; error says why not otherwise.
        /// </summary>
        public bool TryAdd(Load load, out string error)
        {
            if (repository == null || repository.IsReadOnly)
            {
                error = LocalizationHelper.GetString(ReadOnlyError);
                return false;
            }

            if (!IsValid(load, out error))
            {
                return false;
            }

            if (!repository.PrimaryKeyAvailable(load.Designation.Trim()))
            {
                error = FieldError(LoadName_Description, NameNotAvailableError);
                return false;
            }

            var stored = new Load(load, false)
            {
                Designation = load.Designation.Trim(),
                LoadType = LoadType.Custom,
                IsCustom = true
            };
            if (stored.Id == Guid.Empty)
            {
                stored.Id = Guid.NewGuid();
            }

            repository.Add(stored);
            return true;
        }

        #region View handlers

        /// <summary>
        /// Checks all fields; a bad one is reported and the form stays open. Otherwise the load is
        /// stored (added, or updated under its old designation, which publishes ItemUpdated), the
        /// form closes and the caller gets the stored load.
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

            var load = new Load(draft, false)
            {
                Designation = draft.Designation.Trim(),
                LoadType = LoadType.Custom,
                IsCustom = true,
                Metric = metric
            };

            if (editedDesignation == null)
            {
                repository.Add(load);
            }
            else
            {
                repository.Update(editedDesignation, load);
            }

            var stored = repository.GetByDesignation(load.Designation) ?? load;
            stored.ChangeMetric(metric);
            if (editedDesignation != null)
            {
                EventAggregator.Instance.Publish(new ItemUpdated<Load>(new Load(stored, false)));
            }

            var callback = saved;
            Close();
            callback?.Invoke(stored);
        }

        public void CancelButtonClicked()
        {
            Close();
        }

        /// <summary>
        /// Empties the numeric fields and puts the curve back to its type's standard shape; the
        /// name and curve type stay.
        /// </summary>
        public void ClearFormButtonClicked()
        {
            draft.RatedPower = 0;
            draft.RatedSpeed = 0;
            draft.AbsTorqueAtRatedSpeed = 0;
            draft.MomentOfInertia = 0;
            draft.CurvePoints = Load.DefaultCurvePoints(draft.CurveType == LoadCurveType.Custom ? LoadCurveType.Linear : draft.CurveType);
            view.RatedPower = string.Empty;
            view.RatedSpeed = string.Empty;
            view.AbsLoadTorqueAtRatedSpeed = string.Empty;
            view.MomentOfInertia = string.Empty;
            view.MotorRatedSpeed = string.Empty;
            ClearNotification();
            DrawCurve();
        }

        /// <summary>
        /// Opens the curve form for the eleven torque points; its OK makes the curve custom.
        /// </summary>
        public void EditButtonClicked()
        {
            var load = new Load(draft, false);
            if (load.CurveType != LoadCurveType.Custom)
            {
                // The curve form starts from the shape shown now.
                load.CurvePoints = Load.DefaultCurvePoints(load.CurveType);
            }

            controller.Execute(new EditCurveCommandData(load, metric, CurveChanged));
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

            view.RatedPower = ConvertShown(view.RatedPower, Quantity.Power, newMetric, PowerDecimals);
            view.AbsLoadTorqueAtRatedSpeed = ConvertShown(view.AbsLoadTorqueAtRatedSpeed, Quantity.Torque, newMetric, TorqueDecimals);
            view.MomentOfInertia = ConvertShown(view.MomentOfInertia, Quantity.MomentOfInertia, newMetric, InertiaDecimals);
            metric = newMetric;
            draft.ChangeMetric(metric);
            view.FormatMetricDependentLabels(
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric),
                UnitConverter.Unit(Quantity.Torque, metric));
        }

        /// <summary>
        /// Switching to a custom curve starts from the shape shown before.
        /// </summary>
        public void SelectedLoadCurveTypeChanged()
        {
            if (!Enum.TryParse<LoadCurveType>(view.LoadCurveType, out var curveType) || curveType == draft.CurveType)
            {
                return;
            }

            if (curveType == LoadCurveType.Custom)
            {
                draft.CurvePoints = Load.DefaultCurvePoints(draft.CurveType);
            }

            draft.CurveType = curveType;
            DrawCurve();
        }

        /// <summary>
        /// The designation is the load's key: it must be given (the other fields stay disabled
        /// until it is) and must not belong to another custom load.
        /// </summary>
        public void LoadNameValueChanged()
        {
            draft.Designation = view.LoadName?.Trim() ?? string.Empty;
            UpdateFieldStates();
            CheckDesignation(draft.Designation);
        }

        public void LoadMomentOfInertiaValueChanged()
        {
            if (TryRead(view.MomentOfInertia, Quantity.MomentOfInertia, IsMomentOfInertiaInRange, nameof(ModelPropertyDescription_MomentOfInertiaLoad), out var value))
            {
                draft.MomentOfInertia = value;
                ClearNotification();
            }
        }

        public void RatedSpeedValueChanged()
        {
            if (TryRead(view.RatedSpeed, Quantity.Speed, IsRatedSpeedInRange, nameof(RatedSpeed_Description), out var value))
            {
                draft.RatedSpeed = value;
                ClearNotification();
                UpdateDependentRating();
                ShowMotorRatedSpeed();
                DrawCurve();
            }
        }

        public void RatedPowerValueChanged()
        {
            if (TryRead(view.RatedPower, Quantity.Power, IsRatedPowerInRange, nameof(RatedPower_Description), out var value))
            {
                draft.RatedPower = value;
                ClearNotification();
                UpdateDependentRating();
            }
        }

        public void LoadTorqueAtRatedSpeedNominalChanged()
        {
            if (TryRead(view.AbsLoadTorqueAtRatedSpeed, Quantity.Torque, IsTorqueInRange, nameof(AbsLoadTorque_Description), out var value))
            {
                draft.AbsTorqueAtRatedSpeed = value;
                ClearNotification();
                UpdateDependentRating();
            }
        }

        /// <summary>
        /// Re-applies the toggle so that only the typed one of power and torque is enabled.
        /// </summary>
        public void RatedPowerTypeChecked()
        {
            view.IsRatedPowerValueBeingTyped = view.IsRatedPowerValueBeingTyped;
        }

        #endregion

        private Load OpenForCreate(Load template, Action<Load> onSaved)
        {
            if (!CanChangeRepository())
            {
                return null;
            }

            if (template != null)
            {
                metric = template.Metric;
            }

            var isCopy = template != null && !string.IsNullOrWhiteSpace(template.Designation);
            draft = template == null ? new Load { Metric = metric } : new Load(template, true);
            draft.LoadType = LoadType.Custom;
            draft.IsCustom = true;
            if (draft.GearRatio <= 0)
            {
                draft.GearRatio = 1;
            }

            if (isCopy)
            {
                // The designation is the key; a copy needs its own.
                draft.Designation = string.Empty;
            }

            editedDesignation = null;
            saved = onSaved;
            Show(false);
            return new Load(draft, false);
        }

        private Load OpenForEdit(Load item, Action<Load> onSaved)
        {
            ArgumentHelper.IsArgumentNull(item);
            if (!CanChangeRepository())
            {
                return null;
            }

            var stored = repository.GetByDesignation(item.Designation);
            if (stored == null)
            {
                return null;
            }

            metric = item.Metric;
            draft = new Load(stored, false);
            draft.ChangeMetric(metric);
            editedDesignation = stored.Designation;
            saved = onSaved;
            Show(true);
            return new Load(draft, false);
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
            view.UpdateCurveTypeOptions(Enum.GetValues<LoadCurveType>()
                .Select(t => new KeyValuePair<string, string>(t.ToString(), LocalizationHelper.GetString("LoadCurveType_" + t + "_Description"))));
            view.LoadCurveType = draft.CurveType.ToString();
            view.InsertUnitsIntoLabels(
                UnitConverter.Unit(Quantity.Torque, metric),
                UnitConverter.Unit(Quantity.Speed, metric),
                UnitConverter.Unit(Quantity.Power, metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, metric),
                UnitConverter.Unit(Quantity.Speed, metric));
            view.SetTextBoxProperties(f => f.RatedPower, PowerDecimals);
            view.SetTextBoxProperties(f => f.AbsLoadTorqueAtRatedSpeed, TorqueDecimals);
            view.SetTextBoxProperties(f => f.RatedSpeed, SpeedDecimals);
            view.SetTextBoxProperties(f => f.MomentOfInertia, InertiaDecimals);

            view.LoadName = draft.Designation ?? string.Empty;
            view.RatedPower = Shown(draft.RatedPower, Quantity.Power, PowerDecimals);
            view.AbsLoadTorqueAtRatedSpeed = Shown(draft.AbsTorqueAtRatedSpeed, Quantity.Torque, TorqueDecimals);
            view.RatedSpeed = Shown(draft.RatedSpeed, Quantity.Speed, SpeedDecimals);
            view.MomentOfInertia = Shown(draft.MomentOfInertia, Quantity.MomentOfInertia, InertiaDecimals);
            view.GearRatio = draft.GearRatio.ToDisplayString(2);
            ShowMotorRatedSpeed();

            // A load stored with a torque only was typed as torque.
            view.IsRatedPowerValueBeingTyped = !(draft.RatedPower <= 0 && draft.AbsTorqueAtRatedSpeed > 0);
            UpdateFieldStates();
            ClearNotification();
            DrawCurve();

            isOpen = true;
            // Not awaited: the form stays open until OK or Cancel closes it.
            _ = view.Run();
        }

        private void CurveChanged(double[] points)
        {
            if (points == null || points.Length != Load.CurvePointCount)
            {
                return;
            }

            draft.CurvePoints = points.ToArray();
            draft.CurveType = LoadCurveType.Custom;
            view.LoadCurveType = LoadCurveType.Custom.ToString();
            DrawCurve();
        }

        /// <summary>
        /// The one of power and torque that is not typed follows from the other and the rated
        /// speed: P = M 2 pi n / 60.
        /// </summary>
        private void UpdateDependentRating()
        {
            if (draft.RatedSpeed <= 0)
            {
                return;
            }

            var omega = 2 * Math.PI * draft.RatedSpeed / 60.0;
            if (view.IsRatedPowerValueBeingTyped)
            {
                if (draft.RatedPower > 0)
                {
                    draft.AbsTorqueAtRatedSpeed = draft.RatedPower * 1000.0 / omega;
                    view.AbsLoadTorqueAtRatedSpeed = Shown(draft.AbsTorqueAtRatedSpeed, Quantity.Torque, TorqueDecimals);
                }
            }
            else if (draft.AbsTorqueAtRatedSpeed > 0)
            {
                draft.RatedPower = draft.AbsTorqueAtRatedSpeed * omega / 1000.0;
                view.RatedPower = Shown(draft.RatedPower, Quantity.Power, PowerDecimals);
            }
        }

        private void ShowMotorRatedSpeed()
        {
            view.MotorRatedSpeed = draft.RatedSpeed > 0 ? (draft.RatedSpeed * draft.GearRatio).ToDisplayString(SpeedDecimals) : string.Empty;
        }

        /// <summary>
        /// Reads every field into the draft, then checks them in form order and reports the first
        /// bad one; the rating that is not typed is recomputed from the typed one.
        /// </summary>
        private bool ReadAllFields()
        {
            draft.Designation = view.LoadName?.Trim() ?? string.Empty;
            if (Enum.TryParse<LoadCurveType>(view.LoadCurveType, out var curveType))
            {
                if (curveType == LoadCurveType.Custom && draft.CurveType != LoadCurveType.Custom)
                {
                    draft.CurvePoints = Load.DefaultCurvePoints(draft.CurveType);
                }

                draft.CurveType = curveType;
            }

            if (!CheckDesignation(draft.Designation))
            {
                return false;
            }

            if (!TryRead(view.RatedSpeed, Quantity.Speed, IsRatedSpeedInRange, nameof(RatedSpeed_Description), out var speed))
            {
                return false;
            }

            draft.RatedSpeed = speed;
            if (view.IsRatedPowerValueBeingTyped)
            {
                if (!TryRead(view.RatedPower, Quantity.Power, IsRatedPowerInRange, nameof(RatedPower_Description), out var power))
                {
                    return false;
                }

                draft.RatedPower = power;
            }
            else
            {
                if (!TryRead(view.AbsLoadTorqueAtRatedSpeed, Quantity.Torque, IsTorqueInRange, nameof(AbsLoadTorque_Description), out var torque))
                {
                    return false;
                }

                draft.AbsTorqueAtRatedSpeed = torque;
            }

            UpdateDependentRating();

            if (!TryRead(view.MomentOfInertia, Quantity.MomentOfInertia, IsMomentOfInertiaInRange, nameof(ModelPropertyDescription_MomentOfInertiaLoad), out var inertia))
            {
                return false;
            }

            draft.MomentOfInertia = inertia;
            return true;
        }

        /// <summary>
        /// Parses a shown value to SI and checks its range; a bad value is reported for fieldId.
        /// </summary>
        private bool TryRead(string text, Quantity quantity, Func<double, bool> isInRange, string fieldId, out double value)
        {
            value = 0;
            string errorId = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                errorId = EmptyFieldError;
            }
            else if (!text.TryParseDouble(out var shown))
            {
                errorId = NotANumberError;
            }
            else
            {
                value = UnitConverter.FromDisplay(shown, quantity, metric);
                if (!isInRange(value))
                {
                    errorId = OutOfRangeError;
                }
            }

            if (errorId == null)
            {
                return true;
            }

            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), fieldId));
            return false;
        }

        private bool CheckDesignation(string designation)
        {
            string errorId = null;
            if (string.IsNullOrEmpty(designation))
            {
                errorId = EmptyFieldError;
            }
            else
            {
                var isOwnKey = editedDesignation != null && string.Equals(editedDesignation.Trim(), designation, StringComparison.OrdinalIgnoreCase);
                if (!isOwnKey && repository != null && !repository.PrimaryKeyAvailable(designation))
                {
                    errorId = NameNotAvailableError;
                }
            }

            if (errorId != null)
            {
                RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), nameof(LoadName_Description)));
                return false;
            }

            ClearNotification();
            return true;
        }

        /// <summary>
        /// Without a designation only that field is open; otherwise everything is, with only the
        /// typed one of power and torque enabled.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (string.IsNullOrEmpty(draft.Designation))
            {
                view.DisableAllFieldsButLoadName();
                return;
            }

            view.EnableAllFields();
            view.IsRatedPowerValueBeingTyped = view.IsRatedPowerValueBeingTyped;
        }

        /// <summary>
        /// Load torque in percent of the torque at rated speed over the speed (rpm, or percent of
        /// the rated speed while that is not known) at the eleven curve points.
        /// </summary>
        private void DrawCurve()
        {
            view.ClearCurve();
            var isCustom = draft.CurveType == LoadCurveType.Custom;
            for (var i = 0; i < Load.CurvePointCount; i++)
            {
                var relSpeed = i / (double)(Load.CurvePointCount - 1);
                var x = draft.RatedSpeed > 0 ? relSpeed * draft.RatedSpeed : relSpeed * 100.0;
                view.AddDataPointToLoadTorqueCurve(Math.Round(x, 1), draft.RelTorqueAt(relSpeed) * 100.0, isCustom, false);
            }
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

        private string Shown(double si, Quantity quantity, int decimals)
        {
            return si > 0 ? UnitConverter.ToDisplay(si, quantity, metric).ToDisplayString(decimals) : string.Empty;
        }

        private string ConvertShown(string text, Quantity quantity, MetricSystem newMetric, int decimals)
        {
            if (!text.TryParseDouble(out var shown))
            {
                return text;
            }

            var si = UnitConverter.FromDisplay(shown, quantity, metric);
            return UnitConverter.ToDisplay(si, quantity, newMetric).ToDisplayString(decimals);
        }

        /// <summary>
        /// Reported on the key field: NotificationElement maps this presenter's messages by field
        /// id, so every message of it carries one.
        /// </summary>
        private void RaiseReadOnlyError()
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(ReadOnlyError), nameof(LoadName_Description)));
        }

        private static string FieldError(string fieldText, string errorId)
        {
            return fieldText + ": " + LocalizationHelper.GetString(errorId);
        }

        private static bool IsRatedSpeedInRange(double value) => value > 0 && value <= MaxRatedSpeed;

        private static bool IsRatedPowerInRange(double value) => value > 0 && value <= MaxRatedPower;

        private static bool IsTorqueInRange(double value) => value > 0 && value <= MaxTorque;

        private static bool IsMomentOfInertiaInRange(double value) => value > 0 && value <= MaxMomentOfInertia;

        /// <summary>
        /// Eleven points between 0 and MaxRelCurveTorque.
        /// </summary>
        internal static bool IsCurveValid(double[] points)
        {
            return points != null && points.Length == Load.CurvePointCount && points.All(p => p >= 0 && p <= MaxRelCurveTorque);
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
    }
}
