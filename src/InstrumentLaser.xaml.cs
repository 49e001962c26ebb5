namespace Environmental_DustTrak_Checkout
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Environmental_DustTrak_Checkout.Resources;

    /// <summary>
    /// Interaction logic for InstrumentLaser.xaml
    /// </summary>
    public partial class InstrumentLaser : UserControl
    {
        /// <summary>
        /// Minimum DAC value for photometric offset.
        /// </summary>
        private const float MIN_PHOTO_DAC = 0.0F;

        /// <summary>
        /// Maximum DAC value for photometric offset.
        /// </summary>
        private const float MAX_PHOTO_DAC = 1023.0F;

        /// <summary>
        /// Delay periods for laser state transitions.
        /// </summary>
        private const uint STATE_DELAY = 3;

        /// <summary>
        /// Indicates if the laser is on.
        /// </summary>
        private bool laserOn = false;

        /// <summary>
        /// The internal state of the laser self-test.
        /// </summary>
        private LASER_TEST_STATE state;

        /// <summary>
        /// Count used to satisfy delays between state transitions.
        /// </summary>
        private uint stateCounter = 0;

        /// <summary>
        /// The pass of the set photo data value to iterate through.
        /// </summary>
        private uint statePass = 0;

        /// <summary>
        /// The DAC level used during the laser self-test.
        /// </summary>
        private float dacLevel = 0;

        /// <summary>
        /// Save the reading of the ADC got when the laser is ON.
        /// </summary>
        private string dacOn = "";

        /// <summary>
        /// Save the reading of the ADC got when the laser is OFF.
        /// </summary>
        private string dacOff = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentLaser" /> class.
        /// </summary>
        public InstrumentLaser()
        {
            this.InitializeComponent();
            // Formatting the float limits gives "0" and "1023" in the instructions, matching the
            // range check in the INIT state.
            SetPhotoDACInstructions.Content = String.Format(Strings.T_Set_the_Photo_DAC_between_x_and_y_then_click_Set, MIN_PHOTO_DAC, MAX_PHOTO_DAC);
        }  // end InstrumentLaser()

        #region Interface Functions

        /// <summary>
        /// Initializes the interface page.
        /// </summary>
        public void Initialize()
        {
            // Fills the ADC and photo DAC fields from the instrument when the page is first set
            // up.
            this.ReadValues();
        } // end Initialize()

        /// <summary>
        /// Updates the interface based on this page being selected.
        /// </summary>
        public void Selected()
        {
            // The laser is forced off when the page is selected and again when it is deselected. A
            // failure shows the provider's error in a message box.
            this.SetLaser(false);
        } // end Selected()

        /// <summary>
        /// Updates the interface based on this page being deselected.
        /// </summary>
        public void Deselected()
        {
            this.SetLaser(false);
        } // end Deselected()

        /// <summary>
        /// Performs work that is called on each timer tick.
        /// </summary>
        /// <returns>Returns true if the display needed updating, false otherwise.</returns>
        public bool DoTasks()
        {
            // Drives the laser offset test, one step per tick. When a step sets stateCounter to
            // STATE_DELAY (3), the next step runs on the third tick: 3→2, 2→1, 1→0 then act. When
            // a step sets it to 0, the next step runs on the following tick.
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow; // used to test for instrument connection during function

            // This page never asks for a display refresh, so the result is always false.
            bool interfaceChanged = false;

            // decrement wait counter
            if (this.stateCounter > 0)
            {
                this.stateCounter--;
            }

            // test delay counter for state transition
            if (this.stateCounter == 0)
            {
                // Any unknown state is treated as IDLE, which does nothing.
                switch (this.state)
                {
                    default:
                    case LASER_TEST_STATE.IDLE:
                        // test complete; nothing more to do
                        break;

                    // Sequence: INIT, READ_LASER_ON, READ_LASER_OFF, SEND_LASER_ZERO, SEND_UPDATE,
                    // READ_ADC9. On pass 0, READ_ADC9 loops back to READ_LASER_ON. On pass 1 it
                    // goes to END, then IDLE.
                    case LASER_TEST_STATE.INIT:
                        // change to wait cursor
                        Mouse.OverrideCursor = Cursors.Wait;

                        // reset the pass to zero
                        this.statePass = 0;

                        // disable controls during test
                        this.EnableControls(false);

                        // read the set value to a the type
                        bool levelParsed = float.TryParse(this.PhotoSetting.Text, out this.dacLevel);

                        // test the set value is between the min and max
                        if (!levelParsed || this.dacLevel < MIN_PHOTO_DAC || this.dacLevel > MAX_PHOTO_DAC)
                        {
                            // The range is inclusive, 0 to 1023. Text that does not parse also
                            // lands here, and the parse is culture-sensitive. In that case
                            // dacLevel is 0.
                            string msg = String.Format(Strings.T_Set_the_Photo_DAC_between_x_and_y_then_click_Set, MIN_PHOTO_DAC, MAX_PHOTO_DAC);
                            MessageBox.Show(msg, Strings.T_Env_DustTrak_Checkout);
                            // Since stateCounter is 0 here, END runs on the next tick and restores
                            // the cursor and controls.
                            this.state = LASER_TEST_STATE.END;
                            break;
                        }
                        else
                        {
                            this.state = LASER_TEST_STATE.READ_LASER_ON;
                            // The next state is set before the laser command, so a failed SetLaser
                            // can override it with END. END then still waits the 3 ticks just set.
                            this.stateCounter = STATE_DELAY;
                        }

                        // send the command to the instrument to turn the laser on
                        if (!this.SetLaser(true))
                        {
                            this.state = LASER_TEST_STATE.END;
                        }

                        break;

                    case LASER_TEST_STATE.READ_LASER_ON:
                        // send the command to the instrument to read the ADC
                        if (!mainWindow.dataProvider.ReadADC())
                        {
                            // error encountered
                            MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                            this.state = LASER_TEST_STATE.END;
                            break;
                        }

                        // record the ADC entry in the GUI
                        this.ADC9Value.Text = mainWindow.dataProvider.Adc.gain1000;
                        // This laser-on reading is kept as a string and later passed to
                        // WriteLaserZero.
                        this.dacOn = mainWindow.dataProvider.Adc.gain1000;

                        // indicate the state change and counter
                        this.state = LASER_TEST_STATE.READ_LASER_OFF;
                        this.stateCounter = STATE_DELAY;

                        // send the command to the instrument to turn the laser off
                        if (!this.SetLaser(false))
                        {
                            // error encountered
                            this.state = LASER_TEST_STATE.END;
                        }
                        
                        break;

                    case LASER_TEST_STATE.READ_LASER_OFF:
                        // send the command to the instrument to read the ADC
                        if (!mainWindow.dataProvider.ReadADC())
                        {
                            // error encountered
                            MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                            this.state = LASER_TEST_STATE.END;
                            break;
                        }

                        // record the ADC entry in the GUI
                        this.ADC9Value.Text = mainWindow.dataProvider.Adc.gain1000;
                        // This laser-off reading pairs with dacOn. On the second pass both are
                        // replaced by readings taken after the first update.
                        this.dacOff = mainWindow.dataProvider.Adc.gain1000;

                        // indicate the state change and counter
                        this.state = LASER_TEST_STATE.SEND_LASER_ZERO;
                        // No delay is set, so the zero command goes out on the next tick.
                        this.stateCounter = 0;
                        
                        break;

                    // dacLevel.ToString() formats with the current culture before being sent.
                    case LASER_TEST_STATE.SEND_LASER_ZERO:
                        // send the command based on the old DAC settings to make sure there are not erroneous readings when system is running
                        if (!mainWindow.dataProvider.WriteLaserZero(this.dacOn, this.dacOff, this.dacLevel.ToString()))
                        {
                            // error encountered
                            MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                            this.state = LASER_TEST_STATE.END;
                            break;
                        }

                        // indicate the state change and counter
                        this.state = LASER_TEST_STATE.SEND_UPDATE;
                        this.stateCounter = STATE_DELAY;
                        
                        break;

                    case LASER_TEST_STATE.SEND_UPDATE:
                        // send the command to the instrument to update the DAC settings for the laser test
                        if (!mainWindow.dataProvider.SendUpdate())
                        {
                            // error encountered
                            MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                            this.state = LASER_TEST_STATE.END;
                            break;
                        }

                        // indicate the state change and counter
                        this.state = LASER_TEST_STATE.READ_ADC9;
                        this.stateCounter = 0;
                        
                        break;

                    case LASER_TEST_STATE.READ_ADC9:
                        // send the command to the instrument to read the ADC
                        if (!mainWindow.dataProvider.ReadADC())
                        {
                            // error encountered
                            MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                            this.state = LASER_TEST_STATE.END;
                            break;
                        }

                        // record the ADC entry in the GUI
                        this.ADC9Value.Text = mainWindow.dataProvider.Adc.gain1000;

                        // The on/off/zero/update cycle runs twice. Pass 0 repeats it, and pass 1
                        // finishes the test.
                        if (this.statePass == 0)        // test state => do on for fields
                        {
                            // increment the state pass
                            this.statePass += 1;

                            this.state = LASER_TEST_STATE.READ_LASER_ON;
                            this.stateCounter = STATE_DELAY;

                            // send the command to the instrument to turn the laser on
                            if (!this.SetLaser(true))
                            {
                                this.state = LASER_TEST_STATE.END;
                            }
                        }
                        else                            // state = live, do off
                        {
                            // reenable controls during test
                            this.EnableControls(true);

                            // END still runs next, because the wait cursor is cleared only there.
                            this.state = LASER_TEST_STATE.END;
                        }

                        break;

                    // Every failure path and the normal finish route through END. This is the only
                    // place the wait cursor override is removed.
                    case LASER_TEST_STATE.END:
                        // change cursor back to default
                        Mouse.OverrideCursor = null;

                        // enable controls after test
                        this.EnableControls(true);

                        this.state = LASER_TEST_STATE.IDLE;
                        break;
                }
            }                    

            return interfaceChanged;
        } // end DoTasks()

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler for Laser Control button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void LaserControlButton_Click(object sender, RoutedEventArgs e)
        {
            // A failed SetLaser shows its own message and leaves laserOn and the button caption
            // unchanged.
            if (!this.laserOn) // on or off?
            {
                // turn on
                if (this.SetLaser(true))
                {
                    return;
                }
            }
            else
            {
                // turn off
                this.SetLaser(false);
            }
        } // end LaserControlButton_Click()

        /// <summary>
        /// Event handler for Read Values button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void ReadValuesButton_Click(object sender, RoutedEventArgs e)
        {
            // read values from the instrument
            this.ReadValues();
        } // end ReadValuesButton_Click()

        /// <summary>
        /// Event handler for Set Photo button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void SetPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // The test starts on the next tick where stateCounter is 0. The Set button stays
            // disabled while a test runs, so a running test is not restarted from here.
            this.state = LASER_TEST_STATE.INIT;
        } // end SetPhotoButton_Click()

        #endregion

        /// <summary>
        /// Reads state of the laser and photometric offset value.
        /// </summary>
        private void ReadValues()
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // read the ADC; a failed read shows its error and leaves the fields as they were
            if (!mainWindow.dataProvider.ReadADC())
            {
                MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                return;
            }
            this.ADC9Value.Text = mainWindow.dataProvider.Adc.gain1000;

            // read the DAC
            if (!mainWindow.dataProvider.ReadDAC())
            {
                MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                return;
            }
            // The photometric offset from the DAC read becomes the starting value for the next
            // Set.
            this.PhotoSetting.Text = mainWindow.dataProvider.Dac.photometericOffset;
        } // end ReadValues()

        /// <summary>
        /// Enables or disables the laser.
        /// </summary>
        /// <param name="enable">Indicates if the laser should be enabled (True) or disabled (False).</param>
        /// <returns>Returns true on success, false otherwise.</returns>
        private bool SetLaser(bool enable)
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            bool success = false;

            // send the command to the instrument to enable/disable the laser
            if (mainWindow.dataProvider.SetLaser(enable))
            {
                if (enable) // edit the mimic based on the command sent
                {
                    this.LaserControlButton.Content = Strings.T_Laser_is_on;
                }
                else
                {
                    this.LaserControlButton.Content = Strings.T_Laser_is_off;
                }

                // laserOn and the caption change only after the instrument accepts the command, so
                // they track the last confirmed state.
                this.laserOn = enable;
                success = true;
            }
            else
            {
                // error encountered
                MessageBox.Show(mainWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
            }

            return success;
        } // end SetLaser()

        /// <summary>
        /// Sets the enabled state for various controls.
        /// </summary>
        /// <param name="enabled">Indicates if the controls should be enabled or disabled.</param>
        private void EnableControls(bool enabled)
        {
            // Disables user input during the offset test so a click cannot change the laser or the
            // DAC text mid-sequence.
            this.PhotoSetting.IsEnabled = enabled;
            this.SetPhotoButton.IsEnabled = enabled;
            this.LaserControlButton.IsEnabled = enabled;
            this.ReadValuesButton.IsEnabled = enabled;
        } // end EnableControls()
    } // End InstrumentLaser class
} // End Environmental_DustTrak_Checkout namespace
