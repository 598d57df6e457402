/*
 * Presents one step of a scene as bindable properties and saves most edits through WebServiceProxy
 * as they happen. The step can be a device action, a pause, a camera preset, an HTTP call, a
 * notification or an e-mail. Its values live in three places: the first action's startValue and
 * endValue, the uri string and the metaData string. The blind, power, thermostat and colour
 * properties are different readings of those same fields. Colour bulbs round-trip through a lazily
 * built palette and a pipe-separated metaData string. HTTP, notification and e-mail fields come
 * from a dictionary parsed once from metaData, and edits to it are not written back to metaData or
 * saved here. Set sceneDevice, proxyDevice and the ids before using any setter that saves.
 */
using SELNERIO.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SELNERIO.InControl.Gui.HaProxy
{
    public class SceneProxyDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// Only noCommand checks this flag. Every other setter that saves calls WebServiceProxy
        /// whatever its value.
        /// </summary>
        public bool allowServiceCalls { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises PropertyChanged for the given name, or does nothing when no handler is attached.
        /// </summary>
        private void onPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }


        public HaProxyDevice proxyDevice { get; set; }

        public SceneDeviceDTO sceneDevice { get; set; }

        /// <summary>
        /// Returns Unknown until proxyDevice is assigned. The colour code checks this, so colour
        /// handling stays off until then.
        /// </summary>
        public HA.DeviceController.Common.DeviceType deviceType
        {
            get
            {
                if (proxyDevice != null)
                {
                    return proxyDevice.deviceType;
                }
                else
                {
                    return HA.DeviceController.Common.DeviceType.Unknown;
                }
            }
        }

        /// <summary>
        /// For Device and IpCamrea steps the name reads "Please Wait..." until proxyDevice is
        /// assigned. Every other type gets a fixed label.
        /// </summary>
        public string deviceName
        {
            get
            {
                if (commandType == SceneCommandType.Device)
                {
                    return proxyDevice != null ? proxyDevice.deviceName : "Please Wait...";
                }
                else if (commandType == SceneCommandType.Pause)
                {
                    return "Pause";
                }
                else if (commandType == SceneCommandType.IpCamrea)
                {
                    return proxyDevice != null ? proxyDevice.deviceName : "Please Wait...";
                }
                else if (commandType == SceneCommandType.HttpCommand)
                {
                    return "Http Command";
                }
                else if (commandType == SceneCommandType.NotificationCommand)
                {
                    return "Notification Command";
                }
                else if (commandType == SceneCommandType.SendEmailCommand)
                {
                    return "Send Email Command";
                }
                else
                {
                    return "Unknown type";
                }
            }
        }


        /// <summary>
        /// Kept only in memory. Changing it alone saves nothing; it reaches the service only inside
        /// the metaData string built by triggerColorWheelChanged.
        /// </summary>
        private int _whiteness = 0;
        public int whiteness
        {
            get
            {
                return _whiteness;
            }
            set
            {
                _whiteness = value;
                onPropertyChanged("whiteness");
            }
        }

        /// <summary>
        /// Reads and writes the first action's endValue. heatSetPoint and ipCameraPresetIndex read
        /// the same field.
        /// </summary>
        public int level
        {
            get
            {
                return firstAction.endValue;
            }
            set
            {
                firstAction.endValue = value;

                // Device steps need proxyDevice and its haDevice to be set, because the device id
                // is sent with the save. Pause steps use the shorter pause call. For any other
                // type the setter changes endValue and raises the event without saving.
                if (commandType == SceneCommandType.Device)
                {
                    WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, value, uri, metaData);
                }
                else if (commandType == SceneCommandType.Pause)
                {
                    WebServiceProxy.saveScenePause(sceneId, sceneDeviceId, commandOrder, value);
                }

                onPropertyChanged("level");
            }
        }

        /// <summary>
        /// The three blind flags share one endValue: 50 means stop, 0 means off, and any other
        /// value means on. Setting stop to false writes 0, so the blind reads as off.
        /// </summary>
        public bool blindStateStop {
            get
            {
                return firstAction.endValue == 50;
            }
            set
            {
                // Each blind setter saves and then raises all three flags, because changing one
                // changes the others' readings.
                firstAction.endValue = value ? 50 : 0;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, firstAction.endValue, uri, metaData);
                onPropertyChanged("blindStateOn");
                onPropertyChanged("blindStateStop");
                onPropertyChanged("blindStateOff");
            }
        }

        public bool blindStateOn
        {
            get
            {
                return firstAction.endValue != 0 && firstAction.endValue != 50;
            }
            set
            {
                // Setting on to true writes 255, so blindStateOn reads true. Setting it to false
                // writes 0, which reads as off rather than stop.
                firstAction.endValue = value ? 255 : 0;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, firstAction.endValue, uri, metaData);
                onPropertyChanged("blindStateStop");
                onPropertyChanged("blindStateOn");
                onPropertyChanged("blindStateOff");
            }
        }

        public bool blindStateOff
        {
            get
            {
                return firstAction.endValue == 0;
            }
            set
            {
                // The value is inverted: true writes 0, and false writes 255, which reads as on.
                firstAction.endValue = value ? 0 : 255;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, firstAction.endValue, uri, metaData);
                onPropertyChanged("blindStateOn");
                onPropertyChanged("blindStateOff");
                onPropertyChanged("blindStateStop");
            }
        }

        /// <summary>
        /// Same endValue, but only two states: any nonzero value is on. A blind-stop value of 50
        /// would read as on here.
        /// </summary>
        public bool powerStateOn
        {
            get
            {
                return firstAction.endValue != 0;
            }
            set
            {
                firstAction.endValue = value ? 255 : 0;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, firstAction.endValue, uri, metaData);
                onPropertyChanged("powerStateStop");
                onPropertyChanged("powerStateOn");
                onPropertyChanged("powerStateOff");
            }
        }

        public bool powerStateOff
        {
            get
            {
                return firstAction.endValue == 0;
            }
            set
            {
                firstAction.endValue = value ? 0 : 255;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, firstAction.endValue, uri, metaData);
                onPropertyChanged("powerStateOn");
                onPropertyChanged("powerStateOff");
                onPropertyChanged("powerStateStop");
            }
        }

        /// <summary>
        /// The cool set point is stored in startValue, while heatSetPoint uses endValue.
        /// </summary>
        public int coolSetPoint
        {
            get
            {
                return firstAction.startValue;
            }
            set
            {
                firstAction.startValue = value;
                // Uses a different save overload that takes both values cast to byte. Only the low
                // 8 bits are sent, so 300 would arrive as 44.
                WebServiceProxy.saveSceneDevice(sceneId, proxyDevice.haDevice.deviceId, sceneDeviceId, (byte)firstAction.startValue, (byte)firstAction.endValue);
            }

        }

        /// <summary>
        /// Same field as level. The thermostat and colour saves pass this as their value argument.
        /// </summary>
        public int heatSetPoint
        {
            get
            {
                return firstAction.endValue;
            }
            set
            {
                firstAction.endValue = value;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, value, uri, metaData);
            }
        }

        /// <summary>
        /// The system mode is stored as its enum name in metaData. When parsing fails, for example
        /// on a null or colour string, the getter returns the enum's default value.
        /// </summary>
        public HA.DeviceController.Common.ThermoSystemMode thermostatSystemMode
        {
            get
            {
                HA.DeviceController.Common.ThermoSystemMode result;
                Enum.TryParse(metaData, out result);
                return result;
            }
            set
            {
                metaData = value.ToString();
                // The save passes the new mode name as metaData and keeps the current heat set
                // point as the value.
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, heatSetPoint, uri, value.ToString());
            }
        }

        /// <summary>
        /// The fan mode is stored by name in uri rather than metaData, so both thermostat modes can
        /// be saved in one call.
        /// </summary>
        public HA.DeviceController.Common.ThermoFanMode thermostatFanMode
        {
            get
            {
                HA.DeviceController.Common.ThermoFanMode result;
                Enum.TryParse(uri, out result);
                return result;
            }
            set
            {
                uri = value.ToString();
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, heatSetPoint, value.ToString(), metaData);
            }
        }

        /// <summary>
        /// Reuses uri. The setter saves nothing but still raises the uri and sonosPlayInfo events
        /// through the uri setter.
        /// </summary>
        public string nestAwayState
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }

        /// <summary>
        /// Converts between the 0–255 range and the palette's 0–1 range. For example, 128 is stored
        /// as about 0.502 and reads back as 128, while a stored 0.5 reads as 127 because the cast
        /// truncates 127.5.
        /// </summary>
        public int red
        {
            set
            {
                // Reads m_palette directly, so Palette must have been read or assigned before this
                // setter or the getter runs.
                if (m_palette.Colors[0] != null)
                {
                    m_palette.Colors[0].R = (((double)value) / 255);
                    // Editing a colour channel clears whiteness before the save, so the saved
                    // string carries 0 as its last part.
                    whiteness = 0;
                    triggerColorWheelChanged();
                }
            }
            get
            {
                return m_palette.Colors[0] == null ? 0 : (int)(m_palette.Colors[0].R * 255);
            }
        }

        public int green
        {
            set
            {
                if (m_palette.Colors[0] != null)
                {
                    m_palette.Colors[0].G = (((double)value) / 255);
                    whiteness = 0;
                    triggerColorWheelChanged();
                }
            }
            get
            {
                return m_palette.Colors[0] == null ? 0 : (int)(m_palette.Colors[0].G * 255);
            }
        }

        public int blue
        {
            set
            {
                if (m_palette.Colors[0] != null)
                {
                    m_palette.Colors[0].B = (((double)value) / 255);
                    whiteness = 0;
                    triggerColorWheelChanged();
                }
            }
            get
            {
                return m_palette.Colors[0] == null ? 0 : (int)(m_palette.Colors[0].B * 255);
            }
        }

        /// <summary>
        /// Backing field of Palette. It is public, so it can be replaced without raising the
        /// Palette event.
        /// </summary>
        public ColorWheel.Core.Palette m_palette = null;
        public ColorWheel.Core.Palette Palette
        {
            set
            {
                m_palette = value;
            }
            // Built on first read. Only that first read raises the Palette event; later reads
            // return the cached palette.
            get
            {
                if (m_palette == null)
                {
                    m_palette = ColorWheel.Core.Palette.Create(new ColorWheel.Core.RGBColorWheel(), Colors.Green, ColorWheel.Core.PaletteSchemaType.Square, 2, 1.0, 0.9, 0.2, 1.0);
                    // After Colors[0] is changed and removed, the next colour becomes Colors[0],
                    // and all code below and the channel properties use that one. The
                    // Palette.Colors reads inside this getter return m_palette, which is already
                    // non-null.
                    m_palette.Colors[0].VectorIndex = 1;
                    m_palette.Colors[0].Brightness255 = 255;
                    m_palette.Colors.Remove(Palette.Colors[0]);

                    if (deviceType == HA.DeviceController.Common.DeviceType.ColorTemperatureBulb)
                    {
                        // Only an empty string falls back to the device status. A null metaData
                        // skips this and, failing the next test, gives white.
                        if (metaData == "")
                        {
                            metaData = proxyDevice.status;
                        }

                        if (!String.IsNullOrEmpty(metaData))
                        {
                            String[] parts = metaData.Split('|');
                            // Seven or more parts means the layout written by
                            // triggerColorWheelChanged: parts 3–5 are red, green and blue in
                            // 0–255, and part 6 is whiteness. For example,
                            // "0.3|0.3|200|255|128|0|40" gives R=1.0, G≈0.502, B=0 and whiteness
                            // 40. Parts that fail to parse count as 0.
                            if (parts.Length >= 7)
                            {
                                double r = 0;
                                Double.TryParse(parts[3], out r);
                                double g = 0;
                                Double.TryParse(parts[4], out g);
                                double b = 0;
                                Double.TryParse(parts[5], out b);
                                Palette.Colors[0].R = r / 255;
                                Palette.Colors[0].G = g / 255;
                                Palette.Colors[0].B = b / 255;
                                Palette.Colors[0].A = 1.0;
                                if (parts.Length >= 7)
                                {
                                    int w = 0;
                                    Int32.TryParse(parts[6], out w);
                                    whiteness = w;
                                }

                            }
                            else if (parts.Length >= 2)
                            {
                                double x = 0;
                                Double.TryParse(parts[0], out x);
                                double y = 0;
                                Double.TryParse(parts[1], out y);
                                try
                                {
                                    SELNERIO.Common.ColorUtil.RgbColor c = SELNERIO.Common.ColorUtil.colorFromXY(new SELNERIO.Common.Point(x, y));
                                    Palette.Colors[0].R = c.red;
                                    Palette.Colors[0].G = c.green;
                                    Palette.Colors[0].B = c.blue;
                                    Palette.Colors[0].A = c.alpha;
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            // With no stored or status data, the bulb starts fully white and
                            // opaque.
                            Palette.Colors[0].R = 1.0;
                            Palette.Colors[0].G = 1.0;
                            Palette.Colors[0].B = 1.0;
                            Palette.Colors[0].A = 1.0;
                        }
                    }
                    onPropertyChanged("Palette");
                }
                return m_palette;
            }
        }

        /// <summary>
        /// Turns the palette colour into metaData and saves it. It does this only for
        /// colour-temperature bulbs; for any other device type it does nothing.
        /// </summary>
        public void triggerColorWheelChanged()
        {
            if (deviceType == HA.DeviceController.Common.DeviceType.ColorTemperatureBulb)
            {
                SELNERIO.Common.Point goodPoint = SELNERIO.Common.ColorUtil.RGBToXY(Palette.Colors[0].R, Palette.Colors[0].G, Palette.Colors[0].B);
                metaData = string.Format("{0}|{1}", goodPoint.x, goodPoint.y);
                // This second assignment replaces the first. The saved layout is x and y to four
                // decimals, then level, then R, G and B scaled back to 0–255 and left unrounded,
                // then whiteness. For example, R=1, G=0.5, B=0, level 200 and whiteness 0 give
                // "x|y|200|255|127.5|0|0". The Palette getter reads this layout back.
                metaData = String.Format("{0:0.0000}|{1:0.0000}|{2:0}|{3}|{4}|{5}|{6}", goodPoint.x, goodPoint.y, level, Palette.Colors[0].R * 255, Palette.Colors[0].G * 255, Palette.Colors[0].B * 255, whiteness);
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, heatSetPoint, uri, metaData);

                // Raised after the save so bound channel controls show the stored colour.
                onPropertyChanged("red");
                onPropertyChanged("blue");
                onPropertyChanged("green");
            }
        }

        /// <summary>
        /// Rebuilt on every read. ToList is called twice and element 0 is returned. When actions is
        /// empty, a newly constructed NodeActionDTO is returned, so values written through it are
        /// not kept on sceneDevice. sceneDevice must be set, or the read throws.
        /// </summary>
        public NodeActionDTO firstAction
        {
            get
            {
                NodeActionDTO nodeAction = new NodeActionDTO();
                if (sceneDevice.actions.ToList().Count > 0)
                {
                    nodeAction = sceneDevice.actions.ToList()[0];
                }
                return nodeAction;
            }
        }

        private String _uri;
        public String uri
        {
            get
            {
                return _uri;
            }
            // Also raises sonosPlayInfo, because that text is derived from uri.
            set
            {
                _uri = value;
                onPropertyChanged("uri");
                onPropertyChanged("sonosPlayInfo");
            }
        }

        private String _metaData;
        public String metaData
        {
            get
            {
                return _metaData;
            }
            set
            {
                _metaData = value;
                onPropertyChanged("metaData");
            }
        }

        /// <summary>
        /// Parsed from metaData on the first read where metaData is non-null, then cached. Later
        /// changes to metaData do not re-parse it. If parsing throws, the exception is discarded
        /// and the next read tries again.
        /// </summary>
        private Dictionary<String, Object> _commandValues;
        public Dictionary<String, Object> commandValues
        {
            get
            {
                if (_commandValues == null && metaData != null)
                {
                    try
                    {
                        _commandValues = SELNERIO.Common.JsonUtil.getMetaDictionary(metaData);
                    }
                    catch (Exception ex)
                    {
                        String message = ex.Message;
                    }
                }
                return _commandValues;
            }
            set
            {
                _commandValues = value;
            }
        }

        /// <summary>
        /// This and the other dictionary-backed getters return "" when the dictionary or key is
        /// missing, and null when the stored value is not a string.
        /// </summary>
        public String notificationCommandTitle
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.NotificationCommandData.Title.ToString()))
                    {
                        return commandValues[SELNERIO.Common.NotificationCommandData.Title.ToString()] as String;
                    }
                }
                return "";
            }
            // This and the other dictionary-backed setters need commandValues to be non-null, or
            // the indexer assignment throws. They only change the in-memory dictionary: nothing is
            // saved and no event is raised.
            set
            {
                commandValues[SELNERIO.Common.NotificationCommandData.Title.ToString()] = value;
            }
        }

        public String notificationCommandSubText
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.NotificationCommandData.SubText.ToString()))
                    {
                        return commandValues[SELNERIO.Common.NotificationCommandData.SubText.ToString()] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues[SELNERIO.Common.NotificationCommandData.SubText.ToString()] = value;
            }
        }

        /// <summary>
        /// Returns null only when the dictionary or key is missing. A value that fails to parse
        /// comes back as Guid.Empty, not null.
        /// </summary>
        public Guid? notificationCommandDeviceId
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.NotificationCommandData.DeviceId.ToString()))
                    {
                        var deviceId = new Guid();
                        Guid.TryParse(commandValues[SELNERIO.Common.NotificationCommandData.DeviceId.ToString()] as String, out deviceId);
                        return deviceId;
                    }
                }
                return null;
            }
            set
            {
                // Stored as a string so the getter can parse it back. A null device id is stored
                // as "".
                commandValues[SELNERIO.Common.NotificationCommandData.DeviceId.ToString()] = value != null ? value.ToString() : "";
            }
        }

        public String sendEmailSubject
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.SendEmailCommandData.Subject.ToString()))
                    {
                        return commandValues[SELNERIO.Common.SendEmailCommandData.Subject.ToString()] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues[SELNERIO.Common.SendEmailCommandData.Subject.ToString()] = value;
            }
        }

        public String sendEmailBody
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.SendEmailCommandData.Body.ToString()))
                    {
                        return commandValues[SELNERIO.Common.SendEmailCommandData.Body.ToString()] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues[SELNERIO.Common.SendEmailCommandData.Body.ToString()] = value;
            }
        }

        /// <summary>
        /// Uses the literal key "EmailAddress", unlike subject and body, which use the
        /// SendEmailCommandData enum names.
        /// </summary>
        public String sendEmailCommandEmailAddress
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey("EmailAddress"))
                    {
                        return commandValues["EmailAddress"] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues["EmailAddress"] = value;
            }
        }

        #region http
        /// <summary>
        /// Also keyed by a literal name, unlike the other HTTP fields, which use the
        /// HttpCommandData enum names.
        /// </summary>
        public String httpCommandServerUrl
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey("ServerUrl"))
                    {
                        return commandValues["ServerUrl"] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues["ServerUrl"] = value;
            }
        }

        public String httpVerb
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.HttpCommandData.Verb.ToString()))
                    {
                        return commandValues[SELNERIO.Common.HttpCommandData.Verb.ToString()] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues[SELNERIO.Common.HttpCommandData.Verb.ToString()] = value;
            }
        }

        public String httpData
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.HttpCommandData.Data.ToString()))
                    {
                        return commandValues[SELNERIO.Common.HttpCommandData.Data.ToString()] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues[SELNERIO.Common.HttpCommandData.Data.ToString()] = value;
            }
        }

        public String httpHeaders
        {
            get
            {
                if (commandValues != null)
                {
                    if (commandValues.ContainsKey(SELNERIO.Common.HttpCommandData.Headers.ToString()))
                    {
                        return commandValues[SELNERIO.Common.HttpCommandData.Headers.ToString()] as String;
                    }
                }
                return "";
            }
            set
            {
                commandValues[SELNERIO.Common.HttpCommandData.Headers.ToString()] = value;
            }
        }
        #endregion

        /// <summary>
        /// Built from uri and metaData by SonosHelper. An empty or null uri gives a fixed notice
        /// instead.
        /// </summary>
        public String sonosPlayInfo
        {
            get
            {
                if (String.IsNullOrEmpty(uri) == true)
                {
                    return "This Sonos device is not set to play music.";
                }
                return SonosHelper.parseTitle(uri, metaData);
            }
            // Setting this property has no effect; the text always comes from uri and metaData.
            set
            {
            }
        }

        public Guid sceneId
        {
            get;
            set;
        }

        /// <summary>
        /// Shares endValue with level and saves unconditionally. proxyDevice must be set before it
        /// is used.
        /// </summary>
        public int ipCameraPresetIndex
        {
            get
            {
                return firstAction.endValue;
            }
            set
            {
                firstAction.endValue = value;
                WebServiceProxy.saveSceneDevice(sceneId, sceneDeviceId, proxyDevice.haDevice.deviceId, commandOrder, value, uri, metaData);
                onPropertyChanged("ipCameraPresetIndex");
            }
        }
        

        public Guid sceneDeviceId { get; set; }

        public SceneCommandType commandType { get; set; }

        public int commandOrder { get; set; }

        private bool _noCommand = false;
        /// <summary>
        /// Unlike the other setters, this one saves only when allowServiceCalls is true and raises
        /// no PropertyChanged. When the flag is false, the value changes only locally.
        /// </summary>
        public bool noCommand
        {
            get
            {
                return _noCommand;
            }
            set
            {
                if (allowServiceCalls == true)
                {
                    WebServiceProxy.setSceneDeviceNoCommand(sceneId, sceneDeviceId, value);
                }
                _noCommand = value;
            }
        }
    }
}
