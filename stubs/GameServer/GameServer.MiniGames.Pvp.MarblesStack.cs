// Stand-in for the game's server (PVP games Marbles and PVPStack), not the server itself: each
// game's own rules on top of the PVP relay (GameServer.MiniGames.Pvp.cs). Marbles (90122): each
// player's "ready" names the level it picked ("-1": none, the invitee never picks); once both are
// ready both get "start", the seat that shoots first (the invitee's, 1), a number the game skips
// and the level (the inviter's pick); shots, aims and end-of-turn scores and positions go to the
// opponent as they are; the shooter's "gameover" with the two scores (seat order) gives both
// "gameover" and the winning seat (2 for a tie); a rematch ask ("mr") goes to the opponent with the
// seat of the first asker, who picks the next level. PVPStack (90129) needs nothing of its own:
// "ready" from both is answered with "start" and the seed both stacks are dealt from, and the
// stacked and dropped layers go to the opponent; each side judges the round itself.
namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string MARBLES_GAME_ID = "90122";

        partial class PvpGame
        {
            // Marbles: the level the inviter picked for the next round
            public string MarblesLevel;
        }

        partial void PvpMessageMarblesStack(PvpGame inGame, Session s, string[] p, ref bool ioHandled)
        {
            if (ioHandled || inGame.GameId != MARBLES_GAME_ID) return;
            switch (p[1])
            {
                case "ready":
                    ioHandled = true;
                    inGame.Ready.Add(s);
                    if (P(p, 2) != "-1" && P(p, 2) != string.Empty) inGame.MarblesLevel = P(p, 2);
                    if (inGame.Ready.Count == 2)
                    {
                        inGame.Ready.Clear();
                        string level = inGame.MarblesLevel ?? "0";
                        inGame.MarblesLevel = null;
                        foreach (Session o in inGame.Seats) o.Send(Answer("mm", "start", "1", _random.Next(0, 10).ToString(), level));
                    }
                    break;
                case "gameover":
                {
                    ioHandled = true;
                    int seat0, seat1;
                    int.TryParse(P(p, 2), out seat0);
                    int.TryParse(P(p, 3), out seat1);
                    string winner = seat0 > seat1 ? "0" : seat1 > seat0 ? "1" : "2";
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", "gameover", winner));
                    break;
                }
                case "mr":
                    ioHandled = true;
                    if (inGame.RematchAsker == null)
                    {
                        inGame.RematchAsker = s;
                        inGame.Opponent(s).Send(Answer("mm", "mr", inGame.Seat(s).ToString()));
                    }
                    else
                    {
                        inGame.Opponent(s).Send(Answer("mm", "mr", inGame.Seat(inGame.RematchAsker).ToString()));
                        inGame.RematchAsker = null;
                    }
                    break;
            }
        }
    }
}
