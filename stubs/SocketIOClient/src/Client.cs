// Stand-in for the old socket.io 0.9 client (SocketIOClient.Client). Only the members that 022's
// InControlSocketClient calls. It opens a WebSocket to <server>/socket.io/ and sends each event as
// a socket.io 0.9 event frame, "5:::{"name":...,"args":[...]}"; frames of that form coming back
// are handed to the handlers registered with On(name). The server end is stubs/CloudService.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient.Messages;
using WebSocketSharp;

namespace SocketIOClient
{
    public class Client : IDisposable
    {
        private const string eventPrefix = "5:::";
        private WebSocket socket;
        private Dictionary<string, List<Action<IMessage>>> handlers = new Dictionary<string, List<Action<IMessage>>>();

        public event EventHandler Opened;
        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler SocketConnectionClosed;
        public event EventHandler<ErrorEventArgs> Error;

        public string LastErrorMessage { get; private set; }

        /// <summary>
        /// url is http://host:port (or https, taken as ws/wss).
        /// </summary>
        public Client(string url)
        {
            var uri = new Uri(url);
            string scheme = uri.Scheme == "https" ? "wss" : "ws";
            // Opens the WebSocket straight on /socket.io/ with no handshake. A socket.io 0.9
            // client first fetches a session id over HTTP from /socket.io/1/, then connects to
            // /socket.io/1/websocket/<id>.
            socket = new WebSocket(string.Format("{0}://{1}:{2}/socket.io/", scheme, uri.Host, uri.Port));
            socket.OnOpen += (s, e) =>
            {
                if (Opened != null)
                    Opened(this, EventArgs.Empty);
                raise("connect", new JsonEncodedEventMessage("connect", new object[0]));
            };
            socket.OnMessage += socket_OnMessage;
            socket.OnError += (s, e) =>
            {
                LastErrorMessage = e.Message;
                if (Error != null)
                    Error(this, new ErrorEventArgs(e.Message, e.Exception));
            };
            socket.OnClose += (s, e) =>
            {
                if (!e.WasClean && string.IsNullOrEmpty(LastErrorMessage))
                    LastErrorMessage = e.Reason;
                if (SocketConnectionClosed != null)
                    SocketConnectionClosed(this, EventArgs.Empty);
            };
        }

        public bool IsConnected
        {
            get { return socket.ReadyState == WebSocketState.Open; }
        }

        public void On(string eventName, Action<IMessage> action)
        {
            lock (handlers)
            {
                if (!handlers.ContainsKey(eventName))
                    handlers[eventName] = new List<Action<IMessage>>();
                handlers[eventName].Add(action);
            }
        }

        public void Connect()
        {
            socket.Connect();
        }

        /// <summary>
        /// Sends one event; payload becomes the single argument, serialized as JSON (a string stays
        /// a JSON string).
        /// </summary>
        public void Emit(string eventName, object payload)
        {
            var message = new JsonEncodedEventMessage(eventName, new object[] { payload == null ? null : JToken.FromObject(payload) });
            socket.Send(eventPrefix + message.ToJsonString());
        }

        public void Close()
        {
            if (socket.ReadyState == WebSocketState.Open)
                socket.Close();
        }

        public void Dispose()
        {
            ((IDisposable)socket).Dispose();
        }

        private void socket_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            // Only event frames are read. Heartbeat frames are neither answered nor noticed,
            // whereas a socket.io 0.9 client answers each one.
            if (e.Data == null || !e.Data.StartsWith(eventPrefix))
                return;
            IMessage message = new EventMessage(JsonEncodedEventMessage.fromJson(e.Data.Substring(eventPrefix.Length)), e.Data);
            if (Message != null)
                Message(this, new MessageEventArgs(message));
            raise(message.Json.Name, message.Json);
        }

        private void raise(string eventName, JsonEncodedEventMessage json)
        {
            List<Action<IMessage>> list;
            lock (handlers)
            {
                if (!handlers.TryGetValue(eventName, out list))
                    return;
                list = new List<Action<IMessage>>(list);
            }
            foreach (var action in list)
                action(new EventMessage(json, eventPrefix + json.ToJsonString()));
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public IMessage Message { get; private set; }

        public MessageEventArgs(IMessage message)
        {
            Message = message;
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        public ErrorEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }
    }
}
