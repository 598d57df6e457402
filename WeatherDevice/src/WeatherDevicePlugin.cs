/*
 * Polls a weather web service for each tracked device and keeps the latest values on that device
 * as named sensor readings. trackDevice adds devices to a shared list. finishedTracking then loads
 * the coordinates and an optional URL template from settings and starts the background polling
 * thread. If nothing was tracked, it raises a discovered-device event instead. pollWeather wakes
 * every 10 seconds, fetches JSON for each device whose last poll is an hour old, maps it onto the
 * nested result classes and writes values through setReading, until stop clears the running flag.
 */
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using SELNERIO.Common;
using Newtonsoft.Json;
using SELNERIO.HA.DeviceController.Common;

namespace WeatherDevice
{
    public class WeatherDevicePlugin : HaController, IHaController
    {
        /// <summary>
        /// Filled by trackDevice and enumerated by the polling thread, which also updates each
        /// device's lastPollTime and readings in place.
        /// </summary>
        private List<HaDevice> localDevices = new List<HaDevice>();
        private Thread pollingThread;
        /// <summary>
        /// Checked once per loop pass, so after stop the thread exits within one 10-second sleep.
        /// </summary>
        private bool isRunning = true;
        /// <summary>
        /// Only takes effect if the URL template contains an {apikey} placeholder; otherwise the
        /// Replace call leaves the URL unchanged.
        /// </summary>
        private static string apiKey = "YOUR_API_KEY";
        /// <summary>
        /// Static, so a template loaded from settings by any instance replaces this value for every
        /// instance.
        /// </summary>
        private static string apiUrl = "https://query.yahooapis.com/v1/public/yql?q=select%20*%20from%20weather.forecast%20where%20woeid%20in%20(select%20woeid%20from%20geo.placefinder%20where%20text%3D%22{lat}%2C{long}%22%20AND%20gflags%3D%22R%22)&format=json&env=store%3A%2F%2Fdatatables.org%2Falltableswithkeys";

        private string _lat = null;
        private string _long = null;

        /// <summary>
        /// A null or empty value, such as an unset setting, is replaced by a fixed default and
        /// stored, so every later read returns a non-empty string.
        /// </summary>
        private string latitude {
            get {
                if (_lat == "" || _lat == null) {
                    _lat = "43.49"; 
                }
                return _lat;
            }
            set { _lat = value; }
        }

        private string longitude {
            get {
                if (_long == "" || _long == null) {
                    _long = "-112.03";
                }
                return _long;
            }
            set { _long = value; }
        }

        /// <summary>
        /// The name is fixed; assignments are ignored.
        /// </summary>
        public string controllerName
        {
            get { return WeatherDevicePlugin.getControllerName(); }
            set { }
        }

        /// <summary>
        /// The thread is only created here and is started by finishedTracking; as a background
        /// thread it does not keep the process alive.
        /// </summary>
        public WeatherDevicePlugin() {
            pollingThread = new Thread(() => this.pollWeather());
            pollingThread.IsBackground = true;
        }

        /// <summary>
        /// Copies the DTO's unique name, id and name into a new device at level 0; there is no
        /// duplicate check, so tracking the same DTO twice adds two entries that are both polled.
        /// </summary>
        public SELNERIO.HA.DeviceController.Common.Device.HaDevice trackDevice(SELNERIO.HA.DeviceController.Common.HaDeviceDto haDevice){
            var d = new SELNERIO.HA.DeviceController.Common.Device.HaDevice ();

            d.level = 0;
            d.providerDeviceId = haDevice.uniqueName;
            d.deviceId = haDevice.deviceId;
            d.name = haDevice.deviceName;
            localDevices.Add(d);
            return d;
        }

        public void finishedTracking(){
            try {

                // Settings are read before the thread starts, so the first poll already uses them;
                // empty values fall back to the property defaults.
                latitude = getDbSetting("Latitude");
                longitude = getDbSetting("Longitude");
                // The weather service is retired: its URL template ({lat}, {long}) comes from this setting when set.
                var serviceUrl = getDbSetting("WeatherServiceUrl");
                if (!String.IsNullOrEmpty(serviceUrl))
                    apiUrl = serviceUrl;
                
                pollingThread.Start();
                // With no tracked devices, the provider id combines the coordinates: 43.49 and
                // -112.03 give "43.49_-112.03". The loop polls only entries in localDevices, so
                // nothing is fetched until a device is tracked.
                if (localDevices.Count == 0) {
                    raiseDiscoveredDevice (SELNERIO.HA.DeviceController.Common.DeviceProviderTypes.ControllerInternal, controllerName, SELNERIO.HA.DeviceController.Common.DeviceType.Weather, getDeviceProviderId (latitude, longitude), "Weather");
                }
                // Logs the effective coordinates after any defaults have been applied.
                writeLog (String.Format ("Weather plugin using coordiates {0}, {1}", latitude, longitude));
            } catch (Exception ex) {
                writeLog ("Error in finishTracking", ex);
            }
        }

        /// <summary>
        /// Errors escaping the per-device handling are swallowed by the outer catch, so the loop
        /// keeps running.
        /// </summary>
        public void pollWeather(){
            while (isRunning) {
                try {
                    foreach (var device in this.localDevices) {
                        // A device becomes due one hour after its last stamp, checked at the
                        // loop's 10-second granularity.
                        if ((DateTime.Now - device.lastPollTime).TotalHours >= 1) {
                            using (WebClient webClient = new WebClient ()) {
                                try {
                                    // Commas become dots so values saved with a comma decimal
                                    // separator still work, e.g. "43,49" is sent as "43.49".
                                    var url = apiUrl.Replace ("{lat}", latitude.Replace(',','.')).Replace ("{long}", longitude.Replace(',','.')).Replace ("{apikey}", apiKey);
                                    var response = webClient.DownloadString (new Uri(url));

                                    // The JSON maps onto the nested query.results.channel classes
                                    // by property name.
                                    var result = JsonConvert.DeserializeObject<YahooWeatherResult>(response);
                                    if (result != null) {
                                        // The unit check is case-insensitive; any unit other than
                                        // F is treated as Celsius. The service value is stored in
                                        // its own unit and the other unit is derived from it.
                                        if (result.query.results.channel.units.temperature.ToUpper () == "F") {
                                            // set F first, then convert to C
                                            setReading (device, WeatherDataTypes.CurrentF, result.query.results.channel.item.condition.temp);
                                            setReading (device, WeatherDataTypes.CurrentC, Temperature.toCelcius (result.query.results.channel.item.condition.temp));
                                        } else {
                                            // set C first, then convert to F
                                            setReading (device, WeatherDataTypes.CurrentC, result.query.results.channel.item.condition.temp);
                                            setReading (device, WeatherDataTypes.CurrentF, Temperature.toFahrenheit (result.query.results.channel.item.condition.temp));
                                        }
                                        // Wind values are stored as returned; speed goes under the
                                        // miles reading whatever units.speed says.
                                        setReading (device, WeatherDataTypes.WindDirDegree, result.query.results.channel.wind.direction);
                                        setReading (device, WeatherDataTypes.WindSpeedMiles, result.query.results.channel.wind.speed);
                                    }

                                    // Only the first forecast entry is used; a missing or empty
                                    // list writes no forecast readings.
                                    if (result.query.results.channel.item.forecast != null && result.query.results.channel.item.forecast.Count >= 1) {
                                        if (result.query.results.channel.units.temperature.ToUpper () == "F") {
                                            // set F first, then convert to C
                                            setReading (device, WeatherDataTypes.ForcastHighF, result.query.results.channel.item.forecast [0].high);
                                            setReading (device, WeatherDataTypes.ForcastLowF, result.query.results.channel.item.forecast [0].low);

                                            setReading (device, WeatherDataTypes.ForcastLowC, Temperature.toCelcius (result.query.results.channel.item.forecast [0].low));
                                            setReading (device, WeatherDataTypes.ForcastHighC, Temperature.toCelcius (result.query.results.channel.item.forecast [0].high));
                                        } else {
                                            // set C first, then convert to F

                                            setReading (device, WeatherDataTypes.ForcastHighC, result.query.results.channel.item.forecast [0].high);
                                            setReading (device, WeatherDataTypes.ForcastLowC, result.query.results.channel.item.forecast [0].low);

                                            setReading (device, WeatherDataTypes.ForcastLowF, Temperature.toFahrenheit (result.query.results.channel.item.forecast [0].low));
                                            setReading (device, WeatherDataTypes.ForcastHighF, Temperature.toFahrenheit (result.query.results.channel.item.forecast [0].high));
                                        }

                                    }
                                } catch (Exception ex) {
                                    writeLog ("Weather: Error polling", ex);
                                }
                            }

                            // Stamped even after a failed request, so a failing service is retried
                            // an hour later rather than every 10 seconds.
                            device.lastPollTime = DateTime.Now;
                        }
                    }
                }catch{ }

                Thread.Sleep (10000);
            }
        }


        /// <summary>
        /// Finds the reading whose name is the enum member's name, e.g. CurrentF gives "CurrentF".
        /// If none exists, it creates and appends one, so while only this method adds readings, a
        /// device holds at most one reading per data type.
        /// </summary>
        private void setReading(HaDevice device, WeatherDataTypes dataType, double value){
            if (device.sensorReadings == null)
                device.sensorReadings = new List<SensorReading> ();

            var reading = device.sensorReadings.Where (r => r.name == dataType.ToString ()).FirstOrDefault ();
            if (reading == null) {
                reading = new SensorReading ();
                device.sensorReadings.Add (reading);
            }

            reading.value = value;
            reading.name = dataType.ToString ();   

        }

        public SELNERIO.HA.DeviceController.Common.Device.HaDevice getHaDevice(Guid deviceId){
            // Returns null when no tracked device has this id.
            return this.localDevices.Where (d => d.deviceId == deviceId).FirstOrDefault ();
        }

        public HaDevice getHaDevice (object providerId) {
            // Compares string forms, so a provider id of any type matches if its ToString equals
            // the stored value's; a null providerId throws on ToString.
            return this.localDevices.Where (d => d.providerDeviceId.ToString() == providerId.ToString()).FirstOrDefault ();
        }

        public List<HaDevice> getHaDevices(){
            // Returns the live list, not a copy, so changes by callers are seen by the polling
            // thread.
            return localDevices;
        }

        public void stop(){
            isRunning = false;
        }


        internal static string getControllerName() {
            return "WeatherDevicePlugin"; 
        }

        /// <summary>
        /// Must produce the same id that finishedTracking raises for discovery, so both use this
        /// format.
        /// </summary>
        internal static string getDeviceProviderId(string latitude, string longitude) {
            return String.Format("{0}_{1}", latitude, longitude); 
        }



        /// <summary>
        /// Returns an empty details object; this controller exposes no per-device details.
        /// </summary>
        public HaDeviceDetails getDeviceDetails(object providerDeviceId) {
            return new HaDeviceDetails();
        }

        /// <summary>
        /// Weather devices accept no commands, so this and the level and power setters do nothing.
        /// </summary>
        public void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value) { 

        }

        public void setLevel(object providerDeviceId, int newLevel) { 

        }

        public void setPower(object providerDeviceId, bool powered) { 
        
        }

        /// <summary>
        /// Returns a default result without contacting the service.
        /// </summary>
        public ControllerTestResult testController() { 
            return new ControllerTestResult();
        }

        /// <summary>
        /// Member names become reading names via ToString, so renaming a member changes the stored
        /// name. pollWeather writes only the current, forecast-high/low C/F and wind degree and
        /// miles members.
        /// </summary>
        public enum WeatherDataTypes
        {
            ForcastHigh,
            ForcastLow,
            CurrentF,
            CurrentC,
            WeatherDescription,
            CurrentPrecip,
            ForcastHighC,
            ForcastHighF,
            ForcastLowC,
            ForcastLowF,
            ForcastPrecip,
            WindDir16Point,
            WindDirDegree,
            WindSpeedKmph,
            WindSpeedMiles,
            ForcastWindDirDegree,
            ForcastWindSpeedKmph,
            ForcastWindSpeedMiles
        }
    }


    /// <summary>
    /// Describes a JSON layout with a data object holding current_condition and weather lists;
    /// property names must match the JSON keys.
    /// </summary>
    public class WorldWeatherResult{
        public ResultData data { get; set; }
    }

    public class ResultData {
        public List<CurrentCondition> current_condition { get; set; }
        public List<Forcast> weather { get; set; }
    }

    public class CurrentCondition
    {
        public double temp_c { get; set; }
        public double temp_f { get; set; }

        public double precipMM { get; set; }
        public double winddirDegree { get; set; }

        public double windspeedKmph { get; set; }
        public double windspeedMiles { get; set; }

        public double pressure { get; set; }
    }

    public class Forcast
    {
        public double tempMaxC { get; set; }
        public double tempMaxF { get; set; }
        public double tempMinC { get; set; }
        public double tempMinF { get; set; }
        public double precipMM { get; set; }
        public string winddir16Point { get; set; }
        public double winddirDegree { get; set; }
        public double windspeedKmph { get; set; }
        public double windspeedMiles { get; set; }
    }

    /// <summary>
    /// The nesting query.results.channel is the path pollWeather dereferences for units, item and
    /// wind.
    /// </summary>
    public class YahooWeatherResult {
        public YahooQuery query { get; set; }
    }

    public class YahooQuery {
        public YahooResult results { get; set; }
    }

    public class YahooResult {
        public YahooChannel channel { get; set; }
    }

    public class YahooChannel {
        public YahooWind wind { get; set; }
        public YahooItem item { get; set; }
        public YahooUnits units { get; set; }
    }

    public class YahooUnits {
        public string distance { get; set; }
        public string pressure { get; set; }
        public string speed { get; set; }
        public string temperature { get; set; }
    }

    /// <summary>
    /// Whole-number properties; pollWeather widens direction and speed to double when storing them.
    /// </summary>
    public class YahooWind {
        public int chill { get; set; }
        public int direction { get; set; }
        public int speed { get; set; }
    }

    public class YahooItem {
        public string title { get; set; }
        public YahooCondition condition { get; set; }
        public List<YahooForecast> forecast { get; set; }
    }

    public class YahooCondition {
        public int temp { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Only high and low of the first entry are read by pollWeather; code, date and text are
    /// deserialized but not stored.
    /// </summary>
    public class YahooForecast {
        public string code { get; set; }
        public string date { get; set; }
        public int high { get; set; }
        public int low { get; set; }
        public string text { get; set; }
    }
}
