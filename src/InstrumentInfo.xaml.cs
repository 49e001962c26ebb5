namespace Environmental_DustTrak_Checkout
{
    using System.Windows;
    using System.Windows.Controls;
    using Environmental_DustTrak_Checkout.Resources;
    using Environmental_DustTrak_Checkout.Services;

    /// <summary>
    /// Interaction logic for InstrumentInfo.xaml
    /// </summary>
    public partial class InstrumentInfo : UserControl
    {
        /// <summary>
        /// Indicates if the instrument is connected.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentInfo" /> class.
        /// </summary>
        public InstrumentInfo()
        {
            this.InitializeComponent();
        } // end InstrumentInfo()

        #region Interface Functions

        /// <summary>
        /// Initializes the interface page.
        /// </summary>
        public void Initialize()
        {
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
            // Each tick reads date/time, then calibration data, then filter data, in that order.
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            bool displayReadable = false;

            // With no device found nothing is read, the fields keep their last values, and false
            // is returned.
            if (mainWindow.dataProvider.DeviceFound)
            {
                // get instrument date/time data
                if (mainWindow.dataProvider.ReadDateTime())
                {
                    InstDateTimeValue.Text = mainWindow.dataProvider.InstrumentDateTime;
                    displayReadable = true;
                }
                else
                {
                    // There was an error reading the date/time, so an error message
                    // and disconnect with the instrument; forcing a reconnect.
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                    // While connected, this takes the disconnect branch of the handler, so the
                    // user must press Connect again. If the flag were false it would instead try a
                    // new connection.
                    this.ConnectButton_Click(this, new RoutedEventArgs());
                }

                // Each later read runs only if the one before succeeded, so one failure gives one
                // message and ends the tick.
                if (displayReadable)
                {
                    displayReadable = false;

                    // get cal date and cumulative mass conc
                    if (mainWindow.dataProvider.ReadCalibrationDate())
                    {
                        CalDateValue.Text = mainWindow.dataProvider.CalibrationDate;
                        CumMassConcValue.Text = mainWindow.dataProvider.CumulativeConcentration;
                        PumpRunTimeValue.Text = mainWindow.dataProvider.PumpRunTime;
                        displayReadable = true;
                    }
                    else
                    {
                        // There was an error reading the calibration data, so an error message
                        // and disconnect with the instrument; forcing a reconnect.
                        MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                        this.ConnectButton_Click(this, new RoutedEventArgs());
                    }
                }

                if (displayReadable)
                {
                    displayReadable = false;

                    // get filter change date and cumulative filter conc
                    if (mainWindow.dataProvider.ReadFilterChangeDate())
                    {
                        FilterChangeDateValue.Text = mainWindow.dataProvider.FilterChangeDate;
                        CumFilterConcValue.Text = mainWindow.dataProvider.FilterConcentration;
                        displayReadable = true;
                    }
                    else
                    {
                        // There was an error reading the filter data, so an error message
                        // and disconnect with the instrument; forcing a reconnect.
                        MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                        this.ConnectButton_Click(this, new RoutedEventArgs());
                    }
                }
            }

            // True only when all three reads succeeded in this tick.
            return displayReadable;
        } // end DoTasks()

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler for Connect button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // The same button both connects and disconnects, chosen by the connected flag. On
            // disconnect, Connected(false) runs before the provider is disconnected.
            if (!this.connected)
            {
                string ipAddress = this.instIPAddr.Text;

                // An empty box searches on the default port. Any other text is passed as the
                // address with port 3602, with no format check here.
                if (ipAddress.Length == 0)
                {
                    // search for an instrument over the default port
                    mainWindow.dataProvider = new EnvDustTrakDataSource();
                }
                else
                {
                    // use the hardwired port
                    mainWindow.dataProvider = new EnvDustTrakDataSource(ipAddress, CommunicationDefaults.Port3602);
                }

                // test if the instrument was detected
                if (mainWindow.dataProvider.DeviceFound)
                {
                    // read instrument data
                    this.ReadData();

                    // Unsupported models are refused only when FactorySite is off; with it on, any
                    // model is accepted. On refusal the page stays disconnected with buttons
                    // disabled, but ReadData has already filled the model, serial and firmware
                    // fields.
                    if (!Properties.Settings.Default.FactorySite &&
                        !mainWindow.dataProvider.IsModelSupported(mainWindow.dataProvider.Model))
                    {
                        string msg = string.Format(Strings.T_Unsupported_Model_x, mainWindow.dataProvider.Model);
                        MessageBox.Show(msg, Strings.T_Env_DustTrak_Checkout);
                        mainWindow.dataProvider.Disconnect();
                        return;
                    }

                    // if detected instrument info on screen
                    this.instIPAddr.Text = mainWindow.dataProvider.IpAddress;

                    // enable controls for instrument access
                    SetInstTimeButton.IsEnabled = true;
                    // These buttons are enabled only here and disabled only in the disconnect
                    // branch, so they follow the connected flag.
                    ResetFilterButton.IsEnabled = true;
                    ShutdownButton.IsEnabled = true;

                    // change button to disconnect
                    this.ConnectButton.Content = Strings.T_Disconnect;

                    // indicate connect
                    this.connected = true;

                    // open the service if the device was detected
                    if (!mainWindow.dataProvider.OpenService())
                    {
                        // A failed OpenService is only reported. The page still counts as
                        // connected and Connected(true) still runs.
                        MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                    }

                    // run connected events
                    mainWindow.Connected(true);
                }
                else
                {
                    // Report for search that failed to find any instruments with the given IP address
                    MessageBox.Show(Strings.T_Connection_Failed, Strings.T_Env_DustTrak_Checkout);
                }
            }
            else
            {
                // run disconnected events
                mainWindow.Connected(false);

                // disconnect the instrument
                mainWindow.dataProvider.Disconnect();

                // disable controls for instrument access
                SetInstTimeButton.IsEnabled = false;
                ResetFilterButton.IsEnabled = false;
                ShutdownButton.IsEnabled = false;

                // change button to connect
                this.ConnectButton.Content = Strings.T_Connect;

                // indicate disconnect
                this.connected = false;
            }
        } // end ConnectButton_Click()

        /// <summary>
        /// Reads the instrument data from a connected instrument.
        /// </summary>
        /// <returns>Returns true of the instrument is connected.</returns>
        public bool ReadData()
        {
            // Expects dataProvider to be set, which ConnectButton_Click does before calling this.
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            bool readable = false;

            // test the instrument is connected
            if (mainWindow.dataProvider.DeviceFound)
            {
                // read the model
                if (mainWindow.dataProvider.ReadModel())
                {
                    ModelNumberValue.Text = mainWindow.dataProvider.Model;
                }
                else
                {
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }

                // read the serial number
                if (mainWindow.dataProvider.ReadSerial())
                {
                    SerialNumberValue.Text = mainWindow.dataProvider.Serial;
                }
                else
                {
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }

                // Each of the three reads is tried even if an earlier one failed, and each failure
                // shows its own message.
                if (mainWindow.dataProvider.ReadFirmwareVersion())
                {
                    FirmwareVersionValue.Text = mainWindow.dataProvider.FirmwareVersion;
                }
                else
                {
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }

                // True once the device is found, even when some reads failed.
                readable = true;
            }

            return readable;
        } // end ReadData()

        /// <summary>
        /// Event handler for Set Instrument Date/Time button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void SetInstTime_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // open a window to allow for user interaction to set the instrument date/time
            SetInstrumentTime setInstTime = new SetInstrumentTime();

            // ShowDialog returns a nullable bool. Only an explicit true sends a time, so closing
            // or cancelling the dialog writes nothing.
            if (setInstTime.ShowDialog() == true)
            {
                // get the date/time
                System.DateTime newDateTime = setInstTime.newDateTime;

                // try to set the instrument date/time
                if (!mainWindow.dataProvider.WriteDateTime(newDateTime))
                {
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }
            }
        } // end SetInstTime_Click()

        /// <summary>
        /// Event handler for Reset Filter button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void ResetFilterButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // show a message asking if the user is sure they want to cause reset of
            // filter conc and filter change date
            if (MessageBox.Show(Strings.T_Are_you_sure_you_want_to_reset_the_filter_change_date_and_clear_the_cumulative_concentrations, Strings.T_Env_DustTrak_Checkout, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // send the command to cause instrument reset
                if (!mainWindow.dataProvider.WriteFilterChangeDate())
                {
                    // The filter reset is sent only after a Yes answer. A failed write shows the
                    // provider's last error.
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }
            }
        } // end ResetFilterButton_Click()

        /// <summary>
        /// Event handler for Shutdown button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void ShutdownButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // show a message asking if the user is sure they want to perform the shutdown
            if (MessageBox.Show(Strings.T_Are_you_sure_you_want_to_shutdown_the_instrument, Strings.T_Env_DustTrak_Checkout, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // send the command
                if (mainWindow.dataProvider.Shutdown())
                {
                    // Only a successful shutdown toggles this page to disconnected. A failure
                    // shows the provider's last error.
                    this.ConnectButton_Click(this, new RoutedEventArgs());
                }
                else
                {
                    MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }
            }
        } // end ShutDownButton_Click()

        #endregion
    } // end class InstrumentInfo
} // end namespace Environmental_DustTrak_Checkout
