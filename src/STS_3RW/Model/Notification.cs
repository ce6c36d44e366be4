using System.Collections.Generic;
using STS_3RW.Helpers;

namespace STS_3RW.Model
{
    /// <summary>
    /// Severity of a notification, passed to the host as its name.
    /// </summary>
    public enum NotificationType
    {
        Error,
        Warning,
        Information
    }

    /// <summary>
    /// One message for the user. FieldId names the presenter member the message is about (the
    /// NotificationElement maps it to an element id); NotificationId identifies messages that
    /// code reacts to.
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage(NotificationType type, string message, string fieldId = null, string notificationId = null)
        {
            Type = type;
            Message = message;
            // Never null: NotificationElement looks the id up in a dictionary, which rejects a
            // null key.
            FieldId = fieldId ?? string.Empty;
            NotificationId = notificationId;
        }

        public NotificationType Type { get; }

        public string Message { get; }

        public string FieldId { get; }

        public string NotificationId { get; }

        /// <summary>
        /// Where the host should lead the user to act on the message (e.g. a tab); null for none.
        /// </summary>
        public string Router { get; set; }

        /// <summary>
        /// Id of the error that asks the user to select a soft starter first; the selection tab
        /// view does not forward it.
        /// </summary>
        public static string SelectASoftStarterErrorNotificationId => "SelectASoftStarterError";

        /// <summary>
        /// The report could not be made. A new message on each get, in the current UI language.
        /// </summary>
        public static NotificationMessage CanNotRunReport =>
            new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Error_CanNotRunReport"),
                notificationId: nameof(CanNotRunReport));

        /// <summary>
        /// The help could not be shown. A new message on each get, in the current UI language.
        /// </summary>
        public static NotificationMessage CanNotRunHelpFile =>
            new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString("Error_CanNotRunHelpFile"),
                notificationId: nameof(CanNotRunHelpFile));
    }

    /// <summary>
    /// The messages raised together by one sender. An empty notification withdraws the sender's
    /// pending message.
    /// </summary>
    public class Notification
    {
        private readonly List<NotificationMessage> messages = new List<NotificationMessage>();

        public void AddNotification(NotificationMessage message)
        {
            ArgumentHelper.IsArgumentNull(message);
            messages.Add(message);
        }

        public bool HasNotifications => messages.Count > 0;

        /// <summary>
        /// The messages in the order they were added.
        /// </summary>
        public IList<NotificationMessage> NotificationMessages => messages;
    }
}
