namespace Environmental_DustTrak_Checkout
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InstrumentDiagnostics.xaml
    /// </summary>
    public partial class InstrumentDiagnostics : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentDiagnostics" /> class.
        /// </summary>
        public InstrumentDiagnostics()
        {
            this.InitializeComponent();
        } // end InstrumentDiagnostics()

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
            bool interfaceChanged = false;

            // Nothing here updates per tick, so this always returns false.
            return interfaceChanged;
        } // end DoTasks()

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler for Send Command button click event.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Data for the event.</param>
        private void SendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            // The command text is passed on exactly as typed, including an empty string.
            string command = Command.Text;
            string response = "";
            // The out value is shown whether or not the call succeeds. On failure the box shows
            // whatever the provider assigned to it.
            mainWindow.dataProvider.GetResponse(command, out response);
            Response.Text = response;
        } // end SendCommandButton_Click()

        #endregion
    } // end class InstrumentDiagnostics
} // end namespace Environmental_DustTrak_Checkout
