using System.ComponentModel;

namespace NotifyPropertyChangedPattern
{
	/// <summary>
	/// Base for objects that tell their listeners when a property changes.
	/// </summary>
	public class ObservableViewModelObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises this object's PropertyChanged, so it can also pass on another object's event.
		/// </summary>
		public void RaisePropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected void RaisePropertyChangedEvent(string propertyName)
		{
			RaisePropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
