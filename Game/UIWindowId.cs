/*
 * Maps readable names to window id strings. Most values use UI_Window_ for windows and UI_Popup_
 * for popups, but some use other prefixes or casing, so copy the exact text when referencing one.
 * Every member is a const, so its value is compiled into each caller; callers in other assemblies
 * keep the old value until they are rebuilt. Two pairs of members share one value each.
 */
using System.Collections.Generic;

/// <summary>
/// Unique identifiers for each UIWindow for use with the UIManager.
/// </summary>
/// <remarks>
/// Please add windows in alphabetical order.
/// </remarks>
public static class UIWindowId
{
    // List of reusable Prefab UI windows.
    public const string OK                              = "UI_Popup_OK";
    /// <summary>
    /// Shares the UI_Popup_ prefix with OK, YesNo and YesNoLarge; only the suffix tells these four
    /// apart.
    /// </summary>
    public const string Message                         = "UI_Popup_Message";
    public const string YesNo                           = "UI_Popup_YesNo";
    /// <summary>
    /// A separate id from YesNo; the value differs only by the added _Large suffix.
    /// </summary>
    public const string YesNoLarge                      = "UI_Popup_YesNo_Large";
	public const string SendAnim						= "UI_Popup_SendAnim";
    /// <summary>
    /// The value orders the words BuddyRequestAccepted, the reverse of the member name.
    /// </summary>
    public const string AcceptedBuddyRequest            = "UI_Popup_BuddyRequestAccepted";
    public const string GameInvite                      = "UI_Popup_GameInvite";
	/// <summary>
	/// One Need popup each for sapphires, gems, tickets and a pet, each with its own id.
	/// </summary>
	public const string NeedSapphires					= "UI_Popup_NeedSapphires";
	public const string NeedGems						= "UI_Popup_NeedGems";
	public const string NeedTickets						= "UI_Popup_NeedTickets";
    public const string NeedPet                         = "UI_Popup_NeedPet";

    // Pack UI
    public const string PackAllegiance                  = "UI_Window_PackAllegiance";
    /// <summary>
    /// Differs from Pack_CrestCreator further down, whose value has an underscore after Pack, so
    /// the two are separate ids.
    /// </summary>
    public const string PackCrest                       = "UI_Window_PackCrest";
    public const string PackName                        = "UI_Window_PackName";
    public const string PackSearch                      = "UI_Window_PackSearch";
    /// <summary>
    /// The plural Packs and the singular PackInfo, PackName and similar members are all distinct
    /// ids.
    /// </summary>
    public const string Packs                           = "UI_Window_Packs";
    public const string PackInfo                        = "UI_Window_PackInfo";
    public const string PackInviteBuddies               = "UI_Window_PackInviteBuddies";
    public const string PackCertificate                 = "UI_Window_PackCertificate";

    //Login windows
    public const string EquippedItems                   = "UI_Window_EquippedItems";
    /// <summary>
    /// The value ends in the lowercase word screen, unlike the capitalized words elsewhere, so copy
    /// its exact casing.
    /// </summary>
    public const string Fade                            = "UI_Window_Fade_screen";
    /// <summary>
    /// The value is UI_Login, with no Window or Popup part; Login further down is a different id.
    /// </summary>
    public const string MenuLogin                       = "UI_Login";
	public const string CreateUsername					= "UI_Window_CreateUsername";
    /// <summary>
    /// Has the same value as ParentEmail further down, so both names give one id.
    /// </summary>
    public const string ParentsEmail                    = "UI_Window_ParentEmail";
    public const string PostPVP                         = "UI_Popup_PostPVP";
    public const string CodeRedemptionMoreGifts         = "UI_Popup_CodeRedemptionMoreGifts";
    public const string InputBlocker                    = "UI_Window_InputBlocker";
    public const string JamaaJournal                    = "UI_Window_JamaaJournal";
    public const string OfflineMode                     = "UI_Window_OfflineMode";
    public const string AccountList                     = "UI_Window_AccountList";
    public const string AvatarCreate                    = "UI_Window_AvatarCreate";
    /// <summary>
    /// A distinct id from AvatarCreate; its value only appends a suffix to AvatarCreate's.
    /// </summary>
    public const string AvatarCreateAnimalJam           = "UI_Window_AvatarCreate_AnimalJam";
    public const string AvatarSwitch                    = "UI_Window_AvatarSwitch";
    /// <summary>
    /// The value is Window_Flash, without the UI_ prefix and without the Cam of the member name.
    /// </summary>
    public const string CamFlash                        = "Window_Flash";
    public const string AvatarCustomize                 = "UI_Window_AvatarCustomize";
    /// <summary>
    /// Has the same value as AvatarNameCreator, so the two names are interchangeable ids.
    /// </summary>
    public const string CreateName                      = "UI_Window_CreateAName";
    /// <summary>
    /// This value and the next two start with a lowercase window_ rather than UI_Window_.
    /// </summary>
    public const string AvatarCustomize_Customize       = "window_avatar_customize";
    public const string AvatarCustomize_Accessories     = "window_avatar_accessories";
    /// <summary>
    /// The member is named WindowSortMenu, but its value names sort_clothing.
    /// </summary>
    public const string WindowSortMenu                  = "window_sort_clothing";
	/// <summary>
	/// Gives the same UI_Window_CreateAName value as CreateName above.
	/// </summary>
	public const string AvatarNameCreator				= "UI_Window_CreateAName";
	/// <summary>
	/// The value says RecycleItem, longer than the member name Recycle.
	/// </summary>
	public const string Recycle							= "UI_Window_RecycleItem";
	/// <summary>
	/// The value is a popup, UI_Popup_ConfirmBuddy, with the words reversed from the member name.
	/// </summary>
	public const string BuddyConfirm					= "UI_Popup_ConfirmBuddy";
	public const string BuddyCard						= "UI_Window_BuddyCard";
	/// <summary>
	/// The value is UI_Window_Search_User and does not contain the word Buddy.
	/// </summary>
	public const string BuddySearch						= "UI_Window_Search_User";
	public const string BuddySelect						= "UI_Window_BuddySelect";
	public const string BuddyList						= "UI_Window_BuddyList";
	/// <summary>
	/// BuddyReport maps to the generic UI_Window_Report; the reason picker on the next line uses a
	/// lowercase window_ id.
	/// </summary>
	public const string BuddyReport						= "UI_Window_Report";
    public const string BuddyReportReason               = "window_selectReportReason";
	public const string PhotoAlbum						= "UI_Window_PhotoAlbum";
	/// <summary>
	/// Has a lowercase window_ prefix and is separate from JamCam further down, whose value is
	/// UI_Window_JamCam.
	/// </summary>
	public const string JamCamMenu 						= "window_JamCam_Menu";
	public const string PhotoConfirm					= "UI_Window_Confirm_Photo";
	public const string PhotoFocus						= "UI_Window_PhotoFocus";
	/// <summary>
	/// The compose and inbox values use the word Mail, not Jag.
	/// </summary>
	public const string JagCompose						= "UI_Window_Mail_Compose";
	public const string JagInbox						= "UI_Window_Mail";
	public const string Chat							= "UI_Window_Chat";
	public const string BubbleChat						= "UI_Window_BubbleChat";
    /// <summary>
    /// The value is Window_NameBadge, without the UI_ prefix.
    /// </summary>
    public const string NameBadgeSelect                 = "Window_NameBadge";
	public const string Emotes							= "UI_Window_Emotes";
	public const string Actions							= "UI_Window_Actions";
    public const string RepostChat                      = "UI_Window_RepostChat";
	/// <summary>
	/// Store maps to UI_Window_Shop, while StoreItem is a popup rather than a window.
	/// </summary>
	public const string Store							= "UI_Window_Shop";
	public const string StoreItem						= "UI_Popup_StoreItem";
	public const string FittingRoom						= "UI_Window_FittingRoom";
    public const string JourneybookWindow               = "UI_Window_Journeybook";
    public const string JourneybookFactWindow           = "UI_Window_JourneybookFact";
    public const string Facts                           = "UI_Window_Facts";
	public const string ProtectiveChat					= "UI_Window_ProtectiveChat";
	/// <summary>
	/// Same value as ParentsEmail above.
	/// </summary>
	public const string ParentEmail						= "UI_Window_ParentEmail";
	/// <summary>
	/// The trade ids share the UI_Window_Trade prefix, including AvatarCustomizeTradeList despite
	/// its name; only TradeSuccess is a UI_Popup_Trade_ id.
	/// </summary>
	public const string Trade							= "UI_Window_Trade";
	public const string TradeAdd						= "UI_Window_Trade_Add";
	public const string TradeRequest					= "UI_Window_Trade_Request";
	public const string TradeRequested					= "UI_Window_Trade_Requested";
	public const string TradeHost						= "UI_Window_Trade_Host";
	public const string AvatarCustomizeTradeList		= "UI_Window_Trade_List";
	public const string TradeSuccess					= "UI_Popup_Trade_Success";
	public const string TradeConfirm					= "UI_Window_Trade_Confirm";
	public const string TradeWarning					= "UI_Window_Trade_Warning";
	/// <summary>
	/// The member is the singular Video, while its value is the plural Videos.
	/// </summary>
	public const string Video							= "UI_Window_Videos";
    public const string DenCustomize					= "UI_Window_DenCustomize";
	public const string DenSelection					= "UI_Window_DenSelection";
	/// <summary>
	/// LockDen and UnlockDen are two separate ids.
	/// </summary>
	public const string LockDen							= "UI_Window_LockDen";
	public const string UnlockDen						= "UI_Window_UnlockDen";
	public const string DenMusic						= "UI_Window_DenMusic";
	public const string DenPets							= "UI_Window_DenPets";
	public const string Settings						= "UI_Window_Settings";
	/// <summary>
	/// There are five TreasureHunt ids; only TreasureHuntStart puts an underscore before its last
	/// word.
	/// </summary>
	public const string TreasureHuntList				= "UI_Window_TreasureHuntList";			
	public const string TreasureHuntMap					= "UI_Window_TreasureHuntMap";			
	public const string TreasureHuntCreate				= "UI_Window_TreasureHuntCreate";	
	public const string TreasureHuntRequiredAvatar		= "UI_Window_TreasureHuntRequiredAvatar";
	public const string TreasureHuntStart				= "UI_Window_TreasureHunt_Start";
	public const string Downloader						= "UI_Window_Downloader";
	/// <summary>
	/// The value is UI_Window_Account_Login, distinct from MenuLogin's UI_Login.
	/// </summary>
	public const string Login							= "UI_Window_Account_Login";
	public const string AccountRegister					= "UI_Window_Account_Register";
	public const string AccountRegisterReward			= "UI_Window_Account_Register_Reward";
	/// <summary>
	/// Map3D and Map are different ids; the value keeps the 3D suffix.
	/// </summary>
	public const string Map3D							= "UI_Window_Map3D";
	public const string Map								= "UI_Window_Map";
    public const string Feedback                        = "UI_Window_Feedback";
	public const string Help							= "UI_Window_Help";
	/// <summary>
	/// The value is UI_HUD, with no Window or Popup part.
	/// </summary>
	public const string HUD								= "UI_HUD";
	/// <summary>
	/// Currency is a popup, while CurrencyExchange on the next line is a window.
	/// </summary>
	public const string Currency						= "UI_Popup_Currency";
    public const string CurrencyExchange                = "UI_Window_CurrencyExchange";
	public const string ItemEditor						= "UI_Window_ItemEditor";
	public const string Fabrika							= "UI_Window_FabrikaLogin";
	public const string WaitingForPlayer				= "UI_Window_WaitingForPlayer";
	public const string ActivitiesMenu					= "UI_Window_ActivitiesMenu";
	public const string Parties							= "UI_Window_Parties";
	/// <summary>
	/// ZendeskHelp_Contact adds a _Contact suffix to ZendeskHelp's value.
	/// </summary>
	public const string ZendeskHelp						= "UI_Window_ZendeskHelp";
	public const string ZendeskHelp_Contact				= "UI_Window_ZendeskHelp_Contact";
	public const string ForgotPassword					= "UI_Window_ForgotPassword";
	/// <summary>
	/// The only tutorial id here that is a popup; the hideout, den, aquarium and carnival tutorials
	/// are windows.
	/// </summary>
	public const string PopupTutorial					= "UI_Popup_Tutorial";
    public const string Gift                            = "UI_Popup_Gift";
    public const string CurrencyGift                    = "UI_Popup_CurrencyGift";
    public const string MaintenanceMode                 = "UI_Popup_MaintenanceMode";
	/// <summary>
	/// The hideout, den and aquarium tutorial ids are all UI_Window_ values.
	/// </summary>
	public const string HideoutTutorial						= "UI_Window_HideoutTutorial";
    public const string DenTutorial                             = "UI_Window_DenTutorial";
    public const string DenTutorialAquarium                     = "UI_Window_DenTutorialAquarium";
	/// <summary>
	/// Three Parent ids, for challenge, required and permission, each with its own window value.
	/// </summary>
	public const string ParentChallenge					= "UI_Window_ParentChallenge";
	public const string ParentRequired					= "UI_Window_ParentRequired";
	public const string ParentPermission				= "UI_Window_ParentPermission";
	public const string Upsell							= "UI_Window_Upsell";
	public const string MiniGameSplash					= "UI_Window_MiniGameSplash";
	public const string Games							= "UI_Window_Games";
	/// <summary>
	/// Games and PVPGames are separate ids.
	/// </summary>
	public const string PVPGames						= "UI_Window_PVPGames";
    public const string SpinWheel                       = "UI_Window_SpinWheel";
	public const string LoreIntro						= "UI_Popup_Lore_Introduction";
    public const string IAP								= "UI_Window_IAP"; // prefab name
	public const string IAPDetails						= "UI_Window_IAP_Details"; // prefab name
	public const string Subscription					= "UI_Window_Subscription"; // prefab name
	public const string SubscriptionDetails				= "UI_Window_Subscription_Details"; // prefab name
	/// <summary>
	/// The member is the plural EBooks, while its value is the singular EBook.
	/// </summary>
	public const string EBooks							= "UI_Window_EBook";
    public const string Startup                         = "UI_Window_Startup";
	public const string AchievementNotication			= "UI_Popup_Achievement_Notification";
	public const string RequiredAvatarPopup				= "UI_Popup_RequiredAvatar";
	public const string EpicDens						= "UI_Popup_EpicDens";
	public const string DailyGifts						= "UI_Window_DailyGifts";
	public const string ItemViewer						= "UI_Popup_ItemViewer";
	public const string IAPNotification					= "UI_Popup_IAPNotification";
	/// <summary>
	/// WhatNext_Store extends WhatNext's value with _Store.
	/// </summary>
	public const string WhatNext							= "UI_Popup_WhatNext";
	public const string WhatNext_Store					= "UI_Popup_WhatNext_Store";
	public const string Particles						= "UI_Popup_Particles";
	public const string RatePlayWild					= "UI_Popup_RatePlayWild";
	public const string RegisterForNotifications		= "UI_Popup_RegisterForNotifications";
	/// <summary>
	/// PetShop_CreateName and PetShop_Customize extend PetShop's value with a suffix, while
	/// PetAdoption is a popup.
	/// </summary>
	public const string PetShop							= "UI_Window_PetShop";
	public const string PetShop_CreateName				= "UI_Window_PetShop_CreateName";
	public const string PetShop_Customize				= "UI_Window_PetShop_Customize";
	public const string PetAdoption						= "UI_Popup_PetAdoption";
    public const string CodeRedemption                  = "UI_Window_CodeRedemption";
	public const string InventoryFull						= "UI_Popup_InventoryFull";
	public const string SapphireShopInfo					= "UI_Popup_SapphireShopInfo";
	public const string Advert								= "UI_Popup_Advert";
    public const string HotspotMode                         = "UI_Window_HotspotMode";
	/// <summary>
	/// The JamCam window, distinct from JamCamMenu's lowercase window_ value.
	/// </summary>
	public const string JamCam									= "UI_Window_JamCam";
	public const string BirthdayPopup							= "UI_Popup_Birthday";
	public const string Tutorial_Carnival = "UI_Window_Tutorial_Carnival";
	public const string Bundles							= "UI_Window_Bundles";
    public const string OnlyOnAJ                        = "UI_Popup_OnlyOnAJ";
	public const string Portal							= "UI_Window_Portal";
	/// <summary>
	/// Four popups share the UI_Popup_Member_ prefix: New, Expiring, Expired and MoreInfo.
	/// </summary>
	public const string Member_New						= "UI_Popup_Member_New";
	public const string Member_Expiring					= "UI_Popup_Member_Expiring";
	public const string Member_Expired					= "UI_Popup_Member_Expired";
	public const string Member_MoreInfo					= "UI_Popup_Member_MoreInfo";
	public const string TravelingSalesman			= "UI_Popup_TravelingSalesman";
    public const string Outfits                     			  = "UI_Window_Outfits";
	/// <summary>
	/// The value has an underscore after Pack, so it differs from PackCrest's UI_Window_PackCrest.
	/// </summary>
	public const string Pack_CrestCreator						= "UI_Window_Pack_CrestCreator";
	/// <summary>
	/// PackUpsell is a popup, distinct from the Upsell window id.
	/// </summary>
	public const string PackUpsell					= "UI_Popup_PackUpsell";
	public const string AJAR				= "UI_Window_AJAR";
	public const string XPNotify			= "UI_Popup_XPNotify";
	/// <summary>
	/// A popup id, whereas Subscription and SubscriptionDetails are windows.
	/// </summary>
	public const string PopupReoccurringSubscription = "UI_Popup_ReoccurringSubscription";
}
