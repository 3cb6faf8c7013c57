using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offline server's answers for the games D–L that the server runs: the horse race (90116)
/// and the journey (90119, JourneysMineSweeper, see JOURNEY below).
/// Offline the player rides alone in lane 0 and the game's AI riders, which the client runs from
/// the race seed, take the other lanes. The race starts once the player is ready ("ready") and has
/// seen the intro ("intro"); the riders are placed in the order the client reports them crossing
/// the finish ("pos" with state finishing or finished); the next race follows the results.
/// </summary>
public partial class FakeServerManager
{
	private const string HORSE_RACE_GAME_ID = "90116";
	private const int HORSE_RACE_LANES = 6;
	private const int HORSE_RACE_START_X = 200;
	private const float HORSE_RACE_COUNTDOWN = 1.5f;
	private const int HORSE_RACE_RESULTS_SECONDS = 10;
	// HorseRacePlayer's position states: finishing, finished.
	private const int HORSE_RACE_STATE_FINISHING = 3;

	/// <summary>Riders over the line in order: the player is 1, the AI of lane n is -(n+1).</summary>
	private readonly List<int> _horseRaceFinished = new List<int>();
	private bool _horseRaceRacing;
	/// <summary>Counts the games joined; a later step of a game left (or of an earlier one) is dropped.</summary>
	private int _horseRaceGame;
	private bool _horseRaceOn;

	partial void HandleGamesDtoL(string inCmd, string[] inParams, ref bool ioHandled)
	{
		if (ioHandled)
		{
			return;
		}
		if (inCmd == "ml")
		{
			// Leaving ends the races (the leave itself is answered with the other games').
			_horseRaceOn = false;
			_horseRaceGame++;
		}
		else if (inCmd == "ms" && Param(inParams, 0) == HORSE_RACE_GAME_ID)
		{
			StartHorseRaces();
			ioHandled = true;
		}
		else if (inCmd == "mm" && Param(inParams, 0) == HORSE_RACE_GAME_ID)
		{
			HandleHorseRace(Param(inParams, 1), inParams);
			ioHandled = true;
		}
		else if (inCmd == "mm" && Param(inParams, 0) == JOURNEY_GAME_ID)
		{
			HandleJourney(Param(inParams, 1), inParams);
			ioHandled = true;
		}
	}

	/// <summary>
	/// "ms": 1 rider, beginner tracks, the seed, the start line, the player (lane 0, the offline
	/// login's user id 1, no avatar to load), then an AI rider's name for every lane.
	/// </summary>
	private void StartHorseRaces()
	{
		_horseRaceOn = true;
		_horseRaceRacing = false;
		_horseRaceGame++;
		string name = (string)Save["userName"];
		List<string> start = new List<string> { "ms", FROM_SERVER, "1", "0", Random.Range(1, 9999999).ToString(), HORSE_RACE_START_X.ToString(), "0", "1", name, name, "-1", HORSE_RACE_LANES.ToString() };
		for (int i = 0; i < HORSE_RACE_LANES; i++)
		{
			start.Add(AvatarNameUtils.GenerateRandomName());
		}
		Reply(start.ToArray());
	}

	private void HandleHorseRace(string inGameCmd, string[] inParams)
	{
		switch (inGameCmd)
		{
			case "ready":
				if (_horseRaceOn && !_horseRaceRacing)
				{
					StartHorseRace();
				}
				break;
			case "intro":
				if (_horseRaceRacing)
				{
					Reply("mm", FROM_SERVER, "cs");
					StartCoroutine(HorseRaceReplyLater(_horseRaceGame, HORSE_RACE_COUNTDOWN, "mm", FROM_SERVER, "rs"));
				}
				break;
			case "pos":
			{
				// "pos" rider, x, speed, state.
				int rider, state;
				if (_horseRaceRacing && int.TryParse(Param(inParams, 2), out rider) && int.TryParse(Param(inParams, 5), out state)
					&& state >= HORSE_RACE_STATE_FINISHING && !_horseRaceFinished.Contains(rider))
				{
					_horseRaceFinished.Add(rider);
					if (_horseRaceFinished.Count == HORSE_RACE_LANES)
					{
						EndHorseRace();
					}
				}
				break;
			}
		}
	}

	/// <summary>"ri" seed, 1 rider, lane 0: the AI riders take lanes 1 to 5.</summary>
	private void StartHorseRace()
	{
		_horseRaceRacing = true;
		_horseRaceFinished.Clear();
		Reply("mm", FROM_SERVER, "ri", Random.Range(1, 9999999).ToString(), "1", "0");
	}

	/// <summary>
	/// "rr" seconds to the next race, 1 rider, then lane and place of each AI rider (0 for the
	/// lane the player rides), then the player's lane and place; the next race follows.
	/// </summary>
	private void EndHorseRace()
	{
		_horseRaceRacing = false;
		List<string> results = new List<string> { "mm", FROM_SERVER, "rr", HORSE_RACE_RESULTS_SECONDS.ToString(), "1" };
		for (int lane = 0; lane < HORSE_RACE_LANES; lane++)
		{
			results.Add(lane.ToString());
			results.Add((_horseRaceFinished.IndexOf(-(lane + 1)) + 1).ToString());
		}
		results.Add("0");
		results.Add((_horseRaceFinished.IndexOf(1) + 1).ToString());
		Reply(results.ToArray());
		StartCoroutine(NextHorseRace(_horseRaceGame));
	}

	private IEnumerator NextHorseRace(int inGame)
	{
		yield return new WaitForSeconds(HORSE_RACE_RESULTS_SECONDS);
		if (_horseRaceOn && inGame == _horseRaceGame && !_horseRaceRacing)
		{
			StartHorseRace();
		}
	}

	private IEnumerator HorseRaceReplyLater(int inGame, float inSeconds, params string[] inData)
	{
		yield return new WaitForSeconds(inSeconds);
		if (_horseRaceOn && inGame == _horseRaceGame)
		{
			Reply(inData);
		}
	}

	#region Journey

	/// <summary>
	/// The journey (JourneysMineSweeper): the board of the first journey of TreasureHuntChartData
	/// (its difficulty's rows, columns, phantoms and treasure chance). The player starts in the
	/// left column with the cells around him open, the exit in the right column; "move" opens a
	/// fogged cell beside an open one (an empty cell with no phantom beside it opens its
	/// neighbours too) or walks to an open cell; a treasure walked onto is grabbed and its gems
	/// paid; a phantom ends the walk; "jf" at the exit names the journey's prize (PrizeRef) and the
	/// chest drawn from it by its percentages ("jf" 1, result 1, prize, chest index, chest type,
	/// its gems); "jp" (the prize picked) pays that chest's gems.
	/// </summary>
	private const string JOURNEY_GAME_ID = "90119";
	private const int JOURNEY_OPEN_RADIUS = 1;
	// TreasureHuntCellEntities and TreasureHuntTreasureTypes: empty, exit, phantom; small to large.
	private const int JOURNEY_EMPTY = 1, JOURNEY_EXIT = 2, JOURNEY_PHANTOM = 3, JOURNEY_TREASURE_SMALL = 5;
	private static readonly int[] JOURNEY_TREASURE_GEMS = { 10, 25, 50 };

	private int[,] _journeyCells;
	private bool[,] _journeyOpen;
	private int _journeyX, _journeyY;
	private bool _journeyOver = true;
	private TreasureHuntDef _journey;
	private PrizeChestDef _journeyPrize;

	private void HandleJourney(string inGameCmd, string[] inParams)
	{
		switch (inGameCmd)
		{
			case "start":
				StartJourney();
				break;
			case "move":
			{
				int x, y, fromX, fromY;
				if (_journeyOver || !int.TryParse(Param(inParams, 2), out x) || !int.TryParse(Param(inParams, 3), out y) || !int.TryParse(Param(inParams, 4), out fromX)
					|| !int.TryParse(Param(inParams, 5), out fromY) || !JourneyMove(x, y, fromX, fromY))
				{
					Reply("mm", FROM_SERVER, "move", "0");
				}
				break;
			}
			case "jf":
				if (_journeyCells != null && _journeyCells[_journeyY, _journeyX] == JOURNEY_EXIT)
				{
					_journeyOver = true;
					JourneyFinish();
				}
				break;
			case "jp":
				if (_journeyPrize != null)
				{
					AddTreasureHuntGems(_journeyPrize.gems);
					_journeyPrize = null;
				}
				break;
		}
	}

	/// <summary>The exit reached: the journey's prize and a chest of it, drawn by the prize's percentages (one a chest, in order; none given: all alike).</summary>
	private void JourneyFinish()
	{
		PrizeDef prize = ChartDataObject<PrizeDef, PrizeChartData>.GetDefWithDefID(_journey.prizeRef, true);
		if (prize == null || prize.prizeChestRefArray.Count == 0)
		{
			Reply("mm", FROM_SERVER, "jf", "0");
			return;
		}
		string[] percentages = (prize.prizeChestPercentage ?? string.Empty).Split(',');
		int index = Random.Range(0, prize.prizeChestRefArray.Count);
		int draw = Random.Range(0, 100), sum = 0, share;
		for (int i = 0; i < prize.prizeChestRefArray.Count && i < percentages.Length && int.TryParse(percentages[i], out share); i++)
		{
			sum += share;
			if (draw < sum)
			{
				index = i;
				break;
			}
		}
		_journeyPrize = ChartDataObject<PrizeChestDef, PrizeChestChartData>.GetDefWithDefID(prize.prizeChestRefArray[index], true);
		if (_journeyPrize == null)
		{
			Reply("mm", FROM_SERVER, "jf", "0");
			return;
		}
		Reply("mm", FROM_SERVER, "jf", "1", "1", prize.defID, index.ToString(), ((int)_journeyPrize.chestType).ToString(), _journeyPrize.gems.ToString());
	}

	/// <summary>"start" journey def id, open radius, the player's cell, the exit's cell.</summary>
	private void StartJourney()
	{
		TreasureHuntDef journey = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.instance.defList.Find(d => ChartDataObject<TreasureHuntDifficultyDef, TreasureHuntDifficultyChartData>.GetDefWithDefID(d.treasureHuntDifficultyRef, true) != null);
		if (journey == null)
		{
			return;
		}
		TreasureHuntDifficultyDef difficulty = ChartDataObject<TreasureHuntDifficultyDef, TreasureHuntDifficultyChartData>.GetDefWithDefID(journey.treasureHuntDifficultyRef);
		int rows = difficulty.gridSizeRow, columns = difficulty.gridSizeColumn;
		_journeyCells = new int[rows, columns];
		_journeyOpen = new bool[rows, columns];
		_journeyX = 0;
		_journeyY = Random.Range(0, rows);
		int exitY = Random.Range(0, rows);
		List<int> free = new List<int>();
		for (int y = 0; y < rows; y++)
		{
			for (int x = 0; x < columns; x++)
			{
				_journeyCells[y, x] = JOURNEY_EMPTY;
				_journeyOpen[y, x] = Mathf.Abs(x - _journeyX) <= JOURNEY_OPEN_RADIUS && Mathf.Abs(y - _journeyY) <= JOURNEY_OPEN_RADIUS;
				if (!_journeyOpen[y, x] && !(x == columns - 1 && y == exitY))
				{
					free.Add(y * columns + x);
				}
			}
		}
		_journeyCells[exitY, columns - 1] = JOURNEY_EXIT;
		_journeyOpen[exitY, columns - 1] = true;
		for (int i = 0; i < difficulty.phantomCount && free.Count > 0; i++)
		{
			int cell = free[Random.Range(0, free.Count)];
			free.Remove(cell);
			_journeyCells[cell / columns, cell % columns] = JOURNEY_PHANTOM;
		}
		foreach (int cell in free)
		{
			if (Random.Range(0, 100) < difficulty.treasureChance)
			{
				_journeyCells[cell / columns, cell % columns] = JOURNEY_TREASURE_SMALL + Random.Range(0, JOURNEY_TREASURE_GEMS.Length);
			}
		}
		_journeyOver = false;
		_journey = journey;
		_journeyPrize = null;
		Reply("mm", FROM_SERVER, "start", journey.defID, JOURNEY_OPEN_RADIUS.ToString(), _journeyX.ToString(), _journeyY.ToString(), (columns - 1).ToString(), exitY.ToString());
	}

	/// <summary>The phantoms beside a cell (of its eight neighbours).</summary>
	private int JourneyWarnings(int inX, int inY)
	{
		int count = 0;
		for (int y = inY - 1; y <= inY + 1; y++)
		{
			for (int x = inX - 1; x <= inX + 1; x++)
			{
				if (y >= 0 && x >= 0 && y < _journeyCells.GetLength(0) && x < _journeyCells.GetLength(1) && _journeyCells[y, x] == JOURNEY_PHANTOM)
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// "move" to the cell x y (an open cell, or a fogged one from the open cell beside it): its
	/// content, the cell, where the player stands, its warnings, then the cells it opened (x, y,
	/// warnings, content); a treasure there is grabbed ("treasure" x y warnings type gems).
	/// </summary>
	private bool JourneyMove(int inX, int inY, int inFromX, int inFromY)
	{
		int rows = _journeyCells.GetLength(0), columns = _journeyCells.GetLength(1);
		if (inX < 0 || inY < 0 || inX >= columns || inY >= rows)
		{
			return false;
		}
		List<string> opened = new List<string>();
		if (!_journeyOpen[inY, inX])
		{
			if (inFromX < 0 || inFromY < 0 || inFromX >= columns || inFromY >= rows || !_journeyOpen[inFromY, inFromX] || Mathf.Abs(inFromX - inX) + Mathf.Abs(inFromY - inY) != 1)
			{
				return false;
			}
			_journeyOpen[inY, inX] = true;
			if (_journeyCells[inY, inX] == JOURNEY_PHANTOM)
			{
				_journeyOver = true;
				_journeyX = inFromX;
				_journeyY = inFromY;
				Reply("mm", FROM_SERVER, "move", JOURNEY_PHANTOM.ToString(), inX.ToString(), inY.ToString(), inFromX.ToString(), inFromY.ToString(), JourneyWarnings(inX, inY).ToString(), "0");
				return true;
			}
			List<int> open = new List<int> { inY * columns + inX };
			for (int i = 0; i < open.Count; i++)
			{
				int cx = open[i] % columns, cy = open[i] / columns;
				if (JourneyWarnings(cx, cy) > 0 || _journeyCells[cy, cx] != JOURNEY_EMPTY)
				{
					continue;
				}
				for (int y = cy - 1; y <= cy + 1; y++)
				{
					for (int x = cx - 1; x <= cx + 1; x++)
					{
						if (y >= 0 && x >= 0 && y < rows && x < columns && !_journeyOpen[y, x])
						{
							_journeyOpen[y, x] = true;
							open.Add(y * columns + x);
							opened.AddRange(new[] { x.ToString(), y.ToString(), JourneyWarnings(x, y).ToString(), _journeyCells[y, x].ToString() });
						}
					}
				}
			}
		}
		_journeyX = inX;
		_journeyY = inY;
		int content = _journeyCells[inY, inX], warnings = JourneyWarnings(inX, inY);
		List<string> reply = new List<string> { "mm", FROM_SERVER, "move", content.ToString(), inX.ToString(), inY.ToString(), inX.ToString(), inY.ToString(), warnings.ToString(), (opened.Count / 4).ToString() };
		reply.AddRange(opened);
		Reply(reply.ToArray());
		if (content >= JOURNEY_TREASURE_SMALL)
		{
			_journeyCells[inY, inX] = JOURNEY_EMPTY;
			int gems = JOURNEY_TREASURE_GEMS[content - JOURNEY_TREASURE_SMALL];
			Reply("mm", FROM_SERVER, "treasure", inX.ToString(), inY.ToString(), warnings.ToString(), content.ToString(), gems.ToString());
			AddTreasureHuntGems(gems);
		}
		return true;
	}

	#endregion
}
