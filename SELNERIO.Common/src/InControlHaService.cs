using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SELNERIO.Common
{
    /// <summary>
    /// Calls on the cloud server that need no sign-in. cloudServer is the cloud's address, used
    /// for its socket.io relay and its web API (cloudServer + "/api/..."); the appSettings key
    /// cloudServer of the running program's config file overrides it.
    /// </summary>
    public static class InControlHaService
    {
        public static string cloudServer = Settings.getConfig("cloudServer", "http://cloud.homehub.example:443");

        /// <summary>
        /// Reports the running version and the device counts with the cloud account. Failures are
        /// the caller's to catch.
        /// </summary>
        public static void checkVersion(string userName, string password, Version version, int totalDevices, int locks, int thermostats, int temperatureSensors, int motionSensors, int ipCameras)
        {
            post("checkVersion", new
            {
                userName = userName,
                password = password,
                version = version == null ? null : version.ToString(),
                totalDevices = totalDevices,
                locks = locks,
                thermostats = thermostats,
                temperatureSensors = temperatureSensors,
                motionSensors = motionSensors,
                ipCameras = ipCameras
            });
        }

        /// <summary>
        /// Posts data as JSON to cloudServer/api/&lt;method&gt; and returns the JSON answer.
        /// </summary>
        internal static JObject post(string method, object data)
        {
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                web.Encoding = Encoding.UTF8;
                string answer = web.UploadString(cloudServer.TrimEnd('/') + "/api/" + method, "POST", JsonConvert.SerializeObject(data));
                return JObject.Parse(answer);
            }
        }
    }
}
