/*
 * Brings the local database up to the schema the program expects and keeps its logs trimmed.
 * checkHealth runs under a static lock. It creates the store from the embedded Init.sql when it is
 * missing, then collects embedded scripts whose file names parse as versions above the stored
 * version. It runs those scripts in ascending order through executeScript and records each one
 * with setDbVersion. getResource reads script text from one of two embedded folders, chosen by
 * Settings.usingVistaDb, and getDbVersion and setDbVersion read and write a one-row version table.
 * cleanup purges log rows older than a month, and DbHistory writes and reads device change
 * history.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;
using System.Data;

namespace SELNERIO.ZWave.BusinessObjects
{
    public class DBHealth
    {
        /// <summary>
        /// Held for the whole of checkHealth, so two concurrent callers cannot both create the
        /// database or run the same version script twice.
        /// </summary>
        public static object singleInstanceSync = new object();
        /// <summary>
        /// Only checks that the file named by Settings.dbFileName exists; it does not open it.
        /// </summary>
        public static bool dbExists()
        {
            return File.Exists(Settings.dbFileName);
        }
        public static void checkHealth()
        {
            lock (singleInstanceSync)
            {
                // Set only when the SQL CE branch creates a new file; it triggers generating the
                // zw key near the end.
                bool isNew = false;
                // The VistaDb branch does its own creation and upgrade and then returns, so the
                // SQL CE code below runs only when usingVistaDb is false.
                if (Settings.usingVistaDb)
                {
                    if (!dbExists())
                    {
                        executeScript(getResource("Init.sql"));
                    }
                    try
                    {
                        var dbVersion = getDbVersion();
                        var target = new DBHealth();
                        var resourceNames = target.GetType().Assembly.GetManifestResourceNames();

                        List<Version> scriptList = new List<Version>();

                        foreach (var script in resourceNames)
                        {

                            Version scriptVersion = null;
                            var scriptFileName = script.Replace("SELNERIO.ZWave.BusinessObjects.DbScripts.sqlce.", "");
                            if (Settings.usingVistaDb)
                            {
                                scriptFileName = script.Replace("SELNERIO.ZWave.BusinessObjects.DbScripts.vistadb.", "");
                            }

                            try
                            {
                                // Names that are not versions throw here and are skipped by the
                                // empty catch. Examples are Init.sql, which leaves "Init", or a
                                // resource from the other folder that still carries its full
                                // prefix.
                                scriptVersion = Version.Parse(scriptFileName.Replace(".sql", ""));
                            }
                            catch (Exception)
                            {
                            }
                            if (scriptVersion != null && dbVersion < scriptVersion)
                            {
                                scriptList.Add(scriptVersion);
                            }
                        }

                        foreach (Version version in scriptList.OrderBy(f => f))
                        {
                            executeScript(getResource(String.Format("{0}.sql", version.ToString())));
                            setDbVersion(version);
                        }
                        return;
                    }
                    catch (System.Data.Entity.Core.EntityException exception)
                    {
                        // Entity errors from reading or writing the version are logged with their
                        // inner message and rethrown, which stops startup.
                        Logger.writeLog("Unable to open the database. Please make sure you run this program as an administrator. The error message will follow and program will terminate.");
                        Logger.writeLog(exception.Message);
                        if (exception.InnerException != null)
                            Logger.writeLog(exception.InnerException.Message);
                        throw;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                using (var connection = new SqlCeConnection(Settings.connectionString))
                {
                    // Creates the file and runs Init.sql only when the file named by
                    // connection.Database does not exist yet.
                    if (!File.Exists(connection.Database))
                    {
                        using (var engine = new SqlCeEngine(Settings.connectionString))
                        {
                            engine.CreateDatabase();
                            Logger.writeLog("CreateDB: Running Init.SQL");
                            try
                            {
                                executeScript(getResource("Init.sql"));
                            }
                            catch (Exception ex)
                            {
                                Logger.writeLog("CreateDB: Error during Init.SQL: " + ex.Message);
                                engine.Dispose();
                                // Deleting the half-built file makes the next checkHealth start
                                // creation over, rather than upgrading a database that lacks its
                                // base schema.
                                File.Delete(connection.Database);
                                throw;
                            }
                            Logger.writeLog("CreateDB: Finished Init.SQL");
                        }
                        isNew = true;
                    }

                    using (var engine = new SqlCeEngine(Settings.connectionString))
                    {
                        try
                        {
                            // Any exception from Upgrade is swallowed, so the version scripts
                            // below are still attempted.
                            engine.Upgrade();
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        var dbVersion = getDbVersion();
                        var target = new DBHealth();
                        var resourceNames = target.GetType().Assembly.GetManifestResourceNames();

                        List<Version> scriptList = new List<Version>();

                        foreach (var script in resourceNames)
                        {
                            Version scriptVersion = null;
                            // Same discovery as in the VistaDb branch, but only the sqlce prefix
                            // is stripped, so only scripts from that folder can parse as versions.
                            var scriptFileName = script.Replace("SELNERIO.ZWave.BusinessObjects.DbScripts.sqlce.", "");

                            try
                            {
                                scriptVersion = Version.Parse(scriptFileName.Replace(".sql", ""));
                            }
                            catch (Exception)
                            {
                            }
                            if (scriptVersion != null && dbVersion < scriptVersion)
                            {
                                scriptList.Add(scriptVersion);
                            }
                        }

                        foreach (Version version in scriptList.OrderBy(f => f))
                        {
                            executeScript(getResource(String.Format("{0}.sql", version.ToString())));
                            setDbVersion(version);
                        }
                    }
                    catch (System.Data.Entity.Core.EntityException exception)
                    {
                        Logger.writeLog("Unable to open the database. Please make sure you run this program as an administrator. The error message will follow and program will terminate.");
                        Logger.writeLog(exception.Message);
                        if (exception.InnerException != null)
                            Logger.writeLog(exception.InnerException.Message);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including a script whose transaction executeScript
                        // rolled back, is also raised as an alert before it is rethrown.
                        Alert.createAlert("Unable to upgrade your database." + ex.Message, 1);
                        throw;
                    }

                    if (isNew)
                    {
                        // A GUID string without hyphens is 32 hex characters, so Take(32) keeps
                        // all of it. This runs only for a freshly created file, and only after
                        // every pending script succeeded.
                        DBSettings.setZwKey(new string(Guid.NewGuid().ToString().Replace("-", "").Take(32).ToArray()));
                    }

                    if (getDbVersion() == new Version(1, 0, 0, 49))
                    {
                        setDbVersion(new Version(1, 0, 0, 50));
                        try
                        {
                            Scene.fixOrdering();
                        }
                        catch
                        {
                            setDbVersion(new Version(1, 0, 0, 49));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the manifest name from the folder chosen by usingVistaDb; for example, Init.sql
        /// under SQL CE becomes SELNERIO.ZWave.BusinessObjects.DbScripts.sqlce.Init.sql. A name
        /// with no matching resource gives a null stream, which the StreamReader constructor
        /// rejects with an exception.
        /// </summary>
        private static string getResource(string resourceName)
        {
            var target = new DBHealth();

            var resourcePath = "";
            if (Settings.usingVistaDb)
            {
                resourcePath = "SELNERIO.ZWave.BusinessObjects.DbScripts.vistadb." + resourceName;
            }
            else
            {
                resourcePath = "SELNERIO.ZWave.BusinessObjects.DbScripts.sqlce." + resourceName;
            }
            var stream = target.GetType().Assembly.GetManifestResourceStream(resourcePath);
            var streamReader = new StreamReader(stream);
            return streamReader.ReadToEnd();
        }
        /// <summary>
        /// For SQL Server Compact, runs the script as GO-separated batches inside one transaction
        /// on a new connection. Empty pieces, such as the text after a final GO, are skipped. Any
        /// failing batch rolls back every earlier batch of the same script, and the exception is
        /// rethrown.
        /// </summary>
        private static void executeScript(string script)
        {
            if (!Settings.usingVistaDb)
            {
                using (var connection = new SqlCeConnection(Settings.connectionString))
                {
                    connection.Open();
                    // Splits on "go"/"GO" as whole words only, so those letters inside other
                    // words or identifiers are kept.
                    string[] commands = Regex.Split(script, @"\bgo\b", RegexOptions.IgnoreCase);
                    var transaction = connection.BeginTransaction();
                    try
                    {
                        foreach (string command in commands)
                        {
                            string commandText = command.Trim();
                            if (commandText != "")
                            {
                                using (var sqlCommand = new SqlCeCommand(commandText, connection, transaction))
                                {
                                    sqlCommand.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                    transaction.Commit();
                }
            }
        }
        public static Version getDbVersion()
        {
            Version version = new Version(1, 0, 0, 0);
            using (var db = Context.getContext())
            {
                var storedVersion = db.DbVersions.FirstOrDefault();
                if (storedVersion != null)
                {
                    version = Version.Parse(storedVersion.version);
                }
            }
            return version;
        }

        /// <summary>
        /// Keeps the version table at one row: it updates the first row found or inserts one,
        /// always with id 1, and saves at once.
        /// </summary>
        public static void setDbVersion(Version newVersion)
        {
            using (var db = Context.getContext())
            {
                var dbVer = db.DbVersions.FirstOrDefault();
                if (dbVer == null)
                {
                    dbVer = new DbVersion();
                    db.AddToDbVersions(dbVer);
                }
                dbVer.id = 1;
                dbVer.version = newVersion.ToString();
                db.SaveChanges();                
            }            
        }

        /// <summary>
        /// Removes scene trigger logs, device histories and rule event logs dated before one month
        /// ago in local time; AddMonths clamps the day to the end of a shorter month. Rows are
        /// loaded and deleted one at a time through the context. Each table is saved on its own, so
        /// a failure in a later table leaves the earlier ones already purged.
        /// </summary>
        public static void cleanup()
        {            
            var targetDate = DateTime.Now.AddMonths(-1);
            using (var db = Context.getContext())
            {
                var toRemoveSceneLogs = from s in db.SceneTriggerLogs
                                        where s.recordCreateDate < targetDate
                                        select s;

                var toRemoveHistories = from h in db.Histories
                                        where h.historyDate < targetDate
                                        select h;

                var toRemoveRuleLogs = from r in db.RuleEventLogs
                                        where r.eventDate < targetDate
                                        select r;

                foreach (var item in toRemoveSceneLogs)
                {
                    db.DeleteObject(item);
                }
                db.SaveChanges();

                foreach (var item in toRemoveHistories)
                {
                    db.DeleteObject(item);
                }
                db.SaveChanges();

                foreach (var item in toRemoveRuleLogs)
                {
                    db.DeleteObject(item);
                }                
                db.SaveChanges();
            }
        }
    }

    public class DbHistory
    {
        /// <summary>
        /// Stores one device change and returns its new id. When a user name is set, it is placed
        /// in front of the change name with " - ", so user "admin" and change "Level" give "admin -
        /// Level". The change type is stored as its ToString text.
        /// </summary>
        public static Guid addHistory(Guid deviceId, DeviceChangeType changeType, DateTime eventTime)
        {
            using (var db = Context.getContext())
            {
                History history = new History()
                {
                    deviceId = deviceId,
                    changeName = (!String.IsNullOrEmpty(changeType.userName) ? (changeType.userName + " - ") : "") + changeType.changeTypeName,
                    historyDate = eventTime,
                    newLevel = changeType.newLevel,
                    oldLevel = changeType.oldLevel,
                    historyId = Guid.NewGuid(),
                    changeType = changeType.changeType.ToString()
                };

                db.AddToHistories(history);
                db.SaveChanges();
                return history.historyId;                
            }
        }

        /// <summary>
        /// One history record with its device's name; null when there is no such record.
        /// </summary>
        public static HistoryDto getHistory(Guid historyId)
        {
            using (var db = Context.getContext())
            {
                // The inner join also drops a history whose device row no longer exists, so that
                // case returns null as well.
                return (from h in db.Histories
                        join d in db.ZWaveDevices on h.deviceId equals d.deviceId
                        where h.historyId == historyId
                        select new HistoryDto() { historyDate = h.historyDate, deviceName = d.deviceName, changeName = h.changeName, changeType = h.changeType }).FirstOrDefault();
            }
        }
    }
}
