/*
 * Describes a virtual UI that holds a confirmation element and a file dialog service, raises
 * notifications through an event, and registers its input elements with a given registry.
 */
using System;
using STS_3RW.Presenter;

namespace Ralranor.Engine.VirtualUI
{
    public interface IVirtualUI
    {
        /// <summary>
        /// ConfirmationElement를 얻거나 설정.
        /// </summary>
        ConfirmationElement ConfirmationElement { get; set; }

        /// <summary>
        /// FileDialogService를 얻거나 설정.
        /// </summary>
        IFileDialogService FileDialogService { get; set; }

        event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        void RegisterElements(IInputElementRegistry registry);
    }
}
