/*
 * Lets the user adjust and save a flow calibration value on the connected instrument through the
 * host MainWindow's dataProvider. Selected reads the value into the text box and records it as the
 * restore point. Start stops any measurement, rewrites that restore point and begins flow
 * calibration, enabling the step buttons, which write each new value to the instrument at once.
 * While running, each DoTasks call shows the measured volumetric flow. Deselected writes the
 * restore point back and stops, and only a successful save moves it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Environmental_DustTrak_Checkout.Resources;
using Environmental_DustTrak_Checkout.Services;

namespace Environmental_DustTrak_Checkout
{
    /// <summary>
    /// Interaction logic for InstrumentFlow.xaml
    /// </summary>
    public partial class InstrumentFlow : UserControl
    {
	/// <summary>
	/// True between a successful Start and a successful Stop; it picks which action the start
	/// button takes and whether DoTasks reads flow.
	/// </summary>
	private bool running;

        /// <summary>
        /// Stepping bounds and step size; the bound is checked before the step, so a value just
        /// below it can still be stepped once, e.g. 1.49 becomes 1.50.
        /// </summary>
        private const float FLOW_CAL_MIN = 0.5F;
        private const float FLOW_CAL_MAX = 1.5F;
        private const float FLOW_CAL_INCREMENT = 0.01F;

        /// <summary>
        /// Last value read from or saved to the instrument. It is written back when leaving the
        /// screen or starting a check; null until a value has been read.
        /// </summary>
        private string oldFlow;
	
	public InstrumentFlow()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            // A new connection may be another instrument, so an earlier one's value is not kept.
            oldFlow = null;
        }

        /// <summary>
        /// The handlers that reach the instrument cast the host window to MainWindow, so this
        /// control must sit inside one.
        /// </summary>
        public void Selected()
        {
            MainWindow oWindow = (MainWindow)Window.GetWindow(this);

            // On a failed read the earlier restore point, possibly null, is kept.
            if (oWindow.dataProvider.ReadFlowCal())
            {
		FlowValue.Text = oWindow.dataProvider.FlowCal;

                oldFlow = FlowValue.Text;
            }
            else
            {
                MessageBox.Show("Error reading flow calibration data.", "Flow");
            }
        }

        public void Deselected()
        {
            // The restore point is written while still running, before Stop; when nothing has been
            // read yet the write is skipped.
            SetFlowValue(oldFlow);

	    if (running)
            {
                Stop();
            }
	}

        /// <summary>
        /// Returns false only when running and the flow read fails; when stopped the reading shows
        /// dashes and the result is true.
        /// </summary>
        public bool DoTasks()
        {
            MainWindow oWindow = (MainWindow)Window.GetWindow(this);
            bool bRet = false;

            if (running)
            {
                //read flow data
                if (oWindow.dataProvider.ReadFlowEnv())
                {
                    ActualFlowValue.Text = oWindow.dataProvider.FlowEnv.volumetricFlow;
                    bRet = true;
                }
                else
                {
                    MessageBox.Show("Error reading flow data.", "Flow");
                    bRet = false;
                }
            }
            else
            {
                //not running, so clear flow information
                ActualFlowValue.Text = "---";
                bRet = true;
            }

            return bRet;
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            if (!running)
            {
	        Start();
            }
            else
            {
		Stop();
            }
        }
        
	private void Start()
        {
            MainWindow oWindow = (MainWindow)Window.GetWindow(this);

            // Blocks the UI thread for 200 ms between stopping measurement and writing the restore
            // value.
            oWindow.dataProvider.StopMeasurement();
            System.Threading.Thread.Sleep(200);

	    //set flow value
            SetFlowValue(oldFlow);

            // Steps made earlier are replaced by the restore value before flow calibration starts;
            // if StartFlowCal fails, running stays false and the controls keep their state.
            if (oWindow.dataProvider.StartFlowCal())
            {
                StartButton.Content = FindResource("Stop");

                this.EnableControls(true);

                running = true;
            }
            else
            {
                MessageBox.Show(oWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
            }
        }

        private void Stop()
        {
            MainWindow oWindow = (MainWindow)Window.GetWindow(this);

            // If the stop command fails, running, the button text and the controls are left as
            // they were, so the control still counts as running.
            if (oWindow.dataProvider.StopMeasurement())
            {
                StartButton.Content = FindResource("Start");

                this.EnableControls(false);

                running = false;
            }
            else
            {
                MessageBox.Show(oWindow.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
            }
        }

        private void IncrementFlow_Click(object sender, RoutedEventArgs e)
        {
            float flVal;
            if (!float.TryParse(FlowValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out flVal))
            {
                MessageBox.Show(Strings.T_Invalid_input, "Flow");
                return;
            }

            // At or above 1.50 the value is rewritten unchanged, so a typed 2.00 stays 2.00.
            if (flVal < FLOW_CAL_MAX)
            {
                flVal += FLOW_CAL_INCREMENT;
            }

            // Formatting to two places in the current culture, matching the parse, keeps float
            // error from piling up, since the next step parses the shown text again.
            SetFlowValue(flVal.ToString("0.00"));
        }

        private void DecrementFlow_Click(object sender, RoutedEventArgs e)
        {
            float flVal;
            if (!float.TryParse(FlowValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out flVal))
            {
                MessageBox.Show(Strings.T_Invalid_input, "Flow");
                return;
            }

            if (flVal > FLOW_CAL_MIN)
            {
                flVal -= FLOW_CAL_INCREMENT;
            }

            SetFlowValue(flVal.ToString("0.00"));
        }

        private void EnableControls(bool enabled)
        {
            this.Flow.IsEnabled = enabled;
            this.IncrementFlow.IsEnabled = enabled;
            this.DecrementFlow.IsEnabled = enabled;
        }

        private void SaveFlow_Click(object sender, RoutedEventArgs e)
	{
            MainWindow oWindow = (MainWindow)Window.GetWindow(this);

            // Waits for the idle state with at most 50 reads 200 ms apart, about 10 seconds;
            // SendUpdate is tried only once the state is idle.
            int iMaxTries = 50;
            STATE state = STATE.STATE_UNSET;

            // A failure here is only reported; the wait for idle still follows.
            Stop();

            do
            {
                System.Threading.Thread.Sleep(200);
                oWindow.dataProvider.ReadState(ref state);
            } while ((state != STATE.STATE_IDLE) && (--iMaxTries > 0));

	    if ((state == STATE.STATE_IDLE) && oWindow.dataProvider.SendUpdate())
	    {
                MessageBox.Show("Flow calibration value has been saved.", "Flow");

                // Only a successful save moves the restore point, to the value last written.
                oldFlow = oWindow.dataProvider.FlowCal;
	    }
	    else
	    {
                MessageBox.Show("Command failed.  Flow calibration value has not been saved.", "Flow");
            }
        }

        private void SetFlowValue(string value)
        {
            MainWindow oWindow = (MainWindow)Window.GetWindow(this);

            // Nothing is written before a value has been read from the instrument.
            if (value == null)
            {
                return;
            }

            FlowValue.Text = value;
            // The text box and the provider's value are updated before the write, so they keep the
            // new value even if WriteFlowCal fails.
            oWindow.dataProvider.FlowCal = value;

            if (!oWindow.dataProvider.WriteFlowCal())
            {
                MessageBox.Show("WriteFlowCal: " + oWindow.dataProvider.LastError, "Flow");
            }
        }
    }
}
