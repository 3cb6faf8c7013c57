// Stand-in for the game's server (PVP part), not the server itself: two players' games. An invite
// ("mp" game 0 name) goes to the named player online ("mp" game 0 inviter, name status), or ends at
// once ("mp" game 1) when nobody can take it or the game is not in the minigame chart; a "1" from either side (the inviter's cancel, the
// invitee's decline) ends it for the other. The invitee's accept ("mp" game 0), or another player
// joining a hosted game ("mcp" game 0 host), starts the game for both: the game's level as a room
// ("rj"), a gem serial ("mg") and the start ("ms" game, the inviter's seat 0, both user ids, then
// avatar and name for each, the inviter first). In the game each "mm" goes to the opponent (a
// rematch ask "mr", moves, emotes), but "init" is answered with both players and "ready" from both
// starts the round ("start" and a seed); FourGem's board is kept here (turns, drops, lines of
// four). Leaving the game ("ml") tells the opponent ("ml" name) and ends it, as does the player's
// next invite or join (those come from the world). The host's bubble is chat, which the stand-in
// only relays: a join starts a game with any named player online without an open invite.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        partial class PvpGame
        {
            public string GameId;
            public Session Inviter, Invitee;
            public bool Started;
            public Session Opponent(Session s) { return s == Inviter ? Invitee : Inviter; }
            public int Seat(Session s) { return s == Inviter ? 0 : 1; }
            public Session[] Seats { get { return new[] { Inviter, Invitee }; } }
            public readonly HashSet<Session> Ready = new HashSet<Session>();
            // FourGem: the board's columns (bottom first, the seat of each bug), whose turn, the pending landings
            public List<int>[] Columns;
            public int Turn;
            public int Landings;
        }

        readonly List<PvpGame> _pvpGames = new List<PvpGame>();
        // a game group's own rules (one partial file and one hook pair a group: Pvp<Start|Message><Group>)
        partial void PvpMessageMtoP(PvpGame inGame, Session s, string[] p, ref bool ioHandled);
        partial void PvpStartMtoP(PvpGame inGame, ref string[] ioStart);
        partial void PvpStartFtoL(PvpGame inGame, ref string[] ioStart);
        partial void PvpStartStoZ(PvpGame inGame, ref string[] ioStart);
        partial void PvpMessageStoZ(PvpGame inGame, Session s, string[] p, ref bool ioHandled);
        partial void PvpStartBowling(PvpGame inGame, ref string[] ioStart);
        partial void PvpMessageBowling(PvpGame inGame, Session s, string[] p, ref bool ioHandled);
        partial void PvpStartMarblesStack(PvpGame inGame, ref string[] ioStart);
        partial void PvpMessageMarblesStack(PvpGame inGame, Session s, string[] p, ref bool ioHandled);
        partial void PvpStartMatch3Pushy(PvpGame inGame, ref string[] ioStart);
        partial void PvpMessageMatch3Pushy(PvpGame inGame, Session s, string[] p, ref bool ioHandled);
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
                if (invite != null || other == null || other == s || MiniGameLevel(gameId) == null || _pvpGames.Any(g => !g.Started && (g.Inviter == other || g.Invitee == other)))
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
                if (invite != null || host == null || host == s || MiniGameLevel(gameId) == null || _pvpGames.Any(g => !g.Started && (g.Inviter == host || g.Invitee == host)))
                {
                    s.Send(Answer("mp", gameId, "1"));
                    return;
                }
                invite = new PvpGame { GameId = gameId, Inviter = host, Invitee = s };
                _pvpGames.Add(invite);
                StartPvp(invite);
            }
            else if (inCmd == "mm" && p.Length > 1 && game != null && p[0] == game.GameId)
            {
                ioHandled = true;
                lock (game)
                {
                    bool handled = game.GameId == FOUR_GEM_GAME_ID && FourGem(game, s, p);
                    PvpMessageMtoP(game, s, p, ref handled);
                    PvpMessageStoZ(game, s, p, ref handled);
                    PvpMessageBowling(game, s, p, ref handled);
                    PvpMessageMarblesStack(game, s, p, ref handled);
                    PvpMessageMatch3Pushy(game, s, p, ref handled);
                    if (!handled)
                        PvpMessage(game, s, p);
                }
            }
            else if (inCmd == "ml" && game != null)
            {
                LeavePvpGame(s);
            }
        }

        /// <summary>A player leaves the game (quits, or joins another room): the opponent is told ("ml").</summary>
        void LeavePvpGame(Session s)
        {
            PvpGame game = _pvpGames.FirstOrDefault(g => g.Started && (g.Inviter == s || g.Invitee == s));
            if (game == null) return;
            _pvpGames.Remove(game);
            game.Opponent(s).Send(Answer("ml", s.Account.Name));
        }

        /// <summary>
        /// A game's own message: "init" is answered with both players (seat 0 first: user id, name,
        /// avatar); "ready" from both starts the round ("start" and a seed for the games that deal
        /// from one); any other ("mr" rematch asks, moves, emotes, results) goes to the opponent.
        /// </summary>
        void PvpMessage(PvpGame inGame, Session s, string[] p)
        {
            if (p[1] == "init")
            {
                s.Send(Answer("mm", PvpPlayers(inGame, "init")));
            }
            else if (p[1] == "ready")
            {
                inGame.Ready.Add(s);
                if (inGame.Ready.Count == 2)
                {
                    inGame.Ready.Clear();
                    string seed = _random.Next(1, 100000).ToString();
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", "start", seed));
                }
            }
            else
            {
                inGame.Opponent(s).Send(Answer("mm", p.Skip(1).ToArray()));
            }
        }

        string[] PvpPlayers(PvpGame inGame, string inCmd)
        {
            var r = new List<string> { inCmd };
            foreach (Session o in inGame.Seats) r.AddRange(new[] { o.SfsId.ToString(), o.Account.Name, PvpAvatar(o) });
            return r.ToArray();
        }

        const string FOUR_GEM_GAME_ID = "90113";
        const int FOUR_GEM_COLUMNS = 7, FOUR_GEM_ROWS = 6;

        /// <summary>
        /// FourGem (four in a row on a 7 x 6 board): once both are "ready" seat 0 plays ("round" seat).
        /// A "mark" column from the player whose turn it is drops a bug: both get "mark" seat column
        /// result, then "1", "0" and the four cells (column, row) of a line, or "0", "1" for a full board
        /// (a tie) or "0", "0", the next seat; each gets "markdone" when its bug has landed. A "time"
        /// passes the turn; a mark out of turn or in a full column is "invalid" (the turn stays).
        /// </summary>
        bool FourGem(PvpGame inGame, Session s, string[] p)
        {
            int seat = inGame.Seat(s);
            switch (p[1])
            {
                case "ready":
                    inGame.Ready.Add(s);
                    if (inGame.Ready.Count == 2)
                    {
                        inGame.Columns = Enumerable.Range(0, FOUR_GEM_COLUMNS).Select(i => new List<int>()).ToArray();
                        inGame.Turn = 0;
                        foreach (Session o in inGame.Seats) o.Send(Answer("mm", "round", "0"));
                    }
                    return true;
                case "mark":
                {
                    int column;
                    if (inGame.Columns == null || seat != inGame.Turn || inGame.Landings > 0 || !int.TryParse(P(p, 2), out column)
                        || column < 0 || column >= FOUR_GEM_COLUMNS || inGame.Columns[column].Count >= FOUR_GEM_ROWS)
                    {
                        s.Send(Answer("mm", "invalid", "0", "0", "0", "0", inGame.Turn.ToString()));
                        return true;
                    }
                    inGame.Columns[column].Add(seat);
                    int[] line = FourGemLine(inGame.Columns, column, inGame.Columns[column].Count - 1, seat);
                    var r = new List<string> { "mark", seat.ToString(), column.ToString() };
                    if (line != null)
                    {
                        r.Add("1");
                        r.Add("0");
                        r.AddRange(line.Select(n => n.ToString()));
                        inGame.Columns = null;
                    }
                    else
                    {
                        bool full = inGame.Columns.All(c => c.Count >= FOUR_GEM_ROWS);
                        inGame.Turn = 1 - seat;
                        r.AddRange(new[] { "0", full ? "1" : "0", inGame.Turn.ToString() });
                        if (full) inGame.Columns = null;
                    }
                    inGame.Landings = 2;
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", r.ToArray()));
                    return true;
                }
                case "markdone":
                    if (inGame.Landings > 0) inGame.Landings--;
                    s.Send(Answer("mm", "markdone"));
                    return true;
                case "time":
                    if (inGame.Columns != null && seat == inGame.Turn)
                    {
                        inGame.Turn = 1 - seat;
                        foreach (Session o in inGame.Seats) o.Send(Answer("mm", "round", inGame.Turn.ToString()));
                    }
                    return true;
            }
            return false;
        }

        /// <summary>The four cells (column, row pairs) of a line through the new bug, or null.</summary>
        static int[] FourGemLine(List<int>[] inColumns, int inColumn, int inRow, int inSeat)
        {
            int[][] directions = { new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 }, new[] { 1, -1 } };
            foreach (int[] d in directions)
            {
                var cells = new List<int[]> { new[] { inColumn, inRow } };
                foreach (int sign in new[] { 1, -1 })
                {
                    for (int c = inColumn + sign * d[0], r = inRow + sign * d[1]; c >= 0 && c < inColumns.Length && r >= 0 && r < inColumns[c].Count && inColumns[c][r] == inSeat; c += sign * d[0], r += sign * d[1])
                        cells.Add(new[] { c, r });
                }
                if (cells.Count >= 4)
                    return cells.OrderBy(x => x[0]).ThenBy(x => x[1]).Take(4).SelectMany(x => x).ToArray();
            }
            return null;
        }

        Session FindPvpPlayer(string inName)
        {
            Account a = GetAccount(inName);
            return a != null ? Online(a) : null;
        }

        /// <summary>The level of a game in the minigame chart, or null for a game that is not there.</summary>
        string MiniGameLevel(string inGameId)
        {
            if (_miniGameLevels == null)
            {
                _miniGameLevels = new Dictionary<string, string>();
                if (_chartsFolder != null)
                    foreach (var row in ReadCsv(Path.Combine(_chartsFolder, "MiniGameChartData.csv")))
                        if (row.ContainsKey("LevelRef")) _miniGameLevels[row["DefID"]] = row["LevelRef"];
            }
            string level;
            return _miniGameLevels.TryGetValue(inGameId, out level) && _levelIds.Contains(level) ? level : null;
        }

        void StartPvp(PvpGame inGame)
        {
            string level = MiniGameLevel(inGame.GameId);
            if (level == null)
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
            PvpStartFtoL(inGame, ref start);
            PvpStartMtoP(inGame, ref start);
            PvpStartStoZ(inGame, ref start);
            PvpStartBowling(inGame, ref start);
            PvpStartMarblesStack(inGame, ref start);
            PvpStartMatch3Pushy(inGame, ref start);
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
