/// <summary>
/// Two static classes of string constants: EventID holds event names and EventParams holds key
/// strings. Nothing here runs; each constant only fixes one spelling so every place that uses it
/// agrees. As const fields, their values are embedded into the code that uses them when that code
/// is compiled. The member name and the string value often differ, and only the value is the actual
/// key, so check the value before relying on a name.
/// </summary>
public static class EventID
{
	/// <summary>
	/// Event values are PascalCase, and most repeat their member names, with the exceptions noted
	/// below.
	/// </summary>
	public const string CoreLoaded = "CoreLoaded";

	public const string CoreReset = "CoreReset";

	public const string LevelLoaded = "LevelLoaded";

	public const string FirstWorldInit = "FirstWorldInit";

	public const string OnLogin = "OnLogin";

	public const string AvatarCreated = "AvatarCreated";

	public const string AvatarDestroyed = "AvatarDestroyed";

	public const string MyAvatarChanged = "MyAvatarChanged";

	public const string OnBuddyRenamed = "OnBuddyRenamed";

	public const string OnBlockedUserRenamed = "OnBlockedUserRenamed";

	/// <summary>
	/// The value adds Received to the member name.
	/// </summary>
	public const string OnBuddyList = "OnBuddyListReceived";

	/// <summary>
	/// The value likewise adds Received.
	/// </summary>
	public const string OnBlockList = "OnBlockListReceived";

	public const string OnBuddyAdded = "OnBuddyAdded";

	public const string OnBuddyRemoved = "OnBuddyRemoved";

	public const string OnBuddyStatusChanged = "OnBuddyStatusChanged";

	public const string OnUserBlocked = "OnUserBlocked";

	public const string OnUserUnblocked = "OnUserUnblocked";

	/// <summary>
	/// The value lacks the final d of the member name.
	/// </summary>
	public const string OnCurrencyUpdated = "OnCurrencyUpdate";

	public const string OnCurrencyGifted = "OnCurrencyGifted";

	public const string OnBadgeSettingChange = "OnBadgeSettingChange";

	public const string OnHUDToggleColliders = "OnHUDToggleColliders";

	/// <summary>
	/// The value writes HUD in capitals where the member name has Hud.
	/// </summary>
	public const string OnHudButtonPress = "OnHUDButtonPress";

	public const string OnAvatarCustomizer = "OnAvatarCustomizer";

	public const string OnAvatarCustomizerClose = "OnAvatarCustomizerClose";

	public const string OnDenModified = "OnDenModified";

	public const string RuntimeAudioDestroy = "RuntimeAudioDestroy";

	public const string AvatarSelectionClose = "AvatarSelectionClose";

	public const string AvatarSelectionOpen = "AvatarSelectionOpen";

	/// <summary>
	/// The value is OnIAP, unrelated in spelling to the member name.
	/// </summary>
	public const string IAPPurchaseResponse = "OnIAP";

	/// <summary>
	/// The value lacks the final d, like OnCurrencyUpdated.
	/// </summary>
	public const string OnInventoryUpdated = "OnInventoryUpdate";

	public const string OnInventoryMenuOpened = "OnInventoryMenuOpened";

	public const string OnJagList = "OnJagList";
}
/// <summary>
/// Key values are lowerCamelCase except IsOnline; C# string equality is case-sensitive, so a key
/// with different casing is a different key.
/// </summary>
public static class EventParams
{
	public const string Success = "success";

	public const string Status = "status";

	public const string Error = "error";

	public const string SfsUser = "sfsUser";

	/// <summary>
	/// The value ends in Id, while SfsUserID's member name ends in ID.
	/// </summary>
	public const string SfsUserID = "sfsUserId";

	public const string SfsRoomId = "sfsRoomId";

	public const string UserName = "userName";

	public const string NewUserName = "newUserName";

	public const string IsUserNameAvailable = "isUserNameAvailable";

	public const string UserNameSuggestions = "userNameSuggestions";

	/// <summary>
	/// The value is language, without Id.
	/// </summary>
	public const string LanguageId = "language";

	public const string Token = "token";

	public const string AccountType = "accountType";

	public const string UserInfo = "userInfo";

	/// <summary>
	/// The value is avInfo.
	/// </summary>
	public const string AvatarInfo = "avInfo";

	public const string Avatar = "avatar";

	/// <summary>
	/// Position and Rotation use the short values pos and rot.
	/// </summary>
	public const string Position = "pos";

	public const string Rotation = "rot";

	/// <summary>
	/// The value ends in Id, while EmoteDefID's value ends in ID.
	/// </summary>
	public const string ActionDefID = "actionDefId";

	public const string IsTeleport = "isTeleport";

	public const string EmoteDefID = "emoteDefID";

	public const string OptionalData = "optionalData";

	public const string SlideName = "slideName";

	public const string PetInfo = "petInfo";

	public const string BuddyListOnline = "online";

	public const string BuddyListOffline = "offline";

	public const string BuddyRequestFlag = "buddyRequestFlag";

	public const string BuddyRequestSender = "buddyRequestSender";

	public const string BuddyStatusFlag = "buddyStatusFlag";

	public const string BuddyInfo = "buddyInfo";

	public const string BlockList = "blockList";

	public const string UserNameStatus = "userNameStatus";

	/// <summary>
	/// This is the only value in EventParams that starts with a capital letter.
	/// </summary>
	public const string IsOnline = "IsOnline";

	public const string LoginObject = "loginObj";

	public const string Message = "message";

	public const string ChatSeverity = "chatSeverity";

	public const string ChatTag = "chatTag";

	public const string ChatBanHours = "chatBanHours";

	public const string ChatType = "chatType";

	public const string InventoryType = "inventoryType";

	public const string CurrencyType = "currencyType";

	public const string CurrencyBalance = "currencyBalance";

	public const string CurrencyChange = "currencyChange";

	public const string CurrencyGiftType = "currencyGiftType";

	public const string DefName = "defName";

	public const string DefID = "defID";

	public const string SecondaryDefID = "secondaryDefID";

	public const string DenStateList = "denStateList";

	/// <summary>
	/// The value is just room.
	/// </summary>
	public const string RoomInfo = "room";

	/// <summary>
	/// The value is spelled enviroType.
	/// </summary>
	public const string EnvironmentType = "enviroType";

	public const string RoomType = "roomType";

	public const string RoomName = "roomName";

	public const string RoomDefID = "roomDefID";

	public const string RoomDisplayName = "roomDisplayName";

	public const string RoomDisplayNameDefID = "roomDisplayNameDefID";

	/// <summary>
	/// The value is roomGameID, not a flag-style name.
	/// </summary>
	public const string RoomIsMinigame = "roomGameID";

	public const string Value = "value";

	public const string ID = "id";

	public const string InventoryId = "invId";

	/// <summary>
	/// The value ends in Id, not Type.
	/// </summary>
	public const string DisciplineType = "disciplineId";

	public const string Duration = "duration";

	public const string Reason = "reason";

	public const string IsOn = "isOn";

	public const string LoginIsFastPass = "loginIsFastPass";

	public const string IsRegistered = "isRegistered";

	/// <summary>
	/// The value is draining, without the Is prefix.
	/// </summary>
	public const string IsDraining = "draining";

	public const string SpinResult = "spinResult";

	public const string ProductID = "productID";

	public const string Jags = "jags";
}
