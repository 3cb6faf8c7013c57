// Stand-in for the socket client library's SmartFoxClient, not the library itself: a small TCP
// client that speaks a plain line protocol (see Frame) with the game-server stand-in
// (stubs/GameServer). The program's RealServerManager drives it: Connect, Login into a zone,
// extension requests (a command and string parameters), public string messages and a keep-alive.
// Network reads happen on a background thread; events are queued and raised on the caller's thread
// by ProcessEventQueue (called once a frame), so the program's handlers run on the main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmartFoxClientAPI
{
    public class SmartFoxClient
    {
        /// <summary>The format an extension message arrived in.</summary>
        public enum XtMsgType { Xml, Json, Str }

        /// <summary>Raised after a Connect attempt: success, and an error text on failure.</summary>
        public event Action<bool, string> OnConnection;
        /// <summary>Raised when an open connection closes (by either side).</summary>
        public event Action<string> OnConnectionLost;
        /// <summary>Raised for each extension message: a string[] (Str) or a JSON text (Json).</summary>
        public event Action<object, XtMsgType> OnExtensionResponse;

        private TcpClient _tcp;
        private StreamWriter _writer;
        private Thread _reader;
        private readonly Queue<Action> _events = new Queue<Action>();
        private volatile bool _connected;
        private bool _closing;
        // Each Connect starts a new generation; events of an older connection are dropped.
        private int _generation;

        public bool IsConnected { get { return _connected; } }
        public string Host { get; private set; }
        public int Port { get; private set; }

        /// <summary>Connects in the background; OnConnection tells the outcome.</summary>
        public void Connect(string inHost, int inPort)
        {
            Disconnect();
            Host = inHost;
            Port = inPort;
            _closing = false;
            var tcp = new TcpClient();
            _tcp = tcp;
            int generation = Interlocked.Increment(ref _generation);
            _reader = new Thread(() => Run(tcp, inHost, inPort, generation)) { IsBackground = true, Name = "socket client" };
            _reader.Start();
        }

        private void Run(TcpClient inTcp, string inHost, int inPort, int inGeneration)
        {
            Action<Action> Enqueue = a => { if (inGeneration == _generation) this.Enqueue(a); };
            StreamReader reader;
            try
            {
                inTcp.Connect(inHost, inPort);
                var stream = inTcp.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                lock (_events)
                {
                    _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                }
                if (inGeneration != _generation) { inTcp.Close(); return; }
                _connected = true;
                Enqueue(() => { if (OnConnection != null) OnConnection(true, null); });
            }
            catch (Exception e)
            {
                Enqueue(() => { if (OnConnection != null) OnConnection(false, e.Message); });
                return;
            }
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = Frame.Decode(line);
                    if (f.Length == 0) continue;
                    if (f[0] == "J" && f.Length > 1)
                    {
                        string json = f[1];
                        Enqueue(() => { if (OnExtensionResponse != null) OnExtensionResponse(json, XtMsgType.Json); });
                    }
                    else if (f[0] == "X")
                    {
                        string[] data = new string[f.Length - 1];
                        Array.Copy(f, 1, data, 0, data.Length);
                        Enqueue(() => { if (OnExtensionResponse != null) OnExtensionResponse(data, XtMsgType.Str); });
                    }
                }
            }
            catch (Exception)
            {
            }
            bool wasConnected = _connected && inGeneration == _generation;
            if (inGeneration == _generation) _connected = false;
            if (wasConnected)
            {
                Enqueue(() => { if (OnConnectionLost != null) OnConnectionLost(_closing ? "manual" : "lost"); });
            }
        }

        private void Enqueue(Action inEvent)
        {
            lock (_events) _events.Enqueue(inEvent);
        }

        /// <summary>Raises the queued events on the calling thread.</summary>
        public void ProcessEventQueue()
        {
            while (true)
            {
                Action a;
                lock (_events)
                {
                    if (_events.Count == 0) return;
                    a = _events.Dequeue();
                }
                a();
            }
        }

        private void Send(params string[] inFields)
        {
            StreamWriter w;
            lock (_events) w = _writer;
            if (!_connected || w == null) return;
            try
            {
                lock (w) w.WriteLine(Frame.Encode(inFields));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Logs into a zone; the server answers with a "login" JSON message.</summary>
        public void Login(string inZone, string inUserName, string inPassword, int inSessionId)
        {
            Send("L", inZone ?? string.Empty, inUserName ?? string.Empty, inPassword ?? string.Empty, inSessionId.ToString());
        }

        /// <summary>Sends an extension request: command, room id, then the parameters.</summary>
        public void SendXtMessage(string inCmd, string[] inParams, int inRoomId)
        {
            var f = new List<string> { "X", inCmd, inRoomId.ToString() };
            if (inParams != null) f.AddRange(inParams);
            Send(f.ToArray());
        }

        /// <summary>Sends a plain string message to a room.</summary>
        public void SendPublicMessage(string inMessage, int inRoomId)
        {
            Send("S", inRoomId.ToString(), inMessage ?? string.Empty);
        }

        /// <summary>Keep-alive.</summary>
        public void Ping()
        {
            Send("P");
        }

        public void Disconnect()
        {
            _closing = true;
            var tcp = _tcp;
            _tcp = null;
            if (tcp != null)
            {
                try { tcp.Close(); } catch (Exception) { }
            }
        }
    }

    /// <summary>
    /// One message a line: fields separated by tabs; a backslash escapes a tab, a line break or
    /// itself inside a field.
    /// </summary>
    public static class Frame
    {
        public static string Encode(string[] inFields)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < inFields.Length; i++)
            {
                if (i > 0) sb.Append('\t');
                string s = inFields[i] ?? string.Empty;
                foreach (char c in s)
                {
                    switch (c)
                    {
                        case '\\': sb.Append("\\\\"); break;
                        case '\t': sb.Append("\\t"); break;
                        case '\n': sb.Append("\\n"); break;
                        case '\r': sb.Append("\\r"); break;
                        default: sb.Append(c); break;
                    }
                }
            }
            return sb.ToString();
        }

        public static string[] Decode(string inLine)
        {
            var fields = new List<string>();
            var sb = new StringBuilder();
            for (int i = 0; i < inLine.Length; i++)
            {
                char c = inLine[i];
                if (c == '\t') { fields.Add(sb.ToString()); sb.Length = 0; }
                else if (c == '\\' && i + 1 < inLine.Length)
                {
                    char n = inLine[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            fields.Add(sb.ToString());
            return fields.ToArray();
        }
    }
}
