using System;
using System.Net;
using Newtonsoft.Json.Linq;

namespace SELNERIO.Common
{
    /// <summary>
    /// The cloud account's web client: signs in on construction and sends push notifications to
    /// the account's registered phones through the cloud (InControlHaService.cloudServer).
    /// </summary>
    public class InControlHaComWebClient
    {
        private string token;

        /// <summary>
        /// A refused or failed sign-in leaves the client unauthenticated; without a user name no
        /// sign-in is tried.
        /// </summary>
        public InControlHaComWebClient(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
                return;
            try
            {
                token = (string)InControlHaService.post("login", new { userName = userName, password = password })["token"];
            }
            catch (WebException ex)
            {
                Logger.writeLog("Cloud: sign-in failed: " + ex.Message);
            }
        }

        public bool isAuthenticated
        {
            get { return token != null; }
        }

        public NotificationResult sendNotification(string pushId, string message, string subText, bool sticky, Guid? attachedDeviceId, bool playSound)
        {
            var answer = send("notification", new { token = token, pushId = pushId, message = message, subText = subText, sticky = sticky, deviceId = attachedDeviceId, playSound = playSound });
            return answer.ToObject<NotificationResult>();
        }

        public PushResult sendDeviceUpdateNotification(string pushId, Guid deviceId, int level)
        {
            var answer = send("deviceUpdate", new { token = token, pushId = pushId, deviceId = deviceId, level = level });
            return answer.ToObject<PushResult>();
        }

        private JObject send(string method, object data)
        {
            if (!isAuthenticated)
                return JObject.FromObject(new { success = false, message = "Not signed in to the cloud" });
            return InControlHaService.post(method, data);
        }

        // The desktop client's calls (020). Each posts to cloudServer/api/<method> with the
        // session token; without a sign-in, or when the cloud does not answer, they return null.
        // The licence server answers activateSoftware; where it cannot be had, the refusal (null,
        // or a signature without a licence) leaves the licence as it is.

        public LicenseSignature activateSoftware(string email, Guid registrationCode)
        {
            return query<LicenseSignature>("activate", new { token = token, email = email, registrationCode = registrationCode });
        }

        public InControlaHaPlugins checkPluginUpdates()
        {
            return query<InControlaHaPlugins>("plugins", new { token = token });
        }

        public NotificationInfo getNotificationInfo()
        {
            return query<NotificationInfo>("notificationInfo", new { token = token });
        }

        public HaAccountDto getAccountInfo()
        {
            return query<HaAccountDto>("account", new { token = token });
        }

        public static InControlHaRegistrationResult registerAccount(string email, string password, string confirmPassword, string fullName, string registrationCode)
        {
            return answer<InControlHaRegistrationResult>("register", new { email = email, password = password, confirmPassword = confirmPassword, fullName = fullName, registrationCode = registrationCode });
        }

        private T query<T>(string method, object data) where T : class
        {
            if (!isAuthenticated)
                return null;
            return answer<T>(method, data);
        }

        private static T answer<T>(string method, object data) where T : class
        {
            try
            {
                return InControlHaService.post(method, data).ToObject<T>();
            }
            catch (WebException ex)
            {
                Logger.writeLog("Cloud: " + method + " failed: " + ex.Message);
                return null;
            }
        }
    }
}
