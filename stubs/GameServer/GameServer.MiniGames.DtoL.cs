// Stand-in for the game's server (minigames D–L part), not the server itself: the horse race
// (game 90116, up to 6 riders). A rider who asks to start it ("ms") sits in the first free lane of
// an open race (the others get "uj"); the lanes without a rider go to the game's AI riders, which
// every client runs from the race seed. A race starts ("ri") once every rider is ready, the
// countdown ("cs", then "rs") once every rider has seen the intro; jumps, boosts, emotes and
// positions go to the other riders, and the finish order (riders and AI riders as the clients
// report them crossing the line) gives the places ("rr"). The next race follows the results.
// And the journey (game 90119, JourneysMineSweeper): a board a player, from the first journey of
// TreasureHuntChartData and its difficulty (rows, columns, phantoms, treasure chance); "move" opens
// fogged cells (an empty cell with no phantom beside it opens its neighbours) or walks, a treasure
// walked onto is grabbed ("treasure") and paid, a phantom ends the walk, "jf" at the exit names the
// journey's prize (PrizeRef) and a chest of it drawn by its percentages, "jp" (picked) pays its gems.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string HORSE_RACE_GAME_ID = "90116";
        const int HORSE_RACE_LANES = 6, HORSE_RACE_START_X = 200, HORSE_RACE_COUNTDOWN_MS = 1500, HORSE_RACE_RESULTS_SECONDS = 10;
        const int HORSE_RACE_STATE_FINISHING = 3; // HorseRacePlayer's position states: finishing, finished
        static readonly string[] HORSE_RACE_AI_NAMES = { "Dash", "Clover", "Pepper", "Biscuit", "Maple", "Comet" };

        class HorseRace
        {
            public readonly Session[] Lanes = new Session[HORSE_RACE_LANES];
            public readonly HashSet<Session> Ready = new HashSet<Session>();
            public readonly HashSet<Session> Intro = new HashSet<Session>();
            /// <summary>The riders of the race under way (riders who came later wait for the next).</summary>
            public readonly List<int> RidingLanes = new List<int>();
            /// <summary>Over the line in order: a rider's lane n is n+1, an AI rider's -(n+1).</summary>
            public readonly List<int> Finished = new List<int>();
            public bool Racing, Raced;
            public int Game;
        }

        readonly List<HorseRace> _horseRaces = new List<HorseRace>();

        partial void HandleGamesDtoL(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            if (ioHandled || s.Account == null) return;
            if (inCmd == "mm" && p.Length > 1 && p[0] == JOURNEY_GAME_ID)
            {
                ioHandled = true;
                HandleJourney(s, p[1], p.Skip(2).ToArray());
                return;
            }
            HorseRace race = _horseRaces.FirstOrDefault(r => r.Lanes.Contains(s));
            if (inCmd == "ml")
            {
                if (race != null) LeaveHorseRace(race, s);
            }
            else if (inCmd == "ms" && p.Length > 0 && p[0] == HORSE_RACE_GAME_ID)
            {
                ioHandled = true;
                if (race != null) LeaveHorseRace(race, s);
                JoinHorseRace(s);
            }
            else if (inCmd == "mm" && p.Length > 1 && p[0] == HORSE_RACE_GAME_ID && race != null)
            {
                ioHandled = true;
                HandleHorseRace(race, s, p[1], p.Skip(2).ToArray());
            }
        }

        void JoinHorseRace(Session s)
        {
            HorseRace race = _horseRaces.FirstOrDefault(r => r.Lanes.Contains(null));
            if (race == null)
            {
                race = new HorseRace { Game = _random.Next(1, 9999999) };
                _horseRaces.Add(race);
            }
            int lane = System.Array.IndexOf(race.Lanes, null);
            race.Lanes[lane] = s;

            // "ms" riders, beginner tracks, the seed, the start line, each rider (lane, user id,
            // name, user name, -1: the horse is made on the client), then an AI rider's name a lane.
            var start = new List<string> { race.Lanes.Count(o => o != null).ToString(), "0", race.Game.ToString(), HORSE_RACE_START_X.ToString() };
            for (int i = 0; i < HORSE_RACE_LANES; i++)
            {
                if (race.Lanes[i] == null) continue;
                start.AddRange(new[] { i.ToString(), race.Lanes[i].SfsId.ToString(), race.Lanes[i].Account.Name, race.Lanes[i].Account.Name, "-1" });
            }
            start.Add(HORSE_RACE_LANES.ToString());
            start.AddRange(HORSE_RACE_AI_NAMES);
            s.Send(Answer("ms", start.ToArray()));

            // "uj" 1 rider: lane, user id, name, user name, -1, the start line.
            string[] joined = Answer("mm", "uj", "1", lane.ToString(), s.SfsId.ToString(), s.Account.Name, s.Account.Name, "-1", HORSE_RACE_START_X.ToString());
            foreach (Session o in race.Lanes) if (o != null && o != s) o.Send(joined);
        }

        void LeaveHorseRace(HorseRace race, Session s)
        {
            int lane = System.Array.IndexOf(race.Lanes, s);
            race.Lanes[lane] = null;
            race.Ready.Remove(s);
            race.Intro.Remove(s);
            race.RidingLanes.Remove(lane);
            if (race.Lanes.All(o => o == null))
            {
                _horseRaces.Remove(race);
                race.Game = 0;
                return;
            }
            foreach (Session o in race.Lanes) if (o != null) o.Send(Answer("ml", lane.ToString()));
            CheckHorseRace(race);
        }

        void HandleHorseRace(HorseRace race, Session s, string inCmd, string[] p)
        {
            int lane = System.Array.IndexOf(race.Lanes, s);
            switch (inCmd)
            {
                case "ready":
                    race.Ready.Add(s);
                    break;
                case "intro":
                    race.Intro.Add(s);
                    break;
                case "jump":
                case "boo":
                    SendToOtherRiders(race, s, Answer("mm", inCmd, lane.ToString()));
                    break;
                case "em":
                    // "em" type, sender's lane
                    if (p.Length > 0) SendToOtherRiders(race, s, Answer("mm", "em", p[0], lane.ToString()));
                    break;
                case "pos":
                {
                    // "pos" rider (lane+1, or -(lane+1) for an AI rider), x, speed, state
                    int rider, state;
                    if (p.Length < 4 || !int.TryParse(p[0], out rider) || !int.TryParse(p[3], out state)) return;
                    if (rider > 0) SendToOtherRiders(race, s, Answer("mm", "pos", (rider - 1).ToString(), p[1], p[2], p[3]));
                    if (race.Racing && state >= HORSE_RACE_STATE_FINISHING && !race.Finished.Contains(rider)) race.Finished.Add(rider);
                    break;
                }
            }
            CheckHorseRace(race);
        }

        void SendToOtherRiders(HorseRace race, Session s, string[] inMessage)
        {
            foreach (Session o in race.Lanes) if (o != null && o != s) o.Send(inMessage);
        }

        /// <summary>Starts the first race, the countdown or the results when every rider is there.</summary>
        void CheckHorseRace(HorseRace race)
        {
            List<Session> riders = race.Lanes.Where(o => o != null && o.Open).ToList();
            if (riders.Count == 0) return;
            if (!race.Racing && !race.Raced && riders.All(race.Ready.Contains))
            {
                StartHorseRace(race);
            }
            else if (race.Racing && race.Intro.Count > 0 && race.RidingLanes.All(l => race.Lanes[l] == null || !race.Lanes[l].Open || race.Intro.Contains(race.Lanes[l])))
            {
                race.Intro.Clear();
                foreach (Session o in riders) o.Send(Answer("mm", "cs"));
                int game = race.Game;
                Task.Delay(HORSE_RACE_COUNTDOWN_MS).ContinueWith(t =>
                {
                    lock (_lock) if (race.Game == game && race.Racing) foreach (Session o in race.Lanes) if (o != null) o.Send(Answer("mm", "rs"));
                });
            }
            else if (race.Racing && Enumerable.Range(0, HORSE_RACE_LANES).All(l => race.Finished.Contains(l + 1) || race.Finished.Contains(-(l + 1))
                || (race.Lanes[l] != null && !race.Lanes[l].Open)))
            {
                EndHorseRace(race);
            }
        }

        /// <summary>"ri" seed, riders, their lanes.</summary>
        void StartHorseRace(HorseRace race)
        {
            race.Racing = race.Raced = true;
            race.Finished.Clear();
            race.Intro.Clear();
            race.RidingLanes.Clear();
            race.RidingLanes.AddRange(Enumerable.Range(0, HORSE_RACE_LANES).Where(l => race.Lanes[l] != null));
            var info = new List<string> { "ri", _random.Next(1, 9999999).ToString(), race.RidingLanes.Count.ToString() };
            info.AddRange(race.RidingLanes.Select(l => l.ToString()));
            foreach (Session o in race.Lanes) if (o != null) o.Send(Answer("mm", info.ToArray()));
        }

        /// <summary>
        /// "rr" seconds to the next race, riders, each lane's AI rider and its place (0 where a rider
        /// rode), then each rider's lane and place; the next race follows.
        /// </summary>
        void EndHorseRace(HorseRace race)
        {
            race.Racing = false;
            var results = new List<string> { "rr", HORSE_RACE_RESULTS_SECONDS.ToString(), race.RidingLanes.Count.ToString() };
            for (int l = 0; l < HORSE_RACE_LANES; l++)
            {
                results.Add(l.ToString());
                results.Add((race.Finished.IndexOf(-(l + 1)) + 1).ToString());
            }
            foreach (int l in race.RidingLanes)
            {
                results.Add(l.ToString());
                results.Add((race.Finished.IndexOf(l + 1) + 1).ToString());
            }
            foreach (Session o in race.Lanes) if (o != null) o.Send(Answer("mm", results.ToArray()));
            int game = race.Game;
            Task.Delay(HORSE_RACE_RESULTS_SECONDS * 1000).ContinueWith(t =>
            {
                lock (_lock) if (race.Game == game && !race.Racing && race.Lanes.Any(o => o != null)) StartHorseRace(race);
            });
        }

        const string JOURNEY_GAME_ID = "90119";
        const int JOURNEY_OPEN_RADIUS = 1;
        // the program's TreasureHuntCellEntities and TreasureHuntTreasureTypes: empty, exit, phantom; small to large
        const int JOURNEY_EMPTY = 1, JOURNEY_EXIT = 2, JOURNEY_PHANTOM = 3, JOURNEY_TREASURE_SMALL = 5;
        static readonly int[] JOURNEY_TREASURE_GEMS = { 10, 25, 50 };

        class Journey
        {
            public int[,] Cells;
            public bool[,] Open;
            public int X, Y;
            public bool Over;
            public Dictionary<string, string> Def, Prize;
        }

        readonly Dictionary<Session, Journey> _journeys = new Dictionary<Session, Journey>();

        void HandleJourney(Session s, string inCmd, string[] p)
        {
            Journey j;
            _journeys.TryGetValue(s, out j);
            int x, y, fromX, fromY;
            switch (inCmd)
            {
                case "start":
                    StartJourney(s);
                    break;
                case "move":
                    if (j == null || j.Over || p.Length < 4 || !int.TryParse(p[0], out x) || !int.TryParse(p[1], out y) || !int.TryParse(p[2], out fromX)
                        || !int.TryParse(p[3], out fromY) || !JourneyMove(s, j, x, y, fromX, fromY))
                        s.Send(Answer("mm", "move", "0"));
                    break;
                case "jf":
                    if (j != null && j.Cells[j.Y, j.X] == JOURNEY_EXIT)
                    {
                        j.Over = true;
                        JourneyFinish(s, j);
                    }
                    break;
                case "jp":
                    if (j != null && j.Prize != null)
                    {
                        s.Account.Gems += int.Parse(j.Prize["Gems"]);
                        j.Prize = null;
                        s.Send(Answer("cu", "0", s.Account.Gems.ToString()));
                    }
                    break;
            }
        }

        /// <summary>"jf" at the exit: 1, result 1, the journey's prize, a chest of it drawn by the prize's percentages (one a chest, in order; none given: all alike), its type and gems; "jf" 0 without a prize.</summary>
        void JourneyFinish(Session s, Journey j)
        {
            var prize = Row("PrizeChartData", P(j.Def, "PrizeRef"));
            string[] chests = prize == null ? new string[0] : P(prize, "PrizeChestRefArray").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (chests.Length == 0) { s.Send(Answer("mm", "jf", "0")); return; }
            string[] percentages = P(prize, "PrizeChestPercentage").Split(',');
            int index = _random.Next(chests.Length), draw = _random.Next(100), sum = 0, share;
            for (int i = 0; i < chests.Length && i < percentages.Length && int.TryParse(percentages[i], out share); i++)
            {
                sum += share;
                if (draw < sum) { index = i; break; }
            }
            j.Prize = Row("PrizeChestChartData", chests[index].Trim());
            if (j.Prize == null) { s.Send(Answer("mm", "jf", "0")); return; }
            s.Send(Answer("mm", "jf", "1", "1", prize["DefID"], index.ToString(), j.Prize["ChestType"], j.Prize["Gems"]));
        }

        /// <summary>"start" journey def id, open radius, the player's cell, the exit's cell.</summary>
        void StartJourney(Session s)
        {
            var journey = _chartsFolder == null ? null : ReadCsv(System.IO.Path.Combine(_chartsFolder, "TreasureHuntChartData.csv")).FirstOrDefault(r => Row("TreasureHuntDifficultyChartData", P(r, "JourneyDifficultyRef")) != null);
            if (journey == null) return;
            var difficulty = Row("TreasureHuntDifficultyChartData", journey["JourneyDifficultyRef"]);
            int rows = int.Parse(difficulty["GridSizeRow"]), columns = int.Parse(difficulty["GridSizeColumn"]);
            var j = new Journey { Cells = new int[rows, columns], Open = new bool[rows, columns], X = 0, Y = _random.Next(rows), Def = journey };
            int exitY = _random.Next(rows);
            var free = new List<int>();
            for (int y = 0; y < rows; y++)
                for (int x = 0; x < columns; x++)
                {
                    j.Cells[y, x] = JOURNEY_EMPTY;
                    j.Open[y, x] = System.Math.Abs(x - j.X) <= JOURNEY_OPEN_RADIUS && System.Math.Abs(y - j.Y) <= JOURNEY_OPEN_RADIUS;
                    if (!j.Open[y, x] && !(x == columns - 1 && y == exitY)) free.Add(y * columns + x);
                }
            j.Cells[exitY, columns - 1] = JOURNEY_EXIT;
            j.Open[exitY, columns - 1] = true;
            for (int i = int.Parse(difficulty["PhantomCount"]); i > 0 && free.Count > 0; i--)
            {
                int cell = free[_random.Next(free.Count)];
                free.Remove(cell);
                j.Cells[cell / columns, cell % columns] = JOURNEY_PHANTOM;
            }
            int chance = int.Parse(difficulty["TreasureChance"]);
            foreach (int cell in free)
                if (_random.Next(100) < chance) j.Cells[cell / columns, cell % columns] = JOURNEY_TREASURE_SMALL + _random.Next(JOURNEY_TREASURE_GEMS.Length);
            _journeys[s] = j;
            s.Send(Answer("mm", "start", journey["DefID"], JOURNEY_OPEN_RADIUS.ToString(), j.X.ToString(), j.Y.ToString(), (columns - 1).ToString(), exitY.ToString()));
        }

        /// <summary>The phantoms among a cell's eight neighbours.</summary>
        static int JourneyWarnings(Journey j, int inX, int inY)
        {
            int count = 0;
            for (int y = inY - 1; y <= inY + 1; y++)
                for (int x = inX - 1; x <= inX + 1; x++)
                    if (y >= 0 && x >= 0 && y < j.Cells.GetLength(0) && x < j.Cells.GetLength(1) && j.Cells[y, x] == JOURNEY_PHANTOM) count++;
            return count;
        }

        /// <summary>
        /// "move" to x y (an open cell, or a fogged one from the open cell beside it): its content, the
        /// cell, where the player stands, its warnings, then the cells it opened (x, y, warnings,
        /// content); a treasure there is grabbed ("treasure" x y warnings type gems) and paid.
        /// </summary>
        bool JourneyMove(Session s, Journey j, int inX, int inY, int inFromX, int inFromY)
        {
            int rows = j.Cells.GetLength(0), columns = j.Cells.GetLength(1);
            if (inX < 0 || inY < 0 || inX >= columns || inY >= rows) return false;
            var opened = new List<string>();
            if (!j.Open[inY, inX])
            {
                if (inFromX < 0 || inFromY < 0 || inFromX >= columns || inFromY >= rows || !j.Open[inFromY, inFromX]
                    || System.Math.Abs(inFromX - inX) + System.Math.Abs(inFromY - inY) != 1) return false;
                j.Open[inY, inX] = true;
                if (j.Cells[inY, inX] == JOURNEY_PHANTOM)
                {
                    j.Over = true;
                    j.X = inFromX;
                    j.Y = inFromY;
                    s.Send(Answer("mm", "move", JOURNEY_PHANTOM.ToString(), inX.ToString(), inY.ToString(), inFromX.ToString(), inFromY.ToString(), JourneyWarnings(j, inX, inY).ToString(), "0"));
                    return true;
                }
                var open = new List<int> { inY * columns + inX };
                for (int i = 0; i < open.Count; i++)
                {
                    int cx = open[i] % columns, cy = open[i] / columns;
                    if (JourneyWarnings(j, cx, cy) > 0 || j.Cells[cy, cx] != JOURNEY_EMPTY) continue;
                    for (int y = cy - 1; y <= cy + 1; y++)
                        for (int x = cx - 1; x <= cx + 1; x++)
                            if (y >= 0 && x >= 0 && y < rows && x < columns && !j.Open[y, x])
                            {
                                j.Open[y, x] = true;
                                open.Add(y * columns + x);
                                opened.AddRange(new[] { x.ToString(), y.ToString(), JourneyWarnings(j, x, y).ToString(), j.Cells[y, x].ToString() });
                            }
                }
            }
            j.X = inX;
            j.Y = inY;
            int content = j.Cells[inY, inX], warnings = JourneyWarnings(j, inX, inY);
            var reply = new List<string> { "move", content.ToString(), inX.ToString(), inY.ToString(), inX.ToString(), inY.ToString(), warnings.ToString(), (opened.Count / 4).ToString() };
            reply.AddRange(opened);
            s.Send(Answer("mm", reply.ToArray()));
            if (content >= JOURNEY_TREASURE_SMALL)
            {
                j.Cells[inY, inX] = JOURNEY_EMPTY;
                int gems = JOURNEY_TREASURE_GEMS[content - JOURNEY_TREASURE_SMALL];
                s.Send(Answer("mm", "treasure", inX.ToString(), inY.ToString(), warnings.ToString(), content.ToString(), gems.ToString()));
                s.Account.Gems += gems;
                s.Send(Answer("cu", "0", s.Account.Gems.ToString()));
            }
            return true;
        }
    }
}
