using System;
using System.Collections.Generic;
using System.Linq;
using Logger = SELNERIO.Common.Logger;
using SELNERIO.HA.DeviceController.Common;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace InControl.SocketServer
{
    /// <summary>
    /// The direct-connect server: a WebSocket server on every address at ws://host:port/websocket,
    /// the address that InControl.SocketClient opens. Each text message from a client is handed to
    /// messageReceived with the client's session and this server as the way to answer it.
    /// </summary>
    public class InControlSocketServer : MobileClientCommunicator, ICommandProcessedCallback
    {
        private WebSocketServer server;
        private Dictionary<string, InControlSocketSession> sessions = new Dictionary<string, InControlSocketSession>();

        /// <summary>
        /// A port that cannot be taken is logged, and the server stays closed.
        /// </summary>
        public void start(int port)
        {
            try
            {
                server = new WebSocketServer(port);
                server.AddWebSocketService<SessionBehavior>("/websocket", () => new SessionBehavior(this));
                server.Start();
            }
            catch (Exception ex)
            {
                Logger.writeLog("Direct connect: unable to listen on port " + port, ex);
            }
        }

        /// <summary>
        /// The sessions whose connection is open now.
        /// </summary>
        public List<InControlSocketSession> getOpenSessions()
        {
            lock (sessions)
            {
                return sessions.Values.Where(s => s.isOpen).ToList();
            }
        }

        public void notifyClient(InControlSocketSession session, string message)
        {
            if (session != null && session.isOpen)
                session.behavior.send(message);
        }

        public void notifyAllClients(string message)
        {
            foreach (var session in getOpenSessions())
            {
                notifyClient(session, message);
            }
        }

        public void sendResponseBack(object session, string jsonMessage)
        {
            notifyClient(session as InControlSocketSession, jsonMessage);
        }

        internal void opened(InControlSocketSession session)
        {
            lock (sessions)
            {
                sessions[session.sessionId] = session;
            }
        }

        internal void closed(InControlSocketSession session)
        {
            lock (sessions)
            {
                sessions.Remove(session.sessionId);
            }
        }

        internal void received(InControlSocketSession session, string message)
        {
            raiseMessageReceived(message, session, this);
        }

        internal class SessionBehavior : WebSocketBehavior
        {
            private InControlSocketServer server;
            private InControlSocketSession session;

            public SessionBehavior(InControlSocketServer server)
            {
                this.server = server;
            }

            internal bool isOpen
            {
                get { return State == WebSocketState.Open; }
            }

            internal void send(string message)
            {
                Send(message);
            }

            protected override void OnOpen()
            {
                session = new InControlSocketSession(ID, this);
                server.opened(session);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsText)
                    server.received(session, e.Data);
            }

            protected override void OnClose(CloseEventArgs e)
            {
                server.closed(session);
            }
        }
    }

    /// <summary>
    /// One connected direct-connect client. password is the one its last command carried; pushes
    /// about a device go only to sessions whose password may view it.
    /// </summary>
    public class InControlSocketSession
    {
        internal InControlSocketServer.SessionBehavior behavior;

        public string sessionId { get; private set; }
        public string password { get; set; }

        internal InControlSocketSession(string sessionId, InControlSocketServer.SessionBehavior behavior)
        {
            this.sessionId = sessionId;
            this.behavior = behavior;
        }

        public bool isOpen
        {
            get { return behavior.isOpen; }
        }
    }
}
