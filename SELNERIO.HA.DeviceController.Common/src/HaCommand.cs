/*
 * Defines two command envelopes: HaCommand, with a type, a name-to-object data map, a password and
 * a server message, and EHaCommand, with a command string and an access token.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common
{
    public class HaCommand
    {
        public String commandType { get; set; }
        public Dictionary<String, Object> commandData { get; set; }
        public String password { get; set; }

        public String serverMessage { get; set; }

        public HaCommand() {
            serverMessage = "";
        }
    }

    public class EHaCommand
    {
        public String eCommand { get; set; }
        public String accessToken { get; set; }

        public EHaCommand()
        {
            
        }
    }
}
