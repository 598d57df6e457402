/*
 * Pairs a device and its routing bytes with an XmlDataManager and picks the color for drawing that
 * device on a topology map. GetColorByDeviceType looks up the key of each known generic device
 * type by name and compares it with the device's Generic value, returning the matching color from
 * Settings.Default. These are the same values NodeTypeColors edits, so a changed color appears on
 * the next call. The routing bytes are only stored and exposed here.
 */
using Pridevex.ZWave.Devices;
using System.Drawing;
using Pridevex.ZWave;
using Pridevex.PCController.Properties;

namespace Pridevex.PCController.Models
{
    public class TopologyMapItem
    {
        #region fields

        /// <summary>
        /// Xml data manager field
        /// </summary>
        protected XmlDataManager mXmlDataManager;

        /// <summary>
        /// Device routing field
        /// </summary>
        private byte[] mDeviceRoutingInfo;

        /// <summary>
        /// Device field
        /// </summary>
        private IDeviceInfo mDevice;

        #endregion

        #region constuctor
        
        /// <summary>
        /// Constructor of TopologyMapItem
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="deviceRoutingInfo">device routing info</param>
        /// <param name="xmlDataManager">xml data manager</param>
        public TopologyMapItem(IDeviceInfo device, byte[] deviceRoutingInfo, XmlDataManager xmlDataManager)
        {
            mDevice = device;
            mDeviceRoutingInfo = deviceRoutingInfo;
            mXmlDataManager = xmlDataManager;
        }

        #endregion

        #region properties
        
        /// <summary>
        /// Gets or sets device routing info
        /// </summary>
        public byte[] DeviceRoutingInfo
        {
            get
            {
                return mDeviceRoutingInfo;
            }
            set
            {
                mDeviceRoutingInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets device
        /// </summary>
        public IDeviceInfo Device
        {
            get
            {
                return mDevice;
            }
            set
            {
                mDevice = value;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Gets node color
        /// </summary>
        /// <returns>Node color</returns>
        public Color GetColorByDeviceType()
        {
            // A null device skips all lookups and gets the Unknown color.
            if (Device != null)
            {
                // Branches are tested in order, and the first KeyId equal to Device.Generic wins,
                // so if two names resolved to the same key the earlier branch's color would be
                // returned. FindGenericDevice runs again for every branch, up to twenty lookups
                // for a device that matches none, and each lookup must return an object because
                // KeyId is read without a null check.
                if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_AV_CONTROL_POINT").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeAvControlPoint_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_ENTRY_CONTROL").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeEntryControl_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_GENERIC_CONTROLLER").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeGenericController_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_METER").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeMeter_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_METER_PULSE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeMeterPulse_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_NON_INTEROPERABLE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeNonInteroperable_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_REPEATER_SLAVE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeRepeaterSlave_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SEMI_INTEROPERABLE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSemiInteroperable_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SENSOR_ALARM").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSensorAlarm_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SENSOR_BINARY").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSensorBinary_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SENSOR_MULTILEVEL").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSensorMultilevel_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_STATIC_CONTROLLER").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeStaticController_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SWITCH_BINARY").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSwitchBinary_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SWITCH_MULTILEVEL").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSwitchMultilevel_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SWITCH_REMOTE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSwitchRemote_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_SWITCH_TOGGLE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeSwitchToggle_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_THERMOSTAT").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeThermostat_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_WINDOW_COVERING").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeWindowCovering_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_ZIP_GATEWAY").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeZipGateway_NodeColor;
                }
                else if (mXmlDataManager.FindGenericDevice("GENERIC_TYPE_ZIP_NODE").KeyId == Device.Generic)
                {
                    return Settings.Default.GenericTypeZipNode_NodeColor;
                }
                else
                    return Settings.Default.Unknown_NodeColor;
            }
            else
                return Settings.Default.Unknown_NodeColor;
            
        }

        #endregion
    }
}
