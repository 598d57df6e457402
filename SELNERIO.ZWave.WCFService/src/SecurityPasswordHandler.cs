/*
 * Serves password lookups by passing each call straight to the static SecurityPasswords methods
 * and returning their lists or single record unchanged; it keeps no state of its own, so calls
 * need no particular order.
 */
using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.ZWave.WCFService {
	public class SecurityPasswordHandler:ISecurityPasswordHandler
	{
		public List<SecurityPasswordDto> getPasswords() {
			return SecurityPasswords.getSecurityPasswords();
		}

		public List<SecurityPasswordDeviceDto> getDevices(Guid passwordId) {
			return SecurityPasswords.getPasswordDevices(passwordId);
		}

		public List<SecurityPasswordSceneDto> getScenes(Guid passwordId) {
			return SecurityPasswords.getPasswordScenes(passwordId);
		}

		public SecurityPasswordDto getPassword(string password) {
			return SecurityPasswords.getSecurityPassword(password);
		}
	}
}
