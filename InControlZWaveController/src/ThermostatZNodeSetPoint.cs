/*
 * Holds one thermostat setpoint: its type, display name and value, with the value holder created
 * in the constructor so it starts non-null.
 */
namespace InControlZWaveController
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
