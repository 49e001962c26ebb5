using System.Windows.Controls;

namespace Environmental_DustTrak_Checkout.Controls
{
    /// <summary>
    /// Text box that holds a dotted IP address.
    /// </summary>
    public class IPAddressTextBox : TextBox
    {
        /// <summary>
        /// The dotted address shown in the box.
        /// </summary>
        public string IPAddressObject
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The starting text, set in XAML.
        /// </summary>
        public string TextContent
        {
            get { return Text; }
            set { Text = value; }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
