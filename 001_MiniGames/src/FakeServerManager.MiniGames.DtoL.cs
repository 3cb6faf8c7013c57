using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offline server's answers for the games D–L that the server runs: the horse race (90116).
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
}
