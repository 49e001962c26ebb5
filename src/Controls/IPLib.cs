using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Controls;

namespace Environmental_DustTrak_Checkout.Controls
{
	internal static class Globals
	{
		internal const string UnitTestSymbol = "UNIT_TESTS";
	}

	/// <summary>
	/// Library to assist in IP Address calculations.
	/// </summary>
	class IPLib
	{
		/// <summary>
		/// IPAddress.Parse throws FormatException on malformed text, which maps to Undefined.
		/// </summary>
		public static IPClass GetTextBoxClass(TextBox byteControl)
		{
			try
			{
				IPAddress testIP = IPAddress.Parse(byteControl.Text);
				return GetIPAddressClass(testIP);
			}
			catch (FormatException)
			{
				// parse failed.  Not class A, B, or C.
				return IPClass.Undefined;
			}

		}

		public static IPClass GetIPAddressClass(IPAddress testIP)
		{
			byte[] theBytes = testIP.GetAddressBytes();

			// Class A was checked first due to performance considerations
			if (theBytes[0] <= 126 /* && >= 0 */)
				return IPClass.ClassA;
			else if (theBytes[0] >= 128 && theBytes[0] <= 191)
				return IPClass.ClassB;
			else if (theBytes[0] >= 192 && theBytes[0] <= 223) 
				return IPClass.ClassC;
			else
				return IPClass.Undefined;
		}
	}
}
