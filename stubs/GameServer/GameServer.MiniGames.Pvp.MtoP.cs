// Stand-in for the game's server (PVP games M–P), not the server itself: each game's own rules on
// top of the PVP relay (GameServer.MiniGames.Pvp.cs). WoodChop (90130): the start is "ms" game, the
// two names (the inviter first) and the seed both trees grow from; a rematch ask ("mr") goes to the
// opponent with the seed of the next trees (one seed for both asks). MatchingCube (90124): once both
// are "ready" the cube is dealt to both ("round" and the seed both deal their 64 cubes from).
// Checkers (90127): once both are "ready" both get "start" and the seat that moves first (seat 0,
// then the seats take turns to begin each rematch); a player's "endTurn" gives the opponent
// "startTurn"; moves, emotes, chat and "gameover" go to the opponent as they are. PopN (90137): a
// "score" pop (code 1 own colour, 3 bonus: its value added; -1 a mine: taken away, not below 0; 2 the
// opponent's colour: nothing) counts once a balloon; both get "score" (the popper's user id and
// score, a blank, the other's score, the balloon id for the opponent, -1 for the popper); once both
// sent "gameover", both get "gameover" and the seat with more (2 a draw). PvpTrivia (90139): "init"
// is answered with the number of questions and both players; the n-th "ready" from both leads on:
// the second to "startup", each later one to the next question ("question", the right answer's
// place, its number, the question and its three answers as text ids, from LocalizationChartData
// 90611 on: a question, its right answer, two wrong ones); once both answered ("question" place),
// both get "answer" (1 after the last question), 2, and for each seat right 1/0 and its total.
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string WOOD_CHOP_GAME_ID = "90130";
        const string MATCHING_CUBE_GAME_ID = "90124";
        const string CHECKERS_GAME_ID = "90127";
        const string POPN_GAME_ID = "90137";
        const string TRIVIA_GAME_ID = "90139";
        const int TRIVIA_QUESTIONS = 5, TRIVIA_FIRST_TEXT = 90611;

        partial class PvpGame
        {
            // the seed of the next round both sides deal from; who asked for the rematch first
            public string Seed;
            public Session RematchAsker;
            // Checkers: the rounds started so far (the seat that begins alternates)
            public int Rounds;
            // PopN: each seat's score, the balloons popped; PvpTrivia: each seat's "ready"s, answer
            // and right answers, the question asked and the right answer's place
            public int[] Scores = new int[2];
            public readonly HashSet<string> Popped = new HashSet<string>();
            public int[] Readies = new int[2];
            public int?[] Answers = new int?[2];
            public int Question, RightPlace;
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
            if (inGame.GameId == POPN_GAME_ID && (p[1] == "score" || p[1] == "gameover"))
            {
                ioHandled = true;
                PopN(inGame, s, p);
            }
            if (inGame.GameId == TRIVIA_GAME_ID && (p[1] == "init" || p[1] == "ready" || p[1] == "question"))
            {
                ioHandled = true;
                Trivia(inGame, s, p);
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

        void PopN(PvpGame inGame, Session s, string[] p)
        {
            int seat = inGame.Seat(s);
            if (p[1] == "score")
            {
                int value;
                if (!int.TryParse(P(p, 3), out value) || !inGame.Popped.Add(P(p, 4))) return;
                if (P(p, 2) == "1" || P(p, 2) == "3") inGame.Scores[seat] += value;
                else if (P(p, 2) == "-1") inGame.Scores[seat] = System.Math.Max(0, inGame.Scores[seat] - value);
                string[] score = { "score", s.SfsId.ToString(), inGame.Scores[seat].ToString(), "", inGame.Scores[1 - seat].ToString(), "-1" };
                s.Send(Answer("mm", score));
                score[5] = P(p, 4);
                inGame.Opponent(s).Send(Answer("mm", score));
                return;
            }
            inGame.Ready.Add(s);
            if (inGame.Ready.Count < 2) return;
            inGame.Ready.Clear();
            int[] scores = inGame.Scores;
            string winner = scores[0] > scores[1] ? "0" : scores[1] > scores[0] ? "1" : "2";
            inGame.Scores = new int[2];
            inGame.Popped.Clear();
            foreach (Session o in inGame.Seats) o.Send(Answer("mm", "gameover", winner));
        }

        void Trivia(PvpGame inGame, Session s, string[] p)
        {
            int seat = inGame.Seat(s);
            if (p[1] == "init")
            {
                s.Send(Answer("mm", new[] { "init", TRIVIA_QUESTIONS.ToString() }.Concat(PvpPlayers(inGame, "init").Skip(1)).ToArray()));
            }
            else if (p[1] == "ready")
            {
                int n = ++inGame.Readies[seat];
                if (inGame.Readies[1 - seat] < n) return;
                if (n == 2)
                {
                    inGame.Scores = new int[2];
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", "startup"));
                }
                else if (n > 2 && n - 2 <= TRIVIA_QUESTIONS)
                {
                    inGame.Question = n - 2;
                    inGame.Answers = new int?[2];
                    inGame.RightPlace = _random.Next(3);
                    int text = TRIVIA_FIRST_TEXT + 4 * (inGame.Question - 1), wrong = text + 2;
                    var question = new List<string> { "question", inGame.RightPlace.ToString(), inGame.Question.ToString(), text.ToString() };
                    for (int i = 0; i < 3; i++) question.Add((i == inGame.RightPlace ? text + 1 : wrong++).ToString());
                    foreach (Session o in inGame.Seats) o.Send(Answer("mm", question.ToArray()));
                }
            }
            else
            {
                int place;
                if (inGame.Question == 0 || inGame.Answers[seat] != null || !int.TryParse(P(p, 2), out place)) return;
                inGame.Answers[seat] = place;
                if (inGame.Answers[1 - seat] == null) return;
                var answer = new List<string> { "answer", inGame.Question == TRIVIA_QUESTIONS ? "1" : "0", "2" };
                for (int i = 0; i < 2; i++)
                {
                    bool right = inGame.Answers[i] == inGame.RightPlace;
                    if (right) inGame.Scores[i]++;
                    answer.Add(right ? "1" : "0");
                    answer.Add(inGame.Scores[i].ToString());
                }
                inGame.Question = 0;
                foreach (Session o in inGame.Seats) o.Send(Answer("mm", answer.ToArray()));
            }
        }
    }
}
