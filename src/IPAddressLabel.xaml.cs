namespace Environmental_DustTrak_Checkout
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using Environmental_DustTrak_Checkout.Services;
    using Environmental_DustTrak_Checkout.Resources;

    /// <summary>
    /// Interaction logic for IPAddressLabel.xaml.
    /// </summary>
    public partial class IPAddressLabel : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IPAddressLabel" /> class.
        /// </summary>
        public IPAddressLabel()
        {
            this.InitializeComponent();
            // The printer field starts from the saved connection string. That setting is rewritten
            // after every print attempt that does not throw.
            PrinterConnectionValue.Text = Properties.Settings.Default.PrinterConnectionString;
        } // end IPAddressLabel()

        #region Interface Functions

        /// <summary>
        /// Initializes the interface page.
        /// </summary>
        public void Initialize()
        {
            // This page must be hosted in a MainWindow whose dataProvider already exists.
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // The address is copied only when a device was found. Otherwise the field keeps
            // whatever it already held.
            if (mainWindow.dataProvider.DeviceFound)
            {
                InstIPAddressValue.IPAddressObject = mainWindow.dataProvider.IpAddress;
            }
        } // end Initialize()

        /// <summary>
        /// Updates the interface based on this page being selected.
        /// </summary>
        public void Selected()
        {
        } // end Selected()

        /// <summary>
        /// Updates the interface based on this page being deselected.
        /// </summary>
        public void Deselected()
        {
        } // end Deselected()

        /// <summary>
        /// Performs work that is called on each timer tick.
        /// </summary>
        /// <returns>Returns true if the display needed updating, false otherwise.</returns>
        public bool DoTasks()
        {
            // Nothing on this page changes per tick, so this always reports false.
            bool interfaceChanged = false;

            return interfaceChanged;
        } // end DoTasks()

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler for Print Label button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            string ipAddress = InstIPAddressValue.ToString();
            string label = "";

            try
            {
                // Read the label file 
                string currentDirectory = Environment.CurrentDirectory;
                // Environment.CurrentDirectory is the process working directory, which need not be
                // the executable's folder. Label.prn is looked up there.
                string pathString = Path.Combine(currentDirectory, "Label.prn");
                // Every occurrence of the placeholder in the file is replaced. A file without it
                // prints unchanged.
                label = File.ReadAllText(pathString);

                // Replace the X's with the actual IP address
                label = label.Replace("XXX.XXX.XXX.XXX", ipAddress);

                // Send the label to the printer
                if (RawPrinterHelper.SendStringToPrinter(PrinterConnectionValue.Text, label))
                {
                    MessageBox.Show(Strings.T_The_label_was_printed, Strings.T_Env_DustTrak_Checkout);
                }
                else
                {
                    MessageBox.Show(Strings.T_An_error_occured_printing_the_label, Strings.T_Env_DustTrak_Checkout);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing label file, is shown as its message text.
                MessageBox.Show(ex.Message, Strings.T_Env_DustTrak_Checkout);
                // Returning here skips saving the printer string, so a connection that throws is
                // not remembered.
                return;
            }

            // Save the connection string
            Properties.Settings.Default.PrinterConnectionString = PrinterConnectionValue.Text;
            // This is reached whether SendStringToPrinter returned true or false, so a rejected
            // connection string is still saved.
            Properties.Settings.Default.Save();
        } // end PrintButton_Click()

        #endregion
    } // end class IPAddressLabel
} // end namespace Environmental_DustTrak_Checkout
