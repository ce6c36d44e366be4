using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ralranor.Engine
{
    /// <summary>
    /// A yes/no question to the host. The asker stores OkAction and NoAction and then sets Value;
    /// the host answers with UpdateValue(true | false), which runs the matching action once.
    /// </summary>
    public class ConfirmationElement : InputElementBase
    {
        private Confirmation confirmation;

        /// <summary>
        /// The pending question, or null when none is open. Each assignment raises PropertyChanged
        /// for Value, even for the same question.
        /// </summary>
        public Confirmation Value
        {
            get => confirmation;
            set
            {
                confirmation = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Runs when the host answers yes; may be null.
        /// </summary>
        [JsonIgnore]
        public Action OkAction { get; set; }

        /// <summary>
        /// Runs when the host answers no; may be null.
        /// </summary>
        [JsonIgnore]
        public Action NoAction { get; set; }

        /// <summary>
        /// True while a question is open. The engine sets it on every change notice of this
        /// element; an answer sets it back to false, so a later question (e.g. a second Exit
        /// click) is asked again. A plain property, so setting it raises no notice.
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Takes the host's answer: a bool, the texts "true"/"false" (any letter case), or a JSON
        /// boolean. An answer without an open question is ignored. The question is cleared and
        /// the element unlocked before the chosen action runs, so the action may ask a new one.
        /// </summary>
        public override void UpdateValue(object value)
        {
            var isYes = ToAnswer(value);

            if (Value == null)
            {
                return;
            }

            var action = isYes ? OkAction : NoAction;
            OkAction = null;
            NoAction = null;
            Value = null;
            Locked = false;

            action?.Invoke();
        }

        private static bool ToAnswer(object value)
        {
            switch (value)
            {
                case bool answer:
                    return answer;
                case string text:
                    return bool.Parse(text.Trim());
                case JsonElement { ValueKind: JsonValueKind.True }:
                    return true;
                case JsonElement { ValueKind: JsonValueKind.False }:
                    return false;
                case JsonElement { ValueKind: JsonValueKind.String } json:
                    return bool.Parse(json.GetString().Trim());
                case null:
                    throw new ArgumentNullException(nameof(value), "A confirmation needs a yes or no answer.");
                default:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// The texts of one yes/no question. An empty NoText leaves the question with only the OK
    /// choice (e.g. an information notice).
    /// </summary>
    public class Confirmation
    {
        public Confirmation(string header, string message, string okText, string noText)
        {
            Header = header;
            Message = message;
            OkText = okText;
            NoText = noText;
        }

        public string Header { get; }

        public string Message { get; }

        public string OkText { get; }

        public string NoText { get; }
    }
}
