/*
 * Turns a den accessory reference and color index into a built, interactive scene object. Spawn
 * creates the holder and sets denAccessoryRef and colorIdx. MStart then resolves the accessory
 * info and starts InitializeDenItem, which loads and colors the model, builds the store pivot,
 * colliders and perches, and then spawns the social objects, portal and attachments from the
 * loaded data object. Most of those steps read the private _denAccessoryDataObject, so they depend
 * on LoadDenAccessoryModel having run first. The public static helpers take the target GameObject
 * as a parameter, and SpawnPortal and CanClimb also accept a DenItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Interactable : ManagedBehaviour
{
    /// <summary>
    /// Lower-cased animation names of the avatar actions this accessory supports, filled by
    /// AddDenAccessorySocialActions.
    /// </summary>
    private System.Collections.Generic.List<string> socialActions = new System.Collections.Generic.List<string>();

    [RootSelectorAttribute("DenAccessoryRef", "DenAccessoryChartData", false, false)]
	public string denAccessoryRef;

    private int colorIdx;
    private DenAccessoryDataObject _denAccessoryDataObject;

    /// <summary>
    /// One flag per socialInfo entry, true while that entry's interactive threshold is met;
    /// UpdateSocialActions pads and sets it and PlayAnimation reads it.
    /// </summary>
    private List<bool> _interacting = new List<bool>();
    private float _stayTimeStep;
    private List<Renderer> _renderers = new List<Renderer>();
    private Animation _animation;

    public Transform storePivot { get; private set; }
    public SphereCollider sphereCollider { get; private set; }
    public MeshCollider meshCollider { get; private set; }
    public BoxCollider boxCollider { get; private set; }

    public bool isCustomizing
    {
        // True when either the room or the minigame hot spot manager exists and is customizing; a
        // missing manager counts as not customizing.
        get
        {
            bool roomCustomizing = DenManager.instance != null && DenManager.instance.isCustomizing;
            bool minigameCustomizing = HotSpotManager.instance != null && HotSpotManager.instance.isCustomizing;
            return roomCustomizing || minigameCustomizing;
        }
    }

    private List<Renderer> GetRenderers()
    {
        // An empty list means the search runs again on the next call, so an object with no
        // renderers is searched every time.
        if (_renderers.Count == 0)
        {
            _renderers = gameObject.transform.GetAllComponentsOfType<Renderer>();
        }
        return _renderers;
    }

    public DenAccessoryInfo denAccessoryInfo { get; private set; }

    public List<GameObject> interactiveDenAccessoryObjects { get; private set; }

    public List<GameObject> attachedObjects { get; private set; }

    public static void Spawn(string inDefID, int inColorIdx = 0, Transform inParent = null)
    {
		// The callback does nothing; the overload only exists to reuse OnCreated.
		Action<Interactable> cb = delegate (Interactable interactable)
        {
        };
        OnCreated(inDefID, inColorIdx, inParent, cb);
    }

    private static void OnCreated(string inDefID, int inColorIdx = 0, Transform inParent = null, Action<Interactable> inResultCallback = null)
    {
        Interactable interactable = null;
        // The new object is not parented to inParent; only its world position, rotation and scale
        // are copied, and the parent's localScale is applied as the new object's local scale.
        GameObject interactableGameObj = new GameObject("Interactable");
        if (inParent != null)
        {
            interactableGameObj.transform.position = inParent.position;
            interactableGameObj.transform.localScale = inParent.localScale;
            interactableGameObj.transform.rotation = inParent.rotation;
        }
        interactable = interactableGameObj.AddComponent<Interactable>();
        // MStart reads these two fields, so they must be set before it runs.
        interactable.denAccessoryRef = inDefID;
        interactable.colorIdx = inColorIdx;

        if (inResultCallback != null)
        {
            inResultCallback(interactable);
        }
    }

    public override void MStart()
    {
        base.MStart();

        // Info already set is kept; otherwise it is looked up by reference and color index, and a
        // failed lookup leaves the object bare with no model or colliders.
        if (denAccessoryInfo == null)
        {
            DenAccessoryInfo info = StoreManager.GetDenAccessoryInfo(denAccessoryRef, colorIdx);
            if (info == null)
            {
                return;
            }
            denAccessoryInfo = info;
        }

        StartCoroutine(InitializeDenItem());
    }

    /// <summary>
    /// The coroutine suspends while the object is inactive in the hierarchy, so a hidden parent
    /// delays the whole build until it is shown.
    /// </summary>
    IEnumerator InitializeDenItem()
    {
        while (!gameObject.activeInHierarchy) yield return null;

        Loading(true);

        // The root gets a kinematic, gravity-free rigidbody, so physics does not move the
        // accessory while its colliders still take part in collision queries.
        Rigidbody rb = gameObject.AddComponent<Rigidbody>();
        SetRigidbodyValues(rb);
        yield return StartCoroutine(LoadDenAccessoryModel());

        // The pivot, colliders and perches search the children of the loaded model, so they must
        // come after LoadDenAccessoryModel has parented it here.
        storePivot = GetStorePivot(gameObject);
        meshCollider = CreateMeshCollider(gameObject, denAccessoryInfo);
        boxCollider = CreateBoxCollider(gameObject);
        // The sphere collider is created with radius zero; SpawnDenAccessoryInteractive sets the
        // real radius, so this order must be kept.
        sphereCollider = CreateSphereCollider(gameObject, _denAccessoryDataObject, boxCollider);
        AddPerches(gameObject);

        // The spawning steps wait one frame end after the colliders and model are in place.
        yield return new WaitForEndOfFrame();

        SpawnDenAccessoryInteractive();
        SpawnPortal();
        SpawnDenAccessoryAttachments();
        AddDenAccessorySocialActions();
        ResetAnimation();

        Loading(false);
        // The layer is set only after every child has been spawned, so SetLayer can reach all of
        // them when it applies to children.
        gameObject.transform.SetLayer(GetLayer.InteractableCollision(false));
    }

    private void Loading(bool inLoading)
    {
    }

    /// <summary>
    /// Loads the data asset at the path fullBundleID plus "Data" through GCR.instance, so the load
    /// does not depend on any caller's object. The callback is invoked even when the def has no
    /// data, in which case it receives null.
    /// </summary>
    public static IEnumerator GetDenAccessoryDataObject(DenAccessoryDef inDenAccessoryDef, Action<DenAccessoryDataObject> denAccessoryDataObjectCallback)
    {
        DenAccessoryDataObject dataObject = null;
        if (SharedUtils.DenAccDefHasData(inDenAccessoryDef))
        {
            string dataPath = inDenAccessoryDef.fullBundleID + "Data";
            yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DenAccessoryDataObject>(dataPath, delegate (DenAccessoryDataObject loadedAsset)
            {
                dataObject = loadedAsset;
            }, BundleLoadType.LoadAsset, BundleQueue.DenItemData, AssetQualityLevel.Low, false, false));
        }
        if (denAccessoryDataObjectCallback != null)
        {
            denAccessoryDataObjectCallback(dataObject);
        }
    }

    private IEnumerator LoadDenAccessoryModel()
    {
        // Accessory info whose def is not a DenAccessoryDef loads no model and leaves the data
        // object unset.
        DenAccessoryDef denAccDef = denAccessoryInfo.def as DenAccessoryDef;
        if (denAccDef == null)
        {
            yield break;
        }

        GameObject loadedDenAccessoryModel = null;
        yield return StartCoroutine(SharedUtils.GetDenAccessoryModel(denAccDef.defID, delegate (GameObject denAccModel)
        {
            loadedDenAccessoryModel = denAccModel;
        },gameObject));

        // A missing model is reported and the coroutine ends; the caller's build steps still run
        // with no model and no data object.
        if (loadedDenAccessoryModel == null)
        {
            Dbg.Report("loadedObj not found: " + denAccDef.bundleID + ". Breaking");
            yield break;
        }

        // The model is created at the holder's position, then parented and reset to local
        // identity, so it ends up exactly on the holder with unit scale.
        GameObject asset = (GameObject)SharedUtils.Instance(loadedDenAccessoryModel, gameObject.transform.position, SharedUtils.Identity);
        if (asset == null)
        {
            yield break;
        }

        if (asset != null)
        {
            asset.name = denAccDef.bundleID;
            asset.transform.parent = gameObject.transform;
            asset.transform.localScale = SharedUtils.One;
            asset.transform.localPosition = SharedUtils.Zero;
            asset.transform.localRotation = SharedUtils.Identity;
            // Each renderer gets its own material instances, so the coloring below does not spread
            // to other objects sharing the same materials.
            asset.transform.SplitAllMaterials();
        }

        // Get the Data Object
        _denAccessoryDataObject = null;
        // Coloring happens only for defs that have data.
        if (SharedUtils.DenAccDefHasData(denAccDef))
        {
            string dataPath = denAccDef.fullBundleID + "Data";
            // The data object comes from the object cache keyed by the same path used in
            // GetDenAccessoryDataObject.
            yield return StartCoroutine(ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>(dataPath, gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemData, delegate (DenAccessoryDataObject loadedObject)
            {
                _denAccessoryDataObject = loadedObject;
            }));
            // A missing data object leaves the model uncolored.
            if (_denAccessoryDataObject == null)
            {
                yield break;
            }

            // Up to four color defs from the info are applied to the instanced model.
            SharedUtils.ChangeColor(asset, denAccessoryInfo.color1DefID, denAccessoryInfo.color2DefID, denAccessoryInfo.color3DefID, denAccessoryInfo.color4DefID);
        }
    }

    private void AddDenAccessorySocialActions()
    {
        // For each socialInfo entry, each of its interactive action IDs is looked up; unknown IDs
        // are skipped. The list is only appended to, so a second call would add duplicate names.
        if (_denAccessoryDataObject != null && _denAccessoryDataObject.socialInfo.Count > 0)
        {
            for (int iIdx = 0; iIdx < _denAccessoryDataObject.socialInfo.Count; iIdx++)
            {
                for (int iActionIdx = 0; iActionIdx < _denAccessoryDataObject.socialInfo[iIdx].interactiveActions.Count; iActionIdx++)
                {
                    AvatarActionDef avatarActionDef = AvatarActionChartData.GetDefWithDefID(_denAccessoryDataObject.socialInfo[iIdx].interactiveActions[iActionIdx].interactiveAction);
                    if (avatarActionDef != null)
                    {
                        socialActions.Add(avatarActionDef.animationName.ToLower());
                    }
                }
            }
        }
    }

    private void SpawnPortal()
    {
        // Passing false makes the portal bind to this Interactable rather than a DenItem.
        SpawnPortal(_denAccessoryDataObject, base.gameObject, false);
    }

    /// <summary>
    /// Builds a portal child at the object's local origin only when a data object exists and its
    /// portal info lists at least one touchable; otherwise returns null. isDenItem chooses whether
    /// Setup gets the object's DenItem or its Interactable component.
    /// </summary>
    public static DenItemPortal SpawnPortal(DenAccessoryDataObject inDenAccessoryDataObject, GameObject inGameObject, bool isDenItem)
    {
        if (inDenAccessoryDataObject == null || inGameObject == null)
        {
            return null;
        }

        DenAccessoryDataObject.PortalInfo portalInfo = inDenAccessoryDataObject.portalInfo;
        if (portalInfo.portalTouchable == null || portalInfo.portalTouchable.Length == 0)
        {
            return null;
        }

        GameObject portalGameObj = new GameObject("DenItemPortal-Main");
        portalGameObj.transform.parent = inGameObject.transform;
        portalGameObj.transform.localPosition = SharedUtils.Zero;
        portalGameObj.transform.localEulerAngles = SharedUtils.Zero;
        portalGameObj.transform.localScale = SharedUtils.One;
        var portal = portalGameObj.AddComponent<DenItemPortal>();
        if (isDenItem)
        {
            portal.Setup(inGameObject.GetComponent<DenItem>(), portalInfo);
        }
        else
        {
            portal.Setup(inGameObject.GetComponent<Interactable>(), portalInfo);
        }
        return portal;
    }

    /// <summary>
    /// Adds a tappable "SocialEmote" child carrying the data object's tap emote IDs, or returns
    /// null when there is no data or no tap emotes.
    /// </summary>
    public static InteractableEmote SpawnSocialEmote(DenAccessoryDataObject inDenAccessoryDataObject, GameObject inGameObject)
    {
        if (inDenAccessoryDataObject == null || inGameObject == null)
        {
            return null;
        }

        DenAccessoryDataObject.SocialEmoteInfo emoteInfo = inDenAccessoryDataObject.socialEmote;
        if (emoteInfo.tapEmoteIDs.Count == 0)
        {
            return null;
        }

        GameObject emoteGameObj = new GameObject("SocialEmote");
        emoteGameObj.transform.parent = inGameObject.transform;
        emoteGameObj.transform.localPosition = SharedUtils.Zero;
        emoteGameObj.transform.localEulerAngles = SharedUtils.Zero;
        emoteGameObj.transform.localScale = SharedUtils.One;

        // Only objects carrying a DenItem get a trigger box, copied from the DenItem's box
        // collider center and size; other objects get no collider on the emote child from here.
        DenItem denItem = inGameObject.GetComponent<DenItem>();
        if (denItem != null)
        {
            BoxCollider boxCollider = emoteGameObj.GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                boxCollider = emoteGameObj.AddComponent<BoxCollider>();
                boxCollider.isTrigger = true;
                boxCollider.center = denItem.boxCollider.center;
                boxCollider.size = denItem.boxCollider.size;
            }
        }

        Touchable touchable = emoteGameObj.GetComponent<Touchable>();
        if (touchable == null)
        {
            touchable = emoteGameObj.AddComponent<Touchable>();
            touchable.isTappable = true;
            touchable.requiresTapToSelect = false;
            // A drag that starts on the emote passes through to the world, so the emote does not
            // block dragging.
            touchable.passThroughToWorldOnDrag = true;
        }

        InteractableEmote interactableEmote = emoteGameObj.GetComponent<InteractableEmote>();
        if (interactableEmote == null)
        {
            interactableEmote = emoteGameObj.AddComponent<InteractableEmote>();
        }
        interactableEmote.tapEmoteIDs = emoteInfo.tapEmoteIDs;
        return interactableEmote;
    }

    private void SpawnDenAccessoryAttachments()
    {
        // Runs only when the list exists and is still empty, so a second call spawns nothing. Each
        // attachment entry is parented to its named child node, or to the root when the node is
        // missing.
        if (attachedObjects == null || attachedObjects.Count > 0 || _denAccessoryDataObject.attachmentInfo.Count == 0)
        {
            return;
        }

        GameObject spawnedObj = null;
        for (int iAttachIdx = 0; iAttachIdx < _denAccessoryDataObject.attachmentInfo.Count; iAttachIdx++)
        {
            Transform attachNode = gameObject.transform.FindChildByName(_denAccessoryDataObject.attachmentInfo[iAttachIdx].attachNodeName);
            if (attachNode == null)
            {
                attachNode = gameObject.transform;
            }

            // An entry without an object reference still gets an empty GameObject, so the entry's
            // position and custom logic are applied to it anyway.
            if (_denAccessoryDataObject.attachmentInfo[iAttachIdx].objectReference == null)
            {
                spawnedObj = new GameObject("attachmentInfo");
            }
            else
            {
                spawnedObj = (GameObject)SharedUtils.Instance(_denAccessoryDataObject.attachmentInfo[iAttachIdx].objectReference);
            }

            spawnedObj.name = gameObject.name + "attachmentInfo";
            spawnedObj.transform.parent = attachNode;
            spawnedObj.transform.localPosition = _denAccessoryDataObject.attachmentInfo[iAttachIdx].localPosition;
            spawnedObj.transform.localEulerAngles = _denAccessoryDataObject.attachmentInfo[iAttachIdx].localRotation;
            // EBOOK and MINIGAME entries get a splash component with no return spawn point;
            // MINIGAME also copies the entry's minigame ref. Other values add no component.
            switch (_denAccessoryDataObject.attachmentInfo[iAttachIdx].customLogic)
            {
                case DenAccessoryDataObject.ECustomLogic.EBOOK:
                {
                    EBookSplash eBook = spawnedObj.AddComponent<EBookSplash>();
                    eBook.returnSpawnPoint = null;
                    break;
                }
                case DenAccessoryDataObject.ECustomLogic.MINIGAME:
                {
                    MiniGameSplash mgs = spawnedObj.AddComponent<MiniGameSplash>();
                    mgs.miniGameID = _denAccessoryDataObject.attachmentInfo[iAttachIdx].minigameRef;
                    mgs.returnSpawnPoint = null;
                    break;
                }
            }
            attachedObjects.Add(spawnedObj);
        }
    }

    private void SpawnDenAccessoryInteractive()
    {
        // Runs only once per list, and only when there is data with at least one social entry.
        if (interactiveDenAccessoryObjects == null || interactiveDenAccessoryObjects.Count > 0 || _denAccessoryDataObject == null || _denAccessoryDataObject.socialInfo.Count == 0)
        {
            return;
        }

        // fill here to prevent < 0 listSize exception
        while (interactiveDenAccessoryObjects.Count < _denAccessoryDataObject.socialInfo.Count)
        {
            interactiveDenAccessoryObjects.Add(null);
        }

        GameObject spawnedObj = null;
        // Each socialInfo index maps to the same index in interactiveDenAccessoryObjects, which
        // UpdateSocialActions relies on.
        for (int iSocialIdx = 0; iSocialIdx < _denAccessoryDataObject.socialInfo.Count; iSocialIdx++)
        {
            Transform attachNode = gameObject.transform.FindChildByName(_denAccessoryDataObject.socialInfo[iSocialIdx].attachNodeName);
            if (attachNode == null)
            {
                attachNode = gameObject.transform;
            }

            if (_denAccessoryDataObject.socialInfo[iSocialIdx].objectReference == null)
            {
                spawnedObj = new GameObject("socialInfo");
            }
            else
            {
                spawnedObj = (GameObject)SharedUtils.Instance(_denAccessoryDataObject.socialInfo[iSocialIdx].objectReference);
            }

            spawnedObj.name = gameObject.name + "socialInfo";
            spawnedObj.transform.parent = attachNode;
            spawnedObj.transform.localPosition = _denAccessoryDataObject.socialInfo[iSocialIdx].localPosition;
            spawnedObj.transform.localEulerAngles = _denAccessoryDataObject.socialInfo[iSocialIdx].localRotation;
            switch (_denAccessoryDataObject.socialInfo[iSocialIdx].customLogic)
            {
                case DenAccessoryDataObject.ECustomLogic.EBOOK:
                {
                    EBookSplash eBook = spawnedObj.AddComponent<EBookSplash>();
                    eBook.returnSpawnPoint = null;
                    break;
                }
                case DenAccessoryDataObject.ECustomLogic.MINIGAME:
                {
                    MiniGameSplash mgs = spawnedObj.AddComponent<MiniGameSplash>();
                    mgs.miniGameID = _denAccessoryDataObject.socialInfo[iSocialIdx].minigameRef;
                    mgs.returnSpawnPoint = null;
                    break;
                }
            }

            // The shared sphere collider takes the radius of each entry with a positive radius in
            // turn, so the last such entry wins; with radii 1.5 and 0.8 the sphere ends at 0.8.
            if (sphereCollider != null && _denAccessoryDataObject.socialInfo[iSocialIdx].interactiveRadius > 0.0f)
            {
                sphereCollider.radius = _denAccessoryDataObject.socialInfo[iSocialIdx].interactiveRadius;
                
                // need to disable and enable to get sphere to move to correct position
                sphereCollider.enabled = false;
                sphereCollider.enabled = true;
            }

            // Social objects start inactive; UpdateSocialActions turns each on when its action
            // count threshold is met.
            CoreSharedUtils.SetActive(spawnedObj, false);
            interactiveDenAccessoryObjects[iSocialIdx] = spawnedObj;
        }
    }

    /// <summary>
    /// Rewinds the default clip to time zero. It is stopped only when accessory info exists and the
    /// data object is missing or not set to force animation, so force-animated accessories keep
    /// playing.
    /// </summary>
    public void ResetAnimation()
    {
        if (_animation == null)
        {
            _animation = gameObject.GetComponentInChildren<Animation>();
        }
        if (_animation != null)
        {
            // Clip state is looked up by the default clip's name; an Animation without a default
            // clip is not rewound.
            if (_animation.clip != null)
            {
                _animation[_animation.clip.name].time = 0.0f;
            }
            if (denAccessoryInfo != null && (_denAccessoryDataObject == null || !_denAccessoryDataObject.forceAnimate))
            {
                _animation.Stop();
            }
        }
    }

    /// <summary>
    /// Does nothing without accessory info or an Animation, or while a clip is already playing, so
    /// a running clip is never restarted.
    /// </summary>
    private void PlayAnimation()
    {
        if (denAccessoryInfo == null) return;

        if (_animation == null)
        {
            _animation = gameObject.GetComponentInChildren<Animation>();
        }

        if (_animation == null || (_animation != null && _animation.isPlaying))
        {
            return;
        }
        
        if (_denAccessoryDataObject != null && _denAccessoryDataObject.forceAnimate)
        {
            // play if whatever forceAnimate is set to in data object
            _animation.Play();
        }
        else
        {
            // Without forced animation, any single social entry currently interacting is enough to
            // start playback.
            for (int iIdx = 0; iIdx < _interacting.Count; iIdx++)
            {
                if (_interacting[iIdx])
                {
                    _animation.Play();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// inInteractiveActions is compared with each entry's interactiveCount to decide which social
    /// objects are shown.
    /// </summary>
    private void UpdateSocialActions(int inInteractiveActions)
    {
        // A count mismatch means SpawnDenAccessoryInteractive has not filled the objects yet, and
        // indexing them below would be out of range.
        if (_denAccessoryDataObject == null || _denAccessoryDataObject.socialInfo.Count == 0 || _denAccessoryDataObject.socialInfo.Count != interactiveDenAccessoryObjects.Count)
        {
            return;
        }

        bool doInteractive = false;
        // Pads the flags to one per social entry so the loop can index them.
        while (_interacting.Count < _denAccessoryDataObject.socialInfo.Count)
        {
            _interacting.Add(false);
        }
        for (int iIdx = 0; iIdx < _denAccessoryDataObject.socialInfo.Count; iIdx++)
        {
            // An entry with interactiveCount 0 never activates. With interactiveCount 3, a value
            // of 2 keeps it hidden and 3 or more shows it, unless a customize mode is on.
            doInteractive = _denAccessoryDataObject.socialInfo[iIdx].interactiveCount > 0 && inInteractiveActions >= _denAccessoryDataObject.socialInfo[iIdx].interactiveCount;
            CoreSharedUtils.SetActive(interactiveDenAccessoryObjects[iIdx], doInteractive && !isCustomizing);
            if (_interacting[iIdx] != doInteractive)
            {
                _interacting[iIdx] = doInteractive;
            }
        }
    }

    /// <summary>
    /// Only finds an Interactable on the same object as the collider's rigidbody; a collider
    /// without a rigidbody, or whose rigidbody sits on another object, gives null.
    /// </summary>
    public static Interactable FindInteractableFromCollider(Collider inCollider)
    {
        if (inCollider.attachedRigidbody != null)
        {
            var interactable = inCollider.attachedRigidbody.gameObject.GetComponent<Interactable>();
            if (interactable != null)
            {
                return interactable;
            }
        }
        return null;
    }

    public static bool CanClimb(Interactable inInteractable)
    {
        if (inInteractable == null)
            return false;
        return Interactable.CanClimb(inInteractable.gameObject, inInteractable.denAccessoryInfo);
    }

    public static bool CanClimb(DenItem inDenItem)
    {
        if (inDenItem == null)
            return false;
        return Interactable.CanClimb(inDenItem.gameObject, inDenItem.denAccessoryInfo);
    }

    /// <summary>
    /// Needs a DenAccessoryDef; with no GameObject the def alone makes it climbable.
    /// </summary>
    public static bool CanClimb(GameObject inGameObject, DenAccessoryInfo inDenAccessoryInfo)
    {
        if (inDenAccessoryInfo == null)
        {
            return false;
        }

        DenAccessoryDef denAccessoryDef = inDenAccessoryInfo.def as DenAccessoryDef;
        bool canClimb = false;
        if (denAccessoryDef != null)
        {
            canClimb = true;
            if (inGameObject != null)
            {
                // Euler angles are in the range 0 to 360, so a tilt of 60 degrees either way
                // passes: x of 350 (a 10 degree tilt back) is climbable, x of 90 is not. Both the
                // x and z tilts must pass.
                var euler = inGameObject.transform.eulerAngles;

                // Rotation of 60 degrees
                var climbableX = (euler.x <= 60 || euler.x >= 300);
                var climbableZ = (euler.z <= 60 || euler.z >= 300);

                canClimb = (climbableX && climbableZ);
            }
        }
        return canClimb;
    }

    /// <summary>
    /// Walks up the parent chain and returns the nearest Interactable, or null after the root.
    /// </summary>
    public static Interactable FindInteractable(Transform inTransform)
    {
        if (inTransform != null)
        {
            Interactable interactable = inTransform.GetComponent<Interactable>();
            if (interactable != null)
            {
                return interactable;
            }
            return Interactable.FindInteractable(inTransform.parent);
        }
        return null;
    }

    /// <summary>
    /// For pets a new "storepivot" child is always created, even if some already exist. Otherwise
    /// exactly one matching child is required; none or several return null.
    /// </summary>
    public static Transform GetStorePivot(GameObject inGameObject, bool inPet = false)
    {
        if (inGameObject == null)
        {
            return null;
        }

        List<Transform> storepivotObjs = inGameObject.transform.FindChildrenByName("storepivot");
        if (inPet)
        {
            GameObject newpivot = new GameObject("storepivot");
            newpivot.transform.SetParent(inGameObject.transform);
            return newpivot.transform;
        }

        if (storepivotObjs == null || storepivotObjs.Count == 0)
            return null;

        if (storepivotObjs.Count > 1)
        {
            return null;
        }

        return storepivotObjs[0];
    }

    /// <summary>
    /// Destroys the whole child objects named "box_collider", not only their collider components;
    /// Unity carries the destruction out at the end of the frame.
    /// </summary>
    public static void DestroyBoxCollider(GameObject inGameObject)
    {
        if (inGameObject == null)
        {
            return;
        }

        List<Transform> boxColliderObjs = inGameObject.transform.FindChildrenByName("box_collider");
        if (boxColliderObjs == null)
        {
            return;
        }

        for (int iIdx = 0; iIdx < boxColliderObjs.Count; iIdx++)
        {
            GameObject.Destroy(boxColliderObjs[iIdx].gameObject);
        }
    }

    /// <summary>
    /// Destroys every child named "collision" the same way, which also removes any rigidbody
    /// CreateMeshCollider put on them.
    /// </summary>
    public static void DestroyMeshCollider(GameObject inGameObject)
    {
        if (inGameObject == null)
        {
            return;
        }

        List<Transform> meshColliderObjs = inGameObject.transform.FindChildrenByName("collision");
        if (meshColliderObjs == null)
        {
            return;
        }

        for (int iIdx = 0; iIdx < meshColliderObjs.Count; iIdx++)
        {
            GameObject.Destroy(meshColliderObjs[iIdx].gameObject);
        }
    }
    public static MeshCollider CreateMeshCollider(GameObject inGameObject, DenAccessoryInfo inDenAccessoryInfo)
    {
        if (inGameObject == null || inDenAccessoryInfo == null)
        {
            return null;
        }
        // A def that is not a DenAccessoryDef arrives as null, so the collision object ends up
        // inactive.
        return Interactable.CreateMeshCollider(inGameObject, inDenAccessoryInfo.def as DenAccessoryDef);
    }

    /// <summary>
    /// Requires exactly one child named "collision"; none or several return null. That child gets a
    /// kinematic rigidbody and a mesh collider that reuses its MeshFilter mesh, with its renderer
    /// hidden.
    /// </summary>
    public static MeshCollider CreateMeshCollider(GameObject inGameObject, DenAccessoryDef inDenAccessoryDef, bool inForceCollisionOn = false)
    {
        if (inGameObject == null)
            return null;

        MeshCollider meshCollider = null;

        var meshColliderObjs = inGameObject.transform.FindChildrenByName("collision");
        if (meshColliderObjs == null)
        {
            return null;
        }
        if (meshColliderObjs.Count == 0)
        {
            return null;
        }
        if (meshColliderObjs.Count > 1)
        {
            return null;
        }

        if (meshColliderObjs[0] == null)
        {
            return null;
        }

        Rigidbody rb = meshColliderObjs[0].gameObject.GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = meshColliderObjs[0].gameObject.AddComponent<Rigidbody>();
        }
        SetRigidbodyValues(rb);

        meshCollider = meshColliderObjs[0].gameObject.GetComponent<MeshCollider>();
        if (meshCollider == null)
        {
            meshCollider = meshColliderObjs[0].gameObject.AddComponent<MeshCollider>();
        }

        MeshFilter meshFilter = meshColliderObjs[0].gameObject.GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            meshCollider.sharedMesh = meshFilter.sharedMesh;
        }

        // set meshcollider render to inactive
        Renderer colliderRenderer = meshCollider.gameObject.GetComponent<Renderer>();
        if (colliderRenderer != null)
        {
            colliderRenderer.enabled = false;
        }

        // The collision object stays active only when forced or when the def allows stacking on or
        // climbing; for other items it is switched off, along with its collider.
        bool active = inForceCollisionOn || ((inDenAccessoryDef != null) && (inDenAccessoryDef.canStackOn || inDenAccessoryDef.canClimb));

        CoreSharedUtils.SetActive(meshCollider.gameObject, active);

        return meshCollider;
    }
    /// <summary>
    /// For pets a trigger box child is made half a unit above the origin with the default box size.
    /// Otherwise exactly one "box_collider" child is required, and a new trigger box is added to it
    /// with its renderer hidden.
    /// </summary>
    public static BoxCollider CreateBoxCollider(GameObject inGameObject, bool isPet = false)
    {
        if (inGameObject == null)
        {
            return null;
        }

        BoxCollider boxCollider = null;
        var boxColliderObjs = inGameObject.transform.FindChildrenByName("box_collider");
        if (isPet)
        {
            GameObject petCollider = new GameObject("box_collider");
            petCollider.transform.parent = inGameObject.transform;
            petCollider.transform.localPosition = new Vector3(0, 0.5f, 0f);
            petCollider.transform.localRotation = SharedUtils.Identity;
            boxCollider = petCollider.AddComponent<BoxCollider>();
            boxCollider.isTrigger = true;
            return boxCollider;
        }

        if (boxColliderObjs == null || boxColliderObjs.Count == 0)
        {
            return null;
        }
        if (boxColliderObjs.Count > 1)
        {
            return null;
        }

        if (boxColliderObjs[0] == null)
        {
            return null;
        }

        // set boxcollider render to inactive
        Renderer boxRenderer = boxColliderObjs[0].gameObject.GetComponent<Renderer>();
        if (boxRenderer != null)
        {
            boxRenderer.enabled = false;
        }

        boxCollider = boxColliderObjs[0].gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        
        return boxCollider;
    }
    /// <summary>
    /// Returns null unless at least one social entry has a positive interactive radius. The sphere
    /// is a trigger added to the root with radius zero, centered on the box collider when there is
    /// one.
    /// </summary>
    public static SphereCollider CreateSphereCollider(GameObject inGameObject, DenAccessoryDataObject inDenAccDataObject, BoxCollider inBoxCollider)
    {
        if (inGameObject == null || inDenAccDataObject == null)
        {
            return null;
        }

        // dont create sphere collider if interactiveRadius is 0
        bool canCreate = false;
        if (inDenAccDataObject.socialInfo.Count > 0)
        {
            for (int iIdx = 0; iIdx < inDenAccDataObject.socialInfo.Count; iIdx++)
            {
                if (inDenAccDataObject.socialInfo[iIdx].interactiveRadius > 0.0f)
                {
                    canCreate = true;
                    break;
                }
            }
        }
        if (!canCreate)
        {
            return null;
        }

        SphereCollider sphereCollider = inGameObject.AddComponent<SphereCollider>();
        sphereCollider.radius = 0.0f;
        sphereCollider.isTrigger = true;
        if (inBoxCollider != null)
        {
            sphereCollider.center = inBoxCollider.center;
        }
        return sphereCollider;
    }

    public static Touchable CreateTouchable(GameObject inGameObject, DenAccessoryDef inDenAccDef)
    {
        if (inGameObject == null)
        {
            return null;
        }

        // The object can be selected, dragged and rotated, and a drag begins with no delay.
        Touchable touchable = inGameObject.AddComponent<Touchable>();
        touchable.isSelectable = true;
        touchable.isDraggable = true;
        touchable.isRotatable = true;
        touchable.timeBeforeDrag = 0.0f;
        touchable.passThroughToWorldOnDrag = true;
        // Stackable defs and a missing def use the first touch layer ID; any other def uses the
        // second.
        if (inDenAccDef == null || (inDenAccDef != null && inDenAccDef.canStack))
        {
            touchable.UsesTouchLayerID = "34324";
        }
        else
        {
            touchable.UsesTouchLayerID = "34327";
        }
        return touchable;
    }

    public static void SetRigidbodyValues(Rigidbody inRigidbody)
    {
        if (inRigidbody == null)
        {
            return;
        }

        inRigidbody.isKinematic = true;
        inRigidbody.useGravity = false;
    }

    /// <summary>
    /// A Perchable is added when any child named "attach" exists; it builds the perch points itself
    /// when it starts.
    /// </summary>
    public static void AddPerches(GameObject inGameObject)
    {
        List<Transform> perchableAttachObjects = inGameObject.transform.FindChildrenByName("attach");
        if (perchableAttachObjects.Count > 0)
        {
            inGameObject.AddComponent<Perchable>();
        }
    }
}
