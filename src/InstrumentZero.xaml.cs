/*
 * Runs the instrument's auto-zero from a page with a progress bar. Clicking Start Zero only sets
 * the state to INIT. The caller's repeated DoTasks calls then move through INIT (start zeroing),
 * READ_ZERO (track progress and check device state) and END (show the new offset and unlock the
 * button), then back to IDLE. Stop, called when the page is left mid-run, resets to IDLE and
 * clears the wait cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using System.Threading;
using Environmental_DustTrak_Checkout.Resources;
using Environmental_DustTrak_Checkout.Services;

namespace Environmental_DustTrak_Checkout
{
    /// <summary>
    /// Interaction logic for InstrumentZero.xaml
    /// </summary>
    public partial class InstrumentZero : UserControl
    {
        public InstrumentZero()
        {
            InitializeComponent();
            // Placeholder range until the device reports its real counts during READ_ZERO.
            ZeroProgressBar.Maximum = 60;
            ZeroProgressBar.Value = 1;
        }

        public void Initialize()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);
            InstructionText.Text = Strings.T_Attach_the_Zero_filter_the_click_the_Start_Zero_button_below;
            
            if (main.dataProvider.ReadZeroInfo())
            {
                CurrentZeroValue.Text = main.dataProvider.ZeroInfo.zeroOffset;
                NewZeroValue.Text = "----";
            }
        }

        public void Selected()
        {
        }

        public void Deselected()
        {
            if (running)
            {
                Stop();
            }
        }

        /// <summary>
        /// No zeroing happens here; the next DoTasks call picks up the INIT state.
        /// </summary>
        private void StartZeroButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);

            if (main.dataProvider.ReadZeroInfo())
            {
                CurrentZeroValue.Text = main.dataProvider.ZeroInfo.zeroOffset;
                NewZeroValue.Text = "----";
            }
            
            state = ZERO_TEST_STATE.INIT;
        }

        private void Stop()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);
            main.dataProvider.StopMeasurement();
            EnableControls(true);
            state = ZERO_TEST_STATE.IDLE;
            running = false;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Advanced by DoTasks, one step per call.
        /// </summary>
        private ZERO_TEST_STATE state = ZERO_TEST_STATE.IDLE;
        private bool running = false;

        /// <summary>
        /// result is never set to true in any state, so this returns false every time.
        /// </summary>
        public bool DoTasks()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);
            bool result = false;

            switch (state)
            {
                case ZERO_TEST_STATE.INIT:
                    // The wait cursor stays on until END or Stop sets it back to null, including
                    // when StartZero fails.
                    Mouse.OverrideCursor = Cursors.Wait;
                    main.dataProvider.StopMeasurement();
                    Thread.Sleep(200);
                    
                    if (main.dataProvider.StartZero())
                    {
                        state = ZERO_TEST_STATE.READ_ZERO;
                        running = true;
                        ZeroProgressBar.Maximum = 60;
                        ZeroProgressBar.Value = 1;
                        EnableControls(false);
                    }
                    else
                    {
                        state = ZERO_TEST_STATE.END;
                    }
                    break;

                case ZERO_TEST_STATE.READ_ZERO:
					if (main.dataProvider.ReadZeroProgress())
					{
						// For example, currentCount 30 and maxCount 60 show the bar half full.
						int curr = System.Convert.ToInt32(main.dataProvider.ZeroProgress.currentCount);
						int max = System.Convert.ToInt32(main.dataProvider.ZeroProgress.maxCount);
						ZeroProgressBar.Maximum = max;
						ZeroProgressBar.Value = curr;

						// Zeroing is done when the count reaches the maximum.
						if (curr == max)
						{
							state = ZERO_TEST_STATE.END;
						}
						else
						{
							STATE st = STATE.STATE_UNSET;
							// If the state cannot be read, nothing changes and the next call polls
							// progress again.
							bool bOk = main.dataProvider.ReadState(ref st);

							if (bOk && st != STATE.STATE_ZERO && st != STATE.STATE_ZEROING)
							{
								System.Windows.MessageBox.Show(Strings.T_Error_completing_the_Auto_Zero_function, Strings.T_Env_DustTrak_Checkout);
								main.dataProvider.StopMeasurement();
								state = ZERO_TEST_STATE.END;
							}
						}
					}
					else
					{
						// A failed progress read ends the run, and END then shows whatever offset
						// the device reports.
						state = ZERO_TEST_STATE.END;
					}
                    break;

                case ZERO_TEST_STATE.END:
                    // The offset read here is shown as the new value next to the one read before
                    // the start.
                    if (main.dataProvider.ReadZeroInfo())
                    {
                        NewZeroValue.Text = main.dataProvider.ZeroInfo.zeroOffset;
                    }
                    
                    EnableControls(true);
                    state = ZERO_TEST_STATE.IDLE;
                    running = false;
                    Mouse.OverrideCursor = null;
                    break;

                case ZERO_TEST_STATE.IDLE:
                    break;
            }

            return result;
        }

        private void EnableControls(bool enabled)
        {
            StartZeroButton.IsEnabled = enabled;
        }
    }
}
