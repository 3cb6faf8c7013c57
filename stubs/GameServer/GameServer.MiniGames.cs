// Stand-in for the game's server (minigames part), not the server itself: the treasure hunt's
// messages ("mm" for game 20979): it deals the keys, hides gem chests on the 4x5 board and pays
// what the player uncovers; and the day's hunts ("js" start, "jl" list, "jc" cancel, "jf" finish)
// from TreasureHuntChartData. State lives in memory per session and account.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string TREASURE_HUNT_GAME_ID = "20979";
        const int TREASURE_HUNT_CELLS = 20, TREASURE_HUNT_KEYS = 5, TREASURE_HUNT_CHESTS = 3, TREASURE_HUNT_CHEST_GEMS = 25;
        const int CHEST_TYPE_GEMS = 3; // the program's EChestType.GEMS
        static readonly int[] TREASURE_HUNT_EMPTY_GEMS = { 5, 10, 15 };

        readonly Dictionary<Session, HashSet<int>> _treasureHuntChests = new Dictionary<Session, HashSet<int>>();
        // each account's hunts of the day (the day, then the hunt def ids dealt that day)
        readonly Dictionary<Account, KeyValuePair<DateTime, HashSet<string>>> _treasureHuntsToday = new Dictionary<Account, KeyValuePair<DateTime, HashSet<string>>>();

        HashSet<string> TreasureHuntsToday(Account inAccount)
        {
            lock (_treasureHuntsToday)
            {
                KeyValuePair<DateTime, HashSet<string>> today;
                if (!_treasureHuntsToday.TryGetValue(inAccount, out today) || today.Key != DateTime.UtcNow.Date)
                {
                    today = new KeyValuePair<DateTime, HashSet<string>>(DateTime.UtcNow.Date, new HashSet<string>());
                    _treasureHuntsToday[inAccount] = today;
                }
                return today.Value;
            }
        }

        /// <summary>
        /// "js" avatar inv id, hunt: the hunt (a chart row not hunted today) starts for an avatar of a
        /// kind it allows ("jerr" else); "jl": today's hunts; "jc" hunt: cancelled (1 when it was on
        /// today's list); "jf" hunt: finished (1, no prize chest).
        /// </summary>
        void HandleTreasureHuntDay(Session s, string inCmd, string[] p)
        {
            Account a = s.Account;
            string hunt = inCmd == "js" ? P(p, 1) : P(p, 0);
            HashSet<string> today = TreasureHuntsToday(a);
            bool onToday;
            lock (_treasureHuntsToday) onToday = today.Contains(hunt);
            switch (inCmd)
            {
                case "js":
                {
                    var row = Row("TreasureHuntChartData", hunt);
                    var kinds = row == null ? new string[0] : row["AllowedAvatars"].Split(',').Select(k => k.Trim()).ToArray();
                    bool allowed = a.Avatars.Any(av => av.InvId.ToString() == P(p, 0) && kinds.Contains(av.DefId));
                    s.Send(allowed && !onToday ? Answer("js", "1", hunt) : Answer("jerr", allowed ? "1" : "0"));
                    return;
                }
                case "jl":
                    lock (_treasureHuntsToday) s.Send(Answer("jl", today.ToArray()));
                    return;
                case "jc":
                    lock (_treasureHuntsToday) today.Remove(hunt);
                    s.Send(Answer("jc", onToday ? "1" : "0", hunt));
                    return;
                case "jf":
                    s.Send(Answer("jf", onToday ? "1" : "0", hunt, "0"));
                    return;
            }
        }

        // each group of games answers its own messages in its own file
        partial void HandleGamesAtoC(Session s, string inCmd, string[] p, ref bool ioHandled);
        partial void HandleGamesDtoL(Session s, string inCmd, string[] p, ref bool ioHandled);

        partial void HandleMiniGames(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            HandleGamesAtoC(s, inCmd, p, ref ioHandled);
            HandleGamesDtoL(s, inCmd, p, ref ioHandled);
            HandlePvp(s, inCmd, p, ref ioHandled);
            if (!ioHandled && s.Account != null && (inCmd == "js" || inCmd == "jl" || inCmd == "jc" || inCmd == "jf"))
            {
                ioHandled = true;
                HandleTreasureHuntDay(s, inCmd, p);
                return;
            }
            if (ioHandled || inCmd != "mm" || p.Length < 2 || p[0] != TREASURE_HUNT_GAME_ID || s.Account == null) return;
            ioHandled = true;
            Account a = s.Account;
            switch (p[1])
            {
                case "start":
                {
                    // "start" hunt def id -> keys, the player, then the chests (cell row*5+column, type);
                    // a hunt not in the chart or already hunted today does not start
                    string hunt = p.Length > 2 ? p[2] : string.Empty;
                    HashSet<string> today = TreasureHuntsToday(a);
                    lock (_treasureHuntsToday)
                    {
                        if (Row("TreasureHuntChartData", hunt) == null || !today.Add(hunt))
                        {
                            s.Send(Answer("mm", "nostart", "1"));
                            return;
                        }
                    }
                    var chests = new HashSet<int>();
                    lock (_treasureHuntChests)
                    {
                        while (chests.Count < TREASURE_HUNT_CHESTS) chests.Add(_random.Next(TREASURE_HUNT_CELLS));
                        _treasureHuntChests[s] = chests;
                    }
                    var r = new List<string> { "start", hunt, TREASURE_HUNT_KEYS.ToString(), a.Name, chests.Count.ToString() };
                    foreach (int cell in chests) { r.Add(cell.ToString()); r.Add(CHEST_TYPE_GEMS.ToString()); }
                    s.Send(Answer("mm", r.ToArray()));
                    return;
                }
                case "empty":
                {
                    // an empty cell's gems by tier (0, 1, 2)
                    int tier;
                    if (p.Length > 2 && int.TryParse(p[2], out tier) && tier >= 0 && tier < TREASURE_HUNT_EMPTY_GEMS.Length)
                    {
                        a.Gems += TREASURE_HUNT_EMPTY_GEMS[tier];
                        s.Send(Answer("cu", "0", a.Gems.ToString()));
                    }
                    return;
                }
                case "collect":
                {
                    // a revealed chest: its gems, then "collected"
                    int cell;
                    bool found = false;
                    lock (_treasureHuntChests)
                    {
                        HashSet<int> chests;
                        if (p.Length > 2 && int.TryParse(p[2], out cell) && _treasureHuntChests.TryGetValue(s, out chests))
                            found = chests.Remove(cell);
                    }
                    if (found)
                    {
                        a.Gems += TREASURE_HUNT_CHEST_GEMS;
                        s.Send(Answer("cu", "0", a.Gems.ToString()));
                    }
                    s.Send(Answer("mm", "collected"));
                    return;
                }
            }
        }
    }
}
