using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offline server's answers for the games A–C: the claw machine's pay and prize ("cp", "cw"),
/// the best dressed contest ("ms", then "go", "re", "ve") and the true-or-false quiz BestGuess
/// ("ms", then "init", "te") and Bowling ("init", "ready", "pins"). Offline the player is alone: the
/// contest's other seats are the server's AI players, whose votes the player's game sends, and the
/// player bowls alone.
/// </summary>
public partial class FakeServerManager
{
	partial void HandleGamesAtoC(string inCmd, string[] inParams, ref bool ioHandled)
	{
		if (inCmd == "ms" && Param(inParams, 0) == BEST_DRESSED_GAME_ID)
		{
			StartBestDressed();
			ioHandled = true;
		}
		else if (inCmd == "mm" && Param(inParams, 0) == BEST_DRESSED_GAME_ID)
		{
			HandleBestDressed(Param(inParams, 1), inParams);
			ioHandled = true;
		}
		else if (inCmd == "ml")
		{
			// Leaving ends the quiz (the leave itself is answered with the other games').
			_bestGuessRound++;
		}
		else if (inCmd == "ms" && Param(inParams, 0) == BEST_GUESS_GAME_ID)
		{
			// The player: seat, user id, database id (the login's), name.
			Reply("ms", FROM_SERVER, "0", "1", "1", (string)Save["userName"]);
			ioHandled = true;
		}
		else if (inCmd == "mm" && Param(inParams, 0) == BEST_GUESS_GAME_ID)
		{
			HandleBestGuess(Param(inParams, 1), Param(inParams, 2));
			ioHandled = true;
		}
		else if (inCmd == "mm" && Param(inParams, 0) == BOWLING_GAME_ID)
		{
			HandleBowling(Param(inParams, 1), inParams);
			ioHandled = true;
		}
		else if (inCmd == "mm" && (Param(inParams, 1) == "cp" || Param(inParams, 1) == "cw"))
		{
			HandleClaw(Param(inParams, 0), Param(inParams, 1));
			ioHandled = true;
		}
	}

	#region Claw machine

	/// <summary>
	/// The plushie machine wins a den item (its model is shown in the claw); the others win
	/// clothing or a den item. One play in four wins.
	/// </summary>
	private const string CLAW_PLUSHIE_GAME_ID = "2931";
	private const float CLAW_WIN_CHANCE = 0.25f;

	/// <summary>The prize of the last paid play ("clothing" or "denItem", def id); null after a loss.</summary>
	private KeyValuePair<string, string>? _clawPrize;

	/// <summary>Each machine's cost of a play (MiniGameBalanceChartData, a negative gem amount).</summary>
	private static string ClawCostDefID(string inGameDefID)
	{
		switch (inGameDefID)
		{
			case "27649": return "27781";
			case "27763": return "27782";
			case "27764": return "27775";
			default: return "27778";
		}
	}

	/// <summary>
	/// "cp": the play is paid ("-1" when the gems are short), then the server decides it: "0" a
	/// loss, or "1", prize type (1 clothing, 2 den item) and def id. "cw": the won play ends; the
	/// prize goes to the inventory (offline there is no gift to wait for, so the answer is "0": a
	/// new play).
	/// </summary>
	private void HandleClaw(string inGameDefID, string inGameCmd)
	{
		if (inGameCmd == "cp")
		{
			int cost = Mathf.Abs(MiniGameBalanceChartData.GetIntWithDefID(ClawCostDefID(inGameDefID), 25));
			if (!Pay(CurrencyType.Gems, cost))
			{
				Reply("mm", FROM_SERVER, "cp", "-1");
				return;
			}
			Store();
			Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
			_clawPrize = Random.value < CLAW_WIN_CHANCE ? ClawPrize(inGameDefID) : null;
			if (_clawPrize == null)
			{
				Reply("mm", FROM_SERVER, "cp", "0");
			}
			else
			{
				Reply("mm", FROM_SERVER, "cp", "1", _clawPrize.Value.Key == "clothing" ? "1" : "2", _clawPrize.Value.Value);
			}
			return;
		}
		if (_clawPrize != null)
		{
			JsonData item = new JsonData();
			item["invId"] = NextInvId();
			item["kind"] = _clawPrize.Value.Key;
			item["defId"] = _clawPrize.Value.Value;
			item["color"] = "0";
			List("items").Add(item);
			Store();
			_clawPrize = null;
			PushInventory();
		}
		Reply("mm", FROM_SERVER, "cw", "0");
	}

	private static KeyValuePair<string, string>? ClawPrize(string inGameDefID)
	{
		List<KeyValuePair<string, string>> prizes = new List<KeyValuePair<string, string>>();
		foreach (DenAccessoryDef def in ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList)
		{
			// A hotspot item is held apart from the den items (dob), so it is no den item prize.
			if (def.itemType != DenAccessoryDef.EItemType.FLOORING && def.itemType != DenAccessoryDef.EItemType.WALLPAPER && !def.hotSpotItem)
			{
				prizes.Add(new KeyValuePair<string, string>("denItem", def.defID));
			}
		}
		if (inGameDefID != CLAW_PLUSHIE_GAME_ID)
		{
			foreach (AvatarAccessoryDef def in ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.instance.defList)
			{
				prizes.Add(new KeyValuePair<string, string>("clothing", def.defID));
			}
		}
		if (prizes.Count == 0)
		{
			return null;
		}
		return prizes[Random.Range(0, prizes.Count)];
	}

	#endregion

	#region Best dressed

	/// <summary>
	/// The best dressed contest (BestDressedGameManager): 10 seats, the player in seat 0 and the
	/// server's AI players in the others; a round's theme comes from the list of themes.
	/// </summary>
	private const string BEST_DRESSED_GAME_ID = "90102";
	private const string BEST_DRESSED_THEMES_LIST_ID = "30419";
	private const int BEST_DRESSED_SEATS = 10;
	private const int BEST_DRESSED_AI_LOOKS = 11;
	private const int BEST_DRESSED_ROUND_SECONDS = 60;
	private const int BEST_DRESSED_VOTE_SECONDS = 20;

	/// <summary>
	/// "ms": the contest starts with one player: seat, user id, name and avatar def.
	/// </summary>
	private void StartBestDressed()
	{
		JsonData avatars = Avatars;
		string avatarDefID = avatars.Count > 0 ? (string)avatars[0]["defId"] : "-1";
		Reply("ms", FROM_SERVER, "1", "0", "1", (string)Save["userName"], avatarDefID);
	}

	/// <summary>
	/// "go" (every avatar is made): the AI players (a look index and a name for each seat), then
	/// the round: "ri" theme, random seed, the players in it, and "rs" its seconds. "re" (the
	/// player is dressed): "vs" the voting seconds. "ve" the AI players' votes and the player's
	/// (AI slot, vote type, seat ...; type 0 is no vote): "sr" the votes per human seat (seat,
	/// votes, voted), then per AI slot (votes, voted).
	/// </summary>
	private void HandleBestDressed(string inGameCmd, string[] inParams)
	{
		switch (inGameCmd)
		{
			case "go":
			{
				List<AvatarDef> looks = ChartDataObject<AvatarDef, AvatarChartData>.instance.defList;
				List<string> reply = new List<string> { "mm", FROM_SERVER, "go", BEST_DRESSED_SEATS.ToString() };
				for (int i = 0; i < BEST_DRESSED_SEATS; i++)
				{
					reply.Add(Random.Range(0, BEST_DRESSED_AI_LOOKS).ToString());
					reply.Add(looks.Count > 0 ? looks[Random.Range(0, looks.Count)].defName : string.Empty);
				}
				Reply(reply.ToArray());
				List<string> themes = ListChartData.GetListWithDefID(BEST_DRESSED_THEMES_LIST_ID);
				string theme = themes.Count > 0 ? themes[Random.Range(0, themes.Count)] : "0";
				Reply("mm", FROM_SERVER, "ri", theme, Random.Range(1, int.MaxValue).ToString(), "1", "0");
				Reply("mm", FROM_SERVER, "rs", BEST_DRESSED_ROUND_SECONDS.ToString());
				break;
			}
			case "re":
				Reply("mm", FROM_SERVER, "vs", BEST_DRESSED_VOTE_SECONDS.ToString());
				break;
			case "ve":
			{
				int[] votes = new int[BEST_DRESSED_SEATS];
				bool[] aiVoted = new bool[BEST_DRESSED_SEATS];
				int index = 2;
				int aiCount;
				int.TryParse(Param(inParams, index++), out aiCount);
				for (int i = 0; i < aiCount; i++)
				{
					int slot;
					int.TryParse(Param(inParams, index++), out slot);
					bool voted = CountBestDressedVote(inParams, ref index, votes);
					if (slot >= 0 && slot < BEST_DRESSED_SEATS)
					{
						aiVoted[slot] = voted;
					}
				}
				bool playerVoted = CountBestDressedVote(inParams, ref index, votes);
				List<string> reply = new List<string> { "mm", FROM_SERVER, "sr", "1", "0", votes[0].ToString(), playerVoted ? "1" : "0", BEST_DRESSED_SEATS.ToString() };
				for (int i = 0; i < BEST_DRESSED_SEATS; i++)
				{
					reply.Add(i == 0 ? "0" : votes[i].ToString());
					reply.Add(aiVoted[i] ? "1" : "0");
				}
				Reply(reply.ToArray());
				break;
			}
		}
	}

	/// <summary>One vote (type, then the seat unless the type is 0 for none); true when one was cast.</summary>
	private static bool CountBestDressedVote(string[] inParams, ref int ioIndex, int[] ioVotes)
	{
		string type = Param(inParams, ioIndex++);
		if (type != "1" && type != "2")
		{
			return false;
		}
		int seat;
		if (int.TryParse(Param(inParams, ioIndex++), out seat) && seat >= 0 && seat < ioVotes.Length)
		{
			ioVotes[seat]++;
			return true;
		}
		return false;
	}

	#endregion
	#region Best guess

	/// <summary>
	/// The quiz (BestGuessGameManager): its statements are ListChartData 90400, pairs of a statement
	/// and its explanation (LocalizationChartData ids; "0" for a true statement, which has none).
	/// A question is open 10 s, the next comes 3 s after the answer; a round is 10 questions.
	/// </summary>
	private const string BEST_GUESS_GAME_ID = "90103";
	private const string BEST_GUESS_QUESTIONS_LIST_ID = "90400";
	private const int BEST_GUESS_QUESTION_SECONDS = 10;
	private const float BEST_GUESS_NEXT_QUESTION_SECONDS = 3f;
	private const int BEST_GUESS_ROUND_QUESTIONS = 10;

	/// <summary>Counts the quizzes begun; a question due for one that was left is dropped.</summary>
	private int _bestGuessRound;
	private int _bestGuessQuestion = -1;
	private int _bestGuessStreak;
	private int _bestGuessAsked;
	private int _bestGuessRight;

	/// <summary>
	/// "init" (the how-to-play is closed): "start", then the first question ("tq" seconds,
	/// statement, explanation or empty for a true one). "te" the player's choice (1 true, 0
	/// false): "ta" seat, streak, right (1/0), questions asked this round, right this round; the
	/// next question follows.
	/// </summary>
	private void HandleBestGuess(string inGameCmd, string inChoice)
	{
		List<string> questions = ListChartData.GetListWithDefID(BEST_GUESS_QUESTIONS_LIST_ID);
		if (inGameCmd == "init")
		{
			_bestGuessRound++;
			_bestGuessStreak = _bestGuessAsked = _bestGuessRight = 0;
			Reply("mm", FROM_SERVER, "start");
			AskBestGuess(questions);
		}
		else if (inGameCmd == "te" && _bestGuessQuestion >= 0)
		{
			bool right = (inChoice == "1") == (questions[_bestGuessQuestion * 2 + 1] == "0");
			_bestGuessStreak = right ? _bestGuessStreak + 1 : 0;
			_bestGuessAsked++;
			_bestGuessRight += right ? 1 : 0;
			Reply("mm", FROM_SERVER, "ta", "0", _bestGuessStreak.ToString(), right ? "1" : "0", _bestGuessAsked.ToString(), _bestGuessRight.ToString());
			if (_bestGuessAsked >= BEST_GUESS_ROUND_QUESTIONS)
			{
				_bestGuessAsked = _bestGuessRight = 0;
			}
			_bestGuessQuestion = -1;
			StartCoroutine(AskBestGuessLater(_bestGuessRound, questions));
		}
	}

	private void AskBestGuess(List<string> inQuestions)
	{
		if (inQuestions.Count < 2)
		{
			return;
		}
		_bestGuessQuestion = Random.Range(0, inQuestions.Count / 2);
		string explanation = inQuestions[_bestGuessQuestion * 2 + 1];
		Reply("mm", FROM_SERVER, "tq", BEST_GUESS_QUESTION_SECONDS.ToString(), inQuestions[_bestGuessQuestion * 2], explanation == "0" ? string.Empty : explanation);
	}

	private System.Collections.IEnumerator AskBestGuessLater(int inRound, List<string> inQuestions)
	{
		yield return new WaitForSeconds(BEST_GUESS_NEXT_QUESTION_SECONDS);
		if (inRound == _bestGuessRound)
		{
			AskBestGuess(inQuestions);
		}
	}

	#endregion
	#region Bowling

	/// <summary>
	/// Bowling (BowlingGameManager), bowled alone: the player is seat 0 and seat 1 stays empty.
	/// Three frames: the first two of one or two balls (a strike's bonus, the next two balls, and a
	/// spare's, the next one, in the frame's third slot), the last of two, three after a strike or a
	/// spare.
	/// </summary>
	private const string BOWLING_GAME_ID = "90104";
	private const int BOWLING_FRAMES = 3;
	private const int BOWLING_PINS = 10;

	/// <summary>The nine slots (-1 for one not bowled), the ball to bowl, the bonuses still open (slot, balls).</summary>
	private int[] _bowlingSlots;
	private int _bowlingFrame;
	private int _bowlingBall;
	private readonly List<int[]> _bowlingBonuses = new List<int[]>();

	/// <summary>
	/// "init": the players (user id, name, avatar for seat 0, then the empty seat 1); "ready" and a
	/// rematch ask ("mr", answered "mr"): the first "ball" (seat, frame, ball); "pins" (this ball's
	/// pins first): "score" (seat, frame, ball, the nine slots), then the next "ball", or after the
	/// last frame "gameover" and the winner's seat, the player's.
	/// </summary>
	private void HandleBowling(string inGameCmd, string[] inParams)
	{
		switch (inGameCmd)
		{
			case "init":
			{
				JsonData avatars = Avatars;
				Reply("mm", FROM_SERVER, "init", "1", (string)Save["userName"], avatars.Count > 0 ? avatars[0]["invId"].ToString() : "-1", "-1", string.Empty, "-1");
				break;
			}
			case "mr":
			case "ready":
				_bowlingSlots = new int[BOWLING_FRAMES * 3];
				for (int i = 0; i < _bowlingSlots.Length; i++)
				{
					_bowlingSlots[i] = -1;
				}
				_bowlingFrame = _bowlingBall = 0;
				_bowlingBonuses.Clear();
				if (inGameCmd == "mr")
				{
					Reply("mm", FROM_SERVER, "mr");
				}
				Reply("mm", FROM_SERVER, "ball", "0", "0", "0");
				break;
			case "pins":
			{
				int pins;
				if (_bowlingSlots == null || _bowlingFrame >= BOWLING_FRAMES || !int.TryParse(Param(inParams, 2), out pins))
				{
					return;
				}
				int frame = _bowlingFrame, ball = _bowlingBall;
				BowlBall(pins);
				List<string> score = new List<string> { "mm", FROM_SERVER, "score", "0", frame.ToString(), ball.ToString() };
				foreach (int slot in _bowlingSlots)
				{
					score.Add(slot.ToString());
				}
				Reply(score.ToArray());
				if (_bowlingFrame >= BOWLING_FRAMES)
				{
					Reply("mm", FROM_SERVER, "gameover", "0");
				}
				else
				{
					Reply("mm", FROM_SERVER, "ball", "0", _bowlingFrame.ToString(), _bowlingBall.ToString());
				}
				break;
			}
		}
	}

	/// <summary>Scores a ball and moves on to the next one (the frame past the last once all are bowled).</summary>
	private void BowlBall(int inPins)
	{
		foreach (int[] bonus in _bowlingBonuses)
		{
			_bowlingSlots[bonus[0]] += inPins;
			bonus[1]--;
		}
		_bowlingBonuses.RemoveAll(b => b[1] <= 0);
		int first = _bowlingFrame * 3;
		_bowlingSlots[first + _bowlingBall] = inPins;
		bool strike = _bowlingBall == 0 && inPins == BOWLING_PINS;
		if (_bowlingFrame < BOWLING_FRAMES - 1)
		{
			if (!strike && _bowlingBall == 0)
			{
				_bowlingBall = 1;
				return;
			}
			_bowlingSlots[first + 2] = 0;
			if (strike || _bowlingSlots[first] + inPins == BOWLING_PINS)
			{
				_bowlingBonuses.Add(new[] { first + 2, strike ? 2 : 1 });
			}
			_bowlingFrame++;
			_bowlingBall = 0;
		}
		else if (_bowlingBall == 2 || (_bowlingBall == 1 && _bowlingSlots[first] + inPins < BOWLING_PINS))
		{
			_bowlingFrame = BOWLING_FRAMES;
		}
		else
		{
			_bowlingBall++;
		}
	}

	#endregion
}
