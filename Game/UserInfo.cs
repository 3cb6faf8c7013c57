using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One player known to this client: name, avatars, pets, items and pack. Records are kept by user
/// name (and found by socket user id); Me is the local player, whose record also carries the
/// account: currencies, inventory sizes, user vars and bits, settings, gifts and outfits. Me.User
/// is the record itself, registered under the account name once the login parameters are loaded
/// (null until then).
/// </summary>
public class UserInfo
{
	public enum EPackedBitFlagsTH
	{
		KEYS_TUTORIAL_PLAYED = 0,
	}

	private static Dictionary<string, UserInfo> _byName = new Dictionary<string, UserInfo>();
	private static UserInfo _me;

	public static UserInfo Me
	{
		get
		{
			if (_me == null)
			{
				_me = new UserInfo();
			}
			return _me;
		}
	}

	/// <summary>
	/// The logged-in player's own record: set once the login parameters are loaded, null before
	/// (callers wait on it, e.g. GameUIManager).
	/// </summary>
	public UserInfo User
	{
		get { return _loaded ? this : null; }
	}

	private bool _loaded;

	#region Registry

	private static string Key(string inUserName)
	{
		return inUserName == null ? string.Empty : inUserName.ToLowerInvariant();
	}

	public static UserInfo GetByUserName(string inUserName)
	{
		if (string.IsNullOrEmpty(inUserName))
		{
			return null;
		}
		UserInfo info;
		_byName.TryGetValue(Key(inUserName), out info);
		return info;
	}

	public static UserInfo GetBySfsUserId(int inSfsUserId)
	{
		foreach (UserInfo info in _byName.Values)
		{
			if (info.sfsUserId == inSfsUserId)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the record for the name, made and registered when there is none yet.
	/// </summary>
	public static UserInfo Create(string inUserName, UserNameStatus inUserNameStatus, int inSfsUserId = -1)
	{
		UserInfo info = GetByUserName(inUserName);
		if (info == null)
		{
			info = new UserInfo();
			info._userName = inUserName;
			if (!string.IsNullOrEmpty(inUserName))
			{
				_byName[Key(inUserName)] = info;
			}
		}
		info.userNameStatus = inUserNameStatus;
		if (inSfsUserId != -1)
		{
			info.sfsUserId = inSfsUserId;
		}
		return info;
	}

	/// <summary>
	/// Forgets every record and the local account (after a drop or a logout).
	/// </summary>
	public static void Clear()
	{
		_byName.Clear();
		_me = null;
	}

	#endregion

	#region Player record

	private string _userName = string.Empty;
	public int sfsUserId = -1;
	public UserNameStatus userNameStatus;
	public int level;
	public AccountType accountType = AccountType.NonMember;
	public bool accountTypeChanged;
	public bool isGuide;
	public DateTime lastLoginTime;
	public int nameBarData;
	public PackMemberInfo packMemberInfo;
	public PackCrestInfo? CurrentPackCrestInfo;
	public AvatarInfo CurrentAvInfo;
	public PetInfo CurrentPetInfo;
	public AvatarBase CurrentAvatar;

	public List<AvatarInfo> AvatarList = new List<AvatarInfo>();
	public List<PetInfo> Pets = new List<PetInfo>();
	public List<ClothingInfo> avatarAccessories = new List<ClothingInfo>();
	public List<ClothingInfo> petClothing = new List<ClothingInfo>();
	public List<DenAccessoryInfo> denAccessories = new List<DenAccessoryInfo>();
	public List<DenRoomItemInfo> denRooms = new List<DenRoomItemInfo>();
	public List<DenAudioItemInfo> denAudio = new List<DenAudioItemInfo>();
	public List<HotspotItemInfo> hotspotItems = new List<HotspotItemInfo>();
	public List<TradeItem> tradeItems = new List<TradeItem>();
	public Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

	public bool isMember
	{
		get { return accountType != AccountType.NonMember; }
	}

	public bool IsInPack
	{
		get { return packMemberInfo != null; }
	}

	public string UserName
	{
		get { return _userName; }
	}

	/// <summary>
	/// Longest user name the account rules allow (as the registration screens check it).
	/// </summary>
	public const int USER_NAME_LENGTH_MAX = 20;

	/// <summary>
	/// The user name; trimmed (spaces, and to the longest allowed name) when asked.
	/// </summary>
	public string GetUserName(bool inTrimToRequiredLength = false)
	{
		if (!inTrimToRequiredLength || _userName == null)
		{
			return _userName;
		}
		string name = _userName.Trim();
		return name.Length > USER_NAME_LENGTH_MAX ? name.Substring(0, USER_NAME_LENGTH_MAX) : name;
	}

	public void SetUserName(string inUserName)
	{
		Rename(inUserName);
	}

	public void Rename(string inUserName)
	{
		if (!string.IsNullOrEmpty(_userName) && _byName.ContainsKey(Key(_userName)) && _byName[Key(_userName)] == this)
		{
			_byName.Remove(Key(_userName));
		}
		_userName = inUserName;
		if (!string.IsNullOrEmpty(inUserName))
		{
			_byName[Key(inUserName)] = this;
		}
	}

	public void AddAvatar(AvatarInfo inAvatar)
	{
		if (inAvatar == null || AvatarList.Contains(inAvatar))
		{
			return;
		}
		inAvatar.userInfo = this;
		AvatarList.Add(inAvatar);
	}

	public void RemoveAvatar(AvatarInfo inAvatar)
	{
		AvatarList.Remove(inAvatar);
		if (CurrentAvInfo == inAvatar)
		{
			CurrentAvInfo = AvatarList.Count > 0 ? AvatarList[0] : null;
		}
	}

	public void RemoveAvatar(int inInvId)
	{
		RemoveAvatar(GetAvatarByInvId(inInvId));
	}

	public void MoveAvatarToFront(AvatarInfo inAvatar)
	{
		if (AvatarList.Remove(inAvatar))
		{
			AvatarList.Insert(0, inAvatar);
		}
	}

	public AvatarInfo GetAvatarByInvId(int inInvId)
	{
		return AvatarList.Find(a => a.invId == inInvId);
	}

	public void AddPet(PetInfo inPet)
	{
		if (inPet == null)
		{
			return;
		}
		PetInfo old = GetPetWithInvId(inPet.invId);
		if (old != null && old != inPet)
		{
			Pets.Remove(old);
		}
		if (!Pets.Contains(inPet))
		{
			inPet.userInfo = this;
			Pets.Add(inPet);
		}
	}

	public void RemovePet(PetInfo inPet)
	{
		Pets.Remove(inPet);
		if (CurrentPetInfo == inPet)
		{
			CurrentPetInfo = null;
		}
	}

	/// <summary>
	/// Removes the pet with that inventory id; returns it (null when there is none).
	/// </summary>
	public PetInfo RemovePet(int inInvId)
	{
		PetInfo pet = GetPetWithInvId(inInvId);
		if (pet != null)
		{
			RemovePet(pet);
		}
		return pet;
	}

	public PetInfo GetPetWithInvId(int inInvId)
	{
		return Pets.Find(p => p.invId == inInvId);
	}

	/// <summary>
	/// As above; a missing pet is reported unless inSuppressError.
	/// </summary>
	public PetInfo GetPetWithInvId(int inInvId, bool inSuppressError)
	{
		PetInfo pet = GetPetWithInvId(inInvId);
		if (pet == null && !inSuppressError)
		{
			Dbg.LogWarning("UserInfo: " + _userName + " has no pet " + inInvId);
		}
		return pet;
	}

	public ClothingInfo GetAvatarAccessoryByInvId(int inInvId)
	{
		return avatarAccessories.Find(i => i.invId == inInvId);
	}

	public ClothingInfo GetPetClothingByInvId(int inInvId)
	{
		return petClothing.Find(i => i.invId == inInvId);
	}

	public DenAccessoryInfo GetDenAccessoryByInvId(int inInvId)
	{
		return denAccessories.Find(i => i.invId == inInvId);
	}

	public DenAudioItemInfo GetDenAudioByInvId(int inInvId)
	{
		return denAudio.Find(i => i.invId == inInvId);
	}

	public DenRoomItemInfo GetDenRoomByInvId(int inInvId)
	{
		return denRooms.Find(i => i.invId == inInvId);
	}

	public HotspotItemInfo GetHotspotItemByInvId(int inInvId)
	{
		return hotspotItems.Find(i => i.invId == inInvId);
	}

	public void RemoveHotspotItemByInvId(int inInvId)
	{
		hotspotItems.RemoveAll(i => i.invId == inInvId);
	}

	public void RemoveTradeItem(int inInvId, TradeItemType inType)
	{
		if (tradeItems != null)
		{
			tradeItems.RemoveAll(t => t.invId == inInvId && t.type == inType);
		}
	}

	public void RemoveTradeItem(int inInvId)
	{
		if (tradeItems != null)
		{
			tradeItems.RemoveAll(t => t.invId == inInvId);
		}
	}

	#endregion

	#region Account (Me)

	public int DbUserId;
	public string UUID = string.Empty;
	public bool IsGuest;
	public string ParentEmail = string.Empty;
	public int AccountExpirationDaysLeft;
	public LanguageId AccountLanguageId = LanguageId.English;
	public int DaysLeftOnSubscription;
	public int NumLogins;
	public int Shard;
	public int AvatarInvId;
	public int PetInvId;
	public int ActiveDenRoomInvId;
	public bool IsMyDenPrivate;
	public int NumUnreadJags;
	public int TotalPoints;
	public int PointsTowardNext;
	public int PointsNeededForNext = 1;
	public string PendingPersistentEmoteDefId;
	public string PendingPersistentEmoteData;
	public bool IsTradeAndGiftingSuspended;
	public AccountChatType ChatSettingBase = AccountChatType.Typed;
	public AccountChatType ChatSettingCurrent = AccountChatType.Typed;

	public int Gems;
	public int Sapphires;
	public int Tickets;

	public int MaxAvatars = 4;
	public int MaxPets = 10;
	public int MaxClothingItems = 100;
	public int MaxDenItems = 100;
	public int MaxDenRooms = 10;
	public int MaxDenAudio = 10;

	public Dictionary<int, GiftInfo> gifts = new Dictionary<int, GiftInfo>();
	public Dictionary<int, PackJoinRequestInfo> MyPackInvites = new Dictionary<int, PackJoinRequestInfo>();
	public Dictionary<int, PackJoinRequestInfo> MyPackRequests = new Dictionary<int, PackJoinRequestInfo>();
	public List<string> treasureHuntDefIdsCompletedToday = new List<string>();

	private Dictionary<string, int> _userVars = new Dictionary<string, int>();
	private Dictionary<string, DateTime> _treasureHunts = new Dictionary<string, DateTime>();
	private List<int[]> _outfits = new List<int[]>();
	private int _pendingFlags;
	private int _interactions;

	/// <summary>
	/// Fills the local account from the socket login parameters (sent by the server after the zone
	/// login) and registers the record under the account name.
	/// </summary>
	public void Load(JsonData inLoginParams)
	{
		Rename((string)inLoginParams["userName"]);
		_loaded = true;
		DbUserId = ReadInt(inLoginParams, "dbUserId", 0);
		sfsUserId = ReadInt(inLoginParams, "sfsUserId", sfsUserId);
		UUID = ReadString(inLoginParams, "uuid", UUID);
		accountType = (AccountType)ReadInt(inLoginParams, "accountType", (int)AccountType.NonMember);
		DaysLeftOnSubscription = ReadInt(inLoginParams, "daysLeftOnSubscription", 0);
		IsGuest = ReadInt(inLoginParams, "isGuest", 0) != 0;
		userNameStatus = (UserNameStatus)ReadInt(inLoginParams, "userNameStatus", (int)userNameStatus);
		AccountLanguageId = (LanguageId)ReadInt(inLoginParams, "language", 0);
		NumLogins = ReadInt(inLoginParams, "numLogins", 1);
		_pendingFlags = ReadInt(inLoginParams, "pendingFlags", 0);
		ChatSettingBase = (AccountChatType)ReadInt(inLoginParams, "chatType", (int)AccountChatType.Typed);
		ChatSettingCurrent = ChatSettingBase;
		AvatarInvId = ReadInt(inLoginParams, "avatarInvId", 0);
		Gems = ReadInt(inLoginParams, "gems", 0);
		Sapphires = ReadInt(inLoginParams, "sapphires", 0);
		Tickets = ReadInt(inLoginParams, "tickets", 0);
		level = ReadInt(inLoginParams, "level", level);
		ParseInteractions(ReadInt(inLoginParams, "interactions", 0));
		if (inLoginParams.Contains("userVars"))
		{
			JsonData vars = inLoginParams["userVars"];
			foreach (string key in vars.Keys)
			{
				_userVars[key] = (int)vars[key];
			}
		}
	}

	private static int ReadInt(JsonData inData, string inKey, int inDefault)
	{
		if (!inData.Contains(inKey) || inData[inKey] == null)
		{
			return inDefault;
		}
		JsonData v = inData[inKey];
		if (v.IsInt)
		{
			return (int)v;
		}
		if (v.IsLong)
		{
			return (int)(long)v;
		}
		if (v.IsBoolean)
		{
			return (bool)v ? 1 : 0;
		}
		int result;
		return int.TryParse(v.ToString(), out result) ? result : inDefault;
	}

	private static string ReadString(JsonData inData, string inKey, string inDefault)
	{
		if (!inData.Contains(inKey) || inData[inKey] == null)
		{
			return inDefault;
		}
		return inData[inKey].ToString();
	}

	#endregion

	#region Currency and inventory

	public int GetCurrency(CurrencyType inType)
	{
		switch (inType)
		{
			case CurrencyType.Sapphires:
				return Sapphires;
			case CurrencyType.Tickets:
				return Tickets;
			default:
				return Gems;
		}
	}

	public void UpdateCurrency(int inBalance, CurrencyType inType)
	{
		switch (inType)
		{
			case CurrencyType.Sapphires:
				Sapphires = inBalance;
				break;
			case CurrencyType.Tickets:
				Tickets = inBalance;
				break;
			default:
				Gems = inBalance;
				break;
		}
	}

	public bool CanAfford(PurchasableDef inDef)
	{
		if (inDef == null)
		{
			return false;
		}
		int cost = inDef.GetCost();
		// An avatar in gems costs its price once more for each copy owned, as the avatar store shows it.
		if (inDef is AvatarDef && inDef.CurrencyType == CurrencyType.Gems)
		{
			cost *= 1 + GetNumAvatarsWithDefID(inDef.defID);
		}
		return GetCurrency(inDef.CurrencyType) >= cost;
	}

	/// <summary>
	/// Affordable, open to this account (members-only items need a membership) and room left for
	/// it.
	/// </summary>
	public bool CanPurchase(PurchasableDef inDef)
	{
		if (inDef == null)
		{
			return false;
		}
		if (inDef.membersOnly && !isMember)
		{
			return false;
		}
		return CanAfford(inDef) && CanFitInInventory(inDef);
	}

	public bool CanFitInInventory(PurchasableDef inDef)
	{
		if (inDef is AvatarDef)
		{
			return AvatarList.Count < MaxAvatars;
		}
		if (inDef is AvatarAccessoryDef)
		{
			return avatarAccessories.Count < MaxClothingItems;
		}
		if (inDef is DenAccessoryDef)
		{
			return denAccessories.Count < MaxDenItems;
		}
		return true;
	}

	/// <summary>
	/// Whether the inventory can take inIncoming once inOutgoing has left it (a trade), counted
	/// per kind of item against the inventory sizes.
	/// </summary>
	public bool CanFitInInventory(List<UI_Trade_Item> inIncoming, List<UI_Trade_Item> inOutgoing)
	{
		int clothing = avatarAccessories.Count;
		int denItems = denAccessories.Count;
		int audio = denAudio.Count;
		int petItems = petClothing.Count;
		for (int pass = 0; pass < 2; pass++)
		{
			List<UI_Trade_Item> items = pass == 0 ? inIncoming : inOutgoing;
			int step = pass == 0 ? 1 : -1;
			if (items == null)
			{
				continue;
			}
			foreach (UI_Trade_Item ui in items)
			{
				if (ui == null || !ui.assigned || ui.item == null)
				{
					continue;
				}
				switch (ui.item.type)
				{
					case TradeItemType.AvatarAccessory:
						clothing += step;
						break;
					case TradeItemType.DenAccessory:
						denItems += step;
						break;
					case TradeItemType.DenAudio:
						audio += step;
						break;
					case TradeItemType.PetAccessory:
						petItems += step;
						break;
				}
			}
		}
		return clothing <= MaxClothingItems && denItems <= MaxDenItems && audio <= MaxDenAudio && petItems <= MaxClothingItems;
	}

	public int GetNumAvatarsWithDefID(string inAvatarDefID)
	{
		int count = 0;
		foreach (AvatarInfo av in AvatarList)
		{
			if (av.defID == inAvatarDefID)
			{
				count++;
			}
		}
		return count;
	}

	public bool HasAvatarOfAnyType(List<string> inAvatarDefIDs)
	{
		if (inAvatarDefIDs == null || inAvatarDefIDs.Count == 0)
		{
			return true;
		}
		foreach (AvatarInfo av in AvatarList)
		{
			if (inAvatarDefIDs.Contains(av.defID))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Puts a bought or given item into the matching inventory list and returns its record.
	/// </summary>
	public ItemInfo AddItemToInventory(PurchasableDef inDef, int inColorIndex, int inInvId)
	{
		if (inDef is AvatarAccessoryDef)
		{
			ClothingInfo c = new ClothingInfo();
			c.def = inDef;
			c.invId = inInvId;
			// In the colours the buyer chose (the def's colour set of that index).
			List<List<string>> colors = ((AvatarAccessoryDef)inDef).colorDefIDs;
			if (inColorIndex >= 0 && inColorIndex < colors.Count && colors[inColorIndex].Count >= 4)
			{
				c.color1DefID = colors[inColorIndex][0];
				c.color2DefID = colors[inColorIndex][1];
				c.color3DefID = colors[inColorIndex][2];
				c.color4DefID = colors[inColorIndex][3];
			}
			(((AvatarAccessoryDef)inDef).isPetAccessory ? petClothing : avatarAccessories).Add(c);
			return c;
		}
		if (inDef is DenAccessoryDef && ((DenAccessoryDef)inDef).hotSpotItem)
		{
			HotspotItemInfo h = new HotspotItemInfo();
			h.def = inDef;
			h.invId = inInvId;
			hotspotItems.Add(h);
			return h;
		}
		if (inDef is DenAccessoryDef)
		{
			DenAccessoryInfo d = new DenAccessoryInfo();
			d.def = inDef;
			d.invId = inInvId;
			denAccessories.Add(d);
			return d;
		}
		if (inDef is DenDef)
		{
			DenRoomItemInfo r = new DenRoomItemInfo();
			r.def = inDef;
			r.invId = inInvId;
			denRooms.Add(r);
			return r;
		}
		if (inDef is DenAudioDef)
		{
			DenAudioItemInfo a = new DenAudioItemInfo();
			a.def = inDef;
			a.invId = inInvId;
			denAudio.Add(a);
			return a;
		}
		PurchasedItemInfo item = new PurchasedItemInfo();
		item.def = inDef;
		item.invId = inInvId;
		return item;
	}

	public void RemoveAvatarAccessoryFromInventory(int inInvId)
	{
		avatarAccessories.RemoveAll(i => i.invId == inInvId);
	}

	public void RemovePetAccessoryFromInventory(int inInvId)
	{
		petClothing.RemoveAll(i => i.invId == inInvId);
	}

	public void RemoveDenAccessoryFromInventory(int inInvId)
	{
		denAccessories.RemoveAll(i => i.invId == inInvId);
	}

	public void RemoveDenAudioFromInventory(int inInvId)
	{
		denAudio.RemoveAll(i => i.invId == inInvId);
	}

	public void RemoveDenRoomFromInventory(int inInvId)
	{
		denRooms.RemoveAll(i => i.invId == inInvId);
	}

	public void PromoteToMember(int inDaysOnSubscription)
	{
		if (accountType == AccountType.NonMember)
		{
			accountType = AccountType.Member;
			accountTypeChanged = true;
		}
		DaysLeftOnSubscription = inDaysOnSubscription;
	}

	#endregion

	#region Outfits

	public int OutfitCount
	{
		get { return _outfits.Count; }
	}

	public void SetOutfits(List<int[]> inOutfits)
	{
		_outfits = inOutfits != null ? new List<int[]>(inOutfits) : new List<int[]>();
	}

	public int[] GetOutfit(int inIndex)
	{
		return (inIndex >= 0 && inIndex < _outfits.Count) ? _outfits[inIndex] : null;
	}

	public void AddOutfit(int[] inInvIds, bool inSendToServer)
	{
		_outfits.Add(inInvIds);
		if (inSendToServer)
		{
			ClothingXtHandler.AddOutfit(inInvIds);
		}
	}

	public void RemoveOutfit(int inIndex, bool inSendToServer)
	{
		if (inIndex < 0 || inIndex >= _outfits.Count)
		{
			return;
		}
		_outfits.RemoveAt(inIndex);
		if (inSendToServer)
		{
			ClothingXtHandler.RemoveOutfit(inIndex);
		}
	}

	#endregion

	#region User vars and flags

	public int GetUserVar(string inDefID)
	{
		int value;
		return _userVars.TryGetValue(inDefID, out value) ? value : 0;
	}

	public bool GetUserVarBit(string inDefID, int inBit)
	{
		return (GetUserVar(inDefID) & (1 << inBit)) != 0;
	}

	/// <summary>
	/// From the server (inFromServer) the value is stored as it came. A local change follows the
	/// var's chart type: a bit field takes the value as a bit index set or cleared by inBitState,
	/// a counter adds it, a high score keeps the larger, any other value replaces it; the change is
	/// then sent to the server.
	/// </summary>
	public void SetUserVar(string inDefID, int inValue, bool inBitState = true, bool inFromServer = false)
	{
		if (inFromServer)
		{
			_userVars[inDefID] = inValue;
			return;
		}
		_userVars[inDefID] = ApplyUserVar(GetUserVarType(inDefID), GetUserVar(inDefID), inValue, inBitState);
		if (NetworkManager.instance != null && NetworkManager.IsConnected)
		{
			UserVarXtHandler.SetUserVar(inDefID, inValue, inBitState);
		}
	}

	public static UserVarDef.EVarType GetUserVarType(string inDefID)
	{
		UserVarDef def = ChartDataObject<UserVarDef, UserVarsChartData>.GetDefWithDefID(inDefID, true);
		return def != null ? def.type : UserVarDef.EVarType.ANY_VALUE;
	}

	/// <summary>
	/// The rule shared by the client and the servers for a user var change.
	/// </summary>
	public static int ApplyUserVar(UserVarDef.EVarType inType, int inOld, int inValue, bool inBitState)
	{
		switch (inType)
		{
			case UserVarDef.EVarType.BIT_FIELD:
				return inBitState ? (inOld | (1 << inValue)) : (inOld & ~(1 << inValue));
			case UserVarDef.EVarType.COUNTER:
				return inOld + inValue;
			case UserVarDef.EVarType.HIGHEST_SCORE:
				return Math.Max(inOld, inValue);
			default:
				return inValue;
		}
	}

	public void SetPendingFlagsFromServer(AccountPendingFlag inFlag, bool inOn)
	{
		if (inOn)
		{
			_pendingFlags |= (int)inFlag;
		}
		else
		{
			_pendingFlags &= ~(int)inFlag;
		}
	}

	private bool HasPendingFlag(AccountPendingFlag inFlag)
	{
		return (_pendingFlags & (int)inFlag) != 0;
	}

	public bool NeedsFastPass
	{
		get { return HasPendingFlag(AccountPendingFlag.NeedsFastPass); }
	}

	public bool HasCompletedTutorial
	{
		get { return HasPendingFlag(AccountPendingFlag.TutorialCompleted); }
	}

	public bool IsRegistered
	{
		get { return !IsGuest || HasPendingFlag(AccountPendingFlag.AccountRegistered); }
	}

	/// <summary>
	/// The interaction restrictions a moderation message carries (kept as the server sent them).
	/// </summary>
	public void ParseInteractions(int inBits)
	{
		_interactions = inBits;
	}

	// The player's own settings (the settings window reads and writes them).
	public bool AllowBuddyRequests = true;
	public bool AllowGameInvites = true;
	public bool AllowPackInvites = true;
	public bool UserNameChatBubble = true;
	public bool BarIsUserName;
	public bool BadgeIsUserName;
	public bool FirstOpenWorld = true;

	public int Interactions
	{
		get { return _interactions; }
	}

	public bool CanTypeChat
	{
		get { return ChatSettingCurrent == AccountChatType.Typed; }
	}

	public bool CanBubbleChat
	{
		get { return ChatSettingCurrent != AccountChatType.NoChat; }
	}

	public bool IsChatDegraded
	{
		get { return ChatSettingCurrent != ChatSettingBase; }
	}

	public bool CanTypeInJamAGrams
	{
		get { return CanTypeChat && !IsGuest; }
	}

	public bool CanTrade
	{
		get { return !IsTradeAndGiftingSuspended && !IsGuest; }
	}

	public string UserNameOrEmpty
	{
		get { return _userName ?? string.Empty; }
	}

	#endregion

	#region Treasure hunts and daily gifts

	public void SetTreasureHunt(string inTreasureHuntDefID, DateTime inWhen)
	{
		_treasureHunts[inTreasureHuntDefID] = inWhen;
		if (!treasureHuntDefIdsCompletedToday.Contains(inTreasureHuntDefID))
		{
			treasureHuntDefIdsCompletedToday.Add(inTreasureHuntDefID);
		}
	}

	public bool HasRedeemedDailyGift(DailyGiftDef inDef)
	{
		// Redemption is one bit of a user var, named by the gift's row.
		return inDef != null && inDef.IsRedeemed;
	}

	#endregion
}
