/*
 * Buffers log lines in memory for a caller to drain with Get, and echoes each line to the console
 * as it is added. Add and Get share InnerStore under one lock. Get hands over the whole buffer by
 * swapping in a fresh one, so each line is returned at most once. CreateLogFile separately rotates
 * a per-prefix log file on disk.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Pridevex.Framework;

namespace Pridevex.ZWave.ZWaveHAL
{
    public class LogManager
    {
        public static int MAX_MSG_LENGTH = 10000;

        public StringBuilder InnerWorker;
        public StringBuilder InnerStore;
        private object locker = new object();
        private DateTime lastGC = DateTime.Now;
        private System.IO.StreamWriter logFileSW ;
        public LogManager()
        {
            InnerWorker = new StringBuilder();
            InnerStore = new StringBuilder();
        }
    
        public void CreateLogFile(string prefix, string appDataPath, string userDataPath)
        {
            if( logFileSW != null)
            {
                logFileSW.Flush();
                logFileSW.Close();
            }
            try
            {
                // Names are uppercased, so prefix "zw" gives ZW_current_output.log and
                // ZW_prev_output.log.
                string fn = prefix.ToUpper() + "_current_output.log";
                string flast = prefix.ToUpper() + "_prev_output.log";
                string thisdir= "";

                // userDataPath wins over appDataPath; with both empty, the names resolve against
                // the working directory.
                if (!(string.IsNullOrEmpty(userDataPath)))
                {
                    thisdir = userDataPath + "\\";
                }
                else if (!(string.IsNullOrEmpty(appDataPath)))
                {
                    thisdir = appDataPath + "\\";
                }

                // The last run's current file becomes the prev file and replaces any older one, so
                // at most two generations remain.
                if (System.IO.File.Exists(thisdir + fn))
                {
                    if (System.IO.File.Exists(thisdir + flast))
                    {
                        System.IO.File.Delete(thisdir + flast);
                    }
                    System.IO.File.Move(thisdir + fn, thisdir + flast);
                }
                logFileSW = System.IO.File.CreateText(thisdir + fn);
            }
            catch (Exception)
            {

            }
        }


        ~LogManager()
        {
        }

        public string Get()
        {
            DateTime n = DateTime.Now;
            TimeSpan t = n - lastGC;
            // A full collection is forced at most once per ten minutes, and only when Get is
            // called.
            if( t.TotalMinutes > 10)
            {
                System.Threading.Thread.MemoryBarrier();
                long mem= GC.GetTotalMemory( false );

                lastGC = n;
                GC.Collect();

                mem = GC.GetTotalMemory(false);
                System.Threading.Thread.MemoryBarrier();

            }

            lock (locker)
            {
                // The swap happens under the lock, so ToString can run outside it while Add writes
                // only to the new store.
                InnerWorker = InnerStore;
                InnerStore = new StringBuilder();
            }
            return InnerWorker.ToString();
        }

       

        public void Add(string str)
        {
            lock (locker)
            {
                Console.WriteLine(str);
                // Kept for Get; nothing may fetch it (the service), so the store keeps only its last
                // MAX_MSG_LENGTH characters.
                InnerStore.AppendLine(str);
                // The oldest characters are dropped, possibly mid-line: at length 10050, the first
                // 50 go.
                if (InnerStore.Length > MAX_MSG_LENGTH)
                    InnerStore.Remove(0, InnerStore.Length - MAX_MSG_LENGTH);
            }
        }

        public void LogMessage(string message)
        {
            // hh is the 12-hour clock, with milliseconds, e.g. 03:07:09.125.
            Add(String.Format("{0}: {1}",
                                Tools.CurrentDateTime.ToString("hh:mm:ss.fff"), message));
        }

        public void LogOperationFailure(string message)
        {
            Add(String.Format("{0}: {1}",
                                Tools.CurrentDateTime.ToString("hh:mm:ss.fff"),
                                "Request failed: " + message));
        }
    }
}
