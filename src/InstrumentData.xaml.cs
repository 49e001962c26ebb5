/*
 * Hosts the live-readings page: it reads DustTrak measurements, averages them over a configurable
 * number of readings and shows the averages along with four status lights. The Start/Stop button
 * first puts the instrument in survey log mode, then starts measuring. DoTasks is called
 * repeatedly by its caller; each call reads one measurement into dataValues and then reads the
 * device status. When dataCounter reaches averageValue, the five averaged values are displayed and
 * the buffer starts over. All device access goes through the dataProvider of the hosting
 * MainWindow, so the control must be inside that window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Threading;
using Environmental_DustTrak_Checkout.Resources;
using Environmental_DustTrak_Checkout.Controls;
using Environmental_DustTrak_Checkout.Services;

namespace Environmental_DustTrak_Checkout
{
    /// <summary>
    /// Interaction logic for InstrumentData.xaml
    /// </summary>
    public partial class InstrumentData : UserControl
    {
        /// <summary>
        /// Number of readings averaged per displayed value; it is also the length of dataValues and
        /// the point at which dataCounter wraps.
        /// </summary>
        private int averageValue = 1;
        /// <summary>
        /// One reading of the five mass channels, converted to float from the provider's
        /// measurement.
        /// </summary>
        struct MEASUREMENT_VALUE
        {
            public float pm1;
            public float pm2_5;
            public float pm4;
            public float pm10;
            public float total;
        }
        /// <summary>
        /// Filled in order from index 0 up to averageValue - 1; it is reallocated whenever
        /// averageValue may have changed.
        /// </summary>
        MEASUREMENT_VALUE[] dataValues = new MEASUREMENT_VALUE[1];

        public InstrumentData()
        {
            InitializeComponent();

            // The setting is stored as text, so a missing or non-numeric value falls back to 1,
            // which displays every reading unaveraged.
            try
            {
                AveragingValue.Text = Environmental_DustTrak_Checkout.Properties.Settings.Default.DataAverageReadings;
                averageValue = Convert.ToInt32(AveragingValue.Text);
            }
            catch (Exception)
            {
                AveragingValue.Text = "1";
                averageValue = 1;
            }
        }

        public void Initialize()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);

            // read current value of log mode
            main.dataProvider.ReadCurrentLogMode();
            CurRunModeValue.Text = main.dataProvider.CurrentLogMode.ToString();

            // Reallocates to the current averageValue and drops any partly collected average.
            dataValues = new MEASUREMENT_VALUE[averageValue];
            dataCounter = 0;
        }

        public void Selected()
        {
        }

        public void Deselected()
        {
            // The measurement is stopped when the page is left, so the instrument does not keep
            // measuring with no page reading it.
            if (running)
            {
                Stop();
            }
        }

        /// <summary>
        /// Toggled only by Start and Stop; the button click and Deselected use it to decide what to
        /// do.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Index of the next slot in dataValues and the count of readings collected toward the
        /// current average.
        /// </summary>
        private int dataCounter = 0;

        public bool DoTasks()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);
            bool result = false;

            // A failed read shows the provider's error and skips the status read, so DoTasks
            // returns false.
            if (main.dataProvider.ReadMeasurement())
            {
                try
                {
                    // A conversion failure here lands in the catch below; result is still set
                    // true, so the status lights are still refreshed.
                    dataValues[dataCounter].pm1 = Convert.ToSingle(main.dataProvider.Measurement.pm1);
                    dataValues[dataCounter].pm2_5 = Convert.ToSingle(main.dataProvider.Measurement.pm2_5);
                    dataValues[dataCounter].pm4 = Convert.ToSingle(main.dataProvider.Measurement.pm4);
                    dataValues[dataCounter].pm10 = Convert.ToSingle(main.dataProvider.Measurement.pm10);
                    dataValues[dataCounter].total = Convert.ToSingle(main.dataProvider.Measurement.total);
                    dataCounter++;

                    // For example, with averageValue 3 and pm1 readings 1.0, 2.0 and 3.0, the
                    // third call sums to 6.0 and shows 2.000.
                    if (dataCounter >= averageValue)
                    {
                        float pm1_total = 0;
                        float pm2_5_total = 0;
                        float pm4_total = 0;
                        float pm10_total = 0;
                        float total_total = 0;
                        // Held as a float so the divisions below are floating-point rather than
                        // integer division.
                        float samples = averageValue;
                        float value = 0;
                        // Reset before summing, so the next call writes to index 0 and the next
                        // average uses only new readings.
                        dataCounter = 0;

                        for (int i = 0; i < averageValue; i++)
                        {
                            pm1_total += dataValues[i].pm1;
                            pm2_5_total += dataValues[i].pm2_5;
                            pm4_total += dataValues[i].pm4;
                            pm10_total += dataValues[i].pm10;
                            total_total += dataValues[i].total;
                        }

                        value = pm1_total / samples;
                        // Three fixed decimals, so 2 is shown as "2.000".
                        PM1Value.Text = value.ToString("0.000");

                        value = pm2_5_total / samples;
                        PM2_5Value.Text = value.ToString("0.000");

                        value = pm4_total / samples;
                        PM4Value.Text = value.ToString("0.000");

                        value = pm10_total / samples;
                        PM10Value.Text = value.ToString("0.000");

                        value = total_total / samples;
                        TotalValue.Text = value.ToString("0.000");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Strings.T_Env_DustTrak_Checkout);
                }

                result = true;
            }
            else
            {
                MessageBox.Show(main.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
            }

            // Device status is read only after a successful measurement read.
            if (result)
            {
                result = false;

                if (main.dataProvider.ReadDeviceStatus())
                {
                    // Only the exact string "1" lights BAD; any other value, empty included, shows
                    // GOOD.
                    if (main.dataProvider.Messages.systemError == "1")
                        SystemStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.BAD;
                    else
                        SystemStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.GOOD;

                    if (main.dataProvider.Messages.flowBlocked == "1")
                        FlowStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.BAD;
                    else
                        FlowStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.GOOD;

                    if (main.dataProvider.Messages.laserError == "1")
                        LaserStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.BAD;
                    else
                        LaserStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.GOOD;

                    if (main.dataProvider.Messages.filterConcentrationError == "1")
                        FilterStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.BAD;
                    else
                        FilterStatus.IndicatorType = IndicatorLightWithText.INDICATOR_TYPE.GOOD;

                    result = true;
                }
                else
                {
                    MessageBox.Show(main.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }
            }

            // True only when both the measurement read and the status read succeeded.
            return result;
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            if (running == false)
                this.Start();
            else
                this.Stop();
        }

        /// <summary>
        /// Makes sure the instrument is in survey log mode before measuring, switching and
        /// re-checking the mode if needed.
        /// </summary>
        private void Start()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);

            // stop anything that was running and give DT time to close files
            main.dataProvider.StopMeasurement();
            Thread.Sleep(200);

            // read current value of log mode
            main.dataProvider.ReadCurrentLogMode();
            CurRunModeValue.Text = main.dataProvider.CurrentLogMode.ToString();

            // if not survey mode, turn survey mode on. Restart DT so we are in survey mode
            if (main.dataProvider.CurrentLogMode != LOG_MODE_TYPE.SURVEY)
            {
                // Short pause between reading the mode and writing it.
                Thread.Sleep(100);

                // The new mode is saved with SendUpdate only if the write itself succeeded.
                if (main.dataProvider.WriteCurrentLogMode(LOG_MODE_TYPE.SURVEY) == false)
                {
                    MessageBox.Show(main.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }
                else
                {
                    // save values
                    if (main.dataProvider.SendUpdate() == false)
                    {
                        MessageBox.Show(main.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                    }
                }

                // Waits before reading the mode back, so the check below sees the value after the
                // change.
                Thread.Sleep(500);

                // ensure mode changed
                main.dataProvider.ReadCurrentLogMode();
                CurRunModeValue.Text = main.dataProvider.CurrentLogMode.ToString();
                Thread.Sleep(100);
            }

            // If survey mode still is not confirmed, nothing starts and running stays false; no
            // message is shown for that case.
            if (main.dataProvider.CurrentLogMode == LOG_MODE_TYPE.SURVEY)
            {
                if (main.dataProvider.StartMeasurement())
                {
                    // update button text
                    StartButton.Content = FindResource("Stop");

                    // DT final or advanced?
                    if (main.dataProvider.DTType == DUSTTRAK_TYPE.ADV)
                    {
                        // Advanced units show all four size channels; other types leave only the
                        // total enabled.
                        PM1.IsEnabled = true;
                        PM1Value.IsEnabled = true;
                        PM2_5.IsEnabled = true;
                        PM2_5Value.IsEnabled = true;
                        PM4.IsEnabled = true;
                        PM4Value.IsEnabled = true;
                        PM10.IsEnabled = true;
                        PM10Value.IsEnabled = true;
                    }
                    else
                    {
                        PM1.IsEnabled = false;
                        PM1Value.IsEnabled = false;
                        PM2_5.IsEnabled = false;
                        PM2_5Value.IsEnabled = false;
                        PM4.IsEnabled = false;
                        PM4Value.IsEnabled = false;
                        PM10.IsEnabled = false;
                        PM10Value.IsEnabled = false;
                    }

                    // Averaging is locked while running, so the buffer size cannot change partway
                    // through an average.
                    EnableControls(false);
                    running = true;
                    // Readings left over from an earlier run are discarded.
                    dataCounter = 0;
                }
                else
                {
                    MessageBox.Show(main.dataProvider.LastError, Strings.T_Env_DustTrak_Checkout);
                }
            }
        }

        private void Stop()
        {
            MainWindow main = (MainWindow)Window.GetWindow(this);
            main.dataProvider.StopMeasurement();
            StartButton.Content = FindResource("Start");
            EnableControls(true);
            running = false;
        }

        private void SetAveraging_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric text throws and is handled in the catch below, which restores the
                // previous value.
                int average = Convert.ToInt32(AveragingValue.Text);
                // Allowed range is 1 to 86400 readings.
                if (average > 0 && average <= 86400)
                {
                    averageValue = average;
                    // The text box contents are saved as given, and the constructor reads them
                    // back on the next start.
                    Environmental_DustTrak_Checkout.Properties.Settings.Default.DataAverageReadings = AveragingValue.Text;
                    Environmental_DustTrak_Checkout.Properties.Settings.Default.Save();
                    // Resized to the new count, and collection restarts from the first slot.
                    dataValues = new MEASUREMENT_VALUE[averageValue];
                    dataCounter = 0;
                }
                else
                {
                    MessageBox.Show(Strings.T_Invalid_input, Strings.T_Env_DustTrak_Checkout);
                    // Restores the text box to the value still in effect.
                    AveragingValue.Text = averageValue.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Strings.T_Env_DustTrak_Checkout);
                AveragingValue.Text = averageValue.ToString();
            }
        }

        private void EnableControls(bool enabled)
        {
            SetAveraging.IsEnabled = enabled;
        }
    }
}
