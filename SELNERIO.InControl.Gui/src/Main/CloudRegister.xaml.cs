/*
 * Lets the user sign in to a cloud account. The login button copies the typed user name and
 * password into DBSettings, checks them with PhoneHome.authenticateCloudLogin, and closes the
 * window only on success. A link opens a separate account-creation dialog, and a successful result
 * there also closes this window. Every path that closes the window (login success, created
 * account, cancel) first sets DBSettings.showSetupDialog to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELNERIO.ZWave.BusinessObjects;
using System.Windows.Threading;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui.Main
{
    public partial class CloudRegister : Window
    {
        public string name { get; set; }
        public string email { get; set; }
        public string userName { get; set; }

        public string errorText { get; set; }
        public CloudRegister()
        {
            InitializeComponent();
            // The binding source is the window itself, so XAML bindings read and write these
            // properties directly.
            this.DataContext = this;

        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

            // The credentials are saved to DBSettings before the check, so they stay there even
            // when authentication fails or throws.
            SELNERIO.ZWave.BusinessObjects.DBSettings.cloudPassword = password.Password;
            SELNERIO.ZWave.BusinessObjects.DBSettings.cloudUserName = userName;
            try
            {
                if (!SELNERIO.InControl.Gui.PhoneHome.authenticateCloudLogin(SELNERIO.ZWave.BusinessObjects.DBSettings.cloudUserName, SELNERIO.ZWave.BusinessObjects.DBSettings.cloudPassword))
                {
                    MessageBox.Show("Your username or password is incorrect. ", "Invalid homecloud.example Account", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // Returning here keeps the window open so the user can try again.
                    return;
                }
                MessageBox.Show("You are now logged in with your homecloud.example account.", "Login Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                DBSettings.showSetupDialog = false;
                this.Close();
            }
            catch (Exception ex)
            {
                // A communication failure is logged and reported, and the window stays open.
                Logger.writeLog("Error with cloud authenticate.", ex);
                MessageBox.Show("We were unable to communicate with the server. Please verify that your firewall is not blocking the communication and try again. We have logged the details to logfile.txt.", "Invalid Account", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CreateInControlHaAccount cInControl = new CreateInControlHaAccount();
            cInControl.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            cInControl.Owner = this.Owner;
            bool? retVal = cInControl.ShowDialog();
            // Only an explicit true from the dialog counts; false or null leaves this window open.
            if (retVal != null && retVal == true)
            {
                DBSettings.showSetupDialog = false;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DBSettings.showSetupDialog = false;
            this.Close();
        }
    }
}
