/*
 * Exposes each node-type color kept in the application settings as a Color property, so an editor
 * that reads System.ComponentModel attributes can show and change them under one "Common"
 * category. Each getter and setter goes straight to Settings.Default, which is the same store
 * TopologyMapItem.GetColorByDeviceType reads, so a value set here is used by the next color lookup
 * without any copying. The class holds no state of its own, and every instance shares the one
 * settings object. Changes stay in memory until Save is called, and Defaults puts the settings
 * back to their default values.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pridevex.PCController.Properties;

namespace Pridevex.PCController.Models
{
    /// <summary>
    /// Has no fields and no constructor, so creating several instances does no harm: all of them
    /// read and write the same Settings.Default values.
    /// </summary>
    public class NodeTypeColors
    {
        /// <summary>
        /// Category groups every property under "Common", DisplayName sets the label an editor
        /// shows and Description its help text. All three are read through System.ComponentModel
        /// rather than by this class.
        /// </summary>
        [Category("Common"), DisplayName("AV Control Point"), Description("AV Control Point.")]
        public Color AvControlPointNodeColor
        {
            // Reads the setting on every access rather than caching it, so a change made elsewhere
            // to Settings.Default shows up here at once.
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeAvControlPoint_NodeColor; }
            // Writes only the in-memory setting, so without a later Save the value is not
            // persisted.
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeAvControlPoint_NodeColor = value; }
        }

        /// <summary>
        /// Each following property repeats the same pattern with its own settings key. To add a
        /// node type, add a matching setting, a property here and a branch in
        /// TopologyMapItem.GetColorByDeviceType; without the branch the new type is drawn in the
        /// Unknown color.
        /// </summary>
        [Category("Common"), DisplayName("Entry Control"), Description("Entry Control.")]
        public Color EntryControlNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeEntryControl_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeEntryControl_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Generic Controller"), Description("Generic Controller.")]
        public Color GenericControllerNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeGenericController_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeGenericController_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Meter"), Description("Meter.")]
        public Color MeterNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeMeter_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeMeter_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Meter Pulse"), Description("Meter Pulse.")]
        public Color MeterPulseNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeMeterPulse_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeMeterPulse_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Non Interoperable"), Description("Non Interoperable.")]
        public Color NonInteroperableNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeNonInteroperable_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeNonInteroperable_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Repeater Slave"), Description("Repeater Slave.")]
        public Color RepeaterSlaveNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeRepeaterSlave_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeRepeaterSlave_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Semi Interoperable"), Description("Semi Interoperable.")]
        public Color SemiInteroperableNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSemiInteroperable_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSemiInteroperable_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Sensor Alarm"), Description("Sensor Alarm.")]
        public Color SensorAlarmNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSensorAlarm_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSensorAlarm_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Sensor Binary"), Description("Sensor Binary.")]
        public Color SensorBinaryNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSensorBinary_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSensorBinary_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Sensor MultiLevel"), Description("Sensor MultiLevel.")]
        public Color SensorMultilevelNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSensorMultilevel_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSensorMultilevel_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Static Controller"), Description("Static Controller.")]
        public Color StaticControllerNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeStaticController_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeStaticController_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Switch Binary"), Description("Switch Binary.")]
        public Color SwitchBinaryNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchBinary_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchBinary_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Switch MultiLevel"), Description("Switch MultiLevel.")]
        public Color SwitchMultilevelNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchMultilevel_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchMultilevel_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Switch Remote"), Description("Switch Remote.")]
        public Color SwitchRemoteNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchRemote_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchRemote_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Switch Toggle"), Description("Switch Toggle.")]
        public Color SwitchToggleNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchToggle_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeSwitchToggle_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Thermostat"), Description("Thermostat.")]
        public Color ThermostatNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeThermostat_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeThermostat_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Window Covering"), Description("Window Covering.")]
        public Color WindowCoveringNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeWindowCovering_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeWindowCovering_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Z/IP Gateway"), Description("Z/IP Gateway.")]
        public Color ZipGatewayNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeZipGateway_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeZipGateway_NodeColor = value; }
        }

        [Category("Common"), DisplayName("Z/IP Node"), Description("Z/IP Node.")]
        public Color ZipNodeNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.GenericTypeZipNode_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.GenericTypeZipNode_NodeColor = value; }
        }

        /// <summary>
        /// Unlike the others, this property maps to a settings key without the GenericType prefix.
        /// TopologyMapItem falls back to this color when an item has no device and when the
        /// device's generic type matches none of the named types.
        /// </summary>
        [Category("Common"), DisplayName("Unknown"), Description("Unknown.")]
        public Color UnknownNodeColor
        {
            get { return Pridevex.PCController.Properties.Settings.Default.Unknown_NodeColor; }
            set { Pridevex.PCController.Properties.Settings.Default.Unknown_NodeColor = value; }
        }

        /// <summary>
        /// Persists the current values of every setting in Settings.Default, not only the colors,
        /// because it calls Save on the shared settings object.
        /// </summary>
        public void Save()
        {
            Pridevex.PCController.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Calls Reset on the shared settings object, so every setting it holds returns to its
        /// default value, colors and any other settings alike. Properties read afterwards return
        /// those defaults.
        /// </summary>
        public void Defaults()
        {
            Pridevex.PCController.Properties.Settings.Default.Reset();
        }

    }
 }
