using NotifyPropertyChangedPattern;
using Environmental_DustTrak_Checkout.Controls;

namespace Environmental_DustTrak_Checkout.Services
{
	public partial class ObservableEnvDustTrakData : ObservableViewModelObject
	{
		public ObservableEnvDustTrakData()
		{
		}

		/// <summary>
		/// Called from EnvDustTrakDataSource.Disconnect before the client connection is closed.
		/// </summary>
		public void Disconnect()
		{
		}
	}
}
