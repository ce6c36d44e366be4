using System;
using STS_3RW.Model;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// Payload of NotificationRaised: the messages of one raise.
    /// </summary>
    public class NotificationRaisedEventArgs : EventArgs
    {
        public Notification Notification { get; set; }
    }

    /// <summary>
    /// Base of all presenters: their checks reach the user through NotificationRaised, which the
    /// views forward to the engine's NotificationElement.
    /// </summary>
    public abstract class PresenterBase
    {
        public event EventHandler<NotificationRaisedEventArgs> NotificationRaised;

        /// <summary>
        /// Raises one message with this presenter as sender. FieldId is the nameof of the
        /// presenter's *_Description member the message is about.
        /// </summary>
        protected void RaiseNotification(NotificationMessage message)
        {
            var notification = new Notification();
            notification.AddNotification(message);
            OnNotificationRaised(notification);
        }

        /// <summary>
        /// Raises an empty notification, which drops this presenter's pending message (e.g. once
        /// the field is valid again).
        /// </summary>
        protected void ClearNotification()
        {
            OnNotificationRaised(new Notification());
        }

        private void OnNotificationRaised(Notification notification)
        {
            NotificationRaised?.Invoke(this, new NotificationRaisedEventArgs { Notification = notification });
        }
    }
}
