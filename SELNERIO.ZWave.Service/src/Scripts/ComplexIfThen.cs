/*
 * Sample rule script: when device "24" has a level above zero and thermostat "14" reads 74 °F or
 * higher, it sets device "7" to level 255. Any exception thrown while looking up or reading the
 * devices is caught and written to the script log as its message.
 */
using System;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.ZWave.Service.Rules;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Service.Scripts
{
    class ComplexIfThen : ScriptBase, ScriptInterface
    {
        public void runScript()
        {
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
                    if ( theater.level >0 && theaterTherm.currentThermTempF >= 74)
                    {
                        var setPoint = theaterTherm.thermostatSetPoints.Where(sp => sp.pointName == "heating1").Select(sp => sp.temperature).FirstOrDefault();
                        setDeviceLevel(theaterFan.deviceId, 255);
                    }
                
            }
            catch (Exception exc)
            {
                // Only the exception message is logged, not the stack trace.
                writeLog("Error: " + exc.Message);
            }
        }
    }
}
