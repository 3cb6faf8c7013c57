/*
 * Client-side record of a pack: its identity, allegiance, lock, owner, language, name with
 * moderation state, member count, creation date and crest, plus members and join requests. It is
 * built from explicit values or from a server string array. Members are kept in two dictionaries,
 * one by UUID and one by username, which SetMemberByUUID, RemoveByName and ClearMembers update
 * together. The displayed name depends on nameStatus.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PackInfo
{
	public PackAlpha packAllegiance;
	public int packId;
	private string _name;
	public PackNameStatus nameStatus;
	public bool locked;
	public LanguageId language;
	public string ownerUsername;
	public UserNameStatus ownerUsernameStatus;
	private int _memberCount;
	public DateTime dateCreated;
	public PackCrestInfo crestInfo;

	/// <summary>
	/// Only the array constructor sets this; the others leave it at DateTime.MinValue, so
	/// NeedsUpdate is true for those records.
	/// </summary>
	public DateTime _lastUpdated;

	/// <summary>
	/// Both dictionaries hold the same member objects; PackMembers and MemberCount read the one
	/// keyed by UUID.
	/// </summary>
	private Dictionary<string, PackMemberInfo> _packMembers = new Dictionary<string, PackMemberInfo>();
	private Dictionary<string, PackMemberInfo> _packMembersByUsername = new Dictionary<string, PackMemberInfo>();

	public Dictionary<string, PackJoinRequestInfo> joinRequests = new Dictionary<string, PackJoinRequestInfo>();

	public PackInfo()
	{
	
	}

	public PackInfo (int packId, PackAlpha alpha, bool locked, string ownerName, UserNameStatus ownerNameStatus, LanguageId language,
		string name, bool moderated, bool needsNewName, int memberCount, long dateCreated, string crestIconDefId, string crestIconPatternDefId,
		string crestIconPatternColor1DefId, string crestIconPatternColor2DefId, string crestShapeDefId, string crestShapeColorDefId,
		string crestShapePatternDefId, string crestShapePatternColor1DefId, string crestShapePatternColor2DefId)
	{
		this.packId = packId;
		this.packAllegiance = alpha;
		this.locked = locked;
		this.ownerUsername = ownerName;
		this.ownerUsernameStatus = ownerNameStatus;
		this.language = language;

		this._name = name;
		// needsNewName takes priority and gives NEEDS_NEW_NAME whatever moderated is; otherwise an
		// unmoderated name needs moderation.
		if (needsNewName)
			nameStatus = PackNameStatus.NEEDS_NEW_NAME;
		else if (!moderated)
			nameStatus = PackNameStatus.NEEDS_MODERATION;
		else
			nameStatus = PackNameStatus.MODERATED;

		this._memberCount = memberCount;
		this.dateCreated = CoreDateUtils.FromUnixTimestampUtc(dateCreated).ToLocalTime();

		crestInfo = new PackCrestInfo();
		crestInfo.iconDefId = crestIconDefId;
		crestInfo.iconPatternDefId = crestIconPatternDefId;
		crestInfo.iconPatternColor1DefId = crestIconPatternColor1DefId;
		crestInfo.iconPatternColor2DefId = crestIconPatternColor2DefId;

		crestInfo.shapeDefId = crestShapeDefId;
		crestInfo.shapeColorDefId = crestShapeColorDefId;
		crestInfo.shapePatternDefId = crestShapePatternDefId;
		crestInfo.shapePatternColor2DefId = crestShapePatternColor2DefId;
		crestInfo.shapePatternColor1DefId = crestShapePatternColor1DefId;
	}

	public PackInfo(string[] data, ref int index)
	{
		packId = int.Parse(data[index++]);

		// For a packId of 0, packId is replaced by the next field and reading stops after those
		// two fields. The other fields keep their defaults, including a zero member count, which
		// makes IsValid false.
		if(packId == 0)
		{
			packId = int.Parse(data[index++]);
			return;
		}

		packAllegiance = (PackAlpha)int.Parse(data[index++]);
		locked = data[index++] == "1" ? true : false;
		ownerUsername = data[index++];
		ownerUsernameStatus = (UserNameStatus)int.Parse(data[index++]);
		language = (LanguageId)int.Parse(data[index++]);
		_name = data[index++];
		// The array form carries no needs-new-name flag, so only MODERATED or NEEDS_MODERATION can
		// result here.
		bool moderated = data[index++]=="1";
		if (moderated)
			nameStatus = PackNameStatus.MODERATED;
		else
			nameStatus = PackNameStatus.NEEDS_MODERATION;
		_memberCount = int.Parse(data[index++]);
		dateCreated = CoreDateUtils.FromUnixTimestampUtc(long.Parse(data[index++])).ToLocalTime();

		//crest
		crestInfo = new PackCrestInfo(data, ref index);

		_lastUpdated = DateTime.Now;
	}

	public int MemberCount
	{
		get
		{
			// Once members are loaded, their count wins; until then the count from the server
			// record is used.
			return _packMembers.Count > 0 ? _packMembers.Count : _memberCount;
		}
	}

	public bool IsValid
	{
		get
		{
			// Uses the server count only, not the loaded members.
			return _memberCount > 0;
		}
	}

	public string NameNotForDisplay
	{
		get
		{
			return _name;
		}
		private set
		{
			_name = value;
		}
	}

	public string NameForDisplay
	{
		get
		{
			// Any unmoderated state shows a localized name built from the owner's display name
			// instead of the stored name.
			if (nameStatus != PackNameStatus.MODERATED)
			{
				return LocalizationChartData.Format("41981", SharedUtils.GetDisplayUserName(ownerUsername, ownerUsernameStatus));
			}
			return _name;
		}
	}

	public bool IsModerated
	{
		get
		{
			return nameStatus == PackNameStatus.MODERATED;
		}
	}

	public bool NamePendingApproval
	{
		get
		{
			return nameStatus == PackNameStatus.NEEDS_MODERATION;
		}
	}

	public bool NeedsNewName
	{
		get
		{
			return nameStatus == PackNameStatus.NEEDS_NEW_NAME;
		}
	}

	public bool CanRename
	{
		get
		{
			// Renaming is allowed unless a name is already waiting for moderation, so both
			// NEEDS_NEW_NAME and MODERATED permit it.
			return nameStatus != PackNameStatus.NEEDS_MODERATION;
		}
	}

	public ICollection<PackMemberInfo> PackMembers
	{
		get
		{
			return _packMembers.Values;
		}
	}

	public bool NeedsUpdate
	{
		get
		{
			return (DateTime.Now-_lastUpdated).TotalSeconds > 30.0;
		}
	}

	public void SetName(string name, PackNameStatus nameStatus)
	{
		_name = name;
		this.nameStatus = nameStatus;
	}

	public PackMemberInfo GetMemberByUUID(string uuid)
	{
		PackMemberInfo ret = null;
		
		_packMembers.TryGetValue(uuid, out ret);
		
		return ret;
	}

	public void SetMemberByUUID(string uuid, PackMemberInfo m)
	{
		// Both dictionaries are written, so lookups by UUID and by username return the same
		// object.
		_packMembers[uuid] = m;
		_packMembersByUsername[m.username] = m;
	}

	public PackMemberInfo GetMemberByName(string username)
	{
		PackMemberInfo ret = null;
		
		_packMembersByUsername.TryGetValue(username, out ret);
		
		return ret;
	}

	public bool RemoveByName(string username)
	{
		PackMemberInfo pkM = GetMemberByName(username);
		if (pkM==null)
		{
			return false;
		}
		
		// The UUID entry is found through the username index; the return value reports only the
		// username removal.
		_packMembers.Remove(pkM.UUID);
		
		return _packMembersByUsername.Remove(username);
	}

	public void ClearMembers()
	{
		_packMembers.Clear();
		_packMembersByUsername.Clear();
	}
}
