// Stand-in for the game's server (Bowling part), not the server itself: it keeps the lanes' score
// and says whose ball it is. A match is three frames a player: the first two of one or two balls (a
// strike's bonus, the next two balls, and a spare's, the next one, in the frame's third slot), the
// last of two, three after a strike or a spare. Seat 0 bowls a frame, then seat 1, then the next
// frame. Once both are "ready" the first "ball" (seat, frame, ball) goes to both; the bowler's "pins"
// (this ball's pins, then the first pin contact and each pin's hits) is scored ("score" seat,
// frame, ball and the nine slots, -1 for one not bowled, to both) and relayed to the opponent,
// who replays it; once the replay's own "pins" is in, the next "ball" follows, or "gameover" and
// the winner's seat (2 a tie) after the last frame. The thrower's "ball" is not relayed (the
// opponent reads "ball" as the server's turn). Both rematch asks ("mr", relayed) start the match
// again. Launched alone from the games list (no PVP game), the player is seat 0 of a lane of one:
// "init" names the player and an empty seat 1, "ready" starts, each "pins" is scored and the next
// ball follows at once; the player alone wins, and a rematch ask is answered "mr" and starts again.
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string BOWLING_GAME_ID = "90104";
        const int BOWLING_FRAMES = 3, BOWLING_PINS = 10;

        partial class PvpGame
        {
            public BowlingLane[] Lanes;
            public int Bowler;
            public int ReplayBy = -1; // the seat whose replay of the last ball is awaited
            public readonly HashSet<Session> RematchAsks = new HashSet<Session>();
        }

        /// <summary>One player's score: the nine slots, the ball to bowl, the bonuses still open.</summary>
        class BowlingLane
        {
            public readonly int[] Slots = Enumerable.Repeat(-1, BOWLING_FRAMES * 3).ToArray();
            public int Frame, Ball;
            public bool Done;
            readonly List<int[]> _bonuses = new List<int[]>(); // slot, balls still to add

            public int Total => Slots.Where(n => n > 0).Sum();

            /// <summary>Scores a ball and moves on to the next (Done after the last frame); false when the frame is over.</summary>
            public bool Bowl(int inPins)
            {
                foreach (int[] bonus in _bonuses) { Slots[bonus[0]] += inPins; bonus[1]--; }
                _bonuses.RemoveAll(b => b[1] <= 0);
                int first = Frame * 3;
                Slots[first + Ball] = inPins;
                bool strike = Ball == 0 && inPins == BOWLING_PINS;
                if (Frame < BOWLING_FRAMES - 1)
                {
                    if (!strike && Ball == 0) { Ball = 1; return true; }
                    Slots[first + 2] = 0;
                    if (strike || Slots[first] + inPins == BOWLING_PINS) _bonuses.Add(new[] { first + 2, strike ? 2 : 1 });
                    Frame++;
                    Ball = 0;
                    return false;
                }
                Done = Ball == 2 || (Ball == 1 && Slots[first] + inPins < BOWLING_PINS);
                Ball++;
                return !Done;
            }

            public string[] Score(int inSeat, int inFrame, int inBall)
            {
                return new[] { "score", inSeat.ToString(), inFrame.ToString(), inBall.ToString() }.Concat(Slots.Select(n => n.ToString())).ToArray();
            }
        }

        // the players bowling alone, by session
        readonly Dictionary<Session, BowlingLane> _bowlingAlone = new Dictionary<Session, BowlingLane>();

        partial void PvpStartBowling(PvpGame inGame, ref string[] ioStart)
        {
            if (inGame.GameId == BOWLING_GAME_ID)
                inGame.Lanes = new[] { new BowlingLane(), new BowlingLane() };
        }

        partial void PvpMessageBowling(PvpGame inGame, Session s, string[] p, ref bool ioHandled)
        {
            if (ioHandled || inGame.GameId != BOWLING_GAME_ID) return;
            int seat = inGame.Seat(s);
            switch (p[1])
            {
                case "ready":
                    ioHandled = true;
                    inGame.Ready.Add(s);
                    if (inGame.Ready.Count == 2)
                    {
                        inGame.Ready.Clear();
                        BowlingNext(inGame);
                    }
                    break;
                case "ball":
                    ioHandled = true;
                    break;
                case "pins":
                    ioHandled = true;
                    int pins;
                    if (inGame.ReplayBy < 0 && seat == inGame.Bowler && int.TryParse(P(p, 2), out pins))
                    {
                        BowlingLane lane = inGame.Lanes[seat];
                        int frame = lane.Frame, ball = lane.Ball;
                        if (!lane.Bowl(pins)) inGame.Bowler = 1 - seat;
                        foreach (Session o in inGame.Seats) o.Send(Answer("mm", lane.Score(seat, frame, ball)));
                        inGame.Opponent(s).Send(Answer("mm", new[] { "pins" }.Concat(p.Skip(3)).ToArray()));
                        inGame.ReplayBy = 1 - seat;
                    }
                    else if (seat == inGame.ReplayBy)
                    {
                        inGame.ReplayBy = -1;
                        BowlingNext(inGame);
                    }
                    break;
                case "mr":
                    ioHandled = true;
                    inGame.Opponent(s).Send(Answer("mm", "mr"));
                    inGame.RematchAsks.Add(s);
                    if (inGame.RematchAsks.Count == 2)
                    {
                        inGame.RematchAsks.Clear();
                        inGame.Lanes = new[] { new BowlingLane(), new BowlingLane() };
                        inGame.Bowler = 0;
                        inGame.ReplayBy = -1;
                        BowlingNext(inGame);
                    }
                    break;
            }
        }

        /// <summary>The next ball to both, or the end: the winner's seat (2 a tie).</summary>
        void BowlingNext(PvpGame inGame)
        {
            BowlingLane[] lanes = inGame.Lanes;
            string[] next = lanes.All(l => l.Done)
                ? new[] { "gameover", lanes[0].Total == lanes[1].Total ? "2" : lanes[0].Total > lanes[1].Total ? "0" : "1" }
                : new[] { "ball", inGame.Bowler.ToString(), lanes[inGame.Bowler].Frame.ToString(), lanes[inGame.Bowler].Ball.ToString() };
            foreach (Session o in inGame.Seats) o.Send(Answer("mm", next));
        }

        /// <summary>Bowling alone (seat 0; seat 1 stays empty).</summary>
        void BowlingAlone(Session s, string[] p)
        {
            BowlingLane lane;
            lock (_bowlingAlone)
            {
                if (P(p, 1) == "init" || P(p, 1) == "mr" || !_bowlingAlone.TryGetValue(s, out lane))
                    _bowlingAlone[s] = lane = new BowlingLane();
            }
            switch (P(p, 1))
            {
                case "init":
                    s.Send(Answer("mm", "init", s.SfsId.ToString(), s.Account.Name, PvpAvatar(s), "-1", string.Empty, "-1"));
                    break;
                case "mr":
                    s.Send(Answer("mm", "mr"));
                    s.Send(Answer("mm", "ball", "0", "0", "0"));
                    break;
                case "ready":
                    s.Send(Answer("mm", "ball", "0", "0", "0"));
                    break;
                case "pins":
                    int pins;
                    if (lane.Done || !int.TryParse(P(p, 2), out pins)) return;
                    int frame = lane.Frame, ball = lane.Ball;
                    lane.Bowl(pins);
                    s.Send(Answer("mm", lane.Score(0, frame, ball)));
                    s.Send(Answer("mm", lane.Done ? new[] { "gameover", "0" } : new[] { "ball", "0", lane.Frame.ToString(), lane.Ball.ToString() }));
                    break;
            }
        }
    }
}
