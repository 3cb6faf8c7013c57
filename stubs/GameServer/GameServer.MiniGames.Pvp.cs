// Stand-in for the game's server (PVP part), not the server itself: two players' games. An invite
// ("mp" game 0 name) goes to the named player online ("mp" game 0 inviter, name status), or ends at
// once ("mp" game 1) when nobody can take it; a "1" from either side (the inviter's cancel, the
// invitee's decline) ends it for the other. The invitee's accept ("mp" game 0), or another player
// joining a hosted game ("mcp" game 0 host), starts the game for both: the game's level as a room
// ("rj"), a gem serial ("mg") and the start ("ms" game, the inviter's seat 0, both user ids, then
// avatar and name for each, the inviter first). A rematch ask ("mm" game "mr") goes to the
// opponent; leaving the game ("ml") tells the opponent ("ml" name) and ends it, as does the player's
// next invite or join (those come from the world). The host's bubble is chat, which the stand-in
// only relays: a join starts a game with any named player online without an open invite.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        class PvpGame
        {
            public string GameId;
            public Session Inviter, Invitee;
            public bool Started;
            public Session Opponent(Session s) { return s == Inviter ? Invitee : Inviter; }
        }

        readonly List<PvpGame> _pvpGames = new List<PvpGame>();
        Dictionary<string, string> _miniGameLevels;

        void HandlePvp(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            if (ioHandled || s.Account == null) return;
            _pvpGames.RemoveAll(g => !g.Inviter.Open || !g.Invitee.Open);
            PvpGame game = _pvpGames.FirstOrDefault(g => g.Started && (g.Inviter == s || g.Invitee == s));
            PvpGame invite = _pvpGames.FirstOrDefault(g => !g.Started && (g.Inviter == s || g.Invitee == s));
            string gameId = p.Length > 0 ? p[0] : string.Empty;
            if ((inCmd == "mp" || inCmd == "mcp") && game != null)
            {
                // invites come from the world: the player's game is over
                _pvpGames.Remove(game);
                game = null;
            }
            if (inCmd == "mp" && p.Length > 2 && p[1] == "0")
            {
                ioHandled = true;
                Session other = FindPvpPlayer(p[2]);
                if (invite != null || other == null || other == s || _pvpGames.Any(g => !g.Started && (g.Inviter == other || g.Invitee == other)))
                {
                    s.Send(Answer("mp", gameId, "1"));
                    return;
                }
                _pvpGames.Add(new PvpGame { GameId = gameId, Inviter = s, Invitee = other });
                other.Send(Answer("mp", gameId, "0", s.Account.Name, s.Account.IsGuest ? "0" : "2"));
            }
            else if (inCmd == "mp" && p.Length > 1 && invite != null)
            {
                ioHandled = true;
                if (p[1] == "0" && s == invite.Invitee) { StartPvp(invite); return; }
                _pvpGames.Remove(invite);
                invite.Opponent(s).Send(Answer("mp", invite.GameId, "1"));
            }
            else if (inCmd == "mcp" && p.Length > 2)
            {
                ioHandled = true;
                Session host = FindPvpPlayer(p[2]);
                if (invite != null || host == null || host == s || _pvpGames.Any(g => !g.Started && (g.Inviter == host || g.Invitee == host)))
                {
                    s.Send(Answer("mp", gameId, "1"));
                    return;
                }
                invite = new PvpGame { GameId = gameId, Inviter = host, Invitee = s };
                _pvpGames.Add(invite);
                StartPvp(invite);
            }
            else if (inCmd == "mm" && p.Length > 1 && p[1] == "mr" && game != null)
            {
                ioHandled = true;
                game.Opponent(s).Send(Answer("mm", "mr"));
            }
            else if (inCmd == "ml" && game != null)
            {
                _pvpGames.Remove(game);
                game.Opponent(s).Send(Answer("ml", s.Account.Name));
            }
        }

        Session FindPvpPlayer(string inName)
        {
            Account a = GetAccount(inName);
            return a != null ? Online(a) : null;
        }

        void StartPvp(PvpGame inGame)
        {
            if (_miniGameLevels == null)
            {
                _miniGameLevels = new Dictionary<string, string>();
                if (_chartsFolder != null)
                    foreach (var row in ReadCsv(Path.Combine(_chartsFolder, "MiniGameChartData.csv")))
                        if (row.ContainsKey("LevelRef")) _miniGameLevels[row["DefID"]] = row["LevelRef"];
            }
            string level;
            if (!_miniGameLevels.TryGetValue(inGame.GameId, out level) || !_levelIds.Contains(level))
            {
                _pvpGames.Remove(inGame);
                inGame.Inviter.Send(Answer("mp", inGame.GameId, "1"));
                inGame.Invitee.Send(Answer("mp", inGame.GameId, "1"));
                return;
            }
            inGame.Started = true;
            int roomId = _random.Next(1, 100000);
            string levelName = _levelIdsByName.FirstOrDefault(kv => kv.Value == level).Key ?? level;
            Session[] seats = { inGame.Inviter, inGame.Invitee };
            string[] start = { inGame.GameId, "0", seats[0].SfsId.ToString(), seats[1].SfsId.ToString(),
                PvpAvatar(seats[0]), seats[0].Account.Name, PvpAvatar(seats[1]), seats[1].Account.Name };
            foreach (Session o in seats)
            {
                // out of the world room, into the game's
                LeaveRoom(o);
                o.Send(Answer("rj", "1", levelName + "#" + roomId, level, roomId.ToString(), levelName, "-1", PvpAvatar(o)));
                o.GemSerial = _random.Next(1, 100000);
                o.Send(Answer("mg", o.GemSerial.ToString()));
                o.Send(Answer("ms", start));
            }
        }

        static string PvpAvatar(Session s)
        {
            return s.Account.Avatars.Count > 0 ? s.Account.Avatars[0].InvId.ToString() : "0";
        }
    }
}
