/*
 * Holds one pack member's name, status, UUID, pack id, role, online state, level, last-online
 * value and crest ids, built from explicit values or from eight fields of a server string array.
 */
using System;

[Serializable]
public class PackMemberInfo 
{
	public string username;
	public UserNameStatus usernameStatus;
	public string UUID;
	public int packId;
	public PackRole role;
	public bool online;
	public int level;
	public long lastOnlineTs;
	
	public string crestShapeID;
	public string crestShapeColorID;
	public string crestShapePatternID;
	public string crestShapePatternColor1ID;
	public string crestShapePatternColor2ID;

	public string crestIconID;
	public string crestIconPatternID;
	public string crestIconPatternColor1ID;
	public string crestIconPatternColor2ID;

	public string displayName
	{
		get
		{
			return SharedUtils.GetDisplayUserName(username, usernameStatus);
		}
	}

	public PackMemberInfo(string username, UserNameStatus usernameStatus, string uuid, int packId, PackRole role, int level, bool online)
	{
		this.username = username;
		this.usernameStatus = usernameStatus;
		this.UUID = uuid;
		this.packId = packId;
		this.role = role;
		this.level = level;
		this.online = online;
		// This constructor stores DateTime ticks in UTC, while the array constructor stores
		// whatever number the server sends.
		this.lastOnlineTs = DateTime.UtcNow.Ticks;
	}

	public PackMemberInfo(string[] data, ref int index)
	{
		username = data[index++];
		usernameStatus = (UserNameStatus)int.Parse(data[index++]);
		UUID = data[index++];
		packId = int.Parse(data[index++]);
		role = (PackRole)int.Parse(data[index++]);
		online = data[index++] == "1";
		lastOnlineTs = long.Parse(data[index++]);
		level = int.Parse(data[index++]);
	}

	/// <summary>
	/// Only OWNER and LEADER count as admins, and only they can accept or reject requests.
	/// </summary>
	public bool IsAdmin()
	{
		switch(role)
		{
			case PackRole.OWNER:
			case PackRole.LEADER:
				return true;
			default:
				return false;
		}
	}

	public bool CanAccept
	{
		get
		{
			return IsAdmin();
		}
	}

	public bool CanReject
	{
		get
		{
			return CanAccept;
		}
	}

	/// <summary>
	/// Returns true if this member has a higher rank than compared member
	/// </summary>
	public bool IsHigherRank(PackMemberInfo otherInfo)
	{
		// Compares the roles' numeric enum values, so rank follows PackRole's declared numbers;
		// equal roles give false.
		return ((int)role > (int)otherInfo.role);
	}
}
