/*
 * Dispatches incoming server messages, each a string array whose first element is a command code,
 * to handlers looked up in a static table that the static constructor fills. Each route carries a
 * predicate that decides, at dispatch time, whether to handle the message now or hold it in a
 * shared queue. DequeueMessages later replays held messages in arrival order and keeps any that
 * are still held. A route either passes the raw array to its handler, or builds a typed message
 * object from the array and passes that instead. Some registrations also register their command
 * through NetworkManager.AddRedudantCmdOverride.
 */
using System;
using System.Collections.Generic;

namespace Xt
{
	public static class XtRouter
	{
		/// <summary>
		/// Returning true means the message is held in the queue rather than handled now.
		/// </summary>
		public delegate bool ShouldQueuePredicate();
		/// <summary>
		/// Handler shape for typed routes; it receives the object built from the raw array.
		/// </summary>
		public delegate void XtHandler(IMessage inMsg);
		/// <summary>
		/// Handler shape for untyped routes; it receives the raw array, command code included at
		/// index 0.
		/// </summary>
		public delegate void XtHandlerOld(string[] inData);

		/// <summary>
		/// Each constructor fills only one of handler or handlerMsg. A null msgType is what
		/// OnStringMessage uses to pick the raw handler over the typed one.
		/// </summary>
		private class MessageRouteInfo
		{
			public XtHandlerOld handler;
			public XtHandler handlerMsg;
			public Type msgType;
			public ShouldQueuePredicate shouldQueue;

			/// <summary>
			/// Leaves msgType null, so messages on this route reach the handler as the raw string
			/// array.
			/// </summary>
			public MessageRouteInfo(XtHandlerOld inHandler, ShouldQueuePredicate inShouldQueue)
			{
				handler = inHandler;
				shouldQueue = inShouldQueue;
			}

			// Use this if you are using XtMessage derived conversion classes.
			public MessageRouteInfo(XtHandler inHandler, Type inMsgType, ShouldQueuePredicate inShouldQueue)
			{
				// A non-null msgType sends this route down the typed path, where msgType is the
				// class that gets constructed from the array.
				handlerMsg = inHandler;
				shouldQueue = inShouldQueue;
				msgType = inMsgType;
			}
		}

		/// <summary>
		/// Predicates for the routes; every one except Never starts from the global
		/// CoreLoadingManager.QueueMessages flag.
		/// </summary>
		private static class ShouldQueue
		{
			public static bool Never()
			{
				return false;
			}

			public static bool WhileLoading()
			{
				return CoreLoadingManager.QueueMessages;
			}

			public static bool InMinigameOrLoading()
			{
				// Holds the message when no RoomManager or current level exists yet, so messages
				// arriving before any level is set are held too.
				return WhileLoading()
					|| RoomManager.instance == null
					|| RoomManager.instance.CurrentLevelDef == null
					|| RoomManager.instance.CurrentLevelDef.levelType == ELevelType.MINIGAME;
			}

			public static bool InMenuLoginOrLoading()
			{
				// Same rule as InMinigameOrLoading, except it holds while the current level is the
				// main menu instead of a minigame.
				return WhileLoading()
					|| RoomManager.instance == null
					|| RoomManager.instance.CurrentLevelDef == null
					|| RoomManager.instance.CurrentLevelDef.levelType == ELevelType.MAIN_MENU;
			}

			public static bool WhileLoadingUnlessInMenu()
			{
				// The main menu wins over the loading flag, so these messages run there even while
				// QueueMessages is true. Unlike the two predicates above, a missing room or level
				// does not force a hold; it falls through to the loading flag alone.
				if (RoomManager.instance != null && RoomManager.instance.CurrentLevelDef != null && RoomManager.instance.CurrentLevelDef.levelType == ELevelType.MAIN_MENU)
				{
					return false;
				}
				return WhileLoading();
			}

			public static bool WhileLoadingOrAvatarLoading()
			{
				// && binds tighter than ||, so the message is held while loading, or while a local
				// avatar exists whose mesh is not finished. With no local avatar, only the loading
				// flag counts.
				return WhileLoading() || Avatar_Local.instance != null && !Avatar_Local.instance.Mesh.finishedBuilding;
			}
		}

		/// <summary>
		/// Keyed by command code. Dictionary.Add throws on a duplicate key, so registering a
		/// command twice makes the static constructor fail and leaves the class unusable.
		/// </summary>
		private static Dictionary<string, MessageRouteInfo> _table = new Dictionary<string, MessageRouteInfo>();
		/// <summary>
		/// Held raw arrays, kept in arrival order; DequeueMessages replaces this queue with a new
		/// one after each replay.
		/// </summary>
		private static Queue<string[]> _queuedMessages = new Queue<string[]>();

		/// <summary>
		/// Runs once, before the class is first used, so every route exists before any message can
		/// be dispatched. Overloads without a predicate default to ShouldQueue.WhileLoading.
		/// Overloads without a flag leave the redundancy override unregistered.
		/// </summary>
		static XtRouter()
		{
			// Achievements
			AddRoute<AchievementListMessage>("qli", AchievementHandler.HandleAchievementList);
			AddRoute<AchievementUpdateMessage>("qu", AchievementHandler.HandleAchievementUpdate);
			AddRoute<AchievementCollectMessage>("qc", AchievementHandler.HandleAchievementCollect);

			// Avatars
			AddRoute<AvatarBuyMessage>("ab", AvatarHandler.HandleBuy);
			AddRoute<AvatarCreateMessage>("ac", AvatarHandler.HandleCreate);
			// The trailing true registers "ad" with NetworkManager.AddRedudantCmdOverride using
			// 0f.
			AddRoute<AvatarDataMessage>("ad", AvatarHandler.HandleData, true);
			AddRoute<AvatarFastPassMessage>("afp", AvatarHandler.HandleFastPass);
			AddRoute<AvatarGetMessage>("ag", AvatarHandler.HandleGet, true);
			AddRoute<AvatarKillMessage>("ak", AvatarHandler.HandleKill);
			// Passing the predicate explicitly requires also passing the redundancy flag here,
			// because no overload takes only a predicate.
			AddRoute<AvatarListMessage>("al", AvatarHandler.HandleList, ShouldQueue.WhileLoadingUnlessInMenu, false);
			AddRoute<AvatarMemberPromotionMessage>("amp", AvatarHandler.HandleMemberPromotion);
			AddRoute<AvatarPaintMessage>("ap", AvatarHandler.HandlePaint);
			AddRoute<AvatarRemoveMessage>("ar", AvatarHandler.HandleRemove);
			AddRoute<AvatarRenameMessage>("arn", AvatarHandler.HandleRename);
			AddRoute<AvatarSwitchMessage>("as", AvatarHandler.HandleSwitch);
			AddRoute<AvatarUpdateMessage>("au", AvatarHandler.HandleUpdate, true);
			AddRoute<AvatarPackUpdateMessage>("a#", AvatarHandler.HandlePackUpdate);

			// Buddies
			AddRoute<BuddyListMessage>("bul", BuddyHandler.HandleBuddyList);
			AddRoute<BlockListMessage>("bll", BuddyHandler.HandleBlockList);
			AddRoute<BuddyAddMessage>("ba", BuddyHandler.HandleBuddyAdd);
			AddRoute<BuddyAddRequestMessage>("bar", BuddyHandler.HandleBuddyAddRequest);
			AddRoute<BuddyAddConfirmMessage>("bac", BuddyHandler.HandleBuddyAddConfirm);
			AddRoute<BuddyStatusMessage>("bs", BuddyHandler.HandleBuddyStatus);
			AddRoute<BuddyRemoveMessage>("bd", BuddyHandler.HandleBuddyRemove);
			AddRoute<BuddyRoomMessage>("br", BuddyHandler.HandleBuddyRoom, ShouldQueue.Never, false);
			AddRoute<UserBlockMessage>("bb", BuddyHandler.HandleUserBlock);
			AddRoute<UserUnblockMessage>("bu", BuddyHandler.HandleUserUnblock);
			AddRoute<BuddyRoomJoinMessage>("brj", BuddyHandler.HandleBuddyRoomJoin);
			AddRoute<BuddyPackListMessage>("b#l", BuddyHandler.HandleBuddyPackList);

			// Chat
			AddRoute<ChatMessage>("uc", ChatHandler.HandleChatResponse, ShouldQueue.WhileLoading, false);
			AddRoute<SystemAnnouncementMessage>("ua", ChatHandler.HandleSystemAnnounce);

			// Clothing
			AddRoute<ClothingBuyMessage>("ib", ClothingHandler.HandleClothingBuy);
			AddRoute<ClothingInventoryMessage>("ii", ClothingHandler.HandleInventory, ShouldQueue.WhileLoadingUnlessInMenu, false);
			AddRoute<ClothingChangedListMessage>("ilc", ClothingHandler.HandleClothingChangedList);
			AddRoute<ClothingInUseListMessage>("ilu", ClothingHandler.HandleClothingInUseList);
			AddRoute<ClothingOutfitListMessage>("iol", ClothingHandler.HandleOutfitList, ShouldQueue.WhileLoading, false);
			AddRoute<ClothingRecycleMessage>("ir", ClothingHandler.HandleClothingRecycle);
			AddRoute<ClothingRecycleAllMessage>("ira", ClothingHandler.HandleClothingRecycleAll);
			AddRoute<ClothingUseMessage>("iu", ClothingHandler.HandleClothingUse);
			AddRoute<PetClothingBuyMessage>("ipb", ClothingHandler.HandlePetClothingBuy);
			AddRoute<PetClothingChangedListMessage>("iplc", ClothingHandler.HandlePetClothingChangedList);
			AddRoute<PetClothingInUseListMessage>("iplu", ClothingHandler.HandlePetClothingInUseList);
			AddRoute<PetClothingInventoryMessage>("ipi", ClothingHandler.HandlePetClothingInventory);
			AddRoute<PetClothingRecycleMessage>("ipr", ClothingHandler.HandlePetClothingRecycle);
			AddRoute<PetClothingUseMessage>("ipu", ClothingHandler.HandlePetClothingUse);

			// Accounts
			AddRoute<CreateGuestAccountMessage>("lcg", AccountHandler.HandleCreateGuestAccount, ShouldQueue.Never, false);
			AddRoute<RegisterAccountMessage>("uar", AccountHandler.HandleRegisterAccount, ShouldQueue.Never, false);
			AddRoute<UserNameAvailableMessage>("uua", AccountHandler.HandleUserNameAvailable, ShouldQueue.Never, false);

			// Dens
			AddRoute<DenItemListMessage>("dil", DenHandler.HandleDenItemList);
			AddRoute<DenItemBuyMessage>("dib", DenHandler.HandleDenItemBuy);
			AddRoute<DenItemRecycleMessage>("dir", DenHandler.HandleDenItemRecycle);
			AddRoute<DenItemRecycleAllMessage>("dira", DenHandler.HandleDenItemRecycleAll);
			AddRoute<DenRoomListMessage>("drl", DenHandler.HandleDenRoomList);
			AddRoute<DenRoomBuyMessage>("drb", DenHandler.HandleDenRoomBuy);
			AddRoute<DenRoomRecycleMessage>("drr", DenHandler.HandleDenRoomRecycle);
			AddRoute<DenStateMessage>("ds", DenHandler.HandleDenState);
			AddRoute<DenStateErrorMessage>("dsERR", DenHandler.HandleDenStateError);
			AddRoute<DenLockGetMessage>("dpg", DenHandler.HandleDenLockGet);
			AddRoute<DenPrivacyKickMessage>("dpk", DenHandler.HandleDenPrivacyKick);
			AddRoute<DenRoomCountMessage>("drc", DenHandler.HandleDenRoomCount);
			AddRoute<DenSwitchMessage>("dc", DenHandler.HandleDenSwitch);
			AddRoute<EpicDenListMessage>("dh", DenHandler.HandleEpicDenList);
			AddRoute<DenAudioListMessage>("dml", DenHandler.HandleDenAudioList);
			AddRoute<DenAudioBuyMessage>("dmb", DenHandler.HandleDenAudioBuy);
			AddRoute<DenAudioRecycleMessage>("dmr", DenHandler.HandleDenAudioRecycle);
			AddRoute<DenAudioSwitchMessage>("dms", DenHandler.HandleDenAudioSwitch);
			AddRoute<DenHotspotItemListMessage>("dol", DenHandler.HandleHotspotItemList);
			AddRoute<DenHotspotStateMessage>("dos", DenHandler.HandleHotspotStates);
			AddRoute<DenHotspotItemBuyMessage>("dob", DenHandler.HandleHotspotItemBuy);
			AddRoute<DenHotspotItemRecycleMessage>("dor", DenHandler.HandleHotspotItemRecycle);
			AddRoute<DenPetPerchStatesMessage>("ddp", DenHandler.HandleDenPetPerchState, ShouldQueue.WhileLoadingOrAvatarLoading, false);
			AddRoute<DenAssignedPetsMessage>("dda", DenHandler.HandleDenAssignedPets);

			// Facilitator
			AddRoute<FacilitatorChangeLanguageMessage>("fl", FacilitatorHandler.HandleChangeLanguage, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorConnectionCheckMessage>("fcc", FacilitatorHandler.HandleConnectionCheck, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorCurrencyUpdateMessage>("cu", FacilitatorHandler.HandleCurrencyUpdate, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorDisciplineMessage>("fd", FacilitatorHandler.HandleDisciplined, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorInventorySizeIncreaseMessage>("isi", FacilitatorHandler.HandleInventorySizeIncrease, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorJamaaTimeMessage>("fjt", FacilitatorHandler.HandleJamaaTime, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorKickMessage>("fk", FacilitatorHandler.HandleKick, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorSuspendMessage>("fs", FacilitatorHandler.HandleSuspend, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorVersionMessage>("udv", FacilitatorHandler.HandleVersion, ShouldQueue.InMenuLoginOrLoading, false);
			AddRoute<FacilitatorWarningMessage>("fw", FacilitatorHandler.HandleWarning, ShouldQueue.InMenuLoginOrLoading, false);

			// Gifts
			AddRoute<GiftListMessage>("gl", GiftHandler.HandleList);
			// Different commands may share one message class and still reach separate handlers;
			// "gl" and "gp" both build GiftListMessage.
			AddRoute<GiftListMessage>("gp", GiftHandler.HandlePush);
			AddRoute<GiftRedeemMessage>("gr", GiftHandler.HandleRedeem, true);
			AddRoute<GiftCodeRedemptionMessage>("gc", GiftHandler.HandleCodeRedemption);
			AddRoute<DailyGiftMessage>("gd", GiftHandler.HandleDailyGift);
			// Registered without a type argument, so the handler receives the raw string array.
			AddRoute("gs", GiftHandler.HandleDailySpin);

			// In-app purchases
			AddRoute<IAPVerificationMessage>("yiv", IAPHandler.HandleVerification, true);
			AddRoute<IAPAvailableListMessage>("yil", IAPHandler.HandleAvailableIAPs, true);

			// Jags
			AddRoute<JagListXtMessage>("el", JagHandler.HandleJagList, ShouldQueue.WhileLoading, false);
			AddRoute<JagReadXtMessage>("er", JagHandler.HandleJagRead, ShouldQueue.WhileLoading, false);
			AddRoute<JagDeleteXtMessage>("ed", JagHandler.HandleJagDelete, ShouldQueue.WhileLoading, false);
			AddRoute<JagPushXtMessage>("ep", JagHandler.HandleJagPush, ShouldQueue.WhileLoading, false);
			AddRoute<JagUpdateXtMessage>("eu", JagHandler.HandleJagUpdate, ShouldQueue.WhileLoading, false);

			// Lobbies
			AddRoute<LobbyJoinMessage>("lj", LobbyHandler.HandleLobbyJoinMessage);
			AddRoute<LobbyLeaveMessage>("ll", LobbyHandler.HandleLobbyLeaveMessage);
			AddRoute<LobbyUpdateMessage>("lu", LobbyHandler.HandleLobbyUpdateMessage);
			AddRoute<LobbyCountdownMessage>("lcd", LobbyHandler.HandleLobbyCountdownMessage);
			AddRoute<LobbyAbortMessage>("la", LobbyHandler.HandleLobbyAbortMessage);

			// Minigames
			AddRoute("mj", MinigameHandler.HandleJoin, ShouldQueue.Never, false);
			AddRoute("ms", MinigameHandler.HandleStart);
			AddRoute("ml", MinigameHandler.HandleLeave);
			AddRoute("mm", MinigameHandler.HandleMMMessage, true);
			AddRoute("mp", MinigameHandler.HandlePvP);
			AddRoute("mg", MinigameHandler.HandleGems);
			AddRoute("mpc", MinigameHandler.HandlePayment);

			// Node hopping
			AddRoute("ndg", NodeHopHandler.HandleNodeHopDrainGo);

			// Packs
			AddRoute<PackCreateMessage>("#pc", PackHandler.HandlePackCreate);
			AddRoute<PackCrestChangeMessage>("#pcc", PackHandler.HandlePackCrestChange);
			AddRoute<PackNameCheckMessage>("#pcn", PackHandler.HandlePackNameCheck);
			AddRoute<PackCrestCheckMessage>("#pcv", PackHandler.HandlePackCrestCheck);
			AddRoute<PackGetMessage>("#pg", PackHandler.HandlePackGet, true);
			AddRoute<PackJoinMessage>("#pj", PackHandler.HandlePackJoin);
			AddRoute<PackLootAvailableMessage>("#pla", PackHandler.HandlePackLootAvailable);
			AddRoute<PackMembersMessage>("#pm", PackHandler.HandlePackMembers);
			AddRoute<PackMemberStatusMessage>("#pms", PackHandler.HandlePackMemberStatus);
			AddRoute<PackPointUpdateMessage>("#pp", PackHandler.HandlePackPointUpdate);
			AddRoute<LevelUpdateMessage>("#lu", PackHandler.HandleLevelUpdate);
			AddRoute<PackSearchMessage>("#ps", PackHandler.HandlePackSearch);
			AddRoute<PackFeedListMessage>("#fl", PackHandler.HandlePackFeedList);
			AddRoute<PackFeedInfoMessage>("#fi", PackHandler.HandlePackFeedInfo);
			AddRoute<PackInviteListMessage>("#il", PackHandler.HandleInviteList);
			AddRoute<PackInviteInfoMessage>("#ii", PackHandler.HandleInviteInfo);
			// "#ii", "#ia" and "#ir" all build PackInviteInfoMessage; only the last two also
			// register a redundancy override.
			AddRoute<PackInviteInfoMessage>("#ia", PackHandler.HandleInviteAccept, true);
			AddRoute<PackInviteInfoMessage>("#ir", PackHandler.HandleInviteReject, true);
			AddRoute<PackRenameFailMessage>("#pr", PackHandler.HandlePackRename);
			AddRoute<PackStatusBuyMessage>("#sb", PackHandler.HandlePackStatusBuy);
			AddRoute<PackGemTreeMessage>("#pgt", PackHandler.HandlePackGemTree);
			// These three command codes get no route in this table; only the override is
			// registered, with the values shown.
			NetworkManager.AddRedudantCmdOverride("#rd", 0f);
			NetworkManager.AddRedudantCmdOverride("#id", 0f);
			NetworkManager.AddRedudantCmdOverride("#cc", 1f);

			// Pets
			AddRoute<PetBuyMessage>("pb", PetHandler.HandlePetBuy);
			AddRoute<PetRecycleMessage>("pr", PetHandler.HandlePetRecycle);
			AddRoute<PetSwitchMessage>("ps", PetHandler.HandlePetSwitch);
			AddRoute<PetListMessage>("pl", PetHandler.HandlePetList, ShouldQueue.Never, false);
			AddRoute<PetRenameMessage>("prn", PetHandler.HandlePetRename, ShouldQueue.Never, false);

			// Rooms
			AddRoute<RoomJoinMessage>("rj", RoomHandler.HandleJoinRoom, ShouldQueue.WhileLoadingUnlessInMenu, false);
			AddRoute<RoomJoinTutorialMessage>("rjt", RoomHandler.HandleRoomJoinTutorial, ShouldQueue.WhileLoadingUnlessInMenu, false);

			// Shop
			AddRoute<CurrencyExchangeMessage>("$cx", ShopHandler.HandleCurrencyExchange);
			AddRoute<BundleBuyMessage>("$bb", ShopHandler.HandleBundleBuy);
			AddRoute<InventorySizeMessage>("$is", ShopHandler.HandleInventorySizeUpdate);

			// Trading
			AddRoute("tl", TradeHandler.HandleList);
			AddRoute("tr", TradeHandler.HandleTradeRequest);
			AddRoute("tra", TradeHandler.HandleTrandeRequestAccept);
			AddRoute("trf", TradeHandler.HandleTradeRequestFail);
			AddRoute("tc", TradeHandler.HandleTradeComplete);

			// Treasure hunts
			AddRoute("jl", TreasureHuntHandler.HandleList, ShouldQueue.Never, false);
			AddRoute("js", TreasureHuntHandler.HandleStart);
			AddRoute("jc", TreasureHuntHandler.HandleCancel);
			AddRoute("jf", TreasureHuntHandler.HandleFinish);
			AddRoute("jerr", TreasureHuntHandler.HandleError);

			// User variables
			AddRoute("zg", UserVarHandler.HandleGet, ShouldQueue.Never, false);
			// The only untyped route here that also registers a redundancy override, and it is
			// never held.
			AddRoute("zs", UserVarHandler.HandleSet, ShouldQueue.Never, true);
			AddRoute("za", UserVarHandler.HandleAchievements, ShouldQueue.Never, false);
			NetworkManager.AddRedudantCmdOverride("ior", 0f);
		}

		// ShouldQueuePredicate will be ShouldQueue.WhileLoading() by default and
		// inAllowRedundantMessages is false by default as well
		private static void AddRoute(string inCmd, XtHandlerOld inHandler)
		{
			// The untyped overloads funnel into the four-argument AddRoute, which does the
			// registration.
			AddRoute(inCmd, inHandler, ShouldQueue.WhileLoading, false);
		}

		private static void AddRoute(string inCmd, XtHandlerOld inHandler, bool inAllowRedundantMessages)
		{
			AddRoute(inCmd, inHandler, ShouldQueue.WhileLoading, inAllowRedundantMessages);
		}

		private static void AddRoute(string inCmd, XtHandlerOld inHandler, ShouldQueuePredicate inShouldQueue, bool inAllowRedundantMessages = false)
		{
			// Throws ArgumentException if inCmd is already in the table.
			_table.Add(inCmd, new MessageRouteInfo(inHandler, inShouldQueue));
			if (inAllowRedundantMessages)
			{
				// The override value is always 0f here, matching the flag-based registrations made
				// in the static constructor.
				NetworkManager.AddRedudantCmdOverride(inCmd, 0f);
			}
		}

		private static void AddRoute<T>(string inCmd, Action<T> inHandler) where T : XtMessage
		{
			AddRoute(inCmd, inHandler, ShouldQueue.WhileLoading, false);
		}

		private static void AddRoute<T>(string inCmd, Action<T> inHandler, bool inAllowRedundantMessages) where T : XtMessage
		{
			AddRoute(inCmd, inHandler, ShouldQueue.WhileLoading, inAllowRedundantMessages);
		}

		private static void AddRoute<T>(string inCmd, Action<T> inHandler, ShouldQueuePredicate inShouldQueue, bool inAllowRedundantMessages = false) where T : XtMessage
		{
			// The typed handler is wrapped in a closure that casts with as, so an object of
			// another type would reach the handler as null rather than throw. typeof(T) is stored
			// so OnStringMessage knows which class to construct. T needs a public constructor
			// taking a string array; otherwise Activator.CreateInstance fails when a message
			// arrives, not when the route is registered.
			_table.Add(inCmd, new MessageRouteInfo((IMessage o) => { inHandler.Invoke(o as T); }, typeof(T), inShouldQueue));
			if (inAllowRedundantMessages)
			{
				NetworkManager.AddRedudantCmdOverride(inCmd, 0f);
			}
		}

		/// <summary>
		/// Entry point for newly received messages; anything held goes into the shared
		/// _queuedMessages queue.
		/// </summary>
		public static void OnStringMessage(string[] inData)
		{
			OnStringMessage(inData, _queuedMessages);
		}

		private static void OnStringMessage(string[] inData, Queue<string[]> queue)
		{
			// A null or empty array throws here, before any lookup.
			string cmd = inData[0];
			MessageRouteInfo route;
			// Commands with no route are dropped silently, without being queued or reported.
			if (_table.TryGetValue(cmd, out route))
			{
				// The predicate is evaluated on arrival and again on every replay, so the same
				// message can be held more than once.
				if (route.shouldQueue())
				{
					// The queue is a parameter so DequeueMessages can collect re-held messages in
					// a fresh queue instead of the one it is draining.
					queue.Enqueue(inData);
				}
				else if (route.msgType == null)
				{
					route.handler(inData);
				}
				else
				{
					// The array is passed as the only constructor argument. For example, a "qu"
					// array builds an AchievementUpdateMessage, which the closure from AddRoute
					// then hands to AchievementHandler.HandleAchievementUpdate.
					route.handlerMsg.Invoke((XtMessage)Activator.CreateInstance(route.msgType, new object[] { inData }));
				}
			}
		}

		/// <summary>
		/// Drops the held messages (of a session that has ended).
		/// </summary>
		public static void ClearQueuedMessages()
		{
			_queuedMessages.Clear();
		}

		/// <summary>
		/// Replays held messages through the same routing, so each one is handled, held again, or
		/// dropped if its route is gone. Re-held messages go into a new queue, because putting them
		/// back into the queue being drained would loop forever while their predicate stays true.
		/// For example, if A, B and C are held and only B's predicate is still true, A and C are
		/// handled and the new queue holds just B.
		/// </summary>
		public static void DequeueMessages()
		{
			Queue<string[]> queue = new Queue<string[]>();
			// Count is checked on each pass, so messages that handlers push into _queuedMessages
			// through the public OnStringMessage during the replay are also drained in this loop.
			while (_queuedMessages.Count > 0)
			{
				string[] inData = _queuedMessages.Dequeue();
				OnStringMessage(inData, queue);
			}

			// The old queue is empty at this point, so replacing it loses nothing, and the held
			// messages keep their original order.
			_queuedMessages = queue;
		}
	}
}
