/*
 * Implements a WPF window for activating a software license, either by entering an email and
 * registration code or by importing a license file. On open it reads the stored license and shows
 * trial days left or the licensed edition. When a code is entered, a background task asks the web
 * service for a signed license and passes it to applyLicenseSignature. That method checks the
 * signature and this build's version against the license, saves it when valid, and reports the
 * result through the given Dispatcher. All UI work from the background task is marshalled back
 * through that Dispatcher.
 */
using System;
using System.Reflection;
using System.Windows;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui
{
    public partial class Activate : Window
    {
        public Activate()
        {
            InitializeComponent();
            try
            {
                // Any exception while reading or formatting the stored license is swallowed, so
                // the window keeps its designer text instead of failing to open.
                License lic = License.readKey();
                if (lic != null)
                {
                    if (lic.productType == LicenseType.Trial)
                    {
                        // Days left are the expiry minus now. For example, 5.3 days renders as "5
                        // days" through the {0:0} format, and the plural "s" is added only from 2
                        // days up.
                        double trialDaysRemaining = new TimeSpan(lic.expireDate.Value.Ticks - DateTime.Now.Ticks).TotalDays;
                        txtInfo.Text = string.Format("This is a trial version of InControl. You have {0:0} day{1} remaining. To activate to your purchased version, please enter the registration code you received with your purchase.", trialDaysRemaining, (trialDaysRemaining >= 2 ? "s" : ""));
                    }
                    else if(lic.productType != LicenseType.RPiMCLog)
                    {
                        txtInfo.Text = string.Format("Congratulations! You are using the {0} Edition of InControl. You get free updates until {1}.", lic.productType, lic.maintExpireDate.ToShortDateString());
                        txtEmail.Text = lic.email;
                    }
                }
            }
            catch
            {
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Validation and activation happen in getLicense, which returns before the web call
            // completes.
            getLicense();
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor-ha.example/Buy/Products");

            }
            catch
            {
                MessageBox.Show("There was a problem starting your web browser. Please visit http://www.vendor-ha.example for upgrade information.");
            }
        }

        private void getLicense()
        {
            Guid regCode;
            string email = txtEmail.Text;
            regCode = new Guid();
            // The code must parse as a Guid. Otherwise nothing is sent and the user only gets the
            // invalid-code message.
            if (Guid.TryParse(txtRegCode.Text, out regCode))
            {
                // Hiding every button while the progress panel shows keeps a second activation
                // from starting while one is in flight.
                btnOk.Visibility = System.Windows.Visibility.Hidden;
                btnCancel.Visibility = System.Windows.Visibility.Hidden;
                btnImport.Visibility = System.Windows.Visibility.Hidden;
                btnUpgrade.Visibility = System.Windows.Visibility.Hidden;
                stActivationProgress.Visibility = System.Windows.Visibility.Visible;

                // The web call runs on a thread-pool task so the window stays responsive. Every
                // touch of controls from here on must go through this.Dispatcher.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        SELNERIO.Common.InControlHaComWebClient webClient = new SELNERIO.Common.InControlHaComWebClient(ZWave.BusinessObjects.DBSettings.cloudUserName, ZWave.BusinessObjects.DBSettings.cloudPassword);

                        SELNERIO.Common.LicenseSignature licSig = webClient.activateSoftware(email, regCode);

                        // Passing true makes applyLicenseSignature show its own success or failure
                        // dialogs on the UI thread.
                        applyLicenseSignature(licSig, this.Dispatcher, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Error activating license", ex);
                        this.Dispatcher.Invoke(new Action(() => { MessageBox.Show("There was a problem activating your license. If you continue to have problems, please email support@vendor-support.example for help.", "Activation Error", MessageBoxButton.OK, MessageBoxImage.Exclamation); }));
                    }
                    // Runs after success and after a caught error alike. It restores the buttons
                    // and hides progress on the UI thread, then closes the window.
                    this.Dispatcher.Invoke((Action)(() => { btnOk.Visibility = System.Windows.Visibility.Visible; btnCancel.Visibility = System.Windows.Visibility.Visible; stActivationProgress.Visibility = System.Windows.Visibility.Hidden; btnImport.Visibility = System.Windows.Visibility.Visible; btnUpgrade.Visibility = System.Windows.Visibility.Visible; Close(); }));
                });
            }
            else
            {
                MessageBox.Show("The registration code you entered is invalid. Please double-check your code and try again. \r\n\r\nIf you feel this is a mistake, please contact support@vendor-support.example", "Invalid Registration Code", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        //make sure the signature matches the license, and that we can support this version of InControl, if not display a warning
        public static void applyLicenseSignature(LicenseSignature licSig, System.Windows.Threading.Dispatcher dispatcher, bool showMessage)
        {
            // A null signature does nothing and shows no message.
            if (licSig != null)
            {
                bool valid = License.verifySignature(licSig);
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // The build number is read as a count of days after a fixed base date. For
                // example, Build 4500 gives a release date 4500 days after that base.
                DateTime releaseDate = new DateTime(2000, 1, 1).AddDays(version.Build);

                // The license embedded in the signature is decoded here to compare against this
                // build, before anything is saved.
                License tempLic = License.readKey(licSig.b64License);
                int majorVersion = version.Major;

                //if our release date is after the license has expired, this install of InControl might not be valid, 
                //open us an option to download the latest license - such as during an upgrade
                if (releaseDate > tempLic.maintExpireDate && tempLic.validThroughMajorVersion < majorVersion)
                { //should prevent use of this install of InControl
                    // Both conditions must hold. A release after the maintenance expiry with
                    // validThroughMajorVersion 3 on major version 4 is rejected. With
                    // validThroughMajorVersion 4, the same lapsed maintenance still passes.
                    valid = false;
                    if (showMessage)
                    {
                        // The user is asked on the UI thread whether to open the upgrade page.
                        // Browser start failures fall back to a message with the address.
                        dispatcher.Invoke(new Action(() =>
                        {
                            if (MessageBox.Show("Your license has expired and is not valid on this version of InControl. Download an older version from our site (http://www.vendor-zwave.example/page/Download.aspx) or \r\nIf you feel this is a mistake, please email support@vendor-support.example for help. \r\nWould you like to ugprade your license for this version of InControl?", "Activation Error", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                            {
                                try
                                {
                                    System.Diagnostics.Process.Start("https://www.vendor-ha.example/Account/productCodes");
                                }
                                catch
                                {
                                    MessageBox.Show("Unable to start browser. Please view https://www.vendor-ha.example/Account/productCodes for details.");
                                }
                            }
                        }));
                    }
                }

                if (valid)
                {
                    // The signature is saved and its b64Sig copied into the settings before the
                    // license is read back from storage.
                    Common.License.saveLicense(licSig);
                    SELNERIO.ZWave.BusinessObjects.DBSettings.sig = licSig.b64Sig;

                    // Re-reading confirms the saved license can be loaded. A null result leads to
                    // the "read problem" message instead of success.
                    Common.License license = Common.License.readKey();
                    if (license != null && showMessage)
                    {
                        dispatcher.Invoke(new Action(() =>
                        {
                            string sMessage = "";

                            // The message is chosen in order. Version coverage wins, then
                            // maintenance still running, and otherwise the expiry notice. With
                            // validThroughMajorVersion 5 on major 4, it reports validity through
                            // version 5 whatever the maintenance date.
                            if (tempLic.validThroughMajorVersion >= majorVersion)
                                sMessage = string.Format("Your license is valid through version {0} of InControl.", tempLic.validThroughMajorVersion);
                            else if (tempLic.maintExpireDate > DateTime.Now)
                                sMessage = string.Format("You get free updates until {0}.", tempLic.maintExpireDate.ToShortDateString());
                            else
                                sMessage = string.Format("Your free update service expired on {0}. Visit http://store.vendor-zwave.example/c/39/incontrol-updates for details.", tempLic.maintExpireDate.ToShortDateString());

                            if(showMessage)
                                MessageBox.Show(string.Format("You've successfully activated your copy of {0}! \r\n{1}", License.getProductName(license.productType), sMessage), "Activation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }));
                    }
                    else if (showMessage)
                    {
                        dispatcher.Invoke(new Action(() => { MessageBox.Show("Your copy of InControl was unable to be activated (read problem). Please check your registration code and email and try again. If you continue to have problems, please email support@vendor-support.example for help.", "Activation Error", MessageBoxButton.OK, MessageBoxImage.Exclamation); }));
                    }
                }
                else
                {
                    if (showMessage)
                    {
                        dispatcher.Invoke(new Action(() => { MessageBox.Show("Your copy of InControl was unable to be activated. Please check your registration code and email and try again. If you continue to have problems, please email support@vendor-support.example for help.", "Activation Error", MessageBoxButton.OK, MessageBoxImage.Exclamation); }));
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // UTC is shifted back seven hours before comparing to the fixed cutoff. The
            // promotional prompt only appears up to that moment, and the window closes either way.
            if (DateTime.UtcNow.AddHours(-7) <= new DateTime(2012, 6, 6, 11, 59, 59))
            {
                MessageBoxResult dr = MessageBox.Show("There is still time to save 30% on InControl if your order before June 7th! Would you like more details?", "Still Time", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dr == MessageBoxResult.Yes)
                {
                    // Unlike the other browser launches, this Process.Start has no try/catch
                    // around it.
                    System.Diagnostics.Process.Start("http://store.vendor-zwave.example/p/77/incontrol-home-automation-software-download");
                }
            }
            Close();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The dialog allows a single .iha file.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".iha";
            dlg.Multiselect = false;
            dlg.Filter = "InControl License File|*.iha";
            dlg.Title = "Choose InControl License File";

            Nullable<bool> result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so both cancel (false) and null skip the import.
            if (result == true)
            {
                // The chosen path and this window's Dispatcher are handed to
                // FileAssociator.readFile.
                FileAssociator.readFile(dlg.FileName, this.Dispatcher);
            }
        }
    }
}
