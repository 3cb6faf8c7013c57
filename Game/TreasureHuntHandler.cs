/*
 * Sends treasure hunt start, cancel, prize-pick, finish and reset requests. It applies server
 * replies to the local user's list of hunts completed today and to each avatar's TreasureHuntID.
 * Replies are routed by the code at index 0, and the handlers then announce the result on the
 * message dispatcher.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreasureHuntHandler : XtHandlerBase
{
	public static void StartTreasureHunt(string inTreasureHuntDefId, int inAvatarId)
	{
		// The avatar ID goes first and the hunt def ID second in the request array.
		NetworkManager.MakeRequest("js", new string[] {inAvatarId.ToString(), inTreasureHuntDefId});
	}
	
	public static void CancelTreasureHunt(string inTreasureHuntDefId)
	{
		NetworkManager.MakeRequest("jc", new string[]{inTreasureHuntDefId});
	}
	
	public static void PrizePickedForTreasureHunt(string inTreasureHuntDefId)
	{
		NetworkManager.MakeRequest("jp", new string[]{inTreasureHuntDefId});
	}
	
	public static void FinishTreasureHunt(string inTreasureHuntDefId)
	{
		NetworkManager.MakeRequest("jf", new string[]{inTreasureHuntDefId});		
	}
	
	public static void ResetTreasureHunts()
	{
		NetworkManager.MakeRequest("jr", new string[]{});			
	}

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "jl": HandleList(inData); break;
			case "js": HandleStart(inData); break;
			case "jc": HandleCancel(inData); break;
			case "jf": HandleFinish(inData); break;
			case "jerr": HandleError(inData); break;
		}
	}

	/// <summary>
	/// Replaces the completed-today list with the IDs from index 2 to the end, logging and skipping
	/// any ID the TreasureHuntDef chart data does not know. The notification is sent even when the
	/// list ends up empty.
	/// </summary>
	private static void HandleList(string[] inData)
	{
		UserInfo.Me.treasureHuntDefIdsCompletedToday.Clear();
		
		int index = 2;
		
		while (index < inData.Length)
		{
			string treasureHuntDefId = inData[index++];
			
			if (ChartDataObject<TreasureHuntDef, TreasureHuntChartData>.GetDefWithDefID(treasureHuntDefId) == null)
			{
				Dbg.LogError("Received invalid treasureHuntDefID in Treasure Hunt list from server! huntDefID=" + treasureHuntDefId);
				continue;
			}
			
			UserInfo.Me.treasureHuntDefIdsCompletedToday.Add(treasureHuntDefId);
		}

		MessageDispatcher.SendMessage("Nework.jl");
	}

	private static void HandleStart(string[] inData)
	{
		Dbg.LogWarning("Start Treasure Hunt: " + UserInfo.Me.User.CurrentAvatar.name);
		MessageDispatcher.SendMessage("Nework.js", null);
		// After notifying listeners, this immediately issues an "mj" request with fixed arguments.
		NetworkManager.MakeRequest("mj", new string[] { "20979", "0", "0" });
	}
	
	/// <summary>
	/// Acts only when the flag at index 2 is not "0"; otherwise no message is sent at all. The hunt
	/// def ID at index 3 is removed from the completed-today list and cleared from every avatar
	/// holding it. It is then logged as an analytics event, which requires that ID to parse as an
	/// int.
	/// </summary>
	private static void HandleCancel(string[] inData)
	{
		if (inData[2] != "0")
		{
			if (UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(inData[3]))
				UserInfo.Me.treasureHuntDefIdsCompletedToday.Remove(inData[3]);
						
			string defID = inData[3];

			foreach(var avatarInfo in UserInfo.Me.User.AvatarList)
			{
				if ( avatarInfo.TreasureHuntID == defID )
					avatarInfo.TreasureHuntID = string.Empty;
			}

			MessageDispatcher.SendDictionaryMessage("Nework.jc", new object[]
			{
				"success", inData[2] != "0",
				"defID", inData[3],
			});

			if ( SingletonManagerBase<AnalyticsManager>.instance != null )
			{
				AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("20545", true);
				SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef,  string.Empty, string.Empty, int.Parse(defID)); 
			}
		}
	}
	
	/// <summary>
	/// Reads success, hunt def ID and prize def ID from indexes 2 to 4 whatever the outcome, so a
	/// failure reply must carry them too. On success the hunt is cleared from the completed-today
	/// list and from each avatar, as in HandleCancel. A prize def ID other than "0" means three
	/// more fields follow: chest index, chest type and chest contents.
	/// </summary>
	private static void HandleFinish(string[] inData)
	{
		int index = 2;

		bool success = (inData[index++] != "0");
		string treasureHuntDefId = inData[index++];
		string prizeDefId = inData[index++];		
		
		PrizeInfo prizeInfo = null;

		if (success)
		{

			if (UserInfo.Me.treasureHuntDefIdsCompletedToday.Contains(treasureHuntDefId))
				UserInfo.Me.treasureHuntDefIdsCompletedToday.Remove(treasureHuntDefId);



			foreach(var avatarInfo in UserInfo.Me.User.AvatarList)
			{
				if ( avatarInfo.TreasureHuntID == treasureHuntDefId )
					avatarInfo.TreasureHuntID = string.Empty;
			}

			if (prizeDefId != "0")
			{
				prizeInfo = new PrizeInfo();
				prizeInfo.prizeDefId = prizeDefId;
				prizeInfo.chestIndex = int.Parse(inData[index++]);
				prizeInfo.chestType = int.Parse(inData[index++]);
				prizeInfo.chestContents = inData[index++];
			}

			MessageDispatcher.SendDictionaryMessage("Nework.jf", new object[]
			{
					"success", success,
					"defID", treasureHuntDefId,
			});
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage("Nework.jf", new object[]
			{
					"success", success
			});
		}
	}

	public static void HandleError(string[] inData)
	{
		// Only the field at index 2 is forwarded as the message payload.
		MessageDispatcher.SendMessage("Network.jerr", inData[2]);
	}
} //End of class: TreasureHuntHandler
