/// <summary>
/// Collects network event keys as public const strings in one static class. The members are laid
/// out in runs whose names point to connection and login, avatars, buddies, rooms, dens, chat,
/// pets, clothing, trades, minigames, currency, lobbies, packs and achievements, among others. Most
/// values are "Network." followed by either the member's own name or a short code. Because the
/// members are const, the compiler copies each value into every assembly that uses it, so callers
/// in other assemblies see a changed value only after they are recompiled. No two values are equal,
/// though several are prefixes of others.
/// </summary>
public static class NetworkEventID
{
	public const string OnSfsConnected = "Network.OnSfsConnected";

	public const string OnSfsConnectionLost = "Network.OnSfsConnectionLost";

	public const string OnSfsLogin = "Network.OnSfsLogin";

	public const string OnApiLogin = "Network.OnApiLogin";

	public const string OnSwitchServer = "Network.OnSwitchServer";

	public const string OnDeveloperLogin = "Network.OnDeveloperLogin";

	/// <summary>
	/// From here most values use a short code after "Network." instead of the member name, so the
	/// constant's name is the only readable label for each key.
	/// </summary>
	public const string OnUserNameAvailable = "Network.uua";

	public const string OnRegisterAccount = "Network.uar";

	public const string OnCreateGuestAccount = "Network.lcg";

	public const string OnAvatarCreate = "Network.ac";

	public const string OnAvatarRemove = "Network.ar";

	public const string OnAvatarList = "Network.al";

	public const string OnAvatarData = "Network.ad";

	public const string OnAvatarSwitch = "Network.as";

	public const string OnAvatarBuy = "Network.aa";

	/// <summary>
	/// OnAvatarRemove's "Network.ar" is a prefix of this value, so only an exact comparison tells
	/// the two apart.
	/// </summary>
	public const string OnAvatarRename = "Network.arn";

	public const string OnAvatarGet = "Network.ag";

	public const string OnAvatarPaint = "Network.ap";

	public const string OnAvatarFastPass = "Network.afp";

	public const string OnAvatarKill = "Network.ak";

	public const string OnAvatarUpdate = "Network.au";

	public const string OnAvatarPackUpdate = "Network.a#";

	/// <summary>
	/// This is OnAvatarUpdate's value plus ".node", so a StartsWith test for "Network.au" would
	/// match both events.
	/// </summary>
	public const string OnAvatarUpdateNode = "Network.au.node";

	public const string OnAvatarAction = "Network.AvatarAction";

	public const string AvatarEmote = "Network.AvatarShowEmote";

	public const string OnAvatarStartSlide = "Network.AvatarStartSlide";

	public const string OnAvatarStartTeleporter = "Network.AvatarStartTeleporter";

	public const string OnBuddyList = "Network.OnBuddyList";

	/// <summary>
	/// The value spells "Blocklist" with a lowercase l, unlike the member name, so any
	/// case-sensitive comparison has to use this constant rather than text built from the name.
	/// </summary>
	public const string OnBlockList = "Network.OnBlocklist";

	/// <summary>
	/// This value is a prefix of the two below it, so a prefix match on it would also catch the
	/// add-request and add-confirm events.
	/// </summary>
	public const string OnBuddyAdd = "Network.OnBuddyAdd";

	public const string OnBuddyAddRequest = "Network.OnBuddyAddRequest";

	public const string OnBuddyAddConfirm = "Network.OnBuddyAddConfirm";

	public const string OnBuddyStatus = "Network.OnBuddyStatus";

	public const string OnBuddyRename = "Network.OnBuddyRename";

	public const string OnBuddyRemove = "Network.OnBuddyRemove";

	/// <summary>
	/// "Network.br" is a prefix of OnBuddyRoomJoin's "Network.brj", which sits a few members below.
	/// </summary>
	public const string OnBuddyRoom = "Network.br";

	public const string OnUserBlock = "Network.OnUserBlock";

	public const string OnUserUnblock = "Network.OnUserUnblock";

	public const string OnBuddyRoomJoin = "Network.brj";

	public const string OnBuddyPackList = "Network.b#l";

	public const string OnRoomList = "Network.OnRoomList";

	public const string OnRoomCreated = "Network.OnRoomCreated";

	public const string OnRoomDeleted = "Network.OnRoomDeleted";

	/// <summary>
	/// The three join-room values share the "Network.rj." prefix and differ only in their last
	/// dotted part: success, fail or requested.
	/// </summary>
	public const string OnJoinRoomSuccess = "Network.rj.success";

	public const string OnJoinRoomFailed = "Network.rj.fail";

	public const string OnJoinRoomRequest = "Network.rj.requested";

	public const string OnLeftRoom = "Network.OnLeftRoom";

	public const string OnUserEnterRoom = "Network.OnUserEnterRoom";

	public const string OnUserLeaveRoom = "Network.OnUserLeaveRoom";

	public const string OnRoomPopulationChange = "Network.OnRoomPopulationChange";

	public const string OnRoomProperties = "Network.OnRoomProperties";

	public const string OnDenRoomList = "Network.dl";

	public const string OnDenJoinRequest = "Network.dj";

	public const string HideoutJoinRequest = "Network.hj";

	public const string OnDenChanged = "Network.OnDenChanged";

	public const string OnDenRoomBuy = "Network.drb";

	public const string OnDenRoomRecycle = "Network.drr";

	public const string OnDenLockGet = "Network.dpg";

	public const string OnDenLockKick = "Network.dpk";

	public const string OnDenPetPerch = "Network.dpp";

	public const string OnDenAssignedPets = "Network.dpa";

	public const string OnDenAccessoryBuy = "Network.dib";

	public const string OnDenAccessoryRecycle = "Network.dir";

	public const string OnDenState = "Network.ds";

	/// <summary>
	/// Equals OnDenState's value with "ERR" appended, so the two overlap under a prefix match but
	/// not under an exact one.
	/// </summary>
	public const string OnDenStateError = "Network.dsERR";

	public const string OnHotspotState = "Network.dos";

	public const string OnHotspotItemBuy = "Network.dob";

	public const string OnHotspotItemRecycle = "Network.dor";

	public const string OnEpicDenList = "Network.dh";

	public const string OnDenAudioList = "Network.dml";

	public const string OnDenAudioBuy = "Network.dmb";

	public const string OnDenAudioRecycle = "Network.dmr";

	public const string OnDenAudioSwitch = "Network.dms";

	/// <summary>
	/// The chat codes all begin with "uc"; HostPVP's "ucpvp" is longer, but none of these four
	/// values is a prefix of another.
	/// </summary>
	public const string ChatTyped = "Network.uct";

	public const string ChatBubble = "Network.ucb";

	public const string OnChatFilteredResponse = "Network.ucf";

	public const string HostPVP = "Network.ucpvp";

	public const string OnPetBuy = "Network.pb";

	public const string OnPetRecycle = "Network.pr";

	public const string OnPetSwitch = "Network.ps";

	/// <summary>
	/// OnPetRecycle's "Network.pr" is a prefix of this value.
	/// </summary>
	public const string OnPetRename = "Network.prn";

	public const string OnClothingInventory = "Network.ii";

	public const string OnClothingInUseList = "Network.ilu";

	public const string OnClothingChangedList = "Network.ilc";

	public const string OnClothingBuy = "Network.ib";

	public const string OnClothingRecycle = "Network.ir";

	public const string OnClothingUse = "Network.iu";

	public const string OnOutfitList = "Network.iol";

	public const string OnPetClothingBuy = "Network.ipb";

	public const string OnPetClothingChangedList = "Network.iplc";

	public const string OnPetClothingInUseList = "Network.iplu";

	public const string OnPetClothingInventory = "Network.ipi";

	public const string OnPetClothingRecycle = "Network.ipr";

	public const string OnPetClothingUse = "Network.ipu";

	public const string OnTradeList = "Network.tl";

	public const string OnTradeResponse = "Network.tresp";

	/// <summary>
	/// TradeRequest and the three trade outcomes below have no "On" in their names, but their
	/// values take the same "Network." plus short code form.
	/// </summary>
	public const string TradeRequest = "Network.treq";

	public const string TradeAccepted = "Network.tra";

	public const string TradeComplete = "Network.tc";

	public const string TradeFailed = "Network.trf";

	public const string OnMinigameJoin = "Network.mj";

	public const string OnMinigameMessage = "Network.mm";

	public const string OnMinigameGems = "Network.mg";

	public const string OnMinigameStart = "Network.ms";

	public const string OnMinigameLeave = "Network.ml";

	public const string OnMinigamePayment = "Network.mpc";

	/// <summary>
	/// These three values contain a literal "$" after the dot; in a plain const string it is
	/// ordinary text, not interpolation.
	/// </summary>
	public const string OnInventorySizeUpdate = "Network.$is";

	public const string OnBundleBuy = "Network.$bb";

	public const string OnCurrencyExchange = "Network.$cx";

	public const string OnCurrencyUpdate = "Network.cu";

	public const string OnUserVarGet = "Network.zg";

	public const string OnUserVarSet = "Network.zs";

	public const string OnPartyList = "Network.sl";

	public const string OnPartyJoin = "Network.sj";

	public const string OnTreasureHuntList = "Nework.jl";

	public const string OnTreasureHuntStart = "Nework.js";

	public const string OnTreasureHuntCancel = "Nework.jc";

	public const string OnTreasureHuntFinish = "Nework.jf";

	public const string OnTreasureHuntError = "Network.jerr";

	public const string OnPvpInviteCancel = "Nework.mpic";

	public const string GiftList = "Nework.gl";

	public const string GiftPush = "Nework.gp";

	public const string RedeemCode = "Network.gc";

	public const string RedeemDailyGift = "Network.gd";

	public const string OnIAPVerified = "Network.yiv";

	public const string OnIAPAvailableList = "Network.yil";

	public const string OnPromoteToMember = "Network.amp";

	public const string OnLobbyJoined = "Network.lj";

	public const string OnLobbyLeave = "Network.ll";

	public const string OnLobbyUpdate = "Network.lu";

	public const string OnLobbyCountdown = "Network.lcd";

	public const string OnLobbyAbort = "Network.la";

	public const string OnJagList = "Network.el";

	public const string OnJagRead = "Network.er";

	public const string OnJagDelete = "Network.ed";

	public const string OnJagSend = "Network.es";

	public const string OnJagPush = "Network.ep";

	public const string OnJagUpdate = "Network.eu";

	public const string OnVersionMessage = "Network.v";

	public const string OnDisciplined = "Network.fd";

	public const string OnChangeLanguage = "Network.fl";

	/// <summary>
	/// From here to OnPackGemTree the values carry "#" after the dot, and several are prefixes of
	/// others: "#pc" of "#pcc", "#pcn" and "#pcv", "#pl" of "#pla" and "#plo", "#pm" of "#pms",
	/// "#pr" of "#prc" and "#pg" of "#pgt".
	/// </summary>
	public const string OnPackCreate = "Network.#pc";

	public const string OnPackCrestChange = "Network.#pcc";

	public const string OnPackGet = "Network.#pg";

	public const string OnPackJoin = "Network.#pj";

	public const string OnPackKick = "Network.#pk";

	public const string OnPackLeave = "Network.#pl";

	public const string OnPackLootAvailable = "Network.#pla";

	public const string OnPackLock = "Network.#plo";

	public const string OnPackMembers = "Network.#pm";

	public const string OnPackMemberStatus = "Network.#pms";

	public const string OnPackNameCheck = "Network.#pcn";

	public const string OnPackCrestCheck = "Network.#pcv";

	public const string OnPackPointUpdate = "Network.#pp";

	/// <summary>
	/// OnLevelUpdate sits among the pack members and shares their "#" form; "Network.#lu" differs
	/// from OnLobbyUpdate's "Network.lu" only by that character.
	/// </summary>
	public const string OnLevelUpdate = "Network.#lu";

	public const string OnPackRenameFail = "Network.#pr";

	public const string OnPackRoleChange = "Network.#prc";

	public const string OnPackSearch = "Network.#ps";

	public const string OnPackInfo = "Network.#pi";

	/// <summary>
	/// The invite codes "#ii" and "#ir" reuse the clothing codes "ii" and "ir", and "#fl" below
	/// reuses OnChangeLanguage's "fl", so the "#" alone keeps each pair distinct.
	/// </summary>
	public const string OnPackInviteList = "Network.#il";

	public const string OnPackInviteInfo = "Network.#ii";

	public const string OnPackInviteAccept = "Network.#ia";

	public const string OnPackInviteReject = "Network.#ir";

	public const string OnPackJoinRequestList = "Network.#rl";

	public const string OnPackJoinRequestInfo = "Network.#ri";

	public const string OnPackJoinRequestAccept = "Network.#ra";

	public const string OnPackJoinRequestReject = "Network.#rr";

	public const string OnPackChat = "Network.#cc";

	public const string OnPackFeedList = "Network.#fl";

	public const string OnPackFeedInfo = "Network.#fi";

	public const string OnPackStatusBuy = "Network.#sb";

	public const string OnPackGemTree = "Network.#pgt";

	/// <summary>
	/// A new event added here needs a value distinct from all of those above, and one that is not a
	/// prefix of any, if any caller matches keys by prefix.
	/// </summary>
	public const string OnAchievementCollect = "Network.qc";

	public const string OnAchievementList = "Network.qli";

	public const string OnAchievementUpdate = "Network.qu";
}
