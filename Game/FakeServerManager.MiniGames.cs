using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The offline server's minigame answers besides the join, gems and payment: leaving a game (ml),
/// PVP invites (mp), the games' own messages (mm, one block a game) and the day's treasure hunts
/// (js, jl, jc, jf). Offline the player is alone, so nobody can take an invite and a game's message
/// goes back to the player only.
/// </summary>
public partial class FakeServerManager
{
	// each group of games answers its own messages in its own file
	partial void HandleGamesAtoC(string inCmd, string[] inParams, ref bool ioHandled);
	partial void HandleGamesDtoL(string inCmd, string[] inParams, ref bool ioHandled);

	partial void HandleMiniGames(string inCmd, string[] inParams, ref bool ioHandled)
	{
		HandleGamesAtoC(inCmd, inParams, ref ioHandled);
		HandleGamesDtoL(inCmd, inParams, ref ioHandled);
		if (ioHandled)
		{
			return;
		}
		switch (inCmd)
		{
			case "ml":
				// Nobody else is in an offline game to be told.
				ioHandled = true;
				break;
			case "mp":
				// An invite ("0" with a user name) finds nobody online: it ends at once as declined
				// ("1"); a cancel or a reply to an invite needs no answer.
				if (Param(inParams, 1) == "0" && inParams.Length > 2)
				{
					Reply("mp", FROM_SERVER, Param(inParams, 0), "1");
				}
				ioHandled = true;
				break;
			case "mm":
				HandleMiniGameMessage(Param(inParams, 0), Param(inParams, 1), inParams, ref ioHandled);
				break;
			case "js":
			case "jl":
			case "jc":
			case "jf":
				HandleTreasureHuntRequest(inCmd, inParams);
				ioHandled = true;
				break;
		}
	}

	/// <summary>
	/// "mm" game def id, command, data...: a game's own message; its answer is "mm", FROM_SERVER,
	/// command, data... (a block a game).
	/// </summary>
	private void HandleMiniGameMessage(string inGameDefID, string inGameCmd, string[] inParams, ref bool ioHandled)
	{
		if (inGameDefID == TREASURE_HUNT_GAME_ID)
		{
			HandleTreasureHunt(inGameCmd, inParams);
			ioHandled = true;
		}
	}

	#region Treasure hunt

	/// <summary>
	/// The treasure hunt (TreasureHuntsGameManager, 4 rows of 5 cells): the offline server deals
	/// the keys and hides gem chests, and pays what the player uncovers.
	/// </summary>
	private const string TREASURE_HUNT_GAME_ID = "20979";
	private const int TREASURE_HUNT_CELLS = 20;
	private const int TREASURE_HUNT_KEYS = 5;
	private const int TREASURE_HUNT_CHESTS = 3;
	private const int TREASURE_HUNT_CHEST_GEMS = 25;
	private static readonly int[] TREASURE_HUNT_EMPTY_GEMS = { 5, 10, 15 };

	private readonly Dictionary<int, EChestType> _treasureHuntChests = new Dictionary<int, EChestType>();

	/// <summary>
	/// "start" hunt def id: keys, the player and the hidden chests (cell row*5+column, chest type);
	/// "empty" tier: the gems of an empty cell (5, 10 or 15); "collect" cell: the chest's gems, then
	/// "collected".
	/// </summary>
	private void HandleTreasureHunt(string inGameCmd, string[] inParams)
	{
		switch (inGameCmd)
		{
			case "start":
			{
				string huntDefID = Param(inParams, 2);
				if (ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(huntDefID, true) == null || HuntedToday(huntDefID))
				{
					Reply("mm", FROM_SERVER, "nostart", "1");
					return;
				}
				TreasureHuntsToday.Add(huntDefID);
				Store();
				_treasureHuntChests.Clear();
				while (_treasureHuntChests.Count < TREASURE_HUNT_CHESTS)
				{
					_treasureHuntChests[UnityEngine.Random.Range(0, TREASURE_HUNT_CELLS)] = EChestType.GEMS;
				}
				List<string> reply = new List<string> { "mm", FROM_SERVER, "start", huntDefID, TREASURE_HUNT_KEYS.ToString(), (string)Save["userName"], _treasureHuntChests.Count.ToString() };
				foreach (KeyValuePair<int, EChestType> chest in _treasureHuntChests)
				{
					reply.Add(chest.Key.ToString());
					reply.Add(((int)chest.Value).ToString());
				}
				Reply(reply.ToArray());
				break;
			}
			case "empty":
			{
				int tier;
				if (int.TryParse(Param(inParams, 2), out tier) && tier >= 0 && tier < TREASURE_HUNT_EMPTY_GEMS.Length)
				{
					AddTreasureHuntGems(TREASURE_HUNT_EMPTY_GEMS[tier]);
				}
				break;
			}
			case "collect":
			{
				int cell;
				EChestType chest;
				if (int.TryParse(Param(inParams, 2), out cell) && _treasureHuntChests.TryGetValue(cell, out chest))
				{
					_treasureHuntChests.Remove(cell);
					AddTreasureHuntGems(TREASURE_HUNT_CHEST_GEMS);
				}
				Reply("mm", FROM_SERVER, "collected");
				break;
			}
		}
	}

	/// <summary>
	/// The hunts of the day (TreasureHuntHandler's requests): "js" avatar inv id, hunt: the hunt
	/// (a row of TreasureHuntChartData, not yet hunted today) starts for an avatar of a kind it
	/// allows ("jerr" else); "jl": today's hunts; "jc" hunt: cancels it (1 when it was on today's
	/// list); "jf" hunt: finishes it (1, no prize chest). Today's hunts are kept in the save.
	/// </summary>
	private void HandleTreasureHuntRequest(string inCmd, string[] inParams)
	{
		string huntDefID = inCmd == "js" ? Param(inParams, 1) : Param(inParams, 0);
		JsonData today = TreasureHuntsToday;
		bool onToday = HuntedToday(huntDefID);
		switch (inCmd)
		{
			case "js":
			{
				TreasureHuntDef hunt = ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(huntDefID, true);
				bool allowed = false;
				JsonData avatars = Avatars;
				for (int i = 0; i < avatars.Count; i++)
				{
					allowed |= hunt != null && avatars[i]["invId"].ToString() == Param(inParams, 0) && hunt.allowedAvatars.Contains((string)avatars[i]["defId"]);
				}
				if (!allowed || onToday)
				{
					Reply("jerr", FROM_SERVER, allowed ? "1" : "0");
					return;
				}
				Reply("js", FROM_SERVER, "1", huntDefID);
				break;
			}
			case "jl":
			{
				List<string> reply = new List<string> { "jl", FROM_SERVER };
				for (int i = 0; i < today.Count; i++)
				{
					reply.Add((string)today[i]);
				}
				Reply(reply.ToArray());
				break;
			}
			case "jc":
			{
				JsonData kept = new JsonData();
				kept.SetJsonType(JsonType.Array);
				for (int i = 0; i < today.Count; i++)
				{
					if ((string)today[i] != huntDefID)
					{
						kept.Add((string)today[i]);
					}
				}
				Save["treasureHuntsToday"] = kept;
				Store();
				Reply("jc", FROM_SERVER, onToday ? "1" : "0", huntDefID);
				break;
			}
			case "jf":
				Reply("jf", FROM_SERVER, onToday ? "1" : "0", huntDefID, "0");
				break;
		}
	}

	/// <summary>The hunts started today (a hunt goes on the list when its board is dealt).</summary>
	private JsonData TreasureHuntsToday
	{
		get
		{
			string day = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (!Save.Keys.Contains("treasureHuntDay") || (string)Save["treasureHuntDay"] != day)
			{
				JsonData hunts = new JsonData();
				hunts.SetJsonType(JsonType.Array);
				Save["treasureHuntDay"] = day;
				Save["treasureHuntsToday"] = hunts;
			}
			return Save["treasureHuntsToday"];
		}
	}

	private bool HuntedToday(string inHuntDefID)
	{
		JsonData today = TreasureHuntsToday;
		for (int i = 0; i < today.Count; i++)
		{
			if ((string)today[i] == inHuntDefID)
			{
				return true;
			}
		}
		return false;
	}

	private void AddTreasureHuntGems(int inGems)
	{
		Save["gems"] = (int)Save["gems"] + inGems;
		Store();
		Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
	}

	#endregion
}
