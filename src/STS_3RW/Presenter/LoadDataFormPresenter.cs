/*
 * Drives the custom load data form on top of the shared item-form base, which opens it with a
 * draft load held in SI units. Each field handler reads one typed value through TryRead. A valid
 * value then derives whichever of rated power and torque is not typed, and refreshes the
 * motor-side speed and the drawn curve. On OK the base calls ReadAllFields, which rereads name,
 * curve type, speed, the typed one of power and torque, and inertia, stopping at the first bad
 * one. IsValid applies the same ranges without the view, for loads read from import templates. The
 * curve form hands edited points back through CurveChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Commands;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Drives the custom load data form: creates (empty or as a copy) and edits custom loads.
    /// Either the rated power or the torque at rated speed is typed (IsRatedPowerValueBeingTyped)
    /// and the other follows; the curve form edits a custom curve.
    /// </summary>
    public class LoadDataFormPresenter : ItemDataFormPresenter<Load>
    {
        private readonly ILoadDataForm view;
        private readonly IApplicationController controller;
        /// <summary>
        /// Each field pairs a text property of the view with an SI property of the draft. The range
        /// lambdas ignore the load and check only the SI value; for example, rated speed must lie
        /// in (0, 100000].
        /// </summary>
        private readonly NumericField<ILoadDataForm> ratedSpeed;
        private readonly NumericField<ILoadDataForm> ratedPower;
        private readonly NumericField<ILoadDataForm> torque;
        private readonly NumericField<ILoadDataForm> momentOfInertia;
        private readonly NumericField<ILoadDataForm>[] numericFields;

        public LoadDataFormPresenter(ILoadDataForm view, ICustomLoadRepository repository, IApplicationController controller)
            : base(repository, view.Run, view.CloseForm, nameof(LoadName_Description), "LoadDataForm_LoadNameNotAvailable_Error", "CustomLoadRepository_ReadOnly_Error")
        {
            this.view = view;
            this.controller = controller;
            // A draft exists from construction on, so a handler called before the first Create or
            // Edit still has a load to write to.
            Draft = new Load();
            ratedSpeed = new(nameof(RatedSpeed_Description), f => f.RatedSpeed, l => l.RatedSpeed, Quantity.Speed, 0, (l, v) => v > 0 && v <= 100000);
            ratedPower = new(nameof(RatedPower_Description), f => f.RatedPower, l => l.RatedPower, Quantity.Power, 2, (l, v) => v > 0 && v <= 100000);
            torque = new(nameof(AbsLoadTorque_Description), f => f.AbsLoadTorqueAtRatedSpeed, l => l.AbsTorqueAtRatedSpeed, Quantity.Torque, 1, (l, v) => v > 0 && v <= 10000000);
            momentOfInertia = new(nameof(ModelPropertyDescription_MomentOfInertiaLoad), f => f.MomentOfInertia, l => l.MomentOfInertia, Quantity.MomentOfInertia, 4,
                (l, v) => v > 0 && v <= 1000000);
            // Order of the checks: the first bad field is the one reported.
            numericFields = new[] { ratedSpeed, ratedPower, torque, momentOfInertia };

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
        }

        #region Field descriptions (label texts; their names are the notification field ids)

        public string LoadName_Description => Text();

        public string ModelPropertyDescription_MomentOfInertiaLoad => Text();

        public string RatedSpeed_Description => Text();

        public string RatedPower_Description => Text();

        public string AbsLoadTorque_Description => Text();

        #endregion

        /// <summary>
        /// Checks run in a fixed order: designation, the numeric ranges, gear ratio, then a custom
        /// curve. Power and torque are both checked whatever was typed, so a template row needs
        /// both in range. For example, Designation "Fan" with RatedSpeed 1500 and RatedPower 0
        /// reports the rated power field as out of range.
        /// </summary>
        public override bool IsValid(Load item, out string error)
        {
            error = null;
            // Worked out up front, but reported only when the designation is present. Because
            // FirstOrDefault follows numericFields order, speed is named before power when both
            // are bad.
            var badField = numericFields.FirstOrDefault(f => !f.IsInRange(item, f.Get(item)));
            if (string.IsNullOrWhiteSpace(item.Designation))
            {
                error = FieldError(LoadName_Description, EmptyFieldError);
            }
            else if (badField != null)
            {
                error = FieldError(LocalizationHelper.GetString(badField.FieldId), OutOfRangeError);
            }
            else if (item.GearRatio <= 0)
            {
                error = FieldError(LocalizationHelper.GetString("GearRatio_Description"), OutOfRangeError);
            }
            else if (item.CurveType == LoadCurveType.Custom && !IsCurveValid(item.CurvePoints))
            {
                error = FieldError(LocalizationHelper.GetString("LoadTorqueCurve_Description"), OutOfRangeError);
            }

            return error == null;
        }

        #region View handlers

        /// <summary>
        /// Empties the numeric fields and puts the curve back to its type's standard shape; the
        /// name and curve type stay.
        /// </summary>
        public void ClearFormButtonClicked()
        {
            // Sets every numeric draft value to 0 and empties its box; the gear ratio is not
            // touched.
            ClearValues(numericFields, view);

            // A custom curve falls back to the linear shape while its type stays Custom; any other
            // type gets its own default points.
            Draft.CurvePoints = Load.DefaultCurvePoints(Draft.CurveType == LoadCurveType.Custom ? LoadCurveType.Linear : Draft.CurveType);
            view.MotorRatedSpeed = string.Empty;
            ClearNotification();
            DrawCurve();
        }

        /// <summary>
        /// Opens the curve form for the eleven torque points; its OK makes the curve custom.
        /// </summary>
        public void EditButtonClicked()
        {
            // The curve form gets a copy, so the draft changes only when CurveChanged runs on its
            // OK.
            controller.Execute(new EditCurveCommandData(new Load(Draft, false), Metric, CurveChanged));
        }

        public void MetricChanged()
        {
            // SwitchMetric returns false when the unit system is the same, so the labels are
            // rewritten only on a real change.
            if (SwitchMetric(numericFields, view, view.IsMetricSystemSI))
            {
                view.FormatMetricDependentLabels(
                    UnitConverter.Unit(Quantity.Power, Metric),
                    UnitConverter.Unit(Quantity.MomentOfInertia, Metric),
                    UnitConverter.Unit(Quantity.Torque, Metric));
            }
        }

        /// <summary>
        /// Switching to a custom curve starts from the shape shown before.
        /// </summary>
        public void SelectedLoadCurveTypeChanged()
        {
            ReadCurveType();
            DrawCurve();
        }

        public void LoadNameValueChanged()
        {
            // A null name becomes empty. That closes every other field through UpdateFieldStates
            // and raises the empty-field error through CheckKey.
            Draft.Designation = view.LoadName?.Trim() ?? string.Empty;
            UpdateFieldStates();
            CheckKey(Draft.Designation);
        }

        public void LoadMomentOfInertiaValueChanged()
        {
            // On a bad value TryRead reports it, and the draft keeps its previous inertia.
            TryRead(momentOfInertia, view);
        }

        public void RatedSpeedValueChanged()
        {
            // The dependent rating, the motor speed and the curve's x axis all use RatedSpeed, so
            // they are refreshed only after a valid speed.
            if (TryRead(ratedSpeed, view))
            {
                UpdateDependentRating();
                ShowMotorRatedSpeed();
                DrawCurve();
            }
        }

        public void RatedPowerValueChanged()
        {
            if (TryRead(ratedPower, view))
            {
                UpdateDependentRating();
            }
        }

        public void LoadTorqueAtRatedSpeedNominalChanged()
        {
            if (TryRead(torque, view))
            {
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

        /// <summary>
        /// Eleven points between 0 and 10 times the torque at rated speed.
        /// </summary>
        internal static bool IsCurveValid(double[] points)
        {
            // Points are relative to the torque at rated speed, so 10 stands for 1000 percent. A
            // null array or one of the wrong length fails.
            return points != null && points.Length == Load.CurvePointCount && points.All(p => p >= 0 && p <= 10);
        }

        protected override string KeyOf(Load item) => item.Designation;

        protected override MetricSystem MetricOf(Load item) => item.Metric;

        protected override Load Copy(Load item, MetricSystem metric)
        {
            // Every copy is marked custom and carries the metric it is shown in, whatever the
            // source load was.
            return new Load(item, false) { LoadType = LoadType.Custom, IsCustom = true, Metric = metric };
        }

        protected override Load NewDraft(Load template)
        {
            // Create sets Metric from the template before this runs; an empty draft takes the
            // metric currently held.
            var load = Copy(template ?? new Load(), Metric);
            // Copy keeps the Id, so a new Id keeps the new load apart from its template.
            load.Id = Guid.NewGuid();
            // The designation is the key; a copy needs its own.
            load.Designation = string.Empty;
            return load;
        }

        protected override void Show(bool isEdit)
        {
            if (isEdit)
            {
                view.ChangeFormHeaderTextToEdit();
            }
            else
            {
                view.ChangeFormHeaderTextToCreate();
            }

            view.IsMetricSystemSI = Metric == MetricSystem.SI;
            view.UpdateCurveTypeOptions(Enum.GetValues<LoadCurveType>()
                .Select(t => new KeyValuePair<string, string>(t.ToString(), LocalizationHelper.GetString("LoadCurveType_" + t + "_Description"))));
            view.LoadCurveType = Draft.CurveType.ToString();
            view.InsertUnitsIntoLabels(
                UnitConverter.Unit(Quantity.Torque, Metric),
                UnitConverter.Unit(Quantity.Speed, Metric),
                UnitConverter.Unit(Quantity.Power, Metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, Metric),
                UnitConverter.Unit(Quantity.Speed, Metric));
            // Sets each box's decimals, then shows the SI value converted to Metric; zero or
            // negative values show as an empty box.
            foreach (var field in numericFields)
            {
                view.SetTextBoxProperties(field.Selector, field.Decimals);
                ShowValue(field, view);
            }

            view.LoadName = Draft.Designation;
            view.GearRatio = Draft.GearRatio.ToDisplayString(2);
            ShowMotorRatedSpeed();

            // A load stored with a torque only was typed as torque.
            view.IsRatedPowerValueBeingTyped = !(Draft.RatedPower <= 0 && Draft.AbsTorqueAtRatedSpeed > 0);
            // Runs after the toggle is set, so an empty name still leaves only the name field
            // open.
            UpdateFieldStates();
            DrawCurve();
        }

        protected override bool ReadAllFields()
        {
            Draft.Designation = view.LoadName?.Trim() ?? string.Empty;
            ReadCurveType();
            // Short-circuits at the first bad field, which is the one reported. Only the typed one
            // of power and torque is read; the other is derived.
            var ok = CheckKey(Draft.Designation)
                && TryRead(ratedSpeed, view)
                && TryRead(view.IsRatedPowerValueBeingTyped ? ratedPower : torque, view);
            if (ok)
            {
                // Derived before inertia is read, so a bad inertia still leaves power and torque
                // consistent with each other.
                UpdateDependentRating();
            }

            return ok && TryRead(momentOfInertia, view);
        }

        private void ReadCurveType()
        {
            // An unknown text or an unchanged type leaves the draft as it is.
            if (Enum.TryParse<LoadCurveType>(view.LoadCurveType, out var curveType) && curveType != Draft.CurveType)
            {
                if (curveType == LoadCurveType.Custom)
                {
                    // Seeds the custom points from the previous type's default shape, so the drawn
                    // curve does not jump.
                    Draft.CurvePoints = Load.DefaultCurvePoints(Draft.CurveType);
                }

                Draft.CurveType = curveType;
            }
        }

        private void CurveChanged(double[] points)
        {
            // Copied, so later changes to the curve form's array do not reach the draft.
            Draft.CurvePoints = points.ToArray();
            Draft.CurveType = LoadCurveType.Custom;
            view.LoadCurveType = LoadCurveType.Custom.ToString();
            DrawCurve();
        }

        /// <summary>
        /// The one of power and torque that is not typed follows: P = M 2 pi n / 60.
        /// </summary>
        private void UpdateDependentRating()
        {
            // Angular speed from rpm. For example, 1500 gives about 157.08; a typed power of 30
            // then gives a torque of 30 × 1000 / 157.08 ≈ 191.0.
            var omega = 2 * Math.PI * Draft.RatedSpeed / 60.0;
            if (omega <= 0)
            {
                // With no valid speed yet, omega is 0 and the division would fail, so nothing is
                // derived.
                return;
            }

            if (view.IsRatedPowerValueBeingTyped)
            {
                // A non-positive typed value leaves the other rating unchanged.
                if (Draft.RatedPower > 0)
                {
                    Draft.AbsTorqueAtRatedSpeed = Draft.RatedPower * 1000.0 / omega;
                    ShowValue(torque, view);
                }
            }
            else if (Draft.AbsTorqueAtRatedSpeed > 0)
            {
                Draft.RatedPower = Draft.AbsTorqueAtRatedSpeed * omega / 1000.0;
                ShowValue(ratedPower, view);
            }
        }

        private void ShowMotorRatedSpeed()
        {
            // The product of load speed and gear ratio, with no decimals; for example, 1500 with
            // ratio 2 shows "3000".
            view.MotorRatedSpeed = Draft.RatedSpeed > 0 ? (Draft.RatedSpeed * Draft.GearRatio).ToDisplayString(0) : string.Empty;
        }

        /// <summary>
        /// Without a designation only that field is open.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (string.IsNullOrEmpty(Draft.Designation))
            {
                view.DisableAllFieldsButLoadName();
                return;
            }

            view.EnableAllFields();
            // Enabling opens every field, so the toggle is re-applied to close again the one of
            // power and torque that is not typed.
            view.IsRatedPowerValueBeingTyped = view.IsRatedPowerValueBeingTyped;
        }

        /// <summary>
        /// Load torque in percent of the torque at rated speed over the speed (rpm, or percent
        /// while the rated speed is not known).
        /// </summary>
        private void DrawCurve()
        {
            view.ClearCurve();
            var isCustom = Draft.CurveType == LoadCurveType.Custom;
            for (var i = 0; i < Load.CurvePointCount; i++)
            {
                // Steps of 0.1 from 0 to 1 over the eleven points. For example, i = 3 with rated
                // speed 1500 gives x = 450; the y value is the relative torque in percent.
                var relSpeed = i / (double)(Load.CurvePointCount - 1);
                var x = Draft.RatedSpeed > 0 ? relSpeed * Draft.RatedSpeed : relSpeed * 100.0;
                view.AddDataPointToLoadTorqueCurve(Math.Round(x, 1), Draft.RelTorqueAt(relSpeed) * 100.0, isCustom, false);
            }
        }
    }
}
