/*
 * Provides a UI-less implementation of the selection-tab view: the constructor builds a set of
 * input elements, and the presenter reads and writes tab state through plain properties that
 * forward to those elements' Value, Items, limits or visibility. User changes flow the other way,
 * because each element's update action calls back into the presenter, so a presenter must be
 * assigned before any such action fires. Presenter notifications are re-raised to this class's own
 * subscribers after filtering. The soft-start cycle chart is fed through fixed series indices 0 to
 * 5, and RegisterElements hands every element built in the constructor to a registry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    public class SelectionTabControlVirtual : ISelectionTabControl, IVirtualUI
    {
        #region fields

        /// <summary>
        /// Holds one SoftStarterElement per suggested starter; SetList replaces the whole list on
        /// every call instead of editing entries.
        /// </summary>
        private readonly StarterCollection starterCollection;
        /// <summary>
        /// Its update action tells the presenter that the selected starter changed;
        /// SelectedStarterId reads and writes the same Value.
        /// </summary>
        private readonly TextInputElement selectedStarterIdElement;
        private readonly ListInputElement controlSupplyVoltageElement;
        /// <summary>
        /// The _old and _new article number lists use different element IDs and notify different
        /// presenter methods, so both can be driven separately.
        /// </summary>
        private readonly ListInputElement articleNumbersElement_old;
        private readonly ListInputElement articleNumbersElement_new;
        /// <summary>
        /// The coordination-type, protection and contactor lists have empty display text; only
        /// their ItemsDetails and enabled state are set by the Update...Details methods.
        /// </summary>
        private readonly ListInputElement feederComponentsCoordinationType1;
        private readonly ListInputElement feederComponentsCoordinationType2;
        private readonly ListInputElement protectionOptionsElement;
        private readonly ListInputElement contactorsList; 

        private readonly ListInputElement typesOfTerminalsElement;
        private readonly ListInputElement ratedOperationalVoltageElement;
        private readonly TextInputElement finalArticleNumberElement;
        private readonly NumericInputElement numOfStartsElement;
        private readonly NumericInputElement onPeriodElement;
        private readonly ChartElement softStartCycleChartElement;
        private readonly TextInputElement openAdditionalFunctionsElement;
        private readonly TextInputElement sectionHeaderElement;
        private readonly TextInputElement startersWithFailsafeSectionHeaderElement;
        private readonly TextInputElement startersWithoutFailsafeSectionHeaderElement;
        private readonly TextInputElement starterSectionHeaderElement;
        private readonly TextInputElement StarterCompareElement;
        /// <summary>
        /// This and the other elements built with an empty display text carry values only and take
        /// no user text.
        /// </summary>
        private readonly NumericInputElement activeFilterCountElement;
        private readonly TextInputElement orderElement;
        private readonly TextInputElement orderDialogElement;
        private readonly TextInputElement finalArticleNumberCopiedMessageElement;
        private readonly TextInputElement noStarterError;
        private readonly TextInputElement currentValue;
        private readonly BooleanInputElement loadingElement;
        private readonly BooleanInputElement isSelectedSoftStarterInsideDeltaElement;
        private readonly BooleanInputElement isContactorMandatory;
        private readonly NumericInputElement expectedMinimumRelStartingCurrentLimit;
        /// <summary>
        /// Backing field for Presenter; some update actions read it directly and others go through
        /// the property, and both give the same object.
        /// </summary>
        private SelectionTabPresenter presenter;
        #endregion

        #region Cached Resources

        /// <summary>
        /// Localized column headers and tooltips loaded once by CacheResources and reused by
        /// SetList for every starter row.
        /// </summary>
        private string mlfbDisplayText;
        private string numberOfStartsPerHourDisplayText;
        private string numberOfStartsPerHourTooltip;
        private string ratedCurrentDisplayText;
        private string ratedCurrentTooltip;
        private string overloadClassDisplayText;
        private string overloadClassTooltip;
        private string thermalLoadDisplayText;
        private string thermalLoadTooltip;

        /// <summary>
        /// Assigned only in the constructor, like the readonly fields above, and shown as a
        /// read-only header.
        /// </summary>
        private TextInputElement startingProfileHeaderElement;

        #endregion
        /// <summary>
        /// The setter unsubscribes from the previous presenter before subscribing to the new one,
        /// so assigning a new presenter neither forwards the old presenter's notifications nor
        /// subscribes twice.
        /// </summary>
        public SelectionTabPresenter Presenter
        {
            get { return presenter; }
            set
            {
                if (presenter != null)
                    presenter.NotificationRaised -= PresenterOnNotificationRaised;

                presenter = value;

                presenter.NotificationRaised += PresenterOnNotificationRaised;
            }
        }
        /// <summary>
        /// Re-raises presenter notifications except when the last message is the
        /// select-a-soft-starter error; only the last message is checked, so that error earlier in
        /// the list is still forwarded. HasNotifications is tested first because Last() throws on
        /// an empty sequence.
        /// </summary>
        private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            if (args.Notification.HasNotifications && args.Notification.NotificationMessages.Last().NotificationId == NotificationMessage.SelectASoftStarterErrorNotificationId)
                return;

            // With no subscribers the null-conditional call does nothing.
            NotificationRaised?.Invoke(sender, args);
        }
        public event System.EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        /// <summary>
        /// Every update action is a lambda that reads the presenter when it runs, not when it is
        /// built, so the presenter can be assigned after construction but must be set before the
        /// first user change.
        /// </summary>
        public SelectionTabControlVirtual()
        {
            // Loads the column texts first so they are ready for any later SetList call.
            CacheResources();

            var builder = new InputElementBuilder();

            sectionHeaderElement = (TextInputElement)builder
                .New("SelectionTab.SectionHeader", LocalizationHelper.GetString("AdditionalFunctions_Description"))
                .Readonly();

            startersWithFailsafeSectionHeaderElement = (TextInputElement)builder
                .New("SelectionTab.StartersWithFailsafeSectionHeader",
                    LocalizationHelper.GetString("SelectionTab_With_Failsafe_Description"))
                .Readonly();

            startersWithoutFailsafeSectionHeaderElement = (TextInputElement)builder
                .New("SelectionTab.StartersWithoutFailsafeSectionHeader",
                    LocalizationHelper.GetString("SelectionTab_Without_Failsafe_Description"))
                .Readonly();

            // Clicking the starter section header is routed to the presenter; SetList later writes
            // the starter count into this element's Value.
            starterSectionHeaderElement = (TextInputElement)builder
                .New("SelectionTab.StarterSectionHeader", LocalizationHelper.GetString("SoftStarters_Description"))
                .WithUpdateAction(() => { Presenter.StartersTitleClicked(); }).WithTooltip(LocalizationHelper.GetString("Starters_Section_Tooltip_Description"));

            StarterCompareElement = (TextInputElement)builder
                .New("SoftStarter.Compare",
                    LocalizationHelper.GetString("Compare_Soft_Starters")).WithTooltip(LocalizationHelper.GetString("Compare_Soft_Starters"));

            // TrimEllipses strips any "..." from the localized label before it is used as display
            // text.
            openAdditionalFunctionsElement = (TextInputElement)builder
               .New("SelectionTab.OpenAdditionalFunctions", TrimEllipses(LocalizationHelper.GetString("AdditionalFunctions_MoreOptions_Description")))
               .WithUpdateAction(() => { Presenter.SelectAdditionalFunctionsClicked(); });

            // The order button and the order dialog element both go through OrderButtonClicked, so
            // either path shows the same confirmation before the presenter is told.
            orderElement = (TextInputElement)builder
                .New("SoftStarterDetails.Order", LocalizationHelper.GetString("SelectionTab_OrderButton_Description"))
                .WithUpdateAction(() => { OrderButtonClicked(); })
                .WithTooltip(LocalizationHelper.GetString("OrderButtonTooltip"));

            orderDialogElement = (TextInputElement)builder
                .New("SoftStarterOrderDialog", LocalizationHelper.GetString("SelectionTab_OrderButton_Description"))
                .WithUpdateAction(() => { OrderButtonClicked(); })
                .WithTooltip(LocalizationHelper.GetString("OrderButtonTooltip"));

            // Built directly rather than through the builder; it starts with an empty list,
            // visible and editable.
            starterCollection = new StarterCollection
            {
                Id = "SelectionTab.SoftStarters",
                Value = new List<SoftStarterElement>(),
                DisplayText = "",
                IsVisible = true,
                IsEnabled = true,
                ReadOnly = false
            };

            controlSupplyVoltageElement = (ListInputElement)builder
                .New("SelectionTab.ControlSupplyVoltage",
                    LocalizationHelper.GetString("SelectionTab_ControlSupplyVoltage_Description"))
                .WithTooltip(LocalizationHelper.GetString("Control_Supply_Voltage_ToolTip"))
                .WithUpdateAction(() => { presenter.ControlSupplyVoltageChanged(); });

            articleNumbersElement_old = (ListInputElement)builder
                .New("SelectionTab.ArticleNumbers", LocalizationHelper.GetString("SelectionTab_ArticleNumbers_Description"))
                .WithTooltip(LocalizationHelper.GetString("Final_MLFB_ToolTip"))
                .WithUpdateAction(() => { presenter.ArticleNumberSelectionChanged_old(); });

            articleNumbersElement_new = (ListInputElement)builder
                .New("SelectionTab.ArticleNumbers.Detail", LocalizationHelper.GetString("SelectionTab_ArticleNumbers_Description"))
                .WithTooltip(LocalizationHelper.GetString("Final_MLFB_ToolTip"))
                .WithUpdateAction(() => { presenter.ArticleNumberSelectionChanged_new(); });        

            feederComponentsCoordinationType1 = (ListInputElement)builder
                .New("SelectionTab.FeederComponentsCoordinationType1.Details", string.Empty);

            feederComponentsCoordinationType2 = (ListInputElement)builder
                .New("SelectionTab.FeederComponentsCoordinationType2.Details", string.Empty);

            protectionOptionsElement = (ListInputElement)builder
                .New("SelectionTab.ProtectionOptionsElement.Details", string.Empty);

            contactorsList = (ListInputElement)builder
                .New("SelectionTab.ContactorsList.Details", string.Empty);

            typesOfTerminalsElement = (ListInputElement)builder
                .New("SelectionTab.TypeOfTerminals", LocalizationHelper.GetString("SelectionTab_TypeOfTerminals_Description"))
                .WithTooltip(LocalizationHelper.GetString("Type_Of_Terminals_ToolTip"))
                .WithUpdateAction(() => { presenter.TypeOfTerminalsChanged(); });

            ratedOperationalVoltageElement = (ListInputElement)builder
                .New("SelectionTab.RatedOperationalVoltage", LocalizationHelper.GetString("SelectionTab_MainSupplyVoltage_Description"))
                .WithTooltip(LocalizationHelper.GetString("Main_Supply_Voltage_ToolTip"))
                .WithUpdateAction(() => { presenter.MainSupplyVoltageChanged(); });

            finalArticleNumberElement = (TextInputElement)builder
                .New("SelectionTab.FinalArticleNumber", LocalizationHelper.GetString("SelectionTab_FinalMLFB_Description"))
                .WithTooltip(LocalizationHelper.GetString("Final_MLFB_ToolTip"))
                .Readonly();

            selectedStarterIdElement = (TextInputElement)builder
                .New("SelectionTab.SelectedStarterId", "")
                .WithUpdateAction(() => { presenter.SoftStarterSelectionChanged(); });

            loadingElement = (BooleanInputElement)builder
                .New("SelectionTab.LoadingElement", "");

            isSelectedSoftStarterInsideDeltaElement = (BooleanInputElement)builder
                .New("SelectionTab.IsSelectedSoftStarterInsideDelta", "");

            isContactorMandatory = (BooleanInputElement)builder
                .New("SelectionTab.IsContactorMandatory", "");  


            startingProfileHeaderElement =
                (TextInputElement)builder.New("SelectionTab.StartingProfile",
                        LocalizationHelper.GetString("SelectionTab_ChangeStartingProfile_Description"))
                    .Readonly();

            // The on-period value is shown with a "%" unit and the starts value with "x"; their
            // minimum and maximum are set later through the ...Limit properties.
            onPeriodElement = (NumericInputElement)builder
                .New("SelectionTab.OnPeriod",
                    LocalizationHelper.GetString("ModelPropertyDescription_OnPeriod"))
                .WithTooltip(LocalizationHelper.GetString("On_Period_ToolTip"))
                .WithUpdateAction(() => { presenter.OnPeriodValueChanged(); })
                .WithUnit("%");
            numOfStartsElement = (NumericInputElement)builder
                .New("SelectionTab.NumOfStarts",
                    LocalizationHelper.GetString("ModelPropertyDescription_NumberOfStartsPerHour"))
                .WithTooltip(LocalizationHelper.GetString("Minimum_Number_Starts_Per_Hour_ToolTip"))
                .WithUpdateAction(() => { presenter.MinimumStartsPerHourValueChanged(); })
                .WithUnit("x");

            activeFilterCountElement = (NumericInputElement)builder
                .New("SelectionTab.ActiveFilterCount", "");

            expectedMinimumRelStartingCurrentLimit = (NumericInputElement)builder
                .New("SelectionTab.ExpectedMinimumRelStartingCurrentLimit", "");

            finalArticleNumberCopiedMessageElement = (TextInputElement)builder
                .New("SelectionTab.FinalArticleNumberCopiedMessage", LocalizationHelper.GetString("FinalArticleNoCopied_Message"))
                .Readonly();

            currentValue = (TextInputElement)builder
                .New("SelectionTab.CurrentValue", "");

            noStarterError = (TextInputElement)builder.New("SelectionTab.NoSoftStartersError",
                LocalizationHelper.GetString("Error_NoSoftstarters")).Readonly();

            // Six series, matching the six AddDataPointTo... methods at indices 0 to 5, and six
            // legends in the same order; strings become Legend entries through the list
            // initializer.
            softStartCycleChartElement = (ChartElement)builder
                .New("SelectionTab.SoftStartCycleChart",
                    LocalizationHelper.GetString("SelectionTab_SoftStartCycle_ChartTitle"))
                .WithSeriesCount(6)
                .WithTooltip(LocalizationHelper.GetString("Soft_Start_Cycle_ToolTip"))
                .WithXLabel(LocalizationHelper.GetString("Time_AxisTitle"))
                .WithYLabel(LocalizationHelper.GetString("Speed_AxisTitle"))
                .WithLegends(new List<Legend>
                {
                    LocalizationHelper.GetString("SelectionTab_SoftStartCycleStarting_LegendText"),
                    LocalizationHelper.GetString("SelectionTab_SoftStartCycleOperational_LegendText"),
                    LocalizationHelper.GetString("SelectionTab_SoftStartCycleStopping_LegendText"),
                    LocalizationHelper.GetString("SelectionTab_SoftStartCycleOff_LegendText"),
                    LocalizationHelper.GetString("SelectionTab_OnPeriod_Description").Split('[')[0].TrimEnd(),
                    new Legend("",false)
                })
                .Readonly();
        }

        /// <summary>
        /// When no ConfirmationElement has been assigned, nothing happens, so the presenter's
        /// OrderButtonClicked is reached only through the confirmation's OK action.
        /// </summary>
        private void OrderButtonClicked()
        {
            if(ConfirmationElement != null)
            {
                var title = LocalizationHelper.GetString("Report_Disclaimer_Description");
                var text = LocalizationHelper.GetString("OrderButton_Disclaimer");
                var ok = LocalizationHelper.GetString("Yes_Description");
                var cancel = LocalizationHelper.GetString("No_Description");

                Confirmation confirmation = new Confirmation(title, text, ok, cancel);

                // Both actions are attached before Value is assigned, so whatever reacts to the
                // new confirmation finds its callbacks in place.
                ConfirmationElement.OkAction = () => Presenter.OrderButtonClicked();

                // Declining leaves the presenter untouched.
                ConfirmationElement.NoAction = () => { return; };

                ConfirmationElement.Value = confirmation;

            }            
        }

        private void CacheResources()
        {
            this.mlfbDisplayText = LocalizationHelper.GetString("SelectionTab_MLFB_Description");
            this.numberOfStartsPerHourDisplayText = LocalizationHelper.GetString("SelectionTab_ColumnNumberOfStartsPerHour_Description");
            this.numberOfStartsPerHourTooltip = LocalizationHelper.GetString("SelectionTab_SuggestedSoftStartersList_MaxNoStartsColumn_Tooltip");
            this.ratedCurrentDisplayText = LocalizationHelper.GetString("RatedCurrentColumn_Description");
            this.ratedCurrentTooltip = LocalizationHelper.GetString("SelectionTab_SuggestedSoftStartersList_RatedCurrentColumn_Tooltip");
            this.overloadClassDisplayText = LocalizationHelper.GetString("SelectionTab_OLType_Description");
            this.overloadClassTooltip = LocalizationHelper.GetString("SelectionTab_SuggestedSoftStartersList_CLASSColumn_Tooltip");
            this.thermalLoadDisplayText = LocalizationHelper.GetString("SelectionTab_ThermalLoad_Description");
            this.thermalLoadTooltip = LocalizationHelper.GetString("SelectionTab_SuggestedSoftStartersList_ThermalLoadColumn_Tooltip");
        }

        /// <summary>
        /// Removes every "..." and then trims whitespace, e.g. "More options ..." becomes "More
        /// options"; a null input would throw on Replace.
        /// </summary>
        private string TrimEllipses(string textWithEllipses)
        {
            return textWithEllipses.Replace("...", "").Trim();
        }

        /// <summary>
        /// Read by SetList when rows are built, so a new unit only shows on rows created after
        /// InsertUnitIntoRatedCurrentHeader; the default "" leaves the rated current column without
        /// a unit.
        /// </summary>
        private string ratedCurrentUnit;
        public void InsertUnitIntoRatedCurrentHeader(string ratedCurrentUnitValue = "")
        {
            this.ratedCurrentUnit = ratedCurrentUnitValue;
        }

        /// <summary>
        /// Reuses the sequence when it is already an array, because it is enumerated twice: once
        /// for the rows and once for Length. An empty sequence gives an empty list and a header
        /// value of "0"; a null one throws.
        /// </summary>
        public void SetList(IEnumerable<ViewSoftStarter> starters)
        {
            var array = starters as ViewSoftStarter[] ?? starters.ToArray();

            // Every row is read-only; RealStartingTime always starts at 0 and Family is stored as
            // its string form.
            this.starterCollection.Value = array.Select(s => new SoftStarterElement
            {
                IdElement = CreateElement(string.Empty, s.Id, ""),
                ArticleNumber = CreateElement(mlfbDisplayText, s.MLFB, ""),
                MaxNumStartsPerHour = CreateElement(numberOfStartsPerHourDisplayText, s.MaxNumStartsPerHour, "x", numberOfStartsPerHourTooltip),
                RatedCurrent = CreateElement(ratedCurrentDisplayText, s.RatedCurrent, ratedCurrentUnit, ratedCurrentTooltip),
                OverloadClass = CreateElement(overloadClassDisplayText, s.OverloadClass, "", overloadClassTooltip),
                ThermalLoadPercentage = CreateElement(thermalLoadDisplayText, s.ThermalLoadPercentage, "%", thermalLoadTooltip),
                RealStartingTime = CreateElement(string.Empty, 0, ""),
                IsOverloadClassApplicable = CreateElement(string.Empty, s.IsOverloadClassApplicable, ""),
                HasAdditionalFan = CreateElement(string.Empty, s.HasAdditionalFan, ""),
                Family = CreateElement(string.Empty, s.Family.ToString(), ""),
                IsInsideDelta = CreateElement(string.Empty, s.IsInsideDelta, "")
            }).ToList();

            // The count goes into the starter section header's Value, e.g. three starters give
            // "3".
            this.starterSectionHeaderElement.Value = array.Length.ToString();
        }

        /// <summary>
        /// Builds a read-only, enabled, visible element; the tooltip stays null unless given.
        /// </summary>
        private InputElement<T> CreateElement<T>(string displayText, T value, string unit, string tooltip = null)
        {
            return new InputElement<T>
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
        /// Passes the text straight to the numeric element without parsing; range checks, if any,
        /// come from the element's MinimumValue and MaximumValue set below.
        /// </summary>
        public string MinimumStartsPerHour
        {
            get => this.numOfStartsElement.Value;
            set => this.numOfStartsElement.Value = value;
        }

        public double MinimumStartsPerHourUpperLimit
        {
            get => this.numOfStartsElement.MaximumValue;
            set => this.numOfStartsElement.MaximumValue = value;
        }

        public double MinimumStartsPerHourLowerLimit
        {
            get => this.numOfStartsElement.MinimumValue;
            set => this.numOfStartsElement.MinimumValue = value;
        }

        public string OnPeriod
        {
            get => this.onPeriodElement.Value;
            set => this.onPeriodElement.Value = value;
        }

        public double OnPeriodUpperLimit
        {
            get => onPeriodElement.MaximumValue;
            set => onPeriodElement.MaximumValue = value;
        }

        public double OnPeriodLowerLimit
        {
            get => onPeriodElement.MinimumValue;
            set => onPeriodElement.MinimumValue = value;
        }

        /// <summary>
        /// Stores the flag only; no element reads or shows it.
        /// </summary>
        public bool StartingProfileEnabled { get; set; }

        /// <summary>
        /// Changes no element, so the start characteristic fields keep their current state.
        /// </summary>
        public void DisableStartCharacteristicFields()
        {
        }

        public void EnableStartCharacteristicFields()
        {
        }
        public bool LoadingElement
        {
            get => loadingElement.Value;
            set => loadingElement.Value = value;
        }      

        public bool IsSelectedSoftStarterInsideDeltaElement
        {
            get => isSelectedSoftStarterInsideDeltaElement.Value;
            set => isSelectedSoftStarterInsideDeltaElement.Value = value;
        }

        public void ShowAdditionalParametersNotice()
        {
        }

        public void HideAdditionalParametersNotice()
        {
        }

        /// <summary>
        /// The count is passed as text and stored unchanged.
        /// </summary>
        public void ActiveFilterCount(string count)
        {
            activeFilterCountElement.Value = count;
        }

        public void SetMaxCurrentValue(string current)
        {
            currentValue.Value = current;
        }

        public void SetExpectedMinimumRelStartingCurrentLimit(string value)
        {
            this.expectedMinimumRelStartingCurrentLimit.Value = value;
        }

        /// <summary>
        /// Only the scale is applied, as the allowed number of decimal digits of the matching
        /// numeric element.
        /// </summary>
        public void SetTextBoxProperties(Expression<System.Func<ISelectionTabControl, string>> selector, bool sign, int scale,
            System.Action action)
        {
            ArgumentHelper.IsArgumentNull(selector);

            // Derives the property name from the expression text: "x => x.OnPeriod" becomes
            // "x=>x.OnPeriod" without spaces, and the part after the last '.' is "OnPeriod".
            var elementName = selector.ToString().Replace(" ", "").Split('.').Last();

            switch (elementName)
            {
                case "MinimumStartsPerHour":
                    numOfStartsElement.AllowedDecimalDigits = scale;
                    break;
                case "OnPeriod":
                    onPeriodElement.AllowedDecimalDigits = scale;
                    break;
                // Any other selected property throws an ArgumentOutOfRangeException with an empty
                // parameter name.
                default:
                    throw new System.ArgumentOutOfRangeException(string.Empty);
            }
        }

        /// <summary>
        /// Both headers are rebuilt from their DisplayText on each call, so the suffix is never
        /// appended twice across calls.
        /// </summary>
        public void UpdateSubHeaders(string safetyLevel)
        {
            startersWithoutFailsafeSectionHeaderElement.Value = startersWithoutFailsafeSectionHeaderElement.DisplayText;


            // The level is compared as a case-sensitive string with the enum name of
            // SafetyLevel.Without; any other value, including null, adds the "additional
            // components required" suffix.
            if (safetyLevel == SafetyLevel.Without.ToString())
            {
                startersWithFailsafeSectionHeaderElement.Value = startersWithFailsafeSectionHeaderElement.DisplayText;
            }
            else
            {
                startersWithFailsafeSectionHeaderElement.Value = startersWithFailsafeSectionHeaderElement.DisplayText + " (" + LocalizationHelper.GetString("Additional_Components_Required") + ")";
            }
        }

        public string SelectedStarterId
        {
            get => selectedStarterIdElement.Value;
            set => selectedStarterIdElement.Value = value;
        }

        /// <summary>
        /// ToList takes a snapshot, so later changes to the source sequence do not reach the
        /// element; the item list is replaced, not merged.
        /// </summary>
        public void UpdateArticleNumbersOptions_old(IEnumerable<KeyValuePair<string, string>> values)
        {
            articleNumbersElement_old.Items = values.ToList();
        }
        public void UpdateArticleNumbersOptions_new(IEnumerable<KeyValuePair<string, string>> values)
        {
            articleNumbersElement_new.Items = values.ToList();
        }
        /// <summary>
        /// Only the new article number list gets per-item details.
        /// </summary>
        public void UpdateArticleNumbersOptionDetails_new(IEnumerable<KeyValuePair<string, string>> details)
        {
            articleNumbersElement_new.ItemsDetails = details.ToList();
        }
        /// <summary>
        /// The enabled flag comes from the caller, unlike the protection options list, which is
        /// always enabled.
        /// </summary>
        public void UpdateFeederComponentsCoordinationType1Details(IEnumerable<KeyValuePair<string, string>> feederComponentsDetails, bool isEnabled)
        {
            this.feederComponentsCoordinationType1.IsEnabled = isEnabled;
            this.feederComponentsCoordinationType1.ItemsDetails = feederComponentsDetails.ToList();
        }

        public void UpdateFeederComponentsCoordinationType2Details(IEnumerable<KeyValuePair<string, string>> feederComponentsDetails, bool isEnabled)
        {
            this.feederComponentsCoordinationType2.IsEnabled = isEnabled;
            this.feederComponentsCoordinationType2.ItemsDetails = feederComponentsDetails.ToList();
        }

        public void UpdateProtectionOptionsElementDetails(IEnumerable<KeyValuePair<string, string>> feederComponentsDetails)
        {
            this.protectionOptionsElement.IsEnabled = true;
            this.protectionOptionsElement.ItemsDetails = feederComponentsDetails.ToList();
        }

        /// <summary>
        /// The mandatory flag goes to a separate boolean element, not to the list.
        /// </summary>
        public void UpdateContactorsListDetails(IEnumerable<KeyValuePair<string, string>> contactorsDetails, bool isContactorMandatory)
        {
            this.contactorsList.ItemsDetails = contactorsDetails.ToList();
            this.isContactorMandatory.Value = isContactorMandatory;
        }

        /// <summary>
        /// Only the old article number list exposes its selected value here; the new list is
        /// reached only through its update action and item setters.
        /// </summary>
        public string ArticleNumber_old
        {
            get => articleNumbersElement_old.Value;
            set => articleNumbersElement_old.Value = value;
        }

        public void UpdateControlSupplyVoltageOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            controlSupplyVoltageElement.Items = values.ToList();
        }

        public string ControlSupplyVoltage
        {
            get => controlSupplyVoltageElement.Value;
            set => controlSupplyVoltageElement.Value = value;
        }

        public void UpdateTypeOfTerminalsOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            typesOfTerminalsElement.Items = values.ToList();
        }

        public string TerminalsType
        {
            get => typesOfTerminalsElement.Value;
            set => typesOfTerminalsElement.Value = value;
        }

        public void UpdateMainSupplyVoltageOptions(IEnumerable<KeyValuePair<string, string>> values)
        {
            ratedOperationalVoltageElement.Items = values.ToList();
        }

        public string MainSupplyVoltage
        {
            get => ratedOperationalVoltageElement.Value;
            set => ratedOperationalVoltageElement.Value = value;
        }

        public string FinalMLFB
        {
            get => finalArticleNumberElement.Value;
            set => finalArticleNumberElement.Value = value;
        }

        public void EnableOrder()
        {
        }

        public void DisableOrder()
        {
        }

        /// <summary>
        /// Enabling and disabling only toggle chart visibility; the series data stays as it is.
        /// </summary>
        public void EnableSoftStartCycleCurve()
        {
            softStartCycleChartElement.IsVisible = true;
        }

        public void DisableSoftStartCycleCurve()
        {
            softStartCycleChartElement.IsVisible = false;
        }

        public void ClearSoftStartCycleCurve()
        {
            softStartCycleChartElement.ClearAndStart();
        }          

        /// <summary>
        /// Clears the labels of series 0 to 4; series 5, the second starting phase, has no label
        /// setter here and keeps its label.
        /// </summary>
        public void ClearSoftStartCycleCurveLabels()
        {
            softStartCycleChartElement.SetSeriesLabel(0, "");
            softStartCycleChartElement.SetSeriesLabel(1, "");
            softStartCycleChartElement.SetSeriesLabel(2, "");
            softStartCycleChartElement.SetSeriesLabel(3, "");
            softStartCycleChartElement.SetSeriesLabel(4, "");
        }

        /// <summary>
        /// Series indices follow the legend order: 0 first starting, 1 operational, 2 stopping, 3
        /// off, 4 on period, 5 second starting phase.
        /// </summary>
        public void AddDataPointToFirstStartingPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            softStartCycleChartElement.AddDataPointToSeries(0, xValue, yValue, showMarker, showValue, value);
        }

        public void AddDataPointToOperationalPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            softStartCycleChartElement.AddDataPointToSeries(1, xValue, yValue, showMarker, showValue, value);
        }

        public void AddDataPointToStoppingPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            softStartCycleChartElement.AddDataPointToSeries(2, xValue, yValue, showMarker, showValue, value);
        }

        public void AddDataPointToOffPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            softStartCycleChartElement.AddDataPointToSeries(3, xValue, yValue, showMarker, showValue, value);
        }

        public void AddDataPointToOnPeriodPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            softStartCycleChartElement.AddDataPointToSeries(4, xValue, yValue, showMarker, showValue, value);
        }

        public void AddDataPointToSecondStartingPhaseSeriesSoftStartCycle(double xValue, double yValue, bool showMarker, bool showValue, string value = "")
        {
            softStartCycleChartElement.AddDataPointToSeries(5, xValue, yValue, showMarker, showValue, value);
        }

        /// <summary>
        /// Sets the label of the first starting phase series; the next three methods do the same
        /// for series 1 to 3.
        /// </summary>
        public void SetSoftStartCycleStartingPhaseLabel(string startingTime)
        {
            softStartCycleChartElement.SetSeriesLabel(0, startingTime);
        }

        public void SetSoftStartCycleOperationalPhaseLabel(string operationalTime)
        {
            softStartCycleChartElement.SetSeriesLabel(1, operationalTime);
        }

        public void SetSoftStartCycleStoppingPhaseLabel(string stoppingTime)
        {
            softStartCycleChartElement.SetSeriesLabel(2, stoppingTime);
        }

        public void SetSoftStartCycleOffPhaseLabel(string offTime)
        {
            softStartCycleChartElement.SetSeriesLabel(3, offTime);
        }

        /// <summary>
        /// Passes each element field built in the constructor to the registry, grouped by section,
        /// with the protection options list registered last.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);

            registry.RegisterInputElement(sectionHeaderElement);
            registry.RegisterInputElement(startersWithFailsafeSectionHeaderElement);
            registry.RegisterInputElement(startersWithoutFailsafeSectionHeaderElement);
            registry.RegisterInputElement(starterSectionHeaderElement);

            registry.RegisterInputElement(StarterCompareElement);
            registry.RegisterInputElement(starterCollection);
            registry.RegisterInputElement(selectedStarterIdElement);

            registry.RegisterInputElement(controlSupplyVoltageElement);
            registry.RegisterInputElement(typesOfTerminalsElement);
            registry.RegisterInputElement(ratedOperationalVoltageElement);
            registry.RegisterInputElement(finalArticleNumberElement);


            registry.RegisterInputElement(articleNumbersElement_old);
            registry.RegisterInputElement(articleNumbersElement_new);
            registry.RegisterInputElement(feederComponentsCoordinationType1);
            registry.RegisterInputElement(feederComponentsCoordinationType2);
            registry.RegisterInputElement(contactorsList);

            registry.RegisterInputElement(numOfStartsElement);
            registry.RegisterInputElement(startingProfileHeaderElement);
            registry.RegisterInputElement(onPeriodElement);

            registry.RegisterInputElement(openAdditionalFunctionsElement);
            registry.RegisterInputElement(orderElement);
            registry.RegisterInputElement(orderDialogElement);
            registry.RegisterInputElement(activeFilterCountElement);
            registry.RegisterInputElement(finalArticleNumberCopiedMessageElement);
            registry.RegisterInputElement(noStarterError);

            registry.RegisterInputElement(softStartCycleChartElement);


            registry.RegisterInputElement(loadingElement);
            registry.RegisterInputElement(currentValue);
            registry.RegisterInputElement(isSelectedSoftStarterInsideDeltaElement);
            registry.RegisterInputElement(isContactorMandatory);
            registry.RegisterInputElement(expectedMinimumRelStartingCurrentLimit);

            registry.RegisterInputElement(protectionOptionsElement);
        }
        
        /// <summary>
        /// Assigned from outside; OrderButtonClicked uses it to show the order disclaimer and does
        /// nothing while it is null.
        /// </summary>
        public ConfirmationElement ConfirmationElement { get; set; }
        /// <summary>
        /// Starts as null and is not read anywhere in this class.
        /// </summary>
        public IFileDialogService FileDialogService { get; set; } = null;
    }
}
