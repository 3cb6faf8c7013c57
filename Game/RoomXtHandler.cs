/*
 * Starts room joins and holds the pending-join state that Xt.RoomHandler reads when a join reply
 * arrives. Init must run first: it subscribes to den and hideout join notices, which mark the
 * pending join kind so a later server switch can repeat the right join. RoomHandler resets both
 * fields once a reply is handled, except while a node hop is pending.
 */
using UnityEngine;

public static class RoomXtHandler
{
	/// <summary>
	/// This is null before Init and empty after it. A non-empty value means a join is in flight.
	/// </summary>
	public static string joinRoomName = null;

	public static RoomJoinType roomJoinType = RoomJoinType.None;

	public const int RT_PARAM_GET_SHARD_FROM_DEN = -1;
	public const int RT_PARAM_NEW_REGISTRANT_EXPERIENCE_REDIRECT = -1;

	public static void Init()
	{
		CoreMessageManager.AddListener<DenJoinRequestedMessage>(NetworkManager.NETWORK_MESSAGE + "dj", OnDenJoinRequested);
		CoreMessageManager.AddListener<HideoutJoinRequestedMessage>(NetworkManager.NETWORK_MESSAGE + "hj", OnHideoutJoinRequested);

		joinRoomName = string.Empty; 
		roomJoinType = RoomJoinType.None;
	}

	private static void OnDenJoinRequested(DenJoinRequestedMessage inMsg)
	{
		joinRoomName = inMsg.DenRoomName;
		roomJoinType = RoomJoinType.Den;
	}

	/// <summary>
	/// Leaves joinRoomName unchanged, because the hideout rejoin in RoomHandler.OnSwitchServer
	/// takes no room name.
	/// </summary>
	private static void OnHideoutJoinRequested(HideoutJoinRequestedMessage inMsg)
	{
		roomJoinType = RoomJoinType.Hideout;
	}

    public static void RequestMoreShards()
    {
		NetworkManager.MakeRequest("rm", null, true, false, true);
    }

    public static void RequestRoomJoinTutorial()
    {
        NetworkManager.MakeRequest("rjt", null, true, false, true);
    }

	public static void RequestJoinRoom(string roomName, bool isNodeSwitch=false, bool isFromBuddyCard = false)
    {
		// While a join is pending, a call without isNodeSwitch is dropped silently; nothing is
		// queued.
		if (string.IsNullOrEmpty(joinRoomName) || isNodeSwitch)
        {
			joinRoomName = roomName;
			NetworkManager.MakeRequest("rj", new string[2] { roomName, isFromBuddyCard ? "1" : "0" }, true, false, true);
			CoreMessageManager.SendMessage<RoomJoinRequestedMessage>(NetworkManager.NETWORK_MESSAGE + "rj.requested", new RoomJoinRequestedMessage(roomName, isNodeSwitch, isFromBuddyCard));
        }
    }

	/// <summary>
	/// For example, defName "world/lobby" with shard 3 becomes "world.lobby#3". Tutorial levels get
	/// "|tutorial" plus the user name instead of the shard.
	/// </summary>
	public static void RequestJoinRoom(LevelDef inLevelDef, bool isFromBuddyCard = false)
	{
		// replace / with .
		string shardedLevelDefId = inLevelDef.defName.Replace('/', '.');
		if (inLevelDef.levelType == ELevelType.TUTORIAL)
		{
			shardedLevelDefId += ("|tutorial" + UserInfo.Me.UserName);
		}
		else
		{
			shardedLevelDefId += ("#" + UserInfo.Me.Shard);
		}

		RequestJoinRoom(shardedLevelDefId, false, isFromBuddyCard);
	}

    public static void RequestJoinTopLevelRoom()
    {
        NetworkManager.MakeRequest("rjtl", new string[0], true, false, true);
    }

    public static void RequestJoinPreviousRoom()
    {
        NetworkManager.MakeRequest("rjp", new string[0], true, false, true);
    }
}
