/*
 * Static helpers filter device and scene lists and check view or control access, given either a
 * password with a handler or a list of accessible DTOs. As written, the scrub methods leave their
 * lists untouched, and every access check returns true whatever its arguments.
 */
using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace EnhancedSecurity
{
    public class Filter
    {
        /// <summary>
        /// The password and callback are accepted but unread, so the devices list is not modified.
        /// </summary>
        public static void scrubDevices(List<HaDevice> devices, string password, ISecurityPasswordHandler callback)
        {
           
        }
        public static void scrubScenes(List<SceneDTO> scenes, string password, ISecurityPasswordHandler callback)
        {
           
        }
        public static bool hasDeviceViewAccess(List<SecurityPasswordDeviceDto> accessibleDevices, Guid toDevice)
        {
            return true;
        }
        public static bool hasSceneAccess(List<SecurityPasswordSceneDto> accessibleScenes, Guid toScene)
        {
            return true;
        }
        /// <summary>
        /// This overload never consults the handler and grants access unconditionally.
        /// </summary>
        public static bool hasDeviceViewAccess(string password, Guid toDeviceId, ISecurityPasswordHandler callback)
        {
            return true;
        }
        public static bool hasDeviceControlAccess(string password, Guid toDeviceId, ISecurityPasswordHandler callback)
        {
            return true;
        }
        public static bool hasDeviceControlAccess(List<SecurityPasswordDeviceDto> accessibleDevices, Guid toDevice)
        {
            return true;
        }
    }
}
