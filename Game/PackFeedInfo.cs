/*
 * Base type for pack feed entries parsed from a flat string array. Parse reads the type token and
 * creates either a subclass or a plain entry with a fixed localization id. Every constructor first
 * reads username, name status and a Unix timestamp, then subclasses read their own fields, all
 * advancing the shared index. ToString turns an entry into display text, using the member's
 * display name when that member is in the loaded pack.
 */
using System;

public class PackFeedInfo : Message
{
	private PackMemberInfo					_member;

	protected string						_username;
	protected UserNameStatus				_usernameStatus;
	protected DateTime						_ts;
	protected string						_feedType;

	public string feedType
	{
		get
		{
			return _feedType;
		}

		private set
		{
			_feedType = value;
		}
	}

	public string username
	{
		get
		{
			return _username;
		}

		private set
		{
			_username = value;
		}
	}

	public UserNameStatus usernameStatus
	{
		get
		{
			return _usernameStatus;
		}

		private set
		{
			_usernameStatus = value;
		}
	}

	public DateTime ts
	{
		get
		{
			return _ts;
		}

		private set
		{
			_ts = value;
		}
	}

	public PackMemberInfo member
	{
		get
		{
			// Looks the member up lazily by username in the current pack and caches a hit; a miss
			// stays null and is tried again on the next access.
			if(_member == null && PackManager.myPackInfo != null)
			{
				_member = PackManager.myPackInfo.GetMemberByName(username);
			}
			return _member;
		}
	}

	public string memberDisplayName
	{
		get
		{
			return member != null ? member.displayName : SharedUtils.GetDisplayUserName(username, usernameStatus);
		}
	}
		
	public string localizationDefId 
	{
		get;
		protected set;
	}

	public PackFeedInfo(string feedType, string localizationDefId, string[] data, ref int index)
	{
		_username = data[index++];
		_usernameStatus = (UserNameStatus)int.Parse(data[index++]);
		// Converted from a UTC Unix timestamp to local time.
		_ts = CoreDateUtils.FromUnixTimestampUtc(long.Parse(data[index++])).ToLocalTime();
		this.feedType = feedType;
		this.localizationDefId = localizationDefId;
	}

	public override string ToString()
	{
		// A null localization id falls back to a plain field dump; the default branch of Parse
		// creates such entries for unknown types.
		return localizationDefId != null ? LocalizationChartData.Format(localizationDefId, memberDisplayName) : string.Format("{{ feedType:{0}, username:{1}, ts:{2} }}", feedType, username, ts);
	}

	// Factory
	public static PackFeedInfo Parse(string[] data, ref int index)
	{
		string type = data[index++];

		switch(type)
		{
			case "packCreate":
				return new PackFeedInfo(type, "46862", data, ref index);
			case "packJoin":
				return new PackFeedJoin(type, data, ref index);
			case "packRoleChange":
				return new PackFeedRoleChange(type, data, ref index);
			case "packChat":
				return new PackFeedChat(type, data, ref index);
			case "packLock":
				return new PackFeedLock(type, data, ref index);
			case "packRename":
				return new PackFeedRename(type, data, ref index);
			case "packCrestChange":
				return new PackFeedCrestChange(type, data, ref index);
			case "packModerate":
				return new PackFeedModerate(type, data, ref index);
			case "packInvite":
			case "packInviteAccept":
			case "packInviteReject":
			case "packInviteCancel":
				return new PackFeedInvite(type, data, ref index);
			case "packLeave":
				return new PackFeedInfo(type, "43233", data, ref index);
			case "packKick":
				return new PackFeedInfo(type, "43226", data, ref index);
			default:
				return new PackFeedInfo(type, null, data, ref index);
		}
	}
}
