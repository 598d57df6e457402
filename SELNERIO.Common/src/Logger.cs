using System;
using System.IO;

namespace SELNERIO.Common
{
    /// <summary>
    /// Appends timestamped lines to the log file in the application data folder. Logging never
    /// throws: a line that cannot be written is dropped.
    /// </summary>
    public class Logger
    {
        private static readonly object logSync = new object();

        public static string logFileName
        {
            get { return Path.Combine(Settings.ApplicationDataDirectory, "log.txt"); }
        }

        public static void writeLog(string message)
        {
            writeLog(message, false);
        }

        /// <summary>
        /// isError marks the line as an error or warning in the file.
        /// </summary>
        public static void writeLog(string message, bool isError)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, isError ? "ERROR " : "", message);
            lock (logSync)
            {
                try
                {
                    Directory.CreateDirectory(Settings.ApplicationDataDirectory);
                    File.AppendAllText(logFileName, line + Environment.NewLine);
                }
                catch
                {
                }
            }
        }

        public static void writeLog(string message, Exception ex)
        {
            writeLog(ex == null ? message : message + ": " + ex.ToString(), true);
        }
    }
}
