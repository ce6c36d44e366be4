/*
 * Presents the load selection list as virtual elements. Initialize builds a header, a collection
 * of load rows, a text element holding the selected designation, a hidden "no loads" notice, a
 * single-tab tabs element, and buttons wired to LoadSelectionFormPresenter. Units supplied by
 * InsertUnitsIntoDataGridViewHeaders are only stored in fields and are applied when SetLoads
 * builds the rows, so units must be inserted before SetLoads for the rows to show them. The
 * selection is held as one designation string and exposed as a sequence through
 * SelectedCustomLoads. The constructor caches the localized row labels that SetLoads reuses for
 * every row.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STS_3RW;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;
using STS_3RW.Helpers;


namespace Ralranor.Engine.VirtualUI
{
    internal class LoadSelectionFormVirtual : BaseFormVirtual<LoadSelectionFormPresenter>, ILoadSelectionForm, IVirtualUI
    {
        /// <summary>
        /// Created directly rather than through elementBuilder, so it has no update action; a
        /// selection is reported through selectedLoadDesignation instead.
        /// </summary>
        private CollectionElement<LoadElement> loadCollection;
        private TextInputElement loadSelectionHeader;
        private TextInputElement selectedLoadDesignation;
        private TextInputElement noCustomLoadNotification;
        private TabsElement tabs;
        private BooleanInputElement createNewButtonElement;
        private BooleanInputElement createCopyButtonElement;
        private BooleanInputElement editButtonElement;
        private BooleanInputElement deleteButtonElement;
        private BooleanInputElement importButtonElement;
        /// <summary>
        /// These six labels are fetched once in the constructor and reused as the display text of
        /// every row's cells.
        /// </summary>
        private readonly string designationText;
        private readonly string ratedPowerText;
        private readonly string ratedSpeedText;
        private readonly string absTorqueAtRatedSpeedText;
        private readonly string momentOfInertiaText;
        private readonly string curveTypeText;
        private IEnumerable<ViewLoad> availableViewLoads;
        /// <summary>
        /// The four unit fields stay null until InsertUnitsIntoDataGridViewHeaders runs, so rows
        /// built before that get null units.
        /// </summary>
        private string ratedPowerUnit;
        private string ratedSpeedUnit;
        private string torqueAtRatedSpeedUnit;
        private string momentOfInertiaUnit;

        public LoadSelectionFormVirtual()
        {
            designationText = LocalizationHelper.GetString("LoadName_Description");
            ratedPowerText = LocalizationHelper.GetString("RatedPower_Description");
            ratedSpeedText = LocalizationHelper.GetString("RatedSpeed_Description");
            absTorqueAtRatedSpeedText = LocalizationHelper.GetString("RatedTorque_Description");
            momentOfInertiaText = LocalizationHelper.GetString("MomentOfInertiaColumn_Description");
            curveTypeText = LocalizationHelper.GetString("LoadType_Description");
        }

        protected override void Initialize()
        {
            loadSelectionHeader = (TextInputElement) elementBuilder.New("LoadSelection.Header",
                    LocalizationHelper.GetString("LoadSelectionForm_Header"))
                .Readonly();

            loadCollection = new CollectionElement<LoadElement>
            {
                Id = "LoadSelection.Loads",
                Value = new List<LoadElement>(),
                DisplayText = "",
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            // Its value is the designation of the chosen load; each change calls
            // LoadSelectionChanged, and SelectedCustomLoads reads and writes this value.
            selectedLoadDesignation = (TextInputElement) elementBuilder.New("LoadSelection.SelectedLoad",
                    "")
                .WithUpdateAction(() => Presenter.LoadSelectionChanged());

            // Starts invisible; SetLoads makes it visible whenever the supplied load sequence is
            // empty.
            noCustomLoadNotification = (TextInputElement) elementBuilder.New("LoadSelection.NoCustomLoad",
                    LocalizationHelper.GetString("Error_NoSuitableCustomLoad"))
                .WithUpdateAction(() => Presenter.LoadSelectionChanged()).Invisible().Readonly();

            // Only one tab exists, and its value "0" matches the tabs element's value below. The
            // tabs element is invisible, disabled and read-only.
            var tabElements = new List<TextInputElement>
            {
                (TextInputElement) elementBuilder.New("LoadSelection.CustomTab",
                    LocalizationHelper.GetString("MyLoads_Description")).WithValue("0").Readonly(),
            };

            tabs = (TabsElement) elementBuilder.New("LoadSelection.Tabs", "")
                .WithTabs(tabElements)
                .WithValue("0")
                .Invisible()
                .Disabled()
                .Readonly();

            OkButtonElement = (BooleanInputElement) elementBuilder.New("LoadSelection.OkButton",
                    LocalizationHelper.GetString("Select_Text"))
                .WithUpdateAction(Presenter.OkButtonClicked);

            CancelButtonElement =
                (BooleanInputElement) elementBuilder.New("LoadSelection.CancelButton",
                        LocalizationHelper.GetString("CancelButton_Description"))
                    .WithUpdateAction(Presenter.CancelButtonClicked);

            createNewButtonElement = (BooleanInputElement) elementBuilder.New("LoadSelection.CreateNewButton",
                    LocalizationHelper.GetString("CreateNewButton_Description"))
                .WithUpdateAction(Presenter.CreateNewButtonClicked);

            createCopyButtonElement = (BooleanInputElement) elementBuilder.New("LoadSelection.CreateCopyButton",
                    LocalizationHelper.GetString("CreateCopyButton_Description"))
                .WithUpdateAction(Presenter.CreateCopyButtonClicked);

            editButtonElement = (BooleanInputElement) elementBuilder.New("LoadSelection.EditButton",
                    LocalizationHelper.GetString("EditButton_Description"))
                .WithUpdateAction(Presenter.EditButtonClicked);

            deleteButtonElement = (BooleanInputElement) elementBuilder.New("LoadSelection.DeleteButton",
                    LocalizationHelper.GetString("DeleteButton_Description"))
                .WithUpdateAction(Presenter.DeleteButtonClicked);

            // The tooltip is formatted with the directory of the assembly that contains this
            // class, which fills the template's placeholder.
            importButtonElement = (BooleanInputElement) elementBuilder.New("LoadSelection.ImportButton",
                    LocalizationHelper.GetString("ImportButton_Description"))
                .WithUpdateAction(Presenter.ImportButtonClicked)
                .WithTooltip(string.Format(LocalizationHelper.GetString("CustomCreation_TemplateLink"),
                    Path.GetDirectoryName(typeof(LoadSelectionFormVirtual).Assembly.Location)));
        }


        /// <summary>
        /// The getter yields an empty sequence for a null or empty value and otherwise a one-item
        /// sequence. The setter keeps only the first item, and null or empty input stores "". For
        /// example, setting {"A", "B"} stores "A", and the getter then returns {"A"}.
        /// </summary>
        public IEnumerable<string> SelectedCustomLoads
        {
            get => string.IsNullOrEmpty(selectedLoadDesignation.Value)
                ? Enumerable.Empty<string>()
                : Helper.GetSingleValueAsEnumerable(selectedLoadDesignation.Value);

            set => selectedLoadDesignation.Value = value == null || !value.Any() ? "" : value.ToList()[0];
        }

        /// <summary>
        /// Replaces all rows. loads is enumerated by Any and again by OrderBy, so a lazily produced
        /// sequence is evaluated twice, and a null argument throws from Any. Rows are sorted
        /// ascending by RatedPower using its type's default comparer, and OrderBy keeps input order
        /// for ties. Only the four numeric cells get units.
        /// </summary>
        public void SetLoads(IEnumerable<ViewLoad> loads)
        {
            availableViewLoads = loads;

            noCustomLoadNotification.IsVisible = !loads.Any();

            loadCollection.Value = availableViewLoads.OrderBy(m => m.RatedPower).Select(m =>
                new LoadElement
                {
                    Designation = CreateElementNoId(designationText, m.Designation, ""),
                    RatedPower = CreateElementNoId(ratedPowerText, m.RatedPower, ratedPowerUnit),
                    RatedSpeed = CreateElementNoId(ratedSpeedText, m.RatedSpeed, ratedSpeedUnit),
                    AbsTorqueAtRatedSpeed = CreateElementNoId(absTorqueAtRatedSpeedText, m.AbsTorqueAtRatedSpeed,
                        torqueAtRatedSpeedUnit),
                    MomentOfInertia = CreateElementNoId(momentOfInertiaText, m.MomentOfInertia,
                        momentOfInertiaUnit),
                    CurveType = CreateElementNoId(curveTypeText, m.CurveType, "")
                }).ToList();
        }

        /// <summary>
        /// Builds a read-only, enabled, visible cell with no Id. The tooltip defaults to null when
        /// it is not given.
        /// </summary>
        protected InputElement<U> CreateElementNoId<U>(string displayText, U value, string unit,
            string tooltip = null)
        {
            return new InputElement<U>
            {
                DisplayText = displayText,
                Tooltip = tooltip,
                Value = value,
                Unit = unit,
                ReadOnly = true,
                IsEnabled = true,
                IsVisible = true
            };
        }

        /// <summary>
        /// Only stores the units; rows already built keep their old units until SetLoads runs
        /// again. An omitted argument becomes "".
        /// </summary>
        public void InsertUnitsIntoDataGridViewHeaders(string ratedPowerUnit = "", string ratedSpeedUnit = "",
            string torqueAtRatedSpeedUnit = "", string momentOfInertiaUnit = "")
        {
            this.ratedPowerUnit = ratedPowerUnit;
            this.ratedSpeedUnit = ratedSpeedUnit;
            this.torqueAtRatedSpeedUnit = torqueAtRatedSpeedUnit;
            this.momentOfInertiaUnit = momentOfInertiaUnit;
        }

        /// <summary>
        /// These five properties expose the buttons' enabled states directly, so the presenter
        /// controls which actions are available for the current selection.
        /// </summary>
        public bool EditEnabled
        {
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

        /// <summary>
        /// Registers twelve elements, including the base-class OK and Cancel buttons and the
        /// collection built outside elementBuilder.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            registry.RegisterInputElement(loadSelectionHeader);
            registry.RegisterInputElement(loadCollection);
            registry.RegisterInputElement(selectedLoadDesignation);
            registry.RegisterInputElement(noCustomLoadNotification);
            registry.RegisterInputElement(tabs);
            registry.RegisterInputElement(OkButtonElement);
            registry.RegisterInputElement(CancelButtonElement);
            registry.RegisterInputElement(createNewButtonElement);
            registry.RegisterInputElement(createCopyButtonElement);
            registry.RegisterInputElement(editButtonElement);
            registry.RegisterInputElement(deleteButtonElement);
            registry.RegisterInputElement(importButtonElement);
        }
    }
}
