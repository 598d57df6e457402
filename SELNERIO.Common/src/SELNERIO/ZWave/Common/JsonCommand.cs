/*
 * Carries one command with its type, payload, url and target device fields, and derives a service
 * name from the url.
 */
using System;
using System.Web.Script.Serialization;

namespace SELNERIO.ZWave.Common
{
	public class JsonCommand
	{
        public string commandType { get; set; }
        public object commandData { get; set; }
        /// <summary>
        /// Takes the last '/' segment of url and drops any query string, e.g.
        /// "api/devices/setLevel?id=3" gives "setLevel"; a null url or any exception gives an empty
        /// string.
        /// </summary>
        public string serviceCommand
        {
            get
            {
                try
                {
                    if (url == null) { return ""; }
                    var strings = url.Split('/');
                    var lastString = strings[strings.Length - 1].Split('?');
                    return lastString[0];
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        public string url { get; set; }
        public object extra { get; set; }
        public Guid deviceId { get; set; }

        public string deviceIdentifier { get; set; }
        public bool newPowerState { get; set; }
        public int newLevel { get; set; }
	}
}
