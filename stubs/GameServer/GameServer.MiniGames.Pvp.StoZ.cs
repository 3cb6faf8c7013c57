// Stand-in for the game's server (the PVP games S–Z), not the server itself: Scooped's start and
// rematch. Its start ("ms") is the game, both user ids, avatar and name for each (the inviter
// first) and the seed both players build the five cones from; a rematch ask ("mr") goes to the
// opponent with the rematch's seed, one seed for the two asks, so both build the same cones again;
// the second ask starts the rematch's round ("start" to both: a rematch sends no "ready").
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string SCOOPED_GAME_ID = "90150";

        // a Scooped game's rematch seed, from the first ask to the second
        readonly Dictionary<PvpGame, string> _scoopedRematchSeeds = new Dictionary<PvpGame, string>();

        partial void PvpStartStoZ(PvpGame inGame, ref string[] ioStart)
        {
            if (inGame.GameId == SCOOPED_GAME_ID)
                ioStart = new[] { ioStart[0], ioStart[2], ioStart[3], ioStart[4], ioStart[5], ioStart[6], ioStart[7], _random.Next(1, 100000).ToString() };
        }

        partial void PvpMessageStoZ(PvpGame inGame, Session s, string[] p, ref bool ioHandled)
        {
            if (inGame.GameId != SCOOPED_GAME_ID || p[1] != "mr") return;
            ioHandled = true;
            string seed;
            bool second = _scoopedRematchSeeds.TryGetValue(inGame, out seed);
            if (second)
                _scoopedRematchSeeds.Remove(inGame);
            else
                _scoopedRematchSeeds[inGame] = seed = _random.Next(1, 100000).ToString();
            inGame.Opponent(s).Send(Answer("mm", "mr", seed));
            if (second)
                foreach (Session o in inGame.Seats) o.Send(Answer("mm", "start"));
        }
    }
}
