using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;

namespace Pridevex.Framework
{
    /// <summary>
    /// One serial-port device from the Windows device list (WMI Win32_PnPEntity): DeviceID is its
    /// port name, such as "COM3", and Caption the device's display name, such as "USB Serial Device (COM3)".
    /// </summary>
    public class Win32PnPEntityClass
    {
        public string DeviceID { get; set; }

        public string Caption { get; set; }
    }

    /// <summary>
    /// Reads the serial-port devices from WMI. Windows only: where there is no WMI (Mono on Linux)
    /// the list is empty.
    /// </summary>
    public static class ComputerSystemHardwareHelper
    {
        public static List<Win32PnPEntityClass> GetWin32PnPEntityClassSerialPortDevices()
        {
            List<Win32PnPEntityClass> devices = new List<Win32PnPEntityClass>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_PnPEntity WHERE Caption LIKE '%(COM%'"))
                {
                    foreach (ManagementBaseObject entity in searcher.Get())
                    {
                        string caption = entity["Caption"] as string;
                        Match port = caption == null ? Match.Empty : Regex.Match(caption, @"\((COM\d+)\)");
                        if (port.Success)
                            devices.Add(new Win32PnPEntityClass() { DeviceID = port.Groups[1].Value, Caption = caption });
                    }
                }
            }
            catch (Exception)
            {
                // No Windows device list on this machine.
            }
            return devices;
        }
    }
}
