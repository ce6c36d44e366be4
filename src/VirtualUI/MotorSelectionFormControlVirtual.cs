/*
 * Builds and drives a headless motor-selection view that a presenter fills and queries. Initialize
 * creates every element, some bound to presenter handlers, and RegisterElements hands them to a
 * registry that exposes them by Id. The presenter sets units with SetUnits, fills the sorted motor
 * rows with SetMotors, then sets the current choice through SelectedMotors. A change to
 * selectedMotorNo looks the motor up in the list kept by SetMotors and redraws the torque chart.
 * So SetUnits should precede SetMotors, and SetMotors must precede any selection change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STS_3RW;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    /// <summary>
    /// Presenter, elementBuilder, OkButtonElement and CancelButtonElement are inherited from the
    /// base class and are used here without being declared.
    /// </summary>
    public class MotorSelectionFormControlVirtual : BaseFormVirtual<MotorSelectionFormPresenter>, IMotorSelectionForm, IVirtualUI
    {
        // General
        private CollectionElement<MotorElement> motorCollection;
        /// <summary>
        /// Rows of motor name and error message, replaced as a whole by each
        /// SetMotorImportErrorList call.
        /// </summary>
        private CollectionElement<ImportMotorErrorElement> motorImportErrorList;
        private TextInputElement motorSelectionHeader;
        private TextInputElement importMotorErrorHeader;
        private TextInputElement calculatedFromKwNotice;
        /// <summary>
        /// Holds the order number of the chosen motor as text, with an empty string meaning no
        /// choice; its update action redraws the torque chart, and the SelectedMotors property
        /// reads and writes it.
        /// </summary>
        private TextInputElement selectedMotorNo;
        /// <summary>
        /// ExitOkButtonElement, CopyButton and ErrorCopiedNotice get no update action here, so the
        /// class only creates and registers them and reacts to none of them.
        /// </summary>
        private TextInputElement ExitOkButtonElement;
        private TextInputElement CopyButton;
        private TextInputElement ErrorCopiedNotice;

        /// <summary>
        /// Items and default come from InitNumberOfPoles; a change is passed on to the presenter.
        /// </summary>
        private ListInputElement numberOfPolesElement;
        /// <summary>
        /// The chosen search-column key; the same four keys appear in filterTranslationTextElement.
        /// </summary>
        private ListInputElement filterMotorSelectionElement;
        /// <summary>
        /// Placeholder texts keyed like filterMotorSelectionElement, so each filter key has a
        /// matching search hint.
        /// </summary>
        private ListInputElement filterTranslationTextElement;
        /// <summary>
        /// Free search text; the class registers it but never reads it.
        /// </summary>
        private TextInputElement searchColumnElement;

        /// <summary>
        /// Has exactly one series, index 0, which AddDataPointToMotorTorqueCurve fills.
        /// </summary>
        private ChartElement selectedMotorTorqueChart;
        /// <summary>
        /// Its value is the tab value text "0", "1" or "2", parsed by ActiveTab.
        /// </summary>
        private TabsElement tabs;
        private BooleanInputElement createNewButtonElement;
        private BooleanInputElement createCopyButtonElement;
        private BooleanInputElement editButtonElement;
        private BooleanInputElement deleteButtonElement;
        private BooleanInputElement importButtonElement;

        /// <summary>
        /// The unit fields are set only by SetUnits and are copied into each motor row when
        /// SetMotors builds it; if SetUnits has not run, those rows get null units.
        /// </summary>
        private string ratedPowerUnit;
        private string ratedCurrentUnit;
        private string momentOfInertiaUnit;
        private string ratedSpeedUnit;
        private string ratedTorqueUnit;

        // Motor list columns
        private readonly string manufacturerText;
        /// <summary>
        /// Column captions and tooltips are read once in the constructor and stay fixed for the
        /// life of the instance, because the fields are readonly.
        /// </summary>
        private readonly string manufacturerTooltip;
        private readonly string articleNoText;
        private readonly string motorNameText;
        private readonly string articleNoTooltip;
        private readonly string ratedCurrentText;
        private readonly string ratedCurrentTooltip;
        private readonly string ratedPowerText;
        private readonly string ratedPowerTooltip;
        private readonly string ratedTorqueText;
        private readonly string ratedTorqueTooltip;
        private readonly string startingCurrentFactorText;
        private readonly string startingCurrentFactorTooltip;
        private readonly string efficiencyText;
        private readonly string efficiencyTooltip;
        private readonly string ratedSpeedText;
        private readonly string ratedSpeedTooltip;
        private readonly string momentOfInertiaText;
        private readonly string momentOfInertiaTooltip;
        private readonly string relStartingTorqueText;
        private readonly string relStartingTorqueTooltip;
        private readonly string relBreakdownTorqueText;
        private readonly string relBreakdownTorqueTooltip;
        private readonly string relPullupTorqueText;
        private readonly string relPullupTorqueTooltip;
        private readonly string errorMessageText;

        /// <summary>
        /// The sequence last passed to SetMotors, unsorted; MotorSelectionChanged searches it by
        /// order number, and it stays null until SetMotors runs.
        /// </summary>
        private IEnumerable<ViewMotor> availableViewMotors;

        /// <summary>
        /// Resolves every column caption and tooltip through LocalizationHelper once, so SetMotors
        /// can reuse the same strings for every row.
        /// </summary>
        public MotorSelectionFormControlVirtual()
        {
            manufacturerText = LocalizationHelper.GetString("Manufacturer_Description");
            manufacturerTooltip = LocalizationHelper.GetString("Manufacturer_ToolTip");
            articleNoText = LocalizationHelper.GetString("OrderNoColumn_Description");
            motorNameText = LocalizationHelper.GetString("MotorName_Description");
            errorMessageText = LocalizationHelper.GetString("Error_Message_Description");
            articleNoTooltip = LocalizationHelper.GetString("MotorSelectionArticleNoColumn_ToolTip");
            ratedCurrentText = LocalizationHelper.GetString("RatedCurrentColumn_Description");
            ratedCurrentTooltip = LocalizationHelper.GetString("MotorDataFormRatedCurrent_ToolTip");
            ratedPowerText = LocalizationHelper.GetString("RatedPower_Description");
            ratedPowerTooltip = LocalizationHelper.GetString("MotorDataFormRatedPower_ToolTip");
            ratedTorqueText = LocalizationHelper.GetString("RatedTorque_Description");
            ratedTorqueTooltip = LocalizationHelper.GetString("MotorDataFormRatedTorque_ToolTip");
            startingCurrentFactorText = LocalizationHelper.GetString("StartingCurrentFactorColumn_Description");
            startingCurrentFactorTooltip = LocalizationHelper.GetString("MotorDataFormStartingCurrentFactor_ToolTip");
            efficiencyText = LocalizationHelper.GetString("EfficiencyClassColumn_Description");
            efficiencyTooltip = LocalizationHelper.GetString("MotorSelectionEfficiencyClassColumn_ToolTip");
            ratedSpeedText = LocalizationHelper.GetString("RatedSpeed_Description");
            ratedSpeedTooltip = LocalizationHelper.GetString("MotorDataFormRatedSpeed_ToolTip");
            momentOfInertiaText = LocalizationHelper.GetString("MomentOfInertiaColumn_Description");
            momentOfInertiaTooltip = LocalizationHelper.GetString("MotorDataFormMomentOfInertia_ToolTip");
            relStartingTorqueText = LocalizationHelper.GetString("ApplicationParameters_RelativeStartingTorque_Description");
            relStartingTorqueTooltip = LocalizationHelper.GetString("MotorDataFormRelativeStartingTorque_ToolTip");
            relBreakdownTorqueText = LocalizationHelper.GetString("RelativeBreakdownTorque_Description");
            relBreakdownTorqueTooltip = LocalizationHelper.GetString("MotorDataFormRelativeBreakdownTorque_ToolTip");
            relPullupTorqueText = LocalizationHelper.GetString("ModelPropertyDescription_RelativePullUpTorque");
            relPullupTorqueTooltip = LocalizationHelper.GetString("MotorDataFormRelativePullUpTorque_ToolTip");
        }

        /// <summary>
        /// Each button handler here is a method group on Presenter, bound to the Presenter instance
        /// present when this runs, so Presenter must already be set; the pole-count lambda instead
        /// reads Presenter only when the value changes.
        /// </summary>
        protected override void Initialize()
        {
            // TORQUE CHART (READONLY)
            selectedMotorTorqueChart = elementBuilder.New<ChartElement>("MotorDetails.SelectedMotorTorqueChart",
                    LocalizationHelper.GetString("MotorTorqueCurve_Description"))
                .WithSeriesCount(1)
                .WithXLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Torque_AxisTitle"))
                .Readonly();


            // MOTOR COLLECTION
            motorCollection = new CollectionElement<MotorElement>
            {
                Id = "MotorSelectionForm.Motors",
                Value = new List<MotorElement>(),
                DisplayText = "",
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            // IMPORT ERROR LIST
            motorImportErrorList = new CollectionElement<ImportMotorErrorElement>
            {
                Id = "MotorSelectionForm.ImportMotorErrors",
                Value = new List<ImportMotorErrorElement>(),
                DisplayText = "",
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            // HEADER (READONLY)
            motorSelectionHeader = elementBuilder.New<TextInputElement>("MotorSelection.Header",
                LocalizationHelper.GetString("MotorSelectionForm_Header"))
                .Invisible().Readonly();
            // Created hidden and read-only, like the main header.
            importMotorErrorHeader = elementBuilder.New<TextInputElement>("MotorSelection.ImportMotorErrorHeader",
                LocalizationHelper.GetString("Error_Log"))
                .Invisible().Readonly();

            // CALCULATED FROM KW NOTICE (READONLY)
            calculatedFromKwNotice = elementBuilder.New<TextInputElement>("MotorSelection.CalculatedFromKW",
                LocalizationHelper.GetString("CalculatedFromKW_Notice"))
                .Readonly();

            // Unlike the headers and the kW notice, no Invisible or Readonly call is made on this
            // notice.
            ErrorCopiedNotice = elementBuilder.New<TextInputElement>("MotorSelection.ErrorCopiedNotice",
                LocalizationHelper.GetString("Error_Copied_Notice"));



            // SELECTED MOTOR NO
            selectedMotorNo = elementBuilder.New<TextInputElement>("MotorSelection.SelectedMotor", "")
                .WithUpdateAction(MotorSelectionChanged);

            // NUMBER OF POLES ELEMENT
            numberOfPolesElement = elementBuilder.New<ListInputElement>("MotorSelection.NumberOfPolesElement",
                    LocalizationHelper.GetString("NumberOfPoles_Description"))
                .WithUpdateAction(() => Presenter.NumberOfPolesValueChanged());

            // SEARCH COLUMN ELEMENT
            searchColumnElement = elementBuilder.New<TextInputElement>("MotorSelection.SearchColumnElement", "");


            // FILTER MOTOR SELECTION  ELEMENT
            GetFilterSelectionList();

            // OK BUTTON
            OkButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.OkButton",
                    LocalizationHelper.GetString("Select_Text"))
                .WithUpdateAction(Presenter.OkButtonClicked);

            // ExitOK BUTTON
            ExitOkButtonElement = elementBuilder.New<TextInputElement>("MotorSelection.ExitOkButton",
                LocalizationHelper.GetString("OKButton_Description"));

            // COPY BUTTON
            CopyButton = elementBuilder.New<TextInputElement>("MotorSelection.CopyButton",
                LocalizationHelper.GetString("CopyButton_Description"));

            // CANCEL BUTTON
            CancelButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.CancelButton",
                    LocalizationHelper.GetString("CancelButton_Description"))
                .WithUpdateAction(Presenter.CancelButtonClicked);

            // CREATE NEW BUTTON
            createNewButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.CreateNewButton",
                    LocalizationHelper.GetString("CreateNewButton_Description"))
                .WithUpdateAction(Presenter.CreateNewButtonClicked);

            // CREATE COPY BUTTON
            createCopyButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.CreateCopyButton",
                    LocalizationHelper.GetString("CreateCopyButton_Description"))
                .WithUpdateAction(Presenter.CreateCopyButtonClicked);

            // EDIT BUTTON
            editButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.EditButton",
                    LocalizationHelper.GetString("EditButton_Description"))
                .WithUpdateAction(Presenter.EditButtonClicked);

            // DELETE BUTTON
            deleteButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.DeleteButton",
                    LocalizationHelper.GetString("DeleteButton_Description"))
                .WithUpdateAction(Presenter.DeleteButtonClicked);

            // IMPORT BUTTON

            importButtonElement = elementBuilder.New<BooleanInputElement>("MotorSelection.ImportButton",
                    LocalizationHelper.GetString("ImportButton_Description"))
                .WithUpdateAction(Presenter.ImportButtonClicked)
                .WithTooltip(string.Format(
                    LocalizationHelper.GetString("CustomCreation_TemplateLink"),
                    Path.GetDirectoryName(typeof(MotorSelectionFormControlVirtual).Assembly.Location)));

            // TAB Siemens
            TextInputElement siemensTextInputElement = elementBuilder.New<TextInputElement>(
                    "MotorSelection.SiemensTab", LocalizationHelper.GetString("SiemensMotors_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorSelectionFormSiemensMotorsTab_Description"))
                .WithValue("0").Readonly();

            // Tab value "1"; created disabled, and HideCustomMotors can also hide it.
            TextInputElement myMotorsTab = elementBuilder.New<TextInputElement>("MotorSelection.CustomTab",
                    LocalizationHelper.GetString("MyMotors_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorSelectionFormMyMotorsTab_Description"))
                .WithValue("1").Disabled().Readonly();

            // Tab value "2"; created hidden and disabled, and only its visibility changes later
            // through ShowBeideMotors and HideBeideMotors.
            TextInputElement beideMotorsTab = elementBuilder.New<TextInputElement>("MotorSelection.BeideTab",
                    LocalizationHelper.GetString("BeideMotors_Description"))
                .WithTooltip(LocalizationHelper.GetString("MotorSelectionFormBeideMotorsTab_Description"))
                .WithValue("2").Invisible()
                .Disabled().Readonly();

            // The order of this list fixes the indexes used by ShowBeideMotors (2),
            // HideBeideMotors (2) and HideCustomMotors (1), and each tab's value is what ActiveTab
            // parses.
            List<TextInputElement> tabElements = new List<TextInputElement>
            {
                siemensTextInputElement,
                myMotorsTab,
                beideMotorsTab
            };

            // A tab change is forwarded to Presenter.SelectedTabChanged.
            tabs = elementBuilder.New<TabsElement>("MotorSelection.Tabs", "")
                .WithTabs(tabElements)
                .WithUpdateAction(Presenter.SelectedTabChanged);
            // The whole tab strip starts hidden and disabled, and no member of this class sets
            // tabs.IsVisible or tabs.IsEnabled back to true.
            tabs.IsVisible = false;
            tabs.IsEnabled = false;
        }

        /// <summary>
        /// Dropdown-Liste mit Filteroptionen für Motorauswahl
        /// </summary>
        private void GetFilterSelectionList()
        {
            // Four search columns keyed articleNumber, ratedPower, ratedCurrent and manufacturer,
            // with articleNumber chosen by default.
            filterMotorSelectionElement = elementBuilder.New<ListInputElement>("MotorSelection.FilterMotorSelection", "")
                .WithItems(new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("articleNumber", LocalizationHelper.GetString("SelectionTab_MLFB_Description")),
                    new KeyValuePair<string, string>("ratedPower", LocalizationHelper.GetString("RatedPowerColumn_Description")),
                    new KeyValuePair<string, string>("ratedCurrent", LocalizationHelper.GetString("RatedCurrentColumn_Description")),
                    new KeyValuePair<string, string>("manufacturer", LocalizationHelper.GetString("ManufacturerColumn_Description")),
                })
                .WithValue("articleNumber");

            // Uses the same four keys but no default value; each text is the
            // Search_Columns_Placeholder_Text format with the column caption inserted as its first
            // argument.
            filterTranslationTextElement = elementBuilder.New<ListInputElement>("MotorSelection.filterTranslationText", "")
                .WithItems(new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("articleNumber", string.Format(LocalizationHelper.GetString("Search_Columns_Placeholder_Text"),LocalizationHelper.GetString("SelectionTab_MLFB_Description"))),
                    new KeyValuePair<string, string>("ratedPower", string.Format(LocalizationHelper.GetString("Search_Columns_Placeholder_Text"),LocalizationHelper.GetString("RatedPowerColumn_Description"))),
                    new KeyValuePair<string, string>("ratedCurrent", string.Format(LocalizationHelper.GetString("Search_Columns_Placeholder_Text"),LocalizationHelper.GetString("RatedCurrentColumn_Description"))),
                    new KeyValuePair<string, string>("manufacturer", string.Format(LocalizationHelper.GetString("Search_Columns_Placeholder_Text"),LocalizationHelper.GetString("ManufacturerColumn_Description"))),
                });
        }

        public void InitFrequency(string defaultValue, string unit)
        {
            
        }

        public void InitVoltage(string defaultValue, string unit)
        {
            
        }
        /// <summary>
        /// Initialisiert Anzahl der Pole
        /// </summary>
        public void InitNumberOfPoles(string defaultValue, IEnumerable<KeyValuePair<string, string>> values)
        {
            // Items is copied with ToList, so later changes to the caller's sequence do not reach
            // the element; Value is set last and is not checked against Items.
            numberOfPolesElement.Unit = LocalizationHelper.GetString("Poles_Text");
            numberOfPolesElement.Items = values.ToList();
            numberOfPolesElement.Value = defaultValue;
        }

        /// <summary>
        /// Reads and writes the list element's selected key directly, so it returns whatever
        /// InitNumberOfPoles or the client last stored.
        /// </summary>
        public string NumberOfPoles
        {
            get => numberOfPolesElement.Value;
            set => numberOfPolesElement.Value = value;
        }

        /// <summary>
        /// Replaces every error row with a fresh list; a null sequence makes Select throw
        /// ArgumentNullException.
        /// </summary>
        public void SetMotorImportErrorList(IEnumerable<MotorImportError> errors)
        {
            // Each row has two read-only cells with an empty unit and an empty tooltip, captioned
            // from motorNameText and errorMessageText.
            motorImportErrorList.Value = errors.Select(e => new ImportMotorErrorElement
            {
                MotorName = CreateElementNoId<string>(motorNameText, e.MotorName, "", ""),
                ErrorMessage = CreateElementNoId<string>(errorMessageText, e.ErrorMessage, "", "")

            }).ToList();
        }

        /// <summary>
        /// Stores the caller's sequence for later lookups, then builds one read-only row per motor.
        /// </summary>
        public void SetMotors(IEnumerable<ViewMotor> motors)
        {

            // Only the reference is kept; the sorted rows below are a separate list, so rows and
            // lookup source can differ in order.
            availableViewMotors = motors;
            // OrderBy sorts by RatedPower ascending and is stable, so motors with equal power keep
            // their input order; for example, inputs of 3 kW, 1.5 kW and 3 kW give rows 1.5, 3, 3
            // with the two 3 kW motors in their original order.
            motorCollection.Value = availableViewMotors
                .OrderBy(m => m.RatedPower)
                    .Select(m => new MotorElement
                    {
                        ArticleNumber = CreateElementNoId(articleNoText, m.OrderNo, "", articleNoTooltip),
                        Manufacturer = CreateElementNoId(manufacturerText, m.Manufacturer, "", manufacturerTooltip),
                        RatedCurrent = CreateElementNoId(ratedCurrentText, m.RatedCurrent, ratedCurrentUnit, ratedCurrentTooltip),
                        RatedPower = CreateElementNoId(ratedPowerText, m.RatedPower, ratedPowerUnit, ratedPowerTooltip),
                        RatedTorque = CreateElementNoId(ratedTorqueText, m.RatedTorque, ratedTorqueUnit, ratedTorqueTooltip),
                        StartingCurrentFactor =
                            CreateElementNoId(startingCurrentFactorText, m.DOLStartingCurrentFactor, "", startingCurrentFactorTooltip),
                        EfficiencyClass = CreateElementNoId(efficiencyText, m.EfficiencyClass, "", efficiencyTooltip),
                        RatedSpeed = CreateElementNoId(ratedSpeedText, m.RatedSpeed, ratedSpeedUnit, ratedSpeedTooltip),
                        MomentOfInertia =
                            CreateElementNoId(momentOfInertiaText, m.MomentOfInertia, momentOfInertiaUnit, momentOfInertiaTooltip),
                        RelStartingTorque =
                            CreateElementNoId(relStartingTorqueText, m.StartingTorque, "", relStartingTorqueTooltip),
                        RelBreakdownTorque =
                            CreateElementNoId(relBreakdownTorqueText, m.StallingTorque, "", relBreakdownTorqueTooltip),
                        RelPullupTorque =
                            CreateElementNoId(relPullupTorqueText, m.DOLRelPullUpTorque, "", relPullupTorqueTooltip),
                        IsHpValueFromCatalog = new BooleanInputElement {Value = m.IsHpValueFromCatalog, ReadOnly = true, IsEnabled = true, IsVisible = true}
                    }).ToList();

            // With no rows the choice is cleared so the SelectedMotors getter returns an empty
            // sequence; otherwise selectedMotorNo keeps its old value until SelectedMotors is set.
            if (!motorCollection.Value.Any())
            {
                selectedMotorNo.Value = "";
            }
        }

        /// <summary>
        /// Builds an Id-less, read-only, enabled, visible cell; such cells reach the client only
        /// through the collection that holds them, since RegisterElements registers the collections
        /// and not their cells.
        /// </summary>
        private InputElement<T> CreateElementNoId<T>(string displayText, T value, string unit, string tooltip = null) => new InputElement<T>
        {
            DisplayText = displayText,
            Tooltip = tooltip,
            Value = value,
            Unit = unit,
            ReadOnly = true,
            IsEnabled = true,
            IsVisible = true
        };

        /// <summary>
        /// Precondition: SetMotors has run and exactly one motor has the chosen order number.
        /// </summary>
        private void MotorSelectionChanged()
        {
            // Single throws InvalidOperationException when no motor or more than one motor has
            // that order number.
            var selectedMotor = availableViewMotors.Single(x => x.OrderNo == selectedMotorNo.Value);
            // The chart always shows the motor matching selectedMotorNo after this call.
            UpdateChart(selectedMotor);
        }

        private void UpdateChart(ViewMotor selectedMotor)
        {
            // The chart is cleared first so the new curve does not append to the previous motor's
            // points.
            selectedMotorTorqueChart.ClearAndStart();
            // GenerateTorqueCurve calls the callback once for each point it produces.
            selectedMotor.GenerateTorqueCurve(AddDataPointToMotorTorqueCurve);
        }

        /// <summary>
        /// Adapts the curve callback to the chart by putting every point in series 0; value is an
        /// optional point label that defaults to an empty string.
        /// </summary>
        private void AddDataPointToMotorTorqueCurve(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            selectedMotorTorqueChart.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        public IEnumerable<string> SelectedMotors
        {
            get
            {
                // A null or empty order number yields an empty sequence rather than one holding an
                // empty string.
                if (string.IsNullOrEmpty(selectedMotorNo.Value))
                {
                    return Enumerable.Empty<string>();
                }
                return selectedMotorNo.Value.GetSingleValueAsEnumerable();
            }
            set
            {
                // A null or empty input counts as no request, so the first row is chosen below.
                var valueIsNullOrEmpty = value == null || !value.Any();
                var noMotorsAvailable = !motorCollection.Value.Any();
                // True when a choice was requested but no row's ArticleNumber value equals any
                // requested order number.
                var previousSelectedMotorNoLongerAvailable = !valueIsNullOrEmpty
                                                          && !motorCollection.Value.Select(s => s.ArticleNumber)
                                                              .Any(s => value.Any(x => x == s.Value));

                // Falls back to the first, lowest-power row; for example, with rows A (1.5 kW) and
                // B (3 kW), null gives A, ["B"] gives B, ["X"] gives A, and with no rows the
                // choice becomes an empty string.
                selectedMotorNo.Value = noMotorsAvailable ? "" :
                    valueIsNullOrEmpty ? motorCollection.Value.First().ArticleNumber.Value :
                    previousSelectedMotorNoLongerAvailable ? motorCollection.Value.First().ArticleNumber.Value :
                    value.ToList()[0];
            }
        }

        public int ActiveTab
        {
            // int.Parse throws FormatException if the tab value is not numeric; the tabs created
            // in Initialize carry "0", "1" and "2".
            get => int.Parse(tabs.Value);
            set => tabs.Value = value.ToString();
        }

        /// <summary>
        /// Affects only rows built by later SetMotors calls; rows already in motorCollection keep
        /// the units they were built with.
        /// </summary>
        public void SetUnits(string ratedPowerUnitString, string ratedCurrentUnitString, string momentOfInertiaUnitString, string ratedSpeedUnitString, string ratedTorqueUnitString)
        {
            ratedPowerUnit = ratedPowerUnitString;
            ratedCurrentUnit = ratedCurrentUnitString;
            momentOfInertiaUnit = momentOfInertiaUnitString;
            ratedSpeedUnit = ratedSpeedUnitString;
            ratedTorqueUnit = ratedTorqueUnitString;
        }

        public void ShowBeideMotors()
        {
            // Index 2 is the BeideTab; this changes its visibility only, and the tab stays
            // disabled.
            tabs.Tabs[2].IsVisible = true;
        }

        public void HideBeideMotors()
        {
            // Same index 2 as ShowBeideMotors.
            tabs.Tabs[2].IsVisible = false;
        }

        public void HideCustomMotors()
        {
            // Index 1 is the custom-motors tab built in Initialize.
            tabs.Tabs[1].IsVisible = false;
        }

        public bool EditEnabled
        {
            // The five Enabled properties below each map straight to one button's IsEnabled, so
            // the presenter can toggle actions and read back their current state.
            get => editButtonElement.IsEnabled;
            set => editButtonElement.IsEnabled = value;
        }

        public bool DeleteEnabled
        {
            get => deleteButtonElement.IsEnabled;
            set => deleteButtonElement.IsEnabled = value;
        }

        public bool CreateCopyEnabled
        {
            get => createCopyButtonElement.IsEnabled;
            set => createCopyButtonElement.IsEnabled = value;
        }

        public bool CreateNewEnabled
        {
            get => createNewButtonElement.IsEnabled;
            set => createNewButtonElement.IsEnabled = value;
        }

        public bool ImportEnabled
        {
            get => importButtonElement.IsEnabled;
            set => importButtonElement.IsEnabled = value;
        }

        public void ShowCalculatedFromKWNotice()
        {
            // Only visibility changes; the notice text stays the localized text set in Initialize.
            calculatedFromKwNotice.IsVisible = true;
        }

        public void HideCalculatedFromKWNotice()
        {
            calculatedFromKwNotice.IsVisible = false;
        }

        public void RegisterElements(IInputElementRegistry registry)
        {
            // Validates the registry before any registration, so a null registry registers
            // nothing.
            ArgumentHelper.IsArgumentNull(registry);

            // Initialize must have run first, because every field registered here is assigned
            // there; tab elements and motor cells are reached through tabs and the collections,
            // not registered one by one.
            registry.RegisterInputElement(numberOfPolesElement);
            registry.RegisterInputElement(filterMotorSelectionElement);
            registry.RegisterInputElement(filterTranslationTextElement);
            registry.RegisterInputElement(searchColumnElement);
            registry.RegisterInputElement(motorCollection);
            registry.RegisterInputElement(motorImportErrorList);
            registry.RegisterInputElement(motorSelectionHeader);
            registry.RegisterInputElement(importMotorErrorHeader);
            registry.RegisterInputElement(calculatedFromKwNotice);
            registry.RegisterInputElement(OkButtonElement);
            registry.RegisterInputElement(CancelButtonElement);
            registry.RegisterInputElement(selectedMotorNo);
            registry.RegisterInputElement(CopyButton);
            registry.RegisterInputElement(ErrorCopiedNotice);
            registry.RegisterInputElement(ExitOkButtonElement);
            registry.RegisterInputElement(selectedMotorTorqueChart);
            registry.RegisterInputElement(createNewButtonElement);
            registry.RegisterInputElement(createCopyButtonElement);
            registry.RegisterInputElement(editButtonElement);
            registry.RegisterInputElement(deleteButtonElement);
            registry.RegisterInputElement(importButtonElement);
            registry.RegisterInputElement(tabs);
        }

    }
}
