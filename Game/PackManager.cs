/*
 * Keeps the client's view of pack state and turns pack messages into updates of that state, popups
 * and outgoing requests. MStart subscribes some handlers to CoreMessageManager, and MOnDestroy
 * removes them and clears the static state; the other public On... handlers are not subscribed
 * here. The static myPackInfo and searchedPackInfo, the instance's _packsById dictionary and the
 * feed queue are the shared state. AssignPack sets the current pack, caches it and starts building
 * its crest material. Requests that expect a reply register a one-shot listener before sending
 * through PackXtHandler, and that listener removes itself when the reply arrives. Loot chest and
 * gem tree flags are kept on the client: messages set them, redeeming clears them, and a coroutine
 * counts the gem tree down minute by minute.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class PackManager : SingletonManagerBase<PackManager>
{

    // Data for the pack.
    private float gemTreeCountdown;
    /// <summary>
    /// Handle to the running countdown loop, kept so OnPackLootAvailable can stop it before
    /// starting another. Two loops would both decrement the shared gemTreeCountdown and bring the
    /// tree up early.
    /// </summary>
    private Coroutine gemTreeCoroutine;

    public const float MinimumTimeBetweenChats = 1F;

    /// <summary>
    /// Upper bound on the feed queue length, read from chart data in MStart.
    /// </summary>
    public static int MaxFeedEntries { get; private set; }

    public static bool packsEnabled { get; private set; }

    /// <summary>
    /// Feed entries in arrival order, oldest at the front. It is created on first use and set to
    /// null when we leave a pack, so readers must check for null.
    /// </summary>
    public Queue<PackFeedInfo> feed;

    /// <summary>
    /// Color tag put before the pack name in the leave and disband prompts. The name is followed by
    /// [-] to close the colored span.
    /// </summary>
    public const string packNameColored = "[D4D4D4FF]";
    /// <summary>
    /// Time.time of the last buddy list reply. Starting at float.MinValue keeps the cache window
    /// test false before any reply, because adding 300 to it still leaves a huge negative number.
    /// </summary>
    private float _lastBuddyPackListTime = float.MinValue;

    /// <summary>
    /// Last buddy list received. GetBuddyPackList reuses it within the cache window.
    /// </summary>
    private List<BuddyPackListMessage.Buddy> _cachedBuddyPackListResponse = null;
    /// <summary>
    /// Cache lifetime in seconds: 300 s, or five minutes.
    /// </summary>
    private const float LAST_BUDDY_LIST_CACHE_TIME = 300f;

    /// <summary>
    /// Are we in a pack?
    /// </summary>
    public static bool inPack
    {
        get { return myPackInfo != null; }
    }

    /// <summary>
    /// Current pack, or null when not in a pack. It is set through AssignPack and cleared on
    /// destroy.
    /// </summary>
    public static PackInfo myPackInfo { get; private set; }

    /// <summary>
    /// Packs from the latest search reply. Each OnPackSearch replaces the whole array.
    /// </summary>
    public static PackInfo[] searchedPackInfo { get; private set; }

    /// <summary>
    /// Known packs keyed by pack id, filled from searches, creation, AssignPack and GetPackInfo
    /// replies. Entries are overwritten but never removed in this class.
    /// </summary>
    public Dictionary<int, PackInfo> _packsById = new Dictionary<int, PackInfo>();

    /// <summary>
    /// The material that the current pack crest should get assigned to.
    /// </summary>
    public Material myPackCrestMaterial { get; private set; }

    /// <summary>
    /// Is the pack loot (loyalty chest) available?
    /// </summary>
    public bool packLootAvailable { get; private set; }

    /// <summary>
    /// Is the pack gem tree available?
    /// </summary>
    public bool packGemTreeAvailable { get; private set; }




    #region Monobehaviour Methods

    /// <summary>
    /// Reads pack settings from chart data and subscribes the handlers. Each AddListener here is
    /// paired with a RemoveListener in MOnDestroy using the same name and method; keep both lists
    /// in step so no handler stays subscribed after destroy.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        //Retrieve chart data
        packsEnabled = GlobalChartData.GetBoolWithDefID("41976");
        // If the chart entry is missing, the feed is capped at 75 entries.
        MaxFeedEntries = GlobalChartData.GetIntWithDefID("45308", 75);

        // Register network callbacks.
        CoreMessageManager.AddListener<PackPointUpdateMessage>("Network.#pp", OnPackPointUpdate);
        CoreMessageManager.AddListener<PackSearchMessage>("Network.#ps", OnPackSearch);
        CoreMessageManager.AddListener<PackInviteListMessage>("Network.#il", OnInviteList);
        CoreMessageManager.AddListener<PackRenameFailMessage>("Network.#pr", OnPackRenameFail);

        // Register message listeners for messages that are not coming from the server.
        CoreMessageManager.AddListener<PackLootAvailableMessage>("Network.#pla", OnPackLootAvailable);
        CoreMessageManager.AddListener<PackStatusBuyMessage>("Network.#sb", OnPackStatusBuy);
        CoreMessageManager.AddListener("NewDay", OnNewDay);
    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();

        // Remove network callbacks.
        CoreMessageManager.RemoveListener<PackPointUpdateMessage>("Network.#pp", OnPackPointUpdate);
        CoreMessageManager.RemoveListener<PackSearchMessage>("Network.#ps", OnPackSearch);
        CoreMessageManager.RemoveListener<PackInviteListMessage>("Network.#il", OnInviteList);
        CoreMessageManager.RemoveListener<PackRenameFailMessage>("Network.#pr", OnPackRenameFail);

        // Register message listeners for messages that are not coming from the server.
        CoreMessageManager.RemoveListener<PackLootAvailableMessage>("Network.#pla", OnPackLootAvailable);
        CoreMessageManager.RemoveListener<PackStatusBuyMessage>("Network.#sb", OnPackStatusBuy);
        CoreMessageManager.RemoveListener("NewDay", OnNewDay);

        // The static pack state outlives this instance, so it is reset here. Otherwise inPack
        // would still report true after destroy.
        searchedPackInfo = null;
        myPackInfo = null;
    }

    #endregion

    #region These callbacks are here because they are not callbacks
    // The server to do a callback for these actions because they are client only.

    public void LootChestRedeemed()
    {
        packLootAvailable = false;
    }

    public void GemTreeRedeemed()
    {
        packGemTreeAvailable = false;
    }

    /// <summary>
    /// Handler for NewDay: marks the loot chest available again without any server message.
    /// </summary>
    private void OnNewDay(Message message)
    {
        packLootAvailable = true;
    }

    /// <summary>
    /// Counts down in whole minutes, one per 60-second wait. When it reaches zero, it marks the gem
    /// tree available, broadcasts OnGemTreeAvailable and restarts itself for another 60 minutes.
    /// The loop never stops once started, and each call to OnPackLootAvailable replaces the running one.
    /// </summary>
    private IEnumerator GemTreeCountdown(float countdownMinutes)
    {
        // A countdown of zero or less skips the loop and marks the tree available at once.
        gemTreeCountdown = countdownMinutes;
        while (gemTreeCountdown > 0)
        {
            yield return new WaitForSeconds(60);
            --gemTreeCountdown;
        }
        packGemTreeAvailable = true;
        CoreMessageManager.SendMessage("OnGemTreeAvailable");
        // Each loop starts its successor before ending, so gemTreeCoroutine keeps pointing at the
        // live loop and the next stop call hits the right one.
        gemTreeCoroutine = GCR.instance.StartCoroutine(GemTreeCountdown(60));
    }

    /// <summary>
    /// Takes both availability flags from the message and announces the gem tree if it is ready
    /// now. It then restarts the countdown aligned to the next full hour.
    /// </summary>
    void OnPackLootAvailable(PackLootAvailableMessage inMessage)
    {
        packLootAvailable = inMessage.LootAvailable;

        packGemTreeAvailable = inMessage.GemTreeAvailable;
        if (packGemTreeAvailable)
        {
            CoreMessageManager.SendMessage("OnGemTreeAvailable");
        }

        // Minutes to the next full hour. At 14:20 this gives 60 - 20 = 40 one-minute waits; at
        // 14:00 it gives the full 60.
        float countdown = 60 - DateUtils.Now.Minute;
        // Stop the previous loop first, because both loops would decrement the shared
        // gemTreeCountdown and halve the wait.
        if (gemTreeCoroutine != null)
            GCR.instance.StopCoroutine(gemTreeCoroutine);
        gemTreeCoroutine = GCR.instance.StartCoroutine(GemTreeCountdown(countdown));
    }

    /// <summary>
    /// On a successful status purchase, the local user is promoted with the subscription days from
    /// the message. A failure changes nothing.
    /// </summary>
    void OnPackStatusBuy(PackStatusBuyMessage inMessage)
    {
        if(inMessage.Success)
        {
            UserInfo.Me.PromoteToMember(inMessage.DaysOnSubscription);
        }
    }
    #endregion

    #region Action Callbacks
    // The server had performed some action, and just wants us to update our cache based on the new information it told us.

    /// <summary>
    /// Our pack has been created.
    /// </summary>
    public void OnPackCreate(PackCreateMessage msg)
    {
        // A failed create leaves all local state untouched.
        if (!msg.Success)
            return;

        UserInfo.Me.User.packMemberInfo = msg.Member;

        AssignPack(msg.Pack);

        // AssignPack only adds the pack when its id is absent. This line is what replaces a cached
        // copy with the same id by the new object.
        _packsById[myPackInfo.packId] = myPackInfo;

        // Once we are in a pack, pending invites and our own outgoing join requests no longer
        // apply.
        UserInfo.Me.MyPackInvites.Clear();
        UserInfo.Me.MyPackRequests.Clear();
    }

    /// <summary>
    /// Accept a pack?
    /// </summary>
    public void OnPackJoin(PackJoinMessage msg)
    {
        if (!msg.Success)
            return;

        // Both pack browsing windows close, whether the joiner is us or another member.
        AJPWWindowManager.CloseWindow(UIWindowId.Packs, true);
        AJPWWindowManager.CloseWindow(UIWindowId.PackSearch, true);
        // The joiner's user record is updated only when that user is known locally.
        UserInfo userInfo = UserInfo.GetByUserName(msg.Member.username);
        if (userInfo != null)
        {
            userInfo.packMemberInfo = msg.Member;
        }



        // This branch must run before SetMemberByUUID below, because myPackInfo is null until
        // AssignPack sets it.
        if (msg.Member.username == UserInfo.Me.UserName)
        {
            // This means WE joined the pack.
            AssignPack(msg.Pack);
            UI_Window_PackCertificate.OpenWindow(msg.Pack, false);
        }

        // When someone else joins, this adds them to our current pack, which assumes we are
        // already in one.
        myPackInfo.SetMemberByUUID(msg.Member.UUID, msg.Member);

        UserInfo.Me.MyPackInvites.Clear();
        UserInfo.Me.MyPackRequests.Clear();
    }

    /// <summary>
    /// Rebuilds the member list of a cached pack from the reply. A pack missing from _packsById
    /// gets only a log line, and the reply is dropped.
    /// </summary>
    public void OnPackMembers(PackMembersMessage msg)
    {
        PackInfo packInfo;
        if (!_packsById.TryGetValue(msg.PackId, out packInfo))
        {
            Debug.Log("wtf");
            return;
        }

        // Members are cleared first, so anyone absent from this reply is gone from the pack
        // afterwards.
        packInfo.ClearMembers();

        foreach (PackMemberInfo member in msg.Members)
        {
            packInfo.SetMemberByUUID(member.UUID, member);

            UserInfo userInfo = UserInfo.GetByUserName(member.username);
            if (userInfo != null)
            {
                userInfo.packMemberInfo = member;
            }
        }
    }

    /// <summary>
    /// Sets the online flag of a member of our own pack. It expects myPackInfo to be set; unknown
    /// UUIDs are ignored.
    /// </summary>
    public void OnPackMemberStatus(PackMemberStatusMessage msg)
    {
        PackMemberInfo member = myPackInfo.GetMemberByUUID(msg.UUID);
        if (member != null)
        {
            member.online = msg.Online;
        }
    }

    public void OnPackPointUpdate(PackPointUpdateMessage msg)
    {
        foreach (var pointDef in msg.PointDefs)
        {
        }

        UserInfo.Me.User.level = msg.Level;
        UserInfo.Me.PointsTowardNext = msg.PointsTowardNext;
        UserInfo.Me.PointsNeededForNext = msg.PointsNeeded;
        UserInfo.Me.TotalPoints = msg.TotalPoints;
    }

    /// <summary>
    /// Keeps the whole result array for later reads and caches each pack by id, replacing older
    /// copies.
    /// </summary>
    public void OnPackSearch(PackSearchMessage msg)
    {
        searchedPackInfo = msg.Packs;
        foreach (var pack in msg.Packs)
        {
            _packsById[pack.packId] = pack;
        }
    }

    public void OnPackRenameFail(PackRenameFailMessage msg)
    {
    }
    
    /// <summary>
    /// Appends a batch of feed entries, skipping null ones, then trims the queue from the front. It
    /// does not check whether we are in a pack.
    /// </summary>
    public void OnPackFeedList(PackFeedListMessage msg)
    {
        if (feed == null)
        {
            feed = new Queue<PackFeedInfo>();
        }

        foreach (var f in msg.feed)
        {
            if (f != null)
                feed.Enqueue(f);
        }

        // Oldest entries are dropped first. For example, with 74 queued, a limit of 75 and 3 new
        // entries, the count reaches 77 and the 2 oldest go.
        while (feed.Count > MaxFeedEntries)
        {
            feed.Dequeue();
        }

        // The raw message is rebroadcast after trimming, so listeners read the queue at its final
        // size.
        CoreMessageManager.SendMessage("PackFeedList", msg);
    }

    /// <summary>
    /// Handles one live feed event: it is queued like list entries, dispatched on its feedType
    /// string to the handler that changes pack state, then rebroadcast.
    /// </summary>
    public void OnPackFeedInfo(PackFeedInfoMessage msg)
    {
        // Events that arrive while we are not in a pack are ignored entirely, including the
        // rebroadcast.
        if (myPackInfo == null)
            return;

        if (feed == null)
        {
            feed = new Queue<PackFeedInfo>();
        }

        // A message without an entry returns here. The queue exists by now, but nothing is queued
        // or broadcast.
        if (msg.feed == null)
            return;

        feed.Enqueue(msg.feed);
        // Same trim as OnPackFeedList: at most MaxFeedEntries remain after each entry.
        while (feed.Count > MaxFeedEntries)
        {
            feed.Dequeue();
        }

        // Each cast relies on the entry being the subclass that matches its feedType; leave and
        // kick need only the base fields. Unknown types are queued and rebroadcast with no further
        // handling.
        switch (msg.feed.feedType)
        {
            case "packJoin":
                OnPackFeedJoin((PackFeedJoin)msg.feed);
                break;

            case "packRoleChange":
                OnPackFeedRoleChange((PackFeedRoleChange)msg.feed);
                break;

            case "packChat":
                OnPackFeedChat((PackFeedChat)msg.feed);
                break;

            case "packLock":
                OnPackFeedLock((PackFeedLock)msg.feed);
                break;

            case "packRename":
                OnPackFeedRename((PackFeedRename)msg.feed);
                break;

            case "packLeave":
                OnPackFeedLeave(msg.feed);
                break;

            case "packKick":
                OnPackFeedKick(msg.feed);
                break;

            case "packInvite":
                OnPackFeedInvite((PackFeedInvite)msg.feed);
                break;

            case "packModerate":
                OnPackModerate((PackFeedModerate)msg.feed);
                break;

            // Rejected and cancelled invites both drop the pending entry stored under that
            // username.
            case "packInviteReject":
                RemoveInvite(msg.feed.username);
                break;

            case "packInviteCancel":
                RemoveInvite(msg.feed.username);
                break;
        }

        CoreMessageManager.SendMessage("PackFeedInfo", msg);
    }

    /// <summary>
    /// Starts a crest build for the pack's crest info. A null pack does nothing.
    /// </summary>
    public void SetPackCrest(PackInfo inPackInfo, Material inMaterial)
    {
        if (inPackInfo == null)
            return;

        GCR.instance.StartCoroutine(SetPackCrestCoroutine(inPackInfo.crestInfo, (Material m) => 
        { 
            if (inMaterial != null)
                inMaterial = m; 
        }));
    }

    /// <summary>
    /// Returns early on a null pack or widget; otherwise forwards the pack's crest info to the
    /// overload below.
    /// </summary>
    public void SetPackCrest(PackInfo inPackInfo, UITexture inUITexture)
    {
        if (inPackInfo == null)
            return;

        if (inUITexture == null)
            return;

        SetPackCrest(inPackInfo.crestInfo, inUITexture);
    }

    /// <summary>
    /// Hides the widget and clears its texture while the crest loads, then shows it with the
    /// finished material.
    /// </summary>
    public void SetPackCrest(PackCrestInfo inPackCrestInfo, UITexture inUITexture)
    {
        if (inUITexture == null)
            return;

        inUITexture.enabled = false;
        inUITexture.mainTexture = null;

        SetPackCrestMatCallback(inPackCrestInfo, (Material m) => 
        { 
            // Unity's overloaded == treats a destroyed widget as null, so a widget destroyed
            // during the load is left alone.
            if (inUITexture != null) 
            { 
                inUITexture.material = m;
                inUITexture.enabled = true;
            }
        });
    }

    /// <summary>
    /// Starts the crest build through GCR.instance and passes the material on only when the caller
    /// gave a callback.
    /// </summary>
    private void SetPackCrestMatCallback(PackCrestInfo inPackCrestInfo, Action<Material> callbackMaterial)
    {
        GCR.instance.StartCoroutine(SetPackCrestCoroutine(inPackCrestInfo, (Material m) => { if (callbackMaterial != null) callbackMaterial(m); }));
    }

    /// <summary>
    /// Builds a crest material in four layers: shape, shape pattern, icon and icon pattern. Each
    /// layer's texture is loaded through ObjectCacheManager, one after another, waiting for each
    /// load. The callback gets the material only after all four steps.
    /// </summary>
    private IEnumerator SetPackCrestCoroutine(PackCrestInfo inPackCrestInfo, Action<Material> callbackMaterial)
    {
        Material cMaterial = null;
        
        PackCrestShapeDef crestShapeDef = null;
        ColorDef crestShapeColorDef = null;
        PackCrestPatternDef crestShapePatternDef = null;
        ColorDef crestShapePatternColor1Def = null;
        ColorDef crestShapePatternColor2Def = null;
        PackCrestIconDef crestIconDef = null;
        PackCrestPatternDef crestIconPatternDef = null;
        ColorDef crestIconPatternColor1Def = null;
        ColorDef crestIconPatternColor2Def = null;

        // Each id is looked up in its chart. A layer whose def is missing skips its load below and
        // gets a null texture slot.
        crestShapeDef = PackCrestShapeChartData.GetDefWithDefID(inPackCrestInfo.shapeDefId);
        crestShapeColorDef = ColorChartData.GetDefWithDefID(inPackCrestInfo.shapeColorDefId);
        crestShapePatternDef = PackCrestPatternChartData.GetDefWithDefID(inPackCrestInfo.shapePatternDefId);
        crestShapePatternColor1Def = ColorChartData.GetDefWithDefID(inPackCrestInfo.shapePatternColor1DefId);
        crestShapePatternColor2Def = ColorChartData.GetDefWithDefID(inPackCrestInfo.shapePatternColor2DefId);
        crestIconDef = PackCrestIconChartData.GetDefWithDefID(inPackCrestInfo.iconDefId);
        crestIconPatternDef = PackCrestPatternChartData.GetDefWithDefID(inPackCrestInfo.iconPatternDefId);
        crestIconPatternColor1Def = ColorChartData.GetDefWithDefID(inPackCrestInfo.iconPatternColor1DefId);
        crestIconPatternColor2Def = ColorChartData.GetDefWithDefID(inPackCrestInfo.iconPatternColor2DefId);


        // The material is created before any load, so each layer can write into it as its texture
        // arrives.
        Shader cShader = Shader.Find("Animal Jam Mobile/Pack Crest Sprite");

        cMaterial = new Material(cShader);

        Texture2D loadedShapeTexture = null;
        if (crestShapeDef != null)
        {
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(crestShapeDef.fullBundleID, 
                                                                                                            gameObject, 
                                                                                                            BundleLoadType.LoadAsset,
                                                                                                            BundleQueue.UI, 
                                                                                                            (Texture2D loaded) => { loadedShapeTexture = loaded; }));
            // A shape def needs its color def to be found too, because primaryColor is read
            // without a null check. The pattern layers below have the same rule for both of their
            // colors.
            cMaterial.SetColor("_ShapeColor", crestShapeColorDef.primaryColor);
        }
        // The slot is set whether or not the layer exists, so an absent layer ends with a null
        // texture.
        cMaterial.SetTexture("_MainTex", loadedShapeTexture);
        
        Texture2D loadedShapePatternTexture = null;
        if (crestShapePatternDef != null)
        {
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(crestShapePatternDef.fullBundleID,
                                                                                                            gameObject, 
                                                                                                            BundleLoadType.LoadAsset,
                                                                                                            BundleQueue.UI, 
                                                                                                            (Texture2D loaded) => { loadedShapePatternTexture = loaded; }));
            cMaterial.SetColor("_ShapePatternColor1", crestShapePatternColor1Def.primaryColor);
            cMaterial.SetColor("_ShapePatternColor2", crestShapePatternColor2Def.primaryColor);
        }
        cMaterial.SetTexture("_ShapePatternTex", loadedShapePatternTexture);
        
        Texture2D loadedIconTexture = null;
        // The icon layer has no color of its own; only its pattern carries colors.
        if (crestIconDef != null)
        {
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(crestIconDef.fullBundleID,
                                                                                                            gameObject, 
                                                                                                            BundleLoadType.LoadAsset,
                                                                                                            BundleQueue.UI, 
                                                                                                            (Texture2D loaded) => { loadedIconTexture = loaded; }));
        }
        cMaterial.SetTexture("_IconTex", loadedIconTexture);

        Texture2D loadedIconPatternTexture = null;
        if (crestIconPatternDef != null)
        {
            yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(crestIconPatternDef.fullBundleID,
                                                                                                            gameObject, 
                                                                                                            BundleLoadType.LoadAsset,
                                                                                                            BundleQueue.UI, 
                                                                                                            (Texture2D loaded) => { loadedIconPatternTexture = loaded; }));
            cMaterial.SetColor("_IconPatternColor1", crestIconPatternColor1Def.primaryColor);
            cMaterial.SetColor("_IconPatternColor2", crestIconPatternColor2Def.primaryColor);
        }
        cMaterial.SetTexture("_IconPatternTex", loadedIconPatternTexture);

        if (callbackMaterial != null)
            callbackMaterial(cMaterial);
    }

    /// <summary>
    /// Resets local state after we leave or are kicked. The Packs window closes in every case, but
    /// the feed, popup, pack and member info are cleared only when the singleton exists.
    /// </summary>
    public static void OnRemovedFromPack()
    {
        AJPWWindowManager.CloseWindow(UIWindowId.Packs, true);

        if (SingletonManagerBase<PackManager>.instance != null)
        {
            if (SingletonManagerBase<PackManager>.instance.feed != null)
            {
                SingletonManagerBase<PackManager>.instance.feed.Clear();
                SingletonManagerBase<PackManager>.instance.feed = null;
            }

            // AssignPack(null) below clears myPackInfo, which makes inPack false. That in turn
            // stops RedeemLootChest and RedeemGemTree from sending anything.
            SingletonManagerBase<PackManager>.instance.PopupNoLongerInPack();

            // This means we're no longer in a pack.
            AssignPack(null);

            // Wipe the pack information from our own userinfo as well.
            UserInfo.Me.User.packMemberInfo = null;
        }
    }

    /// <summary>
    /// Shows the same no-longer-in-pack notice that OnRemovedFromPack queues, and changes no state.
    /// </summary>
    public void OnPackKick(Message message)
    {
        PopupNoLongerInPack();
    }

    private void PopupNoLongerInPack()
    {
        string message = LocalizationChartData.GetString("45868");
        AJPWWindowManager.QueuePopupOK(message);
    }

    /// <summary>
    /// Sorts each request by our situation. Outside a pack, invites and our own requests are keyed
    /// by pack id, so a second entry for the same pack replaces the first. Inside a pack, requests
    /// go to the pack's joinRequests, keyed by username.
    /// </summary>
    public void OnInviteList(PackInviteListMessage msg)
    {
        foreach (PackJoinRequestInfo request in msg.requests)
        {
            if (myPackInfo == null)
            {
                if (request.IsInvite)
                {
                    UserInfo.Me.MyPackInvites[request.packId] = request;
                }
                else
                {
                    UserInfo.Me.MyPackRequests[request.packId] = request;
                }
            }
            else
            {
                myPackInfo.joinRequests[request.username] = request;
            }
        }
    }

    public void OnInviteInfo(PackInviteInfoMessage msg)
    {
        // A remove drops both the invite and our own request for that pack id. Otherwise the entry
        // is stored as an invite, which also opens the invite popup, or stored as our request.
        if (msg.IsRemove)
        {
            foreach (PackJoinRequestInfo request in UserInfo.Me.MyPackInvites.Values)
            {
                if (request.packId == msg.info.packId)
                {
                    UserInfo.Me.MyPackInvites.Remove(request.packId);
                    // The break is required: removing from the dictionary being enumerated makes
                    // the enumerator's next MoveNext throw.
                    break;
                }
            }

            UserInfo.Me.MyPackRequests.Remove(msg.info.packId);
        }
        else if (msg.info.IsInvite)
        {
            UserInfo.Me.MyPackInvites[msg.info.packId] = msg.info;
            UI_Popup_PackInvite.OpenWindow (msg);
        }
        else
        {
            UserInfo.Me.MyPackRequests[msg.info.packId] = msg.info;
        }
    }

    /// <summary>
    /// Drops a pending entry by username. This assumes we are in a pack.
    /// </summary>
    private void RemoveInvite(string username)
    {
        myPackInfo.joinRequests.Remove(username);
    }

    private void OnPackModerate(PackFeedModerate msg)
    {
        // Moderated true sets MODERATED; false sets NEEDS_NEW_NAME.
        if (msg.Moderated)
        {
            myPackInfo.nameStatus = PackNameStatus.MODERATED;
        }
        else
        {
            myPackInfo.nameStatus = PackNameStatus.NEEDS_NEW_NAME;
        }
    }

    private void OnPackFeedInvite(PackFeedInvite msg)
    {
        // Same split as OnInviteList, decided here by inPack. Inside a pack, invites sent and
        // requests received share joinRequests, keyed by username.
        if (PackManager.inPack)
        {
            myPackInfo.joinRequests[msg.info.username] = msg.info;
        }
        else if (msg.info.IsInvite)
        {
            UserInfo.Me.MyPackInvites[msg.info.packId] = msg.info;
        }
        else
        {
            UserInfo.Me.MyPackRequests[msg.info.packId] = msg.info;
        }
    }

    private void OnPackFeedKick(PackFeedInfo msg)
    {
        // A kick naming us resets local pack state, then sends Network.#pk for other listeners. A
        // kick naming someone else removes that member by name.
        if (msg.username == UserInfo.Me.UserName)
        {
            OnRemovedFromPack();

            // You were kicked.
            CoreMessageManager.SendMessage("Network.#pk");
        }
        else
        {
            myPackInfo.RemoveByName(msg.username);
        }
    }

    private void OnPackFeedLeave(PackFeedInfo msg)
    {
        // Same split as OnPackFeedKick, sending Network.#pl when we are the one leaving.
        if (msg.username == UserInfo.Me.UserName)
        {
            OnRemovedFromPack();

            // You left the pack.
            CoreMessageManager.SendMessage("Network.#pl");
        }
        else
        {
            myPackInfo.RemoveByName(msg.username);
        }
    }

    private void OnPackFeedChat(PackFeedChat msg)
    {
    }

    public void OnPackFeedLock(PackFeedLock msg)
    {
        // Assumes we are in a pack.
        myPackInfo.locked = msg.locked;
    }

    public void OnPackFeedRename(PackFeedRename msg)
    {
        var nameStatus = PackNameStatus.NEEDS_MODERATION;
        // An entry with no username sets MODERATED; an entry with a username sets
        // NEEDS_MODERATION.
        if (string.IsNullOrEmpty(msg.username))
        {
            nameStatus = PackNameStatus.MODERATED;
        }
        else
        {
            nameStatus = PackNameStatus.NEEDS_MODERATION;
        }
        myPackInfo.SetName(msg.newName, nameStatus);
    }

    public void OnPackFeedJoin(PackFeedJoin msg)
    {
        // Adds the joiner to our pack from the feed entry. Unknown usernames are ignored.
        UserInfo userInfo = UserInfo.GetByUserName(msg.username);

        // The guard.
        if (userInfo == null)
            return; // These a failsafes if we ever receive packets that dont make sense with local validity.

        // Only other users trigger the joined popup.
        if (userInfo != UserInfo.Me.User)
            UI_Popup_PackUserJoined.OpenWindow (userInfo);

        // The same PackMemberInfo object is stored on the user record and in the pack, so later
        // changes through either one are seen by both.
        userInfo.packMemberInfo = new PackMemberInfo(msg.username, msg.usernameStatus, msg.uuid, myPackInfo.packId, msg.role, msg.level, msg.online);
        myPackInfo.SetMemberByUUID(msg.uuid, userInfo.packMemberInfo);
        // The joiner has no pending request any more.
        myPackInfo.joinRequests.Remove(msg.username);
    }

    public void OnPackFeedRoleChange(PackFeedRoleChange msg)
    {
        // Lets update the role in our cache.
        if (myPackInfo != null)
        {
            // Changes the cached role of a member of our pack. A change to OWNER also copies the
            // username and its status into the pack's owner fields.
            PackMemberInfo member = myPackInfo.GetMemberByName(msg.username);
            if (member == null)
                return;

            member.role = msg.newRole;

            if (msg.newRole == PackRole.OWNER)
            {
                myPackInfo.ownerUsername = msg.username;
                myPackInfo.ownerUsernameStatus = msg.usernameStatus;
            }
        }
    }

    #endregion

    #region Requests to the Server
    // Messages to the server.

    public void AcceptInvite(PackJoinRequestInfo info)
    {
        //Make a check here, if player is NOT a member, open upsell.
        if(!UserInfo.Me.User.isMember)
        {
            // Non-members only see the upsell: no request is sent and the invite is kept.
            PackUtils.ShowPackUpsell();
            return;
        }

        PackXtHandler.AcceptInvite(info.packId);
        // The invite is removed locally right after the request, without waiting for a reply.
        UserInfo.Me.MyPackInvites.Remove(info.packId);
    }

    public void RejectInvite(PackJoinRequestInfo info)
    {
        PackXtHandler.RejectInvite(info.packId);
        UserInfo.Me.MyPackInvites.Remove(info.packId);
    }

    public void DeleteInvite(PackJoinRequestInfo info)
    {
        // This and the next two methods act on our pack's joinRequests, keyed by username. Each
        // sends its call and drops the entry at once.
        PackXtHandler.DeleteInvite(info.username);
        myPackInfo.joinRequests.Remove(info.username);
    }

    public void AcceptJoinRequest(PackJoinRequestInfo info)
    {
        PackXtHandler.AcceptJoinRequest(info.username);
        myPackInfo.joinRequests.Remove(info.username);
    }

    public void RejectJoinRequest(PackJoinRequestInfo info)
    {
        PackXtHandler.RejectJoinRequest(info.username);
        myPackInfo.joinRequests.Remove(info.username);
    }

    public void DeleteJoinRequest(PackJoinRequestInfo info)
    {
        // Withdraws our own request to join another pack, which MyPackRequests keys by pack id.
        PackXtHandler.DeleteJoinRequest(info.packId);
        UserInfo.Me.MyPackRequests.Remove(info.packId);
    }

    /// <summary>
    /// Set our pack to this one.
    /// </summary>
    public static void AssignPack(PackInfo inPackInfo)
    {
        myPackInfo = inPackInfo;
        if (inPackInfo != null)
        {
            // AddIfAbsent keeps any existing cached entry with the same id. Callers that need the
            // new object cached write it themselves, as OnPackCreate does.
            SingletonManagerBase<PackManager>.instance._packsById.AddIfAbsent(inPackInfo.packId, inPackInfo);
        }

        if (SingletonManagerBase<PackManager>.instance != null && myPackInfo != null)
        {
            // The crest material is built asynchronously, so myPackCrestMaterial holds the
            // previous material until the build finishes. A null pack leaves it unchanged.
            SingletonManagerBase<PackManager>.instance.SetPackCrestMatCallback(myPackInfo.crestInfo, (Material m) => SingletonManagerBase<PackManager>.instance.myPackCrestMaterial = m);
        }
    }

    /// <summary>
    /// Call this function once to check if we need to bring up a popup regarding the pack status.
    /// </summary>
    public static void PackStatusCheck()
    {
        if (myPackInfo != null)
        {
            // Check to see if we are still eligible to be in this pack
            // Check to see if we already viewed the popup regarding our own packstatus.
            string getKey = "DAYSLEFTPACKSTATUSEXPIRATIONWARNING";
            // The saved value is the date this check last ran, so the warning shows at most once
            // per calendar day.
            string getValue = CoreLocalSaveManager.instance.GetString(getKey);
            string NowDateString = DateUtils.Now.ToShortDateString();
            if (getValue != NowDateString)
            {
                int daysLeft = UserInfo.Me.DaysLeftOnSubscription;
                int warningStartDay = GlobalChartData.GetIntWithDefID("44813");
                // With warningStartDay 7, daysLeft 3 shows the popup, while 0 or 10 does not. In
                // every case today's date is still saved below.
                if (daysLeft > 0 && daysLeft <= warningStartDay)
                {
                    //Today is the first time we've seen a warning about this date, so bring up a popup.
                    string buttonprimary = LocalizationChartData.GetString("44814");
                    string textdesc = LocalizationChartData.GetString("44815");
                    // The day count fills the first placeholder of the localized text.
                    textdesc = string.Format(textdesc, daysLeft.ToString());
                    AJPWWindowManager.QueuePopupYesNo(textdesc, buttonprimary, (s) => 
                    { 
                        if (s == "btn_yes") 
                        {
                        }
                    });
                }
                CoreLocalSaveManager.instance.SetString(getKey, NowDateString);
            }
        }
    }

    /// <summary>
    /// Get the pack by the given id.
    /// </summary>
    public bool GetPackInfo(int inPackId, Action<PackInfo> inCallback)
    {
        // Returns true when the callback already ran from the current pack or a cached entry that
        // needs no update. Returns false when a request was sent and the callback will run on the
        // reply.
        if (myPackInfo != null && inPackId == myPackInfo.packId)
        {
            inCallback(myPackInfo);
            return true;
        }

        PackInfo packInfo;
        if (SingletonManagerBase<PackManager>.instance._packsById.TryGetValue(inPackId, out packInfo) && !packInfo.NeedsUpdate)
        {
            inCallback(packInfo);
            return true;
        }

        // We couldn't find it ANYWHERE here locally.
        Action<PackGetMessage> cb = null;
        // The listener is filtered by the pack id string, so only this pack's reply triggers it,
        // and it removes itself after one reply. An invalid pack is still passed to the callback
        // but is not cached.
        cb = (m) => 
        { 
            if (m.Pack.IsValid)
            {
                SingletonManagerBase<PackManager>.instance._packsById[inPackId] = m.Pack;
            }
            inCallback(m.Pack); 
            CoreMessageManager.RemoveListener<PackGetMessage>("Network.#pg", cb, inPackId.ToString()); 
        };
        CoreMessageManager.AddListener<PackGetMessage>("Network.#pg", cb, inPackId.ToString());


        // Get the pack info from the server, we will get a callback once we receive the response.
        PackXtHandler.RequestPackGet(inPackId);
        return false;
    }

    /// <summary>
    /// Get the list of pack members from this info.
    /// </summary>
    /// <param name="inCallback">(Optional) Callback if necessary.</param>
    public void GetPackMembers(PackInfo inPackInfo, Action<ICollection<PackMemberInfo>> inCallback = null)
    {
        // If inPackInfo should contain all the information we need.
        if (!inPackInfo.NeedsUpdate && inPackInfo.MemberCount > 0 && inPackInfo.PackMembers.Count > 0)
        {
            // If the count does match up, and it this pack isnt our own pack.
            // Meaning not all of the members are loaded in our pack list.
            if (inPackInfo.MemberCount == inPackInfo.PackMembers.Count || (PackManager.inPack && inPackInfo == PackManager.myPackInfo))
            {
                // Cached members are used when the loaded list is complete, for example
                // MemberCount 12 with 12 loaded, or for our own pack whatever the count.
                if (inCallback != null)
                    inCallback(inPackInfo.PackMembers);
                return;
            }
        }

        // Get them from the server.
        if (inCallback != null)
        {
            // With a callback, a one-shot listener filtered by pack id delivers the reply. The
            // request is sent either way.
            Action<PackMembersMessage> cb = null;
            cb = (m) => { inCallback(m.Members); CoreMessageManager.RemoveListener<PackMembersMessage>("Network.#pm", cb, inPackInfo.packId.ToString()); };
            CoreMessageManager.AddListener<PackMembersMessage>("Network.#pm", cb, inPackInfo.packId.ToString());
        }
        PackXtHandler.RequestPackMembers(inPackInfo.packId);
    }


    /// <summary>
    /// Get the list of buddies for inviting someone to their pack.
    /// </summary>
    /// <param name="inCallback"> Callback with a List of buddies.</param>
    public static void GetBuddyPackList(Action<List<BuddyPackListMessage.Buddy>> inCallback = null)
    {
        // If we have cached our response in the last 5 minutes, lets just use that.
        if (SingletonManagerBase<PackManager>.instance._cachedBuddyPackListResponse != null && Time.time < SingletonManagerBase<PackManager>.instance._lastBuddyPackListTime + LAST_BUDDY_LIST_CACHE_TIME && GlobalSettingsManager.instance.serverTier == ServerTier.PROD)
        {
            // The cache is used only on the PROD tier and within 300 s of the last reply; a reply
            // at Time.time 100 serves calls until 400.
            if (inCallback != null)
                inCallback(SingletonManagerBase<PackManager>.instance._cachedBuddyPackListResponse);
            return;
        }

        Action<BuddyPackListMessage> cb = null;
        // The reply replaces the cache and its time before the callback runs. The listener removes
        // itself, so each call handles one reply.
        cb = (bpl) => 
        {
            SingletonManagerBase<PackManager>.instance._cachedBuddyPackListResponse = bpl.Buddies;
            SingletonManagerBase<PackManager>.instance._lastBuddyPackListTime = Time.time;

            CoreMessageManager.RemoveListener<BuddyPackListMessage>("Network.b#l", cb);

            if (inCallback != null)
                inCallback(SingletonManagerBase<PackManager>.instance._cachedBuddyPackListResponse);
        };

        CoreMessageManager.AddListener<BuddyPackListMessage>("Network.b#l", cb);
        BuddyXtHandler.RequestBuddyPackList();
    }

    /// <summary>
    /// Invite these buddies to our pack.
    /// </summary>
    public static void InviteBuddies(List<BuddyInfo> invitedBuddies)
    {
        // A null or empty list sends nothing and shows no popup.
        if (invitedBuddies != null)
        {
            if (invitedBuddies.Count > 0)
            {
                List<string> listOfUsernames = new List<string>();
                foreach (BuddyInfo info in invitedBuddies)
                {
                    listOfUsernames.Add(info.UserName);
                }

                PackXtHandler.InviteToJoinMyPack(listOfUsernames.ToArray());

                //Popup showing the number of people who were invited.
                string invitedTitle = LocalizationChartData.GetString("46440");
                string inviteText = LocalizationChartData.GetString("46441");
                // The popup reports how many usernames were sent, for example 3 for three buddies.
                inviteText = string.Format(inviteText, listOfUsernames.Count.ToString());
                AJPWWindowManager.QueuePopupOK(inviteText, invitedTitle);
            }
        }
    }

    /// <summary>
    /// Redeem our daily pack chest.
    /// </summary>
    public void RedeemLootChest()
    {
        // Outside a pack nothing is sent. Inside a pack, the flag is cleared right after the
        // request, without waiting for any reply.
        if (!PackManager.inPack)
            return;

        PackXtHandler.RequestPackClaimLoot();

        // For the client side.
        LootChestRedeemed();
    }

    /// <summary>
    /// Redeem our daily gem tree.
    /// </summary>
    public void RedeemGemTree()
    {
        // Same flow as RedeemLootChest, clearing the gem tree flag instead.
        if (!PackManager.inPack)
            return;

        PackXtHandler.RequestPackGemTree();
        GemTreeRedeemed();
    }


    /// <summary>
    /// Open the player profile for the given pack member.
    /// </summary>
    public void OpenPackMember(PackMemberInfo inMemberInfo)
    {
        if (inMemberInfo == null)
            return;

        // Our own entry opens nothing.
        if (inMemberInfo.username != UserInfo.Me.UserName)
        {
            UI_BuddyCard.Open(inMemberInfo.username);
        }
    }

    public static void CreatePack(PackInfo packInfo, Action<PackInfo> inCallback)
    {
        // The one-shot listener is registered before the request goes out and removes itself
        // first, so it handles exactly one reply. Success hands the new pack to the callback;
        // failure shows the matching error popup.
        Action<PackCreateMessage> cb = null;
        cb = (m) => { 
            CoreMessageManager.RemoveListener<PackCreateMessage>("Network.#pc", cb); 
            if (m.Success)
                inCallback(m.Pack);
            else
                PopupPackResponse(m.PackResponse);
        };
        CoreMessageManager.AddListener<PackCreateMessage>("Network.#pc", cb);
        // The request carries the undisplayed name, together with allegiance, lock state and
        // crest.
        PackXtHandler.RequestCreatePack(packInfo.packAllegiance, packInfo.NameNotForDisplay, packInfo.locked, packInfo.crestInfo);
    }

    public static void PopupPackResponse(PackResponse inPackResponse)
    {
        // SUCCESS shows nothing. Each listed error gets its own text, and any value not listed
        // keeps the generic text looked up first.
        if (inPackResponse == PackResponse.SUCCESS)
            return;

        string secondaryText = LocalizationChartData.GetString("45856");
        
        switch (inPackResponse)
        {
            case PackResponse.ERROR_FILTER_FAILED:
                secondaryText = LocalizationChartData.GetString("46816");
                break;
            case PackResponse.ERROR_FULL:
                secondaryText = LocalizationChartData.GetString("46818");
                break;
            case PackResponse.ERROR_INTERNAL:
                secondaryText = LocalizationChartData.GetString("46819");
                break;
            case PackResponse.ERROR_LOCKED:
                secondaryText = LocalizationChartData.GetString("46822");
                break;
            case PackResponse.ERROR_CREST_TAKEN:
                secondaryText = LocalizationChartData.GetString("46823");
                break;
            case PackResponse.ERROR_NAME_TAKEN:
                secondaryText = LocalizationChartData.GetString("46821");
                break;
            case PackResponse.ERROR_NOT_FOUND:
                secondaryText = LocalizationChartData.GetString("46817");
                break;
            case PackResponse.ERROR_UNKNOWN:
                secondaryText = LocalizationChartData.GetString("46820");
                break;
        }

        string primaryText = LocalizationChartData.GetString("17637");
        AJPWWindowManager.QueuePopupOK(secondaryText, primaryText);
    }

    public static void JoinPack(PackInfo packInfo)
    {
        // Non-members only see the upsell.
        if (!UserInfo.Me.User.isMember)
        {
            PackUtils.ShowPackUpsell();
            return;
        }

        // An open pack is joined with a single request. For a locked pack, an existing invite is
        // accepted. Otherwise, if no request is pending, a request is sent, recorded with the
        // current UTC time and announced as Network.#ii. A repeat call with a request pending does
        // nothing.
        if (packInfo.locked)
        {
            if (UserInfo.Me.MyPackInvites.ContainsKey(packInfo.packId))
            {
                PackXtHandler.AcceptInvite(packInfo.packId);
            }
            else if (!UserInfo.Me.MyPackRequests.ContainsKey(packInfo.packId))
            {
                AJPWWindowManager.QueuePopupOK(LocalizationChartData.Format("45822", packInfo.NameForDisplay));
                PackXtHandler.RequestToJoinLockedPack(packInfo.packId);
                PackJoinRequestInfo inviteInfo = new PackJoinRequestInfo
                    (
                        packInfo.packId, 
                        DateTime.UtcNow
                    );
                // Add would throw on a duplicate key, but the ContainsKey check above rules that
                // out.
                UserInfo.Me.MyPackRequests.Add(packInfo.packId, inviteInfo);
                PackInviteInfoMessage msg = new PackInviteInfoMessage(inviteInfo);
                CoreMessageManager.SendMessage("Network.#ii", msg);
            }
        }
        else
        {
            PackXtHandler.RequestJoinPack(packInfo.packId);
        }
    }


    /// <summary>
    /// Rename the Pack
    /// </summary>
    public static void RenamePack(string inNewPackName)
    {
        PackXtHandler.RequestPackRename(inNewPackName);
    }

    /// <summary>
    /// Request to leave the pack
    /// </summary>
    public static void LeavePack()
    {
        // Asks for confirmation with the colored pack name and sends the leave request only on
        // btn_yes. This expects myPackInfo to be set.
        string title = LocalizationChartData.GetString("45866");
        string message = LocalizationChartData.GetString("45867");
        message = string.Format(message, packNameColored + myPackInfo.NameForDisplay + "[-]");
        AJPWWindowManager.QueuePopupYesNo(message, title,
            (s) => { if (s == "btn_yes") { RequestToLeavePack(); } });
    }

    /// <summary>
    /// Request to leave the pack
    /// </summary>
    public static void DisbandPack()
    {
        // Same flow as LeavePack with different text; it also ends in RequestToLeavePack.
        string title = LocalizationChartData.GetString("42258");
        string message = LocalizationChartData.GetString("45872");
        message = string.Format(message, packNameColored + myPackInfo.NameForDisplay + "[-]");
        AJPWWindowManager.QueuePopupYesNo(message, title,
            (s) => { if (s == "btn_yes") { RequestToLeavePack(); } });
    }

    /// <summary>
    /// Send the request to leave the pack.
    /// </summary>
    static void RequestToLeavePack()
    {
        PackXtHandler.RequestLeavePack();
    }

    /// <summary>
    /// Search for a pack
    /// </summary>
    public void SearchForPacks(PackAlpha inPackAlpha, string inPackName, bool inShowLocked = false, Action<PackInfo[]> inCallback = null)
    {
        // This one-shot listener runs alongside OnPackSearch, which MStart subscribed and which
        // caches the results. It has no key, so the next search reply of any origin triggers it
        // and removes it.
        Action<PackSearchMessage> packSearchCallback = null;
        packSearchCallback = (PackSearchMessage msg) => 
            {
                if (inCallback != null)
                {
                    inCallback(msg.Packs);
                }
                CoreMessageManager.RemoveListener<PackSearchMessage>("Network.#ps", packSearchCallback);
            };
            
        CoreMessageManager.AddListener<PackSearchMessage>("Network.#ps", packSearchCallback);

        // Make the request.
        PackXtHandler.RequestSearchPacks(inPackAlpha, inPackName, inShowLocked);
    }


    /// <summary>
    /// Shortcut to set the pack info.
    /// </summary>
    static void SetPackInfo(PackInfo inPackInfo)
    {
        PackManager.AssignPack(inPackInfo);
    }

    /// <summary>
    /// Open the other pack info page.
    /// </summary>
    public static void OpenPackInfo(PackInfo inPackInfo)
    {
        UI_Window_PackInfo.OpenWindow(inPackInfo);
    }

    public static void EditCrest()
    {
        UI_Window_Pack_CrestCreator.OpenWindow(myPackInfo, false);
    }

    /// <summary>
    /// Open pack rename.
    /// </summary>
    public static void OpenPackRename(PackInfo inPackInfo)
    {
        UI_Window_PackName.OpenWindow(inPackInfo, true);
    }

    /// <summary>
    /// Deactivate packs.
    /// Show a popup to the user stating packs are under construction.
    /// If it was toggled on.
    /// And returns true if it opened a popup.
    /// false if chart data was set to false or false if it doesnt matter.
    /// </summary>
    public static bool PopupPacksUnderConstruction()
    {
        // When the chart flag is on, the Packs window closes, the notice is queued and the method
        // returns true. Otherwise nothing happens and it returns false.
        bool packsOn = GlobalChartData.GetBoolWithDefID("46990");
        if (packsOn)
        {
            AJPWWindowManager.CloseWindow(UIWindowId.Packs, true);
            string popupText = LocalizationChartData.GetString("46993");
            AJPWWindowManager.QueuePopupOK(popupText);
            return true;
        }
        return false;
    }

    #endregion
}
