/*
 * Supplies three read-only, localized text elements for the about page to a registry; each is
 * built by CreateElement, and RegisterElements registers them one by one. The dialog, file-path
 * and Run members throw NotSupportedException, so only element registration and the plain
 * properties can be used on this type.
 */
using System;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter;
using STS_3RW.ViewAbstraction;

namespace Ralranor.Engine.VirtualUI;

/// <summary>
/// Represents a virtual UI for displaying information about the STS application.
/// </summary>
public class AboutFormControlVirtual : IAboutForm, IVirtualUI {
    /// <summary>
    /// The localized text for locId becomes the element's value, first passed through alterText
    /// when one is given; no caller here passes it.
    /// </summary>
    private TextInputElement CreateElement(string id, string locId, Func<string, string> alterText = null) {
        var localizedString = LocalizationHelper.GetString(locId);

        return (TextInputElement)new InputElementBuilder()
            .New(id, alterText == null ? localizedString : alterText(localizedString))
            .Readonly();
    }

    /// <inheritdoc/>
    /// <summary>Registers virtual UI elements.</summary>
    /// <param name="registry">Registry for registering an input element.</param>
    public void RegisterElements(IInputElementRegistry registry) {
        // Checked before any element is created or registered.
        registry.IsArgumentNull();
        registry.RegisterInputElement(CreateElement("AboutForm.SupportRequest", "AboutPage_SupportRequest_Description"));
        registry.RegisterInputElement(CreateElement("AboutForm.3RW5TopicPage", "AboutPage_3RW5TopicPage_Description"));

        // Only the about element gets a tooltip, also localized, and it is set before the element
        // is registered.
        var element = CreateElement("AboutForm.About", "Dashboard_About_Description");
        element.Tooltip = LocalizationHelper.GetString("Dashboard_about_Tooltip_Description");
        registry.RegisterInputElement(element);
    }

    /// <inheritdoc/>
    public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

    /// <inheritdoc/>
    public void ShowNotification(NotificationMessage notification) {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public void ShowMessageBox(string title, string msg) {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public void AskYesOrNo(string titleText, string msgText, Action okAction = null, Action cancelAction = null) {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public string GetOpenFilePath(string folderPath, string filter) {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public string GetSaveFilePath(string folderPath, string filter, string suggestedFileName) {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public AboutFormPresenter Presenter { get; set; }

    /// <inheritdoc/>
    public void Run() {
        throw new NotSupportedException();
    }

    /// <inheritdoc/>
    public ConfirmationElement ConfirmationElement { get; set; }

    /// <inheritdoc/>
    public IFileDialogService FileDialogService { get; set; }
}
