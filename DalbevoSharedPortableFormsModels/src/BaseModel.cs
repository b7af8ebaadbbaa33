using System.ComponentModel;

namespace Dalbevo.SharedPortable.Forms.Models
{
	/// <summary>
	/// Base of the bindable models: raises PropertyChanged for the named property.
	/// </summary>
	public class BaseModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
