using System;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System.Collections.ObjectModel;

namespace SELNERIO.InControl.Gui.Rules.ConditionEdits
{
    /// <summary>
    /// A Rule Condition Edit Device Selection
    /// </summary>
    public partial class DeviceSelection : Window
    {
        private Guid _selectedDeviceId;
        /// <summary>
        /// Gets or sets the value of selected DeviceId
        /// </summary>
        public Guid selectedDeviceId
        {
            get { return _selectedDeviceId; }
            set { _selectedDeviceId = value; }
        }
        /// <summary>
        /// Determines the list that is shown to the user
        /// </summary>
        public ObservableCollection<HaProxyDevice> devices
        {
            get
            {
                // Always the shared device list of the proxy; setting this property does nothing.
                return WebServiceProxy.getHaServiceProxy().devices;
            }
            set
            {
                //do nothing
            }
        }
        /// <summary>
        /// Device selection window
        /// </summary>
        /// <param name="selectedDeviceId"></param>
        public DeviceSelection(Guid selectedDeviceId)
        {
            // Set before InitializeComponent so bindings built from XAML see the starting
            // selection.
            this.selectedDeviceId = selectedDeviceId;
            // The window binds to itself, so the chosen device is read from selectedDeviceId after
            // ShowDialog.
            this.DataContext = this;

            InitializeComponent();
        }
        /// <summary>
        /// Loading Event of the Device Selection Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// OK Event fires when the OK button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog already closes it, so Close
            // here has nothing more to do.
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Cancel Event fires when the Cancel button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
