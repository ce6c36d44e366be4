/*
 * Acts as a virtual form whose input elements are an update-notice confirmation, an open-file
 * control and a read-only version text, plus a metric-system element exposed through
 * ActiveMetricSystem. The constructor builds three elements, and RegisterElements hands those
 * three to a registry. Clicking the open-file control first asks a yes/no data-loss question. Only
 * on Yes does it show a file dialog, and OpenProjectFile then stores the chosen folder in settings
 * and runs an open command through the controller.
 */
using System;
using System.Linq;
using STS_3RW.Core;
using STS_3RW.Helpers;
using STS_3RW.Model.Application;
using STS_3RW.Presenter;
using STS_3RW.Presenter.Commands;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI
{
    public class ProjectFileFormVirtual : BaseFormVirtual<AboutFormPresenter>, IProjectFileForm, IUserInteractionService, IVirtualUI
    {
        public ListInputElement MetricSystemElement;

        readonly ConfirmationElement updateNoticeElement;
        private readonly IApplicationSettings settings;
        private readonly IApplicationController appController;
        private readonly BooleanInputElement openFileElement;
        private readonly TextInputElement versionElement;

        protected override void Initialize()
        {
        }
        public ProjectFileFormVirtual(IApplicationSettings ralranorSettings, IApplicationController controller)
        {
            this.settings = ralranorSettings;
            appController = controller;
            updateNoticeElement = new ConfirmationElement()
            {
                Id = "UpdateNoticeElement",
                ReadOnly = false,
            };

            // Any update of this element runs OpenProjectClicked, which starts the
            // confirm-then-open flow.
            openFileElement = (BooleanInputElement)elementBuilder
                .New("Main.OpenFile", LocalizationHelper.GetString("Dashboard_OpenSimulation_Description"))
                .WithUpdateAction(OpenProjectClicked);

            // The localized template receives settings.ApplicationVersion as its argument, and the
            // element is marked read-only.
            versionElement = (TextInputElement)elementBuilder
                .New("Main.Version", string.Format(LocalizationHelper.GetString("AboutPage_Version_Desription"), settings.ApplicationVersion))
                .Readonly();
        }
        public void IsMetricSystemChangeOk(Action okAction)
        {
            var header = LocalizationHelper.GetString("Report_Warning_Header");
            var warning = LocalizationHelper.GetString("MainForm_IsMetricSystemChangeOk_Question");
            // The No branch is a no-op, so declining leaves the metric system unchanged.
            AskYesOrNo(header, warning, okAction, () => { });
        }

        public string ActiveMetricSystem
        {
            // MetricSystemElement is not assigned in this class, so it must be set before this
            // property is used.
            get => MetricSystemElement.Value;
            set => MetricSystemElement.Value = value;
        }
        public void ShowUpdateNotice(System.Collections.Generic.IEnumerable<string> messages)
        {
            // An array is used as is; any other sequence is enumerated once here instead of twice
            // below.
            var messagesArray = messages as string[] ?? messages.ToArray();
            // An empty sequence shows nothing, and the element keeps its previous value.
            if (messagesArray.Any())
            {
                var header = LocalizationHelper.GetString("UpdateNoticeForm_Header");
                var okButton = LocalizationHelper.GetString("OKButton_Description");
                var cancelButton = "";
                // Each message gets a trailing newline, so {"a","b"} becomes "a\nb\n".
                var oneMessage = messagesArray.Aggregate("", (current, text) => current + text + "\n");

                var confirmMessage = new Confirmation(header, oneMessage, okButton, cancelButton);
                // Both actions do nothing, so the notice only asks for acknowledgement.
                updateNoticeElement.OkAction = () => { };
                updateNoticeElement.NoAction = () => { };
                updateNoticeElement.Value = confirmMessage;
            }
        }
        public void RegisterElements(IInputElementRegistry registry)
        {
            ArgumentHelper.IsArgumentNull(registry);
            registry.RegisterInputElement(updateNoticeElement);
            registry.RegisterInputElement(openFileElement);
            registry.RegisterInputElement(versionElement);
        }

        void OpenProjectClicked()
        {
            var header = LocalizationHelper.GetString("Report_Warning_Header");
            var question = LocalizationHelper.GetString("MainForm_IsDataLossOk_Question");
            Action okAction = () =>
            {
                var filePath = FileDialogService.GetOpenFilePath(settings.ProjectFileFolder, settings.StsFilesFilter);
                OpenProjectFile(filePath);
            };
            AskYesOrNo(header, question, okAction,() => { });
        }

        public void OpenProjectFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return;
            settings.ProjectFileFolder = System.IO.Path.GetDirectoryName(filePath);
            // The form passes itself along with the path in the command data.
            appController.Execute(new OpenSaveFileCommandData(this, filePath));
        }
    }
}
