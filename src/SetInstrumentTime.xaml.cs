using System;
using System.Windows;
using System.Windows.Controls;
using Environmental_DustTrak_Checkout.Resources;

namespace Environmental_DustTrak_Checkout
{
    public partial class SetInstrumentTime : Window
    {
        public DateTime newDateTime = DateTime.MinValue;

        public SetInstrumentTime()
        {
            InitializeComponent();

            // display current date, time as defaults
            NewDate.Text = DateTime.Now.ToShortDateString();

            NewTime.SelectedTime = DateTime.Now.TimeOfDay;
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            // With the date cleared or not a date, the dialog stays open.
            if (!NewDate.SelectedDate.HasValue)
            {
                return;
            }

            // The picked date is at midnight. Adding a 14:30:00 time of day gives that date at
            // 14:30, and setting DialogResult closes the dialog.
            newDateTime = NewDate.SelectedDate.Value;
            newDateTime = newDateTime.Add(NewTime.SelectedTime);
            this.DialogResult = true;
        }
    }
}
