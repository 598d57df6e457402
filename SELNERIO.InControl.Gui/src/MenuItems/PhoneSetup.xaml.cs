/*
 * Shows the address and port a phone should use to reach this machine's server, and stores whether
 * the dialog should appear again. On load it reads the bind settings from DBSettings and shows the
 * first active IPv4 address when the server binds to localhost. When there are several addresses
 * it lists them all. The button writes the checkbox back to DBSettings and closes.
 */
using SELNERIO.ZWave.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.MenuItems
{
    public partial class PhoneSetup : Window
    {
        public PhoneSetup()
        {
            InitializeComponent();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://www.forum.example/forums/index.php?p=/discussion/2/accessing-my-zwave-devices-from-the-3g-network/p1");
        }

        /// <summary>
        /// Collects IPv4 unicast addresses from interfaces that are up, not loopback or tunnel, and
        /// not receive-only, in the order the system enumerates them. Returns an empty list when
        /// none qualify.
        /// </summary>
        private static List<string> getWindowsIPAddresses()
        {
            List<string> ipAddrList = new List<string>();
            foreach (System.Net.NetworkInformation.NetworkInterface item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && item.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel && !item.IsReceiveOnly && item.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            ipAddrList.Add(ip.Address.ToString());
                        }
                    }
                }
            }

            return ipAddrList;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The checkbox means "don't show", so it holds the inverse of the stored setting.
            chkDontShow.IsChecked = !DBSettings.showSetupDialog;

            this.txtPort.Text = DBSettings.serverBindPort.ToString();

            var ipAddrList = getWindowsIPAddresses();
            //Get all local ip address and show them here
            this.txtIpAddress.Text = DBSettings.serverBindAddress.ToLower() == "localhost" ? (ipAddrList.Count > 0 ? ipAddrList[0] : "No ip found!") : DBSettings.serverBindAddress;
            // The extra list repeats every address, including the one already shown above, and
            // stays empty with zero or one address.
            this.txtMoreIp.Text = ipAddrList.Count > 1 ? 
                "You have more than 1 IP address. If the above doesn't work, try the following (1 at a time):" + String.Join(", ", ipAddrList) : "";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicitly unchecked box stores true. A checked box gives false, and an
            // indeterminate null state also gives false, because !null is null and null == true is
            // false.
            DBSettings.showSetupDialog = !chkDontShow.IsChecked == true ? true : false;
            this.Close();
        }
    }
}
