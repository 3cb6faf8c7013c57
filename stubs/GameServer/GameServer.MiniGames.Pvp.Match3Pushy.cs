// Stand-in for the game's server (Pushy, 90138), not the server itself: the round's clock on top of the
// PVP relay (GameServer.MiniGames.Pvp.cs). Both "ready" start the round as for any game ("start"); the
// inviter's "ready" names the floaters' pattern. Once both have counted down ("startGame") both get
// "goFinished" with the server's clock (milliseconds) and the pattern; a player's "move" x z goes to the
// opponent with the clock's time added; a player's "fell" reaches the opponent as "opponentfell".
// (Match3 is played alone and asks nothing of the server.)
using System;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string PUSHY_GAME_ID = "90138";

        partial class PvpGame
        {
            // Pushy: the floaters' pattern the inviter named
            public string PushyPattern = "0";
        }

        static long PushyClock() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        partial void PvpMessageMatch3Pushy(PvpGame inGame, Session s, string[] p, ref bool ioHandled)
        {
            if (ioHandled || inGame.GameId != PUSHY_GAME_ID) return;
            switch (p[1])
            {
                case "ready":
                    if (s == inGame.Inviter) inGame.PushyPattern = P(p, 2);
                    break;
                case "startGame":
                    ioHandled = true;
                    inGame.Ready.Add(s);
                    if (inGame.Ready.Count == 2)
                    {
                        inGame.Ready.Clear();
                        string start = PushyClock().ToString();
                        foreach (Session o in inGame.Seats) o.Send(Answer("mm", "goFinished", start, inGame.PushyPattern));
                    }
                    break;
                case "move":
                    ioHandled = true;
                    inGame.Opponent(s).Send(Answer("mm", "move", P(p, 2), P(p, 3), PushyClock().ToString()));
                    break;
                case "fell":
                    ioHandled = true;
                    inGame.Opponent(s).Send(Answer("mm", "opponentfell"));
                    break;
            }
        }
    }
}
