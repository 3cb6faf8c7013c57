/*
 * Drives the player's own avatar. It publishes itself through the static instance and subscribes
 * to server messages keyed by its own user id. It turns taps, drags, teleports, actions, chat and
 * emotes into outgoing messages through AvatarXtHandler and ChatXtHandler, alongside the
 * base-class display. Navigation and actions check _resetMusicOnFinishAction, stop the worn suit's
 * audio and clear the flag. Persistent emotes get one static expiry timer that runs on Core,
 * outside this object's coroutines.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Avatar_Local : AvatarBase
{
    /// <summary>
    /// Access to our current Avatar, once we access this class we are playing in a world
    /// </summary>
    public static Avatar_Local instance;

    /// <summary>
    /// Recent actions in order of use. AddActionToHistory resets the list after a 7-second gap and
    /// holds it to at most 10 entries.
    /// </summary>
    private List<AvatarActionDef> _actionHistory = new List<AvatarActionDef>();
    /// <summary>
    /// Cached in MStart so MOnDestroy removes the listeners with the same key, even if Info changes
    /// in between.
    /// </summary>
    private int _cachedSFSUserId = 0;
    private float _lastActionTime;
    /// <summary>
    /// Static, so one expiry timer is shared by every Avatar_Local. Each new persistent emote stops
    /// the previous timer.
    /// </summary>
    private static Coroutine _persistentEmoteTimer = null;

    /// <summary>
    /// Invoked at the end of Emote with the emote just sent; null means no subscriber.
    /// </summary>
    public Action<AvatarEmoteDef> OnEmote;
    public static Color persistentDirtTargetColor;
    public static float persistentDirtAccel;
    public static float persistentDirtCurrentLerp;

    public bool InvisibleMode { get { return false; } }
    public bool InMinigame { get { return false; } }
    public AvatarInfo Info { get { return info as AvatarInfo; } }

    public override void MStart()
    {
        base.MStart();

        // MOnEnable also sets this. MOnDisable and MOnDestroy clear it, so instance is null while
        // the local avatar is disabled.
        instance = this;

        _cachedSFSUserId = Info.userInfo.sfsUserId;

        // Each keyed listener receives only messages for this user id. The two inventory listeners
        // are added without a key.
        CoreMessageManager.AddListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<PetSwitchMessage>("Network.ps", OnPetSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ClothingInventoryMessage>("Network.ii", OnInventory);
        CoreMessageManager.AddListener<AvatarDataMessage>("Network.ad", OnAvatarData, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ClothingChangedListMessage>("Network.ilc", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ClothingInUseListMessage>("Network.ilu", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ChatHostPvpMessage>("Network.ucpvp", OnHostPVP, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<ChatEmoteMessage>("Network.AvatarShowEmote", OnShowEmote, _cachedSFSUserId.ToString());

        CoreMessageManager.AddListener<PetClothingChangedListMessage>("Network.iplc", OnPetClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<PetClothingInUseListMessage>("Network.iplu", OnPetClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.AddListener<PetClothingInventoryMessage>("Network.ipi", OnPetInventory);
        SingletonManagerBase<AvatarManager>.instance.RegisterAvatar(this);
        // Started on this object, so it stops if the avatar is destroyed or deactivated during the
        // 0.5-second wait.
        StartCoroutine(ShowPendingPersistentEmote());
    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        instance = this;
    }

    public override void MOnDisable()
    {
        base.MOnDisable();

        instance = null;
    }

    /// <summary>
    /// Empty override, so the base Reset does not run for the local avatar.
    /// </summary>
    protected override void Reset() { }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        instance = null;

        CoreMessageManager.RemoveListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<PetSwitchMessage>("Network.ps", OnPetSwitch, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ClothingInventoryMessage>("Network.ii", OnInventory);
        CoreMessageManager.RemoveListener<AvatarDataMessage>("Network.ad", OnAvatarData, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ClothingChangedListMessage>("Network.ilc", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ClothingInUseListMessage>("Network.ilu", OnClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ChatHostPvpMessage>("Network.ucpvp", OnHostPVP, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<ChatEmoteMessage>("Network.AvatarShowEmote", OnShowEmote, _cachedSFSUserId.ToString());

        CoreMessageManager.RemoveListener<PetClothingChangedListMessage>("Network.iplc", OnPetClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<PetClothingInUseListMessage>("Network.iplu", OnPetClothingChangedList, _cachedSFSUserId.ToString());
        CoreMessageManager.RemoveListener<PetClothingInventoryMessage>("Network.ipi", OnPetInventory);
        SingletonManagerBase<AvatarManager>.instance.UnregisterAvatar(this);
    }

    public static void DestroyInstance()
    {
        // Unity's bool conversion is also false for an already destroyed object.
        if (instance)
        {
            Destroy(instance.gameObject);
            // Cleared at once because Destroy only takes effect at the end of the frame.
            instance = null;
        }
    }

    private void OnInventory(ClothingInventoryMessage inMessage)
    {
        UpdateAccessoriesFromInfo();
    }

    private void OnPetInventory(PetClothingInventoryMessage inMessage)
    {
        ActivePet.UpdateAccessoriesFromInfo();
    }

    private void OnAvatarChanged(Message inMessage)
    {
        Mesh.UpdateBodyColors();
        // The texture and eye loads run as coroutines on GCR and may finish after this method
        // returns.
        GCR.instance.StartCoroutine(Mesh.LoadAndApplyBodyPatternTexture(AssetQualityLevel.Low));
        GCR.instance.StartCoroutine(Mesh.LoadAndApplyEye());
        Mesh.UpdateAttachedAccessoriesForCurrentMesh();

        // Persists the updated avatar info through AccountListManager for the owning user.
        SingletonManagerBase<AccountListManager>.instance.SaveAvatarInfo(avatarInfo.userInfo);
    }

    public void NavigatePlayerOnWorldTap(Vector2 inTouchPos)
    {
        // The first tap after the flag is set stops the suit audio before navigating. The flag is
        // cleared even when no suit set is active.
        if (_resetMusicOnFinishAction == true)
        {
            if (Mesh != null && Mesh.ActiveAccessorySetDef != null)
            {
                SuitAudioPlayer.StopSuitAudio(Mesh.ActiveAccessorySetDef.defID);
            }
            _resetMusicOnFinishAction = false;
        }
        Mover.NavigatePlayerOnWorldTap(inTouchPos);
    }

    public void NavigatePlayerOnWorldDrag(Vector2 inTouchPos, bool inFromInput = false)
    {
        var didSucessfullyNavigateToPos = Mover.NavigatePlayerOnWorldDrag(inTouchPos, inFromInput);
        // Unlike a tap, a drag stops suit audio only when the mover reports that it navigated to
        // the position.
        if (_resetMusicOnFinishAction == true && didSucessfullyNavigateToPos == true)
        {
            if (Mesh != null && Mesh.ActiveAccessorySetDef != null)
            {
                SuitAudioPlayer.StopSuitAudio(Mesh.ActiveAccessorySetDef.defID);
            }
            _resetMusicOnFinishAction = false;
        }
    }

    public void BeginNavigationTouch()
    {
        Mover.BeginNavigationTouch();
    }

    public void ReleaseNavigationTouch()
    {
        Mover.ReleaseNavigationTouch();
    }

    public void Teleport(Transform inPoint, Transform inDestination)
    {
        // With a destination, the mover teleports from the point to the destination; without one,
        // it teleports to the point itself.
        if (inDestination != null)
        {
            Mover.Teleport(inPoint.position, inDestination.position);
        }
        else
        {
            Mover.Teleport(inPoint.position);
        }

        CoreMessageManager.SendMessageOld("OnLocalPlayerTeleport");

        // Only a teleport without a destination queues an update node. The node carries the point
        // position and the current yaw truncated to an int; for example, 271.8 degrees becomes
        // 271.
        if (inDestination == null)
        {
            AvatarXtHandler.QueueTeleportUpdateNode(inPoint.position, (int)CachedTrans.rotation.eulerAngles.y);
        }
    }

    public void ExitToPos(Transform inDestination)
    {
        Mover.ExitToPos(inDestination);
    }

    public void ExitWithFX(Transform inDestination)
    {
        // Puts the mover into its exit-transition state, then runs StartSwitchFX on this object.
        Mover.State = ActorMoverState.WorldExitTransition;
        StartCoroutine(StartSwitchFX());
    }

    public override void Chat(string inMessageOrDefID, ChatType inChatType)
    {
        // Bubble chat and typed chat go out through different ChatXtHandler calls.
        if (inChatType == ChatType.Bubble)
        {
            ChatXtHandler.SendBubbleChatMessage(inMessageOrDefID);
        }
        else
        {
            ChatXtHandler.SendTypedChatMessage(inMessageOrDefID);
        }

        // Whatever was sent, the local bubble shows a fixed localized string, fetched by id, as
        // Safe chat.
        string locMessage = LocalizationChartData.GetString("17458");
        ShowChat(locMessage, ChatType.Safe);
    }

    public override void ShowHostPVP(MiniGameDef inDef)
    {
        // Hosting PvP replaces any persistent emote, both locally and through ChatXtHandler,
        // before the PvP bubble is shown.
        HidePersistentEmote();
        ChatXtHandler.ClearPersistentEmote();

        ActorUI.ShowHostPVPBubble(inDef);

        avatarInfo.hostPvpDef = inDef;

        ChatXtHandler.SendHostPvp(inDef.defID);
    }

    public override void ShowHostTrade(TradeItem inTradeItem, PurchasedItemInfo inItemInfo)
    {
        ActorUI.ShowHostTradeBubble(inTradeItem, inItemInfo);
    }

    private void AddActionToHistory(AvatarActionDef inAction)
    {
        // A gap of 7 seconds or more starts a new sequence. Otherwise the oldest entries are
        // dropped until at most 9 remain, so after the add the list holds at most 10.
        if ((Time.time - _lastActionTime) >= 7f)
        {
            _actionHistory.Clear();
        }
        else
        {
            while (_actionHistory.Count > 8)
            {
                _actionHistory.RemoveAt(0);
            }
        }

        _lastActionTime = Time.time;
        _actionHistory.Add(inAction);
    }

    /// <summary>
    /// True when the first inCode.Count history entries match inCode by defID, in order. A history
    /// shorter than the code fails, and an empty code always matches. Example: history [A,B,C]
    /// matches code [A,B] but not code [B,C].
    /// </summary>
    private bool CheckCodeAgainstHistory(List<AvatarActionDef> inCode)
    {
        if (_actionHistory.Count < inCode.Count)
        {
            return false;
        }

        bool bFound = true;
        for (int i = 0; i < inCode.Count; i++)
        {
            if (_actionHistory[i].defID != inCode[i].defID)
            {
                bFound = false;
                break;
            }
        }

        return bFound;
    }

    public override void Action(AvatarActionDef inAction, Vector3? inPositionOverride = null, float? inRotationOverride = null)
    {
        // During a slide only the action id is queued. Otherwise the node carries a position and a
        // yaw cast to int, each taken from its override when given, else from the transform.
        if (Mover.State == ActorMoverState.Slide || Mover.State == ActorMoverState.SlideTransition)
        {
            AvatarXtHandler.QueueSlideActionUpdateNode(inAction.defID);
        }
        else
        {
            AvatarXtHandler.QueueActionUpdateNode(inPositionOverride.HasValue ? inPositionOverride.Value : CachedTrans.position, inRotationOverride.HasValue ? (int)inRotationOverride.Value : (int)CachedTrans.rotation.eulerAngles.y, inAction.defID);
        }

        // Analytics is skipped when no AnalyticsManager exists.
        if (SingletonManagerBase<AnalyticsManager>.instance != null)
        {
            var analyticsDef = AnalyticsChartData.GetDefWithDefID("17468");
            SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, inAction.animationName);
        }

        if (_resetMusicOnFinishAction == true)
        {
            if (Mesh != null && Mesh.ActiveAccessorySetDef != null)
            {
                SuitAudioPlayer.StopSuitAudio(Mesh.ActiveAccessorySetDef.defID);
            }
            _resetMusicOnFinishAction = false;
        }
        base.Action(inAction, inPositionOverride, inRotationOverride);
    }

    public IEnumerator ShowPendingPersistentEmote()
    {
        // After a 0.5-second delay, replays a persistent emote left pending on UserInfo.Me.
        yield return new WaitForSeconds(0.5f);
        if (UserInfo.Me.PendingPersistentEmoteDefId != null)
        {
            var emoteDef = AvatarEmoteChartData.GetDefWithDefID(UserInfo.Me.PendingPersistentEmoteDefId);
            if (emoteDef != null)
            {
                Emote(emoteDef, UserInfo.Me.PendingPersistentEmoteData);
            }

            // Both pending fields are cleared even when the def lookup returned null, so an
            // unknown id is dropped rather than retried.
            UserInfo.Me.PendingPersistentEmoteDefId = null;
            UserInfo.Me.PendingPersistentEmoteData = null;
        }
    }

    public override void Emote(AvatarEmoteDef inEmote, string inOptionalData = null)
    {
        if (inEmote.isPersistent)
        {
            // Cancels the previous expiry timer first, so only the newest persistent emote's timer
            // clears it.
            if (_persistentEmoteTimer != null)
            {
                Core.instance.StopCoroutine(_persistentEmoteTimer);
                _persistentEmoteTimer = null;
            }

            // Force expire
            _persistentEmoteTimer = Core.instance.StartCoroutine(PersistentEmoteTimer(inEmote.duration));
        }

        // Sent for every emote. A persistent emote is not shown here; OnShowEmote shows it when a
        // matching ChatEmoteMessage for this user arrives.
        ChatXtHandler.SendEmote(inEmote.defID, inOptionalData);

        if (!inEmote.isPersistent)
        {
            ShowEmote(inEmote, inOptionalData);
        }

        if (OnEmote != null) OnEmote(inEmote);
    }

    /// <summary>
    /// Waits the emote's duration, then keeps waiting frame by frame while RoomManager reports a
    /// non-world room, so expiry happens only in a world.
    /// </summary>
    private static IEnumerator PersistentEmoteTimer(float inDuration)
    {
        yield return new WaitForSeconds(inDuration);
        while (!SingletonManagerBase<RoomManager>.instance.IsWorld)
        {
            yield return null;
        }

        ChatXtHandler.ClearPersistentEmote();
        // Clears the emote on UserInfo.Me's current avatar info, which need not be the info of the
        // avatar that started the timer.
        UserInfo.Me.User.CurrentAvInfo.persistentEmote = null;
    }
}
