/*
 * Stores application settings as name/value rows in a database table and exposes them as typed
 * static properties. Each getter reads a row through getSetting, converts the text to an int,
 * bool, enum, address or GUID, and falls back to a fixed default when the row is missing or
 * unreadable. Each setter turns the value back into text and calls setSetting, which updates the
 * row if it exists or inserts it otherwise, then saves. Enum-keyed reads also copy each result
 * into a shared cache, which is returned only when a later database read throws. A few getters
 * write their default back on first read, so later reads find a stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;
using SELNERIO.HA.DeviceController.Common;
using System.Net;
using System.Data.SqlServerCe;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace SELNERIO.ZWave.BusinessObjects
{
	public class DBSettings
	{
        #region constants
        /// <summary>
        /// Holds the last value read for each SettingType name, including null for a missing row.
        /// It is only written by the enum overload of getSetting, under a lock on the dictionary
        /// itself, and only read when that overload's query fails; setSetting never updates it.
        /// </summary>
        private static Dictionary<string, string> settingCache = new Dictionary<string, string>();
        #endregion

        #region properties

        public static UsbStickType usbStickType
        {
            get
            {
                // A failed read comes back from getSetting as an empty string rather than null, so
                // both are checked here before parsing.
                string usbType = getSetting(SettingType.UsbStickType);
                if (usbType == null || usbType == "")
                    return UsbStickType.None;

                // The setter stores the numeric value, and Enum.Parse accepts digit strings as
                // well as member names, so a stored "2" parses back to the member whose value is
                // 2. A string that is neither throws to the caller.
                return (UsbStickType)Enum.Parse(typeof(UsbStickType), usbType);
            }
            set
            {
                setSetting(SettingType.UsbStickType, ((int)value).ToString());
            }
        }

        public static int openZWaveComPort
        {
            get
            {
                int port;
                // TryParse fails on null, an empty string or non-numeric text, so each of those
                // gives 0.
                if (int.TryParse(getSetting(SettingType.OpenZWaveComPort), out port))
                    return port;
                return 0;
            }
            set
            {
                setSetting(SettingType.OpenZWaveComPort, value.ToString());
            }
        }

        public static int clipsalControlPort
        {
            get
            {
                int port;
                // Same pattern as the two port properties that follow, each with its own fixed
                // default port when the stored text is not a valid integer.
                if (int.TryParse(getSetting(SettingType.clipsalControlPort), out port))
                    return port;
                else
                    return 20023;
            }
            set
            {
                setSetting(SettingType.clipsalControlPort, value.ToString());
            }
        }

        public static int clipsalEventPort
        {
            get
            {
                int port;
                if (int.TryParse(getSetting(SettingType.clipsalEventPort), out port))
                    return port;
                else
                    return 20024;
            }
            set
            {
                setSetting(SettingType.clipsalEventPort, value.ToString());
            }
        }

        public static int clipsalStatusPort
        {
            get
            {
                int port;
                if (int.TryParse(getSetting(SettingType.clipsalStatusPort), out port))
                    return port;
                else
                    return 20025;
            }
            set
            {
                setSetting(SettingType.clipsalStatusPort, value.ToString());
            }
        }

        public static IPAddress clipsalHostAddress
        {
            get
            {
                string ipAddress = getSetting(SettingType.clipsalHost);
                IPAddress address;
                // An unparseable or missing host falls back to the loopback address.
                if (ipAddress != null && IPAddress.TryParse(ipAddress, out address))
                    return address;
                else
                    return new IPAddress(new byte[] {127,0,0,1});
            }
            set
            {
                setSetting(SettingType.clipsalHost, value.ToString());
            }
        }

        public static string clipsalProjectAddress
        {
            get
            {
                // Only a null result, meaning no row, takes the default; any stored text, even
                // empty, is returned as it is.
                return getSetting(SettingType.clipsalProjectAddress) ?? "//HOME/254";
            }
            set
            {
                setSetting(SettingType.clipsalProjectAddress, value);
            }
        }

        public static TemperaturePreferance temperaturePreference {
            get
            {
                string value = getSetting(SettingType.TemperatureDisplay);
                // Stored as the numeric enum value by the setter; a missing row gives Sensor,
                // while text that is not a valid name or number makes Enum.Parse throw.
                if (value == null)
                    return TemperaturePreferance.Sensor;

                return (TemperaturePreferance)Enum.Parse(typeof(TemperaturePreferance), value);
            }
            set
            {
                setSetting(SettingType.TemperatureDisplay, ((int)value).ToString());
            }
        }

        /// <summary>
        /// Gets the setting for the HTTP server port.
        /// </summary>
        public static int serverBindPort
        {
            get
            {
                string result = getSetting(SettingType.ServerBindPort);
                // On first read the default is written to the table, so later reads take the parse
                // path. A stored value that is not a number, including the empty string returned
                // after a failed read, makes int.Parse throw to the caller.
                if (result == null)
                {
                    setSetting(SettingType.ServerBindPort, "1178");
                    return 1178;
                }
                else
                    return int.Parse(result);
            }
            set
            {
                setSetting(SettingType.ServerBindPort, value.ToString());
            }
        }

        /// <summary>
        /// Gets the setting for the HTTP server bind address (localhost or 0.0.0.0)
        /// </summary>
        public static string serverBindAddress
        {
            get
            {
                string result = getSetting(SettingType.ServerBindAddress);
                if (result == null)
                    return "localhost";
                else
                    return result.ToString();
            }
            set
            {
                setSetting(SettingType.ServerBindAddress, value);
            }
        }

        public static bool showSetupDialog
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.ShowSetupDialog);
                    if (result == null)
                        return true;

                    bool found = true;
                    // TryParse sets its out argument to false whenever parsing fails, so the
                    // initial true only matters for the null case above: stored text other than
                    // "true" or "false" in any letter case reads as false.
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    // Exceptions from getSetting, such as failing to create the context, show the
                    // dialog.
                    return true;
                }
            }
            set
            {
                setSetting(SettingType.ShowSetupDialog, value.ToString());
            }
        }

        public static bool showWhatsNew
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.ShowWhatNew);
                    if (result == null)
                        return true;

                    bool found = true;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return true;
                }
            }
            set
            {
                setSetting(SettingType.ShowWhatNew, value.ToString());
            }
        }

        public static bool isCloudOnline
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.IsCloudOnline);
                    if (result == null)
                        return true;

                    bool found = true;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    // Unlike the two flags above, an exception here reads as offline, while a
                    // missing row still reads as online.
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.IsCloudOnline, value.ToString());
            }
        }

        /// <summary>
        /// Uses the string overload with a key built from the version, for example "WhatsNew1.2"
        /// for Version(1, 2). That overload returns null on any error, so errors and missing rows
        /// both show the message. A null version throws before any lookup.
        /// </summary>
        public static bool showWhatsNewForVersion(Version forVersion)
        {
            string result = getSetting("WhatsNew" + forVersion.ToString());
            if (result == null)
                return true;

            bool found = true;
            bool.TryParse(result, out found);
            return found;
        }
        
        public static bool recoveryMode
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.RecoveryMode);
                    if (result == null)
                        return false;

                    // This and the similar flags below default to false both for a missing row and
                    // for an exception.
                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.RecoveryMode, value.ToString());
            }
        }

        public static bool bigButtons
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.BigButtons);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.BigButtons, value.ToString());
            }
        }

        public static bool resendOnFailure
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.ResendOnFailure);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.ResendOnFailure, value.ToString());
            }
        }

        public static int resendAttempts
        {
            get
            {
                string result = getSetting(SettingType.ResendAttempts);
                if (result == null)
                {
                    // Like serverBindPort, the default is persisted on first read, and non-numeric
                    // stored text throws from int.Parse.
                    setSetting(SettingType.ResendAttempts, "2");
                    return 2;
                }
                else
                    return int.Parse(result);
            }
            set
            {
                setSetting(SettingType.ResendAttempts, value.ToString());
            }
        }

        public static int resendDelay
        {
            get
            {
                string result = getSetting(SettingType.ResendDelay);
                if (result == null)
                {
                    // The default of 2000 is persisted on first read; the unit is decided by
                    // whoever consumes this value.
                    setSetting(SettingType.ResendDelay, "2000");
                    return 2000;
                }
                else
                    return int.Parse(result);
            }
            set
            {
                setSetting(SettingType.ResendDelay, value.ToString());
            }
        }

        /// <summary>
        /// Writes "False" under the same version-based key that showWhatsNewForVersion reads, so
        /// later calls for that version return false.
        /// </summary>
        public static void hideWhatsNew(Version forVersion)
        {
            setSetting("WhatsNew" + forVersion.ToString(), false.ToString());
        }

        public static bool showHiddenDevices
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.DisplayHiddenDevices);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.DisplayHiddenDevices, value.ToString());
            }
        }

        public static bool usbStickError
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.UsbStickConnectionError);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.UsbStickConnectionError, value.ToString());
            }
        }

        public static bool usbStickSearching
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.UsbStickSearching);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.UsbStickSearching, value.ToString());
            }
        }

        public static bool hasActiveNetworkQuery
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.ActiveNetworkQuery);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.ActiveNetworkQuery, value.ToString());
            }
        }

        public static bool usbTest
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.TestUsbStick);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // Writes the test flag first and then, only when starting a test, clears the connected
            // flag; these are two separate saves, so a failure in the second leaves the test flag
            // set.
            set
            {
                setSetting(SettingType.TestUsbStick, value.ToString());
                if (value == true)
                    usbConnected = false;
            }
        }

        public static bool usbConnected
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.UsbConnected);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.UsbConnected, value.ToString());
            }
        }

        public static bool usbStickConfirmedFound
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.UsbStickConfirmFound);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.UsbStickConfirmFound, value.ToString());
            }
        }

        public static bool requiresPassword
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.RequiresPassword);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.RequiresPassword, value.ToString());
            }
        }

        public static bool enhancedSecurityEnabled
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.EnhancedSecurityEnabled);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.EnhancedSecurityEnabled, value.ToString());
            }
        }

        public static string password
        {
            get
            {
                // A missing row reads as an empty string rather than null.
                return getSetting(SettingType.Password) ?? "";
            }
            set
            {
                setSetting(SettingType.Password, value);
            }
        }

        public static string smtpUserName
        {
            get
            {
                // The mail properties that return strings pass the stored text through, so a
                // missing row gives null.
                return getSetting(SettingType.SmtpUserName);
            }
            set
            {
                setSetting(SettingType.SmtpUserName, value);
            }
        }

        public static string smtpToAddress
        {
            get
            {
                return getSetting(SettingType.SmtpToAddress);
            }
            set
            {
                setSetting(SettingType.SmtpToAddress, value);
            }
        }

        public static string smtpPassword
        {
            get
            {
                return getSetting(SettingType.SmtpPassword);
            }
            set
            {
                setSetting(SettingType.SmtpPassword, value);
            }
        }

        public static string smtpServer
        {
            get
            {
                return getSetting(SettingType.smtpServer);
            }
            set
            {
                setSetting(SettingType.smtpServer, value);
            }
        }

        public static bool smtpUseSsl
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.smtpUseSsl);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.smtpUseSsl, value.ToString());
            }
        }

        public static bool logSceneData
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.logSceneData);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.logSceneData, value.ToString());
            }
        }

        public static int smtpPort
        {
            get
            {
                int port;
                // A missing or non-numeric port reads as 587.
                if (int.TryParse(getSetting(SettingType.smtpPort), out port))
                    return port;
                return 587;
            }
            set
            {
                setSetting(SettingType.smtpPort, value.ToString());
            }
        }

        public static string smtpFromAddress
        {
            get
            {
                return getSetting(SettingType.smtpFromAddress);
            }
            set
            {
                setSetting(SettingType.smtpFromAddress, value);
            }
        }

        public static double latitude
        {
            get
            {
                string val = getSetting(SettingType.Latitude);
                double result = 0;
                // A missing or unparseable value reads as 0. Both ToString in the setter and
                // TryParse here use the current culture, so values round-trip as long as that
                // culture does not change.
                double.TryParse(val, out result);
                return result;
            }
            set
            {
                setSetting(SettingType.Latitude, value.ToString());
            }
        }

        public static double longitude
        {
            get
            {
                string val = getSetting(SettingType.Longitude);
                double result = 0;
                double.TryParse(val, out result);
                return result;
            }
            set
            {
                setSetting(SettingType.Longitude, value.ToString());
            }
        }

        public static int guiUpdateFrequency
        {
            get
            {
                string val = getSetting(SettingType.GuiUpdateFrequency);
                // The initial 5 is overwritten by TryParse, so the failure branch resets it.
                int result = 5;
                if (!int.TryParse(val, out result))
                    result = 5;

                // Enforces a floor of 5 on read: a stored "3" reads as 5, "12" reads as 12. The
                // setter does not clamp, so a smaller value can be stored and is still read back
                // as 5.
                if (result < 5)
                    result = 5;

                return result;
            }
            set
            {
                setSetting(SettingType.GuiUpdateFrequency, value.ToString());
            }
        }

        public static bool runAsService {
            get {
                try {
                    string result = getSetting(SettingType.RunAsService);
                    if (result == null)
                        return false;

                    // No initial value is needed because TryParse always assigns its out argument.
                    bool found;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception) {
                    return false;
                }
            }
            set{
                setSetting(SettingType.RunAsService, value.ToString());
            }
        }

        public static String uniqueId
        {
            get
            {
                Guid id;
                string uniqueId = getSetting(SettingType.installGuid);
                // The first read creates a new GUID and stores it, so every later read returns the
                // same identifier.
                if (uniqueId == null) {
                    id = Guid.NewGuid();
                    setSetting(SettingType.installGuid, id.ToString());
                }
                else {
                    // Stored text that is not a GUID, including the empty string returned after a
                    // failed read, throws FormatException to the caller.
                    id = new Guid(uniqueId);
                }

                return id.ToString();
            }
        }
        #endregion; 
         #region methods

        /// <summary>
        /// Looks up the row named after the enum member and returns its value, or null when no row
        /// exists. The context is created outside the try, so a failure there propagates; only a
        /// failing query falls back to the cache.
        /// </summary>
        public static string getSetting(SettingType settingName)
        {
			using (zwaveEntities data = Context.getContext()) {
                string settingStr = settingName.ToString();
                string value = "";
                try {
                    // The cache is refreshed on every successful read, so it always holds the
                    // newest value seen for each name, null included.
                    value = data.Settings.Where(s => s.settingName == settingStr).Select(s => s.settingValue).FirstOrDefault();
                    lock (settingCache) {
                        if (!settingCache.ContainsKey(settingStr)) {
                            settingCache.Add(settingStr, value);
                        }
                        else {
                            settingCache[settingStr] = value;
                        }
                    }
                }
                catch {
                    // Returns the last value read before the failure; a name never read
                    // successfully gives an empty string, not null.
                    if (settingCache.ContainsKey(settingStr))
                        return settingCache[settingStr];

                    return "";
                }
                return value;
            }
        }

        public static bool getShouldDisableAfterFailedPolls {
            get {
                try {
                    // Same pattern as the other false-by-default flags.
                    string result = getSetting(SettingType.shouldDisablePollAfterFailure);
                    if (result == null)
                        return false;

                    bool found;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception) {
                    return false;
                }
            }
            set {
                setSetting(SettingType.shouldDisablePollAfterFailure, value.ToString());
            }
        }

        /// <summary>
        /// Used for keys that are not SettingType members. Unlike the enum overload it neither
        /// reads nor fills the cache, and it logs any error and returns null, so callers cannot
        /// tell a failure from a missing row.
        /// </summary>
        public static string getSetting(string settingName)
        {
            try
            {
                using (zwaveEntities data = Context.getContext())
                {
                    return data.Settings.Where(s => s.settingName == settingName).Select(s => s.settingValue).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during getSetting", ex);
                return null;
            }
        }

        public static string getZwKey()
        {
            try
            {
                string key = getSetting("zwky");
                // The default key is returned but not stored, so each read returns it again until
                // setZwKey writes a value.
                if (key == null)
                {
                    key = "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";
                }
                return key;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void setZwKey(string key)
        {
            try
            {
                // setSetting(string) already logs and swallows its own exceptions; this catch only
                // covers anything beyond that.
                setSetting("zwky", key);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Inserts the row when none exists with this name, then sets its value and saves in the
        /// same context. Exceptions are not caught here and reach the caller, and the read cache is
        /// not touched, so the new value is only cached after the next successful read.
        /// </summary>
        public static void setSetting(SettingType settingName, string value)
        {
			using (zwaveEntities data = Context.getContext()) {
                string settingStr = settingName.ToString();
                Setting s = (from sett in data.Settings where sett.settingName == settingStr select sett).FirstOrDefault();
                if (s == null)
                {
                    s = new Setting();
                    s.settingName = settingName.ToString();
                    data.Settings.AddObject(s);
                }
                s.settingValue = value;
                data.SaveChanges();
            }
        }

        /// <summary>
        /// Same insert-or-update steps as the enum overload, but any exception is logged and
        /// swallowed, so the caller is not told whether the value was saved.
        /// </summary>
        public static void setSetting(string settingName, string value)
        {
            try
            {
                using (zwaveEntities data = Context.getContext())
                {
                    Setting s = (from sett in data.Settings where sett.settingName == settingName select sett).FirstOrDefault();
                    if (s == null)
                    {
                        s = new Setting();
                        s.settingName = settingName.ToString();
                        data.Settings.AddObject(s);
                    }
                    s.settingValue = value;
                    data.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during setSetting", ex);
            }
        }

        /// <summary>
        /// Built from constants on each call rather than read from the settings table.
        /// </summary>
        public static DateTime expireDate
        { 
            get
            {
                return new DateTime(2012, 6, 14);
            }
        }
        #endregion

        public static bool showBetaMessage
        {
            get
            {
                // Uses the string overload, so a read error counts as a missing row.
                string result = getSetting("lastBetaMessage");
                DateTime lastMessage;
                if (result == null)
                {
                    // With no stored time the elapsed span is huge, so the message shows.
                    // Unparseable text has the same effect, because TryParse sets its out argument
                    // to MinValue on failure.
                    lastMessage = DateTime.MinValue;
                }
                else
                {
                    DateTime.TryParse(result, out lastMessage);
                }

                // True once at least 15 days have passed since the stored time: a time stored 10
                // days ago gives false, one stored 20 days ago gives true.
                return ((new TimeSpan(DateTime.Now.Ticks - lastMessage.Ticks)).TotalDays >= 15);
            }
            set
            {
                // Only hiding the message records anything; assigning true leaves the stored time
                // unchanged.
                if (value == false)
                {
                    setSetting("lastBetaMessage", DateTime.Now.ToString());
                }
            }
        }

        public static bool useZWaveController
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.useZWaveController);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.useZWaveController, value.ToString());
            }
        }

        public static bool useClipsalController
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.useClipsalController);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.useClipsalController, value.ToString());
            }
        }

        public static bool useSonosController
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.useSonosController);
                    if (result == null)
                        return false;

                    bool found = false;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set
            {
                setSetting(SettingType.useSonosController, value.ToString());
            }
        }

        public static bool usePridevexZWave
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.usePridevexZWave);
                    // Unlike the controller flags above, this one defaults to true for a missing
                    // row and for an exception, while stored text that does not parse still reads
                    // as false.
                    if (result == null)
                        return true;

                    bool found = true;
                    bool.TryParse(result, out found);
                    return found;
                }
                catch (Exception)
                {
                    return true;
                }
            }
            set
            {
                setSetting(SettingType.usePridevexZWave, value.ToString());
            }
        }

        public static string sig
        {
            get
            {
                return getSetting(SettingType.sig);
            }
            set
            {
                setSetting(SettingType.sig, value);
            }
        }

        public static String zwaveGatewayIp
        {
            get
            {
                return getSetting(SettingType.zwaveGatewayIp);
            }
            set
            {
                setSetting(SettingType.zwaveGatewayIp, value);
            }
        }

        public static int zwaveGatewayPort
        {
            get
            {
                int port = 0;
                // A missing or non-numeric value leaves port at 0, since TryParse assigns 0 on
                // failure.
                int.TryParse(getSetting(SettingType.zwaveGatewayPort), out port);
                return port;
            }
            set
            {
                setSetting(SettingType.zwaveGatewayPort, value.ToString());
            }
        }
        /// <summary>
        /// These four pass the stored text through, so a missing row gives null.
        /// </summary>
        public static string controlChannelId
        {
            get { return getSetting(SettingType.controlChannelId); }
            set { setSetting(SettingType.controlChannelId, value); }
        }
        public static string channelId
        {
            get { return getSetting(SettingType.channelId); }
            set { setSetting(SettingType.channelId, value); }
        }
        public static string cloudUserName
        {
            get { return getSetting(SettingType.cloudUserName); }
            set { setSetting(SettingType.cloudUserName, value); }
        }
        public static string cloudPassword
        {
            get { return getSetting(SettingType.cloudPassword); }
            set { setSetting(SettingType.cloudPassword, value); }
        }

        public static int directConnectPort
        {
            get
            {
                try
                {
                    string result = getSetting(SettingType.DirectConnectPort);
                    if (result == null)
                    {
                        // The default is persisted on first read. Any exception, including
                        // int.Parse failing on non-numeric text, returns the default without
                        // writing it.
                        setSetting(SettingType.DirectConnectPort, "8711");
                        return 8711;
                    }
                    else
                        return int.Parse(result);
                }
                catch
                {
                    return 8711;
                }
            }
            set
            {
                setSetting(SettingType.DirectConnectPort, value.ToString());
            }
        }

        /// <summary>
        /// Returns every row as a new DBSettings instance. ToList runs the query before the using
        /// block disposes the context, so the list can be used afterwards.
        /// </summary>
        public static List<DBSettings> getSettings()
        {
            using (zwaveEntities data = Context.getContext())
            {
                return data.Settings.Select(s => new DBSettings { settingName = s.settingName, settingValue = s.settingValue }).ToList();
            }
        }

        public DBSettings()
        {
        }

        /// <summary>
        /// Instance members only carry one name/value pair for getSettings; none of the static
        /// members read them.
        /// </summary>
        public string settingName { get; set; }
        public string settingValue { get; set; }
    }
    /// <summary>
    /// Each member's name, via ToString, is the key stored in the table, so renaming a member makes
    /// its property read a different row and leaves the old row unread. Reordering or adding
    /// members does not affect stored rows.
    /// </summary>
    public enum SettingType
    {
        UsbStickType,
        MaxEventsShown,
        TemperatureDisplay,
        ServerBindPort,
        ServerBindAddress,
        ShowWhatNew,
        ShowSetupDialog,
        DeviceConfiguration,
        UsbStickConnectionError,
        UsbStickSearching,
        ActiveNetworkQuery,
        UsbConnected,
        TestUsbStick,
        OpenZWaveComPort,
        RecoveryMode,
        UsbStickConfirmFound,
        RequiresPassword,
        Password,
        BigButtons,
        IsCloudOnline,
        ResendOnFailure,
        ResendAttempts,
        ResendDelay,
        DisplayHiddenDevices,
        SmtpUserName,
        SmtpToAddress,
        SmtpPassword,
        smtpServer,
        smtpUseSsl,
        smtpPort,
        smtpFromAddress,
        installGuid,
        Latitude,
        Longitude,
        logSceneData,
        PhilipsHueInitialized,
        SetupPhilipsHue,
        EnhancedSecurityEnabled,
        GuiUpdateFrequency,
        RunAsService,
        useZWaveController,
        useClipsalController,
        useSonosController,
        usePridevexZWave,
        clipsalControlPort,
        clipsalStatusPort,
        clipsalEventPort,
        clipsalHost,
        clipsalProjectAddress,
        sig,
        zwaveGatewayIp,
        zwaveGatewayPort,
        controlChannelId,
        channelId,
        cloudUserName,
        cloudPassword,
        DirectConnectPort,
        shouldDisablePollAfterFailure
    }
}
