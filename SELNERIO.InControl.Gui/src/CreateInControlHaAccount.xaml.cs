/*
 * Registration dialog whose name, email and code are properties of the window itself, set as its
 * own DataContext, while the passwords are read straight from the password boxes. OK registers the
 * account and stores the credentials in the settings. It then activates the software with the
 * returned registration code and applies the license signature before closing with a true
 * DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for CreateInControlHaAccount.xaml
    /// </summary>
    public partial class CreateInControlHaAccount : Window
    {

        public string fullName { get; set; }
        public string email { get; set; }
        public string registrationCode { get; set; }
        

        public CreateInControlHaAccount()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CreateInControlHaAccount_Loaded);
        }

        void CreateInControlHaAccount_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the window its own binding source, so bindings in it resolve against fullName,
            // email and registrationCode.
            this.DataContext = this;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            InControlHaRegistrationResult result = InControlHaComWebClient.registerAccount(email, txtPassword.Password, txtConfirmPassword.Password, fullName, registrationCode);
            // A null result keeps the dialog open with nothing shown, so the user can change the
            // input and click OK again.
            if (result != null)
            {
                DBSettings.cloudUserName = email;
                DBSettings.cloudPassword = txtPassword.Password;
                InControlHaComWebClient client = new InControlHaComWebClient(DBSettings.cloudUserName, DBSettings.cloudPassword);
                Guid g;
                Guid.TryParse(result.registrationCode, out g);
                SELNERIO.Common.LicenseSignature accountSignature = client.activateSoftware(email, g);
                SELNERIO.InControl.Gui.Activate.applyLicenseSignature(accountSignature, this.Dispatcher, false);
                
                DialogResult = true;
                this.Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

    }
}
