/*
 * Drives the form that creates and edits one custom motor, held as Draft. Each view change handler
 * reads its field into Draft, checks it, updates which fields are enabled and redraws the DOL
 * curves. The numericFields table is used by every numeric step: showing, clearing, unit
 * switching, reading and the checks in IsValid and ReadAllFields. Rated torque is recomputed from
 * rated power and speed whenever either is accepted. Limits that depend on other fields (rated
 * speed, breakdown and pull-up points) read those fields from the same Draft, so the order of
 * reads matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Interface;
using STS_3RW.ViewAbstraction;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Drives the custom motor data form: creates (empty or as a copy) and edits custom motors.
    /// Every field is checked when it changes and again on OK. The form shows the DOL torque and
    /// current curves of the values typed so far.
    /// </summary>
    public class MotorDataFormPresenter : ItemDataFormPresenter<Motor>
    {
        /// <summary>
        /// Keys and display texts of the efficiency class choice; Show adds any other class a
        /// copied motor already has.
        /// </summary>
        private static readonly string[] EfficiencyClasses = { "IE1", "IE2", "IE3", "IE4" };

        private readonly IMotorDataForm view;
        /// <summary>
        /// Shared with the selection form, which shows these rows; DropImportErrors removes entries
        /// from it.
        /// </summary>
        private readonly IMotorImportErrorContainer importErrors;
        /// <summary>
        /// Each entry ties a field id to its view text box, its Motor property, its unit quantity,
        /// its decimal places and its range check. Some entries also take a condition on the curve
        /// type, which decides whether the field applies.
        /// </summary>
        private readonly List<NumericField<IMotorDataForm>> numericFields;

        public MotorDataFormPresenter(IMotorDataForm view, ICustomMotorRepository repository, IApplicationController controller, IMotorImportErrorContainer importErrors)
            : base(repository, view.Run, view.CloseForm, nameof(OrderNoColumn_Description), "MotorDataForm_OrderNoNotAvailable_Error", "CustomMotorRepository_ReadOnly_Error")
        {
            this.view = view;
            this.importErrors = importErrors;
            // A motor stored under an order number that failed to import is no longer an error.
            Stored = DropImportErrors;
            // Start value until the base class sets a new draft through NewDraft or Copy.
            Draft = Motor.EmptyMotor(MetricSystem.SI);

            // Order of the checks on OK: the first bad field is the one reported.
            numericFields = new List<NumericField<IMotorDataForm>>
            {
                new(nameof(RatedPower_Description), f => f.RatedPower, m => m.RatedPower, Quantity.Power, 2, (m, v) => v > 0 && v <= 10000),
                new(nameof(RatedCurrent_Description), f => f.RatedCurrent, m => m.RatedCurrent, Quantity.Current, 2, (m, v) => v > 0 && v <= 20000),
                new(nameof(RatedSpeed_Description), f => f.RatedSpeed, m => m.RatedSpeed, Quantity.Speed, 0, IsRatedSpeedInRange),
                new(nameof(RatedTorque_Description), f => f.RatedTorque, m => m.RatedTorque, Quantity.Torque, 1, (m, v) => v > 0 && v <= 200000),
                new(nameof(MomentOfInertiaColumn_Description), f => f.MomentOfInertia, m => m.MomentOfInertia, Quantity.MomentOfInertia, 4, (m, v) => v > 0 && v <= 10000),
                new(nameof(StartingCurrentFactorColumn_Description), f => f.StartingCurrentFactor, m => m.StartingCurrentFactor, Quantity.None, 2, (m, v) => v >= 1 && v <= 20),
                new(nameof(ModelPropertyDescription_RelativeStartingTorque), f => f.RelativeStartingTorque, m => m.RelStartingTorque, Quantity.None, 2, (m, v) => v > 0 && v <= 10),
                new(nameof(RelativeBreakdownTorque_Description), f => f.RelativeBreakdownTorque, m => m.RelBreakdownTorque, Quantity.None, 2, (m, v) => v > 1 && v <= 10, HasBreakdownPoint),
                new(nameof(RelativeBreakdownSpeed_Description), f => f.RelativeBreakdownSpeed, m => m.RelBreakdownSpeed, Quantity.None, 2, IsBreakdownSpeedInRange, HasBreakdownPoint),
                new(nameof(ModelPropertyDescription_RelativePullUpTorque), f => f.RelativePullUpTorque, m => m.RelPullUpTorque, Quantity.None, 2, IsPullUpTorqueInRange, HasPullUpPoint),
                new(nameof(ModelPropertyDescription_RelativePullUpSpeed), f => f.RelativePullUpSpeed, m => m.RelPullUpSpeed, Quantity.None, 2, IsPullUpSpeedInRange, HasPullUpPoint)
            };

            // Builds the view's elements, which StsEngine registers right after construction.
            view.Presenter = this;
        }

        #region Field descriptions (label texts; their names are the notification field ids)

        public string OrderNoColumn_Description => Text();

        public string Manufacturer_Description => Text();

        public string RatedPower_Description => Text();

        public string MomentOfInertiaColumn_Description => Text();

        public string StartingCurrentFactorColumn_Description => Text();

        public string RatedTorque_Description => Text();

        public string ModelPropertyDescription_RelativeStartingTorque => Text();

        public string RelativeBreakdownTorque_Description => Text();

        public string RelativeBreakdownSpeed_Description => Text();

        public string ModelPropertyDescription_RelativePullUpSpeed => Text();

        public string ModelPropertyDescription_RelativePullUpTorque => Text();

        public string RatedSpeed_Description => Text();

        public string RatedCurrent_Description => Text();

        #endregion

        public override bool IsValid(Motor item, out string error)
        {
            error = null;
            // Computed first but reported last, so the order of errors is order number,
            // manufacturer, supply and poles, then the first numeric field in table order. Fields
            // that Uses rules out for this motor are not checked.
            var badField = numericFields.FirstOrDefault(f => f.Uses(item) && !f.IsInRange(item, f.Get(item)));
            if (string.IsNullOrWhiteSpace(item.OrderNo))
            {
                error = FieldError(OrderNoColumn_Description, EmptyFieldError);
            }
            else if (string.IsNullOrWhiteSpace(item.Manufacturer))
            {
                error = FieldError(Manufacturer_Description, EmptyFieldError);
            }
            else if (item.Voltage <= 0 || item.Frequency <= 0 || item.NumberOfPoles <= 0 || item.NumberOfPoles % 2 != 0)
            {
                error = FieldError(LocalizationHelper.GetString("Voltage_Description") + " / " + LocalizationHelper.GetString("Frequency_Description") + " / "
                    + LocalizationHelper.GetString("NumberOfPoles_Description"), OutOfRangeError);
            }
            else if (badField != null)
            {
                // The field id is the description property's name, which doubles as the
                // localization key.
                error = FieldError(LocalizationHelper.GetString(badField.FieldId), OutOfRangeError);
            }

            return error == null;
        }

        #region View handlers

        /// <summary>
        /// Empties the manufacturer and every numeric field; order number, supply, poles,
        /// efficiency class and curve type stay.
        /// </summary>
        public void ClearFormButtonClicked()
        {
            // Both Draft and the view are set, so the empty text does not depend on a later change
            // event.
            Draft.Manufacturer = string.Empty;
            view.Manufacturer = string.Empty;
            ClearValues(numericFields, view);

            // The view is emptied without a check, so any error shown for the old values is
            // removed here.
            ClearNotification();
            DrawCurves();
        }

        public void MetricChanged()
        {
            // SwitchMetric reports whether the unit system actually changed. Only then are the
            // unit labels rewritten and the curves redrawn in the new units.
            if (SwitchMetric(numericFields, view, view.IsMetricSystemSI))
            {
                view.FormatMetricDependentLabels(
                    UnitConverter.Unit(Quantity.Power, Metric),
                    UnitConverter.Unit(Quantity.MomentOfInertia, Metric),
                    UnitConverter.Unit(Quantity.Torque, Metric));
                DrawCurves();
            }
        }

        public void ArticleNoValueChanged()
        {
            // Trimmed, and null becomes empty. An empty order number makes UpdateFieldStates lock
            // every other field, so this runs before CheckKey.
            Draft.OrderNo = view.ArticleNo?.Trim() ?? string.Empty;
            UpdateFieldStates();
            CheckKey(Draft.OrderNo);
        }

        public void ManufacturerValueChanged()
        {
            CheckManufacturer();
        }

        public void RatedPowerValueChanged()
        {
            // Torque is derived only when the new power value was accepted, so a rejected entry
            // leaves the previous torque in place.
            if (NumericValueChanged(nameof(RatedPower_Description)))
            {
                // Overwrites any rated torque typed earlier with the value derived from power and
                // speed.
                UpdateRatedTorqueFromPower();
            }
        }

        public void MomentOfInertiaValueChanged()
        {
            NumericValueChanged(nameof(MomentOfInertiaColumn_Description));
        }

        public void StartingCurrentFactorValueChanged()
        {
            NumericValueChanged(nameof(StartingCurrentFactorColumn_Description));
        }

        public void RatedTorqueValueChanged()
        {
            NumericValueChanged(nameof(RatedTorque_Description));
        }

        public void RelativeStartingTorqueValueChanged()
        {
            NumericValueChanged(nameof(ModelPropertyDescription_RelativeStartingTorque));
        }

        public void RelativeBreakdownTorqueValueChanged()
        {
            NumericValueChanged(nameof(RelativeBreakdownTorque_Description));
        }

        public void RelativeBreakdownSpeedValueChanged()
        {
            NumericValueChanged(nameof(RelativeBreakdownSpeed_Description));
        }

        public void RelativePullUpSpeedValueChanged()
        {
            NumericValueChanged(nameof(ModelPropertyDescription_RelativePullUpSpeed));
        }

        public void RelativePullUpTorqueValueChanged()
        {
            NumericValueChanged(nameof(ModelPropertyDescription_RelativePullUpTorque));
        }

        public void RatedSpeedValueChanged()
        {
            // Same as for power: rated speed is the second input of the torque formula.
            if (NumericValueChanged(nameof(RatedSpeed_Description)))
            {
                UpdateRatedTorqueFromPower();
            }
        }

        public void RatedCurrentValueChanged()
        {
            NumericValueChanged(nameof(RatedCurrent_Description));
        }

        public void CurveTypeValueChanged()
        {
            ChoiceChanged();
        }

        public void FrequencyValueChanged()
        {
            ChoiceChanged();
        }

        public void VoltageValueChanged()
        {
            ChoiceChanged();
        }

        public void NumberOfPolesValueChanged()
        {
            ChoiceChanged();
        }

        public void EfficiencyClassValueChanged()
        {
            ChoiceChanged();
        }

        #endregion

        /// <summary>
        /// Order number is the repository key; CheckKey and DropImportErrors both compare by it.
        /// </summary>
        protected override string KeyOf(Motor item) => item.OrderNo;

        protected override MetricSystem MetricOf(Motor item) => item.Metric;

        protected override Motor Copy(Motor item, MetricSystem metric)
        {
            // The clone is marked custom with no catalogue horsepower value. The selection form
            // shows its calculated-from-kW notice for such motors under ASMS.
            var copy = item.Clone();
            copy.IsCustom = true;
            copy.IsHpValueFromCatalog = false;
            copy.Metric = metric;
            return copy;
        }

        protected override Motor NewDraft(Motor template)
        {
            // A null template gives an empty motor in the current metric. A copy gets a fresh Id
            // and an empty order number, so the user must enter a key before the other fields
            // open.
            var motor = Copy(template ?? Motor.EmptyMotor(Metric), Metric);
            motor.Id = Guid.NewGuid();
            // The order number is the key; a copy needs its own.
            motor.OrderNo = string.Empty;
            return motor;
        }

        private void DropImportErrors(Motor item)
        {
            // ToList takes a snapshot first, because removing from Errors while enumerating it
            // would fail. MotorName is trimmed and compared case-insensitively, so " M1 " matches
            // "m1".
            foreach (var error in importErrors.Errors.Where(e => string.Equals(e.MotorName?.Trim(), item.OrderNo, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                importErrors.Errors.Remove(error);
            }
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

            // A new or imported motor with no class opens as IE3. ReadChoices later takes whatever
            // the view shows.
            if (string.IsNullOrEmpty(Draft.EfficiencyClass))
            {
                Draft.EfficiencyClass = "IE3";
            }

            view.IsMetricSystemSI = Metric == MetricSystem.SI;
            // Frequencies offered depend on the metric. WithValue keeps a copied motor's value
            // selectable even when it is not a standard option.
            view.InitFrequency(Draft.Frequency.ToDisplayString(0), WithValue(SupplyOptions.Frequencies(Metric), Draft.Frequency.ToDisplayString(0)));
            // Voltages of both unit systems are merged, deduplicated by key and sorted
            // numerically; a key that does not parse sorts as 0. For example, "400" and "460" come
            // out in that order whichever list they came from.
            view.InitVoltage(Draft.Voltage.ToDisplayString(0), WithValue(SupplyOptions.Voltages(MetricSystem.SI).Concat(SupplyOptions.Voltages(MetricSystem.ASMS))
                .DistinctBy(o => o.Key)
                .OrderBy(o => o.Key.TryParseDouble(out var v) ? v : 0), Draft.Voltage.ToDisplayString(0)));
            view.InitNumberOfPoles(Draft.NumberOfPoles.ToString(), WithValue(SupplyOptions.NumberOfPoles(), Draft.NumberOfPoles.ToString()));
            view.InitEfficiencyClass(Draft.EfficiencyClass, WithValue(EfficiencyClasses.Select(c => new KeyValuePair<string, string>(c, c)), Draft.EfficiencyClass));
            // Keys are enum names, so ReadChoices can parse them back with Enum.TryParse.
            view.InitCurveTypes(Draft.CurveType.ToString(), Enum.GetValues<MotorCurveType>()
                .Select(t => new KeyValuePair<string, string>(t.ToString(), LocalizationHelper.GetString("MotorCurveType_" + t + "_Description"))));
            view.InsertUnitsIntoLabels(
                UnitConverter.Unit(Quantity.Current, Metric),
                UnitConverter.Unit(Quantity.Frequency, Metric),
                UnitConverter.Unit(Quantity.Speed, Metric),
                UnitConverter.Unit(Quantity.Voltage, Metric),
                string.Empty,
                UnitConverter.Unit(Quantity.Power, Metric),
                UnitConverter.Unit(Quantity.MomentOfInertia, Metric),
                UnitConverter.Unit(Quantity.Torque, Metric));

            // Each box gets its decimals from the table before the Draft value is written into it.
            foreach (var field in numericFields)
            {
                view.SetTextBoxProperties(field.Selector, false, field.Decimals);
                ShowValue(field, view);
            }

            // The order number goes to the view before UpdateFieldStates, which decides on the
            // enabled fields from Draft.OrderNo.
            view.ArticleNo = Draft.OrderNo;
            view.Manufacturer = Draft.Manufacturer ?? string.Empty;
            UpdateFieldStates();
            DrawCurves();
        }

        /// <summary>
        /// Reads every field into the draft first (so checks between fields see the final values),
        /// then checks them in order.
        /// </summary>
        protected override bool ReadAllFields()
        {
            Draft.OrderNo = view.ArticleNo?.Trim() ?? string.Empty;
            // Choices go in before any check, because the rated speed and breakdown limits depend
            // on poles, frequency and curve type.
            ReadChoices();
            // Short-circuit: a bad key skips the manufacturer check, so one error is reported at a
            // time.
            if (!CheckKey(Draft.OrderNo) || !CheckManufacturer())
            {
                return false;
            }

            var used = numericFields.Where(f => f.Uses(Draft)).ToList();
            foreach (var field in used)
            {
                // Text that does not parse is not written here. TryRead below still reports it.
                if (field.Read(view).TryParseDouble(out var shown))
                {
                    // The display value is converted to the stored units of the motor's metric.
                    field.Set(Draft, UnitConverter.FromDisplay(shown, field.Quantity, Metric));
                }
            }

            // All stops at the first field TryRead rejects, so earlier fields in table order are
            // reported first.
            return used.All(f => TryRead(f, view));
        }

        private bool NumericValueChanged(string fieldId)
        {
            // A rejected value leaves the curves as they were.
            if (!TryRead(Field(fieldId), view))
            {
                return false;
            }

            DrawCurves();
            return true;
        }

        private NumericField<IMotorDataForm> Field(string fieldId)
        {
            // Single throws when the id is missing or repeated. Each handler passes the nameof of
            // a property that appears exactly once in numericFields.
            return numericFields.Single(f => f.FieldId == fieldId);
        }

        private bool CheckManufacturer()
        {
            // The view text is trimmed into Draft, so whitespace alone counts as empty.
            Draft.Manufacturer = view.Manufacturer?.Trim() ?? string.Empty;
            if (Draft.Manufacturer.Length == 0)
            {
                RaiseFieldError(nameof(Manufacturer_Description), EmptyFieldError);
                return false;
            }

            // On success this clears the current notification, whatever field raised it.
            ClearNotification();
            return true;
        }

        private void ChoiceChanged()
        {
            // Draft must hold the new curve type before UpdateFieldStates reads it.
            ReadChoices();
            UpdateFieldStates();
            DrawCurves();
        }

        /// <summary>
        /// Curve type, supply, poles and efficiency class; a supply that is no positive number is ignored.
        /// </summary>
        private void ReadChoices()
        {
            // An unknown curve type text keeps the previous type.
            if (Enum.TryParse<MotorCurveType>(view.CurveType, out var curveType))
            {
                Draft.CurveType = curveType;
            }

            if (view.Frequency.TryParseDouble(out var frequency) && frequency > 0)
            {
                Draft.Frequency = frequency;
            }

            if (view.Voltage.TryParseDouble(out var voltage) && voltage > 0)
            {
                Draft.Voltage = voltage;
            }

            // A non-positive or unparsable pole count keeps the old one. Odd counts pass here and
            // are refused by IsValid.
            if (int.TryParse(view.NumberOfPoles, out var poles) && poles > 0)
            {
                Draft.NumberOfPoles = poles;
            }

            Draft.EfficiencyClass = view.EfficiencyType ?? string.Empty;
        }

        /// <summary>
        /// The rated torque follows rated power and speed: M = P / (2 pi n / 60).
        /// </summary>
        private void UpdateRatedTorqueFromPower()
        {
            // Example: power 15 and speed 1460 give 15 × 1000 × 60 / (2π × 1460) ≈ 98.1. A zero or
            // negative input leaves the torque unchanged.
            if (Draft.RatedPower > 0 && Draft.RatedSpeed > 0)
            {
                Draft.RatedTorque = Draft.RatedPower * 1000.0 * 60.0 / (2 * Math.PI * Draft.RatedSpeed);
                // Only the torque box is rewritten; the torque value is not range-checked here.
                ShowValue(Field(nameof(RatedTorque_Description)), view);
                DrawCurves();
            }
        }

        /// <summary>
        /// Without an order number only that field is open; the curve type decides on the pull-up
        /// and breakdown fields.
        /// </summary>
        private void UpdateFieldStates()
        {
            if (string.IsNullOrEmpty(Draft.OrderNo))
            {
                view.DisableAllFieldsButArticleNo();
                return;
            }

            // Enable first, then lock by curve type. StartingTorqueOnly locks both breakdown
            // fields. Any type other than WithPullUpAndBreakdownTorque locks both pull-up fields.
            view.EnableAllFields();
            if (!HasPullUpPoint(Draft))
            {
                view.DisableRelativePullUpTorque();
                view.DisableRelativePullUpSpeed();
            }

            if (!HasBreakdownPoint(Draft))
            {
                view.DisableRelativeBreakdownTorque();
                view.DisableRelativeBreakdownSpeed();
            }
        }

        /// <summary>
        /// DOL torque and current over speed (rpm), marking the characteristic points.
        /// </summary>
        private void DrawCurves()
        {
            // Cleared before the early returns, so incomplete data shows an empty chart instead of
            // stale curves.
            view.ClearCurves();
            var n0 = Draft.SynchronousSpeed;
            if (n0 <= 0 || Draft.RatedSpeed <= 0 || Draft.EffectiveRatedTorque <= 0)
            {
                return;
            }

            // Keys of the characteristic points are relative speeds; they are merged into the grid
            // and get markers.
            var torquePoints = Draft.TorquePoints().Select(p => p.Key).ToList();
            foreach (var relSpeed in CurveSpeeds(torquePoints))
            {
                // Torque is converted to display units; current below is passed unconverted.
                var torque = UnitConverter.ToDisplay(Draft.TorqueAt(relSpeed), Quantity.Torque, Metric);
                // The x value is relative speed times synchronous speed, rounded to 0.1. With n0 =
                // 1500, relative speed 0.8 is drawn at 1200.
                view.AddDataPointToSeriesDOLTorqueOverSpeed(Math.Round(relSpeed * n0, 1), torque, torquePoints.Contains(relSpeed), false);
            }

            // Torque can be drawn without a rated current; only the current series is skipped.
            if (Draft.RatedCurrent <= 0)
            {
                return;
            }

            var currentPoints = Draft.CurrentPoints().Select(p => p.Key).ToList();
            foreach (var relSpeed in CurveSpeeds(currentPoints))
            {
                view.AddDataPointToSeriesDOLCurrentOverSpeed(Math.Round(relSpeed * n0, 1), Draft.CurrentAt(relSpeed), currentPoints.Contains(relSpeed), false);
            }
        }

        /// <summary>
        /// Relative speeds 0, 0.05 .. 1 merged with the characteristic points, ascending.
        /// </summary>
        private static IEnumerable<double> CurveSpeeds(IList<double> characteristic)
        {
            // Grid values within 0.001 of a characteristic point are dropped in favour of that
            // point. Example: points {0, 0.82} remove grid 0, keep 0.80 and 0.85, and yield 22
            // speeds.
            return Enumerable.Range(0, 21).Select(i => i / 20.0)
                .Where(s => characteristic.All(c => Math.Abs(c - s) > 1e-3))
                .Concat(characteristic)
                .OrderBy(s => s)
                .ToList();
        }

        /// <summary>
        /// The options with the given key added when they lack it (e.g. a copied motor's voltage).
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> WithValue(IEnumerable<KeyValuePair<string, string>> options, string key)
        {
            var list = options.ToList();
            // An empty key adds nothing; a new key is shown as its own text.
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
            // With a synchronous speed of 1500 the rated speed must lie in [750, 1500). Without
            // one, only a broad positive limit applies.
            return n0 > 0 ? value >= 0.5 * n0 && value < n0 : value > 0 && value <= 100000;
        }

        /// <summary>
        /// Below the rated speed and above the pull-up speed.
        /// </summary>
        private static bool IsBreakdownSpeedInRange(Motor motor, double value)
        {
            var n0 = motor.SynchronousSpeed;
            // The value is relative. With rated speed 1460 and n0 = 1500 it must stay below 0.973.
            // It must also exceed the pull-up speed when that point exists and is set.
            return value > 0 && value < 1
                && !(n0 > 0 && motor.RatedSpeed > 0 && value >= motor.RatedSpeed / n0)
                && (!HasPullUpPoint(motor) || motor.RelPullUpSpeed <= 0 || value > motor.RelPullUpSpeed);
        }

        /// <summary>
        /// Below the breakdown speed.
        /// </summary>
        private static bool IsPullUpSpeedInRange(Motor motor, double value)
        {
            // An unset breakdown speed (0 or below) leaves only the (0, 1) limit.
            return value > 0 && value < 1 && (motor.RelBreakdownSpeed <= 0 || value < motor.RelBreakdownSpeed);
        }

        /// <summary>
        /// The pull-up (saddle) torque is not above the breakdown torque.
        /// </summary>
        private static bool IsPullUpTorqueInRange(Motor motor, double value)
        {
            // An unset breakdown torque leaves only the 0 to 10 limit.
            return value > 0 && value <= 10 && (motor.RelBreakdownTorque <= 0 || value <= motor.RelBreakdownTorque);
        }
    }
}
