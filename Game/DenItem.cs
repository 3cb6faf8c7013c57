/*
 * Loads, places and runs one purchased den accessory or pet in the scene. SetInfo stores the item
 * and MStart runs as well; each starts the Initialize coroutine on GCR. Initialize waits until the
 * object is active, shows a loading spiral and runs LoadModel, which instantiates the model or
 * pet, adds a rigidbody and colliders and may load a DenAccessoryDataObject. Outside the store,
 * Initialize then spawns the emote, portal, interactive and attachment objects. Each MUpdate sets
 * shadows, visibility and colliders from the customizing state, and counts actors in the trigger
 * to drive interactive objects and the animation. Touch callbacks pass selection and dragging to
 * DenItemManager and UI_DenCustomize while the den is being customized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DenItem : ManagedBehaviour
{               
        /// <summary>
        /// Last Time.time at which OnTriggerStay handled a collider. Calls at that same time or
        /// earlier return early.
        /// </summary>
        private float _stayTimeStep;

	/// <summary>
	/// Loading spiral instance. Loading(true) creates it and Loading(false) destroys it.
	/// </summary>
	private GameObject _loadingObj;

	private Animation _animation;
	
	private bool _isInStore;
	
	/// <summary>
	/// Set by Initialize once the object is active. Any later Initialize run then returns at once.
	/// </summary>
	private bool _initialized;
	
	/// <summary>
	/// Starts true, so renderers are only touched when MUpdate first computes false.
	/// </summary>
	private bool _isCastingShadow = true;
	
	/// <summary>
	/// Actor meshes inside the trigger. OnTriggerEnter and OnTriggerStay add them, OnTriggerExit
	/// removes them and ClearInteractiveActors empties the list.
	/// </summary>
	public List<ActorMesh> _interactiveActors = new List<ActorMesh>();
	/// <summary>
	/// One flag per socialInfo entry, set when that entry's interactive object is switched on.
	/// UpdateSocialActions grows it as needed and PlayAnimation reads it.
	/// </summary>
	private List<bool> _interacting = new List<bool>();
	/// <summary>
	/// Filled on demand by GetRenderers and then reused.
	/// </summary>
	private List<Renderer> _renderers = new List<Renderer>();

	/// <summary>
	/// Lowercased animation names from AddSocialActions. UpdateInteractive compares them with each
	/// actor's lowercased current animation.
	/// </summary>
	public List<string> _socialActions = new List<string>();
	/// <summary>
	/// Indexed like dataObject.socialInfo. UpdateSocialActions does nothing unless the two counts
	/// match.
	/// </summary>
	public List<GameObject> _interactiveObjects = new List<GameObject>();
	/// <summary>
	/// Filled by SpawnAttachments. Once it is non-empty, SpawnAttachments spawns nothing more.
	/// </summary>
	public List<GameObject> _attachedObjects = new List<GameObject>();
	
	public PurchasedItemInfo purchasedItemInfo { get; private set; }
	
	public PetInfo petInfo { get; private set; }
	
	public DenAccessoryInfo denAccessoryInfo { get; private set; }

        public bool isCustomizing
        {
                get
                {
                        // True if either manager exists and reports customizing. A missing manager
                        // counts as false.
                        bool isCust = (SingletonManagerBase<DenManager>.instance != null &&
                                       SingletonManagerBase<DenManager>.instance.isCustomizing) ||
                                      (SingletonManagerBase<HotSpotManager>.instance != null &&
                                       SingletonManagerBase<HotSpotManager>.instance.isCustomizing);
                        return isCust;
                }
        }

	public BoxCollider boxCollider { get; private set; }
	
	public MeshCollider meshCollider { get; private set; }
	
	public SphereCollider sphereCollider { get; private set; }
	
	public Transform storePivot { get; private set; }
	
	public Touchable touchable { get; private set; }
	
	public DenItemPortal portal { get; private set; }
	
	public InteractableEmote socialEmote { get; private set; }
	
	private bool _allowInitialization = true;
	
	#region Properties
	
	private bool IsCastingShadow
	{
	    get { return _isCastingShadow; }
	    set
	    {
		// Renderers are only touched when the value changes, so MUpdate can set it every frame
		// cheaply.
		if (value != _isCastingShadow)
		{
		    _isCastingShadow = value;
		    
		    GetRenderers();
		    
		    for (int i = 0; i < _renderers.Count; i++)
		    {
			_renderers[i].shadowCastingMode =
			    _isCastingShadow ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
		    }
		}
	    }
	}
	
	public DenAccessoryDef denAccDef { get; private set; }
	
	public DenAccessoryDataObject dataObject { get; private set; }
	
	public bool validPlacement { get; private set; }
	
	#endregion //Properties

        #region Accessors

        /// <summary>
        /// Get the renderer components
        /// </summary>
        private List<Renderer> GetRenderers()
        {
                // The search runs only while the cache is empty. Renderers that appear after the
                // first fill are not picked up.
                if (_renderers.Count == 0)
                {
                        _renderers = transform.GetAllComponentsOfType<Renderer>();
                }
            
                return _renderers;
        }
        #endregion
        
        public void SetVisibility(bool inVisible)
	{
	    gameObject.SetActive(inVisible);
	}
	
	public Transform GetPetPerchWithIndex(int inIndex)
	{
	    // Index 0 gives "Pet_Attach" and index 2 gives "Pet_Attach2". The method returns whatever
	    // FindChildByName gives back.
	    string nodeName = "Pet_Attach" + ((inIndex == 0) ? string.Empty : inIndex.ToString());
	    
	    Transform attPerch = transform.FindChildByName(nodeName, true);
	    
	    return attPerch;
	}
	
	public bool allowInitialization
	{
	    get { return _allowInitialization; }
	    
	    set { _allowInitialization = value; }
	}
	
	#region MonoBehaviour
	
	public override void MUpdate()
	{
	    base.MUpdate();
	    
	    if (Avatar_Local.instance != null)
	    {
		// Shadows are cast only when the item's pivot is at most 1 unit above the avatar mesh's
		// OffsetBase. With a base at y 0, an item at y 0.8 casts shadows and one at y 1.5 does
		// not.
		this.IsCastingShadow = transform.position.y <= Avatar_Local.instance.Mesh.OffsetBase.position.y + 1f;
	    }
	    
	    for (int i = 0; i < _attachedObjects.Count; i++)
	    {
		if (_attachedObjects[i] != null)
		{
		    CoreSharedUtils.SetActive(_attachedObjects[i], !isCustomizing);
		}
	    }
	    
	    // Interactive objects shown here may be switched again later this frame by
	    // UpdateSocialActions, through UpdateInteractive.
	    for (int i = 0; i < _interactiveObjects.Count; i++)
	    {
		if (_interactiveObjects[i] != null)
		{
		    CoreSharedUtils.SetActive(_interactiveObjects[i], !isCustomizing);
		}
	    }
	    
	    // The box collider is active only while customizing and the sphere collider only while
	    // not, so one of them is swapped on each change of mode.
	    if(boxCollider!=null)
	    boxCollider.enabled = isCustomizing;
	    
	    if(sphereCollider!=null)
	    sphereCollider.enabled = !isCustomizing;
	    
	    UpdateInteractive();
	    
	    UpdateSocialEmote();
	}
	
	/// <summary>
	/// Rewinds the default clip to time 0. For accessories it also stops the animation unless the
	/// data object sets forceAnimate. Pets are rewound but never stopped here.
	/// </summary>
	public void ResetAnimation()
	{
	    if (_animation == null)
	    {
		_animation = this.gameObject.GetComponentInChildren<Animation>();
	    }
	    if (_animation != null)
	    {
		if (_animation.clip != null)
		{
    		    _animation[_animation.clip.name].time = 0f;
		}
		
		if (denAccessoryInfo != null)
		{
		    if (dataObject == null || !dataObject.forceAnimate)
		    {
			_animation.Stop();
		    }
		}
	    }
	}
	
	public void SetInfo(PurchasedItemInfo inInfo, bool isStub = false, bool isInStore = false)
	{
	    purchasedItemInfo = inInfo;
	    
	    _isInStore = isInStore;
	    
	    // At most one of the two casts succeeds; the other stays null. denAccDef is only updated
	    // when the item is an accessory.
	    denAccessoryInfo = inInfo as DenAccessoryInfo;
	    petInfo = inInfo as PetInfo;
	    
	    if (denAccessoryInfo != null)
	    {
		denAccDef = denAccessoryInfo.def as DenAccessoryDef;
	    }
	    
	    // The coroutine runs on GCR rather than on this component, which is why Initialize and
	    // LoadModel check this == null after waiting.
	    GCR.instance.StartCoroutine(Initialize());
	}
	
	public override void MStart()
	{
	    base.MStart();
	    
	    GCR.instance.StartCoroutine(Initialize());
	}
	
	private void Loading(bool inLoading)
	{
	    if (inLoading)
	    {
		if (_loadingObj == null)
		{
		    // The spiral is created at the item's position and scaled to 0.003 of its prefab size.
		    _loadingObj = (GameObject)SharedUtils.Instance(SingletonManagerBase<AJPWWindowManager>.instance.uiActorLoadingPrefab, gameObject.transform.position, CoreSharedUtils.Identity);
		    
		    if (_loadingObj != null)
		    {
			_loadingObj.transform.localScale = CoreSharedUtils.One * 0.003f;
			
			_loadingObj.name = "loadingSpiral: " + purchasedItemInfo.def.defName;
			
			UI_Actor_LoadingSpiral loadingSpiral = _loadingObj.GetComponent<UI_Actor_LoadingSpiral>();

			if (loadingSpiral != null)
			{
			    loadingSpiral.SetLoadingSpiralActive(true);
			}
		    }
		}
	    }
	    else if (_loadingObj != null)
	    {
		Destroy(_loadingObj);
	    }
	}
        
	private void NavigateTo(Touchable inTouchable)
	{
	    // Tapping only navigates when the local avatar exists, is in MoveInWorld and no
	    // customizing is active. The target is the current touch position, not the item.
	    if (Avatar_Local.instance == null || Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld || isCustomizing)
	       return;
	    
	    Avatar_Local.instance.NavigatePlayerOnWorldTap(SingletonManagerBase<TouchManager>.instance.CurrentTouchPos);
	}
	
	private IEnumerator LoadModel(GameObject inGameObject)
	{
	    GameObject asset = null;
	    
	    if (denAccDef != null)
	    {
		string path = "DenAccessories/" + denAccDef.bundleID + "/Model/";
		
		GameObject loadedObj = null;
		
		// Waits for the cached model; the callback stores the result in loadedObj.
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, inGameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemData, delegate(GameObject loadedObject) {
		    loadedObj = loadedObject;
		    
		}));
		
		// this == null is Unity's check for a destroyed component. The load is abandoned if the
		// item, target or model is gone.
		if (this == null || inGameObject == null || loadedObj == null)
		    yield break;

		// The instance is created at y -100000 and moved under inGameObject a few lines below.
		Vector3 spawnPosition = new Vector3(0, -100000, 0);
		
		asset = (GameObject)SharedUtils.Instance(loadedObj, spawnPosition, CoreSharedUtils.Identity);
		
		if (asset != null)
		{
		    asset.name = denAccDef.bundleID;
		}
	    }
	    
	    if (petInfo != null)
	    {
		// Random.Range with int arguments excludes its maximum, so the pet's yaw is 155 to 204
		// degrees.
		Actor_Pet resPet = AvatarManager.CreateAvatarNow("27873", petInfo, LevelBase.instance.defaultSpawnPoint.position, Quaternion.Euler(0.0f, (180 + UnityEngine.Random.Range(-25, 25)), 0.0f), null) as Actor_Pet;
                resPet.stateMachine.Initialize<Actor_Pet_StateMachine.PetAIStates>();
		// The perch key joins "invId" with the inventory id, so id 42 gives "invId42".
		resPet.RegisterForPerch("invId" + petInfo.invId);
		
		resPet.transform.parent = inGameObject.transform;
		resPet.transform.localPosition = Vector3.zero;
		resPet.transform.localRotation = Quaternion.identity;
           
		SingletonManagerBase<DenItemManager>.instance.AddActivePet(resPet);
		
		asset = resPet.gameObject;
		asset.name = petInfo.LocalizedName;
	    }
	    
	    // With neither an accessory definition nor a pet there is no model, so no collider or data
	    // object is created.
	    if (asset == null)
		yield break;
	    
	    if (SingletonManagerBase<DenItemManager>.instance != null)
	    {
		inGameObject.transform.parent = SingletonManagerBase<DenItemManager>.instance.gameObject.transform;
	    }
	    
	    asset.transform.parent = inGameObject.transform;
	    asset.transform.localPosition = CoreSharedUtils.Zero;
	    asset.transform.localRotation = CoreSharedUtils.Identity;
	    asset.transform.localScale = CoreSharedUtils.One;
	    
	    asset.transform.SplitAllMaterials();
	    
	    TransformExtensions.SetLayer(asset.transform, GetLayer.InteractableCollision());
	    
	    #region Create Collider
	    
	    // A Rigidbody is added on every run that gets this far.
	    Rigidbody rb = inGameObject.AddComponent<Rigidbody>();
	    
	    Interactable.SetRigidbodyValues(rb);
	    
	    storePivot = Interactable.GetStorePivot(inGameObject, petInfo != null);
	    
	    meshCollider = Interactable.CreateMeshCollider(inGameObject, denAccessoryInfo);
	    boxCollider = Interactable.CreateBoxCollider(inGameObject, petInfo != null);
	    
	    // Cleared first so items without data keep a null dataObject, which later methods check.
	    dataObject = null; 
	    
	    if (SharedUtils.DenAccDefHasData(denAccDef))
	    {
		string dataPath = denAccDef.fullBundleID + "Data";
		
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>(dataPath, inGameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemData, delegate(DenAccessoryDataObject loadedObject) {
		    dataObject = loadedObject;
		    
		}));
		
		// If the data fails to load, the sphere collider and the colors are skipped. Initialize
		// still carries on.
		if (dataObject == null)
		    yield break;
		
		sphereCollider = Interactable.CreateSphereCollider(inGameObject, dataObject, boxCollider);
	    }
	    
	    if (denAccessoryInfo != null)
	    {
		// Applies the four stored color definition ids to the instantiated model.
		SharedUtils.ChangeColor(asset,
		    denAccessoryInfo.color1DefID,
		    denAccessoryInfo.color2DefID,
		    denAccessoryInfo.color3DefID,
		    denAccessoryInfo.color4DefID);
	    }
#endregion //Create Collider
	}
	
	private IEnumerator Initialize()
	{		
	    if (!allowInitialization || _initialized)
		yield break;
	    
	    // Waits frame by frame until the object is active, and stops if it is destroyed meanwhile.
	    while (!this.gameObject.activeInHierarchy)
	    {
		if (this == null)
		    yield break;
		
		yield return null;
	    }
	    
	    Loading(true);
	    
	    // Set before the null checks below, so an item with missing info is not retried.
	    _initialized = true;
	    
	    if (purchasedItemInfo == null)
	    {
		Loading(false);
		yield break;
	    }

	    if (purchasedItemInfo.def == null)
	    { 
	        Loading(false);
	        yield break;
	    }
	    
	    #region Load
	    
	    yield return GCR.instance.StartCoroutine(LoadModel(this.gameObject));
	    
	    #endregion //Load
	    
	    #region Other Components
	    
	    // Waits one more frame after loading before adding the other components.
	    yield return null;

	    if (this == null)
	    {
		Loading(false);
		yield break;
	    }
	    
	    touchable = Interactable.CreateTouchable(gameObject, denAccDef);
	    
	    // Touches are tied to the box collider, which is the one enabled while customizing.
	    touchable.colliderRef = boxCollider;
	
	    // Items shown in the store get no emote, portal, interactive objects, attachments or
	    // perches.
	    if (!_isInStore)
	    {
		#region In Den
		
		SpawnSocialEmote();
		
		SpawnPortal();
		
		SpawnInteractive();
		
		SpawnAttachments();
		
		// Hides the new interactive objects until UpdateSocialActions decides which ones to show.
		DisableInteractive();
		
		Interactable.AddPerches(gameObject);
		
		#endregion //In Den
	    }
	    
	    // Drops actors gathered by the trigger while the item was loading.
	    ClearInteractiveActors();
	    
	    // Appends to _socialActions, so every run of Initialize that gets this far adds its names
	    // again.
	    AddSocialActions();
	    
	    ResetAnimation();
	    
	    #endregion //Other Components
	    
	    // Recursive, so it also covers children spawned above.
	    gameObject.SetLayerRecursively(GetLayer.InteractableCollision());
	    
	    Loading(false);
	}
	
	private void UpdateSocialEmote()
	{
	    if (socialEmote != null)
	    {
		CoreSharedUtils.SetActive(socialEmote.gameObject, !isCustomizing);
	    }
	}
	
	private void UpdateInteractive()
	{
	    // Counts actors whose current animation matches any social action. Each actor counts once:
	    // two actors with one of them playing a listed animation gives 1.
	    int _currentInteractiveActions = 0;
	    
	    for (int i = 0; i < _interactiveActors.Count; i++)
	    {
		ActorMesh _currentInteractiveMesh = _interactiveActors[i];
		
		if (_currentInteractiveMesh != null)
		{
		    bool _socialActors = false;
		    
		    for (int j = 0; j < _socialActions.Count; j++)
		    {
			if (_currentInteractiveMesh.CurrentAnimationName.ToLower() == _socialActions[j])
			{
			    _socialActors = true;
			    break;
			}
		    }
		    
		    if (_socialActors)
		    {
			_currentInteractiveActions++;
		    }
		}
	    }
	    
	    UpdateSocialActions(_currentInteractiveActions);
	    
	    PlayAnimation();
	}
	
	public void ClearInteractiveActors()
	{
	    _interactiveActors.Clear();
	}
	
	private void UpdateSocialActions(int inInteractiveActions)
	{
	    // Skipped when there is no data, no social entries, or the interactive object list does
	    // not match the entries one to one.
	    if (dataObject == null || dataObject.socialInfo.Count == 0 || dataObject.socialInfo.Count != _interactiveObjects.Count)
	    {
		return;
	    }
	    
	    bool _doInteract = false;
	    
	    while (_interacting.Count < dataObject.socialInfo.Count)
	    {
		_interacting.Add(false);
	    }
	    
	    for (int i = 0; i < dataObject.socialInfo.Count; i++)
	    {
		// An entry turns on when its interactiveCount is positive and enough actors are acting.
		// With a count of 2, one actor leaves it off and two turn it on. A count of 0 never turns
		// it on this way.
		if (dataObject.socialInfo[i].interactiveCount > 0 && inInteractiveActions >= dataObject.socialInfo[i].interactiveCount)
		{
		    _doInteract = true;
		}
		else
		{
		    _doInteract = false;
		}
		
		// TAPEMOTE entries are always on, whatever the actor count.
		if (dataObject.socialInfo[i].customLogic == DenAccessoryDataObject.ECustomLogic.TAPEMOTE)
		{
		    _doInteract = true;
		}
		
		// The object stays hidden while customizing, but the flag below still records the result.
		CoreSharedUtils.SetActive(_interactiveObjects[i], _doInteract && !isCustomizing);
		
		if (_interacting[i] != _doInteract)
		{
		    _interacting[i] = _doInteract;
		}
	    }
	}
	
	private void PlayAnimation()
	{
	    if (denAccessoryInfo != null)
	    {
		if (_animation == null)
		{
		    _animation = this.gameObject.GetComponentInChildren<Animation>();
		}
		// Only starts a clip when none is playing. Nothing here stops it.
		if (_animation == null || (_animation != null && _animation.isPlaying))
		    return;
		
		// forceAnimate plays the clip whenever it is idle. Otherwise it plays only while at least
		// one social entry is active.
		if (dataObject != null && dataObject.forceAnimate)
		{
		    _animation.Play();
		}
		else
		{
		    for (int i = 0; i < _interacting.Count; i++)
		    {
			if (_interacting[i])
			{
			    _animation.Play();
			    break;
			}
		    }
		}
	    }
	}
	
	private void DisableInteractive()
	{
	    for (int i = 0; i < _interactiveObjects.Count; i++)
	    {
		CoreSharedUtils.SetActive(_interactiveObjects[i], false);
	    }
	}
	
	private void SpawnSocialEmote()
	{
	    socialEmote = Interactable.SpawnSocialEmote(dataObject, this.gameObject);
	}
	
	private void SpawnPortal()
	{
	    portal = Interactable.SpawnPortal(dataObject, this.gameObject, true);
	}
	
	private void SpawnInteractive()
	{
	    // Runs only once per list: objects that already exist, missing data or no social entries
	    // skip it.
	    if (_interactiveObjects.Count > 0 || dataObject == null || dataObject.socialInfo.Count == 0)
		return;
	    
	    // Pads the list with nulls so each entry can be stored at its own index.
	    while (_interactiveObjects.Count < dataObject.socialInfo.Count)
	    {
		_interactiveObjects.Add(null);
	    }
	    
	    GameObject tgo = null;
	    
	    for (int i = 0; i < dataObject.socialInfo.Count; i++)
	    {
		Transform t = transform.FindChildByName(dataObject.socialInfo[i].attachNodeName, false);
		
		// If the named attach node is not found, the item's own transform is used.
		if (t == null)
		{
		    t = transform;
		}
		
		if (dataObject.socialInfo[i].objectReference == null)
		{
		    tgo = new GameObject("socialInfo");
		}
		else
		{
		    tgo = (GameObject)SharedUtils.Instance(dataObject.socialInfo[i].objectReference);
		}
		
		tgo.name = transform.gameObject.name + "socialInfo";
		
		tgo.transform.parent = t;
		
		tgo.transform.localPosition = dataObject.socialInfo[i].localPosition;
		tgo.transform.localEulerAngles = dataObject.socialInfo[i].localRotation;
		
		switch (dataObject.socialInfo[i].customLogic)
		{
		    case DenAccessoryDataObject.ECustomLogic.EBOOK:
			AddEBook(tgo);
			break;
		    case DenAccessoryDataObject.ECustomLogic.MINIGAME:
			AddMiniGame(tgo, dataObject.socialInfo[i].minigameRef);
			break;
		}
		
		// Each entry with a positive radius overwrites the last one, so the final such entry sets
		// the trigger radius.
		if (sphereCollider != null && dataObject.socialInfo[i].interactiveRadius > 0f)
		{
		    sphereCollider.radius = dataObject.socialInfo[i].interactiveRadius;
		    sphereCollider.enabled = false;
		    sphereCollider.enabled = true;
		}
		
		_interactiveObjects[i] = tgo;
	    }
	}
	
	private void AddEBook(GameObject inParent)
	{
	    EBookSplash eBookThing = inParent.AddComponent<EBookSplash>();
	    // Both splash helpers leave returnSpawnPoint null.
	    eBookThing.returnSpawnPoint = null;
	}
	
	private void AddMiniGame(GameObject inParent, string inMiniGameID)
	{
	    MiniGameSplash miniGame = inParent.AddComponent<MiniGameSplash>();
	    miniGame.miniGameID = inMiniGameID;
	    miniGame.returnSpawnPoint = null;
	}
	
	private void AddSocialActions()
	{
	    if (dataObject == null)
		return;
	    
	    if (dataObject.socialInfo.Count > 0)
	    {
		for (int i = 0; i < dataObject.socialInfo.Count; i++)
		{
		    for (int j = 0; j < dataObject.socialInfo[i].interactiveActions.Count; j++)
		    {
			// Each action def id is resolved to its animation name. Ids with no definition are
			// skipped, and repeated names are kept.
			var avatarActionDef = AvatarActionChartData.GetDefWithDefID(dataObject.socialInfo[i].interactiveActions[j].interactiveAction, true);
			
			if (avatarActionDef != null)
			{
			    _socialActions.Add(avatarActionDef.animationName.ToLower());
			}
		    }
		}
	    }
	}
	
	private void SpawnAttachments()
	{
	    if (dataObject == null)
		return;
	    
	    // Returns if attachments already exist or the data lists none.
	    if (_attachedObjects.Count > 0 || dataObject.attachmentInfo.Count == 0)
		return;
	    
	    GameObject tgo = null;
	    
	    for (int i = 0; i < dataObject.attachmentInfo.Count; i++)
	    {
		// Uses the same attach-node fallback and placement as SpawnInteractive.
		Transform t = transform.FindChildByName(dataObject.attachmentInfo[i].attachNodeName, false);
		
		if (t == null)
		{
		    t = transform;
		}
		
		if (dataObject.attachmentInfo[i].objectReference == null)
		{
		    tgo = new GameObject("_attInfo");
		}
		else
		{	
		    tgo = (GameObject)SharedUtils.Instance(dataObject.attachmentInfo[i].objectReference);
		}
		
		tgo.name = transform.gameObject.name + "_attInfo";
		
		tgo.transform.parent = t;
		
		tgo.transform.localPosition = dataObject.attachmentInfo[i].localPosition;
		tgo.transform.localEulerAngles = dataObject.attachmentInfo[i].localRotation;
		
		// we go get FXApplyParentAccessoryColor and pass the parent
		FXApplyParentAccessoryColor[] parentColors = tgo.transform.GetComponentsInChildren<FXApplyParentAccessoryColor>();
		foreach (FXApplyParentAccessoryColor parentColor in parentColors)
		{
		    parentColor.ApplyColorFromDenAccessory(this);
		}
			
		switch (dataObject.attachmentInfo[i].customLogic)
		{
		    case DenAccessoryDataObject.ECustomLogic.EBOOK:
			AddEBook(tgo);
			break;
		    case DenAccessoryDataObject.ECustomLogic.MINIGAME:
			AddMiniGame(tgo, dataObject.attachmentInfo[i].minigameRef);
			break;
		}
		
		_attachedObjects.Add(tgo);
	    }
	}

	#endregion //Private Functions

	#region Touchable Listeners
	
	public void Touch()
	{
	    TouchDenItem();
	}
	
	public void TouchStart(Touchable inTouchable)
	{
	    NavigateTo(inTouchable);
	}
	
	public void TouchHoverStart(Touchable inTouchable)
	{
	    NavigateTo(inTouchable);
	}
	
	public void TouchSelect(Touchable inTouchable)
	{
	    TouchDenItem();
	}
	
	public void TouchDeselect(Touchable inTouchable)
	{
	    ResetDenItem();
	}
	
	public void TouchRelease(Touchable inTouchable)
	{
	    ReleaseDenItem();
	}
	
	public void TouchDragStart(Touchable inTouchable)
	{
	    // Drag and touch handlers act only while DenManager reports customizing.
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;
	    
	    DenItemManager.DenItemSetCollider(this, false);
	    
	    if (UI_DenCustomize.instance != null)
	    {
		UI_DenCustomize.instance.DragDenItem();
	    }
	}
	
	public void TouchDrag(Touchable inTouchable)
	{
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;
	    
	    Vector3 _position = CoreSharedUtils.Zero;
	    Quaternion _rotation = CoreSharedUtils.Identity;
	    
	    // validPlacement records whether DenItemGetMovement accepted the pose. The transform
	    // follows the drag either way.
	    this.validPlacement = DenItemManager.DenItemGetMovement(this, out _position, out _rotation);
	    
	    transform.position = _position;
	    transform.rotation = _rotation;
	}
	
	public void TouchDragRelease(Touchable inTouchable)
	{
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;

	    DenItemManager.DenItemSetCollider(this, true);
	    
	    if (UI_DenCustomize.instance != null )
	    {
		UI_DenCustomize.instance.ReleaseDenItem();
	    }
	}
	
	public void TouchRotateStart(Touchable inTouchable)
	{
	    // The three rotate handlers only check the customizing state and do nothing else.
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;
	}
	
	public void TouchRotate(Touchable inTouchable)
	{
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;
	}
	
	public void TouchRotateRelease(Touchable inTouchable)
	{
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;
	}
	
	private void TouchDenItem()
	{
	    if (SingletonManagerBase<DenItemManager>.instance == null)
		return;
	    
	    // Outside customizing, a touch clears the current selection instead of picking this item.
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
	    {
		SingletonManagerBase<TouchManager>.instance.SelectTouchable(null);
		
		return;
	    }
	    
	    // While customizing, DenItemSetCollider is called with false before the item is passed to
	    // DenItemManager. The release paths call it with true.
	    DenItemManager.DenItemSetCollider(this, false);

	    SingletonManagerBase<DenItemManager>.instance.TouchDenItem(this);
	}
	
	private void ReleaseDenItem()
	{
	    if (SingletonManagerBase<DenItemManager>.instance == null)
		return;
	    
	    if (!SingletonManagerBase<DenManager>.instance.isCustomizing)
		return;
	    
	    DenItemManager.DenItemSetCollider(this, true);
	    
	    if (UI_DenCustomize.instance != null)
	    {
		UI_DenCustomize.instance.ReleaseDenItem();
	    }
	}
	
	private void ResetDenItem()
	{
	    // Only resets the manager when this item is its current den item.
	    if (DenItemManager.denItem == this)
	    {
		DenItemManager.ResetDenItem();
	    }
	}
	
	public void ModifyDenItemState(bool inFromDenState)
	{
	    if (SingletonManagerBase<DenItemManager>.instance != null)
	    {
		// The third argument is always true; only the from-den-state flag varies.
		SingletonManagerBase<DenItemManager>.instance.ModifyDenState(denAccessoryInfo, this, true, inFromDenState);
	    }
	}
	
	#endregion //Touchable Listeners

	#region Unity Events
	
	private void OnTriggerEnter(Collider inCollider)
	{
	    // Only an ActorMesh on the collider's own GameObject counts. The Contains check keeps
	    // duplicates out.
	    ActorMesh _actorMesh = inCollider.gameObject.GetComponent<ActorMesh>();
	    
	    if (_actorMesh != null)
	    {
		if (!_interactiveActors.Contains(_actorMesh))
		{
		    _interactiveActors.Add(_actorMesh);
		}
	    }
	}
	
	private void OnTriggerStay(Collider inCollider)
	{
	    // Only the first OnTriggerStay at a given Time.time is handled. Any later calls with the
	    // same or an earlier time return here.
	    if(Time.time <= _stayTimeStep)
	       return;
	    
	    _stayTimeStep = Time.time;
	    
	    ActorMesh _actorMesh = inCollider.gameObject.GetComponent<ActorMesh>();
	    
	    if (_actorMesh != null)
	    {
		if (!_interactiveActors.Contains(_actorMesh))
		{
		    _interactiveActors.Add(_actorMesh);
		}
	    }
	}
	
	private void OnTriggerExit(Collider inCollider)
	{
	    ActorMesh _actorMesh = inCollider.gameObject.GetComponent<ActorMesh>();
	    
	    if (_actorMesh != null)
	    {
		// Removes the actor when it leaves, so UpdateInteractive stops counting it.
		if (_interactiveActors.Contains(_actorMesh))
		{
		    _interactiveActors.Remove(_actorMesh);
		}
	    }
	}

	#endregion //Unity events
}
