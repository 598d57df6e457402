/*
 * Holds one thermostat setpoint's type, name and value. The constructor creates the
 * PrecisionScaleValue, so it is non-null unless a caller replaces it.
 */
using SELNERIO.HA.PridevexController.CommandClassReports;

namespace SELNERIO.HA.PridevexController
{
    public class ThermostatZNodeSetPoint
    {
        public ThermostatZNodeSetPointTypes setpointType { get; set; }
        public string setpointName { get; set; }
        public PrecisionScaleValue precisionScaleValue { get; set; }

        public ThermostatZNodeSetPoint()
        {
            this.precisionScaleValue = new PrecisionScaleValue();
        }
    }
}
