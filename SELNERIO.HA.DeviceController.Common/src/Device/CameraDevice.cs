/*
 * Holds the addresses, credentials and HTTP command URLs for a network camera, including pan start
 * and stop URLs and five set/goto preset URL pairs. getPresetUrl and getPresetSetUrl map a preset
 * number to the matching stored URL. The two static factories build HaDeviceCommand objects that
 * carry that number under "presetIndex". Only members marked as data members take part in
 * data-contract serialization, so userName, password, b64Image and the preset URLs are left out.
 */
using System;
using System.Runtime.Serialization;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.HA.DeviceController.Common.Device
{
    [DataContractAttribute]
    public class CameraDevice : HaDevice
    {
        [DataMemberAttribute(IsRequired=false)]
        public string ip { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string externalIp { get; set; }

        public string userName { get; set; }
        public string password { get; set; }
        public string b64Image { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string liveStreamUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string snapShotUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string liveStreamExternalUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panLeftUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panLeftStopUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panRightUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panRightStopUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panUpUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panUpStopUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panDownUrl { get; set; }

        [DataMemberAttribute(IsRequired = false)]
        public string panDownStopUrl { get; set; }

        public string setPreset1Url { get; set; }
        public string gotoPreset1Url { get; set; }

        public string setPreset2Url { get; set; }
        public string gotoPreset2Url { get; set; }

        public string setPreset3Url { get; set; }
        public string gotoPreset3Url { get; set; }

        public string setPreset4Url { get; set; }
        public string gotoPreset4Url { get; set; }

        public string setPreset5Url { get; set; }
        public string gotoPreset5Url { get; set; }

        /// <summary>
        /// Only b64Image and liveStreamUrl start as empty strings; every other URL and credential
        /// stays null until set, so the preset getters may return null.
        /// </summary>
        public CameraDevice()
        {
            this.b64Image = "";
            this.liveStreamUrl = "";
        }

        /// <summary>
        /// An index outside 1 to 5 falls back to preset 1, so getPresetUrl(7) and getPresetUrl(0)
        /// both return gotoPreset1Url.
        /// </summary>
        public string getPresetUrl(int index) 
        {
            switch (index)
            {
                case 1:
                    return gotoPreset1Url;
                case 2:
                    return gotoPreset2Url;
                case 3:
                    return gotoPreset3Url;
                case 4:
                    return gotoPreset4Url;
                case 5:
                    return gotoPreset5Url;
                default:
                    return gotoPreset1Url;
            }
        }

        /// <summary>
        /// Uses the same 1 to 5 mapping and the same fallback to slot 1 as getPresetUrl, but
        /// returns the setPresetN URL.
        /// </summary>
        public string getPresetSetUrl(int index)
        {
            switch (index)
            {
                case 1:
                    return setPreset1Url;
                case 2:
                    return setPreset2Url;
                case 3:
                    return setPreset3Url;
                case 4:
                    return setPreset4Url;
                case 5:
                    return setPreset5Url;
                default:
                    return setPreset1Url;
            }
        }

        /// <summary>
        /// commandData = { ... } adds to the dictionary that the HaDeviceCommand constructor
        /// already created rather than replacing it; the index is stored boxed and is not
        /// range-checked here.
        /// </summary>
        public static HaDeviceCommand createPresetSetCommand(Guid deviceId, int index)
        {
            return new HaDeviceCommand() { deviceId = deviceId, commandType = "setPreset", commandData = { { "presetIndex", index } } };
        }

        /// <summary>
        /// Differs from createPresetSetCommand only in its commandType, "gotoPreset".
        /// </summary>
        public static HaDeviceCommand createPresetGotoCommand(Guid deviceId, int index)
        {
            return new HaDeviceCommand() { deviceId = deviceId, commandType = "gotoPreset", commandData = { { "presetIndex", index } } };
        }   
    }
}
