/*
 * Presents the load data form as a set of virtual input elements. Initialize builds each element
 * through elementBuilder and wires its update action to a LoadDataFormPresenter callback.
 * RegisterElements hands every element to a registry. The ILoadDataForm properties read and write
 * element values directly, so whatever the presenter sets is exactly what the element shows. The
 * fields are null until Initialize has run. SetTextBoxProperties depends on
 * selectorElementMappings, which is filled at the end of Initialize, to turn a property-selector
 * expression back into its numeric element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;
using STS_3RW.Helpers;

namespace Ralranor.Engine.VirtualUI
{
    /// <summary>
    /// Presenter, OkButtonElement and CancelButtonElement come from BaseFormVirtual; this class
    /// assigns both buttons in Initialize and registers them along with its own elements.
    /// </summary>
    public class LoadDataFormVirtual : BaseFormVirtual<LoadDataFormPresenter>, ILoadDataForm, IVirtualUI
    {
        private TextInputElement headerElement;
        private BooleanInputElement isMetricSystemSIElement;
        private ListInputElement curveTypeElement;
        private TextInputElement loadNameElement;
        private NumericInputElement momentOfInertiaElement;
        private NumericInputElement ratedSpeedElement;
        private TextInputElement gearRatioElement;
        private TextInputElement motorRatedSpeedElement;
        private NumericInputElement ratedPowerElement;
        private NumericInputElement absLoadTorqueAtRatedSpeedElement;
        private BooleanInputElement isRatedPowerElement;
        private ChartElement loadTorqueChartElement;
        private TextInputElement motorAndLoadElement;
        private BooleanInputElement clearButtonElement;
        private BooleanInputElement editCurveButton;
        /// <summary>
        /// Keys are ILoadDataForm property names, matched against the last dotted segment of a
        /// selector. Only the four numeric properties are present, so a selector for any other
        /// property makes the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, NumericInputElement> selectorElementMappings;

        /// <summary>
        /// Builds every element in one pass. Update actions bind presenter methods or lambdas, so
        /// user edits reach the presenter without any further wiring here.
        /// </summary>
        protected override void Initialize()
        {
            // The OK button starts with the create label; ChangeFormHeaderTextToEdit and
            // ChangeFormHeaderTextToCreate swap its text together with the header.
            OkButtonElement =
                (BooleanInputElement) elementBuilder.New("LoadDataForm.CreateLoadButton",
                        LocalizationHelper.GetString("CreateButton_Description"))
                    .WithUpdateAction(Presenter.OkButtonClicked);
            OkButtonElement.Value = true; //the creation-button is default

            CancelButtonElement = (BooleanInputElement) elementBuilder
                .New("LoadDataForm.CancelButton", LocalizationHelper.GetString("CancelButton_Description"))
                .WithUpdateAction(Presenter.CancelButtonClicked);

            clearButtonElement =
                (BooleanInputElement) elementBuilder.New("LoadDataForm.ClearButton",
                        LocalizationHelper.GetString("ClearFormButton_Description"))
                    .WithUpdateAction(Presenter.ClearFormButtonClicked);

            editCurveButton = (BooleanInputElement) elementBuilder
                .New("LoadDataForm.EditCurveButton", LocalizationHelper.GetString("EditButton_Description"))
                .WithUpdateAction(Presenter.EditButtonClicked);

            headerElement = (TextInputElement) elementBuilder.New("LoadDataForm.Header",
                    LocalizationHelper.GetString("LoadDataFormCreate_Header")).Readonly();

            motorAndLoadElement = (TextInputElement) elementBuilder.New("LoadDataForm.MotorAndLoadHeader",
                LocalizationHelper.GetString("MotorAndLoad_Description")).Readonly();

            isMetricSystemSIElement = (BooleanInputElement) elementBuilder
                .New("LoadDataForm.MetricSystem", LocalizationHelper.GetString("Metrics_Description"))
                .WithUpdateAction(() => Presenter.MetricChanged());

            curveTypeElement = (ListInputElement) elementBuilder
                .New("LoadDataForm.CurveType", LocalizationHelper.GetString("LoadType_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormLoadCurveType_ToolTip"))
                .WithUpdateAction(() => Presenter.SelectedLoadCurveTypeChanged());

            loadNameElement = (TextInputElement) elementBuilder
                .New("LoadDataForm.LoadName", LocalizationHelper.GetString("LoadName_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormLoadName_ToolTip"))
                .WithUpdateAction(() => Presenter.LoadNameValueChanged());

            momentOfInertiaElement = (NumericInputElement) elementBuilder
                .New("LoadDataForm.MomentOfInertia",
                    LocalizationHelper.GetString("LoadDataFormMomentOfInertia_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormMomentOfInertia_Tooltip"))
                .WithUpdateAction(() => Presenter.LoadMomentOfInertiaValueChanged());

            ratedSpeedElement = (NumericInputElement) elementBuilder
                .New("LoadDataForm.RatedSpeed", LocalizationHelper.GetString("RatedSpeed_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormRatedSpeed_ToolTip"))
                .WithUpdateAction(() => Presenter.RatedSpeedValueChanged());

            ratedPowerElement = (NumericInputElement) elementBuilder
                .New("LoadDataForm.RatedPower", LocalizationHelper.GetString("RatedPower_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormRatedPower_ToolTip"))
                .WithUpdateAction(() => Presenter.RatedPowerValueChanged());

            absLoadTorqueAtRatedSpeedElement = (NumericInputElement) elementBuilder
                .New("LoadDataForm.LoadTorqueAtRatedSpeed",
                    LocalizationHelper.GetString("AbsLoadTorque_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataFormLoadTorqueAtRatedSpeed_ToolTip"))
                .WithUpdateAction(() => Presenter.LoadTorqueAtRatedSpeedNominalChanged());

            // Motor rated speed and gear ratio are created disabled and read-only, so they only
            // change when the presenter sets MotorRatedSpeed or GearRatio. Neither EnableAllFields
            // nor DisableAllFieldsButLoadName touches them.
            motorRatedSpeedElement = (TextInputElement) elementBuilder.New("LoadDataForm.MotorRatedSpeed",
                    LocalizationHelper.GetString("LoadDataForm_MotorRatedSpeed_Description"))
                .WithTooltip(LocalizationHelper.GetString("LoadDataForm_MotorRatedSpeed_ToolTip"))
                .Disabled().Readonly();
            gearRatioElement = (TextInputElement) elementBuilder.New("LoadDataForm.GearRatio",
                    LocalizationHelper.GetString("GearRatio_Description"))
                .WithTooltip(LocalizationHelper.GetString("GearRatio_ToolTip"))
                .Disabled().Readonly();

            isRatedPowerElement = (BooleanInputElement) elementBuilder.New("LoadDataForm.IsRatedPower",
                    LocalizationHelper.GetString("RatedPower_Description"))
                .WithUpdateAction(() => Presenter.RatedPowerTypeChecked());

            // Two series are reserved because AddDataPointToLoadTorqueCurve writes to series 0 and
            // series 1 for every point.
            loadTorqueChartElement = (ChartElement) elementBuilder.New("LoadDataForm.TorqueChart",
                    LocalizationHelper.GetString("LoadTorqueCurve_Description"))
                .WithSeriesCount(2)
                .WithTooltip(LocalizationHelper.GetString("Load_Torque_Curve_ToolTip"))
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Torque_AxisTitle")).Readonly();

            // Must be built after the four numeric elements above, otherwise the dictionary would
            // hold nulls.
            selectorElementMappings = new Dictionary<string, NumericInputElement>
            {
                {"RatedPower", ratedPowerElement},
                {"MomentOfInertia", momentOfInertiaElement},
                {"AbsLoadTorqueAtRatedSpeed", absLoadTorqueAtRatedSpeedElement},
                {"RatedSpeed", ratedSpeedElement}
            };
        }

        public string LoadCurveType
        {
            get => curveTypeElement.Value;
            set => curveTypeElement.Value = value;
        }

        public string LoadName
        {
            get => loadNameElement.Value;
            set => loadNameElement.Value = value;
        }

        public string MomentOfInertia
        {
            get => momentOfInertiaElement.Value;
            set => momentOfInertiaElement.Value = value;
        }

        public string RatedSpeed
        {
            get => ratedSpeedElement.Value;
            set => ratedSpeedElement.Value = value;
        }

        public string MotorRatedSpeed
        {
            get => motorRatedSpeedElement.Value;
            set => motorRatedSpeedElement.Value = value;
        }

        public string RatedPower
        {
            get => ratedPowerElement.Value;
            set => ratedPowerElement.Value = value;
        }

        public string AbsLoadTorqueAtRatedSpeed
        {
            get => absLoadTorqueAtRatedSpeedElement.Value;
            set => absLoadTorqueAtRatedSpeedElement.Value = value;
        }

        public string GearRatio
        {
            get => gearRatioElement.Value;
            set => gearRatioElement.Value = value;
        }

        /// <summary>
        /// The setter makes rated power and torque at rated speed mutually exclusive: true enables
        /// power and disables torque, false does the reverse. Clicking the checkbox only runs
        /// RatedPowerTypeChecked, so the enabled states change only through this setter. After
        /// EnableAllFields, both fields stay enabled until this setter runs again.
        /// </summary>
        public bool IsRatedPowerValueBeingTyped
        {
            get => isRatedPowerElement.Value;
            set
            {
                isRatedPowerElement.Value = value;
                ratedPowerElement.IsEnabled = value;
                absLoadTorqueAtRatedSpeedElement.IsEnabled = !value;
            }
        }

        public bool IsMetricSystemSI
        {
            get => isMetricSystemSIElement.Value;
            set => isMetricSystemSIElement.Value = value;
        }

        /// <summary>
        /// Each call adds one point to each series at the same x. Series 0 gets the given y, marker
        /// and label; series 1 gets the fixed y of 100 with no marker or label. For example, (1500,
        /// 80) adds (1500, 80) to series 0 and (1500, 100) to series 1.
        /// </summary>
        public void AddDataPointToLoadTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue,
            string value = "")
        {
            loadTorqueChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
            loadTorqueChartElement.AddDataPointToSeries(1, xValue, 100, false, false, value);
        }

        /// <summary>
        /// The items are copied into a list, and the selection is reset to the first key, so the
        /// chosen value is always one of the new options. An empty sequence makes First throw
        /// InvalidOperationException.
        /// </summary>
        public void UpdateCurveTypeOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            curveTypeElement.Items = values.ToList();
            curveTypeElement.Value = curveTypeElement.Items.First().Key;
        }

        /// <summary>
        /// Maps a property selector to its numeric element and sets how many decimal digits it
        /// allows. For f =&gt; f.RatedPower, ToString gives "f =&gt; f.RatedPower"; removing spaces
        /// gives "f=&gt;f.RatedPower"; splitting on '.' and taking the last part gives
        /// "RatedPower", which is then looked up in selectorElementMappings.
        /// </summary>
        public void SetTextBoxProperties(System.Linq.Expressions.Expression<Func<ILoadDataForm, string>> selector,
            int scale)
        {
            ArgumentHelper.IsArgumentNull(selector);
            var element =
                selectorElementMappings[
                    selector.ToString().Replace(" ", "").Split('.').Last()]; // get formattable element
            // scale becomes the number of decimal digits the element accepts; for example, 2
            // allows values such as 12.34.
            element.AllowedDecimalDigits = scale; //set
        }

        /// <summary>
        /// Header and OK-button texts are switched together so the form's title and its action
        /// button always agree on edit mode.
        /// </summary>
        public void ChangeFormHeaderTextToEdit()
        {
            headerElement.DisplayText = LocalizationHelper.GetString("LoadDataFormEdit_Header");
            OkButtonElement.DisplayText = LocalizationHelper.GetString("EditButton_Description");
        }

        public void ChangeFormHeaderTextToCreate()
        {
            headerElement.DisplayText = LocalizationHelper.GetString("LoadDataFormCreate_Header");
            OkButtonElement.DisplayText = LocalizationHelper.GetString("CreateButton_Description");
        }

        /// <summary>
        /// Sets the units of all five unit-bearing elements. FormatMetricDependentLabels later
        /// overwrites three of these, so rated speed and motor rated speed keep whatever this
        /// method set.
        /// </summary>
        public void InsertUnitsIntoLabels(string absLoadTorqueAtRatedSpeedUnit, string ratedSpeedUnit,
            string ratedPowerUnit, string momentOfInertiaUnit, string motorRatedSpeedUnit)
        {
            //insert the unit at the end of the label
            absLoadTorqueAtRatedSpeedElement.Unit = absLoadTorqueAtRatedSpeedUnit;
            ratedSpeedElement.Unit = ratedSpeedUnit;
            ratedPowerElement.Unit = ratedPowerUnit;
            momentOfInertiaElement.Unit = momentOfInertiaUnit;
            motorRatedSpeedElement.Unit = motorRatedSpeedUnit;
        }

        /// <summary>
        /// Only power, inertia and torque units change with the metric choice; rated speed units
        /// are left as they are. Whichever of the two unit methods runs last decides the three
        /// shared units.
        /// </summary>
        public void FormatMetricDependentLabels(string powerUnit, string momentOfInertiaUnit, string torqueUnit)
        {
            ratedPowerElement.Unit = powerUnit;
            momentOfInertiaElement.Unit = momentOfInertiaUnit;
            absLoadTorqueAtRatedSpeedElement.Unit = torqueUnit;
        }

        public void ClearCurve()
        {
            // Removes the chart's points so the next AddDataPointToLoadTorqueCurve calls begin a
            // fresh curve.
            loadTorqueChartElement.ClearAndStart();
        }

        /// <summary>
        /// Leaves the load name editable, along with OK and Cancel, which are not touched here.
        /// Gear ratio and motor rated speed are already disabled from Initialize.
        /// </summary>
        public void DisableAllFieldsButLoadName()
        {
            isMetricSystemSIElement.IsEnabled = false;
            curveTypeElement.IsEnabled = false;
            momentOfInertiaElement.IsEnabled = false;
            ratedSpeedElement.IsEnabled = false;
            ratedPowerElement.IsEnabled = false;
            absLoadTorqueAtRatedSpeedElement.IsEnabled = false;
            isRatedPowerElement.IsEnabled = false;
            editCurveButton.IsEnabled = false;
            clearButtonElement.IsEnabled = false;
        }

        /// <summary>
        /// Enables rated power and torque at rated speed together, ignoring the exclusive state
        /// that IsRatedPowerValueBeingTyped sets. Gear ratio and motor rated speed stay disabled.
        /// </summary>
        public void EnableAllFields()
        {
            isMetricSystemSIElement.IsEnabled = true;
            curveTypeElement.IsEnabled = true;
            momentOfInertiaElement.IsEnabled = true;
            ratedSpeedElement.IsEnabled = true;
            ratedPowerElement.IsEnabled = true;
            absLoadTorqueAtRatedSpeedElement.IsEnabled = true;
            isRatedPowerElement.IsEnabled = true; 
            editCurveButton.IsEnabled = true;
            clearButtonElement.IsEnabled = true;
        }

        /// <summary>
        /// Registers all seventeen elements, including the base-class OK and Cancel buttons.
        /// Elements that are not registered here are never handed to the registry by this class.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            registry.RegisterInputElement(headerElement);
            registry.RegisterInputElement(loadNameElement);
            registry.RegisterInputElement(gearRatioElement);
            registry.RegisterInputElement(motorRatedSpeedElement);
            registry.RegisterInputElement(isMetricSystemSIElement);
            registry.RegisterInputElement(absLoadTorqueAtRatedSpeedElement);
            registry.RegisterInputElement(isRatedPowerElement);
            registry.RegisterInputElement(loadTorqueChartElement);
            registry.RegisterInputElement(ratedPowerElement);
            registry.RegisterInputElement(momentOfInertiaElement);
            registry.RegisterInputElement(ratedSpeedElement);
            registry.RegisterInputElement(curveTypeElement);
            registry.RegisterInputElement(motorAndLoadElement);
            registry.RegisterInputElement(clearButtonElement);
            registry.RegisterInputElement(editCurveButton);
            registry.RegisterInputElement(OkButtonElement);
            registry.RegisterInputElement(CancelButtonElement);
        }
    }
}
