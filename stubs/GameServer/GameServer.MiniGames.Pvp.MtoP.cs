// Stand-in for the game's server (PVP games M–P), not the server itself: each game's own rules on
// top of the PVP relay (GameServer.MiniGames.Pvp.cs). WoodChop (90130): the start is "ms" game, the
// two names (the inviter first) and the seed both trees grow from; a rematch ask ("mr") goes to the
// opponent with the seed of the next trees (one seed for both asks). MatchingCube (90124): once both
// are "ready" the cube is dealt to both ("round" and the seed both deal their 64 cubes from).
// Checkers (90127): once both are "ready" both get "start" and the seat that moves first (seat 0,
// then the seats take turns to begin each rematch); a player's "endTurn" gives the opponent
// "startTurn"; moves, emotes, chat and "gameover" go to the opponent as they are.
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string WOOD_CHOP_GAME_ID = "90130";
        const string MATCHING_CUBE_GAME_ID = "90124";
        const string CHECKERS_GAME_ID = "90127";

        partial class PvpGame
        {
            // the seed of the next round both sides deal from; who asked for the rematch first
            public string Seed;
            public Session RematchAsker;
            // Checkers: the rounds started so far (the seat that begins alternates)
            public int Rounds;
        }

        partial void PvpStartMtoP(PvpGame inGame, ref string[] ioStart)
        {
            if (inGame.GameId == WOOD_CHOP_GAME_ID)
            {
                inGame.Seed = _random.Next(1, 100000).ToString();
                ioStart = new[] { inGame.GameId, inGame.Inviter.Account.Name, inGame.Invitee.Account.Name, inGame.Seed };
            }
        }

        partial void PvpMessageMtoP(PvpGame inGame, Session s, string[] p, ref bool ioHandled)
        {
            if (ioHandled) return;
            if (inGame.GameId == MATCHING_CUBE_GAME_ID && p[1] == "ready")
            {
                ioHandled = true;
                inGame.Ready.Add(s);
                if (inGame.Ready.Count == 2)
                {
                    inGame.Ready.Clear();
                    string seed = _random.Next(1, 100000).ToString();
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", "round", seed));
                }
            }
            if (inGame.GameId == CHECKERS_GAME_ID && p[1] == "ready")
            {
                ioHandled = true;
                inGame.Ready.Add(s);
                if (inGame.Ready.Count == 2)
                {
                    inGame.Ready.Clear();
                    string first = (inGame.Rounds++ % 2).ToString();
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", "start", first));
                }
            }
            if (inGame.GameId == CHECKERS_GAME_ID && p[1] == "endTurn")
            {
                ioHandled = true;
                inGame.Opponent(s).Send(Answer("mm", "startTurn"));
            }
            if (inGame.GameId == WOOD_CHOP_GAME_ID && p[1] == "mr")
            {
                ioHandled = true;
                if (inGame.RematchAsker == null)
                {
                    // the first ask deals the next trees; the second takes the same seed
                    inGame.Seed = _random.Next(1, 100000).ToString();
                    inGame.RematchAsker = s;
                }
                else
                    inGame.RematchAsker = null;
                inGame.Opponent(s).Send(Answer("mm", "mr", inGame.Seed));
            }
        }
    }
}
