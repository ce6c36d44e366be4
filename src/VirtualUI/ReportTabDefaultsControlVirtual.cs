/*
 * Exposes the report's default values as a set of named input elements instead of window controls:
 * one project name, ten author fields and ten customer fields, plus a reset button. Each string
 * property reads and writes the Value of its element, so the elements themselves hold the state
 * that the presenter and any registry both see. An edit to any field calls the presenter's
 * TextChange, and the reset element calls ResetToDefaultsClicked. Notifications raised by the
 * presenter are passed on through this object's own NotificationRaised event. The constructor
 * builds every element, the Presenter must be assigned before any element's update action runs,
 * and RegisterElements then hands all the elements to a registry.
 */
using System;
using System.Text;
using STS_3RW.Helpers;
using STS_3RW.ViewAbstraction;
using STS_3RW.Presenter;

namespace Ralranor.Engine.VirtualUI
{
    /// <summary>
    /// Serves both as the view the presenter works against and as a source of input elements for a
    /// registry; each element is created once in the constructor and is never replaced, so
    /// references given to a registry stay valid.
    /// </summary>
    public class ReportTabDefaultsControlVirtual : IReportTabDefaultsControl, IVirtualUI
    {
        /// <summary>
        /// Sits outside the author and customer groups; it is exposed through ProjectName, is built
        /// second after the reset element, and is registered first.
        /// </summary>
        private readonly TextInputElement projectNameElement;

        /// <summary>
        /// Header elements have no public property, so the fixed value set in the constructor is
        /// the only value they get from this class; they are built read-only.
        /// </summary>
        private readonly TextInputElement authorHeaderElement;
        private readonly TextInputElement authorNameElement;
        private readonly TextInputElement authorCountryElement;
        private readonly TextInputElement authorCompanyElement;
        private readonly TextInputElement authorStreetElement;
        private readonly TextInputElement authorDepartmentElement;
        private readonly TextInputElement authorPhoneElement;
        private readonly TextInputElement authorCityPostCodeElement;
        private readonly TextInputElement authorEmailElement;
        private readonly TextInputElement authorReferenceNoElement;

        /// <summary>
        /// Mirrors the author header but is also built invisible, so it is registered like the
        /// others yet marked hidden.
        /// </summary>
        private readonly TextInputElement customerHeaderElement;
        private readonly TextInputElement customerNameElement;
        private readonly TextInputElement customerCountryElement;
        private readonly TextInputElement customerCompanyElement;
        private readonly TextInputElement customerStreetElement;
        private readonly TextInputElement customerDepartmentElement;
        private readonly TextInputElement customerPhoneElement;
        private readonly TextInputElement customerCityPostCodeElement;
        private readonly TextInputElement customerEmailElement;
        private readonly TextInputElement customerReferenceNoElement;

        /// <summary>
        /// Carries no property; it acts only through its update action, which calls the presenter's
        /// reset handler.
        /// </summary>
        private readonly BooleanInputElement resetButtonElement;

        /// <summary>
        /// Each property follows the same pattern: the getter returns the element's current Value,
        /// and the setter turns null into an empty string. For example, after ProjectName = null,
        /// reading ProjectName gives "" rather than null, so callers never see null from these
        /// getters once the constructor's empty values are in place.
        /// </summary>
        public string ProjectName { get { return projectNameElement.Value; } set { projectNameElement.Value = value ?? ""; } }
        public string CustomerName { get { return customerNameElement.Value; } set { customerNameElement.Value = value ?? ""; } }
        public string CustomerCompany { get { return customerCompanyElement.Value; } set { customerCompanyElement.Value = value ?? ""; } }
        public string CustomerDepartment { get { return customerDepartmentElement.Value; } set { customerDepartmentElement.Value = value ?? ""; } }
        public string CustomerCityPostCode { get { return customerCityPostCodeElement.Value; } set { customerCityPostCodeElement.Value = value ?? ""; } }
        public string CustomerCountry { get { return customerCountryElement.Value; } set { customerCountryElement.Value = value ?? ""; } }
        public string CustomerStreet { get { return customerStreetElement.Value; } set { customerStreetElement.Value = value ?? ""; } }
        public string CustomerPhone { get { return customerPhoneElement.Value; } set { customerPhoneElement.Value = value ?? ""; } }
        public string CustomerEmail { get { return customerEmailElement.Value; } set { customerEmailElement.Value = value ?? ""; } }
        public string CustomerReferenceNo { get { return customerReferenceNoElement.Value; } set { customerReferenceNoElement.Value = value ?? ""; } }
        public string AuthorName { get { return authorNameElement.Value; } set { authorNameElement.Value = value ?? ""; } }
        public string AuthorCompany { get { return authorCompanyElement.Value; } set { authorCompanyElement.Value = value ?? ""; } }
        public string AuthorDepartment { get { return authorDepartmentElement.Value; } set { authorDepartmentElement.Value = value ?? ""; } }
        public string AuthorCityPostCode { get { return authorCityPostCodeElement.Value; } set { authorCityPostCodeElement.Value = value ?? ""; } }
        public string AuthorCountry { get { return authorCountryElement.Value; } set { authorCountryElement.Value = value ?? ""; } }
        public string AuthorStreet { get { return authorStreetElement.Value; } set { authorStreetElement.Value = value ?? ""; } }
        public string AuthorPhone { get { return authorPhoneElement.Value; } set { authorPhoneElement.Value = value ?? ""; } }
        public string AuthorEmail { get { return authorEmailElement.Value; } set { authorEmailElement.Value = value ?? ""; } }
        public string AuthorReferenceNo { get { return authorReferenceNoElement.Value; } set { authorReferenceNoElement.Value = value ?? ""; } }

        /// <summary>
        /// Re-raised from the presenter's event, so subscribers here do not need a reference to the
        /// presenter.
        /// </summary>
        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        /// <summary>
        /// Backing field shared by the Presenter property and the reset button's lambda, which
        /// reads the field directly while the text lambdas go through the property; both paths
        /// reach the same object.
        /// </summary>
        private ReportTabDefaultsControlPresenter presenter;

        public ReportTabDefaultsControlPresenter Presenter {
            get
            {
                return presenter;
            }

            // Detaches the handler from the previous presenter before swapping, so an old
            // presenter cannot keep raising notifications through this view. Assigning the same
            // presenter twice removes and re-adds the handler, which leaves exactly one
            // subscription.
            set
            {
                if (presenter != null)
                {
                    presenter.NotificationRaised -= PresenterOnNotificationRaised;
                }

                presenter = value;

                presenter.NotificationRaised += PresenterOnNotificationRaised;
            }
        }

        /// <summary>
        /// Forwards the original sender unchanged, so handlers see the presenter as sender, not
        /// this view.
        /// </summary>
        private void PresenterOnNotificationRaised(object sender, NotificationRaisedEventArgs args)
        {
            // The null-conditional call makes a notification with no subscribers a no-op instead
            // of an exception.
            NotificationRaised?.Invoke(sender, args);
        }

        /// <summary>
        /// One builder instance creates every element. Each update lambda captures this and reads
        /// the presenter only when the element fires, not while it is being built, which is why a
        /// presenter can be set after construction but must be in place before the first edit or
        /// reset.
        /// </summary>
        public ReportTabDefaultsControlVirtual()
        {
            var inputElementBuilder = new InputElementBuilder();

            // The cast assumes the builder chain yields this concrete element type; if it did not,
            // the constructor would throw InvalidCastException before any field was set.
            resetButtonElement = (BooleanInputElement)inputElementBuilder
                .New("ReportTabDefaults.ResetButton", LocalizationHelper.GetString("ResetDefaultButton_Description"))
                .WithUpdateAction(() => presenter.ResetToDefaultsClicked());


            // The first New argument is the element's identifier, prefixed with ReportTabDefaults,
            // and the second is its localized label. WithValue("") makes the getter return "" from
            // the start rather than whatever default the element holds.
            projectNameElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.ProjectName", LocalizationHelper.GetString("ReportTab_ProjectName_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Project_Name_ToolTip"))
                .WithValue("");

            // Author group -------------------------------------

            authorHeaderElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorHeader", LocalizationHelper.GetString("ReportTab_Author_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithValue("sender")
                .Readonly();

            // Author and customer fields share label resource keys, for example
            // ReportTab_Name_Description for both name fields. Only the identifier and the tooltip
            // key tell the two apart, so identifiers must stay unique when fields are added.
            authorNameElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorName", LocalizationHelper.GetString("ReportTab_Name_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Name_ToolTip"))
                .WithValue("");

            // Construction order differs from the property order above; each element is reached
            // through its own field, so the order here only decides build sequence, not which
            // property maps to which element.
            authorCountryElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorCountry", LocalizationHelper.GetString("ReportTab_Country_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Country_ToolTip"))
                .WithValue("");

            authorCompanyElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorCompany", LocalizationHelper.GetString("ReportTab_Company_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Company_ToolTip"))
                .WithValue("");

            authorStreetElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorStreet", LocalizationHelper.GetString("ReportTab_Street_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Street_ToolTip"))
                .WithValue("");

            authorDepartmentElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorDepartment", LocalizationHelper.GetString("ReportTab_Department_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Department_ToolTip"))
                .WithValue("");

            authorPhoneElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorPhone", LocalizationHelper.GetString("ReportTab_Phone_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Phone_ToolTip"))
                .WithValue("");

            authorCityPostCodeElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorCityPostCode", LocalizationHelper.GetString("ReportTab_CityPostCode_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_City_ZIP_Code_ToolTip"))
                .WithValue("");

            authorEmailElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorEmail", LocalizationHelper.GetString("ReportTab_Email_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Email_ToolTip"))
                .WithValue("");

            // Every author text field, including this last one, calls TextChange on any update, so
            // the presenter is told of edits without learning which field changed.
            authorReferenceNoElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.AuthorReferenceNo", LocalizationHelper.GetString("ReportTab_ReferenceNo_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Author_Reference_No_ToolTip"))
                .WithValue("");


            // Customer group ---------------------------------------------
            customerHeaderElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerHeader", LocalizationHelper.GetString("ReportTab_Customer_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithValue("recipient")
                .Invisible()
                .Readonly();

            // The customer group repeats the author pattern field for field, with
            // customer-specific identifiers and tooltip keys.
            customerNameElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerName", LocalizationHelper.GetString("ReportTab_Name_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Name_ToolTip"))
                .WithValue("");

            customerCountryElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerCountry", LocalizationHelper.GetString("ReportTab_Country_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Country_ToolTip"))
                .WithValue("");

            customerCompanyElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerCompany", LocalizationHelper.GetString("ReportTab_Company_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Company_ToolTip"))
                .WithValue("");

            customerStreetElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerStreet", LocalizationHelper.GetString("ReportTab_Street_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Street_ToolTip"))
                .WithValue("");

            customerDepartmentElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerDepartment", LocalizationHelper.GetString("ReportTab_Department_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Department_ToolTip"))
                .WithValue("");

            customerPhoneElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerPhone", LocalizationHelper.GetString("ReportTab_Phone_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Phone_ToolTip"))
                .WithValue("");

            customerCityPostCodeElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerCityPostCode", LocalizationHelper.GetString("ReportTab_CityPostCode_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_City_ZIP_Code_ToolTip"))
                .WithValue("");

            customerEmailElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerEmail", LocalizationHelper.GetString("ReportTab_Email_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Email_ToolTip"))
                .WithValue("");

            // As the last element built, this finishes the constructor; all twenty-two readonly
            // element fields are assigned by this point.
            customerReferenceNoElement = (TextInputElement)inputElementBuilder
                .New("ReportTabDefaults.CustomerReferenceNo", LocalizationHelper.GetString("ReportTab_ReferenceNo_Description"))
                .WithUpdateAction(() => Presenter.TextChange())
                .WithTooltip(LocalizationHelper.GetString("Customer_Reference_No_ToolTip"))
                .WithValue("");
        }

        /// <summary>
        /// The argument check comes before any registration, so a bad registry is caught before any
        /// element has been handed over. In all, 22 elements are registered: 1 project name, 10
        /// author elements including the header, 10 customer elements including the header, and the
        /// reset button.
        /// </summary>
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            registry.RegisterInputElement(projectNameElement);

            // The headers are registered ahead of their groups' fields, so the registration order
            // follows the layout of header, then fields, for each group.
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

            // The reset element is registered last, after all text elements.
            registry.RegisterInputElement(resetButtonElement);
        }

        /// <summary>
        /// Plain auto-properties: whatever is assigned is returned as is, including null, and
        /// nothing in this class sets them.
        /// </summary>
        public ConfirmationElement ConfirmationElement { get; set; }
        public IFileDialogService FileDialogService { get; set; }
    }
}
