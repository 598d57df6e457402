/*
 * Code-behind for the plugin's setup window: one button closes the dialog, and the other opens a
 * store page in the default browser. If the launch fails, a message box shows the page address
 * instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.HA.DeviceController.Common.Gui;
using System.Diagnostics;

namespace EnhancedSecurity
{
    public partial class EnhancedSecuritySetup : PluginGuiWindow
    {
        public EnhancedSecuritySetup()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();        
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            launchBrowser("http://store.example/multi-user-security");
        }
        private void launchBrowser(String url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch
            {
                // The bare catch swallows any failure from Process.Start, so the user gets the
                // address to open by hand.
                MessageBox.Show("There was a problem starting your web browser. Please visit " + url );
            }
        }

    }
}
