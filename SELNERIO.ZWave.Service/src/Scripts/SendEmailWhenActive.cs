/*
 * Runs three independent steps in order. It copies the three most recently written .mp4 files from
 * a source folder tree into one destination folder, then sets configuration parameter 37 on the
 * device with short id 42. Finally it appends text to a local log file for each target node whose
 * level is above zero. The first two steps sit outside the try block, so their exceptions leave
 * runScript. An empty target list stops the script only after the log file has been opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.Common;
using System.IO;
using SELNERIO.ZWave.Service.Rules;


namespace SELNERIO.ZWave.Service.Scripts
{
    public class SendEmailWhenActive : ScriptBase, ScriptInterface
    {
        public void runScript()
        {

            string source_dir = "e:\\AllVideos\\";
            string dest_dir = "e:\\LatestVideos\\";
            string format = "*.mp4";
            int countOfFilesTobeMoved = 3;


            DirectoryInfo dir = new DirectoryInfo(source_dir);
            FileInfo[] files = dir.GetFiles(format, SearchOption.AllDirectories);

            // Files are taken newest first by last write time. Existing files with the same name
            // are overwritten, and same-named files from different subfolders overwrite each other
            // in the destination.
            foreach (var fi in files.OrderByDescending(x => x.LastWriteTime).Take(countOfFilesTobeMoved))
            {
                fi.CopyTo(dest_dir + fi.Name, true);
            }

            HaDevice NightlightSwitch = getNodeByShortId(42);
            byte ParameterNumber = 37;
            int ParameterSize = 2;
            int ParameterVal = 0b100000001; //Indicator white and turn off on motion
            dm.setConfigurationParameter(NightlightSwitch.deviceId,ParameterNumber, ParameterSize, ParameterVal);

            // The file name is relative, so it resolves against the process's current directory,
            // and true makes the writer append rather than replace.
            using (StreamWriter outputFile = new StreamWriter("Test_Log.txt", true))
            {

                try
                {

                    // Check Required Data
                    string warningMsgFromStateOfDeviceActiveText = "{0} is activated or turned on";
                    string warningMsgFromStateOfDeviceInactiveText = "{0} is activated or turned on";

                    if (targetNodes == null || targetNodes.Count == 0)
                    {
                        writeLog("NodeIds is required Rule Data. Rule will not run.");
                        return;
                    }

                    foreach (HaDevice node in getNodes(targetNodes))
                    {
                        if (node.level > 0)
                        {
                            outputFile.Write(DateTime.Now.ToString("t"));
                            // This resolves to Write(format, arg): the first formatted message is
                            // the format and the second is its argument. Since the first has no
                            // placeholder left, only it is written, with no line break after it.
                            outputFile.Write(string.Format(warningMsgFromStateOfDeviceActiveText, node.deviceName), string.Format(warningMsgFromStateOfDeviceInactiveText, node.deviceName));

                        }
                    }
                }
                catch (Exception exc)
                {
                    string msg = exc.Message;
                    writeLog(msg);
                }
            }

        }
    }


}
