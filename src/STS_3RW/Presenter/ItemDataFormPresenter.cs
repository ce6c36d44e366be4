using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using STS_3RW.Core;
using STS_3RW.Data;
using STS_3RW.Helpers;
using STS_3RW.Model;
using STS_3RW.Presenter.Events;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter
{
    /// <summary>
    /// A form the host shows while its OK element is false. An OK click sets it to true, so a form
    /// that stays open after OK (bad input) runs again.
    /// </summary>
    public abstract class FormPresenter : PresenterBase
    {
        protected const string EmptyFieldError = "Validation_FieldEmpty_Error";
        protected const string OutOfRangeError = "Validation_OutOfRange_Error";

        private readonly Func<Task> run;
        private readonly Action close;

        protected FormPresenter(Func<Task> run, Action close)
        {
            this.run = run;
            this.close = close;
        }

        protected bool IsOpen { get; private set; }

        public void CancelButtonClicked()
        {
            if (IsOpen)
            {
                IsOpen = false;
                close();
            }
        }

        /// <summary>
        /// Parses a shown value to SI; returns the id of the error text when it is empty, no number
        /// or out of range.
        /// </summary>
        protected static string ReadShown(string text, Quantity quantity, MetricSystem metric, Func<double, bool> isInRange, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return EmptyFieldError;
            }

            if (!text.TryParseDouble(out var shown))
            {
                return "Validation_NotANumber_Error";
            }

            value = UnitConverter.FromDisplay(shown, quantity, metric);
            return isInRange(value) ? null : OutOfRangeError;
        }

        /// <summary>
        /// Not awaited: the form stays open until OK or Cancel closes it.
        /// </summary>
        protected void Run()
        {
            IsOpen = true;
            _ = run();
        }

        /// <summary>
        /// OK with nothing chosen: the error is shown and the form, which the click marked closed,
        /// stays open.
        /// </summary>
        protected void RefuseOk(string errorId)
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId)));
            if (IsOpen)
            {
                Run();
            }
        }

        /// <summary>
        /// The view builds its OK element with the value false, which the host reads as "shown";
        /// one open-and-close pair gives it the closed state before the first Open.
        /// </summary>
        protected void MarkClosed()
        {
            Run();
            CancelButtonClicked();
        }

        protected void RaiseFieldError(string fieldId, string errorId)
        {
            RaiseNotification(new NotificationMessage(NotificationType.Error, LocalizationHelper.GetString(errorId), fieldId));
        }
    }

    /// <summary>
    /// What the custom motor and load data forms share. A bad field raises a notification whose
    /// FieldId is the nameof of its *_Description member, which NotificationElement maps.
    /// </summary>
    public abstract class ItemDataFormPresenter<T> : FormPresenter, IItemCreationService<T>
        where T : class
    {
        private readonly ICustomRepository<T> repository;
        private readonly string keyFieldId;
        private readonly string keyTakenError;
        private readonly string readOnlyError;
        private string editedKey;
        private Action<T> saved;

        protected ItemDataFormPresenter(ICustomRepository<T> repository, Func<Task> run, Action close, string keyFieldId, string keyTakenError, string readOnlyError)
            : base(run, close)
        {
            this.repository = repository;
            this.keyFieldId = keyFieldId;
            this.keyTakenError = keyTakenError;
            this.readOnlyError = readOnlyError;
        }

        /// <summary>The item as typed so far, in SI units.</summary>
        protected T Draft { get; set; }

        protected MetricSystem Metric { get; set; } = MetricSystem.SI;

        public void Create(T template, Action<T> saved)
        {
            if (CanChangeRepository())
            {
                if (template != null)
                {
                    Metric = MetricOf(template);
                }

                Draft = NewDraft(template);
                Open(null, saved);
            }
        }

        public void Edit(T item, Action<T> saved)
        {
            var stored = CanChangeRepository() ? repository.GetByComparer(item) : null;
            if (stored != null)
            {
                Metric = MetricOf(item);
                Draft = Copy(stored, Metric);
                Open(KeyOf(stored), saved);
            }
        }

        public abstract bool IsValid(T item, out string error);

        /// <summary>
        /// Adds an item read from a template when it passes the form's checks and its key is free;
        /// error says why not otherwise.
        /// </summary>
        public bool TryAdd(T item, out string error)
        {
            if (repository.IsReadOnly)
            {
                error = LocalizationHelper.GetString(readOnlyError);
                return false;
            }

            if (!IsValid(item, out error))
            {
                return false;
            }

            if (!repository.PrimaryKeyAvailable(KeyOf(item).Trim()))
            {
                error = FieldError(LocalizationHelper.GetString(keyFieldId), keyTakenError);
                return false;
            }

            repository.Add(Copy(item, Metric));
            return true;
        }

        /// <summary>
        /// A bad field is reported and the form stays open; otherwise the item is stored.
        /// </summary>
        public void OkButtonClicked()
        {
            if (!IsOpen)
            {
                return;
            }

            if (!ReadAllFields() || !CanChangeRepository())
            {
                Run();
                return;
            }

            var item = Copy(Draft, Metric);
            if (editedKey == null)
            {
                repository.Add(item);
            }
            else
            {
                repository.Update(editedKey, item);
                EventAggregator.Instance.Publish(new ItemUpdated<T>(Copy(item, Metric)));
            }

            Stored?.Invoke(item);
            CancelButtonClicked();
            saved?.Invoke(item);
        }

        protected abstract string KeyOf(T item);

        protected abstract MetricSystem MetricOf(T item);

        /// <summary>A copy marked as custom, with the same Id, shown in metric.</summary>
        protected abstract T Copy(T item, MetricSystem metric);

        /// <summary>The draft of a new item: empty (template null) or a copy with a new Id and no key.</summary>
        protected abstract T NewDraft(T template);

        protected abstract void Show(bool isEdit);

        /// <summary>Reads every field into the draft and reports the first bad one.</summary>
        protected abstract bool ReadAllFields();

        /// <summary>Runs after an item was stored, before the form closes.</summary>
        protected Action<T> Stored { get; set; }

        /// <summary>
        /// The key must be given and must not belong to another stored item.
        /// </summary>
        protected bool CheckKey(string key)
        {
            string errorId = null;
            if (string.IsNullOrEmpty(key))
            {
                errorId = EmptyFieldError;
            }
            else if (!string.Equals(editedKey?.Trim(), key, StringComparison.OrdinalIgnoreCase) && !repository.PrimaryKeyAvailable(key))
            {
                errorId = keyTakenError;
            }

            if (errorId != null)
            {
                RaiseFieldError(keyFieldId, errorId);
                return false;
            }

            ClearNotification();
            return true;
        }

        /// <summary>
        /// Applies the typed value of a field when it is valid; a bad one is reported.
        /// </summary>
        protected bool TryRead<TForm>(NumericField<TForm> field, TForm form)
        {
            var errorId = ReadShown(field.Read(form), field.Quantity, Metric, v => field.IsInRange(Draft, v), out var value);
            if (errorId != null)
            {
                RaiseFieldError(field.FieldId, errorId);
                return false;
            }

            field.Set(Draft, value);
            ClearNotification();
            return true;
        }

        protected void ClearValues<TForm>(IEnumerable<NumericField<TForm>> fields, TForm form)
        {
            foreach (var field in fields)
            {
                field.Set(Draft, 0);
                field.Write(form, string.Empty);
            }
        }

        protected void ShowValue<TForm>(NumericField<TForm> field, TForm form)
        {
            var value = field.Get(Draft);
            field.Write(form, value > 0 ? UnitConverter.ToDisplay(value, field.Quantity, Metric).ToDisplayString(field.Decimals) : string.Empty);
        }

        /// <summary>
        /// Shown values go to the other unit system (false when it did not change); stored ones stay SI.
        /// </summary>
        protected bool SwitchMetric<TForm>(IEnumerable<NumericField<TForm>> fields, TForm form, bool isSI)
        {
            var newMetric = isSI ? MetricSystem.SI : MetricSystem.ASMS;
            if (newMetric == Metric)
            {
                return false;
            }

            foreach (var field in fields.Where(f => UnitConverter.Unit(f.Quantity, MetricSystem.SI) != UnitConverter.Unit(f.Quantity, MetricSystem.ASMS)))
            {
                if (field.Read(form).TryParseDouble(out var shown))
                {
                    var si = UnitConverter.FromDisplay(shown, field.Quantity, Metric);
                    field.Write(form, UnitConverter.ToDisplay(si, field.Quantity, newMetric).ToDisplayString(field.Decimals));
                }
            }

            Metric = newMetric;
            Draft = Copy(Draft, Metric);
            return true;
        }

        /// <summary>
        /// The text of the calling *_Description member.
        /// </summary>
        protected static string Text([CallerMemberName] string id = null)
        {
            return LocalizationHelper.GetString(id);
        }

        protected static string FieldError(string fieldText, string errorId)
        {
            return fieldText + ": " + LocalizationHelper.GetString(errorId);
        }

        private void Open(string key, Action<T> onSaved)
        {
            editedKey = key;
            saved = onSaved;
            Show(key != null);
            ClearNotification();
            Run();
        }

        private bool CanChangeRepository()
        {
            if (repository.IsReadOnly)
            {
                // NotificationElement maps this presenter's messages by field id, so the key field's.
                RaiseFieldError(keyFieldId, readOnlyError);
            }

            return !repository.IsReadOnly;
        }

        /// <summary>
        /// A numeric field: view and item (SI) property, unit, decimals, range; IsUsed null = always.
        /// </summary>
        protected sealed record NumericField<TForm>(string FieldId, Expression<Func<TForm, string>> Selector, Expression<Func<T, double>> ItemValue,
            Quantity Quantity, int Decimals, Func<T, double, bool> IsInRange, Func<T, bool> IsUsed = null)
        {
            public bool Uses(T item) => IsUsed == null || IsUsed(item);

            public string Read(TForm form) => (string)Property(Selector).GetValue(form);

            public void Write(TForm form, string shown) => Property(Selector).SetValue(form, shown);

            public double Get(T item) => (double)Property(ItemValue).GetValue(item);

            public void Set(T item, double si) => Property(ItemValue).SetValue(item, si);

            private static PropertyInfo Property(LambdaExpression selector) => (PropertyInfo)((MemberExpression)selector.Body).Member;
        }
    }
}
