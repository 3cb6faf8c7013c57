// Stand-in for the game's server (minigames D–L part), not the server itself: the horse race
// (game 90116, up to 6 riders). A rider who asks to start it ("ms") sits in the first free lane of
// an open race (the others get "uj"); the lanes without a rider go to the game's AI riders, which
// every client runs from the race seed. A race starts ("ri") once every rider is ready, the
// countdown ("cs", then "rs") once every rider has seen the intro; jumps, boosts, emotes and
// positions go to the other riders, and the finish order (riders and AI riders as the clients
// report them crossing the line) gives the places ("rr"). The next race follows the results.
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
    }
}
