/*
 * Main window that enables the instrument tabs with the connection state and forwards lifecycle
 * calls to the user control in the selected tab. Connected enables tabs, initializes each control
 * and starts a one-second timer; while connected, each tick runs DoTasks on the current tab's
 * control. A tab change calls Deselected on the old control and then Selected on the new one, and
 * closing deselects the current control. Indexes map to controls through fixed switch cases 0 to
 * 7, so reordering tabs means editing all three switches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Environmental_DustTrak_Checkout.Services;
using System.Windows.Threading;
using System.ComponentModel;
using Environmental_DustTrak_Checkout.Controls;

namespace Environmental_DustTrak_Checkout
{
	/// <summary>
	/// Main window
	/// </summary>
    public partial class MainWindow : Window
    {
        public EnvDustTrakDataSource dataProvider;
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        
        /// <summary>
        /// Set only by Connected; the tick and closing handlers do nothing while it is false.
        /// </summary>
        bool connected;
        /// <summary>
        /// Index of the tab whose control last got Selected; it starts at 0, so the first selection
        /// change calls Deselected on the info control.
        /// </summary>
        int currentTab;

		/// <summary>
		/// Constructor
		/// </summary>
        public MainWindow()
        {
			// Initialize the file
            InitializeComponent();

			// Setup the event handler
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // One-second period between DoTasks calls; the timer runs only between Connected(true)
            // and Connected(false).
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);

			// Create the window title
			Title = Application.ResourceAssembly.GetName().Name + "    " + Application.ResourceAssembly.GetName().Version;
        }
		/// <summary>
		/// Connected event handler
		/// </summary>
		/// <param name="enabled">Connected?</param>
		public void Connected(Boolean enabled)
		{
			connected = enabled;

			EnableTabs(enabled);

			if(enabled)
			{
				InstrumentInfoControl.Initialize();
				InstrumentDataControl.Initialize();
				InstrumentFlowControl.Initialize();
				InstrumentZeroControl.Initialize();
				InstrumentLaserControl.Initialize();

				InstrumentDiagnosticsControl.Initialize();

				IPAddressLabelControl.Initialize();
				IPAddressingControl.Initialize();
				// Started after every Initialize call, so the first tick cannot reach a control
				// that has not been initialized.
				dispatcherTimer.Start();
			}
			else
			{
				dispatcherTimer.Stop();
			}
		}

		/// <summary>
		/// Sets IsEnabled on the data, flow, zero, diagnostics and addressing tabs; the info and
		/// label tabs are not touched, and the laser tab changes only when FactorySite is set,
		/// otherwise keeping whatever state it had.
		/// </summary>
		private void EnableTabs(Boolean value)
		{
			InstrumentData.IsEnabled = value;
			InstrumentFlow.IsEnabled = value;
			InstrumentZero.IsEnabled = value;

			if(Properties.Settings.Default.FactorySite)
			{
				InstrumentLaser.IsEnabled = value;
			}

			InstrumentDiagnostics.IsEnabled = value;
			IPAddressing.IsEnabled = value;

		}



		/// <summary>
		/// Tab selection changed event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			switch(currentTab)
			{
				case 0: InstrumentInfoControl.Deselected(); break;
				case 1: InstrumentDataControl.Deselected(); break;
				case 2: InstrumentFlowControl.Deselected(); break;
				case 3: InstrumentZeroControl.Deselected(); break;
				case 4: InstrumentLaserControl.Deselected(); break;
				case 5: InstrumentDiagnosticsControl.Deselected(); break;
				case 6: IPAddressLabelControl.Deselected(); break;
				// When the handler runs with the index still 7, Deselected is skipped, though
				// Selected is still called again below.
				case 7:
					// Changing away from this control requires a disconnect and
					// reconnect, so saving is performed differently in this case.
					if (currentTab != MainTabControl.SelectedIndex)
					{
						IPAddressingControl.Deselected();
					}
					break;
			}

			// Example: moving from tab 2 to tab 5 calls InstrumentFlowControl.Deselected, stores
			// 5, then calls InstrumentDiagnosticsControl.Selected.
			currentTab = MainTabControl.SelectedIndex;

			switch(currentTab)
			{
				case 0: InstrumentInfoControl.Selected(); break;
				case 1: InstrumentDataControl.Selected(); break;
				case 2: InstrumentFlowControl.Selected(); break;
				case 3: InstrumentZeroControl.Selected(); break;
				case 4: InstrumentLaserControl.Selected(); break;
				case 5: InstrumentDiagnosticsControl.Selected(); break;
				case 6: IPAddressLabelControl.Selected(); break;
				case 7: IPAddressingControl.Selected(); break;
			}
		}

		/// <summary>
		/// Dispactch timer event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if(connected)
            {
				// Tab 7 has no case, so the addressing control gets no periodic work.
				switch(currentTab)
				{
					case 0: InstrumentInfoControl.DoTasks(); break;
					case 1: InstrumentDataControl.DoTasks(); break;
					case 2: InstrumentFlowControl.DoTasks(); break;
					case 3: InstrumentZeroControl.DoTasks(); break;
					case 4: InstrumentLaserControl.DoTasks(); break;
					case 5: InstrumentDiagnosticsControl.DoTasks();break;
					case 6: IPAddressLabelControl.DoTasks(); break;
				}
            }
        }

		/// <summary>
		/// Window closing event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if(connected)
			{
				// Unlike the selection handler, tab 7 is deselected here without any index check.
				switch(currentTab)
				{
					case 0: InstrumentInfoControl.Deselected(); break;
					case 1: InstrumentDataControl.Deselected(); break;
					case 2: InstrumentFlowControl.Deselected(); break;
					case 3: InstrumentZeroControl.Deselected(); break;
					case 4: InstrumentLaserControl.Deselected(); break;
					case 5: InstrumentDiagnosticsControl.Deselected(); break;
					case 6: IPAddressLabelControl.Deselected(); break;
					case 7: IPAddressingControl.Deselected(); break;
				}
			}
		}
	}
}
