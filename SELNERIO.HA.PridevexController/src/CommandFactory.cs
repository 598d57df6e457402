/*
 * Holds the XML data manager given to its constructor; the class has no other state and no
 * methods.
 */
using Pridevex.ZWave;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.CommandClasses;
using SELNERIO.Common;

namespace SELNERIO.HA.PridevexController
{
    public class CommandFactory
    {
        XmlDataManager xmlDataManager = null;

        public CommandFactory(XmlDataManager xmlDataManager)
        {
            this.xmlDataManager = xmlDataManager;
        }
    }
}
