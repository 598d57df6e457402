// Stand-in for the C-Bus network interface (a C-Gate server) on localhost. It answers the
// commands 017 HaClipsalController sends on its control port (project start, net sync, tree,
// lighting on/off/ramp), keeps each lighting group's level (0-255), and reports every change
// as a status line to the status port and an event line to the event port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CBusInterface
{
    public class CBusServer
    {
        private readonly SortedDictionary<string, int> groupLevels = new SortedDictionary<string, int>();
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly List<TcpClient> eventClients = new List<TcpClient>();
        private readonly List<TcpClient> statusClients = new List<TcpClient>();
        private readonly HashSet<string> startedProjects = new HashSet<string>();

        public int controlPort { get; private set; }
        public int eventPort { get; private set; }
        public int statusPort { get; private set; }

        /// <summary>
        /// Groups are given as full addresses, e.g. "//HOME/254/56/1", each with its level.
        /// </summary>
        public CBusServer(IDictionary<string, int> groups)
        {
            foreach (var g in groups)
                groupLevels[g.Key] = g.Value;
        }

        /// <summary>
        /// Reads a group file: "network group [level]" a line, '#' starts a comment.
        /// </summary>
        public static Dictionary<string, int> readGroups(string fileName)
        {
            var groups = new Dictionary<string, int>();
            foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                groups[parts[0].TrimEnd('/') + "/" + parts[1]] = parts.Length > 2 ? int.Parse(parts[2]) : 0;
            }
            return groups;
        }

        /// <summary>
        /// Port 0 takes a free port; the ports in use are then read from the properties.
        /// </summary>
        public void start(int control, int events, int status)
        {
            controlPort = listen(control, serveControl);
            eventPort = listen(events, c => register(eventClients, c));
            statusPort = listen(status, c => register(statusClients, c));
        }

        public void stop()
        {
            foreach (var l in listeners)
                l.Stop();
            lock (groupLevels)
            {
                foreach (var c in eventClients.Concat(statusClients))
                    c.Close();
            }
        }

        public int getLevel(string address)
        {
            lock (groupLevels)
                return groupLevels[address];
        }

        private int listen(int port, Action<TcpClient> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listeners.Add(listener);
            var thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        new Thread(() => serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void register(List<TcpClient> clients, TcpClient client)
        {
            lock (groupLevels)
                clients.Add(client);
        }

        private void serveControl(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                write(stream, "201 Service ready: C-Bus network interface stand-in");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0)
                        write(stream, execute(line));
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Runs one command line and gives the reply lines.
        /// </summary>
        public string execute(string command)
        {
            var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var verb = words[0].ToLower();
            if (verb == "project" && words.Length == 3 && words[1].ToLower() == "start")
            {
                startedProjects.Add(words[2]);
                return "200 OK.";
            }
            if (verb == "net" && words.Length >= 3 && words[1].ToLower() == "sync")
                return knownNetwork(words[2]) ? "200 OK." : "401 Bad object or device ID: " + words[2];
            if (verb == "tree" && words.Length == 2)
                return tree(words[1]);
            if (verb == "lighting" && words.Length >= 3)
            {
                var action = words[1].ToLower();
                var address = words[2];
                int level;
                if (action == "on")
                    level = 255;
                else if (action == "off")
                    level = 0;
                else if (action == "ramp" && words.Length >= 4 && int.TryParse(words[3], out level) && level >= 0 && level <= 255)
                { }
                else
                    return "400 Syntax error.";

                lock (groupLevels)
                {
                    if (!groupLevels.ContainsKey(address))
                        return "401 Bad object or device ID: " + address;
                    groupLevels[address] = level;
                }
                var rate = words.Length >= 5 ? words[4] : "0";
                var status = action == "ramp" ? string.Format("lighting ramp {0} {1} {2}", address, level, rate) : string.Format("lighting {0} {1}", action, address);
                broadcast(statusClients, status);
                broadcast(eventClients, string.Format("702 {0} level={1}", address, level));
                return "200 OK: " + address;
            }
            return "400 Syntax error.";
        }

        private bool knownNetwork(string network)
        {
            lock (groupLevels)
                return groupLevels.Keys.Any(a => a.StartsWith(network.TrimEnd('/') + "/"));
        }

        /// <summary>
        /// One "320-" line a group of the network: the address third and its level fifth.
        /// </summary>
        private string tree(string network)
        {
            if (!knownNetwork(network))
                return "401 Bad object or device ID: " + network;
            var lines = new List<string>();
            lines.Add("320-Tree of " + network);
            lock (groupLevels)
            {
                foreach (var g in groupLevels.Where(a => a.Key.StartsWith(network.TrimEnd('/') + "/")))
                    lines.Add(string.Format("320- group {0} (${1}) level={2} state=ok units=1 lighting", g.Key, g.Key.Split('/').Last(), g.Value));
            }
            lines.Add("320 End of tree.");
            return string.Join("\r\n", lines);
        }

        private void broadcast(List<TcpClient> clients, string line)
        {
            lock (groupLevels)
            {
                foreach (var client in clients.ToList())
                {
                    try
                    {
                        write(client.GetStream(), line);
                    }
                    catch (Exception)
                    {
                        clients.Remove(client);
                    }
                }
            }
        }

        private static void write(NetworkStream stream, string lines)
        {
            var data = Encoding.ASCII.GetBytes(lines + "\r\n");
            lock (stream)
                stream.Write(data, 0, data.Length);
        }
    }

    public static class Program
    {
        /// <summary>
        /// CBusInterface.exe [groupFile [controlPort eventPort statusPort]]; the ports default
        /// to 20023, 20024 and 20025, the C-Bus interface's own.
        /// </summary>
        public static void Main(string[] args)
        {
            var file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cbus-groups.txt");
            var server = new CBusServer(CBusServer.readGroups(file));
            server.start(args.Length > 1 ? int.Parse(args[1]) : 20023, args.Length > 2 ? int.Parse(args[2]) : 20024, args.Length > 3 ? int.Parse(args[3]) : 20025);
            Console.WriteLine("C-Bus interface stand-in on localhost: control {0}, event {1}, status {2}.", server.controlPort, server.eventPort, server.statusPort);
            // Runs until Enter, or until killed when started without a console.
            if (Console.IsInputRedirected)
                Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            server.stop();
        }
    }
}
