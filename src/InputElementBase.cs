/*
 * Abstract base for input elements. It holds the shared id, read-only, tooltip and async-update
 * settings, and reports the concrete subclass's type name as ElementType. Subclasses raise
 * PropertyChanged with the calling member's name filled in automatically.
 */
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using ComponentModel = System.ComponentModel;
namespace Ralranor.Engine
{
	public abstract class InputElementBase : ComponentModel.INotifyPropertyChanged
	{
		public event ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public abstract void UpdateValue(object value);

		public string Id { get; set; }

		public bool ReadOnly { get; set; }

		public string Tooltip { get; set; }

		public string ElementType => GetType().Name;

		public bool RegisterUpdateAsync { get; set; }

		protected virtual void OnPropertyChanged(
			[CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this,
				new ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
