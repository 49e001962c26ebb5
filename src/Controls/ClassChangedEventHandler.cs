using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Environmental_DustTrak_Checkout.Controls
{
	/// <summary>
	/// IP Class type: A, B, or C
	/// </summary>
	public enum IPClass
	{
		ClassA,
		ClassB,
		ClassC,
		/// <summary>
		/// Returned for addresses outside classes A–C, and for text that fails to parse.
		/// </summary>
		Undefined
	}

	/// <summary>
	/// Event called when class is changed programatically or from selecting it
	/// </summary>
	/// <param name="NewClass"></param>
	public delegate void ClassChangedEventHandler(object sender, IPClass NewClass);
}
