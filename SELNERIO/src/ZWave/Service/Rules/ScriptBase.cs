/*
 * Gives rule scripts their shared helpers. The running rule's userData supplies the scene name and
 * the target device ids. Devices are looked up in the DeviceManager singleton, and level, power
 * and setpoint changes are forwarded to it, with level and power changes tagged as Script changes
 * under the scene name. Log lines go to the rule log, but only when the rule enables logging.
 * Email is sent on a background task, so the caller never waits on SMTP and never sees its errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using SELNERIO.Common;
using System.Net.Mail;
using System.Net;

namespace SELNERIO.ZWave.Service.Rules
{
    public class ScriptBase
    {
        /// <summary>
        /// Fetches the singleton on every access instead of caching it in a field.
        /// </summary>
        protected DeviceManager dm { get { return DeviceManager.getDeviceManager(); } }

        protected void writeLog(string message)
        {
            // With no rule assigned, or with logging off for the rule, the message is dropped
            // without any error.
            if (rule != null && rule.enableLogging)
            {
                // The message is written as given, so braces in the text need no escaping.
                SELNERIO.ZWave.Data.Rules.writeLog(message, rule, DBSettings.logSceneData);
            }
        }

        protected void writeFileLog(string message)
        {
            // Any exception from the logger is swallowed, so file logging never throws into the
            // calling script.
            try
            {
                Logger.writeLog(message);
            }
            catch { }
        }
        protected void writeFileLog(string message, Exception ex)
        {
            // Only the message text reaches the logger here; the exception argument is not passed
            // on.
            try
            {
                Logger.writeLog(message);
            }
            catch { }
        }

        public string sceneName
        {
            get
            {
                // Returns the triggerData of the first SceneName entry, or null when there is no
                // rule, no userData or no such entry; the level and power setters build their
                // change label from this value.
                if (rule != null && rule.userData != null)
                {
                    foreach (RuleTriggerUserDataDTO d in rule.userData)
                    {
                        if (d.ruleTriggerDataTemplateType == RuleTriggerDataTemplateType.SceneName)
                        {
                            return d.triggerData;
                        }
                    }
                }
                return null;
            }
        }

        public RulesDTO rule { get; set; }

        public List<SceneDeviceDTO> sceneDevices { get; set; }

        public TriggerMetaData triggerMetaData { get; set; }

        public List<Guid> targetNodes
        {
            get
            {
                // Never returns null: a missing rule or missing userData gives an empty list.
                if (rule == null || rule.userData == null)
                {
                    if (rule != null && rule.enableLogging)
                    {
                        SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Script {0} requests targetNodes, but none were supplied.", rule.scriptName), rule, DBSettings.logSceneData);
                    }
                    return new List<Guid>();
                }
                List<Guid> items = new List<Guid>();
                // If triggerData is null, Split throws; the catch then returns whatever ids were
                // parsed before that, here none.
                try
                {
                    foreach (RuleTriggerUserDataDTO dd in rule.userData)
                    {
                        if (dd.ruleTriggerDataTemplateType == RuleTriggerDataTemplateType.Node)
                        {
                            //check all entries in triggerdata
                            var vals = dd.triggerData.Split(',');
                            // Each comma-separated piece is parsed on its own and unparsable
                            // pieces are skipped, so "id1,xyz,id2" yields two Guids.
                            foreach(var val in vals)
                            {
                                Guid deviceId;
                                if (Guid.TryParse(val, out deviceId))
                                {
                                    items.Add(deviceId);
                                }
                            }
                            // Only the first Node entry is read; any later Node entries are
                            // ignored.
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // A second log covers userData that held no Node entry, or held one without a
                // valid Guid.
                if (items.Count == 0 && rule != null && rule.enableLogging)
                {
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Script {0} requests targetNodes, but none were supplied.", rule.scriptName), rule, DBSettings.logSceneData);
                }
                return items;
            }
        }

        public HaDevice getRandomLight()
        {
            List<HaDevice> allLights = dm.devices.Where(d => d.deviceType == DeviceType.ZwaveLight || d.deviceType == DeviceType.ControllableLight).ToList();
            // The seed is the current millisecond, 0 to 999, so two calls within the same
            // millisecond pick the same index.
            Random rand = new Random(DateTime.Now.Millisecond);
            if (allLights.Count > 0)
            {
                // The upper bound is exclusive: with 3 lights the index is 0, 1 or 2.
                int randomIndex = rand.Next(0, allLights.Count);
                return allLights[randomIndex];
            }
            return null;
        }

        public HaDevice getRandomSceneLight()
        {
            var allLights = dm.devices;
            List<SceneDeviceDTO> allLightDtos = sceneDevices.Select(d => d).ToList();
            Random rand = new Random(DateTime.Now.Millisecond);
            if (allLightDtos.Count > 0)
            {
                int randomIndex = rand.Next(0, allLightDtos.Count);
                SceneDeviceDTO device = allLightDtos[randomIndex];
                // deviceId.Value is a Guid, so this calls the Guid overload of getNode, which
                // returns null if no managed device has that id.
                return getNode(device.deviceId.Value);
            }
            return null;
        }

        public List<HaDevice> getNodes(List<Guid> nodes)
        {
            // Results keep the order of dm.devices, not of the input list, and a Guid repeated in
            // the input still matches its device only once.
            return dm.devices.Where(d => nodes.Contains(d.deviceId)).ToList();
        }

        public List<HaDevice> getTargetNodes()
        {
            return getNodes(targetNodes);
        }

        public HaDevice getNodeByShortId(int sid)
        {
            // Returns the first device whose shortId matches, or null if none does.
            return dm.devices.Where(d => d.shortId == sid).FirstOrDefault();
        }

        public HaDevice getNode(object providerDeviceId)
        {
            // Both sides are compared as strings, so an argument of another type matches when its
            // text equals the device's providerDeviceId text, for example the int 5 and "5".
            return dm.devices.Where(d => d.providerDeviceId.ToString() == providerDeviceId.ToString()).FirstOrDefault();
        }

        public HaDevice getNode(Guid deviceId)
        {
            return dm.devices.Where(d => d.deviceId == deviceId).FirstOrDefault();
        }

        public void activateScene(string sceneName)
        {
            // Every scene returned for the name is activated in turn, each with this script's
            // trigger metadata.
            foreach (SceneDTO sceneDto in Scene.getScenes(sceneName))
            {
                dm.activateScene(sceneDto.sceneId, triggerMetaData);
            }
        }

        public void setDeviceLevel(Guid deviceId, byte newLevel)
        {
            dm.setLevel(deviceId, (int)newLevel, new DeviceChangeType() { changeType = ChangeType.Script, changeTypeName = "Script: " + sceneName, newLevel = (int)newLevel });
        }
        public void setDeviceLevel(Guid deviceId, double newLevel)
        {
            // The level itself is passed on as a double, but the change record keeps it truncated:
            // 42.7 is recorded as 42.
            dm.setLevel(deviceId, newLevel, new DeviceChangeType() { changeType = ChangeType.Script, changeTypeName = "Script: " + sceneName, newLevel = (int)newLevel });
        }


        public void setPower(Guid deviceId, bool powered)
        {
            dm.setPower(deviceId, powered, new DeviceChangeType() { changeType = ChangeType.Script, changeTypeName = "Script: " + sceneName, newLevel = powered ? 0 : 255 });
        }

        public void setThermostatSetpoint(Guid deviceId, string setPointName, Decimal temperatureValue)
        {
            dm.setZWaveThermostatSetPoint(deviceId, setPointName, temperatureValue);
        }

        public void sendEmail(string subject, string body)
        {
            // The instance overloads send to the configured smtpToAddress.
            sendEmail(DBSettings.smtpToAddress, subject, body);
        }
        public void sendEmail(string subject, string body, List<System.IO.MemoryStream> attachments)
        {
            sendEmail(DBSettings.smtpToAddress, subject, body, attachments);
        }

        public static void sendEmail(string toAddress, string subject, string body)
        {
            sendEmail(toAddress, subject, body, null);
        }

        /// <summary>
        /// Returns as soon as the task is queued; send failures are only logged, so the caller
        /// cannot learn whether the mail went out.
        /// </summary>
        public static void sendEmail(string toAddress, string subject, string body, List<System.IO.MemoryStream> attachments)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    SmtpClient client = new SmtpClient();
                    client.Credentials = new NetworkCredential(DBSettings.smtpUserName, DBSettings.smtpPassword);
                    client.EnableSsl = DBSettings.smtpUseSsl;
                    client.Port = DBSettings.smtpPort;
                    client.Host = DBSettings.smtpServer;
                    MailMessage mail = new MailMessage();
                    if (attachments != null && attachments.Count > 0)
                    {
                        foreach (System.IO.MemoryStream ms in attachments)
                        {
                            // Every stream is attached inline under the same name, "image.jpg".
                            Attachment att = new Attachment(ms, "image.jpg");
                            att.ContentDisposition.Inline = true;
                            mail.Attachments.Add(att);
                        }
                    }

                    mail.To.Add(toAddress);
                    // The from address also serves as the display name.
                    mail.From = new System.Net.Mail.MailAddress(DBSettings.smtpFromAddress, DBSettings.smtpFromAddress, System.Text.Encoding.UTF8);

                    /* Set E-Mail Subject and Encoding */
                    mail.Subject = subject;
                    mail.SubjectEncoding = System.Text.Encoding.UTF8;

                    /* Set E-Mail Message Body and Encoding */
                    mail.Body = body;
                    mail.BodyEncoding = System.Text.Encoding.UTF8;
                    // The body is sent as HTML, so plain-text line breaks will not show.
                    mail.IsBodyHtml = true;
                    /* Send Email Message */
                    client.Send(mail);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Unable to send email", ex);
                }
                finally
                {
                    // The attachment streams are closed whether or not sending succeeded, so
                    // callers must not use them after handing them over.
                    if (attachments != null)
                    {
                        foreach (System.IO.MemoryStream ms in attachments)
                        {
                            try
                            {
                                ms.Close();
                                ms.Dispose();
                            }
                            catch { }
                        }
                    }
                }

            });
        }

        protected void showMessage(string message, string title)
        {
            // Forwards the message and title to the device manager with the flag set to false.
            dm.raiseControllerMessage(message, title, false);
        }
        protected void dismissMessage()
        {
            dm.raiseDismissControllerMessage();
        }

    }
}
