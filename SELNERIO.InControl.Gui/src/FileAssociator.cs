/*
 * Holds registry and license-file helpers. Associate writes a file-extension mapping under
 * HKEY_CLASSES_ROOT, and IsAssociated checks whether the extension key exists. readFile imports a
 * license file and applies its signature, or tells the user through the given dispatcher why it
 * cannot.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui
{
   public class FileAssociator
    {
        /// <summary>
        /// The extension key's default value names progID, and the progID key then gets an optional
        /// description, icon and open command. A null description, icon or application skips that
        /// entry. A null or empty progID writes only the extension key. Example: application
        /// app.exe gives the command app.exe "%1", with the file path quoted.
        /// </summary>
        public static void Associate(string extension, string progID, string description, string icon, string application)
        {

            RegistryKey key;

            key = Registry.ClassesRoot.CreateSubKey(extension);
            key.SetValue("", progID);
            if (progID != null && progID.Length > 0)
            {
                using (key = Registry.ClassesRoot.CreateSubKey(progID))
                {
                    if (description != null)
                        key.SetValue("", description);
                    if (icon != null)
                        key.CreateSubKey("DefaultIcon").SetValue("", icon);
                    if (application != null)
                        key.CreateSubKey(@"Shell\Open\Command").SetValue("", application + " \"%1\"");
                }
            }

        }

        /// <summary>
        /// Only tests that the extension key exists, not which progID it points to.
        /// </summary>
        public static bool IsAssociated(string extension)
        {
            RegistryKey key;
            key = Registry.ClassesRoot.OpenSubKey(extension, false);
            return (key != null);

        }


       [DllImport("Kernel32.dll")]
       private static extern uint GetShortPathName(string lpszLongPath, [Out] System.Text.StringBuilder lpszShortPath, uint cchBuffer);

       private static string ToShortPathName(string longName)
       {

           // The buffer holds 1000 characters, and that capacity is passed as the size limit.
           System.Text.StringBuilder s = new System.Text.StringBuilder(1000);
           uint iSize = (uint)s.Capacity; uint iRet = GetShortPathName(longName, s, iSize);
           return s.ToString();
        }

       internal static void readFile(string filePath, Dispatcher dispatcher)
       {
           // A null object from getObject ends the import with no message.
           LicFileExc file = LicFileExc.getObject(System.IO.File.ReadAllText(filePath));
           if (file != null)
           {
               // Expiry is compared with local time; an expired file shows an error and applies
               // nothing.
               if (file.expDate < DateTime.Now)
               {
                   // Message boxes go through the dispatcher so readFile can run off the UI
                   // thread.
                   dispatcher.Invoke(new Action(() =>
                   {
                       System.Windows.MessageBox.Show("The license file you have tried to import has expired. Please re-activate to apply your license.", "License File Expired", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                   }));
               }
               else
               {
                   LicenseSignature license = file.getLicense();
                   if (license != null)
                   {
                       SELNERIO.InControl.Gui.Activate.applyLicenseSignature(license, dispatcher, true);
                   }
                   else
                   {
                       dispatcher.Invoke(new Action(() =>
                       {
                           System.Windows.MessageBox.Show("The license file you have tried to import is corrupt or invalid. Please re-activate using your key and email.", "License File Corrupt", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                       }));
                   }
               }
           }
       }

    }
}
