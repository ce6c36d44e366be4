/*
 * Backs a motor data entry form with virtual input elements that a presenter reads and drives
 * through the IMotorDataForm members. Initialize builds each element from elementBuilder with a
 * localized label, an optional tooltip and a presenter callback that runs when the element is
 * updated. It then fills a name-to-element table that SetTextBoxProperties uses. After that, the
 * presenter reads and writes field values through string properties that pass straight through to
 * each element's Value, and it fills the list elements through the Init methods. It also switches
 * header text, units and enabled states, and feeds points into the two charts. RegisterElements
 * hands the built elements to a registry, and like every other member here it expects Initialize
 * to have run first, because that is where all element fields are assigned.
 */
using STS_3RW.Helpers;
using STS_3RW.ViewAbstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Presenter;

namespace Ralranor.Engine.VirtualUI
{
    /// <summary>
    /// Binds the presenter's view of a motor data form to input elements. Fields stay null until
    /// Initialize assigns them, so none of the properties or methods below can be used before that.
    /// </summary>
    public class MotorDataFormVirtual : BaseFormVirtual<MotorDataFormPresenter>, IMotorDataForm, IVirtualUI
    {
        #region Elements

        /// <summary>
        /// Read-only title. ChangeFormHeaderTextToEdit and ChangeFormHeaderTextToCreate swap its
        /// display text.
        /// </summary>
        private TextInputElement headerElement;
        /// <summary>
        /// Toggle for the measurement system; each update calls the presenter's MetricChanged.
        /// </summary>
        private BooleanInputElement isMetricSystemSIElement;
        private TextInputElement articleNoElement;
        private NumericInputElement ratedPowerElement;
        private TextInputElement manufacturerElement;
        private NumericInputElement momentOfInertiaElement;
        private NumericInputElement startingCurrentFactorElement;
        private NumericInputElement ratedTorqueElement;
        private NumericInputElement relativeStartingTorqueElement;
        private NumericInputElement relativeBreakdownTorqueElement;
        private NumericInputElement relativeBreakdownSpeedElement;
        private NumericInputElement relativePullUpSpeedElement;
        private NumericInputElement relativePullUpTorqueElement;
        private NumericInputElement ratedSpeedElement;
        private NumericInputElement ratedCurrentElement;
        /// <summary>
        /// List elements hold the key of the chosen item as their string Value, as InitCurveTypes
        /// shows by assigning an item's Key.
        /// </summary>
        private ListInputElement curveTypeElement;
        private ListInputElement frequencyElement;
        private ListInputElement voltageElement;
        private ListInputElement numberOfPolesElement;
        private ListInputElement efficiencyTypeElement;
        /// <summary>
        /// Built and registered like the OK and Cancel buttons from the base class, but owned by
        /// this class, so it is also switched by the enable and disable methods.
        /// </summary>
        private BooleanInputElement clearButtonElement;
        /// <summary>
        /// Each chart is built with a single series, which is why the AddDataPoint methods always
        /// write to series index 0.
        /// </summary>
        private ChartElement motorTorqueChartElement;
        private ChartElement motorCurrentChartElement;
        /// <summary>
        /// Maps IMotorDataForm property names to their numeric elements so SetTextBoxProperties can
        /// resolve a selector expression by name. Only the eleven numeric fields are listed.
        /// </summary>
        private Dictionary<string, NumericInputElement> selectorElementMappings;

        #endregion

        /// <inheritdoc/>
        protected override void Initialize()
        {
            // The builder returns itself, so each result is cast to the element type it should
            // build; the cast picks the builder's conversion to that type.
            OkButtonElement = (BooleanInputElement)elementBuilder
                .New("MotorDataForm.CreateMotorButton", LocalizationHelper.GetString("CreateButton_Description"))
                .WithUpdateAction(Presenter.OkButtonClicked);
            // Sets the OK button's value to true right after building it. Initialize does not set
            // a value on the Cancel or Clear buttons.
            OkButtonElement.Value = true;

            // Method-group callbacks such as Presenter.CancelButtonClicked read Presenter when the
            // delegate is created, here in Initialize. Presenter must therefore already be set;
            // the lambda callbacks instead read Presenter each time they fire.
            CancelButtonElement = (BooleanInputElement)elementBuilder
                .New("MotorDataForm.CancelButton", LocalizationHelper.GetString("CancelButton_Description"))
                .WithUpdateAction(Presenter.CancelButtonClicked);

            clearButtonElement = (BooleanInputElement)elementBuilder
                .New("MotorDataForm.ClearButton", LocalizationHelper.GetString("ClearFormButton_Description"))
                .WithUpdateAction(Presenter.ClearFormButtonClicked);

            // Starts with the create header; switching to edit mode happens later through
            // ChangeFormHeaderTextToEdit.
            headerElement = (TextInputElement)elementBuilder
                .New("MotorDataForm.Header", LocalizationHelper.GetString("MotorDataFormCreate_Header"))
                .Readonly();

            isMetricSystemSIElement = (BooleanInputElement)elementBuilder
                .New("MotorDataForm.MetricSystem", LocalizationHelper.GetString("Metrics_Description"))
                .WithUpdateAction(() => { Presenter.MetricChanged(); });

            articleNoElement = (TextInputElement)elementBuilder
                .New("MotorDataForm.ArticleNumber", LocalizationHelper.GetString("OrderNoColumn_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormArticleNo_ToolTip"))
                .WithUpdateAction(() => { Presenter.ArticleNoValueChanged(); });

            manufacturerElement = (TextInputElement)elementBuilder
                .New("MotorDataForm.Manufacturer", LocalizationHelper.GetString("Manufacturer_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormManufacturer_ToolTip"))
                .WithUpdateAction(() => { Presenter.ManufacturerValueChanged(); });

            // Numeric fields hand their changes to a presenter method of their own. Their decimal
            // digits are configured later through SetTextBoxProperties rather than here.
            ratedPowerElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RatedPower", LocalizationHelper.GetString("RatedPower_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRatedPower_ToolTip"))
                .WithUpdateAction(Presenter.RatedPowerValueChanged);

            momentOfInertiaElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.MomentOfInertia", LocalizationHelper.GetString("MomentOfInertiaColumn_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormMomentOfInertia_ToolTip"))
                .WithUpdateAction(Presenter.MomentOfInertiaValueChanged);

            startingCurrentFactorElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.StartingCurrentFactor", LocalizationHelper.GetString("StartingCurrentFactorColumn_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormStartingCurrentFactor_ToolTip"))
                .WithUpdateAction(Presenter.StartingCurrentFactorValueChanged);

            ratedTorqueElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RatedTorque", LocalizationHelper.GetString("RatedTorque_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRatedTorque_ToolTip"))
                .WithUpdateAction(Presenter.RatedTorqueValueChanged);

            relativeStartingTorqueElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RelativeStartingTorque", LocalizationHelper.GetString("ModelPropertyDescription_RelativeStartingTorque"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRelativeStartingTorque_ToolTip"))
                .WithUpdateAction(Presenter.RelativeStartingTorqueValueChanged);

            relativeBreakdownTorqueElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RelativeBreakdownTorque", LocalizationHelper.GetString("RelativeBreakdownTorque_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRelativeBreakdownTorque_ToolTip"))
                .WithUpdateAction(Presenter.RelativeBreakdownTorqueValueChanged);

            relativeBreakdownSpeedElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RelativeBreakdownSpeed", LocalizationHelper.GetString("RelativeBreakdownSpeed_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormBreakdownSpeed_ToolTip"))
                .WithUpdateAction(Presenter.RelativeBreakdownSpeedValueChanged);

            relativePullUpSpeedElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RelativePullUpSpeed", LocalizationHelper.GetString("ModelPropertyDescription_RelativePullUpSpeed"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormPullUpSpeed_ToolTip"))
                .WithUpdateAction(Presenter.RelativePullUpSpeedValueChanged);

            relativePullUpTorqueElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RelativePullUpTorque", LocalizationHelper.GetString("ModelPropertyDescription_RelativePullUpTorque"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRelativePullUpTorque_ToolTip"))
                .WithUpdateAction(Presenter.RelativePullUpTorqueValueChanged);

            ratedSpeedElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RatedSpeed", LocalizationHelper.GetString("RatedSpeed_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRatedSpeed_ToolTip"))
                .WithUpdateAction(Presenter.RatedSpeedValueChanged);

            ratedCurrentElement = (NumericInputElement)elementBuilder
                .New("MotorDataForm.RatedCurrent", LocalizationHelper.GetString("RatedCurrent_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormRatedCurrent_ToolTip"))
                .WithUpdateAction(Presenter.RatedCurrentValueChanged);

            // The four list elements below get their items only later, through the matching Init
            // method, so they start with no items from this builder chain.
            curveTypeElement = (ListInputElement)elementBuilder
                .New("MotorDataForm.CurveType", LocalizationHelper.GetString("CurveType_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormTorqueCurveType_ToolTip"))
                .WithUpdateAction(() => { Presenter.CurveTypeValueChanged(); });

            frequencyElement = (ListInputElement)elementBuilder
                .New("MotorDataForm.Frequency", LocalizationHelper.GetString("Frequency_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormFrequency_ToolTip"))
                .WithUpdateAction(() => { Presenter.FrequencyValueChanged(); });

            voltageElement = (ListInputElement)elementBuilder
                .New("MotorDataForm.Voltage", LocalizationHelper.GetString("Voltage_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormOperationalVoltage_ToolTip"))
                .WithUpdateAction(() => { Presenter.VoltageValueChanged(); });

            numberOfPolesElement = (ListInputElement)elementBuilder
                .New("MotorDataForm.NumberOfPoles", LocalizationHelper.GetString("NumberOfPoles_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormNumberOfPoles_ToolTip"))
                .WithUpdateAction(() => { Presenter.NumberOfPolesValueChanged(); });

            efficiencyTypeElement = (ListInputElement)elementBuilder
                .New("MotorDataForm.EfficiencyType", LocalizationHelper.GetString("EfficiencyClassColumn_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormEfficiencyClass_ToolTip"))
                .WithUpdateAction(() => { Presenter.EfficiencyClassValueChanged(); });

            // Read-only chart with one series, speed on the X axis and torque on the Y axis.
            // AddDataPointToSeriesDOLTorqueOverSpeed fills it.
            motorTorqueChartElement = (ChartElement)elementBuilder
                .New("MotorDataForm.MotorTorqueChart", LocalizationHelper.GetString("MotorTorqueCurve_Description"))
                .WithSeriesCount(1)
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormMotorTorqueCurve_ToolTip"))
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Torque_AxisTitle"))
                .Readonly();

            // Same layout as the torque chart but with current on the Y axis.
            // AddDataPointToSeriesDOLCurrentOverSpeed fills it.
            motorCurrentChartElement = (ChartElement)elementBuilder
                .New("MotorDataForm.MotorCurrentChart", LocalizationHelper.GetString("MotorCurrentCurve_Description"))
                .WithSeriesCount(1)
                .WithTooltip(LocalizationHelper.GetString("MotorDataFormMotorCurrentCurve_ToolTip"))
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Current_AxisTitle"))
                .Readonly();

            // Must come after all numeric elements are built, since the dictionary captures the
            // element references as they are at this point. Each key has to match an
            // IMotorDataForm property name exactly, because SetTextBoxProperties looks up the last
            // member name of the selector's text.
            selectorElementMappings = new Dictionary<string, NumericInputElement>
            {
                {"RatedPower", ratedPowerElement},
                {"MomentOfInertia", momentOfInertiaElement},
                {"StartingCurrentFactor", startingCurrentFactorElement},
                {"RatedTorque", ratedTorqueElement},
                {"RelativeStartingTorque", relativeStartingTorqueElement},
                {"RelativeBreakdownTorque", relativeBreakdownTorqueElement},
                {"RatedSpeed", ratedSpeedElement},
                {"RatedCurrent", ratedCurrentElement},
                {"RelativeBreakdownSpeed", relativeBreakdownSpeedElement},
                {"RelativePullUpSpeed", relativePullUpSpeedElement},
                {"RelativePullUpTorque", relativePullUpTorqueElement }
            };
        }

        /// <summary>
        /// Each property is a direct pass-through to its element's Value. A value the presenter
        /// sets is what the element shows, and reading returns whatever the element currently
        /// holds.
        /// </summary>
        public bool IsMetricSystemSI
        {
            get => isMetricSystemSIElement.Value;
            set => isMetricSystemSIElement.Value = value;
        }

        public string ArticleNo
        {
            get => articleNoElement.Value;
            set => articleNoElement.Value = value;
        }

        /// <summary>
        /// Numeric fields are exposed as strings, so any parsing or formatting of the number is
        /// left to the caller.
        /// </summary>
        public string RatedPower
        {
            get => ratedPowerElement.Value;
            set => ratedPowerElement.Value = value;
        }

        public string Manufacturer
        {
            get => manufacturerElement.Value;
            set => manufacturerElement.Value = value;
        }

        public string MomentOfInertia
        {
            get => momentOfInertiaElement.Value;
            set => momentOfInertiaElement.Value = value;
        }

        public string StartingCurrentFactor
        {
            get => startingCurrentFactorElement.Value;
            set => startingCurrentFactorElement.Value = value;
        }

        public string RatedTorque
        {
            get => ratedTorqueElement.Value;
            set => ratedTorqueElement.Value = value;
        }

        public string RelativeStartingTorque
        {
            get => relativeStartingTorqueElement.Value;
            set => relativeStartingTorqueElement.Value = value;
        }

        public string RelativeBreakdownTorque
        {
            get => relativeBreakdownTorqueElement.Value;
            set => relativeBreakdownTorqueElement.Value = value;
        }

        public string RelativeBreakdownSpeed
        {
            get => relativeBreakdownSpeedElement.Value;
            set => relativeBreakdownSpeedElement.Value = value;
        }

        public string RelativePullUpSpeed
        {
            get => relativePullUpSpeedElement.Value;
            set => relativePullUpSpeedElement.Value = value;
        }

        public string RelativePullUpTorque
        {
            get => relativePullUpTorqueElement.Value;
            set => relativePullUpTorqueElement.Value = value;
        }

        public string RatedSpeed
        {
            get => ratedSpeedElement.Value;
            set => ratedSpeedElement.Value = value;
        }

        public string RatedCurrent
        {
            get => ratedCurrentElement.Value;
            set => ratedCurrentElement.Value = value;
        }

        /// <summary>
        /// Holds the selected item's key, not its display text; InitCurveTypes sets it from an
        /// item's Key.
        /// </summary>
        public string CurveType
        {
            get => curveTypeElement.Value;
            set => curveTypeElement.Value = value;
        }

        public string Frequency
        {
            get => frequencyElement.Value;
            set => frequencyElement.Value = value;
        }

        public string Voltage
        {
            get => voltageElement.Value;
            set => voltageElement.Value = value;
        }

        public string NumberOfPoles
        {
            get => numberOfPolesElement.Value;
            set => numberOfPolesElement.Value = value;
        }

        public string EfficiencyType
        {
            get => efficiencyTypeElement.Value;
            set => efficiencyTypeElement.Value = value;
        }

        /// <summary>
        /// Sets the selected value first, then replaces the items with a new list copied from
        /// values. Enumerable.ToList throws ArgumentNullException if values is null.
        /// </summary>
        public void InitFrequency(string defaultValue, IEnumerable<KeyValuePair<string, string>> values)
        {
            frequencyElement.Value = defaultValue;
            frequencyElement.Items = values.ToList();
        }

        public void InitVoltage(string defaultValue, IEnumerable<KeyValuePair<string, string>> values)
        {
            voltageElement.Value = defaultValue;
            voltageElement.Items = values.ToList();
        }

        /// <summary>
        /// Besides the default and items, gives the poles list its localized unit text.
        /// InsertUnitsIntoLabels does not set a unit for this element.
        /// </summary>
        public void InitNumberOfPoles(string defaultValue, IEnumerable<KeyValuePair<string, string>> values)
        {
            numberOfPolesElement.Value = defaultValue;
            numberOfPolesElement.Unit = LocalizationHelper.GetString("Poles_Text");
            numberOfPolesElement.Items = values.ToList();
        }

        /// <summary>
        /// Unlike InitFrequency and InitVoltage, assigns the items before the selected value.
        /// </summary>
        public void InitEfficiencyClass(string defaultValue, IEnumerable<KeyValuePair<string, string>> values)
        {
            efficiencyTypeElement.Items = values.ToList();
            efficiencyTypeElement.Value = defaultValue;
        }

        /// <summary>
        /// Selects the item whose key equals type rather than assigning type directly.
        /// </summary>
        public void InitCurveTypes(string type, IEnumerable<KeyValuePair<string, string>> values)
        {
            curveTypeElement.Items = values.ToList();
            // List.Find returns default(KeyValuePair) when nothing matches, whose Key is null. For
            // example, with item keys "A" and "B", type "B" selects "B" and type "C" leaves the
            // value null. An item with a null key would make i.Key.Equals throw.
            curveTypeElement.Value = curveTypeElement.Items.Find(i => i.Key.Equals(type)).Key;
        }

        /// <summary>
        /// Changes the header and the OK button caption together so both read as edit mode.
        /// ChangeFormHeaderTextToCreate restores both.
        /// </summary>
        public void ChangeFormHeaderTextToEdit()
        {
            headerElement.DisplayText = LocalizationHelper.GetString("MotorDataFormEdit_Header");
            OkButtonElement.DisplayText = LocalizationHelper.GetString("EditButton_Description");
        }

        public void ChangeFormHeaderTextToCreate()
        {
            headerElement.DisplayText = LocalizationHelper.GetString("MotorDataFormCreate_Header");
            OkButtonElement.DisplayText = LocalizationHelper.GetString("CreateButton_Description");
        }

        /// <summary>
        /// Resolves a property selector such as f =&gt; f.RatedPower to its numeric element and
        /// sets how many decimal digits it allows, with an optional calculator that makes that
        /// count dynamic.
        /// </summary>
        public void SetTextBoxProperties(Expression<Func<IMotorDataForm, string>> selector, bool sign, int scale, DecimalScaleNumberCalculator calculatorFunction = null)
        {
            ArgumentHelper.IsArgumentNull(selector);

            // Turns the expression text into a dictionary key: "f => f.RatedPower" becomes
            // "f=>f.RatedPower" once spaces are removed, splits on dots into "f=>f" and
            // "RatedPower", and keeps "RatedPower". A selector for a property missing from
            // selectorElementMappings, such as ArticleNo, throws KeyNotFoundException.
            var element = selectorElementMappings[selector.ToString()
                .Replace(" ", "")
                .Split('.')
                .Last()];

            // scale is always applied as the fixed digit count, even when a calculator is also
            // supplied.
            element.AllowedDecimalDigits = scale;

            // Without a calculator, the dynamic-digit settings are left as they were, so a
            // calculator set by an earlier call for the same element stays in place.
            if (calculatorFunction != null)
            {
                element.IsDecimalDigitsDynamic = true;
                element.CalculateAllowedDecimalDigits = calculatorFunction;
            }
        }

        /// <summary>
        /// Applies units to the unit-bearing fields in one call. relativeSpeedUnit goes to the
        /// relative breakdown speed field alone, and the other relative fields get no unit here.
        /// </summary>
        public void InsertUnitsIntoLabels(string currentUnit, string frequencyUnit, string speedUnit, string voltageUnit, string relativeSpeedUnit, string powerUnit, string momentOfInertiaUnit, string torqueUnit)
        {
            ratedCurrentElement.Unit = currentUnit;
            frequencyElement.Unit = frequencyUnit;
            ratedSpeedElement.Unit = speedUnit;
            ratedCurrentElement.Unit = currentUnit;
            voltageElement.Unit = voltageUnit;
            relativeBreakdownSpeedElement.Unit = relativeSpeedUnit;
            frequencyElement.Unit = frequencyUnit;
            ratedTorqueElement.Unit = torqueUnit;

            momentOfInertiaElement.Unit = momentOfInertiaUnit;
            ratedPowerElement.Unit = powerUnit;
        }

        /// <summary>
        /// Re-applies just the power, moment-of-inertia and torque units, the three that depend on
        /// the measurement system, leaving the other units from InsertUnitsIntoLabels untouched.
        /// </summary>
        public void FormatMetricDependentLabels(string powerUnit, string momentOfInertiaUnit, string torqueUnit)
        {
            ratedPowerElement.Unit = powerUnit;
            momentOfInertiaElement.Unit = momentOfInertiaUnit;
            ratedTorqueElement.Unit = torqueUnit;
        }

        /// <summary>
        /// Appends one point to the torque chart's single series. value supplies an optional label,
        /// shown according to showValue.
        /// </summary>
        public void AddDataPointToSeriesDOLTorqueOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            motorTorqueChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Same as the torque method but for the current chart, again on series 0.
        /// </summary>
        public void AddDataPointToSeriesDOLCurrentOverSpeed(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            motorCurrentChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Resets both charts at once so a new pair of curves can be built up point by point with
        /// the AddDataPoint methods.
        /// </summary>
        public void ClearCurves()
        {
            motorTorqueChartElement.ClearAndStart();
            motorCurrentChartElement.ClearAndStart();
        }

        /// <summary>
        /// The enable and disable pairs below each switch one relative field, letting the presenter
        /// open or lock the fields one at a time.
        /// </summary>
        public void EnableRelativePullUpTorque()
        {
            relativePullUpTorqueElement.IsEnabled = true;
        }

        public void DisableRelativePullUpTorque()
        {
            relativePullUpTorqueElement.IsEnabled = false;
        }

        public void EnableRelativePullUpSpeed()
        {
            relativePullUpSpeedElement.IsEnabled = true;
        }

        public void DisableRelativePullUpSpeed()
        {
            relativePullUpSpeedElement.IsEnabled = false;
        }

        public void EnableRelativeBreakdownSpeed()
        {
            relativeBreakdownSpeedElement.IsEnabled = true;
        }

        public void DisableRelativeBreakdownSpeed()
        {
            relativeBreakdownSpeedElement.IsEnabled = false;
        }

        public void EnableRelativeBreakdownTorque()
        {
            relativeBreakdownTorqueElement.IsEnabled = true;
        }

        public void DisableRelativeBreakdownTorque()
        {
            relativeBreakdownTorqueElement.IsEnabled = false;
        }

        /// <summary>
        /// Locks every data field and the Clear button. articleNoElement, the header, both charts
        /// and the OK and Cancel buttons are not changed.
        /// </summary>
        public void DisableAllFieldsButArticleNo()
        {
            isMetricSystemSIElement.IsEnabled = false;
            ratedPowerElement.IsEnabled = false;
            manufacturerElement.IsEnabled = false;
            momentOfInertiaElement.IsEnabled = false;
            startingCurrentFactorElement.IsEnabled = false;
            ratedTorqueElement.IsEnabled = false;
            relativeStartingTorqueElement.IsEnabled = false;
            relativeBreakdownTorqueElement.IsEnabled = false;
            relativeBreakdownSpeedElement.IsEnabled = false;
            relativePullUpSpeedElement.IsEnabled = false;
            relativePullUpTorqueElement.IsEnabled = false;
            ratedSpeedElement.IsEnabled = false;
            ratedCurrentElement.IsEnabled = false;
            curveTypeElement.IsEnabled = false;
            frequencyElement.IsEnabled = false;
            voltageElement.IsEnabled = false;
            numberOfPolesElement.IsEnabled = false;
            efficiencyTypeElement.IsEnabled = false;
            clearButtonElement.IsEnabled = false;
        }

        /// <summary>
        /// Unlocks the fields DisableAllFieldsButArticleNo locks, plus articleNoElement. The
        /// header, charts and the OK and Cancel buttons are not touched.
        /// </summary>
        public void EnableAllFields()
        {
            isMetricSystemSIElement.IsEnabled = true;
            articleNoElement.IsEnabled = true;
            ratedPowerElement.IsEnabled = true;
            manufacturerElement.IsEnabled = true;
            momentOfInertiaElement.IsEnabled = true;
            startingCurrentFactorElement.IsEnabled = true;
            ratedTorqueElement.IsEnabled = true;
            relativeStartingTorqueElement.IsEnabled = true;
            relativeBreakdownTorqueElement.IsEnabled = true;
            relativeBreakdownSpeedElement.IsEnabled = true;
            relativePullUpSpeedElement.IsEnabled = true;
            relativePullUpTorqueElement.IsEnabled = true;
            ratedSpeedElement.IsEnabled = true;
            ratedCurrentElement.IsEnabled = true;
            curveTypeElement.IsEnabled = true;
            frequencyElement.IsEnabled = true;
            voltageElement.IsEnabled = true;
            numberOfPolesElement.IsEnabled = true;
            efficiencyTypeElement.IsEnabled = true;
            clearButtonElement.IsEnabled = true;
        }

        /// <summary>
        /// Registers all 25 built elements, including the OK and Cancel buttons held by the base
        /// class, in the order listed. It relies on Initialize having assigned every one of them.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);

            registry.RegisterInputElement(headerElement);
            registry.RegisterInputElement(isMetricSystemSIElement);
            registry.RegisterInputElement(articleNoElement);
            registry.RegisterInputElement(ratedPowerElement);
            registry.RegisterInputElement(manufacturerElement);
            registry.RegisterInputElement(momentOfInertiaElement);
            registry.RegisterInputElement(startingCurrentFactorElement);
            registry.RegisterInputElement(ratedTorqueElement);
            registry.RegisterInputElement(relativeStartingTorqueElement);
            registry.RegisterInputElement(relativeBreakdownTorqueElement);
            registry.RegisterInputElement(relativeBreakdownSpeedElement);
            registry.RegisterInputElement(relativePullUpSpeedElement);
            registry.RegisterInputElement(relativePullUpTorqueElement);
            registry.RegisterInputElement(ratedSpeedElement);
            registry.RegisterInputElement(ratedCurrentElement);
            registry.RegisterInputElement(curveTypeElement);
            registry.RegisterInputElement(frequencyElement);
            registry.RegisterInputElement(voltageElement);
            registry.RegisterInputElement(numberOfPolesElement);
            registry.RegisterInputElement(efficiencyTypeElement);
            registry.RegisterInputElement(motorTorqueChartElement);
            registry.RegisterInputElement(motorCurrentChartElement);
            registry.RegisterInputElement(clearButtonElement);
            // The base-class buttons are registered last, after this form's own elements.
            registry.RegisterInputElement(OkButtonElement);
            registry.RegisterInputElement(CancelButtonElement);
        }
    }
}
