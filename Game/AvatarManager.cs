/*
 * Loads every actor prefab listed in the avatar actor chart into a static lookup keyed by defID,
 * then builds local, networked, clone and dummy avatars from it under a lazily built tree of group
 * transforms. Init starts the download, and FinishCoroutine holds startup until every chart def
 * has an entry, so creation calls made earlier get null. Room joins, lost connections and minigame
 * level loads destroy the group tree and every registered avatar, while world-like level loads
 * rebuild the local avatar at the spawn point. Accessory refreshes are queued and run one at a
 * time, paused while any networked avatar is listed as building; those entries expire five seconds
 * after their last touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AvatarManager : SingletonManagerBase<AvatarManager> {

    /// <summary>
    /// Static, so it outlives a manager instance until ClearBundlePrefabs runs. Keys are chart
    /// defIDs; a value is null when its bundle load returned nothing. An entry is only added when
    /// its key is absent, so the first result for a defID wins.
    /// </summary>
    private static Dictionary<string, GameObject> _actorToBundleIDDefIDPrefabDict = new Dictionary<string, GameObject>();

    /// <summary>
    /// Set at the start of DownloadActorPrefabs and cleared only once every chart def has a key in
    /// the prefab dictionary; FinishCoroutine polls it.
    /// </summary>
    private bool _downloadingActorPrefabs;

    // Transforms that act as anchors for pets or other accoutrements
    private Transform _actorGroup;
    private Transform _avatarGroup;
    private Transform _localGroup;
    private Transform _petGroup;
    private Transform _miniGameGroup;
    private Transform _npcGroup;

    /// <summary>
    /// Filled through RegisterAvatar without duplicates; Clear destroys these actors' GameObjects
    /// and empties the list.
    /// </summary>
    private List<ActorBase> _registeredAvatars = new List<ActorBase>();

    /// <summary>
    /// First-in, first-out queue of avatar objects waiting for UpdateAccessoriesFromInfoCoroutine.
    /// It holds no duplicates, and destroyed objects are pruned on each pass of the processing
    /// loop.
    /// </summary>
    private List<GameObject> _queuedAccessoryInfoUpdates = new List<GameObject>();

    /// <summary>
    /// startTime is set when the actor is added and reset each time AllowBuildNetworkedAvatar is
    /// asked about it; MUpdate drops the item once five seconds pass from that time.
    /// </summary>
    private class BuildingNetworkedAvatarItem {
        public ActorBase actor;
        public float startTime;
    }
    /// <summary>
    /// Order matters: AllowBuildNetworkedAvatar lets only the first two entries proceed.
    /// </summary>
    private List<BuildingNetworkedAvatarItem> _buildingNetworkedAvatars = new List<BuildingNetworkedAvatarItem>();


    public override void Init() {
        // FinishCoroutine waits on the flag this coroutine sets, so initialization does not finish
        // until every actor prefab has settled. Prefabs kept from an earlier manager (before a reset) are dropped first.
        ClearBundlePrefabs();
        GCR.instance.StartCoroutine(DownloadActorPrefabs());
    }

    public override bool HasFinishCoroutine() {
        return true;
    }

    /// <summary>
    /// Yields one frame at a time while prefabs are still loading, and ends at once if they are
    /// already done.
    /// </summary>
    public override System.Collections.IEnumerator FinishCoroutine() {
        while (_downloadingActorPrefabs) {
            yield return null;
        }
    }

    public override void MStart() {
        base.MStart();

        // listen for messages from the server
        CoreMessageManager.AddListener<AvatarCreateMessage>("Network.ac", OnAvatarCreate);
        CoreMessageManager.AddListener<RoomJoinSuccessMessage>("Network.rj.success", OnJoinRoomSuccess); // so we can clean up before instantiating a bunch of avatars
        CoreMessageManager.AddListener("Network.OnSfsConnectionLost", OnLogout); // so we can clean up out bunch of avatars
        CoreMessageManager.AddListener<AvatarUpdateMessage>("Network.au", OnAvatarUpdate);
        CoreMessageManager.AddListener<AvatarSwitchMessage>("Network.as", OnAvatarSwitch);
        CoreMessageManager.AddListener("LevelLoaded", OnLevelLoaded);

        GCR.instance.StartCoroutine(UpdateQueuedAccessoryInfoUpdates());
        GCR.instance.StartCoroutine(UpdateQueuedAccessoryInfoUpdates());
    }

    /// <summary>
    /// Runs forever. Each pass handles at most one avatar, and yielding on its accessory coroutine
    /// means the next avatar does not start until the previous one finishes.
    /// </summary>
    private IEnumerator UpdateQueuedAccessoryInfoUpdates() {
        while (true) {
            // remove destroyed avatars
            for (int i = 0; i < _queuedAccessoryInfoUpdates.Count; i++) {
                // Unity's overloaded equality makes a destroyed GameObject compare equal to null;
                // stepping i back after RemoveAt keeps the element shifted into slot i from being
                // skipped.
                if (null == _queuedAccessoryInfoUpdates[i]) {
                    _queuedAccessoryInfoUpdates.RemoveAt(i);
                    --i;
                }
            }
            // process the first avatar (if we aren't building a networked avatar)
            if (_buildingNetworkedAvatars.Count == 0 && _queuedAccessoryInfoUpdates.Count > 0) {
                GameObject avatarObj = _queuedAccessoryInfoUpdates[0];
                _queuedAccessoryInfoUpdates.RemoveAt(0);
                if (null != avatarObj) {
                    ActorBase avatarObjActor = avatarObj.GetComponent<ActorBase>();
                    if (null != avatarObjActor) {
                        yield return GCR.instance.StartCoroutine(avatarObjActor.UpdateAccessoriesFromInfoCoroutine());
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited. Example: startTime 10.0
    /// and Time.time 15.0 give 5.0, which is at least 5.0, so the item is removed.
    /// </summary>
    public override void MUpdate() {
        // Clear out building networked avatars
        for (int i = _buildingNetworkedAvatars.Count - 1; i >= 0; --i) {
            BuildingNetworkedAvatarItem item = _buildingNetworkedAvatars[i];
            if (Time.time - item.startTime >= 5.0f) {
                _buildingNetworkedAvatars.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns null both for an unknown defID and for a def whose bundle load produced nothing.
    /// </summary>
    private static GameObject GetActorPrefabWithDefID(string inActorPrefabDefID) {
        if (_actorToBundleIDDefIDPrefabDict.ContainsKey(inActorPrefabDefID)) return _actorToBundleIDDefIDPrefabDict[inActorPrefabDefID];
        else return null;
    }

    public static void ClearBundlePrefabs() {
        _actorToBundleIDDefIDPrefabDict.Clear();
    }

    /// <summary>
    /// The loader's callback writes into the local variable. After the yield, whatever it holds,
    /// null included, is stored under the defID, so the wait loop in DownloadActorPrefabs can end
    /// even when a bundle fails to load.
    /// </summary>
    private IEnumerator DownloadActorPrefab(AvatarActorDef inDef) {
        GameObject downloadedActorPrefabObj = null;
        yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(inDef.fullBundleID, (loadedAsset) => { downloadedActorPrefabObj = loadedAsset; }, BundleLoadType.LoadAsset, BundleQueue.HighPriority, AssetQualityLevel.None, true, false));
        if (null != downloadedActorPrefabObj) {
            if (!_actorToBundleIDDefIDPrefabDict.ContainsKey(inDef.defID)) _actorToBundleIDDefIDPrefabDict.Add(inDef.defID, downloadedActorPrefabObj);
        } else {
            if (!_actorToBundleIDDefIDPrefabDict.ContainsKey(inDef.defID)) _actorToBundleIDDefIDPrefabDict.Add(inDef.defID, downloadedActorPrefabObj);
        }
    }

    /// <summary>
    /// Starts one load coroutine per chart def without waiting on any, so the loads run
    /// concurrently, then polls every frame until each defID has a key. With an empty chart the
    /// loop exits on its first check and the flag clears after one frame.
    /// </summary>
    private IEnumerator DownloadActorPrefabs() {
        _downloadingActorPrefabs = true;

        List<AvatarActorDef> actorList = ChartDataObject<AvatarActorDef, AvatarActorChartData>.instance.defList;
        int count = actorList.Count;
        for (int i = 0; i < count; i++) {
            AvatarActorDef def = actorList[i];
            GCR.instance.StartCoroutine(DownloadActorPrefab(def));
        }

        yield return null;

        bool stillDownloading = true;
        while (stillDownloading) {
            stillDownloading = false;
            for (int i = 0; i < count; i++) {
                AvatarActorDef def = actorList[i];
                if (!_actorToBundleIDDefIDPrefabDict.ContainsKey(def.defID)) {
                    stillDownloading = true;
                    break;
                }
            }
            if (stillDownloading) {
                yield return null;
            }
        }

        _downloadingActorPrefabs = false;
    }

    public List<ActorBase> Avatars {
        get { return _registeredAvatars; }
    }

    /// <summary>
    /// The Contains check keeps an actor from being listed twice.
    /// </summary>
    public void RegisterAvatar(ActorBase inActor) {
        if (!_registeredAvatars.Contains(inActor)) _registeredAvatars.Add(inActor);
    }

    public void UnregisterAvatar(ActorBase inActor) {
        if (_registeredAvatars.Contains(inActor)) _registeredAvatars.Remove(inActor);
    }

    private void OnAvatarCreate(AvatarCreateMessage inMessage) {
        // Only create an avatar if im currently in the same room as the message was created on
        if (inMessage.IssRoomID != RealServerManager.RoomId) {
            return;
        }

        AvatarActionDef actionDef = null;
        // The value "0" means the message carries no action; any other ID is looked up in the
        // action chart and may still come back null.
        if (inMessage.ActionDefID != "0") {
            actionDef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(inMessage.ActionDefID);
        }

        // CreateNetworked can return null when the prefab is missing; nothing more is done then.
        Avatar_Network network = CreateNetworked(inMessage.AvatarInfo, inMessage.Position, inMessage.Rotation);
        if (network == null) {
            return;
        }

        if (actionDef != null) {
            network.Action(actionDef);
        }

        if (inMessage.EnvEffect != ActorMoverEnvironmentalEffect.None) {
            // pass through environment effect
            GCR.instance.StartCoroutine(network.Mover.QueueSetEnvironmentalEffect(inMessage.EnvEffect, inMessage.EnvEffectAlpha));
        }
    }

    /// <summary>
    /// Each node of each avatar is forwarded as its own "Network.au.node" tagged message; this
    /// manager applies none of them itself.
    /// </summary>
    private void OnAvatarUpdate(AvatarUpdateMessage inMsg) {
        foreach (AvatarUpdateMessage.Avatar msgAvatar in inMsg.Avatars) {
            foreach (AvatarUpdateNodeMessage avatarItem in msgAvatar.Nodes) {
                CoreMessageManager.SendTaggedMessage("Network.au.node", avatarItem);
            }
        }
    }

    private void OnAvatarSwitch(AvatarSwitchMessage inMsg) {
        // only handle successful switches of my own avatar
        if (!inMsg.Success || inMsg.AvatarInfo.userName != UserInfo.Me.UserName) return;
        // MoveAvatarToFront runs only in real server mode; the viewer's player is destroyed and
        // the user info saved in both modes.
        if (NetworkManager.IsRealServerMode) {
            inMsg.AvatarInfo.userInfo.MoveAvatarToFront(inMsg.AvatarInfo);
        }
        // clear the existing player
        UI_AvatarViewer.instance.DestroyPlayer();
        UI_HUD.instance.UpdateUsernameLabel();
        AccountListManager.instance.SaveAvatarInfo(inMsg.AvatarInfo.userInfo);
    }

    #region Creating the avatars
    /// <summary>
    /// Synchronous creation that returns the actor right away while UpdateAvatarInfo may still be
    /// running; the optional callback is handed to UpdateAvatarInfo. It returns null when the defID
    /// has no loaded prefab, and expects the prefab root to carry an ActorBase.
    /// </summary>
    public static ActorBase CreateAvatarNow(string inActorPrefabDefID, ActorInfo inAvatarInfo, Vector3 inPosition, Quaternion inRotation, System.Action<ActorInfo> inFinishedUpdateCallback = null) {
        GameObject loadedActor = GetActorPrefabWithDefID(inActorPrefabDefID);
        if (null == loadedActor) return null;
        GameObject nActor = GameObject.Instantiate(loadedActor, inPosition, inRotation) as GameObject;
        ActorBase nActorBase = nActor.GetComponent<ActorBase>();
        nActorBase.roomIDAtCreation = RealServerManager.RoomId;
        nActorBase.gameObject.name = "(" + loadedActor.name + ") " + inAvatarInfo.LocalizedName;
        nActorBase.transform.parent = instance.GetActorGroupTransform(nActorBase.parentGroup);
        nActorBase.UpdateAvatarInfo(inAvatarInfo, inFinishedUpdateCallback);
        return nActorBase;
    }

    /// <summary>
    /// Coroutine form of CreateAvatarNow: the callback gets null at once if the prefab is missing,
    /// otherwise it gets the actor only after UpdateAvatarInfo reports completion, one frame or
    /// more later.
    /// </summary>
    public static IEnumerator CreateAvatarAndWait(string inActorPrefabDefID, ActorInfo inAvatarInfo, Vector3 inPosition, Quaternion inRotation, System.Action<ActorBase> inCallback, bool inSkipUpdate = false) {
        // create the avatar
        GameObject loadedActor = GetActorPrefabWithDefID(inActorPrefabDefID);
        if (null == loadedActor) {
            inCallback(null);
            yield break;
        }
        GameObject nActor = GameObject.Instantiate(loadedActor, inPosition, inRotation) as GameObject;
        ActorBase nActorBase = nActor.GetComponent<ActorBase>();
        nActorBase.roomIDAtCreation = RealServerManager.RoomId;
        nActorBase.gameObject.name = "(" + loadedActor.name + ") " + inAvatarInfo.LocalizedName;
        nActorBase.transform.parent = instance.GetActorGroupTransform(nActorBase.parentGroup);
        // wait for it to finish updating
        bool finishedUpdate = false;
        nActorBase.UpdateAvatarInfo(inAvatarInfo, (avInfo) => { finishedUpdate = true; });
        while (!finishedUpdate) {
            yield return null;
        }
        // return the actor
        inCallback(nActorBase);
    }

    /// <summary>
    /// Reuses the user's CurrentAvatar when it is already an Avatar_Network, otherwise instantiates
    /// one. The "AvatarCreated" message is sent for a reused avatar as well as a new one.
    /// </summary>
    public static Avatar_Network CreateNetworked(ActorInfo inActorInfo, Vector3 inPosition, Quaternion inRotation) {
        Avatar_Network newActor = inActorInfo.userInfo.CurrentAvatar as Avatar_Network;
        if (newActor == null) {
            GameObject loadedActor = null;
            // The prefab is chosen by the sign of sfsUserId: zero or more takes one defID,
            // negative takes the other.
            if (inActorInfo.userInfo.sfsUserId >= 0) {
                loadedActor = GetActorPrefabWithDefID("22088");
            } else {
                loadedActor = GetActorPrefabWithDefID("27979");
            }
            if (null == loadedActor) return null;
            GameObject nAvatarObj = GameObject.Instantiate(loadedActor, inPosition, inRotation) as GameObject;
            newActor = nAvatarObj.GetComponent<Avatar_Network>();
            newActor.InitFromCreate(inActorInfo);
            newActor.roomIDAtCreation = RealServerManager.RoomId;
            newActor.gameObject.name = "(" + loadedActor.name + ") " + inActorInfo.LocalizedName;
            newActor.transform.parent = instance.GetActorGroupTransform(newActor.parentGroup);
            newActor.info = inActorInfo;
            newActor.ActorUI.EnableLoadingSpiral();
            // Storing the avatar on the user info makes a later call for the same user reuse it
            // instead of instantiating again.
            inActorInfo.userInfo.CurrentAvatar = newActor;
        }

        CoreMessageManager.SendMessageOld("AvatarCreated", new object[] { "avatar", newActor });

        return newActor;
    }

    /// <summary>
    /// Unlike CreateNetworked, this instantiates a new object on every call, does not store it on
    /// the user info and sends no "AvatarCreated" message.
    /// </summary>
    public static Avatar_FakeClone CreateFakeClone(ActorInfo inActorInfo, Vector3 inPosition, Quaternion inRotation) {
        Avatar_FakeClone newActor = null;
        GameObject loadedActor = null;
        loadedActor = GetActorPrefabWithDefID("38273");

        if (null == loadedActor) return null;
        GameObject nAvatarObj = GameObject.Instantiate(loadedActor, inPosition, inRotation) as GameObject;
        newActor = nAvatarObj.GetComponent<Avatar_FakeClone>();
        newActor.InitFromCreate(inActorInfo);
        newActor.roomIDAtCreation = RealServerManager.RoomId;
        newActor.gameObject.name = "(" + loadedActor.name + ") " + inActorInfo.LocalizedName;
        newActor.transform.parent = instance.GetActorGroupTransform(newActor.parentGroup);
        newActor.info = inActorInfo;
        return newActor;
    }

    /// <summary>
    /// Any existing local avatar is destroyed first. With no logged-in user it switches to fake
    /// server mode and connects before reading the current avatar info.
    /// </summary>
    public static void CreateLocal(Vector3 inPosition, Quaternion inRotation) {
        Avatar_Local.DestroyInstance();
        if (UserInfo.Me.User == null) {
            NetworkManager.SetServerMode(ServerMode.FakeServer);
            NetworkManager.Connect();
        }
        AvatarInfo avInfo = UserInfo.Me.User.CurrentAvInfo;

        AccountListManager.instance.SaveAvatarInfo(avInfo.userInfo);

        Avatar_Local newActor = null;
        // The as cast yields null if the prefab is missing or is not an Avatar_Local, and that
        // null is still stored on the user info and the static instance.
        newActor = CreateAvatarNow("22086", avInfo, inPosition, inRotation, null) as Avatar_Local;
        avInfo.userInfo.CurrentAvatar = newActor;
        Avatar_Local.instance = newActor;
    }

    /// <summary>
    /// Places a random dummy near the manager: x and z are each offset by up to 10 either way, then
    /// snapped to the nearest NavMesh point within 50 units on area mask 1. Example: manager at
    /// (0,0,0) with offsets 3 and -7 gives (3,0,-7) before snapping.
    /// </summary>
    public static void CreateSpeedTestDummy() {
        UserInfo uInfo = UserInfo.Create("Dummy", UserNameStatus.Moderated, -1);
        AvatarInfo avInfo = AvatarInfo.CreateRandom();
        avInfo.userInfo = uInfo;
        Vector3 position = instance.transform.position;
        position = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f) + position.x, position.y, UnityEngine.Random.Range(-10.0f, 10.0f) + position.z);
        NavMeshHit hit;
        NavMesh.SamplePosition(position, out hit, 50, 1);
        position = hit.position;
        Quaternion rotation = instance.transform.rotation;
        CreateAvatarNow("27979", avInfo, position, rotation, null);
    }
    #endregion
    #region Util

    /// <summary>
    /// Each accessor builds the whole group tree on first use, so callers never see an unbuilt
    /// group.
    /// </summary>
    public Transform ActorGroup { get { BuildActorGroup(); return _actorGroup; } }
    public Transform AvatarGroup { get { BuildActorGroup(); return _avatarGroup; } }
    public Transform LocalGroup { get { BuildActorGroup(); return _localGroup; } }
    public Transform PetGroup { get { BuildActorGroup(); return _petGroup; } }
    public Transform MiniGameGroup { get { BuildActorGroup(); return _miniGameGroup; } }
    public Transform NPCGroup { get { BuildActorGroup(); return _npcGroup; } }

    /// <summary>
    /// Only _actorGroup is checked: once it exists the other groups are taken as built. Clear
    /// destroys the root with DestroyImmediate, its children go with it, and _actorGroup then
    /// compares equal to null, so the next access rebuilds the tree.
    /// </summary>
    private void BuildActorGroup() {
        if (null != _actorGroup) return;
        // do some initialization
        GameObject layoutGroupObj = null;
        layoutGroupObj = new GameObject("Actors");
        layoutGroupObj.transform.SetAsFirstSibling();
        _actorGroup = layoutGroupObj.transform;

        layoutGroupObj = new GameObject("NetworkedAvatars");
        _avatarGroup = layoutGroupObj.transform;
        layoutGroupObj = new GameObject("LocalPlayer");
        _localGroup = layoutGroupObj.transform;
        layoutGroupObj = new GameObject("Pets");
        _petGroup = layoutGroupObj.transform;
        layoutGroupObj = new GameObject("MiniGame");
        _miniGameGroup = layoutGroupObj.transform;
        layoutGroupObj = new GameObject("NPCs");
        _npcGroup = layoutGroupObj.transform;

        // The MiniGame group gets no CoreDoNotDestroyOnLoad component, unlike the other five.
        _actorGroup.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();
        _avatarGroup.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();
        _localGroup.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();
        _petGroup.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();
        _npcGroup.gameObject.AddComponent<CoreDoNotDestroyOnLoad>();

        _localGroup.parent = _actorGroup;
        _avatarGroup.parent = _actorGroup;
        _petGroup.parent = _actorGroup;
        _miniGameGroup.parent = _actorGroup;
        _npcGroup.parent = _actorGroup;

        // Each SetAsFirstSibling moves a child to index 0, so the last call ends first, giving
        // LocalPlayer, NetworkedAvatars, Pets, MiniGame, NPCs.
        _npcGroup.SetAsFirstSibling();
        _miniGameGroup.SetAsFirstSibling();
        _petGroup.SetAsFirstSibling();
        _avatarGroup.SetAsFirstSibling();
        _localGroup.SetAsFirstSibling();
    }

    /// <summary>
    /// Any group value not matched below falls back to the root Actors group.
    /// </summary>
    public Transform GetActorGroupTransform(ActorBase.ActorParentGroup inGroup) {
        switch (inGroup) {
            case ActorBase.ActorParentGroup.Actor:
                return ActorGroup;
            case ActorBase.ActorParentGroup.Avatar:
                return AvatarGroup;
            case ActorBase.ActorParentGroup.AvatarLocal:
                return LocalGroup;
            case ActorBase.ActorParentGroup.Pet:
                return PetGroup;
            case ActorBase.ActorParentGroup.MiniGame:
                return MiniGameGroup;
            case ActorBase.ActorParentGroup.NPC:
                return NPCGroup;
        }
        return ActorGroup;
    }

    /// <summary>
    /// Checks run in order: picking the current avatar returns silently, a null or level-disallowed
    /// avatar shows a popup, a minigame level returns silently, and only then is the switch
    /// requested from the server.
    /// </summary>
    public void AvatarSwitch(AvatarInfo inAvInfo) {
        if (inAvInfo == UserInfo.Me.User.CurrentAvInfo) return;
        if (inAvInfo == null || !RoomManager.instance.CurrentLevelDef.IsAvatarAllowed(inAvInfo.defID)) {
            AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("18824"));
            return;
        }
        // dont allow avatar switching in mini games
        LevelDef lDef = RoomManager.instance.CurrentLevelDef;
        if (null != lDef && lDef.levelType == ELevelType.MINIGAME) {
            return;
        }
        // try to switch the avatar
        AvatarXtHandler.RequestSwitchAvatar(inAvInfo.invId);
    }

    /// <summary>
    /// The result can still be null when the user is found but has no avatar object yet.
    /// </summary>
    public static ActorBase GetByUserName(string inUserName) {
        // search all room data
        UserInfo tInfo = UserInfo.GetByUserName(inUserName);
        if (tInfo != null && tInfo.CurrentAvInfo != null) return tInfo.CurrentAvatar;
        // failed to find actor
        return null;
    }

    #endregion
    #region Destroy Avatars
    public override void MOnDestroy() {
        base.MOnDestroy();
        Clear();
    }

    /// <summary>
    /// The group tree goes at once through DestroyImmediate, taking every parented actor with it.
    /// Registered avatars are then destroyed at the end of the frame, with already-destroyed
    /// entries skipped, and the list is emptied.
    /// </summary>
    public static void Clear() {
        if (instance != null) {
            if (instance._actorGroup != null) {
                DestroyImmediate(instance._actorGroup.gameObject);
            }
            for (int i = 0; i < instance._registeredAvatars.Count; i++) {
                ActorBase avatar = instance._registeredAvatars[i];
                if (null == avatar || null == avatar.gameObject) {
                    continue;
                }
                Destroy(avatar.gameObject);
            }
            instance._registeredAvatars.Clear();
        }
    }

    private void OnJoinRoomSuccess(RoomJoinSuccessMessage inMessage) {
        // Clearing here removes the old room's avatars before create messages for the new room
        // arrive.
        Clear();
    }

    // Entering a world, den, party, hideout or tutorial level puts the local avatar on the level's spawn point;
    // entering a minigame takes the world's avatars away.
    private void OnLevelLoaded(Message inMessage) {
        LevelDef level = RoomManager.instance != null ? RoomManager.instance.CurrentLevelDef : null;
        UserInfo me = UserInfo.Me.User;
        if (me == null) return;
        if (me.CurrentAvInfo == null) {
            // Falls back to the first avatar in the list, or null when the list is empty, in which
            // case the check below returns.
            me.CurrentAvInfo = me.GetAvatarByInvId(me.AvatarInvId) ?? (me.AvatarList.Count > 0 ? me.AvatarList[0] : null);
            // The pet switch that came before the avatar was known (PetSwitchMessage kept its id).
            me.CurrentPetInfo = me.GetPetWithInvId(me.PetInvId, true);
        }
        if (level == null || LevelBase.instance == null || me.CurrentAvInfo == null) return;
        // A minigame level holds no world actors (a game puts its own players on its board).
        if (level.levelType == ELevelType.MINIGAME) { Clear(); return; }
        // Level types outside this set keep their existing avatars and get no local avatar.
        if (level.levelType != ELevelType.WORLD && level.levelType != ELevelType.DEN && level.levelType != ELevelType.PARTY && level.levelType != ELevelType.HIDEOUT && level.levelType != ELevelType.TUTORIAL) return;
        Transform spawn = LevelBase.instance.defaultSpawnPoint;
        CreateLocal(spawn.position, spawn.rotation);
        // The spawn yaw is truncated to whole degrees, so 179.6 becomes 179.
        AvatarXtHandler.QueueTeleportUpdateNode(spawn.position, (int)spawn.eulerAngles.y);
    }

    private void OnLogout(Message inMessage) {
        Clear();
    }

    /// <summary>
    /// The Contains check keeps an avatar from being queued twice.
    /// </summary>
    public void QueueAccessoryInfoUpdateWithAvatarObject(GameObject inAvatarObj) {
        if (!_queuedAccessoryInfoUpdates.Contains(inAvatarObj)) {
            _queuedAccessoryInfoUpdates.Add(inAvatarObj);
        }
    }

    /// <summary>
    /// An actor not in the list may always build. A listed actor has its timestamp refreshed and
    /// may build only from the first two slots. Example: with list [A, B, C], A and B get true and
    /// C gets false until A or B is removed or expires.
    /// </summary>
    public bool AllowBuildNetworkedAvatar(ActorBase inActor) {
        for (int i = 0; i < _buildingNetworkedAvatars.Count; i++) {
            BuildingNetworkedAvatarItem item = _buildingNetworkedAvatars[i];
            if (item.actor == inActor) {
                item.startTime = Time.time;
                return (i < 2);
            }
        }
        return true;
    }

    /// <summary>
    /// Repeat adds for the same actor are ignored, so its original startTime stays until
    /// AllowBuildNetworkedAvatar refreshes it.
    /// </summary>
    public void AddBuildNetworkedAvatar(ActorBase inActor) {
        for (int i = 0; i < _buildingNetworkedAvatars.Count; i++) {
            if (_buildingNetworkedAvatars[i].actor == inActor) {
                return;
            }
        }
        _buildingNetworkedAvatars.Add(new BuildingNetworkedAvatarItem() { actor = inActor, startTime = Time.time });
    }

    /// <summary>
    /// Stops at the first match; AddBuildNetworkedAvatar allows no duplicates, so that is the only
    /// entry for the actor.
    /// </summary>
    public void RemoveBuildNetworkedAvatar(ActorBase inActor) {
        for (int i = 0; i < _buildingNetworkedAvatars.Count; i++) {
            if (_buildingNetworkedAvatars[i].actor == inActor) {
                _buildingNetworkedAvatars.RemoveAt(i);
                return;
            }
        }
    }

    #endregion
}
