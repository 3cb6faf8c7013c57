/*
 * Applies treasure-hunt replies from the server to the local user's state and announces each one
 * through CoreMessageManager. The list reply rebuilds the set of hunts completed today. Cancel and
 * finish clear the hunt from any avatar assigned to it. Start loads a fixed mini-game, and errors
 * pass their text on.
 */
using System;

namespace Xt
{
	static class TreasureHuntHandler
	{
		public static void HandleList(string[] inData)
		{
			// Clearing first means the reply replaces the stored ids rather than adding to them,
			// and an empty payload leaves the list empty.
			UserInfo.Me.treasureHuntDefIdsCompletedToday.Clear();

			int index = 2;
			// Every entry from index 2 to the end is a hunt def id. Ids whose TreasureHuntDef
			// chart lookup returns null are skipped.
			while (index < inData.Length)
			{
				string treasureHuntDefID = inData[index++];

				// validate against hunt defs
				if (ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(treasureHuntDefID, true) == null)
				{
					continue;
				}

				UserInfo.Me.treasureHuntDefIdsCompletedToday.Add(treasureHuntDefID);
			}

			CoreMessageManager.SendMessageOld("Nework.jl");
		}

		public static void HandleStart(string[] inData)
		{
			CoreMessageManager.SendMessageOld("Nework.js", null);
			SharedUtils.LoadMiniGame(ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID("20979"), new System.Collections.Generic.List<string> { "0", "0" });
		}

		public static void HandleCancel(string[] inData)
		{
			// Only a result other than "0" at index 2 changes state and sends Nework.jc; a "0"
			// reply does nothing.
			if (inData[2] != "0")
			{
				if (UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(inData[3]))
				{
					UserInfo.Me.treasureHuntDefIdsCompletedToday.Remove(inData[3]);
				}

				string huntDefID = inData[3];
				foreach (AvatarInfo avatar in UserInfo.Me.User.AvatarList)
				{
					if (avatar.TreasureHuntID == huntDefID)
					{
						avatar.TreasureHuntID = string.Empty;
					}
				}
				CoreMessageManager.SendMessageOld("Nework.jc", "success", (inData[2] != "0"), "defID", inData[3]);
			}
		}

		public static void HandleFinish(string[] inData)
		{
			int index = 2;
			// Layout: success flag, hunt def id, prize def id, then chest index, chest type and
			// chest contents only when the prize id is not "0".
			bool success = inData[index++] != "0";
			string defID = inData[index++];
			string prizeDefID = inData[index++];
			PrizeInfo prizeInfo = null;

			if (success)
			{
				if (!UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(defID))
				{
					UserInfo.Me.treasureHuntDefIdsCompletedToday.Add(defID);
				}

				foreach (AvatarInfo avatar in UserInfo.Me.User.AvatarList)
				{
					if (avatar.TreasureHuntID == defID)
					{
						avatar.TreasureHuntID = string.Empty;
					}
				}

				if (prizeDefID != "0")
				{
					prizeInfo = new PrizeInfo();
					prizeInfo.prizeDefId = prizeDefID;
					prizeInfo.chestIndex = int.Parse(inData[index++]);
					prizeInfo.chestType = int.Parse(inData[index++]);
					prizeInfo.chestContents = inData[index++];
				}
				CoreMessageManager.SendMessageOld("Nework.jf", "success", success, "defID", defID, "prizeInfo", prizeInfo);
			}
			else
			{
				// A failed finish changes no state and reports only the flag.
				CoreMessageManager.SendMessageOld("Nework.jf", "success", success);
			}
		}

		public static void HandleError(string[] inData)
		{
			CoreMessageManager.SendMessageOld("Network.jerr", inData[2]);
		}
	}
}
