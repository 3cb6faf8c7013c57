using System.Collections.Generic;

/// <summary>
/// The offline server's minigame answers besides the join, gems and payment: leaving a game (ml),
/// PVP invites (mp) and the games' own messages (mm, one block a game). Offline the player is
/// alone, so nobody can take an invite and a game's message goes back to the player only.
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
				if (ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(huntDefID, true) == null)
				{
					Reply("mm", FROM_SERVER, "nostart", "1");
					return;
				}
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

	private void AddTreasureHuntGems(int inGems)
	{
		Save["gems"] = (int)Save["gems"] + inGems;
		Store();
		Reply("cu", FROM_SERVER, ((int)CurrencyType.Gems).ToString(), Save["gems"].ToString());
	}

	#endregion
}
