/*
 * Models the application-defaults form as a set of input elements rather than a real window.
 * Setting Presenter in the base class runs Initialize, which builds the save, cancel, header and
 * tab elements and wires the two buttons to the presenter's handlers. The two tab controls are
 * built in the constructor and exposed through the view interfaces. ActiveTab reads and writes the
 * tabs element's value as a tab index. RegisterElements hands a registry the nested controls'
 * elements first, then this form's own, so it needs Initialize to have run or those fields are
 * still null.
 */
using STS_3RW.Helpers;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;
using System.Collections.Generic;

namespace Ralranor.Engine.VirtualUI
{
    public class ApplicationDefaultsFormVirtual : BaseFormVirtual<ApplicationDefaultsFormPresenter>, IApplicationsDefaultsForm, IVirtualUI
    {
        private TextInputElement defaultsFormHeader;
        private TabsElement tabs;
        
        private readonly DataTabDefaultsControlVirtual dataTabDefaultsControl;
        private readonly ReportTabDefaultsControlVirtual reportTabDefaultsControl;

        public ApplicationDefaultsFormVirtual()
        {
            this.dataTabDefaultsControl = new DataTabDefaultsControlVirtual();
            this.reportTabDefaultsControl = new ReportTabDefaultsControlVirtual();
        }

        protected override void Initialize()
        {
            OkButtonElement = elementBuilder.New("ApplicationDefaultsForm.SaveButton", LocalizationHelper.GetString("SaveButton_Description"))
                .WithUpdateAction(Presenter.SaveButtonClicked);
            // Starts true so the save button reads as set until Run resets it to false; CloseForm
            // sets it back to true.
            OkButtonElement.Value = true;

            CancelButtonElement = elementBuilder.New("ApplicationDefaultsForm.CancelButton", LocalizationHelper.GetString("CancelButton_Description"))
                .WithUpdateAction(Presenter.CancelButtonClicked);

            defaultsFormHeader = elementBuilder.New("ApplicationDefaultsForm.Header", LocalizationHelper.GetString("ApplicationDefaultsForm_Header")).Readonly();

            // Each tab's value is its index as text, which ActiveTab parses back to an int; the
            // report tab starts disabled.
            List<TextInputElement> tabElements = new List<TextInputElement>
            {
                elementBuilder.New("ApplicationDefaultsForm.DataTab", LocalizationHelper.GetString("MainForm_DataTab_Description")).WithValue("0").Readonly(),
                elementBuilder.New("ApplicationDefaultsForm.ReportTab", LocalizationHelper.GetString("MainForm_ReportTab_Description")).WithValue("1").Disabled().Readonly()
            };
            tabs = elementBuilder.New("ApplicationDefaultsForm.Tabs", "")
                .WithTabs(tabElements).Invisible().Disabled();
        }

        public IDataTabDefaultsControl DataTabDefaultsControl => dataTabDefaultsControl;

        public IReportTabDefaultsControl ReportTabDefaultsControl => reportTabDefaultsControl;

        public int ActiveTab
        {
            // int.Parse throws FormatException if the tabs element's value is not an integer
            // string.
            get => int.Parse(tabs.Value);
            set => tabs.Value = value.ToString();
        }
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            dataTabDefaultsControl.RegisterElements(registry);
            reportTabDefaultsControl.RegisterElements(registry);
            registry.RegisterInputElement(defaultsFormHeader);
            registry.RegisterInputElement(OkButtonElement);
            registry.RegisterInputElement(CancelButtonElement);
            registry.RegisterInputElement(tabs);
        }
    }
}
