// Stand-in for the game's server (minigames part), not the server itself: the treasure hunt's
// messages ("mm" for game 20979): it deals the keys, hides gem chests on the 4x5 board and pays
// what the player uncovers. State lives in memory per session.
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string TREASURE_HUNT_GAME_ID = "20979";
        const int TREASURE_HUNT_CELLS = 20, TREASURE_HUNT_KEYS = 5, TREASURE_HUNT_CHESTS = 3, TREASURE_HUNT_CHEST_GEMS = 25;
        const int CHEST_TYPE_GEMS = 3; // the program's EChestType.GEMS
        static readonly int[] TREASURE_HUNT_EMPTY_GEMS = { 5, 10, 15 };

        readonly Dictionary<Session, HashSet<int>> _treasureHuntChests = new Dictionary<Session, HashSet<int>>();

        // each group of games answers its own messages in its own file
        partial void HandleGamesAtoC(Session s, string inCmd, string[] p, ref bool ioHandled);
        partial void HandleGamesDtoL(Session s, string inCmd, string[] p, ref bool ioHandled);

        partial void HandleMiniGames(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            HandleGamesAtoC(s, inCmd, p, ref ioHandled);
            HandleGamesDtoL(s, inCmd, p, ref ioHandled);
            HandlePvp(s, inCmd, p, ref ioHandled);
            if (ioHandled || inCmd != "mm" || p.Length < 2 || p[0] != TREASURE_HUNT_GAME_ID || s.Account == null) return;
            ioHandled = true;
            Account a = s.Account;
            switch (p[1])
            {
                case "start":
                {
                    // "start" hunt def id -> keys, the player, then the chests (cell row*5+column, type)
                    var chests = new HashSet<int>();
                    lock (_treasureHuntChests)
                    {
                        while (chests.Count < TREASURE_HUNT_CHESTS) chests.Add(_random.Next(TREASURE_HUNT_CELLS));
                        _treasureHuntChests[s] = chests;
                    }
                    var r = new List<string> { "start", p.Length > 2 ? p[2] : string.Empty, TREASURE_HUNT_KEYS.ToString(), a.Name, chests.Count.ToString() };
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
