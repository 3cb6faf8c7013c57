// Stand-in for the game's server (social part), not the server itself: room chat, buddies, where a player is and the block list,
// mail (jags), achievements, and the list and status pushes at login and logout (gifts and trade:
// GameServer.Social.Gifts.cs). State lives in
// memory per account name; achievements come from the program's AchievementsChartData.csv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        /// <summary>What one account holds of the social part.</summary>
        class SocialState
        {
            public readonly HashSet<string> Buddies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly List<string> Blocked = new List<string>();
            /// <summary>Names that asked this account to be buddies.</summary>
            public readonly HashSet<string> Requests = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly List<Jag> Jags = new List<Jag>();
            /// <summary>Achievement def id → progress, status (0 open, 1 completed, 2 collected).</summary>
            public readonly Dictionary<string, int[]> Achievements = new Dictionary<string, int[]>();
        }

        class Jag
        {
            public int Id;
            public string From, Card, Stamp, Text;
            public int Type;
            public bool Read;
            public long Sent;
        }

        const int JAG_BUDDY_REQUEST = 2;
        const int NAME_APPROVED = 2;

        readonly Dictionary<string, SocialState> _social = new Dictionary<string, SocialState>(StringComparer.OrdinalIgnoreCase);
        List<KeyValuePair<string, string[]>> _achievementDefs;
        int _nextJagId = 1;

        SocialState Social(Account inAccount)
        {
            SocialState s;
            if (!_social.TryGetValue(inAccount.Name, out s)) _social[inAccount.Name] = s = new SocialState();
            return s;
        }

        Session Online(Account inAccount)
        {
            return _sessions.FirstOrDefault(o => o.Open && o.Account == inAccount && o.Zone != ACCOUNT_ZONE);
        }

        // A room's public message ("S": the text, "%", the chat type, as the client sends chat)
        // goes to everyone in the room who has not blocked the sender, the sender too, as "uc" from the sender.
        void HandlePublicMessage(Session s, string inMessage)
        {
            int cut = inMessage.LastIndexOf('%');
            if (s.Account == null || s.Room == null || cut < 0) return;
            string[] chat = Answer("uc", s.SfsId.ToString(), inMessage.Substring(0, cut), inMessage.Substring(cut + 1));
            foreach (var o in Others(s).Where(o => !Social(o.Account).Blocked.Contains(s.Account.Name, StringComparer.OrdinalIgnoreCase))) o.Send(chat);
            s.Send(chat);
        }

        partial void HandleSocial(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            Account a = s.Account;
            if (ioHandled || a == null) return;
            ioHandled = true;
            string arg = p.Length > 0 ? p[0] : string.Empty;
            Account other = GetAccount(arg);
            switch (inCmd)
            {
                case "ba":
                    if (other == null || other == a) { s.Send(Answer("ba", "1", arg)); return; }
                    if (Social(other).Blocked.Contains(a.Name, StringComparer.OrdinalIgnoreCase)) { s.Send(Answer("ba", "4", other.Name, NameStatus(other))); return; }
                    Social(other).Requests.Add(a.Name);
                    Session to = Online(other);
                    if (to != null) to.Send(Answer("bar", a.Name, NameStatus(a)));
                    else AddJag(other, a, "-1", "-1", JAG_BUDDY_REQUEST, string.Empty);
                    s.Send(Answer("ba", "0", other.Name, NameStatus(other)));
                    return;
                case "bac":
                    if (other == null || !Social(a).Requests.Remove(other.Name)) return;
                    if (p.Length > 1 && p[1] == "1") MakeBuddies(a, other);
                    return;
                case "eb":
                {
                    // a buddy-request card: accept or refuse, then the card is gone
                    int id;
                    Jag jag = int.TryParse(arg, out id) ? Social(a).Jags.FirstOrDefault(j => j.Id == id && j.Type == JAG_BUDDY_REQUEST) : null;
                    if (jag == null) return;
                    Social(a).Jags.Remove(jag);
                    Account from = GetAccount(jag.From);
                    if (from != null && Social(a).Requests.Remove(from.Name) && p.Length > 1 && p[1] == "1") MakeBuddies(a, from);
                    s.Send(Answer("ed", id.ToString()));
                    return;
                }
                case "bd":
                    if (other == null || !Social(a).Buddies.Remove(other.Name)) return;
                    Social(other).Buddies.Remove(a.Name);
                    s.Send(Answer("bd", other.Name));
                    Session gone = Online(other);
                    if (gone != null) gone.Send(Answer("bd", a.Name));
                    return;
                case "bb":
                    if (other == null || other == a) { s.Send(Answer("bb", arg, "0")); return; }
                    if (!Social(a).Blocked.Contains(other.Name)) Social(a).Blocked.Add(other.Name);
                    s.Send(Answer("bb", other.Name, "1"));
                    return;
                case "bu":
                    s.Send(Answer("bu", other != null ? other.Name : arg, other != null && Social(a).Blocked.Remove(other.Name) ? "1" : "0"));
                    return;
                case "br":
                {
                    // where a player is: room, its level, display name and text id, minigame flag; "Unknown" offline or in a game
                    Session at = other != null ? Online(other) : null;
                    string room = at != null ? at.Room : null;
                    string level = null;
                    if (room != null && room.StartsWith("den", StringComparison.Ordinal)) level = DenLevel(GetAccount(room.Substring(3)) ?? other);
                    else if (room != null && !_levelIdsByName.TryGetValue(room.Split('#')[0].Replace('.', '/'), out level) && _levelIds.Contains(room.Split('#')[0])) level = room.Split('#')[0];
                    if (level == null) s.Send(Answer("br", "Unknown", "-1", string.Empty, "-1", "0"));
                    else s.Send(Answer("br", room, level, room.StartsWith("den", StringComparison.Ordinal) ? room.Substring(3) : room.Split('#')[0], "-1", "0"));
                    return;
                }
                case "brj":
                {
                    Session at = other != null && Social(a).Buddies.Contains(other.Name) ? Online(other) : null;
                    if (at == null || at.Room == null) s.Send(Answer("brj", "0"));
                    else s.Send(Answer("brj", "1", at.Room == s.Room ? string.Empty : at.Room));
                    return;
                }
                case "es":
                    // to, card, stamp, type, text; a player who blocked the sender gets nothing
                    if (other == null || p.Length < 5 || Social(other).Blocked.Contains(a.Name, StringComparer.OrdinalIgnoreCase)) return;
                    AddJag(other, a, p[1], p[2], ParseInt(p[3]), p[4]);
                    return;
                case "el":
                {
                    var r = new List<string> { Social(a).Jags.Count.ToString() };
                    foreach (Jag j in Social(a).Jags) r.AddRange(JagFields(j, a));
                    s.Send(Answer("el", r.ToArray()));
                    return;
                }
                case "er":
                {
                    Jag jag = Social(a).Jags.FirstOrDefault(j => j.Id.ToString() == arg && !j.Read);
                    if (jag != null) jag.Read = true;
                    s.Send(Answer("er", jag != null ? "1" : "0", arg));
                    return;
                }
                case "ed":
                {
                    // count, ids joined with '%'
                    var ids = (p.Length > 1 ? p[1] : string.Empty).Split('%').Where(x => Social(a).Jags.RemoveAll(j => j.Id.ToString() == x) > 0).ToList();
                    s.Send(Answer("ed", ids.Count > 0 ? ids.ToArray() : new[] { "0" }));
                    return;
                }
                case "qpr":
                case "qpsp":
                    Progress(s, p, inCmd == "qpsp");
                    return;
                case "qc":
                {
                    int[] st;
                    bool ok = Social(a).Achievements.TryGetValue(arg, out st) && st[1] == 1;
                    if (ok) st[1] = 2;
                    s.Send(Answer("qc", arg, ok ? "1" : "0"));
                    return;
                }
                default:
                    ioHandled = HandleGiftsAndTrade(s, inCmd, p);
                    return;
            }
        }

        partial void OnLoggedIn(Session s)
        {
            Account a = s.Account;
            SocialState me = Social(a);
            var online = new List<string>();
            var offline = new List<string>();
            int onlineCount = 0, offlineCount = 0;
            foreach (string name in me.Buddies)
            {
                Account b = GetAccount(name);
                if (b == null) continue;
                Session at = Online(b);
                if (at != null && at != s)
                {
                    var av = b.Avatars.FirstOrDefault();
                    online.AddRange(new[] { b.Name, NameStatus(b), av != null ? av.Name : b.Name, av != null ? av.InvId.ToString() : "0", "0", b.DbId.ToString() });
                    onlineCount++;
                    at.Send(Answer("bs", a.Name, NameStatus(a), "1", "0", string.Empty));
                }
                else
                {
                    offline.AddRange(new[] { b.Name, NameStatus(b), "0", b.DbId.ToString() });
                    offlineCount++;
                }
            }
            var list = new List<string> { onlineCount.ToString() };
            list.AddRange(online);
            list.Add(offlineCount.ToString());
            list.AddRange(offline);
            s.Send(Answer("bul", list.ToArray()));
            var blocked = new List<string> { me.Blocked.Count.ToString() };
            blocked.AddRange(me.Blocked);
            s.Send(Answer("bll", blocked.ToArray()));
            var achievements = new List<string> { me.Achievements.Count.ToString() };
            foreach (var kv in me.Achievements) achievements.AddRange(new[] { kv.Key, kv.Value[0].ToString(), Target(kv.Key).ToString(), kv.Value[1].ToString() });
            s.Send(Answer("qli", achievements.ToArray()));
            GiftsAtLogin(s);
        }

        partial void OnSessionEnd(Session s)
        {
            if (s.Account == null || s.Zone == ACCOUNT_ZONE || Online(s.Account) != null) return;
            TradeAtSessionEnd(s);
            foreach (string name in Social(s.Account).Buddies)
            {
                Account b = GetAccount(name);
                Session at = b != null ? Online(b) : null;
                if (at != null) at.Send(Answer("bs", s.Account.Name, NameStatus(s.Account), "0", "0", string.Empty));
            }
        }

        void MakeBuddies(Account inA, Account inB)
        {
            Social(inA).Buddies.Add(inB.Name);
            Social(inB).Buddies.Add(inA.Name);
            Social(inB).Requests.Remove(inA.Name);
            foreach (var pair in new[] { new[] { inA, inB }, new[] { inB, inA } })
            {
                Session to = Online(pair[0]);
                if (to != null) to.Send(Answer("bac", pair[1].Name, Online(pair[1]) != null ? "1" : "0", NameStatus(pair[1]), pair[1].DbId.ToString()));
            }
        }

        void AddJag(Account inTo, Account inFrom, string inCard, string inStamp, int inType, string inText)
        {
            var jag = new Jag { Id = _nextJagId++, From = inFrom.Name, Card = inCard, Stamp = inStamp, Type = inType, Text = inText, Sent = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            Social(inTo).Jags.Add(jag);
            Session to = Online(inTo);
            if (to != null)
            {
                var push = new List<string> { jag.Id.ToString() };
                push.AddRange(JagFields(jag, inTo).Skip(1));
                to.Send(Answer("ep", push.ToArray()));
            }
        }

        /// <summary>id, sender, card, stamp, read, text, type, account type, name bar, name status, language, sent time.</summary>
        string[] JagFields(Jag inJag, Account inTo)
        {
            Account from = GetAccount(inJag.From);
            return new[] { inJag.Id.ToString(), inJag.From, inJag.Card, inJag.Stamp, inJag.Read ? "1" : "0", inJag.Text, inJag.Type.ToString(), "0", "0",
                from != null ? NameStatus(from) : NAME_APPROVED.ToString(), "0", inJag.Sent.ToString() };
        }

        static string NameStatus(Account inAccount)
        {
            return inAccount.IsGuest ? "0" : NAME_APPROVED.ToString();
        }

        static int ParseInt(string inText)
        {
            int v;
            return int.TryParse(inText, out v) ? v : 0;
        }

        /// <summary>
        /// qpr: tag count, tags, amount, def id ("-1": every achievement with one of the tags; else
        /// only those that are that def or name it among their triggers); qpsp sets the progress
        /// instead of adding. Each achievement touched is sent back as "qu".
        /// </summary>
        void Progress(Session s, string[] p, bool inSet)
        {
            int count = p.Length > 0 ? ParseInt(p[0]) : 0;
            if (p.Length < count + 3) return;
            var tags = new HashSet<string>(p.Skip(1).Take(count));
            int amount = ParseInt(p[count + 1]);
            string defId = p[count + 2];
            SocialState me = Social(s.Account);
            foreach (var def in AchievementDefs())
            {
                string[] triggers = def.Value.Skip(1).ToArray();
                if (!triggers.Any(tags.Contains) || (defId != "-1" && def.Key != defId && !triggers.Contains(defId))) continue;
                int[] st;
                if (!me.Achievements.TryGetValue(def.Key, out st)) me.Achievements[def.Key] = st = new int[2];
                if (st[1] != 0) continue;
                int target = ParseInt(def.Value[0]);
                st[0] = Math.Min(target, inSet ? Math.Max(st[0], amount) : st[0] + amount);
                if (st[0] >= target) st[1] = 1;
                s.Send(Answer("qu", def.Key, st[0].ToString(), target.ToString(), st[1].ToString()));
            }
        }

        int Target(string inDefId)
        {
            var def = AchievementDefs().FirstOrDefault(d => d.Key == inDefId);
            return def.Value != null ? ParseInt(def.Value[0]) : 1;
        }

        /// <summary>Def id → target value, then the trigger refs (AchievementsChartData.csv).</summary>
        List<KeyValuePair<string, string[]>> AchievementDefs()
        {
            if (_achievementDefs != null) return _achievementDefs;
            _achievementDefs = new List<KeyValuePair<string, string[]>>();
            string path = _chartsFolder != null ? Path.Combine(_chartsFolder, "AchievementsChartData.csv") : null;
            if (path == null || !File.Exists(path)) return _achievementDefs;
            string[] lines = File.ReadAllLines(path);
            List<string> header = SplitCsv(lines[0]);
            int target = header.IndexOf("TargetValue"), triggers = header.IndexOf("TriggerRefArray");
            foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
            {
                List<string> cells = SplitCsv(line);
                var value = new List<string> { target >= 0 && target < cells.Count && cells[target].Length > 0 ? cells[target] : "1" };
                if (triggers >= 0 && triggers < cells.Count) value.AddRange(cells[triggers].Split(',').Select(t => t.Trim()).Where(t => t.Length > 0));
                _achievementDefs.Add(new KeyValuePair<string, string[]>(cells[0], value.ToArray()));
            }
            return _achievementDefs;
        }

        /// <summary>One CSV line; a quoted cell may hold commas.</summary>
        static List<string> SplitCsv(string inLine)
        {
            var cells = new List<string>();
            var cell = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < inLine.Length; i++)
            {
                char c = inLine[i];
                if (c == '"') { if (quoted && i + 1 < inLine.Length && inLine[i + 1] == '"') { cell.Append('"'); i++; } else quoted = !quoted; }
                else if (c == ',' && !quoted) { cells.Add(cell.ToString().Trim()); cell.Clear(); }
                else cell.Append(c);
            }
            cells.Add(cell.ToString().Trim());
            return cells;
        }
    }
}
