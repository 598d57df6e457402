/*
 * Fills text templates by replacing each "<device[N].property>" placeholder with that device's
 * level, name or status, fetched through the retrieveDevice callback. Afterwards "<now>" in three
 * casings becomes the current time. Null text gives an empty string.
 */
using System;
using System.Text.RegularExpressions;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common
{
    public class TextParser
    {
        public delegate HaDevice RequestHaDeviceEventHandler(int shortId);

        public static string parseData(string text, Func<int, TriggerMetaData, HaDevice> retrieveDevice, TriggerMetaData triggerMetaData)
        {
            if (text == null)
            {
                return "";
            }

            // Rewrites "<device[triggeringDevice].name>" as "<device[0].name>" so it matches the
            // numeric pattern; id 0 then goes to retrieveDevice together with triggerMetaData.
            text = text.Replace("[triggeringDevice]", "[0]");

            // The digits may be empty and the property ends at the first '>', so "<device[].name>"
            // matches with id 0, while whitespace inside a placeholder stops it from matching.
            Regex devicePattern = new Regex(@"<device\[[0-9]*\]\.\S+?>");
            var matches = devicePattern.Matches(text);
            var match = devicePattern.Match(text);
            foreach (var matchedForDevice in matches)
            {
                if (retrieveDevice != null)
                {
                    var propertyName = "";
                    var deviceShortId = 0;
                    // "<device[12].level>" splits into "<device", "12" and ".level>", giving id 12
                    // and property "level".
                    string[] textSplit = matchedForDevice.ToString().Split('[',']');
                    // With any other number of parts the id stays 0 and the property stays empty,
                    // so a found device replaces the placeholder with an empty string.
                    if (textSplit.Length == 3)
                    {
                        int.TryParse(textSplit[1], out deviceShortId);
                        propertyName = textSplit[2].Trim('.', '>');
                    }

                    // Called once per match, including repeated placeholders; when it returns
                    // null, the placeholder stays in the text unchanged.
                    var device = retrieveDevice(deviceShortId, triggerMetaData);
                    if (device != null)
                    {
                        var newText = "";

                        // Unknown property names give an empty string, so the placeholder is
                        // removed rather than left in place.
                        switch (propertyName.ToLower())
                        {
                            case "level":
                                newText = device.level.ToString();
                                break;
                            case "name":
                                newText = device.name;
                                break;
                            case "status":
                                newText = device.getStatus();
                                break;
                        }

                        // Replace removes every copy of this placeholder at once, so later matches
                        // of the same text find nothing left to replace.
                        text = text.Replace(matchedForDevice.ToString(), newText);
                    }
                }
            }

            // Only these three casings are recognised; "{0:g}" gives the current culture's short
            // date and short time.
            text = text.Replace("<now>", "" + string.Format("{0:g}", System.DateTime.Now));
            text = text.Replace("<Now>", "" + string.Format("{0:g}", System.DateTime.Now));
            text = text.Replace("<NOW>", "" + string.Format("{0:g}", System.DateTime.Now));

            return text;
        }
    }
}
