/*
 * Wraps two native Windows calls: one acts on a process's main window, the other copies a driver
 * INF file through the Setup API. setupDrivers reports failure by logging the Win32 error code and
 * its system message and returning false, rather than throwing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SELNERIO.Common
{
    public class DriverInstaller
    {
        /// <summary>
        /// Values mirror Setup API constants and are passed straight through to SetupCopyOEMInf.
        /// </summary>
        public enum OemCopyStyle
        {
            SP_COPY_NEWER = 0x4,

            SP_COPY_NEWER_ONLY = 0x10000,

            SP_COPY_OEMINF_CATALOG_ONLY = 0x40000,
        };

        public enum OemSourceMediaType
        {
            SPOST_NONE = 0x0,
            SPOST_PATH = 0x1,
            SPOST_URL = 0x2,
            SPOST_MAX = 0x3
        };

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern bool SetupCopyOEMInf(
            string SourceInfFileName,
            string OEMSourceMediaLocation,
            OemSourceMediaType OEMSourceMediaType,
            OemCopyStyle CopyStyle,
            string DestinationInfFileName,
            int DestinationInfFileNameSize,
            ref int RequiredSize,
            string DestinationInfFileNameComponent
        );

        public static void activateProcess(Process proc)
        {
            // Passes command 5 with the process's main window handle; the ShowWindow result is
            // discarded.
            ShowWindow(proc.MainWindowHandle, 5);
        }


        public static bool setupDrivers(string path)
        {
            int size = 0;
            // With a null destination buffer of size zero, the copied INF name is not returned;
            // only success or failure is used.
            if (!SetupCopyOEMInf(path, "", OemSourceMediaType.SPOST_NONE, OemCopyStyle.SP_COPY_NEWER, null, 0, ref size, null))
            {
                // This works because the import sets SetLastError; the error must be read before
                // another native call can overwrite it.
                int error = Marshal.GetLastWin32Error();
                string errormessage = new System.ComponentModel.Win32Exception(error).Message;
                Logger.writeLog(string.Format("Unable to install drivers: {0}: {1}", error, errormessage));
                return false;
            }
            return true;
        }
    }


}
