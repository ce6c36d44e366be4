/*
 * Carries a notification's text, type and identifiers as plain strings, without any validation.
 */
namespace Ralranor.Engine
{
    public class NotificationValue
    {
        public string Text { get; set; }
        public string Type { get; set; }
        public string NotificationId { get; set; }
        public string FieldId { get; set; }
        public string Router { get; set; }
    }
}
