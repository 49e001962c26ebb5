using System;
using System.Windows;

namespace Environmental_DustTrak_Checkout.Controls
{
    /// <summary>
    /// Carries the previous and new time when a time selection changes.
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public TimeSpan NewTime { get; set; }
        public TimeSpan OldTime { get; set; }
    }
}
