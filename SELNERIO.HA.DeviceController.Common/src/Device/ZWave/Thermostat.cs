/*
 * Models a thermostat as a ZWave device with temperature readings in both scales, fan and system
 * modes, and a list of named set points. Assigning thermostatSystemState reports mode transitions
 * through the base raiseStateChange using made-up levels, so onDeviceChangeState subscribers see
 * heating or cooling start and stop the way a light turns on or off. ThermoSetPoint raises
 * PropertyChanged on every assignment, so bound views can refresh.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SELNERIO.HA.DeviceController.Common.Device.ZWave
{
    [DataContract]
    public class ThermoSetPoint : System.ComponentModel.INotifyPropertyChanged
    {
        private string _pointName;
        [DataMember]
        public string pointName
        {
            get { return this._pointName; }
            set { this._pointName = value; this.onPropertyChanged("pointName"); }
        }
        private decimal _temperature;
        [DataMember]
        public decimal temperature
        {
            get { return this._temperature; }
            set { this._temperature = value; this.onPropertyChanged("temperature"); }
        }

        /// <summary>
        /// Computed from pointName and temperature; it is not a data member and raises no change
        /// notification of its own.
        /// </summary>
        public string displayValue
        {
            get { return string.Format("{0} Set Point: {1}", this.pointName, this.temperature); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called on every set, even when the new value equals the old one.
        /// </summary>
        void onPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }
    }

    [DataContract]
    public class Thermostat : ZWaveHaDevice
    {
        public TemperaturePreferance tempPreference { get; set; }

        /// <summary>
        /// Json.NET builds instances through this constructor, passing in tempPreference. Unlike
        /// the node-id constructor it leaves thermostatSetPoints null.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Thermostat(TemperaturePreferance tempPreference)
        {
            this.tempPreference = tempPreference;
            this.thermoStatStateTracker = new StateTracker();
        }
        /// <summary>
        /// Chains to the ZWave constructor, which stores the node id as providerDeviceId and sets
        /// the provider type.
        /// </summary>
        public Thermostat(byte nodeId, TemperaturePreferance tempPref)
            : base(nodeId)
        {
            this.tempPreference = tempPref;
            this.thermostatSetPoints = new List<ThermoSetPoint>();
            this.thermoStatStateTracker = new StateTracker();
        }
        [DataMember]
        public decimal currentThermTempC { get; set; }
        [DataMember]
        public decimal currentThermTempF { get; set; }
        [DataMember]
        public ThermoFanMode thermostatFanMode { get; set; }
        [DataMember]
        public ThermoSystemMode thermostatSystemMode { get; set; }
        [DataMember]
        public List<ThermoSetPoint> thermostatSetPoints { get; set; }
        [DataMember]
        public ThermoFanState thermostatFanState { get; set; }
        private ThermoSystemMode _thermoState;

        /// <summary>
        /// A tracker separate from the base stateTracker, so system-mode changes never move the
        /// device's lastLevelUpdate.
        /// </summary>
        [DataMember]
        private StateTracker thermoStatStateTracker;
        [DataMember]
        public ThermoSystemMode thermostatSystemState
        {
            get { return this._thermoState; }
            set
            {
                if (this._thermoState != value)
                {
                    thermoStatStateTracker.lastLevelChange = System.DateTime.Now;
                }
                ThermoSystemMode prevState = this._thermoState;
                this._thermoState = value;

                // Off to Heat or Cool reports levels 0 to 255, which raiseStateChange classifies
                // as OffToOn. Heat or Cool to Off reports 255 to 0, which is OnToOff. Transitions
                // involving any other mode, such as Auto, raise nothing.
                if (prevState == ThermoSystemMode.Off)
                {
                    if (value == ThermoSystemMode.Cool || value == ThermoSystemMode.Heat)
                        this.raiseStateChange(0, 255);
                }
                else if (prevState == ThermoSystemMode.Cool || prevState == ThermoSystemMode.Heat)
                {
                    if (value == ThermoSystemMode.Off)
                        this.raiseStateChange(255, 0);
                }
                // A direct switch between Heat and Cool reports 100 to 200, which is classified as
                // LevelChange. The base level property is never touched by any of these
                // transitions.
                if (prevState == ThermoSystemMode.Heat || prevState == ThermoSystemMode.Cool)
                {
                    if (value == ThermoSystemMode.Heat || value == ThermoSystemMode.Cool)
                    {
                        if (value != prevState)
                            this.raiseStateChange(100, 200);
                    }
                }
            }
        }
        [DataMember]
        public decimal currentThermTemp
        {
            // A Celsius preference returns the C reading; any other preference, Sensor included,
            // returns the F reading. The empty setter discards values written by a deserializer.
            get { return this.tempPreference == TemperaturePreferance.Celsius ? this.currentThermTempC : this.currentThermTempF; }
            set { }
        }

    }
}
