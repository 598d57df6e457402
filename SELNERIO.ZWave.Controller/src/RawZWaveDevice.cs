/*
 * Plain record that populateDevice fills per node; isError is set when a query fails and for every
 * sensor, and a null device yields all defaults.
 */
#region Using Directives

using ControlThink.ZWave;
using ControlThink.ZWave.Devices;
using ControlThink.ZWave.Devices.Specific;
using SELNERIO.HA.DeviceController.Common;

#endregion

namespace SELNERIO.ZWave.Controller
{
    public class RawZWaveDevice
    {
        public string name { get; set; }
        public byte nodeId { get; set; }
        public byte level { get; set; }
        public DeviceType deviceType { get; set; }
        public bool isError { get; set; }
    }
}
