using System;
using System.Windows;

namespace Environmental_DustTrak_Checkout.Controls
{
	/// <summary>
	/// Passes the newTime value to the event handler.
	/// </summary>
	public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Fixed at construction and exposed read-only through NewTime.
		/// </summary>
		private DateTime m_newTime;

		/// <summary>
		/// pEvent and pSource go to RoutedEventArgs, so handlers see which routed event fired and
		/// its source.
		/// </summary>
		public TimeSelectedChangedRoutedEventArgs(RoutedEvent pEvent, object pSource, DateTime newTime)
			: base(pEvent, pSource)
		{
			m_newTime = newTime;
		}

		public DateTime NewTime
		{
			get
			{
				return m_newTime;
			}
		}
	}

	/// <summary>
	/// This describes the signature of a method that can handle a TimeSelectedChanged event.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void TimeSelectedChangedEventHandler(Object sender, TimeSelectedChangedRoutedEventArgs e);
}
