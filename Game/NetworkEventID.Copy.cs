/// <summary>
/// Holds the string names of network events as public constants, one per event, grouped by area:
/// connection and login, account, avatar, buddy and block, room, den, chat, pet, clothing, trade,
/// minigame, currency, user variables, party, treasure hunt, gifts, rewards, purchase verification,
/// Jag messages, version, discipline and chart reload. Each value is a dotted string: a prefix,
/// then either a descriptive name or a short code. No two constants share a value, so each name
/// maps to one distinct event string. Because these are const fields, C# copies each value into any
/// assembly that reads it at compile time, so changing a value requires rebuilding those
/// assemblies.
/// </summary>
public static class NetworkEventID
{
	/// <summary>
	/// Connection and login events use full descriptive names after the prefix rather than short
	/// codes.
	/// </summary>
	public const string OnSfsConnected = "Network.OnSfsConnected";

	public const string OnSfsConnectionLost = "Network.OnSfsConnectionLost";

	public const string OnSfsLogin = "Network.OnSfsLogin";

	public const string OnApiLogin = "Network.OnApiLogin";

	public const string OnSwitchServer = "Network.OnSwitchServer";

	public const string OnDeveloperLogin = "Network.OnDeveloperLogin";

	/// <summary>
	/// From here on, many values are a short code after Network., such as uua. The code is part of
	/// the value and must stay exactly as written for the strings to match.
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

	public const string OnAvatarRename = "Network.arn";

	public const string OnAvatarGet = "Network.ag";

	public const string OnAvatarPaint = "Network.ap";

	public const string OnAvatarFastPass = "Network.afp";

	public const string OnAvatarKill = "Network.ak";

	public const string OnAvatarUpdate = "Network.au";

	public const string OnAvatarRotate = "Network.aur";

	/// <summary>
	/// These four avatar events use descriptive names after the prefix, unlike the short-code
	/// avatar events above.
	/// </summary>
	public const string OnAvatarAction = "Network.AvatarAction";

	public const string OnAvatarShowEmote = "Network.AvatarShowEmote";

	public const string OnAvatarShowChat = "Network.AvatarShowChat";

	public const string OnAvatarStartSlide = "Network.AvatarStartSlide";

	public const string OnBuddyList = "Network.OnBuddyList";

	/// <summary>
	/// The value spells Blocklist with a lowercase l. C# string equality is case-sensitive by
	/// default, so any matching text must use this exact casing.
	/// </summary>
	public const string OnBlockList = "Network.OnBlocklist";

	public const string OnBuddyAdd = "Network.OnBuddyAdd";

	public const string OnBuddyAddRequest = "Network.OnBuddyAddRequest";

	public const string OnBuddyAddConfirm = "Network.OnBuddyAddConfirm";

	public const string OnBuddyStatus = "Network.OnBuddyStatus";

	public const string OnBuddyRename = "Network.OnBuddyRename";

	public const string OnBuddyRemove = "Network.OnBuddyRemove";

	public const string OnBuddyRoom = "Network.br";

	public const string OnUserBlock = "Network.OnUserBlock";

	public const string OnUserUnblock = "Network.OnUserUnblock";

	public const string OnRoomList = "Network.OnRoomList";

	public const string OnRoomCreated = "Network.OnRoomCreated";

	public const string OnRoomDeleted = "Network.OnRoomDeleted";

	/// <summary>
	/// The join-room values share the stem rj, with .error and .requested appended for the two
	/// related events, so a prefix test on Network.rj would match all three.
	/// </summary>
	public const string OnJoinRoom = "Network.rj";

	public const string OnJoinRoomError = "Network.rj.error";

	public const string OnJoinRoomRequest = "Network.rj.requested";

	public const string OnLeftRoom = "Network.OnLeftRoom";

	public const string OnUserEnterRoom = "Network.OnUserEnterRoom";

	public const string OnUserLeaveRoom = "Network.OnUserLeaveRoom";

	public const string OnRoomPopulationChange = "Network.OnRoomPopulationChange";

	public const string OnRoomProperties = "Network.OnRoomProperties";

	public const string OnDenRoomList = "Network.dl";

	public const string OnDenJoinRequest = "Network.dj";

	public const string OnDenChanged = "Network.OnDenChanged";

	public const string OnDenRoomBuy = "Network.drb";

	public const string OnDenRoomRecycle = "Network.drr";

	public const string OnDenLockGet = "Network.dpg";

	public const string OnDenLockKick = "Network.dpk";

	public const string OnDenAccessoryBuy = "Network.dib";

	public const string OnDenAccessoryRecycle = "Network.dir";

	public const string OnDenState = "Network.ds";

	public const string OnEpicDenList = "Network.dh";

	public const string OnDenAudioList = "Network.dml";

	public const string OnDenAudioBuy = "Network.dmb";

	public const string OnDenAudioRecycle = "Network.dmr";

	public const string OnDenAudioChanged = "Network.dms";

	public const string OnChatResponse = "Network.uc";

	public const string OnChatFilteredResponse = "Network.ucf";

	/// <summary>
	/// This code and ucf both begin with uc, the chat response code, so only comparison of the
	/// whole value tells these three apart.
	/// </summary>
	public const string OnHostPVP = "Network.ucpvp";

	public const string OnPetBuy = "Network.pb";

	public const string OnPetRecycle = "Network.pr";

	public const string OnPetSwitch = "Network.ps";

	public const string OnClothingInventory = "Network.ii";

	public const string OnClothingInUseList = "Network.ilu";

	public const string OnClothingChangedList = "Network.ilc";

	public const string OnClothingBuy = "Network.ib";

	public const string OnClothingRecycle = "Network.ir";

	public const string OnClothingUse = "Network.iu";

	public const string OnTradeList = "Network.tl";

	public const string OnTradeResponse = "Network.tr";

	public const string OnMinigameJoin = "Network.mj";

	public const string OnMinigameMessage = "Network.mm";

	public const string OnMinigameGems = "Network.mg";

	public const string OnMinigameStart = "Network.ms";

	public const string OnMinigameLeave = "Network.ml";

	/// <summary>
	/// These three codes begin with a dollar sign, which is part of the value.
	/// </summary>
	public const string OnInventorySlotIncrease = "Network.$is";

	public const string OnBundleBuy = "Network.$bb";

	public const string OnCurrencyExchange = "Network.$cx";

	public const string OnCurrencyUpdate = "Network.cu";

	public const string OnUserVarGet = "Network.zg";

	public const string OnUserVarSet = "Network.zs";

	public const string OnPartyList = "Network.sl";

	public const string OnPartyJoin = "Network.sj";

	/// <summary>
	/// These four values, and the PvP invite cancel and gift values below, begin with Nework.
	/// rather than Network., so a test for the Network. prefix does not match them.
	/// </summary>
	public const string OnTreasureHuntList = "Nework.jl";

	public const string OnTreasureHuntStart = "Nework.js";

	public const string OnTreasureHuntCancel = "Nework.jc";

	public const string OnTreasureHuntFinish = "Nework.jf";

	/// <summary>
	/// Unlike the other treasure hunt values, this one begins with Network.
	/// </summary>
	public const string OnTreasureHuntError = "Network.jerr";

	public const string OnPvpInviteCancel = "Nework.mpic";

	public const string OnGiftList = "Nework.gl";

	public const string OnGiftPush = "Nework.gp";

	public const string OnGiftRedeem = "Nework.gr";

	/// <summary>
	/// These three use the Network. prefix again, while the gift values just above use Nework.
	/// </summary>
	public const string OnCodeRedemption = "Network.gc";

	public const string OnDailySpin = "Network.gs";

	public const string OnDailyGift = "Network.gd";

	public const string OnIAPVerified = "Network.yiv";

	/// <summary>
	/// The Jag event codes all begin with the letter e.
	/// </summary>
	public const string OnJagList = "Network.el";

	public const string OnJagRead = "Network.er";

	public const string OnJagDelete = "Network.ed";

	public const string OnJagSend = "Network.es";

	public const string OnJagPush = "Network.ep";

	public const string OnJagUpdate = "Network.eu";

	public const string OnVersionMessage = "Network.v";

	public const string OnDisciplined = "Network.fd";

	/// <summary>
	/// The last constant uses a full descriptive name after the prefix.
	/// </summary>
	public const string OnDownloadAndReloadCharts = "Network.OnDownloadAndReloadCharts";
}
