/*
 * Looks up security passwords, either all of them or one by its password text, and the device and
 * scene entries linked to a password id.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common
{
    public interface ISecurityPasswordHandler
    {
        List<SecurityPasswordDto> getPasswords();
        SecurityPasswordDto getPassword(string password);
        List<SecurityPasswordDeviceDto> getDevices(Guid passwordId);
        List<SecurityPasswordSceneDto> getScenes(Guid passwordId);
    }
}
