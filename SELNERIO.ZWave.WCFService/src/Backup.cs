namespace SELNERIO.ZWave.WCFService
{
    using SELNERIO.ZWave.BusinessObjects;
    using SELNERIO.ZWave.Data;
    using Newtonsoft.Json;

    public class Backup
    {
        /// <summary>
        /// Loads devices, settings, device metadata and scenes from storage, in that order, and
        /// writes them to the file fileName as one JSON object.
        /// </summary>
        internal static void createBackup(string fileName)
        {
            var devices = DbHaDevice.getDevices();

            var dbSettings = DBSettings.getSettings();

            var metadata = DeviceMetaData.getAllDeviceMetaData();

            var scenes = Scene.getScenes();

            System.IO.File.WriteAllText(fileName, JsonConvert.SerializeObject(new { devices, dbSettings, metadata, scenes }, Formatting.Indented));
        }
    }
}
