/*
 * Thermostat system modes with fixed values 0–15. The Description attributes hold display text for
 * values 0–13, and Heating and Cooling are aliases of Heat and Cool.
 */
using System.ComponentModel;

namespace SELNERIO.HA.DeviceController.Common
{
    public enum ThermoSystemMode
    {
        [Description("Off")]
        Off = 0,
        /// <summary>
        /// Only Heat and Cool, including their aliases, count as running in Thermostat's
        /// state-change reports.
        /// </summary>
        [Description("Heat")]
        Heat = 1,
        [Description("Cool")]
        Cool = 2,
        [Description("Auto")]
        Auto = 3,
        [Description("Aux/Emergency Heat")]
        AuxEmergency = 4,
        [Description("Resume")]
        Resume = 5,
        [Description("Fan")]
        Fan = 6,
        [Description("Furnace")]
        Furnace = 7,
        [Description("Dry Air")]
        DryAir = 8,
        [Description("Moist Air")]
        MoistAir = 9,
        [Description("Auto Changeover")]
        AutoChange = 10,
        [Description("Energy Saving Heat")]
        EnergySaveHeat = 11,
        [Description("Energy Saving Cool")]
        EnergySaveCool = 12,
        [Description("Away")]
        Away = 13,
        /// <summary>
        /// aux and aux_only carry no Description, so code that reads that attribute finds nothing
        /// for them.
        /// </summary>
        aux = 14,
        aux_only = 15,
        Heating = Heat,
        Cooling = Cool
    }
}
