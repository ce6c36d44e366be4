/*
 * Keeps the report tab's state as a set of input elements, without any visible widgets, and
 * presents that state to the presenter through the IReportTabControl properties. The constructor
 * builds every element through one InputElementBuilder, and RegisterElements later hands the same
 * objects to a registry. The string properties read and write element values directly, and the two
 * type getters turn the checkbox and list text back into enums. Most element update actions call
 * back into the presenter through the Presenter property, which is read when the action runs.
 * Notifications raised by the presenter are re-raised by this object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    public class ReportTabControlVirtual : IReportTabControl, IVirtualUI
    {
        /// <summary>
        /// Raised whenever the current presenter raises its own NotificationRaised, with the
        /// presenter's sender and arguments passed through unchanged.
        /// </summary>
        public event EventHandler<NotificationRaisedEventArgs>? NotificationRaised;
		public ReportTabPresenter? Presenter
		{
			get => presenter; 
			// The handler is detached from the old presenter before the new one is stored, so a
			// replaced presenter no longer reaches this view. Assigning the same presenter again
			// detaches and then reattaches, leaving one subscription. Assigning null only
			// detaches.
			set
        {
			if (presenter is not null)
			{
				presenter.NotificationRaised -= PresenterOnNotificationRaised;
			}
            
			presenter = value;
            
			if (presenter is not null)
			{
				presenter.NotificationRaised += PresenterOnNotificationRaised;
			}
		}
		}

		/// <summary>
		/// The checkbox turns on when either flag is set, and each type list's visibility follows
		/// its own flag, so both lists show when both flags are true. In that case the selection
		/// becomes "IEC". When both flags are false, the selected standard is left as it was.
		/// </summary>
		public void SetFeederMainComponentToggle(bool isIEC, bool isUL)
		{
			feederMainComponentEnabledElement.Value = isIEC || isUL;
			coordinationTypeElement.IsVisible = isIEC;
			SCCRTypeElement.IsVisible = isUL;

			if (isIEC)
			{
				feederMainComponentElement.Value = "IEC";
			}
			else if (isUL)
			{
				feederMainComponentElement.Value = "UL";
			}
		}
		/// <summary>
		/// Each author and customer text property stores null as an empty string, so a getter
		/// returns whatever text the element holds and a null assignment clears the field.
		/// </summary>
		public string AuthorCityPostCode
		{
			get => authorCityPostCodeElement.Value;
			set => authorCityPostCodeElement.Value = value ?? "";
		}
		public string AuthorCompany
		{
			get => authorCompanyElement.Value;
			set => authorCompanyElement.Value = value ?? "";
		}
		public string AuthorCountry
		{
			get => authorCountryElement.Value;
			set => authorCountryElement.Value = value ?? "";
		}
		public string AuthorDepartment
		{
			get => authorDepartmentElement.Value;
			set => authorDepartmentElement.Value = value ?? "";
		}
		public string AuthorEmail
		{
			get => authorEmailElement.Value;
			set => authorEmailElement.Value = value ?? "";
		}
		public string AuthorName
		{
			get => authorNameElement.Value;
			set => authorNameElement.Value = value ?? "";
		}
		public string AuthorPhone
		{
			get => authorPhoneElement.Value;
			set => authorPhoneElement.Value = value ?? "";
		}
		public string AuthorReferenceNo
		{
			get => authorReferenceNoElement.Value;
			set => authorReferenceNoElement.Value = value ?? "";
		}
		public string AuthorStreet
		{
			get => authorStreetElement.Value;
			set => authorStreetElement.Value = value ?? "";
		}
		public CoordinationType CoordinationType
		{
			get
			{
				// While the feeder checkbox is off, the getter reports None whatever the list
				// holds. The setter below does not check the checkbox, so a value written while it
				// is off still reads back as None.
				if (feederMainComponentEnabledElement.Value == false)
				{
					return CoordinationType.None;
				}
				// Enum.Parse matches the stored text against member names, case-sensitively, and
				// throws if the text is not a CoordinationType name.
				return (CoordinationType)Enum.Parse(typeof(CoordinationType), coordinationTypeElement.Value);
			}
			set => coordinationTypeElement.Value = value.ToString();
		}
		public string CustomerCityPostCode
		{
			get => customerCityPostCodeElement.Value;
			set => customerCityPostCodeElement.Value = value ?? "";
		}
		public string CustomerCompany
		{
			get => customerCompanyElement.Value;
			set => customerCompanyElement.Value = value ?? "";
		}
		public string CustomerCountry
		{
			get => customerCountryElement.Value;
			set => customerCountryElement.Value = value ?? "";
		}
		public string CustomerDepartment
		{
			get => customerDepartmentElement.Value;
			set => customerDepartmentElement.Value = value ?? "";
		}
		public string CustomerEmail
		{
			get => customerEmailElement.Value;
			set => customerEmailElement.Value = value ?? "";
		}
		public string CustomerName
		{
			get => customerNameElement.Value;
			set => customerNameElement.Value = value ?? "";
		}
		public string CustomerPhone
		{
			get => customerPhoneElement.Value;
			set => customerPhoneElement.Value = value ?? "";
		}
		public string CustomerReferenceNo
		{
			get => customerReferenceNoElement.Value;
			set => customerReferenceNoElement.Value = value ?? "";
		}
		public string CustomerStreet
		{
			get => customerStreetElement.Value;
			set => customerStreetElement.Value = value ?? "";
		}
		public DateTime ProjectDate
		{
			// The text must be exactly four-digit year, two-digit month and two-digit day,
			// separated by dashes, or ParseExact throws a FormatException. The parsed value
			// carries no time of day, so a date set with a time reads back at midnight.
			get => DateTime.ParseExact(projectDateElement.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
			// Both sides use the invariant culture, so the digits are Gregorian whatever the
			// current culture's calendar.
			set => projectDateElement.Value = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
		public string ProjectName
		{
			get => projectNameElement.Value;
			set => projectNameElement.Value = value ?? "";
		}
		/// <summary>
		/// Holds the key of the chosen entry in the list that InitLanguageList fills.
		/// </summary>
		public string ReportLanguage
		{
			get => reportLanguageElement.Value;
			set => reportLanguageElement.Value = value ?? "";
		}
		public SCCRType SCCRType
		{
			get
			{
				// Follows the same rule as CoordinationType. None is returned while the checkbox
				// is off, and otherwise the list text is parsed as an SCCRType name.
				if (feederMainComponentEnabledElement.Value == false)
				{
					return SCCRType.None;
				}
				return (SCCRType)Enum.Parse(typeof(SCCRType), SCCRTypeElement.Value);
			}
			set => SCCRTypeElement.Value = value.ToString();
		}

		/// <summary>
		/// Works on a copy of the items and then assigns the whole list back. The assignment
		/// happens even when no "One" entry was found, in which case the contents are unchanged.
		/// </summary>
		public void DisableCoordinationType1()
		{
			var coordinationTypes = new List<KeyValuePair<string, string>>(this.coordinationTypeElement.Items);
			var removeIndex = coordinationTypes.FindIndex(p => p.Key.Equals(CoordinationType.One.ToString()));
			if (removeIndex > -1)
			{
				coordinationTypes.RemoveAt(removeIndex);
			}
			this.coordinationTypeElement.Items = coordinationTypes;
		}
		/// <summary>
		/// Re-adding keeps the list sorted by key with the culture's string compare, so "One"
		/// sorts before "Two", and nothing is added if the key is already there. The label is the
		/// localized description followed by " 1".
		/// </summary>
		public void EnableCoordinationType1()
		{
			var coordinationTypes = new List<KeyValuePair<string, string>>(this.coordinationTypeElement.Items);
			// The entry is compared by key, the enum member name, and not by the localized label.
			var addItem = coordinationTypes.FindIndex(p => p.Key.Equals(CoordinationType.One.ToString())) == -1;
			if (addItem)
			{
				coordinationTypes.Add(new KeyValuePair<string, string>(CoordinationType.One.ToString(), LocalizationHelper.GetString("ReportTab_CoordinationType_Description") + " 1"));
				coordinationTypes.Sort((x, y) => x.Key.CompareTo(y.Key));
			}
			this.coordinationTypeElement.Items = coordinationTypes;
		}
		/// <summary>
		/// Mirrors DisableCoordinationType1 for the "Two" key. Only the first matching entry is
		/// removed.
		/// </summary>
		public void DisableCoordinationType2()
		{
			var coordinationTypes = new List<KeyValuePair<string, string>>(coordinationTypeElement.Items);
			var removeIndex = coordinationTypes.FindIndex(p => p.Key.Equals(CoordinationType.Two.ToString()));
			if (removeIndex > -1)
			{
				coordinationTypes.RemoveAt(removeIndex);
			}
			coordinationTypeElement.Items = coordinationTypes;
		}
		/// <summary>
		/// Mirrors EnableCoordinationType1 for the "Two" key, with the label ending in " 2". The
		/// sort uses the culture-sensitive string compare, so "One" still sorts before "Two".
		/// </summary>
		public void EnableCoordinationType2()
		{
			var coordinationTypes = new List<KeyValuePair<string, string>>(coordinationTypeElement.Items);
			var addItem = coordinationTypes.FindIndex(p => p.Key.Equals(CoordinationType.Two.ToString())) == -1;
			if (addItem)
			{
				coordinationTypes.Add(new KeyValuePair<string, string>(CoordinationType.Two.ToString(), LocalizationHelper.GetString("ReportTab_CoordinationType_Description") + " 2"));
				coordinationTypes.Sort((x, y) => x.Key.CompareTo(y.Key));
			}
			coordinationTypeElement.Items = coordinationTypes;
		}

		/// <summary>
		/// Only index 0 is checked, on the expectation that IEC is the first entry as built in
		/// InitializeReportElements. An empty list makes the index throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void DisableIECCoordination()
		{
			var feederMainComponents = new List<KeyValuePair<string, string>>(feederMainComponentElement.Items);
			if (feederMainComponents[0].Value.Equals("IEC"))
			{
				feederMainComponents.RemoveAt(0);
			}
			// The selection moves to "UL" before the items are replaced, so the list never holds a
			// value that is no longer among its entries.
			this.feederMainComponentElement.Value = "UL";
			// The handler runs only while the checkbox is on, which shows the SCCR list and tells
			// the presenter. While it is off, the visibility is left alone.
			if (feederMainComponentEnabledElement.Value)
            {
				HandleFeederMainComponentSelectionChange();
			}
			feederMainComponentElement.Items = feederMainComponents;
		}

		/// <summary>
		/// IEC is inserted back at index 0 to restore the built order, IEC then UL. The current
		/// selection is not changed, so a tab switched to UL stays on UL.
		/// </summary>
		public void EnableIECCoordination()
		{
			var feederMainComponents = new List<KeyValuePair<string, string>>(feederMainComponentElement.Items);
			if (!feederMainComponents[0].Value.Equals("IEC"))
			{
				feederMainComponents.Insert(0, new KeyValuePair<string, string>("IEC", "IEC"));
			}
			feederMainComponentElement.Items = feederMainComponents;
		}

		/// <summary>
		/// ToList copies the sequence once, so later changes to a lazily evaluated source do not
		/// reach the list. The current value is not reset to match the new items.
		/// </summary>
		public void InitLanguageList(IEnumerable<KeyValuePair<string, string>> languageList)
		{
			reportLanguageElement.Items = languageList.ToList();
		}
		public void InitTextBox(Expression<Func<IReportTabControl, string>> selector, int characterLimit)
		{
			
		}
		/// <summary>
		/// Passes the same element instances created in InitializeReportElements, all 32 of them.
		/// An element added there must also be added here, or it never reaches the registry.
		/// </summary>
		public void RegisterElements(IInputElementRegistry registry)
		{
			ArgumentHelper.IsArgumentNull(registry);

			registry.RegisterInputElement(reportDetailsHeaderElement);
			registry.RegisterInputElement(viewReportElement);
			registry.RegisterInputElement(projectNameElement);
			registry.RegisterInputElement(projectDateElement);
			registry.RegisterInputElement(editAddressesElement);
			registry.RegisterInputElement(reportLanguageElement);
			registry.RegisterInputElement(addressSelectionElement);
			registry.RegisterInputElement(authorHeaderElement);
			registry.RegisterInputElement(authorNameElement);
			registry.RegisterInputElement(authorCountryElement);
			registry.RegisterInputElement(authorCompanyElement);
			registry.RegisterInputElement(authorStreetElement);
			registry.RegisterInputElement(authorDepartmentElement);
			registry.RegisterInputElement(authorPhoneElement);
			registry.RegisterInputElement(authorCityPostCodeElement);
			registry.RegisterInputElement(authorEmailElement);
			registry.RegisterInputElement(authorReferenceNoElement);
			registry.RegisterInputElement(customerHeaderElement);
			registry.RegisterInputElement(customerNameElement);
			registry.RegisterInputElement(customerCountryElement);
			registry.RegisterInputElement(customerCompanyElement);
			registry.RegisterInputElement(customerStreetElement);
			registry.RegisterInputElement(customerDepartmentElement);
			registry.RegisterInputElement(customerPhoneElement);
			registry.RegisterInputElement(customerCityPostCodeElement);
			registry.RegisterInputElement(customerEmailElement);
			registry.RegisterInputElement(customerReferenceNoElement);
			registry.RegisterInputElement(feederMainComponentEnabledElement);
			registry.RegisterInputElement(feederMainComponentElement);
			registry.RegisterInputElement(coordinationTypeElement);
			registry.RegisterInputElement(SCCRTypeElement);
			registry.RegisterInputElement(generateReportElement);
		}

		/// <summary>
		/// The elements are built here so the properties work before any presenter is assigned.
		/// Update actions that call the presenter need it set before they fire.
		/// </summary>
		public ReportTabControlVirtual()
		{
			InitializeReportElements();
		}

		/// <summary>
		/// Each chain starts with New(id, label) and is cast to the concrete element type the chain
		/// produces. Order matters: the two header elements are built before
		/// addressSelectionElement, because its items and initial value read their Value and
		/// DisplayText.
		/// </summary>
		private void InitializeReportElements()
		{
			var builder = new InputElementBuilder();
			reportDetailsHeaderElement = (TextInputElement)builder
				.New("ReportDetails.Header", LocalizationHelper.GetString("ReportDetails_Description"))
				.Readonly();
			viewReportElement = (TextInputElement)builder
				.New("ReportDetails.ViewReport", LocalizationHelper.GetString("ReportDetails_ViewReport_Description"))
				.Readonly();
			projectNameElement = (TextInputElement)builder
				.New("ReportDetails.ProjectName", LocalizationHelper.GetString("ReportTab_ProjectName_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Project_Name_ToolTip"))
				.WithValue("");
			projectDateElement = (TextInputElement)builder
				.New("ReportDetails.ProjectDate", LocalizationHelper.GetString("ReportTab_Date_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Project_Date_ToolTip"))
				.WithValue(DateTime.Now.ToString("yyyy-MM-dd"));
			editAddressesElement = (TextInputElement)builder
				.New("ReportDetails.EditAddresses", LocalizationHelper.GetString("Report_EditAdresses_Desription"))
				.Readonly();
			// The value "sender" is the key the address selector starts on, so this header begins
			// visible. The customer header uses "recipient" and starts invisible.
			authorHeaderElement = (TextInputElement)builder
				.New("ReportDetails.AuthorHeader", LocalizationHelper.GetString("ReportTab_Author_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithValue("sender")
				.Readonly();
			authorNameElement = (TextInputElement)builder
				.New("ReportDetails.AuthorName", LocalizationHelper.GetString("ReportTab_Name_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Name_ToolTip"))
				.WithValue("");
			authorCountryElement = (TextInputElement)builder
				.New("ReportDetails.AuthorCountry", LocalizationHelper.GetString("ReportTab_Country_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Country_ToolTip"))
				.WithValue("");
			authorCompanyElement = (TextInputElement)builder
				.New("ReportDetails.AuthorCompany", LocalizationHelper.GetString("ReportTab_Company_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Company_ToolTip"))
				.WithValue("");
			authorStreetElement = (TextInputElement)builder
				.New("ReportDetails.AuthorStreet", LocalizationHelper.GetString("ReportTab_Street_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Street_ToolTip"))
				.WithValue("");
			authorDepartmentElement = (TextInputElement)builder
				.New("ReportDetails.AuthorDepartment", LocalizationHelper.GetString("ReportTab_Department_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Department_ToolTip"))
				.WithValue("");
			authorPhoneElement = (TextInputElement)builder
				.New("ReportDetails.AuthorPhone", LocalizationHelper.GetString("ReportTab_Phone_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Phone_ToolTip"))
				.WithValue("");
			authorCityPostCodeElement = (TextInputElement)builder
				.New("ReportDetails.AuthorCityPostCode", LocalizationHelper.GetString("ReportTab_CityPostCode_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_City_ZIP_Code_ToolTip"))
				.WithValue("");
			authorEmailElement = (TextInputElement)builder
				.New("ReportDetails.AuthorEmail", LocalizationHelper.GetString("ReportTab_Email_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Email_ToolTip"))
				.WithValue("");
			authorReferenceNoElement = (TextInputElement)builder
				.New("ReportDetails.AuthorReferenceNo", LocalizationHelper.GetString("ReportTab_ReferenceNo_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Author_Reference_No_ToolTip"))
				.WithValue("");
			customerHeaderElement = (TextInputElement)builder
				.New("ReportDetails.CustomerHeader", LocalizationHelper.GetString("ReportTab_Customer_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithValue("recipient")
				.Invisible()
				.Readonly();
			customerNameElement = (TextInputElement)builder
				.New("ReportDetails.CustomerName", LocalizationHelper.GetString("ReportTab_Name_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Name_ToolTip"))
				.WithValue("");
			customerCountryElement = (TextInputElement)builder
				.New("ReportDetails.CustomerCountry", LocalizationHelper.GetString("ReportTab_Country_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Country_ToolTip"))
				.WithValue("");
			customerCompanyElement = (TextInputElement)builder
				.New("ReportDetails.CustomerCompany", LocalizationHelper.GetString("ReportTab_Company_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Company_ToolTip"))
				.WithValue("");
			customerStreetElement = (TextInputElement)builder
				.New("ReportDetails.CustomerStreet", LocalizationHelper.GetString("ReportTab_Street_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Street_ToolTip"))
				.WithValue("");
			customerDepartmentElement = (TextInputElement)builder
				.New("ReportDetails.CustomerDepartment", LocalizationHelper.GetString("ReportTab_Department_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Department_ToolTip"))
				.WithValue("");
			customerPhoneElement = (TextInputElement)builder
				.New("ReportDetails.CustomerPhone", LocalizationHelper.GetString("ReportTab_Phone_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Phone_ToolTip"))
				.WithValue("");
			customerCityPostCodeElement = (TextInputElement)builder
				.New("ReportDetails.CustomerCityPostCode", LocalizationHelper.GetString("ReportTab_CityPostCode_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_City_ZIP_Code_ToolTip"))
				.WithValue("");
			customerEmailElement = (TextInputElement)builder
				.New("ReportDetails.CustomerEmail", LocalizationHelper.GetString("ReportTab_Email_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Email_ToolTip"))
				.WithValue("");
			customerReferenceNoElement = (TextInputElement)builder
				.New("ReportDetails.CustomerReferenceNo", LocalizationHelper.GetString("ReportTab_ReferenceNo_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Customer_Reference_No_ToolTip"))
				.WithValue("");
			addressSelectionElement = (ListInputElement)builder
				.New("ReportDetails.AddressSelection", "")
				.WithUpdateAction(() =>
				{
					// A header is shown only when its own value equals the selected key. Selecting
					// "recipient", for example, hides the author header and shows the customer
					// header. Only the two headers are toggled here.
					authorHeaderElement.IsVisible = addressSelectionElement.Value == authorHeaderElement.Value;
					customerHeaderElement.IsVisible = addressSelectionElement.Value == customerHeaderElement.Value;
				})
				.WithItems(
				[
					new KeyValuePair<string, string>(authorHeaderElement.Value, authorHeaderElement.DisplayText),
					new KeyValuePair<string, string>(customerHeaderElement.Value, customerHeaderElement.DisplayText)
				])
				.WithValue("sender");
			// Starts with no entries and an empty value until InitLanguageList supplies the
			// languages.
			reportLanguageElement = (ListInputElement)builder
				.New("ReportDetails.ReportLanguage", LocalizationHelper.GetString("ReportTab_Language_Description"))
				.WithUpdateAction(() => Presenter.TextChange())
				.WithTooltip(LocalizationHelper.GetString("Report_Language_ToolTip"))
				.WithItems([])
				.WithValue("");
			// IEC comes first on purpose, since DisableIECCoordination and EnableIECCoordination
			// look only at index 0. The list and the checkbox both call the same handler, so
			// changing either one updates the visibility of the type lists.
			feederMainComponentElement = (ListInputElement)builder
				.New("ReportDetails.FeederMainComponent", "")
				.WithUpdateAction(() => HandleFeederMainComponentSelectionChange())
				.WithTooltip(LocalizationHelper.GetString("Report_IncludeFeeder_ToolTip"))
				.WithItems(
				[
					new KeyValuePair<string, string>("IEC", "IEC"),
					new KeyValuePair<string, string>("UL", "UL")
				])
				.WithValue("IEC");
			feederMainComponentEnabledElement = (BooleanInputElement)builder
				.New("ReportDetails.FeederMainComponentEnabled", LocalizationHelper.GetString("Report_FeederMainComponents_Header"))
				.WithUpdateAction(() => HandleFeederMainComponentSelectionChange())
				.WithTooltip(LocalizationHelper.GetString("Report_IncludeFeeder_Description") + ". " + LocalizationHelper.GetString("AdditionalForm_AdditionalComponentNotice_ToolTip"));
			// The checkbox starts off and is set after the chain, which leaves both type getters
			// reporting None until it is turned on.
			feederMainComponentEnabledElement.Value = false;
			// The list starts empty with the value None, which is not among its entries. Entries
			// arrive through EnableCoordinationType1 and EnableCoordinationType2.
			coordinationTypeElement = (ListInputElement)builder
				.New("ReportDetails.CoordinationType", "IEC")
				.WithAsyncUpdateAction(() => Presenter.CoordinationTypeValueChanged())
				.WithItems([])
				.WithValue(CoordinationType.None.ToString())
				.Invisible()
				.HiddenLabel();
			// Unlike the coordination list, both SCCR entries exist from the start. The initial
			// value is None, which is not among them.
			SCCRTypeElement = (ListInputElement)builder
				.New("ReportDetails.SCCRType", "UL")
				.WithAsyncUpdateAction(() => Presenter.SCCRTypeValueChanged())
				.WithItems(
				[
					new KeyValuePair<string, string>(SCCRType.Standard.ToString(), LocalizationHelper.GetString("Report_StandardSCCR_Description")),
					new KeyValuePair<string, string>(SCCRType.High.ToString(), LocalizationHelper.GetString("Report_HighSCCR_Description"))
				])
				.WithValue(SCCRType.None.ToString())
				.Invisible()
				.HiddenLabel();
			// The label drops the ellipsis through TrimEllipses, and pressing the element runs
			// GenerateReport as an async update action.
			generateReportElement = (TextInputElement)builder
				.New("ReportDetails.GenerateReport", TrimEllipses(LocalizationHelper.GetString("ReportTab_GenerateReport_Description")))
				.WithAsyncUpdateAction(() => GenerateReport());
		}


		/// <summary>
		/// The selected standard decides which type list can show. The other list is always hidden,
		/// and the matching one shows only while the checkbox is on. The presenter is told in both
		/// cases, even with the checkbox off, when the getters report None.
		/// </summary>
		private void HandleFeederMainComponentSelectionChange()
		{
			switch (this.feederMainComponentElement.Value)
			{
				case "IEC":
					SCCRTypeElement.IsVisible = false;
					coordinationTypeElement.IsVisible= this.feederMainComponentEnabledElement.Value;
					Presenter.CoordinationTypeValueChanged();
					break;
				case "UL":
					coordinationTypeElement.IsVisible = false;
					SCCRTypeElement.IsVisible = this.feederMainComponentEnabledElement.Value;
					Presenter.SCCRTypeValueChanged();
					break;
				// Only "IEC" and "UL" are expected. Any other value, including an empty one,
				// throws with an empty parameter name.
				default:
					throw new ArgumentOutOfRangeException(string.Empty);
			}
		}

		private void GenerateReport()
		{
			Presenter.GenerateReport();
		}

		/// <summary>
		/// Passes the presenter's sender and arguments through unchanged, and does nothing when no
		/// one has subscribed.
		/// </summary>
		private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
		{
			NotificationRaised?.Invoke(sender, args);
        }

		/// <summary>
		/// Removes every "..." in the text, not only a trailing one, then trims whitespace at both
		/// ends. For example, "Generate report..." becomes "Generate report".
		/// </summary>
		private string TrimEllipses(string textWithEllipses)
        {
			return textWithEllipses.Replace("...", "").Trim();
		}

		public ConfirmationElement? ConfirmationElement { get; set; }
		public IFileDialogService? FileDialogService { get; set; }

		/// <summary>
		/// Change this only through the Presenter setter, so the notification subscription stays
		/// attached to the stored instance.
		/// </summary>
		private ReportTabPresenter? presenter;
		private TextInputElement reportDetailsHeaderElement;
		private TextInputElement viewReportElement;
		private TextInputElement projectNameElement;
		private TextInputElement projectDateElement;
		private TextInputElement editAddressesElement;
		private ListInputElement addressSelectionElement;
		private TextInputElement authorHeaderElement;
		private TextInputElement authorNameElement;
		private TextInputElement authorCountryElement;
		private TextInputElement authorCompanyElement;
		private TextInputElement authorStreetElement;
		private TextInputElement authorDepartmentElement;
		private TextInputElement authorPhoneElement;
		private TextInputElement authorCityPostCodeElement;
		private TextInputElement authorEmailElement;
		private TextInputElement authorReferenceNoElement;
		private TextInputElement customerHeaderElement;
		private TextInputElement customerNameElement;
		private TextInputElement customerCountryElement;
		private TextInputElement customerCompanyElement;
		private TextInputElement customerStreetElement;
		private TextInputElement customerDepartmentElement;
		private TextInputElement customerPhoneElement;
		private TextInputElement customerCityPostCodeElement;
		private TextInputElement customerEmailElement;
		private TextInputElement customerReferenceNoElement;
		/// <summary>
		/// Gates both type getters. While it is false, CoordinationType and SCCRType read as None.
		/// </summary>
		private BooleanInputElement feederMainComponentEnabledElement;
		private ListInputElement feederMainComponentElement;
		private ListInputElement coordinationTypeElement;
		private ListInputElement SCCRTypeElement;
		private ListInputElement reportLanguageElement;
		private TextInputElement generateReportElement;
    }
}
