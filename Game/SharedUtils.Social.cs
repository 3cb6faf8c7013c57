using UnityEngine;

/// <summary>
/// Other players: buddies, who is in the room, when requests may pop up.
/// </summary>
public partial class SharedUtils
{
	public static bool IsBuddy(string inUserName)
	{
		BuddyManager buddies = BuddyManager.instance;
		return buddies != null && !string.IsNullOrEmpty(inUserName) && buddies.IsBuddy(inUserName);
	}

	public static bool IsBuddy(UserInfo inUser)
	{
		return inUser != null && IsBuddy(inUser.GetUserName(false));
	}

	/// <summary>
	/// Whether the player's avatar is in the same room as ours.
	/// </summary>
	public static bool IsPlayerNearby(string inUserName)
	{
		if (string.IsNullOrEmpty(inUserName))
		{
			return false;
		}
		return AvatarManager.GetByUserName(inUserName) != null;
	}

	public static bool IsPlayerNearby(UserInfo inUser)
	{
		return inUser != null && IsPlayerNearby(inUser.GetUserName(false));
	}

	public static bool IsPlayerNearby(BuddyInfo inBuddy)
	{
		return inBuddy != null && IsPlayerNearby(inBuddy.UserName);
	}

	/// <summary>
	/// Whether buddy and trade requests may pop up now: not while loading, not during a tutorial,
	/// and only in the world or a den (not inside a game).
	/// </summary>
	public static bool CanReceiveRequests
	{
		get
		{
			if (CoreLoadingManager.IsLoading || LevelManager.IsLoading)
			{
				return false;
			}

			if (TutorialManager.instance != null)
			{
				return false;
			}

			RoomManager rooms = RoomManager.instance;
			return rooms == null || rooms.IsWorld || rooms.IsDen;
		}
	}
}
