/*
 * Holds no state; the constructor accepts a controller, network key and XML data manager but keeps
 * none of them.
 */
using Pridevex.ZWave;
using Pridevex.ZWave.Utility;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.CommandClasses;

namespace SELNERIO.HA.PridevexController
{
    public class SecurityHandler
    {
         public SecurityHandler(IController controller, byte[] networkKey, XmlDataManager xmlManager)
        {
        }
    }

}
