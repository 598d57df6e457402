using System;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.ZWave.Service.Rules;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Service.Scripts
{
    /// <summary>
    /// Same test as ComplexIfThen, but without reading the heating set point.
    /// </summary>
    class ComplexIfThen1 : ScriptBase, ScriptInterface
    {
        public void runScript()
        {
            // Exceptions are caught and only their message is logged.
            try
            {

                //  Declare devices
                HaDevice theater = getNode("24");  // Use Long Address
                Thermostat theaterTherm = getNode("14") as Thermostat; // Use Long Address
                HaDevice theaterFan = getNode("7");  // Use Long Address

                // check status.
                if (theaterTherm == null)
                {
                    writeLog("Thermostat device not found");
                }

                // Check if the theater is on and the temperature is 74 or higher.
                if (theater.level > 0 && theaterTherm.currentThermTempF >= 74)
                {
                    // Sets the fan to level 255. Nothing here turns it off again.
                    setDeviceLevel(theaterFan.deviceId, 255);
                }

            }
            catch (Exception exc)
            {
                writeLog("Error: " + exc.Message);
            }
        }
    }
}
