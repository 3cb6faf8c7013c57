// Stand-in for the game's server, not the server itself: a plain local server on 127.0.0.1.
// - Web login API (HTTP): POST login (screen_name, password), GET game_auth_token/<user>/<token>,
//   GET available_game_servers/<region>; answers carry the tokens and the socket server's host.
//   POST password_reset (screen_name, email: the parent's on file, once an hour), the parent's
//   e-mail: POST game_account/<user>/resend_activation_email/<domain>, PUT game_account/<user>/user/<email>
//   (the web token as "token"); GET / answers for the reachability check.
// - Socket server (the line protocol of stubs/SmartFoxClientAPI Frame): zone logins, extension
//   requests ("X" cmd room params...) answered as string arrays, a JSON "login" reply.
// Accounts (name, password, tokens, avatars, currencies, user vars, flags, membership, chat type,
// days left to activate, logins) live in memory; a login
// is accepted for any account made on it (CreateAccount, or a guest made with "lcg" and then
// registered with "uar"). Levels and user var types come from the program's chart CSVs when a
// charts folder is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;
using SmartFoxClientAPI;

namespace GameServerStandIn
{
    public class Account
    {
        public int DbId;
        public string Name;
        public string Password;
        public string Email = string.Empty;
        public string WebToken;
        public string GameToken;
        public bool IsGuest;
        public int PendingFlags;
        public int Gems = 100;
        // As the program's AccountType (0 non-member, 1 member, 2 premium) and AccountChatType (0 none, 1 bubbles, 2 typed).
        public int AccountType;
        public int ChatType = 1;
        // Days left to activate the account by the parent's e-mail (0: none asked, below 0: expired).
        public int ExpiryDays;
        public DateTime PasswordResetSent = DateTime.MinValue;
        public int Sapphires;
        public int Tickets;
        // The socket logins so far, sent as the login's numLogins.
        public int NumLogins;
        public int NextInvId = 1;
        public List<Avatar> Avatars = new List<Avatar>();
        public Dictionary<string, int> UserVars = new Dictionary<string, int>();
    }

    public class Avatar
    {
        public int InvId;
        public string DefId;
        public string Name;
    }

    public partial class GameServer : IDisposable
    {
        public const string ACCOUNT_ZONE = "fensanorAccountZone";
        const string FROM_SERVER = "-1";
        // Flag bits as the program's AccountPendingFlag has them.
        const int NEEDS_FAST_PASS = 1, TUTORIAL_COMPLETED = 2, ACCOUNT_REGISTERED = 4;
        // The days a registered account has for its parent to activate it (the e-mail's link, not kept here).
        const int ACTIVATION_DAYS = 30;

        readonly object _lock = new object();
        readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> _levelIdsByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _levelIds = new HashSet<string>();
        readonly Dictionary<string, int> _userVarTypes = new Dictionary<string, int>();
        readonly List<string> _denLevels = new List<string>();
        readonly Dictionary<string, string> _partyLevels = new Dictionary<string, string>();
        readonly List<Session> _sessions = new List<Session>();
        readonly Random _random = new Random();
        TcpListener _tcp;
        HttpListener _http;
        int _nextDbId = 1000, _nextSfsId = 1, _nextGuest = 1;
        volatile bool _running;

        /// <summary>Every extension request received: account name (or "") then the command and its parameters.</summary>
        public List<string[]> Received { get { lock (_lock) return new List<string[]>(_received); } }
        readonly List<string[]> _received = new List<string[]>();
        readonly string _chartsFolder;

        /// <summary>The last exception a session ended on (for a test's diagnosis).</summary>
        public Exception LastError { get; private set; }

        public int Port { get; private set; }
        public int WebPort { get; private set; }
        public string Host { get { return "127.0.0.1"; } }
        public string WebApiUrl { get { return "http://127.0.0.1:" + WebPort + "/"; } }

        public GameServer(string inChartsFolder = null)
        {
            _chartsFolder = inChartsFolder;
            if (inChartsFolder != null)
            {
                ChartsFolder = inChartsFolder;
                foreach (var row in ReadCsv(Path.Combine(inChartsFolder, "LevelChartData.csv")))
                {
                    _levelIds.Add(row["DefID"]);
                    _levelIdsByName[row["Name"]] = row["DefID"];
                }
                foreach (var row in ReadCsv(Path.Combine(inChartsFolder, "DenChartData.csv")))
                    if (row.ContainsKey("LevelRef")) _denLevels.Add(row["LevelRef"]);
                foreach (var row in ReadCsv(Path.Combine(inChartsFolder, "PartyChartData.csv")))
                    if (row.ContainsKey("LevelRef")) _partyLevels[row["DefID"]] = row["LevelRef"];
                foreach (var row in ReadCsv(Path.Combine(inChartsFolder, "UserVarsChartData.csv")))
                {
                    int t;
                    if (row.ContainsKey("Type") && int.TryParse(row["Type"], out t)) _userVarTypes[row["DefID"]] = t;
                }
            }
        }

        static IEnumerable<Dictionary<string, string>> ReadCsv(string inPath)
        {
            if (!File.Exists(inPath)) yield break;
            string[] lines = File.ReadAllLines(inPath);
            if (lines.Length == 0) yield break;
            string[] header = lines[0].Split(',');
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                // a quoted cell may hold commas
                string[] cells = System.Text.RegularExpressions.Regex.Split(lines[i], ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(c => c.Trim().Trim('"')).ToArray();
                var row = new Dictionary<string, string>();
                for (int c = 0; c < header.Length && c < cells.Length; c++) row[header[c].Trim()] = cells[c].Trim();
                if (row.ContainsKey("DefID") && row.ContainsKey("Name")) yield return row;
            }
        }

        /// <summary>Starts both listeners; port 0 picks free ports.</summary>
        public void Start(int inPort = 0, int inWebPort = 0)
        {
            _tcp = new TcpListener(IPAddress.Loopback, inPort);
            _tcp.Start();
            Port = ((IPEndPoint)_tcp.LocalEndpoint).Port;
            WebPort = inWebPort != 0 ? inWebPort : FreePort();
            _http = new HttpListener();
            _http.Prefixes.Add(WebApiUrl);
            _http.Start();
            _running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "game server" }.Start();
            new Thread(HttpLoop) { IsBackground = true, Name = "game web api" }.Start();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public void Dispose()
        {
            _running = false;
            try { _tcp?.Stop(); } catch (Exception) { }
            try { _http?.Close(); } catch (Exception) { }
            lock (_lock) foreach (var s in _sessions.ToArray()) s.Close();
        }

        public Account CreateAccount(string inName, string inPassword, string inEmail = "")
        {
            lock (_lock)
            {
                var a = new Account { DbId = _nextDbId++, Name = inName, Password = inPassword, Email = inEmail, PendingFlags = TUTORIAL_COMPLETED | ACCOUNT_REGISTERED };
                _accounts[inName] = a;
                return a;
            }
        }

        public Account GetAccount(string inName)
        {
            lock (_lock) { Account a; return _accounts.TryGetValue(inName ?? string.Empty, out a) ? a : null; }
        }

        public int SessionCount { get { lock (_lock) return _sessions.Count(s => s.Open); } }

        /// <summary>Drops every connection of the account (as a server-side kick).</summary>
        public void Kick(string inName)
        {
            lock (_lock) foreach (var s in _sessions.Where(x => x.Account != null && x.Account.Name == inName).ToArray()) s.Close();
        }

        static string NewToken()
        {
            var b = new byte[16];
            RandomNumberGenerator.Fill(b);
            return BitConverter.ToString(b).Replace("-", "").ToLowerInvariant();
        }

        #region Web API

        void HttpLoop()
        {
            while (_running)
            {
                HttpListenerContext ctx;
                try { ctx = _http.GetContext(); } catch (Exception) { return; }
                try { HandleHttp(ctx); } catch (Exception) { try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { } }
            }
        }

        void Respond(HttpListenerContext inCtx, int inStatus, string inBody)
        {
            byte[] body = Encoding.UTF8.GetBytes(inBody ?? string.Empty);
            inCtx.Response.StatusCode = inStatus;
            inCtx.Response.ContentLength64 = body.Length;
            inCtx.Response.OutputStream.Write(body, 0, body.Length);
            inCtx.Response.Close();
        }

        JsonData GameServerEntry()
        {
            var gs = new JsonData();
            gs["smartfoxServer"] = Host;
            gs["blueboxServer"] = Host;
            return gs;
        }

        string LoginAnswer(Account inAccount)
        {
            inAccount.GameToken = NewToken();
            if (string.IsNullOrEmpty(inAccount.WebToken)) inAccount.WebToken = NewToken();
            var j = new JsonData();
            j["game_auth_token"] = inAccount.GameToken;
            j["web_auth_token"] = inAccount.WebToken;
            j["game_server"] = GameServerEntry();
            var user = new JsonData();
            user["email"] = inAccount.Email;
            j["user"] = user;
            if (inAccount.ExpiryDays != 0) j["expiry_in_days"] = inAccount.ExpiryDays;
            return j.ToJson();
        }

        void HandleHttp(HttpListenerContext inCtx)
        {
            string[] path = inCtx.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string endpoint = path.Length > 0 ? path[0] : string.Empty;
            string body = new StreamReader(inCtx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : string.Empty);
            if (endpoint == "login" && inCtx.Request.HttpMethod == "POST")
            {
                string name, password;
                form.TryGetValue("screen_name", out name);
                form.TryGetValue("password", out password);
                lock (_lock)
                {
                    Account a = GetAccount(name);
                    if (a == null || a.IsGuest) { Respond(inCtx, 404, "NOT FOUND"); return; }
                    if (a.Password != password) { Respond(inCtx, 403, "BAD PASSWORD"); return; }
                    Respond(inCtx, 200, LoginAnswer(a));
                }
                return;
            }
            if (endpoint == "game_auth_token" && path.Length >= 3)
            {
                lock (_lock)
                {
                    Account a = GetAccount(path[1]);
                    if (a == null || a.WebToken != path[2]) { Respond(inCtx, 404, "TOKEN"); return; }
                    Respond(inCtx, 200, LoginAnswer(a));
                }
                return;
            }
            if (endpoint == "available_game_servers")
            {
                var j = new JsonData();
                j["game_server"] = GameServerEntry();
                Respond(inCtx, 200, j.ToJson());
                return;
            }
            if (endpoint == "password_reset" && inCtx.Request.HttpMethod == "POST")
            {
                // screen_name and the parent's e-mail on file; one reset mail an hour
                string name, email;
                form.TryGetValue("screen_name", out name);
                form.TryGetValue("email", out email);
                lock (_lock)
                {
                    Account a = GetAccount(name);
                    if (a == null || !string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase) || a.Email.Length == 0) { Respond(inCtx, 404, "NOT FOUND"); return; }
                    if (a.IsGuest) { Respond(inCtx, 403, "GUEST"); return; }
                    if (DateTime.UtcNow - a.PasswordResetSent < TimeSpan.FromHours(1)) { Respond(inCtx, 429, "ALREADY SENT"); return; }
                    a.PasswordResetSent = DateTime.UtcNow;
                    Respond(inCtx, 200, "SENT");
                }
                return;
            }
            if (endpoint == "game_account" && path.Length >= 4)
            {
                // <name>/resend_activation_email/<domain> (POST), <name>/user/<email>?token=<web token> (PUT)
                lock (_lock)
                {
                    Account a = GetAccount(path[1]);
                    if (a == null || a.IsGuest) { Respond(inCtx, 404, "NOT FOUND"); return; }
                    if (path[2] == "resend_activation_email" && inCtx.Request.HttpMethod == "POST")
                    {
                        Respond(inCtx, a.Email.Length > 0 ? 200 : 404, a.Email.Length > 0 ? "SENT" : "NO EMAIL");
                        return;
                    }
                    if (path[2] == "user" && inCtx.Request.HttpMethod == "PUT")
                    {
                        if (a.WebToken == null || inCtx.Request.QueryString["token"] != a.WebToken) { Respond(inCtx, 403, "TOKEN"); return; }
                        if (!path[3].Contains("@")) { Respond(inCtx, 400, "BAD EMAIL"); return; }
                        a.Email = path[3];
                        Respond(inCtx, 200, "SENT");
                        return;
                    }
                }
            }
            // The API's root answers, for the game's reachability check.
            if (endpoint.Length == 0) { Respond(inCtx, 200, "OK"); return; }
            Respond(inCtx, 404, "NOT FOUND");
        }

        #endregion

        #region Socket server

        class Session
        {
            public TcpClient Tcp;
            public StreamWriter Writer;
            public Account Account;
            public string Zone;
            public string HashKey;
            public int SfsId;
            public int GemSerial = -1;
            public string Room;
            public int RoomId = -1;
            public string X = "0", Y = "0", Z = "0", Rot = "0";
            public bool Open = true;

            public void Send(params string[] inFields)
            {
                try { lock (this) Writer.WriteLine(Frame.Encode(inFields)); } catch (Exception) { }
            }

            public void Close()
            {
                Open = false;
                try { Tcp.Close(); } catch (Exception) { }
            }
        }

        void AcceptLoop()
        {
            while (_running)
            {
                TcpClient c;
                try { c = _tcp.AcceptTcpClient(); } catch (Exception) { return; }
                var s = new Session { Tcp = c, Writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                lock (_lock) { s.SfsId = _nextSfsId++; _sessions.Add(s); }
                new Thread(() => SessionLoop(s)) { IsBackground = true, Name = "game session" }.Start();
            }
        }

        void SessionLoop(Session inSession)
        {
            try
            {
                var reader = new StreamReader(inSession.Tcp.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = Frame.Decode(line); if (Environment.GetEnvironmentVariable("GS_DEBUG") == "1") Console.Error.WriteLine("server got: " + line.Replace("\t", "|"));
                    lock (_lock)
                    {
                        if (f[0] == "L" && f.Length >= 4) HandleLogin(inSession, f[1], f[2], f[3]);
                        else if (f[0] == "S" && f.Length >= 3) HandlePublicMessage(inSession, f[2]);
                        else if (f[0] == "X" && f.Length >= 3)
                        {
                            var entry = new List<string> { inSession.Account != null ? inSession.Account.Name : string.Empty, f[1] };
                            entry.AddRange(f.Skip(3));
                            _received.Add(entry.ToArray());
                            HandleXt(inSession, f[1], f.Skip(3).ToArray());
                        }
                    }
                    if (!inSession.Open) break;
                }
            }
            catch (Exception e) { LastError = e; }
            inSession.Close();
            lock (_lock) { LeaveRoom(inSession); _sessions.Remove(inSession); OnSessionEnd(inSession); }
        }

        void HandleLogin(Session inSession, string inZone, string inUser, string inToken)
        {
            var reply = new JsonData();
            reply["_cmd"] = "login";
            inSession.Zone = inZone;
            inSession.HashKey = NewToken();
            if (inZone == ACCOUNT_ZONE)
            {
                reply["success"] = true;
                reply["hashKey"] = inSession.HashKey;
                reply["userId"] = inSession.SfsId;
                inSession.Send("J", reply.ToJson());
                return;
            }
            Account a = GetAccount(inUser);
            if (a == null || string.IsNullOrEmpty(inToken) || a.GameToken != inToken)
            {
                reply["success"] = false;
                reply["status"] = a == null ? -10 : -500;
                reply["error"] = a == null ? "unknown user" : "bad token";
                inSession.Send("J", reply.ToJson());
                return;
            }
            inSession.Account = a;
            reply["success"] = true;
            reply["hashKey"] = inSession.HashKey;
            reply["userId"] = inSession.SfsId;
            var p = new JsonData();
            p["jamaaTime"] = (long)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            p["userName"] = a.Name;
            p["dbUserId"] = a.DbId;
            p["sfsUserId"] = inSession.SfsId;
            p["uuid"] = "uuid-" + a.DbId;
            p["accountType"] = a.AccountType;
            p["isGuest"] = a.IsGuest ? 1 : 0;
            p["userNameStatus"] = a.IsGuest ? 0 : 2;
            p["numLogins"] = ++a.NumLogins;
            p["pendingFlags"] = a.PendingFlags;
            p["chatType"] = a.ChatType;
            p["gems"] = a.Gems;
            p["sapphires"] = a.Sapphires;
            p["tickets"] = a.Tickets;
            p["avatarInvId"] = a.Avatars.Count > 0 ? a.Avatars[0].InvId : 0;
            var vars = new JsonData();
            vars.SetJsonType(JsonType.Object);
            foreach (var kv in a.UserVars) vars[kv.Key] = kv.Value;
            p["userVars"] = vars;
            reply["params"] = p;
            inSession.Send("J", reply.ToJson());
            OnLoggedIn(inSession);
            OnDenShopLoggedIn(inSession);
        }

        string[] Answer(string inCmd, params string[] inData)
        {
            var r = new List<string> { "X", inCmd, FROM_SERVER };
            r.AddRange(inData);
            return r.ToArray();
        }

        IEnumerable<Session> Others(Session inSession)
        {
            return _sessions.Where(o => o != inSession && o.Open && o.Account != null && o.Room != null && o.Room == inSession.Room).ToArray();
        }

        string[] AvatarCreate(Session inSession)
        {
            Account a = inSession.Account;
            var av = a.Avatars.FirstOrDefault() ?? new Avatar { InvId = 0, DefId = "-1", Name = a.Name };
            return new[] { "X", "ac", inSession.RoomId.ToString(), inSession.SfsId.ToString(), a.Name, a.IsGuest ? "0" : "2", "0",
                inSession.X, inSession.Y, inSession.Z, inSession.Rot, "-1",
                av.DefId, av.InvId.ToString(), av.Name }.Concat(Look(av)).Concat(PetBlock(a)).ToArray();
        }

        /// <summary>The others in the room see the player leave ("ar").</summary>
        void LeaveRoom(Session inSession)
        {
            if (inSession.Room == null) return;
            foreach (var o in Others(inSession)) o.Send(Answer("ar", inSession.SfsId.ToString()));
            inSession.Room = null;
            inSession.RoomId = -1;
        }

        /// <summary>The player is in a new room: the others there get an "ac" for the player, the player one per other.</summary>
        void EnterRoom(Session inSession, string inRoom, int inRoomId)
        {
            LeaveRoom(inSession);
            if (inSession.Account == null) return;
            inSession.Room = inRoom;
            inSession.RoomId = inRoomId;
            foreach (var o in Others(inSession))
            {
                o.Send(AvatarCreate(inSession));
                inSession.Send(AvatarCreate(o));
            }
        }

        void HandleXt(Session s, string inCmd, string[] p)
        {
            Account a = s.Account;
            switch (inCmd)
            {
                case "lcg":
                {
                    // language, version, avatar def, 3 name ids, platform, device type, model
                    if (p.Length < 6) { s.Send(Answer("lcg", "-1")); return; }
                    string name;
                    do { name = "Guest" + (_nextGuest++); } while (_accounts.ContainsKey(name));
                    var acc = CreateAccount(name, null);
                    acc.IsGuest = true;
                    acc.PendingFlags = 0;
                    acc.WebToken = NewToken();
                    acc.Avatars.Add(new Avatar { InvId = acc.NextInvId++, DefId = p[2], Name = p[3] + "|" + p[4] + "|" + p[5] });
                    s.Send(Answer("lcg", "1", acc.Name, acc.WebToken));
                    return;
                }
                case "uua":
                {
                    string name = p.Length > 1 ? p[1] : string.Empty;
                    if (name.Length < 3 || !name.All(char.IsLetterOrDigit)) { s.Send(Answer("uua", "-2", "0")); return; }
                    if (_accounts.ContainsKey(name))
                    {
                        int n = 1;
                        while (_accounts.ContainsKey(name + n)) n++;
                        s.Send(Answer("uua", "-3", "1", name + n));
                        return;
                    }
                    s.Send(Answer("uua", "1", "0"));
                    return;
                }
                case "uar":
                {
                    // user name, email, password (mixed with the session key), birthday, gender
                    if (a == null || p.Length < 3) { s.Send(Answer("uar", "-1")); return; }
                    string name = p[0];
                    if (name.Length < 3 || !name.All(char.IsLetterOrDigit) || (_accounts.ContainsKey(name) && _accounts[name] != a)) { s.Send(Answer("uar", "-27")); return; }
                    if (!p[1].Contains("@")) { s.Send(Answer("uar", "-8")); return; }
                    string password = Unmix(p[2], s.HashKey);
                    if (password.Length < 4) { s.Send(Answer("uar", "-5")); return; }
                    _accounts.Remove(a.Name);
                    a.Name = name;
                    a.Email = p[1];
                    a.Password = password;
                    a.IsGuest = false;
                    a.PendingFlags |= ACCOUNT_REGISTERED;
                    a.ExpiryDays = ACTIVATION_DAYS;
                    a.WebToken = NewToken();
                    _accounts[name] = a;
                    s.Send(Answer("uar", "1", a.WebToken));
                    // The registered account logs in again under its new name.
                    s.Close();
                    return;
                }
                case "afp":
                {
                    // avatar def, 3 name ids
                    if (a == null || p.Length < 4) { s.Send(Answer("afp", "0")); return; }
                    var av = a.Avatars.FirstOrDefault();
                    if (av == null) { av = new Avatar { InvId = a.NextInvId++ }; a.Avatars.Add(av); }
                    av.DefId = p[0];
                    av.Name = p[1] + "|" + p[2] + "|" + p[3];
                    a.PendingFlags &= ~NEEDS_FAST_PASS;
                    s.Send(Answer("afp", "1"));
                    return;
                }
                case "al":
                {
                    Account who = p.Length > 0 ? GetAccount(p[0]) : a;
                    if (who == null) return;
                    var r = new List<string> { who.Name, who.Avatars.Count.ToString() };
                    foreach (var av in who.Avatars) { r.Add(av.InvId.ToString()); r.Add(av.Name); }
                    s.Send(Answer("al", r.ToArray()));
                    return;
                }
                case "ad":
                {
                    Account who = p.Length > 0 ? GetAccount(p[0]) : a;
                    int invId;
                    if (who == null || p.Length < 2 || !int.TryParse(p[1], out invId)) return;
                    var av = who.Avatars.FirstOrDefault(x => x.InvId == invId);
                    if (av == null) return;
                    s.Send(AvatarData(who, av));
                    // The player's last avatar of the list (mark 2) asks for the clothing and outfits too.
                    if (who == a && P(p, 2) == "2") PushClothing(s);
                    return;
                }
                case "rj":
                {
                    string room = p.Length > 0 ? p[0] : string.Empty;
                    string level = room.Split('#', '|')[0];
                    string defId;
                    if (!_levelIdsByName.TryGetValue(level.Replace('.', '/'), out defId) && !_levelIds.Contains(level)) { s.Send(Answer("rj", "0", "BSJ")); return; }
                    if (defId == null) defId = level;
                    int hash = room.IndexOf('#');
                    int shard = 0;
                    if (hash >= 0) int.TryParse(room.Substring(hash + 1), out shard);
                    if (shard < 0) shard = 0;
                    int roomId = Math.Abs((level + "#" + shard).GetHashCode() % 100000) + 1;
                    string avatarInvId = a != null && a.Avatars.Count > 0 ? a.Avatars[0].InvId.ToString() : "0";
                    if (a != null) LeavePvpGame(s);
                    s.Send(Answer("rj", "1", level + "#" + shard, defId, roomId.ToString(), level, "-1", avatarInvId));
                    EnterRoom(s, level + "#" + shard, roomId);
                    return;
                }
                case "dj":
                {
                    // room name "den" + owner (or + the owner's db id: a den portal); the den's level is the owner's den room's (the first den room's until one is chosen)
                    string room = p.Length > 0 ? p[0] : string.Empty;
                    Account owner = GetAccount(room.StartsWith("den") ? room.Substring(3) : room) ?? _accounts.Values.FirstOrDefault(x => room == "den" + x.DbId);
                    string denLevel = owner != null ? DenLevel(owner) : null;
                    if (denLevel == null || !_levelIds.Contains(denLevel) || DenLockedTo(a, owner)) { s.Send(Answer("rj", "0", "BSJ")); return; }
                    int roomId = Math.Abs(("den" + owner.Name).GetHashCode() % 100000) + 1;
                    string avatarInvId = a != null && a.Avatars.Count > 0 ? a.Avatars[0].InvId.ToString() : "0";
                    s.Send(Answer("rj", "1", "den" + owner.Name, denLevel, roomId.ToString(), owner.Name, "-1", avatarInvId));
                    EnterRoom(s, "den" + owner.Name, roomId);
                    PushDen(s, owner);
                    return;
                }
                case "sj":
                {
                    string level;
                    if (p.Length == 0 || !_partyLevels.TryGetValue(p[0], out level) || !_levelIds.Contains(level)) { s.Send(Answer("rj", "0", "BSJ")); return; }
                    string name = _levelIdsByName.FirstOrDefault(kv => kv.Value == level).Key ?? level;
                    HandleXt(s, "rj", new[] { name.Replace('/', '.') + "#0", "0" });
                    return;
                }
                case "au":
                {
                    // one node: type, x, y, z, rot, then the action id, or the slide/teleporter's
                    // destination (4 fields, not relayed) and id
                    if (a == null || p.Length < 5) return;
                    s.X = p[1]; s.Y = p[2]; s.Z = p[3]; s.Rot = p[4];
                    var node = new List<string> { "1", s.SfsId.ToString(), "1", p[0], p[1], p[2], p[3], p[4] };
                    if ((p[0] == "3" || p[0] == "5") && p.Length > 5) node.Add(p[5]);
                    else if ((p[0] == "4" || p[0] == "6") && p.Length > 9) node.Add(p[9]);
                    foreach (var o in Others(s)) o.Send(Answer("au", node.ToArray()));
                    return;
                }
                case "ag":
                {
                    Account who = p.Length > 0 ? GetAccount(p[0]) : null;
                    if (who == null) { s.Send(Answer("ag", p.Length > 0 ? p[0] : string.Empty, "3")); return; }
                    bool online = _sessions.Any(o => o.Open && o.Account == who);
                    var av = who.Avatars.FirstOrDefault() ?? new Avatar { InvId = 0, DefId = "-1", Name = who.Name };
                    s.Send(Answer("ag", new[] { who.Name, online ? "1" : "0", "0", "0", who.IsGuest ? "0" : "2", "0",
                        av.DefId, av.InvId.ToString(), av.Name }.Concat(Look(av)).Concat(new[] { "0" }).Concat(ProfilePet(who)).Concat(new[] { "1", "0" }).ToArray()));
                    return;
                }
                case "ab":
                {
                    // three name ids, avatar def id: paid at the price the avatar store shows (the chart's, in gems
                    // once more for each copy owned), refused when short
                    var price = Row(KindCharts["avatar"], P(p, 3));
                    int currency = Currency(price), cost = Int(price, "Cost") * (currency == 0 && a != null ? 1 + a.Avatars.Count(x => x.DefId == P(p, 3)) : 1);
                    if (a == null || p.Length < 4 || price == null || Balance(a, currency) < cost) { s.Send(Answer("ab", "0")); return; }
                    SetBalance(a, currency, Balance(a, currency) - cost);
                    var av = new Avatar { InvId = a.NextInvId++, DefId = p[3], Name = p[0] + "|" + p[1] + "|" + p[2] };
                    a.Avatars.Add(av);
                    s.Send(Answer("ab", "1", av.InvId.ToString(), av.DefId, av.Name));
                    s.Send(Answer("cu", Currency(price).ToString(), Balance(a, Currency(price)).ToString()));
                    return;
                }
                case "as":
                {
                    int invId;
                    var av = a != null && p.Length > 0 && int.TryParse(p[0], out invId) ? a.Avatars.FirstOrDefault(x => x.InvId == invId) : null;
                    if (av == null) { s.Send(Answer("as", "0")); return; }
                    SwitchAvatar(s, a, av);
                    return;
                }
                case "arn":
                {
                    // avatar inv id, three name ids
                    int invId;
                    var av = a != null && p.Length > 3 && int.TryParse(p[0], out invId) ? a.Avatars.FirstOrDefault(x => x.InvId == invId) : null;
                    if (av == null) { s.Send(Answer("arn", "0")); return; }
                    av.Name = p[1] + "|" + p[2] + "|" + p[3];
                    var rename = Answer("arn", s.SfsId.ToString(), av.InvId.ToString(), av.Name);
                    s.Send(rename);
                    foreach (var o in Others(s)) o.Send(rename);
                    return;
                }
                case "zg":
                {
                    if (a == null) return;
                    var r = new List<string> { a.UserVars.Count.ToString() };
                    foreach (var kv in a.UserVars) { r.Add(kv.Key); r.Add(string.Empty); r.Add(kv.Value.ToString()); }
                    s.Send(Answer("zg", r.ToArray()));
                    return;
                }
                case "zs":
                {
                    int value;
                    if (a == null || p.Length < 2 || !int.TryParse(p[1], out value)) return;
                    bool bitState = p.Length < 3 || p[2] != "0";
                    int old;
                    a.UserVars.TryGetValue(p[0], out old);
                    int type;
                    _userVarTypes.TryGetValue(p[0], out type);
                    int result = type == 2 ? (bitState ? old | (1 << value) : old & ~(1 << value)) : type == 1 ? old + value : type == 3 ? Math.Max(old, value) : value;
                    a.UserVars[p[0]] = result;
                    s.Send(Answer("zs", p[0], result.ToString()));
                    return;
                }
                case "mj":
                    s.Send(Answer("mj", "1"));
                    s.GemSerial = _random.Next(1, 100000);
                    s.Send(Answer("mg", s.GemSerial.ToString()));
                    return;
                case "mg":
                {
                    // three keys made from the amount, the session's user id and the last serial
                    int k1, k3;
                    if (a == null || p.Length < 3 || s.GemSerial < 0 || !int.TryParse(p[0], out k1) || !int.TryParse(p[2], out k3)) return;
                    int serial = s.GemSerial, uid = s.SfsId;
                    int amount = (k3 / 3 - serial - uid) / 2;
                    if (amount > 0 && k1 == ((amount + 29) * 7) + (uid + 99) * 3 + ((serial + 49) * 5))
                    {
                        a.Gems += amount;
                        s.Send(Answer("cu", "0", a.Gems.ToString()));
                        AwardPoints(s, a, "mg");
                    }
                    s.GemSerial = _random.Next(1, 100000);
                    s.Send(Answer("mg", s.GemSerial.ToString()));
                    return;
                }
                case "mpc":
                {
                    int amount, currency;
                    if (a == null || p.Length < 3 || !int.TryParse(p[0], out amount) || !int.TryParse(p[2], out currency)) { s.Send(Answer("mpc", "0")); return; }
                    int balance = currency == 1 ? a.Sapphires : currency == 2 ? a.Tickets : a.Gems;
                    if (amount < 0 || balance < amount) { s.Send(Answer("mpc", "0")); return; }
                    balance -= amount;
                    if (currency == 1) a.Sapphires = balance; else if (currency == 2) a.Tickets = balance; else a.Gems = balance;
                    s.Send(Answer("mpc", "1"));
                    s.Send(Answer("cu", currency.ToString(), balance.ToString()));
                    return;
                }
                case "fjt":
                    // server time: seconds since the game's epoch (2015-01-01 UTC)
                    s.Send(Answer("fjt", ((long)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString()));
                    return;
                case "rjt":
                    // the tutorial level (18713) the client joins next must be known
                    s.Send(Answer("rjt", _levelIds.Contains("18713") ? "1" : "0"));
                    return;
                case "utc":
                    if (a != null) a.PendingFlags |= TUTORIAL_COMPLETED;
                    return;
                case "nd":
                    // a drain of this node: the client hops to the node it names (this one, the only node)
                    s.Send(Answer("ndg", Host));
                    return;
                case "fcc":
                    s.Send(Answer("fcc"));
                    return;
                default:
                {
                    // The answers of the other parts, one file each (GameServer.World.cs, .Social.cs, ...).
                    bool handled = false;
                    HandleWorld(s, inCmd, p, ref handled);
                    HandleSocial(s, inCmd, p, ref handled);
                    HandleDenShop(s, inCmd, p, ref handled);
                    HandleMiniGames(s, inCmd, p, ref handled);
                    HandleScreens(s, inCmd, p, ref handled);
                    return;
                }
            }
        }

        partial void HandleWorld(Session s, string inCmd, string[] p, ref bool ioHandled);
        partial void HandleSocial(Session s, string inCmd, string[] p, ref bool ioHandled);
        partial void HandleDenShop(Session s, string inCmd, string[] p, ref bool ioHandled);
        partial void HandleMiniGames(Session s, string inCmd, string[] p, ref bool ioHandled);
        partial void HandleScreens(Session s, string inCmd, string[] p, ref bool ioHandled);
        /// <summary>After a game-zone login, and when a session ends (GameServer.Social.cs: buddy list and status).</summary>
        partial void OnLoggedIn(Session s);
        partial void OnDenShopLoggedIn(Session s);
        partial void OnSessionEnd(Session s);

        /// <summary>Undoes the client's password step: base64 of the password mixed with a SHA-256 stream of the session key.</summary>
        static string Unmix(string inMixed, string inKey)
        {
            byte[] data;
            try { data = Convert.FromBase64String(inMixed ?? string.Empty); } catch (FormatException) { return string.Empty; }
            using (var sha = SHA256.Create())
            {
                byte[] block = sha.ComputeHash(Encoding.UTF8.GetBytes(inKey ?? string.Empty));
                for (int i = 0; i < data.Length; i++)
                {
                    if (i > 0 && i % block.Length == 0) block = sha.ComputeHash(block);
                    data[i] ^= block[i % block.Length];
                }
            }
            return Encoding.UTF8.GetString(data);
        }

        #endregion
    }
}
