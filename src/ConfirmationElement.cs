using System;
using System.Globalization;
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
        /// The open question, or null; each assignment raises PropertyChanged.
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

        [JsonIgnore]
        public Action OkAction { get; set; }

        [JsonIgnore]
        public Action NoAction { get; set; }

        /// <summary>
        /// True while a question is open: the engine sets it on every change notice of this
        /// element, an answer sets it back.
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Takes the host's answer (a bool or its text). The question is cleared before the chosen
        /// action runs, so the action may ask a new one.
        /// </summary>
        public override void UpdateValue(object value)
        {
            if (Value == null)
            {
                return;
            }

            var action = Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? OkAction : NoAction;
            OkAction = null;
            NoAction = null;
            Value = null;
            Locked = false;
            action?.Invoke();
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
