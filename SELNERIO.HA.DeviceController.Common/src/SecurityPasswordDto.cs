/*
 * Security password record with its id, name, password text and active flag, plus flags for
 * viewing or interacting with all devices and viewing all scenes.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
	public class SecurityPasswordDto
	{
        public bool active { get; set; }
        public Guid passwordId { get; set; }
        public string passwordName { get; set; }
        public bool interactAllDevices { get; set; }
        public bool viewAllDevices { get; set; }
        public bool viewAllScenes { get; set; }
        public string password { get; set; }
	}
}
