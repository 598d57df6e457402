using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace SELNERIO.Common
{
    /// <summary>
    /// Program-wide settings that do not live in the database. Folders default to the machine's
    /// special folders; the appSettings keys dataDirectory, serviceDirectory, wcfPort,
    /// remoteHost, smtpHost, smtpPort and smtpSsl of the running program's config file override
    /// them.
    /// </summary>
    public static class Settings
    {
        private static string applicationDataDirectory = getConfig("dataDirectory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SELNERIO", "ZWave"));
        private static string serviceDirectory = getConfig("serviceDirectory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SELNERIO", "ZWave Service"));

        public const string serviceName = "SELNERIOZWaveService";
        public const bool usingVistaDb = false;
        /// <summary>
        /// Format of the web service address; {0} is the port. "localhost" may be replaced by the
        /// bind address.
        /// </summary>
        public const string serviceBase = "http://localhost:{0}/zwave";

        public static int wcfPort = int.Parse(getConfig("wcfPort", "1178"));
        public static string remoteHost = getConfig("remoteHost", "localhost");
        /// <summary>
        /// The mail server that e-mail goes out through.
        /// </summary>
        public static string smtpHost = getConfig("smtpHost", "smtp.gmail.com");
        public static int smtpPort = int.Parse(getConfig("smtpPort", "587"));
        public static bool smtpSsl = bool.Parse(getConfig("smtpSsl", "true"));

        public static string ApplicationDataDirectory
        {
            get { return applicationDataDirectory; }
            set { applicationDataDirectory = value; }
        }

        public static string applicationServiceDirectory
        {
            get { return serviceDirectory; }
            set { serviceDirectory = value; }
        }

        public static string dbFileName
        {
            get { return Path.Combine(ApplicationDataDirectory, "zwave.sdf"); }
        }

        public static string connectionString
        {
            get { return "Data Source=" + dbFileName; }
        }

        /// <summary>
        /// True when the service is registered with the service manager; false where there is
        /// none.
        /// </summary>
        public static bool serviceFound
        {
            get
            {
                try
                {
                    return ServiceController.GetServices().Any(s => s.ServiceName == serviceName);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The appSettings value of key in the running program's config file, or defaultValue when
        /// it is missing or empty.
        /// </summary>
        public static string getConfig(string key, string defaultValue)
        {
            try
            {
                string value = ConfigurationManager.AppSettings[key];
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
