using System;
using System.Collections.Generic;

namespace SELNERIO.Common
{
    /// <summary>
    /// One step of a scene. For HTTP, notification and e-mail steps, metaData holds the command's
    /// values as a JSON object; the command properties read them from it.
    /// </summary>
    public class SceneDeviceDTO
    {
        public Guid sceneDeviceId { get; set; }
        public Guid? deviceId { get; set; }
        public Int32 nodeId { get; set; }
        public String uri { get; set; }
        public String metaData { get; set; }
        public Int32 commandOrder { get; set; }
        public Int32 commandTypeRaw { get; set; }
        public bool noCommand { get; set; }
        public IEnumerable<NodeActionDTO> actions { get; set; }

        public SceneCommandType commandType
        {
            get
            {
                return (SceneCommandType)commandTypeRaw;
            }
        }

        // The GUI writes the URL and address under the key names "ServerUrl" and "EmailAddress".
        public String httpCommandServerUrl { get { return getCommandValue("ServerUrl"); } }
        public String httpVerb { get { return getCommandValue(HttpCommandData.Verb.ToString()); } }
        public String httpHeaders { get { return getCommandValue(HttpCommandData.Headers.ToString()); } }
        public String httpData { get { return getCommandValue(HttpCommandData.Data.ToString()); } }
        public String notificationCommandTitle { get { return getCommandValue(NotificationCommandData.Title.ToString()); } }
        public String notificationCommandSubText { get { return getCommandValue(NotificationCommandData.SubText.ToString()); } }
        public String sendEmailCommandSubject { get { return getCommandValue(SendEmailCommandData.Subject.ToString()); } }
        public String sendEmailCommandBody { get { return getCommandValue(SendEmailCommandData.Body.ToString()); } }
        public String sendEmailCommandEmailAddress { get { return getCommandValue("EmailAddress"); } }

        /// <summary>
        /// Null when no target device is set; Guid.Empty when the stored value is not a Guid.
        /// </summary>
        public Guid? notificationCommandDeviceId
        {
            get
            {
                var values = getCommandValues();
                string key = NotificationCommandData.DeviceId.ToString();
                if (values != null && values.ContainsKey(key))
                {
                    Guid id;
                    Guid.TryParse(values[key] as String, out id);
                    return id;
                }
                return null;
            }
        }

        /// <summary>
        /// Null when metaData is empty or not a JSON object (device steps keep other text there).
        /// </summary>
        private Dictionary<string, object> getCommandValues()
        {
            if (String.IsNullOrEmpty(metaData))
            {
                return null;
            }
            try
            {
                return JsonUtil.getMetaDictionary(metaData);
            }
            catch
            {
                return null;
            }
        }

        private String getCommandValue(string key)
        {
            var values = getCommandValues();
            if (values != null && values.ContainsKey(key) && values[key] != null)
            {
                return values[key].ToString();
            }
            return "";
        }
    }
}
