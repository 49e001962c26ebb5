using System;

namespace Environmental_DustTrak_Checkout.Services
{
	/// <summary>
	/// Description of the instrument and settings
	/// </summary>
	class EnvDustTrakModel
	{
		/// <summary>
		/// Public fields, not properties, so changes raise no notifications.
		/// </summary>
		public Int32 ModelType;
		public String SerialNum;
	}

}
