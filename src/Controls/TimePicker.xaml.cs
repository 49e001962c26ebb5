using System;
using System.Windows.Controls;

namespace Environmental_DustTrak_Checkout.Controls
{
    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        public TimePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The time of day typed in the hour, minute and second fields, each kept within its range.
        /// </summary>
        public TimeSpan SelectedTime
        {
            get
            {
                return new TimeSpan(MathUtil.ValidateNumber(HourValue.Text, 0, 23),
                                    MathUtil.ValidateNumber(MinuteValue.Text, 0, 59),
                                    MathUtil.ValidateNumber(SecondValue.Text, 0, 59));
            }
            set
            {
                HourValue.Text = value.Hours.ToString("00");
                MinuteValue.Text = value.Minutes.ToString("00");
                SecondValue.Text = value.Seconds.ToString("00");
            }
        }
    }
}
