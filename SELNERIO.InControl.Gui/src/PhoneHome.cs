/*
 * Static calls to the cloud and home services. log and errorReport send text on a background
 * thread and swallow every exception, so they neither block nor throw to the caller.
 * authenticateCloudLogin fetches account data, stores the channel ids in settings and activates
 * the license when the account has a registration code. registerUser forwards straight to the home
 * service.
 */
using System;
using SELNERIO.Common;
using SELNERIO.ZWave.BusinessObjects;
using System.Threading;
using SELNERIO.InControl.Gui;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.InControl.Gui
{
    public class PhoneHome
    {
        public static void log(String logText)
        {
            try
            {
                Thread th = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        InControlHomeService.getInControlHomeService().usageInfo(DBSettings.uniqueId, logText);
                    }
                    catch
                    {
                    }
                }));
                // A background thread lets the process exit without waiting for a pending send.
                th.IsBackground = true;
                th.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when account data arrives with a non-null channelId. Exceptions from
        /// getAccountInfo reach the caller, while those from activation are swallowed.
        /// </summary>
        public static bool authenticateCloudLogin(String userName, String password)
        {
            InControlHaComWebClient client = new InControlHaComWebClient(userName, password);
            HaAccountDto accountData = client.getAccountInfo();
            if (accountData != null)
            {
                DBSettings.channelId = accountData.channelId;
                DBSettings.controlChannelId = accountData.controlChannelId;
                if (accountData.registrationCode != null)
                {
                    try
                    {
                        Guid g;
                        Guid.TryParse(accountData.registrationCode, out g);
                        SELNERIO.Common.LicenseSignature accountSignature = client.activateSoftware(userName, g);
                        // A signature missing either the license text or the signature text is
                        // ignored; the null dispatcher means no UI thread is given for applying
                        // it.
                        if (accountSignature.b64License != null && accountSignature.b64Sig != null)
                        {
                            Activate.applyLicenseSignature(accountSignature, null, false);
                        }
                    }
                    catch
                    { }
                }


                return (accountData.channelId != null);
            }
            return false;
        }

        /// <summary>
        /// Unlike log and errorReport, this runs on the caller's thread and lets exceptions
        /// propagate.
        /// </summary>
        public static RegistrationResult registerUser(String email, String name, String userName, String password)
        {
            return InControlHomeService.getInControlHomeService().registerAccount(email, name, userName, password);
        }


        public static void errorReport(String report)
        {
            try
            {
                Thread th = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        InControlHomeService.getInControlHomeService().errorInfo(report);
                    }
                    catch
                    {
                    }
                }));
                th.IsBackground = true;
                th.Start();
            }
            catch
            {
            }
        }
    } 

}
