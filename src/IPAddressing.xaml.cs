/*
 * A WPF user control that reads the instrument's IP addressing settings through the data provider
 * on the hosting MainWindow, shows them, and writes edited settings back. Initialize and
 * Deselected both reread the device. Changing the combo box shows or hides the address fields. It
 * enables Save only when the chosen mode differs from the provider's IPAddressingType. Save_Click
 * builds an IP_ADDRESS from the fields and writes it. The provider's IPAddressingType and
 * CurrentIPAddress are the state shared between reading, selection changes and saving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Environmental_DustTrak_Checkout.Resources;
using Environmental_DustTrak_Checkout.Services;

namespace Environmental_DustTrak_Checkout
{
    public partial class IPAddressing : UserControl
    {
        public IPAddressing()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            ReadCurrentIPAddress();
        }

        private void ReadCurrentIPAddress()
        {
            // The cast requires the control to already sit inside a MainWindow when this runs.
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            // With no device, the displayed values are left as they were.
            if (!mainWindow.dataProvider.DeviceFound)
            {
                return;
            }

            if (!mainWindow.dataProvider.ReadIPAddress())
            {
                MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                return;
            }

            string addressingType = mainWindow.dataProvider.CurrentIPAddress.currentType;
            // The comparison is case-sensitive. Only "DHCP" or "Dynamic" picks dynamic mode; any
            // other value, including null, falls through to static.
            if (string.Compare(addressingType, "DHCP") == 0 || string.Compare(addressingType, "Dynamic") == 0)
            {
                mainWindow.dataProvider.IPAddressingType = IP_ADDRESSING_TYPE.DHCP;
                // IPAddressingType is set before the combo item is selected. The resulting
                // SelectionChanged then finds no difference and leaves Save disabled.
                SelectAddressingType("Dynamic");
                EnableAddressItems(false);
                return;
            }

            mainWindow.dataProvider.IPAddressingType = IP_ADDRESSING_TYPE.STATIC;
            EnableAddressItems(true);
            SelectAddressingType("Static");

            // The address fields are refreshed only in static mode. In dynamic mode they keep
            // older values but are hidden.
            CurrentIPAddressValue.IPAddressObject = mainWindow.dataProvider.CurrentIPAddress.currentIPAddress;
            CurrentSubnetMaskValue.IPAddressObject = mainWindow.dataProvider.CurrentIPAddress.currentSubnetMask;
            CurrentGatewayValue.IPAddressObject = mainWindow.dataProvider.CurrentIPAddress.currentGateway;
        }

        /// <summary>
        /// Picks the first item whose content contains typeName as a substring. If none matches,
        /// the selection is unchanged.
        /// </summary>
        private void SelectAddressingType(string typeName)
        {
            foreach (ComboBoxItem item in CurrentType.Items)
            {
                if (item.Content.ToString().Contains(typeName))
                {
                    CurrentType.SelectedValue = item;
                    break;
                }
            }
        }

        private void EnableAddressItems(bool bEnable)
        {
            CurrentIPAddressLabel.IsEnabled = bEnable;
            CurrentSubnetMaskLabel.IsEnabled = bEnable;
            CurrentGatewayLabel.IsEnabled = bEnable;
            CurrentIPAddressValue.IsEnabled = bEnable;
            CurrentSubnetMaskValue.IsEnabled = bEnable;
            CurrentGatewayValue.IsEnabled = bEnable;

            // Hidden rather than Collapsed keeps the fields' layout space reserved.
            Visibility visibility = bEnable ? Visibility.Visible : Visibility.Hidden;
            CurrentIPAddressLabel.Visibility = visibility;
            CurrentSubnetMaskLabel.Visibility = visibility;
            CurrentGatewayLabel.Visibility = visibility;
            CurrentIPAddressValue.Visibility = visibility;
            CurrentSubnetMaskValue.Visibility = visibility;
            CurrentGatewayValue.Visibility = visibility;
        }

        public void Selected()
        {
        }

        /// <summary>
        /// Rereading the device here discards any unsaved edits in the fields.
        /// </summary>
        public void Deselected()
        {
            ReadCurrentIPAddress();
        }

        private void CurrentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            // Save lights up only when the chosen mode differs from the last read or saved
            // IPAddressingType. For example, choosing Dynamic while the provider holds STATIC
            // enables it.
            if (CurrentType.SelectedItem.ToString().Contains("Dynamic"))
            {
                EnableAddressItems(false);
                Save.IsEnabled = mainWindow.dataProvider.IPAddressingType != IP_ADDRESSING_TYPE.DHCP;
                return;
            }

            EnableAddressItems(true);
            Save.IsEnabled = mainWindow.dataProvider.IPAddressingType != IP_ADDRESSING_TYPE.STATIC;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Window.GetWindow(this);
            if (!mainWindow.dataProvider.DeviceFound)
            {
                return;
            }

            // Disabled while writing; it is turned back on only if the write fails.
            Save.IsEnabled = false;

            IP_ADDRESS address;
            address.currentIPAddress = CurrentIPAddressValue.IPAddressObject;
            address.currentSubnetMask = CurrentSubnetMaskValue.IPAddressObject;
            address.currentGateway = CurrentGatewayValue.IPAddressObject;
            // The displayed text of the selected item decides the mode below and is stored as
            // currentType.
            address.currentType = CurrentType.Text.Trim();
            mainWindow.dataProvider.CurrentIPAddress = address;

            if (address.currentType.Contains("Dynamic"))
            {
                mainWindow.dataProvider.IPAddressingType = IP_ADDRESSING_TYPE.DHCP;
            }
            else
            {
                mainWindow.dataProvider.IPAddressingType = IP_ADDRESSING_TYPE.STATIC;
            }

            // The enum's integer value is passed as the mode argument.
            if (!mainWindow.dataProvider.WriteIPAddressObject((int)mainWindow.dataProvider.IPAddressingType))
            {
                MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                Save.IsEnabled = true;
                return;
            }

            // The update is sent only after a successful write.
            mainWindow.dataProvider.SendUpdate();
        }

        private void CurrentIPAddressValue_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key release in the address field enables Save, even if the value did not change.
            Save.IsEnabled = true;
        }
    }
}
