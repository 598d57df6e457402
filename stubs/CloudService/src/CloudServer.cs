// Stand-in for the cloud services that the home server and its apps talk to. One localhost port:
//   ws  /socket.io/          relay: a socket joins a channel with "join_channel"; every other event
//                            it sends goes to the other sockets of that channel (socket.io 0.9
//                            event frames, "5:::{json}").
//   POST /api/login          {userName, password} -> {token} for the one account it was started with.
//   POST /api/notification   push notification (token, pushId, message, ...) -> {success, message}.
//   POST /api/deviceUpdate   device update push (token, pushId, deviceId, level) -> {success, message}.
//   POST /api/checkVersion   version report with device counts -> {success, message}.
// Pushes and version reports are kept in memory (received) and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace CloudService
{
    public class CloudServer
    {
        private HttpServer http;
        private string userName;
        private string password;
        private string token = Guid.NewGuid().ToString("N");
        private Dictionary<string, string> channels = new Dictionary<string, string>();

        /// <summary>
        /// Every accepted POST: its path and its JSON body.
        /// </summary>
        public List<KeyValuePair<string, JObject>> received = new List<KeyValuePair<string, JObject>>();

        public int port { get; private set; }

        public CloudServer(int port, string userName, string password)
        {
            this.port = port;
            this.userName = userName;
            this.password = password;
            http = new HttpServer(port);
            http.OnPost += http_OnPost;
            http.AddWebSocketService<RelaySession>("/socket.io/", () => new RelaySession(this));
        }

        public void start()
        {
            http.Start();
        }

        public void stop()
        {
            http.Stop();
        }

        private void http_OnPost(object sender, HttpRequestEventArgs e)
        {
            JObject body;
            using (var reader = new StreamReader(e.Request.InputStream, Encoding.UTF8))
            {
                body = JObject.Parse(reader.ReadToEnd());
            }
            string path = e.Request.Url.AbsolutePath;
            object reply;
            if (path == "/api/login")
            {
                if ((string)body["userName"] == userName && (string)body["password"] == password)
                    reply = new { token = token };
                else
                {
                    e.Response.StatusCode = 401;
                    reply = new { token = (string)null };
                }
            }
            else if (path == "/api/checkVersion")
            {
                record(path, body);
                reply = new { success = true, message = "" };
            }
            else if (path == "/api/notification" || path == "/api/deviceUpdate")
            {
                if ((string)body["token"] != token)
                {
                    e.Response.StatusCode = 401;
                    reply = new { success = false, message = "Not signed in" };
                }
                else
                {
                    record(path, body);
                    reply = new { success = true, message = "" };
                }
            }
            else
            {
                e.Response.StatusCode = 404;
                reply = new { success = false, message = "Unknown path" };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            e.Response.ContentType = "application/json";
            e.Response.ContentLength64 = bytes.Length;
            e.Response.OutputStream.Write(bytes, 0, bytes.Length);
            e.Response.Close();
        }

        private void record(string path, JObject body)
        {
            lock (received)
            {
                received.Add(new KeyValuePair<string, JObject>(path, body));
            }
            Console.WriteLine("cloud: " + path + " " + body.ToString(Formatting.None));
        }

        internal void relay(RelaySession from, string frame)
        {
            const string eventPrefix = "5:::";
            if (!frame.StartsWith(eventPrefix))
                return;
            var json = JObject.Parse(frame.Substring(eventPrefix.Length));
            lock (channels)
            {
                if ((string)json["name"] == "join_channel")
                {
                    var args = json["args"] as JArray;
                    channels[from.ID] = args != null && args.Count > 0 ? (string)args[0] : null;
                    return;
                }
                string channel;
                if (!channels.TryGetValue(from.ID, out channel) || channel == null)
                    return;
                foreach (var pair in channels)
                {
                    if (pair.Key != from.ID && pair.Value == channel)
                        from.sendTo(frame, pair.Key);
                }
            }
            Console.WriteLine("cloud: relayed " + (string)json["name"]);
        }

        internal void leave(RelaySession session)
        {
            lock (channels)
            {
                channels.Remove(session.ID);
            }
        }
    }

    public class RelaySession : WebSocketBehavior
    {
        private CloudServer server;

        public RelaySession(CloudServer server)
        {
            this.server = server;
        }

        internal void sendTo(string frame, string sessionId)
        {
            Sessions.SendTo(frame, sessionId);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            server.relay(this, e.Data);
        }

        protected override void OnClose(CloseEventArgs e)
        {
            server.leave(this);
        }
    }
}
