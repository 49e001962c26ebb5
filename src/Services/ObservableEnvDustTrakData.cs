using NotifyPropertyChangedPattern;
using Environmental_DustTrak_Checkout.Controls;

namespace Environmental_DustTrak_Checkout.Services
{
	public partial class ObservableEnvDustTrakData : ObservableViewModelObject
	{
		private bool isBasicType;
		private bool isAdvancedType;

		public ObservableEnvDustTrakData()
		{
		}

		/// <summary>
		/// Called from EnvDustTrakDataSource.Disconnect before the client connection is closed.
		/// </summary>
		public void Disconnect()
		{
		}

		/// <summary>
		/// True when the model read is a basic type.
		/// </summary>
		public bool IsBasicType
		{
			get { return isBasicType; }
			set
			{
				if (isBasicType != value)
				{
					isBasicType = value;
					RaisePropertyChangedEvent("IsBasicType");
				}
			}
		}

		/// <summary>
		/// True when the model read is an advanced (ADV) type.
		/// </summary>
		public bool IsAdvancedType
		{
			get { return isAdvancedType; }
			set
			{
				if (isAdvancedType != value)
				{
					isAdvancedType = value;
					RaisePropertyChangedEvent("IsAdvancedType");
				}
			}
		}
	}
}
