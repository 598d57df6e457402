using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.ZWave.Controller;
using SELNERIO.ZWave.BusinessObjects;

using WCF_Device = SELNERIO.HA.DeviceController.Common;
using WCF_Enum = SELNERIO.InControl.Gui.HaProxy;
using Microsoft.Win32;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui.Main {
    /// <summary>
    /// Interaction logic for ManufacturerInfo.xaml
    /// </summary>
    public partial class ManufacturerInfo : Window {
        public Guid deviceId { get; set; }
        WebServiceProxy proxy;

        /// <summary>
        /// Handlers are attached here, before Loaded sends the request, so the reply is not missed.
        /// </summary>
        public ManufacturerInfo() {
            InitializeComponent();
            proxy = WebServiceProxy.getHaServiceProxy();
            proxy.onManufacturerInfoReceived += proxy_onManufacturerInfoReceived;
            proxy.onStatusUpdate += proxy_onStatusUpdate;
            this.Loaded += new RoutedEventHandler(ManufacturerInfo_Loaded);
            Closing += new System.ComponentModel.CancelEventHandler(ManufacturerInfo_Closing);
        }

        void proxy_onStatusUpdate(Guid? statusDeviceId, string message, double percent, bool showPercent, bool showStatus)
        {
            // Status updates arrive for every device; only those for this dialog's device are
            // shown. A null id never matches.
            if (deviceId == statusDeviceId) {
                // BeginInvoke queues the update without blocking the thread that raised it.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    // The percent is rounded with no decimals: 42.6 and "Uploading" give "(43%)
                    // Uploading".
                    lblFirmwareStatus.Content = String.Format("({1:N0}%) {0}", message, percent);
                    // The spinner is hidden once the update no longer reports a percentage.
                    if (!showPercent) {
                        pbPleaseWait.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }));
            }
        }

        void ManufacturerInfo_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            proxy.onManufacturerInfoReceived -= proxy_onManufacturerInfoReceived;
        }

        void proxy_onManufacturerInfoReceived(WCF_Device.ManufacturerInfo info) {
            this.Dispatcher.Invoke(new Action(() => {
                spLoading.Visibility = System.Windows.Visibility.Collapsed;
                this.DataContext = info;
                // An OTA update needs both a firmware id and a checksum; with either missing, or
                // no info at all, browsing is disabled.
                if (info == null || String.IsNullOrEmpty(info.firmwareId) || String.IsNullOrEmpty(info.firmewareChecksumString)) {
                    btnBrowse.IsEnabled = false;
                    lblFirmwareStatus.Content = "Firmware OTA update not supported.";
                }
            }));
        }

        void ManufacturerInfo_Loaded(object sender, RoutedEventArgs e) {
            spLoading.Visibility = System.Windows.Visibility.Visible;
            WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
            proxy.requestManufacturerInfo(deviceId);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void btn_DeviceLibraryClick(object sender, RoutedEventArgs e) {
            WCF_Device.ManufacturerInfo info = this.DataContext as WCF_Device.ManufacturerInfo;
            if (info != null) {
                int manufacturerId, productId;
                // Ids arrive as spaced hex, so "01 0F" becomes "010F", which is 271. If parsing
                // fails the value stays 0.
                int.TryParse(info.manufacturerId.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out manufacturerId);
                int.TryParse(info.productId.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out productId);
                String portalUrl = "http://www.deviceportal.example";
                // The product type is passed as text with its spaces removed, not converted to a
                // number.
                Util.launchBrowser(String.Format("{3}/deviceLibrary/viewById?manufacturerId={0}&productId={1}&productType={2}", manufacturerId, productId, info.productType.Replace(" ", ""), portalUrl));
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e) {
            bool? okResult = false;
            okResult = true;
            OpenFileDialog dlg = new OpenFileDialog();
            bool? result = dlg.ShowDialog();
            // Only a confirmed file choice gives true; Cancel or closing the file dialog starts
            // nothing.
            if (result != null && result == true && result == okResult) {
                string path = dlg.FileName;
                WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
                proxy.updateFirmware(deviceId, path);
                lblFirmwareStatus.Content = "Uploading...";
                // Hiding the button prevents a second upload from being started while this one
                // runs.
                btnBrowse.Visibility = System.Windows.Visibility.Collapsed;
                pbPleaseWait.Visibility = System.Windows.Visibility.Visible;
            }
        }


    }
}
