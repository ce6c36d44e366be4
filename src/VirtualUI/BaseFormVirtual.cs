/*
 * Holds the behaviour shared by the virtual forms. Assigning a presenter calls the derived
 * Initialize to build the elements, then forwards the presenter's notifications through this
 * form's own NotificationRaised event. Run resets the OK button and awaits a task that only
 * CloseForm completes, so a caller awaiting Run resumes once the form is closed. Yes/no questions,
 * notifications and file-path requests go to an optional confirmation element, event subscribers
 * or file dialog service. When those are absent, the calls do nothing or return empty results.
 */
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;
using System;
using System.Threading.Tasks;

namespace Ralranor.Engine.VirtualUI
{
    public abstract class BaseFormVirtual<T> where T : PresenterBase
    {
        private TaskCompletionSource<bool> runCompletion;
        protected InputElementBuilder elementBuilder = new InputElementBuilder();

        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        private T presenter;

        public T Presenter
        {
            get => this.presenter;
            set
            {
                this.presenter = value;
                // Initialize runs before the subscription, so derived Initialize code can already
                // use Presenter; a null value throws on the next line when subscribing.
                this.Initialize();
                this.presenter.NotificationRaised += (sender, args) => { this.NotificationRaised?.Invoke(sender, args); };
            }
        }

        protected abstract void Initialize();

        protected BooleanInputElement OkButtonElement { get; set; }
        protected BooleanInputElement CancelButtonElement { get; set; }

        public async Task Run()
        {
            OkButtonElement.Value = false;
            // A new completion source is made per Run, so CloseForm completes only the task of the
            // most recent call.
            runCompletion = new TaskCompletionSource<bool>();
            await runCompletion.Task;
        }

        /// <summary>
        /// Throws if Run has not been called, since runCompletion is then null, or if called twice for one
        /// Run, since SetResult cannot complete a task twice.
        /// </summary>
        public void CloseForm()
        {
            OkButtonElement.Value = true;
            runCompletion.SetResult(true);
        }

        public ConfirmationElement ConfirmationElement { get; set; }

        public void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null)
        {
            // Without a confirmation element the question is dropped and neither action runs.
            if (this.ConfirmationElement is not null)
            {
                var okText = LocalizationHelper.GetString("Yes_Description");
                var cancelText = LocalizationHelper.GetString("No_Description");

                this.ConfirmationElement.OkAction = okAction;
                this.ConfirmationElement.NoAction = cancelAction;
                this.ConfirmationElement.Value =  new Confirmation(titleText, msgText, okText, cancelText);
            }
        }

        public void ShowNotification(NotificationMessage notification)
        {
            // Wraps the single message in a new Notification model, so subscribers get the same
            // event-args type the presenter raises.
            var notificationModel = new Notification();
            notificationModel.AddNotification(notification);
            NotificationRaised?.Invoke(this, new NotificationRaisedEventArgs { Notification = notificationModel });
        }

        public void ShowMessageBox(string title, string msg)
        { }

        public IFileDialogService FileDialogService { get; set; }

        public string GetOpenFilePath(string folderPath, string filter)
        {
            // With no dialog service set, an empty string stands for "no path chosen".
            if (FileDialogService is null)
            {
                return string.Empty;
            }

            return FileDialogService.GetOpenFilePath(folderPath, filter);
        }

        public string GetSaveFilePath(string folderPath, string filter, string suggestedFileName)
        {
            if (FileDialogService is null)
            {
                return string.Empty;
            }

            return FileDialogService.GetSaveFilePath(folderPath, filter, suggestedFileName);
        }
    }
}
