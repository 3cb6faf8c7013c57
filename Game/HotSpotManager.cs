/*
 * Runs the den hotspot mode: a camera-driven browse that goes from an overall view into a zone,
 * then a single location, where a den accessory can be placed and shown. Setup waits for the room
 * to load, then collects every HotSpotZone and HotSpotLocation in the scene. The current state
 * decides where the camera eases to, whether the level fades, which den items are hidden and which
 * window is open; CloseHotSpot steps back one level at a time. Placement changes go out through
 * SendHotSpotItemStateChange, while world items are rebuilt from the state lists handed to
 * OnHotSpotState_External. Two serializable purchase-receipt shapes close the file.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class HotSpotManager : SingletonManagerBase<HotSpotManager>
{
    /// <summary>
    /// Depth of hotspot browsing, from widest to narrowest; NONE means the mode is closed, and
    /// every other value makes isCustomizing true.
    /// </summary>
    public enum EHotSpotState
    {
        NONE,
        HOTSPOT_OVERALL,
        HOTSPOT_ZONE,
        HOTSPOT_LOCATION
    }

    /// <summary>
    /// When false, entering the overall view hides every den item and returning to NONE shows them
    /// again.
    /// </summary>
    public bool isUpgradableDen;

    public UI_HotSpotLocation uiHotSpotLocationPrefab;
    public UI_HotSpotZone uiHotSpotZonePrefab;

    [RootSelector("Hotspot Icon", "ImageChartData", false, false)]
    public string hotspotImageDefID = "34573";

    private List<HotSpotZone> _hotSpotZones = new List<HotSpotZone>();
    private List<HotSpotLocation> _hotSpotLocations = new List<HotSpotLocation>();

    /// <summary>
    /// Fractions of the UI element's size subtracted from its projected screen point in
    /// SetUIPosition; 0.5 on both axes centres the element on the target.
    /// </summary>
    public float uiOffsetMultipierX = 0.5f;
    public float uiOffsetMultipierY = 0.5f;

    //The current spawned items
    private List<HotSpotItem> _hotSpotItems = new List<HotSpotItem>();

    //The info is different, means actual spawned items are not as up to date as states, if spawned items are up to date, we match the state
    private List<HotspotItemInfo> _currentHotSpotItemInfos = new List<HotspotItemInfo>();
    /// <summary>
    /// Mover state captured on entering hotspot mode, put back on leaving it or when this manager
    /// is destroyed mid-session.
    /// </summary>
    private ActorMoverState _priorMoverState;
    /// <summary>
    /// isCustomizing as of the previous MUpdate, used to act only on the frame where it changes.
    /// </summary>
    private bool _wasCustomizing;

    public Transform cameraMount;
    public GameObject buttonRef;

    /// <summary>
    /// While true, MUpdate eases the player camera toward _mountPosition and _mountRotation every
    /// frame.
    /// </summary>
    private bool _moveCamera;
    private Quaternion _mountRotation;
    private Vector3 _mountPosition;

    /// <summary>
    /// Scales Time.deltaTime into a per-frame lerp fraction; see MUpdate for a worked example.
    /// </summary>
    private float cameraMovementMultiplier = 3f;
    private float cameraRotationMultiplier = 3f;

    /// <summary>
    /// Den items deactivated by the overall view, kept so NONE can reactivate the same objects;
    /// refilled only when the overall state is entered.
    /// </summary>
    private List<GameObject> _tempDenItemList = new List<GameObject>();

    /// <summary>
    /// Camera mode read at start, restored whenever the state returns to NONE.
    /// </summary>
    private PlayerCameraMode _initialCameraMode;

    /// <summary>
    /// Turns true only once SetHotSpotLocationDefs has gathered the scene's zones and locations.
    /// </summary>
    public bool isSetup { get; private set; }

    public bool isCustomizing
    {
        get
        {
            var retVal = false;
            if (currentHotSpotState != EHotSpotState.NONE)
            {
                retVal = true;
            }
            return retVal;
        }
    }

    public List<HotSpotZone> hotSpotZones
    {
        get { return _hotSpotZones; }
    }

    public List<HotSpotLocation> hotSpotLocations
    {
        get { return _hotSpotLocations; }
    }

    public List<HotSpotItem> hotSpotItems
    {
        get { return _hotSpotItems; }
    }

    public List<HotspotItemInfo> currentHotSpotItemInfos
    {
        get { return _currentHotSpotItemInfos; }
    }

    public HotSpotZone currentHotSpotZone { get; private set; }
    public HotSpotLocation currentHotSpotLocation { get; private set; }
    public EHotSpotState currentHotSpotState { get; private set; }

    [Header("Audio")]
    public CoreAudioEvent onLocationAudio;
    public CoreAudioEvent onZoneAudio;
    public CoreAudioEvent onOverallAudio;
    public CoreAudioEvent onCloseAudio;
    public CoreAudioEvent onItemSpawned;

    /// <summary>
    /// Starts the scene scan and the HUD icon wait as coroutines, so neither blocks start-up; the
    /// listeners added here are removed in MOnDestroy.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        isSetup = false;
        StartCoroutine(SetHotSpotLocationDefs());

        _initialCameraMode = PlayerCamera.instance.Mode;
        CoreMessageManager.AddListener<DenHotspotItemBuyMessage>("Network.dob", OnHotSpotItemBuy, string.Empty);
        CoreMessageManager.AddListener("OnInventoryUpdate", OnInventoryUpdate, string.Empty);
        StartCoroutine(SetIcon());
    }

    /// <summary>
    /// Puts back the avatar's mover state if destruction happens mid-session, forces the NONE state
    /// so the camera mode, touch mode, hidden den items and window are restored, then drops the
    /// listeners and the HUD icon.
    /// </summary>
    public override void MOnDestroy()
    {
        base.MOnDestroy();
        if (isCustomizing && Avatar_Local.instance != null && Avatar_Local.instance.Mover != null && Avatar_Local.instance.Mover.State != _priorMoverState)
        {
            Avatar_Local.instance.Mover.State = _priorMoverState;
        }
        _moveCamera = false;
        SetHotSpotState(EHotSpotState.NONE);
        CoreMessageManager.RemoveListener<DenHotspotItemBuyMessage>("Network.dob", OnHotSpotItemBuy, string.Empty);
        CoreMessageManager.RemoveListener("OnInventoryUpdate", OnInventoryUpdate, string.Empty);

        if (UI_HUD.instance != null)
        {
            UI_HUD.instance.SetHotspotIcon(null);
        }
    }

    /// <summary>
    /// Polls once per frame until the HUD exists, then hands it the icon def ID.
    /// </summary>
    IEnumerator SetIcon()
    {
        while (UI_HUD.instance == null)
        {
            yield return null;
        }

        UI_HUD.instance.SetHotspotIcon(this.hotspotImageDefID);
    }

    private void OnInventoryUpdate(Message inMessage)
    {
    }

    /// <summary>
    /// Public entry for incoming hotspot state lists; the rebuild itself is in OnHotSpotState.
    /// </summary>
    public void OnHotSpotState_External(DenHotspotStateMessage inMessage)
    {
        OnHotSpotState(inMessage);
    }

    private bool RoomAtLocation(HotSpotLocationDef inLocationDef)
    {
        return true;
    }

    /// <summary>
    /// Linear search by reference on the location def; returns null when no scene location uses it.
    /// </summary>
    private HotSpotLocation GetHotSpotLocation(HotSpotLocationDef inLocationDef)
    {
        HotSpotLocation retVal = null;

        for (var ii = 0; ii < hotSpotLocations.Count; ii++)
        {
            if (hotSpotLocations[ii].hotSpotLocationDef == inLocationDef)
            {
                retVal = hotSpotLocations[ii];
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Toggles placement of one inventory item at a location, defaulting to the current location.
    /// If the location already shows this same item and it is spawned, the item is destroyed and
    /// the location cleared; in every other case a state change is sent. When the target is empty
    /// but the item sits at another location, that other location is cleared first so the item is
    /// not shown twice.
    /// </summary>
    public void SpawnHotSpotItemInWorld(HotspotItemInfo inInfo, HotSpotLocation inHotSpotLocation = null)
    {
        HotSpotLocation hotspotLocation = null;
        if (inHotSpotLocation == null)
        {
            hotspotLocation = GetHotSpotLocation(currentHotSpotLocation.hotSpotLocationDef);
        }
        else
        {
            hotspotLocation = inHotSpotLocation;
        }

        //This check is just so when you spawn the thing, it doesn't refresh every hotspot everywhere
        var isDifferent = false;
        HotSpotItem hotSpotItem = null;

        // Finds an already spawned copy of this inventory item, matched by invId.
        for (var i = 0; i < _hotSpotItems.Count; i++)
        {
            if (_hotSpotItems[i].hotSpotItemInfo.invId == inInfo.invId)
            {
                hotSpotItem = _hotSpotItems[i];
                break;
            }
        }

        if (hotspotLocation != null && hotspotLocation.currentHotspotItemInfo == null)
        {
            if (hotSpotItem != null)
            {
                ClearHotSpotLocation(hotSpotItem.hotSpotLocation);
                isDifferent = true;
            }
            else
            {
                isDifferent = true;
            }
        }
        else if (hotspotLocation != null && hotspotLocation.currentHotspotItemInfo != null && hotspotLocation.currentHotspotItemInfo.invId == inInfo.invId)
        {
            if (hotSpotItem != null)
            {
                isDifferent = false;
            }
            else
            {
                isDifferent = true;
            }
        }
        else
        {
            isDifferent = true;
        }

        if (isDifferent)
        {
            SendHotSpotItemStateChange(hotspotLocation.hotSpotLocationDefID, inInfo.invId);
        }
        else
        {
            // Removal path: destroys the spawned object, clears the stored state for the location,
            // and forgets the location's info.
            Destroy(hotSpotItem.gameObject);
            DenXtHandler.ClearHotspotState(hotspotLocation.hotSpotLocationDefID);
            hotspotLocation.SetCurrentHotSpotInfo(null);
        }
    }

    public void ClearAllHotSpots()
    {
        StartCoroutine(ClearAllHotSpotsCoroutine());
    }

    /// <summary>
    /// Clears one location and then waits three frames before the next, so four locations take
    /// twelve frames in total.
    /// </summary>
    private IEnumerator ClearAllHotSpotsCoroutine()
    {
        for (var ii = 0; ii < hotSpotLocations.Count; ii++)
        {
            ClearHotSpotLocation(hotSpotLocations[ii]);
            yield return null;
            yield return null;
            yield return null;
        }
    }

    /// <summary>
    /// Looks up the HotSpotItem before destroying the spawn point's children, since afterwards it
    /// could not be found to drop from the tracked list.
    /// </summary>
    public void ClearHotSpotLocation(HotSpotLocation inHotSpotLocation)
    {
        if (inHotSpotLocation == null)
        {
            return;
        }

        HotSpotItem hotspotItem = null;

        if (inHotSpotLocation.spawnLocation.childCount > 0)
        {
            hotspotItem = inHotSpotLocation.spawnLocation.GetComponentInChildren<HotSpotItem>();
            SharedUtils.DestroyChildren(inHotSpotLocation.spawnLocation);
        }

        hotSpotItems.Remove(hotspotItem);
        DenXtHandler.ClearHotspotState(inHotSpotLocation.hotSpotLocationDefID);
        inHotSpotLocation.SetCurrentHotSpotInfo(null);
    }

    /// <summary>
    /// Builds one world item at a location. Bails out without spawning if the info, location,
    /// accessory def or loaded data object is missing. Any existing children of the spawn point are
    /// destroyed first, waiting one frame because Unity destroys objects at the end of the frame.
    /// The new object is parented with zero local position, identity rotation and unit scale so it
    /// sits exactly on the spawn point, then registered in _hotSpotItems.
    /// </summary>
    public IEnumerator SpawnHotSpotItemInWorldCoroutine(HotspotItemInfo inInfo, HotSpotLocationDef inLocationDef)
    {
        if (inInfo == null)
        {
            yield break;
        }

        if (!RoomAtLocation(inLocationDef))
        {
            yield break;
        }

        var hotSpotLocation = GetHotSpotLocation(inLocationDef);

        if (hotSpotLocation == null)
        {
            yield break;
        }

        var denDef = inInfo.def as DenAccessoryDef;

        if (denDef == null)
        {
            yield break;
        }

        DenAccessoryDataObject denAccDataObject = null;
        // Waits for the nested loader coroutine; the callback stores the result, and a null result
        // ends the spawn below.
        yield return StartCoroutine(Interactable.GetDenAccessoryDataObject(denDef, (denAccData) =>
        {
            denAccDataObject = denAccData;
        }));

        if (denAccDataObject == null)
        {
            yield break;
        }

        if (hotSpotLocation.spawnLocation.childCount > 0)
        {
            SharedUtils.DestroyChildren(hotSpotLocation.spawnLocation);
            yield return null;
        }

        var hotSpotItemObj = new GameObject("HotSpotItem-" + denDef.defName);
        hotSpotItemObj.transform.parent = hotSpotLocation.spawnLocation;
        hotSpotItemObj.transform.localPosition = CoreSharedUtils.Zero;
        hotSpotItemObj.transform.localRotation = CoreSharedUtils.Identity;
        hotSpotItemObj.transform.localScale = CoreSharedUtils.One;

        var cHotSpotItem = hotSpotItemObj.AddComponent<HotSpotItem>();
        cHotSpotItem.Setup(denAccDataObject, inInfo, hotSpotLocation);

        _hotSpotItems.Add(cHotSpotItem);
    }

    /// <summary>
    /// Projects a world transform into screen space and offsets by a fraction of the UI size. With
    /// a screen point of (400, 300), a size of 100 by 40 and both multipliers at 0.5, the anchored
    /// position becomes (350, 280).
    /// </summary>
    public void SetUIPosition(Transform inTransform, RectTransform inRectTransform)
    {
        if (PlayerCamera.instance == null)
        {
            return;
        }


        Vector3 uiPos = RectTransformUtility.WorldToScreenPoint(PlayerCamera.instance.CachedCamera, inTransform.position);
        var sizeX = inRectTransform.sizeDelta.x;
        var sizeY = inRectTransform.sizeDelta.y;

        uiPos.x -= sizeX * uiOffsetMultipierX;
        uiPos.y -= sizeY * uiOffsetMultipierY;

        inRectTransform.anchoredPosition = uiPos;
    }

    /// <summary>
    /// Destroys spawned items whose location appears in the incoming state list, and drops
    /// destroyed or null entries, so the new states can be spawned without leftovers.
    /// </summary>
    private void ClearHotSpotItems(List<HotspotLocationState> inStateList)
    {
        //We can't loop through the hotspotitems and spawn the new one immediately
        //because if we remove a hotspotItem index from list we can possibly miss another
        //one

        for (var i = _hotSpotItems.Count - 1; i >= 0; i--)
        {
            var hsi = _hotSpotItems[i];

            if (hsi == null)
            {
                _hotSpotItems.RemoveAt(i);
                continue;
            }

            for (var j = 0; j < inStateList.Count; j++)
            {
                var stateItem = inStateList[j];

                if (stateItem == null)
                {
                    continue;
                }

                if (hsi.hotSpotLocation.hotSpotLocationDefID == stateItem.hotspotLocationDefId)
                {
                    _hotSpotItems.Remove(hsi);
                    Destroy(hsi.gameObject);
                }
            }
        }
    }


    /// <summary>
    /// Rebuilds world items from a state list: old items at the named locations are removed first,
    /// then each state is resolved into an item info with its four colours and inventory ID. A
    /// state is skipped when its accessory def, item info or location def cannot be found. Each
    /// surviving state starts its own spawn coroutine, so spawns run side by side rather than in
    /// order.
    /// </summary>
    private void OnHotSpotState(DenHotspotStateMessage inMessage)
    {
        var states = inMessage.States;

        ClearHotSpotItems(states);

        for (var stIx = 0; stIx < states.Count; stIx++)
        {
            var state = states[stIx];

            string hotspotLocationDefId = state.hotspotLocationDefId;
            string color1 = state.color1DefId;
            string color2 = state.color2DefId;
            string color3 = state.color3DefId;
            string color4 = state.color4DefId;
            int invId = state.invId;
            var def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(state.denItemDefId, true);

            if (def == null)
            {
                continue;
            }

            HotspotItemInfo hotSpotItem = StoreManager.GetHotSpotItemInfo(def, 0);

            if (hotSpotItem == null)
            {
                continue;
            }

            hotSpotItem.color1DefID = color1;
            hotSpotItem.color2DefID = color2;
            hotSpotItem.color3DefID = color3;
            hotSpotItem.color4DefID = color4;
            hotSpotItem.invId = invId;

            //Set Location Items
            var hotSpotLocationDef = ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>.GetDefWithDefID(hotspotLocationDefId, true);

            if (hotSpotLocationDef == null)
            {
                continue;
            }

            StartCoroutine(SpawnHotSpotItemInWorldCoroutine(hotSpotItem, hotSpotLocationDef));
        }
    }

    /// <summary>
    /// Only successful purchases continue; failures are ignored here.
    /// </summary>
    private void OnHotSpotItemBuy(DenHotspotItemBuyMessage inMsg)
    {
        if (inMsg.Success)
        {
            StartCoroutine(OnHotSpotItemBuyCoroutine(inInvID: inMsg.InventoryID));
        }
    }

    /// <summary>
    /// Places a newly bought item at the location that is current when the coroutine starts. It
    /// polls the user's inventory once per frame until the item with this ID appears, then sends
    /// the state change and reruns SetHotSpotLocation so the location's inventory view includes the
    /// new item.
    /// </summary>
    private IEnumerator OnHotSpotItemBuyCoroutine(int inInvID)
    {
        if (currentHotSpotLocation == null)
        {
            yield break;
        }

        var hotSpotLocationDef = currentHotSpotLocation.hotSpotLocationDef;

        if (hotSpotLocationDef == null)
        {
            yield break;
        }

        var hotSpotItemInfo = UserInfo.Me.User.GetHotspotItemByInvId(inInvID);

        while (hotSpotItemInfo == null)
        {
            hotSpotItemInfo = UserInfo.Me.User.GetHotspotItemByInvId(inInvID);
            yield return null;
        }

        if (hotSpotItemInfo == null)
        {
            yield break;
        }

        SendHotSpotItemStateChange(hotSpotLocationDef.defID, inInvID);

        if (UI_Window_HotspotMode.instance != null && currentHotSpotLocation != null)
        {
            SetHotSpotLocation(currentHotSpotLocation);
        }
    }

    /// <summary>
    /// Plays the spawn sound and records the placement through DenXtHandler; within this class the
    /// world object itself is spawned only from OnHotSpotState.
    /// </summary>
    public void SendHotSpotItemStateChange(string inLocationDefID, int inInvID)
    {
        if (onItemSpawned != null)
        {
            onItemSpawned.Execute(gameObject);
        }

        DenXtHandler.SetHotspotState(inLocationDefID, inInvID);
    }

    /// <summary>
    /// Leaves hotspot mode entirely in one step, unlike CloseHotSpot which goes back one level.
    /// </summary>
    public void Close()
    {
        SetHotSpotState(EHotSpotState.NONE);
    }

    /// <summary>
    /// Waits until the room manager exists and has a level def, then gathers every HotSpotZone and
    /// HotSpotLocation in the scene. Setting NONE before isSetup puts camera, touch mode and window
    /// into their idle state.
    /// </summary>
    private IEnumerator SetHotSpotLocationDefs()
    {
        while (SingletonManagerBase<RoomManager>.instance == null)
        {
            yield return null;
        }

        while (SingletonManagerBase<RoomManager>.instance.CurrentLevelDef == null)
        {
            yield return null;
        }

        var hotSpotLocationDefs = ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>.GetDefIDs();

        for (var i = 0; i < hotSpotLocationDefs.Count; i++)
        {
            var hotSpotLocationDef = ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>.GetDefWithDefID(hotSpotLocationDefs[i], true);

            var denDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(hotSpotLocationDef.denRef, true);

            if (denDef == null)
            {
                continue;
            }

            var levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(denDef.levelRef, true);
        }

        // AddRange appends, so these lists are filled once per run of this coroutine.
        var cHotSpotZones = Object.FindObjectsOfType<HotSpotZone>();
        _hotSpotZones.AddRange(cHotSpotZones);

        var cHotSpotLocations = Object.FindObjectsOfType<HotSpotLocation>();
        _hotSpotLocations.AddRange(cHotSpotLocations);

        SetHotSpotState(EHotSpotState.NONE);
        isSetup = true;
    }

    /// <summary>
    /// Each frame: on a change in isCustomizing, swaps the avatar mover into or out of the HotSpot
    /// state; updates the hotspot button; refreshes the snapshot of placed item infos; and, while a
    /// mount target is set, eases the camera toward it.
    /// </summary>
    public override void MUpdate()
    {
        base.MUpdate();

        if (DenManager.instance == null)
        {
            return;
        }

        // Acts only on the frame where the mode opens or closes, so the mover state is captured
        // and restored once instead of being overwritten each frame.
        if (_wasCustomizing != isCustomizing)
        {
            if (Avatar_Local.instance != null && Avatar_Local.instance.Mover)
            {
                // The state read before any change, kept as the prior state when entering.
                var restoreState = Avatar_Local.instance.Mover.State;
                if (isCustomizing)
                {
                    _priorMoverState = restoreState;
                    if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null && Avatar_Local.instance.Mover.State != ActorMoverState.HotSpot)
                    {
                        Avatar_Local.instance.Mover.State = ActorMoverState.HotSpot;
                    }
                }
                else
                {
                    Avatar_Local.instance.Mover.State = _priorMoverState;
                }
            }
            _wasCustomizing = isCustomizing;
        }
        
        // The button shows only when hotspot mode is closed, the den is not being customized and
        // DenManager.MyDen is set.
        SharedUtils.SetActiveUI(buttonRef, currentHotSpotState == EHotSpotState.NONE && !DenManager.instance.isCustomizing && DenManager.MyDen);

        var tempHotSpotItemInfos = new List<HotspotItemInfo>();

        for (var ii = 0; ii < hotSpotLocations.Count; ii++)
        {
            if (hotSpotLocations[ii].currentHotspotItemInfo != null)
            {
                tempHotSpotItemInfos.Add(hotSpotLocations[ii].currentHotspotItemInfo);
            }
        }

        // Swaps in a new list each frame, so a reference taken earlier keeps the older snapshot.
        _currentHotSpotItemInfos = tempHotSpotItemInfos;

        if (!_moveCamera)
        {
            return;
        }

        var cameraPos = PlayerCamera.instance.transform.position;
        // The lerp fraction is multiplier times frame time: at 60 fps, 3 × 0.0167 ≈ 0.05, so the
        // camera closes about 5% of the remaining gap each frame, slowing as it nears the mount.
        cameraPos = Vector3.Lerp(cameraPos, _mountPosition, cameraMovementMultiplier * Time.deltaTime);
        PlayerCamera.instance.transform.position = cameraPos;

        var cameraRot = PlayerCamera.instance.transform.rotation;
        cameraRot = Quaternion.Lerp(cameraRot, _mountRotation, cameraRotationMultiplier * Time.deltaTime);
        PlayerCamera.instance.transform.rotation = cameraRot;
    }

    /// <summary>
    /// Applies a state and its camera target. LOCATION and ZONE read currentHotSpotLocation and
    /// currentHotSpotZone, so those must be set before this call, as SetHotSpotLocation and
    /// SetHotSpotZone do. Going up a level clears the narrower selections: ZONE clears the
    /// location, OVERALL clears both.
    /// </summary>
    private void SetHotSpotState(EHotSpotState inHotSpotState)
    {
        currentHotSpotState = inHotSpotState;

        switch (currentHotSpotState)
        {
            case EHotSpotState.HOTSPOT_LOCATION:
                _mountPosition = currentHotSpotLocation.cameraMount.position;
                // LookAt rotates the location's own mount toward the spawn point before its
                // rotation is read as the camera target.
                currentHotSpotLocation.cameraMount.LookAt(currentHotSpotLocation.spawnLocation.position);
                _mountRotation = currentHotSpotLocation.cameraMount.rotation;
                _moveCamera = true;
                FadeLevel(true);
                break;
            case EHotSpotState.HOTSPOT_ZONE:
                _mountPosition = currentHotSpotZone.cameraMount.position;
                _mountRotation = currentHotSpotZone.cameraMount.rotation;
                currentHotSpotLocation = null;
                _moveCamera = true;
                FadeLevel(true);
                break;
            case EHotSpotState.HOTSPOT_OVERALL:
                _mountPosition = cameraMount.position;
                _mountRotation = cameraMount.rotation;
                currentHotSpotLocation = null;
                currentHotSpotZone = null;
                _moveCamera = true;
                FadeLevel(false);

                // Collects live den item objects first, then deactivates them, so the list keeps
                // exactly the objects that NONE reactivates.
                if (!isUpgradableDen)
                {
                    _tempDenItemList.Clear();
                    for (var i = 0; i < SingletonManagerBase<DenItemManager>.instance.denItems.Count; i++)
                    {
                        if (SingletonManagerBase<DenItemManager>.instance.denItems[i] != null)
                        {
                            _tempDenItemList.Add(SingletonManagerBase<DenItemManager>.instance.denItems[i].gameObject);
                        }
                    }
                    for (var i = 0; i < _tempDenItemList.Count; i++)
                    {
                        CoreSharedUtils.SetActive(_tempDenItemList[i], false);
                    }
                }

                if (onOverallAudio != null)
                {
                    onOverallAudio.Execute(gameObject);
                }

                break;
            // Restores the start-up camera mode and a fixed touchable mode, shows hidden den items
            // again, removes the fade and closes the hotspot window; the camera stops easing,
            // staying where it last was.
            case EHotSpotState.NONE:
                _moveCamera = false;
                if (PlayerCamera.instance != null)
                {
                    PlayerCamera.instance.Mode = _initialCameraMode;
                }
                if (SingletonManagerBase<TouchManager>.instance != null)
                {
                    SingletonManagerBase<TouchManager>.instance.CurrentTouchableMode = ChartDataObject<TouchableModeDef, TouchableModeChartData>.GetDefWithDefID("34322", true);
                }
                if (!isUpgradableDen)
                {
                    for (var i = 0; i < _tempDenItemList.Count; i++)
                    {
                        CoreSharedUtils.SetActive(_tempDenItemList[i], true);
                    }
                }
                
                FadeLevel(false);
                AJPWWindowManager.CloseWindow("UI_Window_HotspotMode", true);

                break;
        }
    }


    /// <summary>
    /// Passes the fade flag on only when a level exists; with none, the call does nothing.
    /// </summary>
    private void FadeLevel(bool inValue)
    {
        if (LevelBase.instance != null)
        {
            LevelBase.instance.FadeLevel(inValue);
        }
    }

    /// <summary>
    /// Entry into hotspot mode: switches camera and touch modes, opens the hotspot window and
    /// closes other open windows before applying the overall state.
    /// </summary>
    private void SetHotSpotOverall()
    {
        PlayerCamera.instance.Mode = PlayerCameraMode.HotSpot;
        SingletonManagerBase<TouchManager>.instance.CurrentTouchableMode =
            ChartDataObject<TouchableModeDef, TouchableModeChartData>.GetDefWithDefID("34487", true);
        AJPWWindowManager.OpenWindow<UI_Window_HotspotMode>("UI_Window_HotspotMode", null);

        AJPWWindowManager.CloseWindow("UI_Window_BuddyCard", true);
        AJPWWindowManager.CloseWindow("UI_Window_Emotes", true);
        AJPWWindowManager.CloseWindow("UI_Window_Actions", true);
        UI_Window_BubbleChat.CloseWindow();

        SetHotSpotState(EHotSpotState.HOTSPOT_OVERALL);
    }

    /// <summary>
    /// Expects the hotspot window to be open already, since it is fetched and set up for the zone
    /// before the state change.
    /// </summary>
    public void SetHotSpotZone(HotSpotZone inZone)
    {
        currentHotSpotZone = inZone;
        var hotSpotUI = AJPWWindowManager.GetWindow("UI_Window_HotspotMode") as UI_Window_HotspotMode;
        hotSpotUI.Setup(inZone);
        SetHotSpotState(EHotSpotState.HOTSPOT_ZONE);

        if (onZoneAudio != null)
        {
            onZoneAudio.Execute(gameObject);
        }
    }

    /// <summary>
    /// Records the location before SetHotSpotState reads it, and refills the window's inventory for
    /// that location.
    /// </summary>
    public void SetHotSpotLocation(HotSpotLocation inLocation)
    {
        currentHotSpotLocation = inLocation;
        var hotSpotUI = AJPWWindowManager.GetWindow("UI_Window_HotspotMode") as UI_Window_HotspotMode;
        hotSpotUI.SetupInventory(inLocation);
        SetHotSpotState(EHotSpotState.HOTSPOT_LOCATION);

        if (onLocationAudio != null)
        {
            onLocationAudio.Execute(gameObject);
        }
    }

    /// <summary>
    /// Steps back one level: location to zone, zone to overall, overall to closed. From NONE no
    /// state changes, but the close sound still plays.
    /// </summary>
    public void CloseHotSpot()
    {
        switch (currentHotSpotState)
        {
            case EHotSpotState.HOTSPOT_LOCATION:
                SetHotSpotState(EHotSpotState.HOTSPOT_ZONE);
                break;
            case EHotSpotState.HOTSPOT_ZONE:
                SetHotSpotState(EHotSpotState.HOTSPOT_OVERALL);
                break;
            case EHotSpotState.HOTSPOT_OVERALL:
                SetHotSpotState(EHotSpotState.NONE);
                break;
        }

        if (onCloseAudio != null)
        {
            onCloseAudio.Execute(gameObject);
        }
    }

    /// <summary>
    /// Ignored while there is no den manager or the den is being customized.
    /// </summary>
    public void BtnClicked_HotSpotButton()
    {
        if (DenManager.instance == null || DenManager.instance.isCustomizing)
        {
            return;
        }

        SetHotSpotOverall();
    }

    /// <summary>
    /// Editor aid: marks the overall camera mount with an icon and a 5-unit line along its forward
    /// axis, then resets Gizmos.color to white so later gizmos are not tinted.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (cameraMount == null)
        {
            return;
        }

        Gizmos.DrawIcon(cameraMount.position, "icn_hotspotmanagercamera.png", true);
        var forwardPoint = cameraMount.position + (cameraMount.forward * 5);
        Gizmos.color = SharedUtils.SetColor(255, 153, 51);
        Gizmos.DrawLine(cameraMount.position, forwardPoint);
        Gizmos.color = Color.white;
    }
}

/// <summary>
/// Serializable shape of one store purchase record, with the store's receipt fields nested in
/// Payload.
/// </summary>
[System.Serializable]
internal class AmazonPurchaseData
{
    public string Store;
    public string TransactionID;
    public AmazonPurchaseJson Payload;

    [System.Serializable]
    public struct AmazonPurchaseJson
    {
        public bool betaProduct;
        public string cancelDate;
        public string parentProductId;
        public string productType;
        /// <summary>
        /// Kept as a number here, while the other record shape below keeps its purchase time as a
        /// string.
        /// </summary>
        public long purchaseDate;
        public int quantity;
        public string receiptId;
        public string renewalDate;
        public string term;
        public string termSku;
        public bool testTransaction;
    }
}

/// <summary>
/// Serializable shape of another store purchase record, whose Payload pairs the receipt fields with
/// a signature string.
/// </summary>
[System.Serializable]
internal class GooglePurchaseData
{
    public string Store;
    public string TransactionID;
    public GooglePurchasePayload Payload;

    [System.Serializable]
    public struct GooglePurchaseJson
    {
        public bool autoRenewing;
        public string orderId;
        public string packageName;
        public string productId;
        public string purchaseTime;
        public string purchaseState;
        public string developerPayload;
        public string purchaseToken;
    }

    /// <summary>
    /// Wraps the receipt fields in json alongside the signature, nesting one level deeper than the
    /// record shape above.
    /// </summary>
    [System.Serializable]
    public struct GooglePurchasePayload
    {
        public GooglePurchaseJson json;
        public string signature;
    }
}
