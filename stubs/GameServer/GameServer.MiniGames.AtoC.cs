// Stand-in for the game's server (minigames A–C part), not the server itself: the claw machine
// ("cp" pays a play and decides it, "cw" gives the won prize as a gift) and the best dressed
// contest ("ms" seats the player, "go" fills the other seats with AI players and starts a round,
// "re" starts the vote, "ve" counts the votes into the results) and the true-or-false quiz
// BestGuess ("ms" seats the player, "init" starts, "te" is answered "ta" and the next question
// follows), and Bowling launched alone (its lane in .Pvp.Bowling.cs). State lives in memory per session.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        const string CLAW_PLUSHIE_GAME_ID = "2931", BEST_DRESSED_GAME_ID = "90102", BEST_DRESSED_THEMES_LIST_ID = "30419";
        const int CLAW_WIN_IN = 4; // one play in four wins
        const int GIFT_FROM_MINIGAME = 4, INVENTORY_DEN_ITEM = 0, INVENTORY_CLOTHING = 2; // the program's GiftFromType, InventoryType
        const int DEN_ITEM_WALLPAPER = 4, DEN_ITEM_FLOORING = 5; // the program's DenAccessoryDef.EItemType
        const int BEST_DRESSED_SEATS = 10, BEST_DRESSED_AI_LOOKS = 11, BEST_DRESSED_ROUND_SECONDS = 60, BEST_DRESSED_VOTE_SECONDS = 20;

        const string BEST_GUESS_GAME_ID = "90103", BEST_GUESS_QUESTIONS_LIST_ID = "90400";
        const int BEST_GUESS_QUESTION_SECONDS = 10, BEST_GUESS_NEXT_QUESTION_MS = 3000, BEST_GUESS_ROUND_QUESTIONS = 10;

        // a session's quiz: its round (counted, so a question due for a quiz left is dropped), the
        // open question (-1 none), the streak, the questions asked and right this round
        class BestGuessQuiz { public int Round, Question = -1, Streak, Asked, Right; }
        readonly Dictionary<Session, BestGuessQuiz> _bestGuess = new Dictionary<Session, BestGuessQuiz>();

        // the prize of a session's last paid claw play (inventory type, def id)
        readonly Dictionary<Session, KeyValuePair<int, string>> _clawPrizes = new Dictionary<Session, KeyValuePair<int, string>>();

        partial void HandleGamesAtoC(Session s, string inCmd, string[] p, ref bool ioHandled)
        {
            Account a = s.Account;
            if (ioHandled || a == null) return;
            if (inCmd == "ms" && P(p, 0) == BEST_DRESSED_GAME_ID)
            {
                // one player: seat, user id, name, avatar def
                ioHandled = true;
                s.Send(Answer("ms", "1", "0", s.SfsId.ToString(), a.Name, a.Avatars.Count > 0 ? a.Avatars[0].DefId : "-1"));
            }
            else if (inCmd == "ms" && P(p, 0) == BEST_GUESS_GAME_ID)
            {
                // the player: seat, user id, database id, name
                ioHandled = true;
                s.Send(Answer("ms", "0", s.SfsId.ToString(), a.DbId.ToString(), a.Name));
            }
            else if (inCmd == "mm" && P(p, 0) == BEST_GUESS_GAME_ID)
            {
                ioHandled = true;
                BestGuess(s, P(p, 1), P(p, 2));
            }
            else if (inCmd == "ml")
            {
                // leaving ends the quiz (the leave is answered with the other games')
                lock (_bestGuess) if (_bestGuess.ContainsKey(s)) _bestGuess[s].Round++;
            }
            else if (inCmd == "mm" && P(p, 0) == BEST_DRESSED_GAME_ID)
            {
                ioHandled = true;
                BestDressed(s, p);
            }
            else if (inCmd == "mm" && P(p, 0) == BOWLING_GAME_ID && !_pvpGames.Any(g => g.Started && (g.Inviter == s || g.Invitee == s)))
            {
                // launched alone from the games list (a PVP game's bowling is in .Pvp.Bowling.cs)
                ioHandled = true;
                BowlingAlone(s, p);
            }
            else if (inCmd == "mm" && (P(p, 1) == "cp" || P(p, 1) == "cw"))
            {
                ioHandled = true;
                Claw(s, a, p);
            }
        }

        /// <summary>
        /// "cp": the play's cost (MiniGameBalanceChartData, negative) is paid ("-1" when short), then
        /// "0" a loss or "1", prize type (1 clothing, 2 den item), def id. "cw": a won prize becomes a
        /// gift ("1", the popup follows) or, with none, "0" (a new play).
        /// </summary>
        void Claw(Session s, Account a, string[] p)
        {
            if (P(p, 1) == "cw")
            {
                KeyValuePair<int, string> prize;
                bool won = _clawPrizes.TryGetValue(s, out prize);
                _clawPrizes.Remove(s);
                if (won) AddGift(a, prize.Key, prize.Value, GIFT_FROM_MINIGAME);
                s.Send(Answer("mm", "cw", won ? "1" : "0"));
                return;
            }
            string costDef = P(p, 0) == "27649" ? "27781" : P(p, 0) == "27763" ? "27782" : P(p, 0) == "27764" ? "27775" : "27778";
            var row = Row("MiniGameBalanceChartData", costDef);
            // the chart holds the cost as a negative amount
            int cost;
            cost = row != null && int.TryParse(row["Int"], out cost) ? System.Math.Abs(cost) : 25;
            if (a.Gems < cost) { s.Send(Answer("mm", "cp", "-1")); return; }
            a.Gems -= cost;
            s.Send(Answer("cu", "0", a.Gems.ToString()));
            _clawPrizes.Remove(s);
            var prizes = new List<KeyValuePair<int, string>>();
            Row("DenAccessoryChartData", null);
            foreach (var den in _charts["DenAccessoryChartData"].Values)
                if (Int(den, "ItemType") != DEN_ITEM_WALLPAPER && Int(den, "ItemType") != DEN_ITEM_FLOORING && Int(den, "HotSpotItem") == 0) prizes.Add(new KeyValuePair<int, string>(INVENTORY_DEN_ITEM, den["DefID"]));
            if (P(p, 0) != CLAW_PLUSHIE_GAME_ID)
            {
                Row("AvatarAccessoryChartData", null);
                foreach (var clothing in _charts["AvatarAccessoryChartData"].Values) prizes.Add(new KeyValuePair<int, string>(INVENTORY_CLOTHING, clothing["DefID"]));
            }
            if (prizes.Count == 0 || _random.Next(CLAW_WIN_IN) != 0) { s.Send(Answer("mm", "cp", "0")); return; }
            var won2 = prizes[_random.Next(prizes.Count)];
            _clawPrizes[s] = won2;
            s.Send(Answer("mm", "cp", "1", won2.Key == INVENTORY_CLOTHING ? "1" : "2", won2.Value));
        }

        /// <summary>
        /// "go": a look index and a name for each seat's AI player, then the round ("ri" theme, seed,
        /// the player in seat 0; "rs" its seconds). "re": "vs" the voting seconds. "ve" (AI count,
        /// then AI slot, vote type, seat...; the player's type and seat; type 0 is none): "sr" the
        /// player's votes and whether they voted, then each AI slot's.
        /// </summary>
        void BestDressed(Session s, string[] p)
        {
            switch (P(p, 1))
            {
                case "go":
                {
                    Row("AvatarChartData", null);
                    var names = _charts["AvatarChartData"].Values.Select(r => r["Name"]).ToList();
                    var r2 = new List<string> { "go", BEST_DRESSED_SEATS.ToString() };
                    for (int i = 0; i < BEST_DRESSED_SEATS; i++)
                    {
                        r2.Add(_random.Next(BEST_DRESSED_AI_LOOKS).ToString());
                        r2.Add(names.Count > 0 ? names[_random.Next(names.Count)] : string.Empty);
                    }
                    s.Send(Answer("mm", r2.ToArray()));
                    // the themes list: chart name, then the themes' localization ids
                    string path = Path.Combine(ChartsFolder, "ListChartData.csv");
                    string[] list = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Replace("\"", string.Empty).Split(',')).FirstOrDefault(c => c[0] == BEST_DRESSED_THEMES_LIST_ID) : null;
                    var themes = list != null ? list.Skip(3).Where(t => t.Length > 0).ToList() : new List<string>();
                    s.Send(Answer("mm", "ri", themes.Count > 0 ? themes[_random.Next(themes.Count)] : "0", _random.Next(1, int.MaxValue).ToString(), "1", "0"));
                    s.Send(Answer("mm", "rs", BEST_DRESSED_ROUND_SECONDS.ToString()));
                    return;
                }
                case "re":
                    s.Send(Answer("mm", "vs", BEST_DRESSED_VOTE_SECONDS.ToString()));
                    return;
                case "ve":
                {
                    var votes = new int[BEST_DRESSED_SEATS];
                    var aiVoted = new bool[BEST_DRESSED_SEATS];
                    int index = 2, aiCount, slot;
                    int.TryParse(P(p, index++), out aiCount);
                    for (int i = 0; i < aiCount; i++)
                    {
                        int.TryParse(P(p, index++), out slot);
                        bool voted = CountVote(p, ref index, votes);
                        if (slot >= 0 && slot < BEST_DRESSED_SEATS) aiVoted[slot] = voted;
                    }
                    bool playerVoted = CountVote(p, ref index, votes);
                    var r = new List<string> { "sr", "1", "0", votes[0].ToString(), playerVoted ? "1" : "0", BEST_DRESSED_SEATS.ToString() };
                    for (int i = 0; i < BEST_DRESSED_SEATS; i++) { r.Add(i == 0 ? "0" : votes[i].ToString()); r.Add(aiVoted[i] ? "1" : "0"); }
                    s.Send(Answer("mm", r.ToArray()));
                    return;
                }
            }
        }

        // one vote: type (1 a player, 2 an AI player, 0 none), then its seat
        static bool CountVote(string[] p, ref int ioIndex, int[] ioVotes)
        {
            string type = P(p, ioIndex++);
            int seat;
            if ((type != "1" && type != "2") || !int.TryParse(P(p, ioIndex++), out seat) || seat < 0 || seat >= ioVotes.Length) return false;
            ioVotes[seat]++;
            return true;
        }

        /// <summary>
        /// "init": "start" and the first question ("tq" seconds, statement, explanation or empty for
        /// a true statement; ListChartData 90400: pairs of statement and explanation, "0" for a true
        /// one). "te" the choice (1 true): "ta" seat, streak, right (1/0), asked and right this round
        /// (10 questions), then the next question after 3 s.
        /// </summary>
        void BestGuess(Session s, string inCmd, string inChoice)
        {
            string path = Path.Combine(ChartsFolder, "ListChartData.csv");
            string[] list = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Replace("\"", string.Empty).Split(',')).FirstOrDefault(c => c[0] == BEST_GUESS_QUESTIONS_LIST_ID) : null;
            List<string> questions = list != null ? list.Skip(3).Where(q => q.Length > 0).ToList() : new List<string>();
            BestGuessQuiz quiz;
            lock (_bestGuess)
            {
                if (!_bestGuess.TryGetValue(s, out quiz)) _bestGuess[s] = quiz = new BestGuessQuiz();
                if (inCmd == "init")
                {
                    quiz.Round++;
                    quiz.Streak = quiz.Asked = quiz.Right = 0;
                    s.Send(Answer("mm", "start"));
                    AskBestGuess(s, quiz, questions);
                }
                else if (inCmd == "te" && quiz.Question >= 0)
                {
                    bool right = (inChoice == "1") == (questions[quiz.Question * 2 + 1] == "0");
                    quiz.Streak = right ? quiz.Streak + 1 : 0;
                    quiz.Asked++;
                    quiz.Right += right ? 1 : 0;
                    s.Send(Answer("mm", "ta", "0", quiz.Streak.ToString(), right ? "1" : "0", quiz.Asked.ToString(), quiz.Right.ToString()));
                    if (quiz.Asked >= BEST_GUESS_ROUND_QUESTIONS) quiz.Asked = quiz.Right = 0;
                    quiz.Question = -1;
                    int round = quiz.Round;
                    Task.Delay(BEST_GUESS_NEXT_QUESTION_MS).ContinueWith(t =>
                    {
                        lock (_bestGuess) if (quiz.Round == round && s.Open) AskBestGuess(s, quiz, questions);
                    });
                }
            }
        }

        void AskBestGuess(Session s, BestGuessQuiz inQuiz, List<string> inQuestions)
        {
            if (inQuestions.Count < 2) return;
            inQuiz.Question = _random.Next(inQuestions.Count / 2);
            string explanation = inQuestions[inQuiz.Question * 2 + 1];
            s.Send(Answer("mm", "tq", BEST_GUESS_QUESTION_SECONDS.ToString(), inQuestions[inQuiz.Question * 2], explanation == "0" ? string.Empty : explanation));
        }
    }
}
