// Stand-in for the retired weather web service that 024 WeatherDevice polls. An HttpListener on
// localhost takes the plugin's query (q=... text="<lat>,<long>" ...), finds the station nearest
// to those coordinates in its table and answers in the JSON shape the plugin parses
// (query.results.channel: units, wind, item.condition, item.forecast).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace WeatherService
{
    public class Station
    {
        public double latitude;
        public double longitude;
        public int temperature;
        public int high;
        public int low;
        public int windDirection;
        public int windSpeed;
        public string condition;
    }

    public class WeatherServer
    {
        private readonly List<Station> stations;
        private HttpListener listener;

        public string url { get; private set; }

        public WeatherServer(List<Station> stations)
        {
            this.stations = stations;
        }

        public static List<Station> readStations(string fileName)
        {
            return File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l =>
            {
                var p = l.Split(new[] { ' ', '\t' }, 8, StringSplitOptions.RemoveEmptyEntries);
                return new Station()
                {
                    latitude = double.Parse(p[0], CultureInfo.InvariantCulture),
                    longitude = double.Parse(p[1], CultureInfo.InvariantCulture),
                    temperature = int.Parse(p[2]),
                    high = int.Parse(p[3]),
                    low = int.Parse(p[4]),
                    windDirection = int.Parse(p[5]),
                    windSpeed = int.Parse(p[6]),
                    condition = p.Length > 7 ? p[7] : ""
                };
            }).ToList();
        }

        /// <summary>
        /// Listens on http://localhost:port/; url then holds that prefix.
        /// </summary>
        public void start(int port)
        {
            url = string.Format("http://localhost:{0}/", port);
            listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var thread = new Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                        answer(listener.GetContext());
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void stop()
        {
            listener.Stop();
        }

        private void answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            var query = context.Request.QueryString["q"] ?? "";
            var match = Regex.Match(query, "text\\s*=\\s*\"\\s*(-?[0-9.]+)\\s*,\\s*(-?[0-9.]+)\\s*\"");
            if (!match.Success || stations.Count == 0)
            {
                status = 400;
                body = JsonConvert.SerializeObject(new { error = new { description = "No location in the query." } });
            }
            else
                body = JsonConvert.SerializeObject(forecast(double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)));

            var data = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        public object forecast(double latitude, double longitude)
        {
            var s = stations.OrderBy(st => Math.Pow(st.latitude - latitude, 2) + Math.Pow(st.longitude - longitude, 2)).First();
            return new
            {
                query = new
                {
                    count = 1,
                    results = new
                    {
                        channel = new
                        {
                            units = new { distance = "mi", pressure = "in", speed = "mph", temperature = "F" },
                            wind = new { chill = s.temperature, direction = s.windDirection, speed = s.windSpeed },
                            item = new
                            {
                                title = string.Format("Conditions at {0}, {1}", s.latitude.ToString(CultureInfo.InvariantCulture), s.longitude.ToString(CultureInfo.InvariantCulture)),
                                condition = new { temp = s.temperature, text = s.condition },
                                forecast = new[] { new { date = DateTime.Today.ToString("dd MMM yyyy", CultureInfo.InvariantCulture), high = s.high, low = s.low, text = s.condition } }
                            }
                        }
                    }
                }
            };
        }
    }

    public static class Program
    {
        /// <summary>
        /// WeatherService.exe [port [stationFile]]; the port defaults to 8790.
        /// </summary>
        public static void Main(string[] args)
        {
            var file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "weather-stations.txt");
            var server = new WeatherServer(WeatherServer.readStations(file));
            server.start(args.Length > 0 ? int.Parse(args[0]) : 8790);
            Console.WriteLine("Weather service stand-in at {0}", server.url);
            // Runs until Enter, or until killed when started without a console.
            if (Console.IsInputRedirected)
                Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            server.stop();
        }
    }
}
