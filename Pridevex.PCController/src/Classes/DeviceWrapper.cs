/*
 * Pairs a serial port's PnP entry with the controller found on that port, and formats the pair as
 * a single display string.
 */
using Pridevex.ZWave.Devices;
using Pridevex.Framework;
using Pridevex.Framework.UI.Controls;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Controllers;
using System;

namespace Pridevex.PCController.Classes
{
    public class DeviceWrapper
    {
        public DeviceWrapper(Win32PnPEntityClass portInfo, IController device)
        {
            mDevice = device;
            mPortInfo = portInfo;
        }

        public IController Device
        {
            get { return mDevice; }
            set { mDevice = value; }
        }
        
        public Win32PnPEntityClass PortInfo
        {
            get { return mPortInfo; }
            set { mPortInfo = value; }
        }
        
        /// <summary>
        /// The format is Caption, a colon, then a space and the library version when a device is
        /// present. A port captioned COM3 with no device shows as "COM3:".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}:{1}{2}", PortInfo.Caption, Device != null ? " " : "", Device != null ? Device.Version.Library.ToString() : "");
        }

        #region Fields

        IController mDevice;
        Win32PnPEntityClass mPortInfo;
        #endregion
    }
}
