/*
 * Builds and runs an actor's visible model. It loads the body mesh, animator and animation groups
 * through CacheManager and BundleManager coroutines, writes eye textures, pattern textures and
 * body colors into materials, and attaches accessory models for each attach point. BuildActor is
 * the main sequence: it hides the actor, runs LoadAndApplyBody, LoadAndApplyEye and
 * LoadAndApplyBodyPatternTexture in that order, applies quality and lighting, then shows the actor
 * and replays its current animation. Accessories live in _attachedAccessories.
 * AttachAccessoryWithInfo adds them, UpdateAttachedAccessoriesForCurrentMesh parents them onto the
 * lazily built AttachNodes table, and RecalcuateActiveAvatarAccessorySetDef derives the active
 * set, which changes scale, animation speed and set attachments. The component can be destroyed
 * while a load is in flight, so the coroutines check this == null after their yields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using DG.Tweening;

[ManagedBehaviourManager("AvatarManager")]
public sealed partial class ActorMesh : ManagedBehaviour
{
	//------------------------------------//
	// Avatar Mesh Handling
	//------------------------------------//
	[NonSerialized]
	string _avatarDefID = null;
	/// <summary>
	/// Set only by SetAvatarDef. Most loaders stop early while it is null, and IsPet returns false
	/// without it.
	/// </summary>
	[NonSerialized]
	AvatarDef _avatarDef = null;

	// Avatar Scale
	[NonSerialized]
	AssetQualityLevel _qualityLevel = AssetQualityLevel.Low;
	/// <summary>
	/// Uniform scale written to the Animated base transform. SetAvatarDef seeds it from the def,
	/// and RecalcuateActiveAvatarAccessorySetDef multiplies it by a Scale-type set property when it
	/// writes the transform.
	/// </summary>
	[NonSerialized]
	float _avatarScale = 1f;
	/// <summary>
	/// Shared by every ActorMesh instance. MOnDestroy counts destructions with it so that the
	/// costly asset clear runs only periodically, not on each destroy.
	/// </summary>
	static int _clearAssetsCounter = 0;

	/// <summary>
	/// True only when the local avatar singleton exists and its Mesh is this component. Body jiggle
	/// and accessory jiggle use it to allow jiggle on the local actor even below Medium quality.
	/// </summary>
	public bool IsLocal
	{
		get {
			if (Avatar_Local.instance == null) {
				return false;
			}
			return (Avatar_Local.instance.Mesh == this);
		}
	}

	/// <summary>
	/// Same test as IsLocal, but against the local avatar's active pet. A missing avatar or a
	/// missing pet both give false.
	/// </summary>
	public bool IsLocalOwnedPet
	{
		get {
			if (Avatar_Local.instance == null) {
				return false;
			}
			if (Avatar_Local.instance.ActivePet == null) {
				return false;
			}
			return (Avatar_Local.instance.ActivePet.Mesh == this);
		}
	}

	/// <summary>
	/// Needs both a def and an ActorBase. An Actor_Pet controller makes this true on its own;
	/// otherwise the def's isPet flag decides. It chooses the jiggle bone names, whether ear and
	/// tail nodes are searched, and a flag of the attach-node search.
	/// </summary>
	public bool IsPet {
		get {
			if (this._avatarDef == null) {
				return false;
			}

			if (this.ActorBase == null) {
				return false;
			}
			if (this.ActorBase is Actor_Pet) {
				return true;
			}

			return this._avatarDef.isPet;
		}
	}

	/// <summary>
	/// Written by SetShaderQuality and overwritten with MeshQuality before each accessory bundle
	/// load, so it holds whichever of those ran last.
	/// </summary>
	public AssetQualityLevel qualityLevel {
		get {
			return this._qualityLevel;
		}
		set {
			this._qualityLevel = value;
		}
	}

	// Avatar Data Handling
	public string AvatarDefID {
		get {
			return this._avatarDefID;
		}
	}
	/// <summary>
	/// inDef must not be null, since defID is read at once. The call also resets _avatarScale to
	/// the def's scale, discarding any earlier AvatarScale assignment.
	/// </summary>
	public void SetAvatarDef(AvatarDef inDef) {
		this._avatarDef = inDef;
		this._avatarDefID = inDef.defID;
		this._avatarScale = this._avatarDef.scale;
	}

	public AvatarDef AvatarDef {
		get {
			return this._avatarDef;
		}
	}

	// Actor Controller
	[NonSerialized]
	bool _actorBaseChecked = false;
	[NonSerialized]
	ActorBase _actorBase;
	/// <summary>
	/// GetComponent runs at most once. _actorBaseChecked stops repeated lookups when none exists,
	/// which also means a controller added later is not picked up. The forwarding properties below
	/// dereference this result, so they need an ActorBase on the same GameObject.
	/// </summary>
	public ActorBase ActorBase {
		get {
			if (this._actorBase == null && !this._actorBaseChecked) {
				this._actorBaseChecked = true;

				this._actorBase = this.GetComponent<ActorBase>();
			}
			return this._actorBase;
		}
	}

	private ActorMesh_FootFX _actorMeshFootFX;
	/// <summary>
	/// The getter adds the component on first use. The setter only acts on null: assigning null
	/// destroys the component immediately and clears the cache, while a non-null value is ignored.
	/// </summary>
	public ActorMesh_FootFX ActorMesh_FootFX
	{
		get {
			if (this._actorMeshFootFX == null) {
				this._actorMeshFootFX = this.GetComponent<ActorMesh_FootFX>();
			}

			// Add as needed.
			if (this._actorMeshFootFX == null) {
				this._actorMeshFootFX = this.gameObject.AddComponent<ActorMesh_FootFX>();
			}

			return this._actorMeshFootFX;
		}
		set {
			if (value == null && this._actorMeshFootFX != null) {
				GameObject.DestroyImmediate(this._actorMeshFootFX);
				this._actorMeshFootFX = null;
			}
		}
	}

	private ActorMesh_BodyFX _actorMeshBodyFX;
	/// <summary>
	/// Same create-on-read, destroy-on-null pattern as ActorMesh_FootFX.
	/// </summary>
	public ActorMesh_BodyFX ActorMesh_BodyFX
	{
		get {
			if (this._actorMeshBodyFX == null) {
				this._actorMeshBodyFX = this.GetComponent<ActorMesh_BodyFX>();
			}

			// Add as needed.
			if (this._actorMeshBodyFX == null) {
				this._actorMeshBodyFX = this.gameObject.AddComponent<ActorMesh_BodyFX>();
			}

			return this._actorMeshBodyFX;
		}
		set {
			if (value == null && this._actorMeshBodyFX != null) {
				GameObject.DestroyImmediate(this._actorMeshBodyFX);
				this._actorMeshBodyFX = null;
			}
		}
	}

	[NonSerialized]
	bool _moverChecked = false;
	[NonSerialized]
	Actor_Mover_World _mover;
	/// <summary>
	/// Same one-time lookup as ActorBase. If no mover is found on the first read, later reads
	/// return null without searching again.
	/// </summary>
	public Actor_Mover_World Mover {
		get {
			if (this._mover == null && !this._moverChecked) {
				this._moverChecked = true;
				this._mover = this.GetComponent<Actor_Mover_World>();
			}
			return this._mover;
		}
	}
	/// <summary>
	/// Filled by LoadAndApplyBody when AnimatorBundleIDDefID is a valid def ID. Its path then
	/// replaces the default "World" animator bundle folder.
	/// </summary>
	[NonSerialized]
	public BundleIDDef animatorBundleIDDef;
	/// <summary>
	/// This and the following flags read straight from ActorBase. They throw a
	/// NullReferenceException when the GameObject has no ActorBase.
	/// </summary>
	public string AnimatorBundleIDDefID {
		get {
			return this.ActorBase.animatorBundleIDDefID;
		}
	}

	public bool LoadAllAnimationGroups {
		get {
			return this.ActorBase.loadAllAnimationGroups;
		}
	}

	public bool UsesAccessoryLODs {
		get {
			return this.ActorBase.usesAccessoryLODs;
		}
	}

	public bool HideAccessoriesOnLQ {
		get {
			return this.ActorBase.hideAccessoriesOnLQ;
		}
	}

	public bool UsesMovementOffset {
		get {
			return this.ActorBase.usesMovementOffset;
		}
	}

	public bool UsesAccessoryFX {
		get {
			return this.ActorBase.usesAccessoryFX;
		}
	}

	public bool UsesJiggle {
		get {
			return this.ActorBase.usesJiggle;
		}
	}

	/// <summary>
	/// Passed as the quality argument to mesh, attachment and accessory bundle loads. It is also
	/// part of the mesh cache key in LoadAndApplyBody.
	/// </summary>
	public AssetQualityLevel MeshQuality {
		get {
			return this.ActorBase.MeshQuality;
		}
	}

	public int? roomIDAtCreation;

	// Hierarchy
	[NonSerialized]
	Transform _offsetBase = null;
	/// <summary>
	/// Created on first access as a child of this transform with an identity local transform.
	/// LoadAndApplyBody parents the Animated node under it, LOD changes activate or deactivate it,
	/// and the dirt-shader setters act on it, so merely reading it creates the node.
	/// </summary>
	public Transform OffsetBase {
		get {
			if (this._offsetBase == null) {
				this._offsetBase = new GameObject("OffsetBase").transform;
				this._offsetBase.parent = this.transform;
				this._offsetBase.localPosition = Vector3.zero;
				this._offsetBase.localRotation = Quaternion.identity;
				this._offsetBase.localScale = Vector3.one;
			}

			return this._offsetBase;
		}
	}

	// Animation States
	[NonSerialized]
	string _currentAnimationName;
	/// <summary>
	/// A value of -1 keeps the current scale and only reapplies it. For example, AvatarScale = -1
	/// with _avatarScale 1.2 writes (1.2, 1.2, 1.2) again. The setter dereferences baseTransform,
	/// so the body must already be loaded. It writes the raw scale, dropping any Scale-set
	/// multiplier until RecalcuateActiveAvatarAccessorySetDef runs again.
	/// </summary>
	public float AvatarScale {
		get {
			return this._avatarScale;
		}
		set {
			if (value != -1) {
				this._avatarScale = value;
			}

			this.baseTransform.transform.localScale = new Vector3(this._avatarScale, this._avatarScale, this._avatarScale);
		}
	}

	/// <summary>
	/// MUpdate reads these every frame and scales the ear and tail nodes to zero or one.
	/// UpdateAttachedAccessoriesForCurrentMesh recomputes both from the attached accessories, so
	/// direct writes last only until that call.
	/// </summary>
	[NonSerialized]
	public bool hideEars = false;
	[NonSerialized]
	public bool hideTail = false;

	/// <summary>
	/// Ear and tail nodes are searched only for non-pets, so for pets these stay null and the hide
	/// flags have no effect.
	/// </summary>
	Transform _earNode;
	Transform _tailNode;

	/// <summary>
	/// Derived by RecalcuateActiveAvatarAccessorySetDef. It affects body scale, animation speed,
	/// whether set attachments start active, and whether standard accessory FX attach.
	/// </summary>
	[NonSerialized]
	AvatarAccessorySetDef _activeAvatarAccessorySetDef = null;
	/// <summary>
	/// Holds the last value given to SetAllSetAttachmentsActive, so a repeated call with the same
	/// value returns without touching any object.
	/// </summary>
	[NonSerialized]
	bool specialAvatarAccessorySetActive = false;

	/// <summary>
	/// The "Animated" node under OffsetBase that holds the mesh. Show and Hide toggle it, the base
	/// scale is written to it, and ClearAll destroys it.
	/// </summary>
	Transform _baseTransform;
	/// <summary>
	/// The body instance taken from the ActorMesh cache group. AttachNodes, EyeMeshes and
	/// VerifyMeshAnimator all treat a null value as "not built yet".
	/// </summary>
	GameObject _meshObject;
	/// <summary>
	/// Skinned body, eye and eyelash objects, found by name in LoadAndApplyBody. Colors, textures,
	/// layers and render queues are applied to their renderers.
	/// </summary>
	GameObject _meshSkinnedObject;
	GameObject _meshSkinnedEyeObject;
	GameObject _meshSkinnedEyeLashObject;
	/// <summary>
	/// The animator on the body instance, while _meshAnimatorController below holds the override
	/// controller assigned to it. LoadAnimationGroup and UnloadAnimationGroup cast that controller
	/// to AnimatorOverrideController.
	/// </summary>
	Animator _meshAnimator;
	GameObject _attachmentGameObject;
	/// <summary>
	/// Cache filled by AttachNodes in enum-value order and cleared by ClearAll, so a rebuilt mesh
	/// gets a fresh lookup.
	/// </summary>
	Transform[] _attachNodes;
	Transform _headNode;
	/// <summary>
	/// Every accessory currently attached. At most one entry per primary attach point is kept by
	/// the conflict removal in AttachAccessoryWithInfo.
	/// </summary>
	List<ActorMeshAttachedAccessory> _attachedAccessories = new List<ActorMeshAttachedAccessory>();
	[NonSerialized]
	string _eyeMeshID;
	/// <summary>
	/// Pet eye meshes, cached on first read of EyeMeshes.
	/// </summary>
	List<Transform> _eyeMeshes;
	/// <summary>
	/// Starts false. The first Hide in BuildActor therefore returns early, and the later Show is
	/// what activates the Animated node, which LoadAndApplyBody creates inactive.
	/// </summary>
	[NonSerialized]
	bool _isVisible = false;
	RuntimeAnimatorController _meshAnimatorController;
	ColorDef _bodyColor0Ref;
	ColorDef _bodyColor1Ref;
	ColorDef _bodyColor2Ref;
	ColorDef _eyeColor0Ref;
	/// <summary>
	/// The last sampled fake-light color and animation state. UpdateLighting uses them to push a
	/// color only when it changes, and to start or stop the per-frame routine only on a transition.
	/// </summary>
	Color _lastFakeLightMultColor = Color.white;
	bool _lastFakeLightAnimated = false;
	/// <summary>
	/// Per-frame lighting routine, started and stopped on GCR rather than on this component.
	/// </summary>
	Coroutine _fakeLightRoutine;
	[NonSerialized]
	bool _eyeLashEnabled = true;
	/// <summary>
	/// _oneShotRoutine watches a one-shot state so it can return to movement. _playAnimRoutine is
	/// the pending PlayAnimRoutine, replaced on each new PlayAnim.
	/// </summary>
	Coroutine _oneShotRoutine;
	Coroutine _playAnimRoutine;

	/// <summary>
	/// A null name reads as the movement trigger name. PlayAnim skips a name equal to this one, so
	/// callers that need a forced replay first set it to something else, as BuildActor does with an
	/// empty string.
	/// </summary>
	public string CurrentAnimationName {
		get {
			if (this._currentAnimationName == null) {
				this._currentAnimationName = AnimationMovementTriggerName;
			}
			return this._currentAnimationName;
		}
	    private set {
	    	this._currentAnimationName = value;
	    }
	}

	public Transform HeadNode {
		get {
			return this._headNode;
		}
	}

	public Transform EarNode {
		get {
			return this._earNode;
		}
	}

	public Transform TailNode {
		get {
			return this._tailNode;
		}
	}

	/// <summary>
	/// Reads slot 10 of AttachNodes, whose slots follow ActorMeshAttachNode value order. It returns
	/// null while the mesh is not loaded.
	/// </summary>
	public Transform ChatBubbleNode {
		get {
			if (this.AttachNodes == null || this.AttachNodes.Length < 10) {
				return null;
			}
			return this.AttachNodes[10];
		}
	}

	/// <summary>
	/// Bounds-checked read of slot 11. It gives null when the mesh is missing or the table is
	/// shorter.
	/// </summary>
	public Transform PersistentEmoteNode {
		get {
			int nodeIndex = 11;
			if (this.AttachNodes != null && nodeIndex < this.AttachNodes.Length) {
				return this.AttachNodes[nodeIndex];
			}
			return null;
		}
	}

	public AvatarAccessorySetDef ActiveAccessorySetDef {
		get {
			return this._activeAvatarAccessorySetDef;
		}
	}

	public Transform baseTransform {
		get {
			return this._baseTransform;
		}
	}

	/// <summary>
	/// Null until _meshObject exists. After that it is built once: one slot per ActorMeshAttachNode
	/// value, each filled by a name search on the mesh. Indexing the result with (int)node assumes
	/// the enum values run 0, 1, 2 and so on, matching the Enum.GetValues fill order.
	/// </summary>
	private Transform[] AttachNodes {
		get {
			if (this._meshObject == null) {
				return null;
			}

			if (this._attachNodes == null) {
				Array nodeValues = Enum.GetValues(typeof(ActorMeshAttachNode));
				this._attachNodes = new Transform[nodeValues.Length];
				for (int i = 0; i < nodeValues.Length; i++) {
					this._attachNodes[i] = this.FindAttachNodeTransformOnMesh((ActorMeshAttachNode)nodeValues.GetValue(i));
				}
			}

			return this._attachNodes;
		}
	}

	public List<ActorMeshAttachedAccessory> AttachedAccessories {
		get {
			return this._attachedAccessories;
		}
	}

	public bool finishedBuilding {
		get {
			return this._finishedBuilding;
		}
	}

	/// <summary>
	/// UpdateLighting does nothing while this is false, so lighting calls made during BuildActor
	/// take effect only if this has already been set.
	/// </summary>
	public bool finishedBuildingAccessories {
		get {
			return this._finishedBuildingAccessories;
		}
		set {
			this._finishedBuildingAccessories = value;
		}
	}

	/// <summary>
	/// Maps an animation group name, meaning the part of a state name before the first underscore,
	/// to its cached group object. Only groups in this map have their clips in the override
	/// controller.
	/// </summary>
	private Dictionary<string, GameObject> _loadedAnimationGroupObjects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Last value sent per animator float hash, used by SetAnimationFloat to skip redundant writes.
	/// PlayAnimRoutine clears it before each triggered state.
	/// </summary>
	private Dictionary<int, float> _lastAnimationFloatValues = new Dictionary<int, float>();

	[NonSerialized]
	bool _finishedBuilding = false;
	[NonSerialized]
	bool _finishedBuildingAccessories = false;

	//------------------------------------//
	// Basic Avatar Control
	//------------------------------------//

	public override void MOnDestroy() {
		base.MOnDestroy();
		// Runs the clear once per eleven destructions across all instances. The counter climbs
		// from 0 to 10 over ten destroys, and the eleventh sees 10, resets it and clears.
		if (_clearAssetsCounter >= 10) {
			_clearAssetsCounter = 0;
			CoreSharedUtils.ClearAssets(false, true);
		}
		else {
			++_clearAssetsCounter;
		}


		// Drops references to the controller and animator so they are not held by a destroyed
		// component.
		if (this._meshAnimatorController != null) {
			this._meshAnimatorController = null;
		}
		if (this._meshAnimator != null) {
			this._meshAnimator = null;
		}
	}


	/// <summary>
	/// Resetting the name to movement means the next PlayAnim of any other state is not skipped.
	/// Stopping the watcher keeps a stale one-shot from later switching the actor back to movement.
	/// </summary>
	public override void MOnDisable() {
		base.MOnDisable();
		this.CurrentAnimationName = AnimationMovementTriggerName;
		if(this._oneShotRoutine != null) {
			StopCoroutine(this._oneShotRoutine);
			this._oneShotRoutine = null;
		}
	}

	public override void MUpdate()
	{
		// Applied every frame because the flags can change at any time. Scale zero hides the node
		// and its children without deactivating them.
		if (this.EarNode != null) {
			if (this.hideEars) {
				this.EarNode.localScale = Vector3.zero;
			}
			else {
				this.EarNode.localScale = Vector3.one;
			}
		}

		if (this.TailNode != null) {
			if (this.hideTail) {
				this.TailNode.localScale = Vector3.zero;
			}
			else {
				this.TailNode.localScale = Vector3.one;
			}
		}

		// While in the movement state, and unless every group is kept loaded, one non-World group
		// is unloaded per frame. The break is needed because UnloadAnimationGroup removes from the
		// dictionary being enumerated, and continuing the foreach after that would throw.
		if (this.IsMovementAnimation && (!this.LoadAllAnimationGroups)) {
			foreach (KeyValuePair<string, GameObject> item in this._loadedAnimationGroupObjects) {
				if (item.Key != "World") {
					this.UnloadAnimationGroup(item.Key);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Iterates over a copy because UnloadAnimationGroup removes entries from the live dictionary.
	/// </summary>
	private void UnloadAllAnimationGroups() {
		Dictionary<string, GameObject> localDict = new Dictionary<string, GameObject>(this._loadedAnimationGroupObjects);
		foreach (KeyValuePair<string, GameObject> item in localDict) {
			this.UnloadAnimationGroup(item.Key);
		}

		this._loadedAnimationGroupObjects.Clear();
	}

	/// <summary>
	/// Releases this GameObject's cache reference first, even when the group is not in the local
	/// map. Then, for each clip name in the override controller that the group's data also lists,
	/// it sets that override entry to null so the base controller's clip plays again. It needs
	/// _avatarDef and an override controller.
	/// </summary>
	private void UnloadAnimationGroup(string inAnimationGroupName) {
		string animationGroupHash = this._avatarDef.bundleID+"_"+inAnimationGroupName;
		CacheManager.instance.DereferenceWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash, this.gameObject);

		if (!this._loadedAnimationGroupObjects.ContainsKey(inAnimationGroupName)) {
			return;
		}

		GameObject animationGroupObject = this._loadedAnimationGroupObjects[inAnimationGroupName];
		this._loadedAnimationGroupObjects.Remove(inAnimationGroupName);

		var cAnimationClipsData = animationGroupObject.GetComponent<ActorAnimationClipsDataObject>();
		var cOverride = this._meshAnimatorController as AnimatorOverrideController;
		for (int i = 0; i < cOverride.animationClips.Length; i++) {
			string animationName = cOverride.animationClips[i].name;
			for (int j = 0; j < cAnimationClipsData.animationClips.Count; j++) {
				if (cAnimationClipsData.animationClips[j] == null) {
					continue;
				}

				if (cAnimationClipsData.animationClips[j].name == animationName) {
					cOverride[animationName] = null;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Loads one animation group and writes its clips into the override controller. If another
	/// caller is already loading the same hash, it waits for that load; otherwise it marks the hash
	/// pending, loads the group bundle and stores it in the cache. It then takes a reference,
	/// records the group in the map and assigns the matching clips. Concurrent calls for the same
	/// group end at the repeated ContainsKey checks.
	/// </summary>
	private IEnumerator LoadAnimationGroup(string inAnimationGroupName) {
		if (this == null) {
			yield break;
		}
		if (this._loadedAnimationGroupObjects == null) {
			yield break;
		}
		if (this._loadedAnimationGroupObjects.ContainsKey(inAnimationGroupName)) {
			yield break;
		}
		if (this._avatarDef == null) {
			yield break;
		}
		if (CacheManager.instance == null) {
			yield break;
		}

		// The cache key joins the def's bundle ID and the group name with an underscore, so bundle
		// ID "Fox" and group "World" give "Fox_World".
		string animationGroupHash = this._avatarDef.bundleID+"_"+inAnimationGroupName;

		// Polls once per frame while another load of the same hash is pending. It exits if this
		// component is destroyed meanwhile.
		var isPendingMesh = CacheManager.instance.IsPendingWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash);
		while (isPendingMesh) {
			yield return null;
			if (this == null) {
				yield break;
			}

			isPendingMesh = CacheManager.instance.IsPendingWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash);
		}

		// Checked again because a concurrent load for the same group may have registered it during
		// the wait.
		if (this._loadedAnimationGroupObjects == null) {
			yield break;
		}
		if (this._loadedAnimationGroupObjects.ContainsKey(inAnimationGroupName)) {
			yield break;
		}

		// Takes a reference for this GameObject. It is paired with the DereferenceWithHash call in
		// UnloadAnimationGroup.
		GameObject animationGroupObject = CacheManager.instance.GetReferenceWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash, this.gameObject);
		if (animationGroupObject == null) {
			GameObject loadedObject = null;
			// Marks the hash pending before the load, so parallel callers wait in the loop above
			// instead of loading the same bundle again.
			CacheManager.instance.SetPendingWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash);
			string bundlePath = this._avatarDef.fullBundleID+"AnimationGroup"+inAnimationGroupName+"/";
			yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<GameObject>(
				bundlePath, (loadedAsset) => {
				loadedObject = loadedAsset;
			}, BundleLoadType.InstantiateAsset, BundleQueue.AvatarNetworkAnim));

			// Stores the instance only when this component survived the load and the asset
			// arrived. Otherwise the pending mark is cleared so waiting callers stop polling.
			if (this != null && loadedObject != null) {
				CacheManager.instance.SetInstanceWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash, loadedObject, false);
			}
			else {
				CacheManager.instance.RemovePendingWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash);
			}
		}

		if (this == null) {
			yield break;
		}
		if (this._loadedAnimationGroupObjects == null) {
			yield break;
		}
		// Another path registered the group during the load, so this call clears the pending mark
		// and leaves the existing entry alone.
		if (this._loadedAnimationGroupObjects.ContainsKey(inAnimationGroupName)) {
			CacheManager.instance.RemovePendingWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash);
			yield break;
		}
		animationGroupObject = CacheManager.instance.GetReferenceWithHash(CacheGroup.ActorAnimationGroup, animationGroupHash, this.gameObject);
		if (animationGroupObject == null) {
			yield break;
		}
		// The group is recorded before the clip checks below. Later loads therefore return early
		// even when this object has no clip data or no override controller.
		this._loadedAnimationGroupObjects.Add(inAnimationGroupName, animationGroupObject);

		ActorAnimationClipsDataObject cAnimationClipsData = animationGroupObject.GetComponent<ActorAnimationClipsDataObject>();
		if (cAnimationClipsData == null) {
			yield break;
		}

		if (this._meshAnimatorController == null) {
			yield break;
		}

		AnimatorOverrideController cOverride = this._meshAnimatorController as AnimatorOverrideController;
		if (cOverride == null) {
			yield break;
		}

		// For each override slot, a linear search over the group's clips picks the first one whose
		// name matches. Slots without a match keep their current clip.
		for (int i = 0; i < cOverride.animationClips.Length; i++) {
			string animationName = cOverride.animationClips[i].name;
			AnimationClip cAnimationClip = null;
			for (int j = 0; j < cAnimationClipsData.animationClips.Count; j++) {
				if (cAnimationClipsData.animationClips[j] == null) {
					continue;
				}
				if (cAnimationClipsData.animationClips[j].name == animationName) {
					cAnimationClip = cAnimationClipsData.animationClips[j];
					break;
				}
			}

			if (cAnimationClip == null) {
				continue;
			}

			cOverride[animationName] = cAnimationClip;
		}
	}

	/// <summary>
	/// The steps run in order and each one waits for the previous one, stopping if the component
	/// was destroyed. The body must exist before eye and pattern textures have renderers to write
	/// to. The probe color is reset to white and the node is shown only after a one-frame wait.
	/// </summary>
	public IEnumerator BuildActor(AssetQualityLevel inTextureQuality = AssetQualityLevel.Low, AssetQualityLevel inShaderQuality = AssetQualityLevel.Low) {
		this._finishedBuilding = false;
		this.Hide ();
		yield return GCR.instance.StartCoroutine (this.LoadAndApplyBody ());
		if (this == null || this.gameObject == null) {
			yield break;
		}

		yield return GCR.instance.StartCoroutine (this.LoadAndApplyEye ());
		if (this == null || this.gameObject == null) {
			yield break;
		}
		yield return GCR.instance.StartCoroutine (this.LoadAndApplyBodyPatternTexture (inTextureQuality));
		if (this == null || this.gameObject == null) {
			yield break;
		}

		this.SetEyeLash (this._eyeLashEnabled);
		this.SetShaderQuality (inShaderQuality);
		this.UpdateLighting (true);
		yield return null;

		this.SetProbeMultColor (Color.white);
		this.Show ();
		string nCurrentAnim = this.CurrentAnimationName;
		// Clearing the name makes PlayAnim treat the saved state as new, so it is triggered again
		// on the freshly built animator.
		this.CurrentAnimationName = string.Empty;
		this.PlayAnim (nCurrentAnim);

		this._finishedBuilding = true;
	}

	public IEnumerator LoadAndApplyBody()
	{
		// Releases the previous body's animation groups before a new body and controller replace
		// them.
		this.UnloadAllAnimationGroups();
		if (this == null) {
			yield break;
		}

		if (this._avatarDef == null) {
			yield break;
		}

		var bundlePath = this._avatarDef.fullBundleID;

		// The key joins the bundle ID with the enum name of MeshQuality, so bundle ID "Fox" at
		// Medium gives "FoxMedium", and each quality level is cached separately.
		var avatarHash = this._avatarDef.bundleID + (this.MeshQuality);
		var isPendingMesh = CacheManager.instance.IsPendingWithHash(CacheGroup.ActorMesh, avatarHash);
		while (isPendingMesh) {
			yield return null;
			isPendingMesh = CacheManager.instance.IsPendingWithHash (CacheGroup.ActorMesh, avatarHash);
		}

		// Tries the cache first. On a miss, it marks the key pending, loads the model bundle at
		// that quality, stores it as the cached instance, and then asks the cache again for a new
		// instance.
		this._meshObject = CacheManager.instance.GetNewInstanceWithHash(CacheGroup.ActorMesh, avatarHash);
		if (this._meshObject == null) {
			GameObject loadedObject = null;
			CacheManager.instance.SetPendingWithHash(CacheGroup.ActorMesh, avatarHash);
			yield return GCR.instance.StartCoroutine (BundleManager.instance.LoadBundledAsset<GameObject>(
				bundlePath+"Model/", (loadedAsset) => {
				loadedObject = loadedAsset;
			}, BundleLoadType.InstantiateAsset, BundleQueue.AvatarNetworkMesh, this.MeshQuality));
			// If destroyed during the load, the pending mark is cleared and the loaded object is
			// destroyed, so other waiters stop polling and no orphan is left in the scene.
			if (this == null) {
				CacheManager.instance.RemovePendingWithHash(CacheGroup.ActorMesh, avatarHash);
				if (loadedObject != null) {
					GameObject.Destroy(loadedObject.gameObject);
				}
				yield break;
			}
			if(loadedObject != null) {
				CacheManager.instance.SetInstanceWithHash(CacheGroup.ActorMesh, avatarHash, loadedObject, false);
			}
			this._meshObject = CacheManager.instance.GetNewInstanceWithHash(CacheGroup.ActorMesh, avatarHash);
		}

		// Both the cache and the load failed. The pending mark is cleared so other actors waiting
		// on this key can retry.
		if (this._meshObject == null) {
			CacheManager.instance.RemovePendingWithHash(CacheGroup.ActorMesh, avatarHash);
			yield break;
		}

		this._meshObject.name = this._avatarDef.bundleID+"_MESH_OBJ";
		this._meshAnimator = this._meshObject.GetComponent<Animator>();

		this._meshAnimator.logWarnings = false;

		// The Animated node is created inactive, so the body stays hidden until Show activates it.
		this._baseTransform = new GameObject("Animated").transform;
		this._baseTransform.gameObject.SetActive(false);

		if (this == null) {
			if (this._meshObject != null) {
				GameObject.Destroy( this._meshObject.gameObject );
			}
			yield break;
		}

		// Builds the chain: this transform, then OffsetBase, then Animated (scaled by
		// _avatarScale), then the mesh at an identity local transform.
		this._baseTransform.transform.parent = this.OffsetBase;
		this._baseTransform.transform.localRotation = Quaternion.identity;
		this._baseTransform.transform.localScale = new Vector3(this._avatarScale, this._avatarScale, this._avatarScale);
		this._baseTransform.transform.localPosition = Vector3.zero;

		this._meshObject.transform.parent = this._baseTransform;
		this._meshObject.transform.localRotation = Quaternion.identity;
		this._meshObject.transform.localScale = Vector3.one;
		this._meshObject.transform.localPosition = Vector3.zero;

		this._baseTransform.SplitAllMaterials();

		// Defaults to the shared "World" animator. A valid animator def from ActorBase replaces
		// the last folder with that def's path.
		string animatorBundlePath = "/Avatars/Shared/Animators/World";
		if(BaseDef.isValidDefID(this.AnimatorBundleIDDefID)) {
			this.animatorBundleIDDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(this.AnimatorBundleIDDefID);
			animatorBundlePath = "/Avatars/Shared/Animators/" + this.animatorBundleIDDef.path;
		}

		Animator animator = null;

		GameObject animatorControllerObject = null;
		if (!string.IsNullOrEmpty(animatorBundlePath)) {
			yield return GCR.instance.StartCoroutine( BundleManager.instance.LoadBundledAsset<GameObject>(animatorBundlePath, (loadedAsset) => {
				animatorControllerObject = loadedAsset;
			}, BundleLoadType.InstantiateAsset, BundleQueue.AvatarNetworkAnim) );

			if (this == null || animatorControllerObject == null || animatorControllerObject.transform == null) {
				yield break;
			}

			animatorControllerObject.transform.parent = this.transform;

			if (this == null || this.OffsetBase == null || this.gameObject == null) {
				yield break;
			}

			animator = animatorControllerObject.GetComponent<Animator>();
			if (animator != null) {
				// Wraps the loaded controller in an AnimatorOverrideController, so that
				// LoadAnimationGroup can swap clips per state without changing the base
				// controller.
				var animatorOverride = new AnimatorOverrideController();

				var oldController = animator.runtimeAnimatorController;
				animator.runtimeAnimatorController = null;
				animatorOverride.runtimeAnimatorController = oldController;

				animator.runtimeAnimatorController = animatorOverride;
			}
		}

		// The controller is taken from the temporary animator object and handed to the mesh
		// animator. After that, the temporary object is destroyed.
		animator = animatorControllerObject.GetComponent<Animator>();
		this._meshAnimatorController = animator.runtimeAnimatorController;

		if (this._meshAnimator == null) {
			yield break;
		}

		this._meshAnimator.runtimeAnimatorController = this._meshAnimatorController;
		
		// Destroy takes effect at the end of the frame, so the GetComponent call just below still
		// finds the animator on this object.
		Destroy(animatorControllerObject);

		animator = animatorControllerObject.GetComponent<Animator>();
		if (animator == null) {
			yield break;
		}
		this._meshAnimatorController = animator.runtimeAnimatorController;
		if (this._meshAnimatorController == null) {
			yield break;
		}
		this._meshAnimator.runtimeAnimatorController = this._meshAnimatorController;

		// With LoadAllAnimationGroups, a load is started, without waiting, for the prefix of each
		// override clip. Clips "World_Idle", "World_Walk" and "Dance_Spin" start loads for "World"
		// twice and "Dance" once. The second "World" call finds the hash pending, waits, and then
		// exits because the first call has registered the group. Otherwise only "World" is loaded,
		// and that load is awaited.
		if (this.LoadAllAnimationGroups) {
			var cOverride = this._meshAnimatorController as AnimatorOverrideController;
			for (int i = 0; i < cOverride.animationClips.Length; i++) {
				string animationName = cOverride.animationClips[i].name;
				var animationArray = animationName.Split(new char[] {'_'});
				var animationGroupName = animationArray[0];

				if (!this._loadedAnimationGroupObjects.ContainsKey(animationGroupName)) {
					GCR.instance.StartCoroutine(LoadAnimationGroup(animationGroupName));
				}
			}
		}
		else {
			yield return GCR.instance.StartCoroutine(LoadAnimationGroup("World"));
		}

		if (this == null || this._meshObject == null) {
			yield break;
		}

		// The body renderer is searched under "Body", then "LabDog". If neither is found, the
		// method stops here, leaving eyes, head node, colors, jiggle and attachment unset.
		Transform meshSkinnedTrans = this._meshObject.transform.FindSkinnedMeshObjectContainingName("Body");
		if (meshSkinnedTrans == null) {
			meshSkinnedTrans = this._meshObject.transform.FindSkinnedMeshObjectContainingName("LabDog");
		}
		if (meshSkinnedTrans != null) {
			this._meshSkinnedObject = meshSkinnedTrans.gameObject;
		}

		if (this._meshSkinnedObject == null) {
			yield break;
		}

		meshSkinnedTrans = this._meshObject.transform.FindSkinnedMeshObjectContainingName("Eyes");
		if(meshSkinnedTrans != null) {
			this._meshSkinnedEyeObject = meshSkinnedTrans.gameObject;
		}

		meshSkinnedTrans = this._meshObject.transform.FindSkinnedMeshObjectContainingName("EyeLash");
		if(meshSkinnedTrans != null) {
			this._meshSkinnedEyeLashObject = meshSkinnedTrans.gameObject;
		}

		// The head node is searched for every actor, while ear and tail nodes are searched only
		// for non-pets.
		this._headNode = this.FastFindChildByName(this._meshObject.transform, "Head", true, true, true);

		if(!this.IsPet) {
			this._earNode = this.FastFindChildByName(this._meshObject.transform, "EarScale", true, true, true);
			this._tailNode = this.FastFindChildByName(this._meshObject.transform, "Tail", true, true, true);
		}

		// Apply final shader settings
		this.SetShaderQuality(qualityLevel);

		// Body colors are written after a 0.1 second wait. UpdateBodyColors still returns at once
		// unless all four color defs have been set.
		yield return new WaitForSeconds( 0.1f);

		this.UpdateBodyColors();

		if (this == null || this.gameObject == null) {
			yield break;
		}

		if (this.OffsetBase != null) {
			this.OffsetBase.SetLayer(this.gameObject.layer);
		}

		// Jiggle needs UsesJiggle, then either the local actor or quality of at least Medium, then
		// a def strength other than Off. Pets and other avatars use different bone names, and
		// AddJiggle skips names that do not exist on the mesh.
		if (this.UsesJiggle) {
			if (this.IsLocal || (this.qualityLevel >= AssetQualityLevel.Medium)) {

				if (this._avatarDef.jiggleStrength != JiggleStrength.Off)
				{
					if(this.IsPet) {
						this.AddJiggle("L_Ear", false);
						this.AddJiggle("R_Ear", false);
						this.AddJiggle("Tail", false);
						this.AddJiggle("L_Antena", false);
						this.AddJiggle("R_Antena", false);
						this.AddJiggle("L_EyeBrow", false);
						this.AddJiggle("R_EyeBrow", false);
					}
					else {
						this.AddJiggle("L_Ear01", false);
						this.AddJiggle("R_Ear01", false);
						this.AddJiggle("L_Ear_01", false);
						this.AddJiggle("R_Ear_01", false);
						this.AddJiggle("Tail", false);
					}
				}
			}
		}

		// Any previous attachment is destroyed and one frame is allowed to pass before loading the
		// new one. The new one is parented to the mesh's "Root" bone with an identity transform
		// and this actor's layer.
		if(this._avatarDef.hasAttachment) {
			string attachmentPath = bundlePath+"Attachment/";
			if(this._attachmentGameObject != null) {
				UnityEngine.Object.Destroy(this._attachmentGameObject);
				yield return null;
			}

			GameObject loadedObject = null;
			yield return GCR.instance.StartCoroutine (BundleManager.instance.LoadBundledAsset<GameObject>(
				attachmentPath, (loadedAsset) => {
					loadedObject = loadedAsset;
				}, BundleLoadType.InstantiateAsset, BundleQueue.AvatarNetworkMesh, this.MeshQuality));
			if(loadedObject != null) {
				this._attachmentGameObject = loadedObject;
				this._attachmentGameObject.name = "Attachment";
				Transform rootNode = this.FastFindChildByName(this._meshObject.transform, "Root", true, false, false);
				this._attachmentGameObject.transform.parent = rootNode;
				this._attachmentGameObject.transform.localPosition = CoreSharedUtils.Zero;
				this._attachmentGameObject.transform.localRotation = CoreSharedUtils.Identity;
				this._attachmentGameObject.transform.localScale = CoreSharedUtils.One;
				this._attachmentGameObject.SetLayerRecursively(this.gameObject.layer);
			}
		}
	}

	/// <summary>
	/// Adds a DynamicBone to the named bone, or reuses an existing one, and configures it. Leaf
	/// bones get an end length of 5 so they still have a segment to swing. Higher strengths lower
	/// damping and stiffness and raise elasticity. A strength with no case here leaves the
	/// component's existing values. It returns null when the bone is missing.
	/// </summary>
	DynamicBone AddJiggle(string inJiggleNodeName, bool inFuzzySearch) {
		Transform jiggleNode = this.FastFindChildByName(this._meshObject.transform, inJiggleNodeName, true, inFuzzySearch, false);
		if (jiggleNode == null) {
			return null;
		}

		GameObject jiggleNodeGameObject = jiggleNode.gameObject;
		DynamicBone jiggleObject = jiggleNodeGameObject.GetComponent<DynamicBone>();
		if (jiggleObject == null) {
			jiggleObject = jiggleNodeGameObject.AddComponent<DynamicBone>();
		}

		jiggleObject.m_UpdateRate = 30f;

		jiggleObject.m_Root = jiggleNode;

		if (jiggleNode.childCount == 0) {
			jiggleObject.m_EndLength = 5f;
		}

		switch (this._avatarDef.jiggleStrength) {
		case JiggleStrength.High:
			jiggleObject.m_Damping = 0.1f;
			jiggleObject.m_Elasticity = 0.3f;
			jiggleObject.m_Stiffness = 0.5f;
			break;
		case JiggleStrength.Medium:
			jiggleObject.m_Damping = 0.2f;
			jiggleObject.m_Elasticity = 0.2f;
			jiggleObject.m_Stiffness = 0.6f;
			break;
		case JiggleStrength.Low:
			jiggleObject.m_Damping = 0.3f;
			jiggleObject.m_Elasticity = 0.1f;
			jiggleObject.m_Stiffness = 0.7f;
			break;
		}

		return jiggleObject;
	}

	/// <summary>
	/// Null until the first SetLODDistance call, so that first call always applies, whatever
	/// distance it gets.
	/// </summary>
	[NonSerialized]
	public ActorMeshLODDistance? currentLODDistance;
	[NonSerialized]
	public PerformanceLevel? currentPerformance;

	/// <summary>
	/// A repeated distance is ignored. Far deactivates the whole OffsetBase and every accessory.
	/// Medium shows the body and only the accessories without useLOD, which AttachAccessoryWithInfo
	/// sets for Feet, Face and Neck. Close shows everything.
	/// </summary>
	public void SetLODDistance(ActorMeshLODDistance inLODDistance)
	{
		if(!this.UsesAccessoryLODs) {
			return;
		}

		if(inLODDistance == this.currentLODDistance) {
			return;
		}

		this.currentLODDistance = inLODDistance;
		this.currentPerformance = CorePlatformManager.CurrentPerformance;

		if(!this.UsesAccessoryLODs) {
			return;
		}

		switch(this.currentLODDistance.Value) {
		case ActorMeshLODDistance.Far:
			this.OffsetBase.gameObject.SetActive(false);
			break;
		case ActorMeshLODDistance.Medium:
			if(!this.OffsetBase.gameObject.activeSelf) {
				this.OffsetBase.gameObject.SetActive(true);
			}
			break;
		case ActorMeshLODDistance.Close:
			if(!this.OffsetBase.gameObject.activeSelf) {
				this.OffsetBase.gameObject.SetActive(true);
			}
			break;
		}

		for(int nAccessoryIter = 0; nAccessoryIter< this._attachedAccessories.Count; ++nAccessoryIter) {
			ActorMeshAttachedAccessory cAccessory = this._attachedAccessories[nAccessoryIter];
			switch(this.currentLODDistance.Value) {
			case ActorMeshLODDistance.Far:
				cAccessory.SetActive(false);
				break;
			case ActorMeshLODDistance.Medium:
				if(cAccessory.useLOD) {
					cAccessory.SetActive(false);
				}
				else {
					cAccessory.SetActive(true);
				}
				break;
			case ActorMeshLODDistance.Close:
				cAccessory.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Stores the quality, applies it to every child shader under this transform, and then
	/// resamples lighting. The resample does nothing until finishedBuildingAccessories is true.
	/// </summary>
	public void SetShaderQuality(AssetQualityLevel inQuality)
	{
		this.qualityLevel = inQuality;

		this.transform.SetAllChildMultiShaderQuality(this.qualityLevel);

		this.UpdateLighting(true);
	}

	public void SetEyeQuality(AssetQualityLevel inQuality) {
		if(this._meshSkinnedEyeObject == null) {
			return;
		}

		this._meshSkinnedEyeObject.transform.SetAllChildMultiShaderQuality(inQuality);
	}

	/// <summary>
	/// Destroys the Animated node together with the mesh and everything parented under it. It
	/// resets the name-search cache, forgets the accessory entries without calling
	/// RemoveAttachedAccessory, and drops the attach-node table so it is rebuilt for the next mesh.
	/// </summary>
	public void ClearAll() {
		if (this._baseTransform != null && this._baseTransform.gameObject != null) {
			SafeDestroy(this._baseTransform.gameObject);
		}

		this.ResetFastFindChildByName();

		this._attachedAccessories.Clear();
		this._attachNodes = null;
	}

	/// <summary>
	/// Walks backwards because RemoveAttachedAccessory removes from the list being walked. All
	/// removes every accessory. The set is recomputed on each removal and once more at the end.
	/// </summary>
	public void ClearAccessories(ActorMeshAccessoryAttachPoint inAttachPoint = ActorMeshAccessoryAttachPoint.All) {
		for(int i = _attachedAccessories.Count - 1; i >= 0; --i) {
			ActorMeshAttachedAccessory cAcc = _attachedAccessories[i];
			if(cAcc == null) {
				continue;
			}

			if(inAttachPoint == ActorMeshAccessoryAttachPoint.All || inAttachPoint == cAcc.attachPoint) {
				this.RemoveAttachedAccessory(cAcc);
			}
		}
		this.RecalcuateActiveAvatarAccessorySetDef();
	}

	/// <summary>
	/// Show and Hide are no-ops when the flag already matches. Before a body exists they only
	/// record the flag, so a Show called before loading makes the later Show return early.
	/// BuildActor avoids this by calling Hide first.
	/// </summary>
	public void Show() {
		if (this._isVisible) {
			return;
		}
		this._isVisible = true;
		if (this._baseTransform) {
			this._baseTransform.gameObject.SetActive(true);
		}
	}

	public void Hide() {
		if (!this._isVisible) {
			return;
		}
		this._isVisible = false;
		if (this._baseTransform) {
			this._baseTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Searches the mesh for a child named after the enum member. The last search flag is true only
	/// for non-pets, and then only for nodes other than the two foot attach points. The caller must
	/// have a loaded _meshObject.
	/// </summary>
	public Transform FindAttachNodeTransformOnMesh(ActorMeshAttachNode inAttachNode) {
		string nodeName = inAttachNode.ToString();

		Transform foundNode = this.FastFindChildByName(this._meshObject.transform, nodeName, true, true, !this.IsPet && !(inAttachNode == ActorMeshAttachNode.LFoot_Accessory_Attach || inAttachNode == ActorMeshAttachNode.RFoot_Accessory_Attach));
		if (foundNode != null) {
			return foundNode;
		} else {
			return null;
		}
	}

	/// <summary>
	/// No bounds or null check. It throws while the mesh is not loaded, because AttachNodes is then
	/// null.
	/// </summary>
	public Transform GetAccessoryAttachNodeTransform(ActorMeshAttachNode inNode) {
		var cResult = this.AttachNodes[(int)inNode];
		return cResult;
	}

	public List<AvatarAccessoryDef> GetAllAttachedAccessoryDefs()
	{
		List<AvatarAccessoryDef> cResult = new List<AvatarAccessoryDef>();
		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cActorMeshAttachedAccessory = this._attachedAccessories[i];
			cResult.Add(cActorMeshAttachedAccessory.def);
		}
		return cResult;
	}

	public List<ClothingInfo> GetAllAttachedAccessoryInfos()
	{
		List<ClothingInfo> cResult = new List<ClothingInfo>();
		for (int i = 0; i < _attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cActorMeshAttachedAccessory = _attachedAccessories[i];
			cResult.Add(cActorMeshAttachedAccessory.info);
		}
		return cResult;
	}

	/// <summary>
	/// Returns a new list, so a caller can remove accessories while iterating the result.
	/// </summary>
	public List<ActorMeshAttachedAccessory> GetAllAttachedAccessories()
	{
		List<ActorMeshAttachedAccessory> cResult = new List<ActorMeshAttachedAccessory>();
		for (int i = 0; i < _attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cActorMeshAttachedAccessory = _attachedAccessories[i];
			cResult.Add(cActorMeshAttachedAccessory);
		}
		return cResult;
	}

	/// <summary>
	/// Returns the first match in attach order, or null. The callers use it to find what occupies a
	/// point before replacing it.
	/// </summary>
	public ActorMeshAttachedAccessory GetAttachedAccessoryOnAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint)
	{
		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cActorMeshAttachedAccessory = _attachedAccessories[i];
			if (cActorMeshAttachedAccessory.attachPoint == inAttachPoint)
			{
				return cActorMeshAttachedAccessory;
			}
		}
		return null;
	}

	public ActorMeshAttachedAccessory GetAttachedAccessoryWithInfo(ClothingInfo inAvatarAccessoryInfo)
	{
		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cActorMeshAttachedAccessory = this._attachedAccessories[i];
			if (cActorMeshAttachedAccessory.info == inAvatarAccessoryInfo)
			{
				return cActorMeshAttachedAccessory;
			}
		}
		return null;
	}

	public ActorMeshAttachedAccessory GetAttachedAccessoryWithDefID(string inAvatarAccessoryDefID)
	{
		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cActorMeshAttachedAccessory = this._attachedAccessories[i];
			if (cActorMeshAttachedAccessory.info.def.defID == inAvatarAccessoryDefID)
			{
				return cActorMeshAttachedAccessory;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches the object against any of the accessory's five model slots.
	/// </summary>
	public ActorMeshAttachedAccessory GetAttachedAccessoryWithGameObject(GameObject inGameObject) {
		for (int i = 0; i < this._attachedAccessories.Count; i++) {
			var cActorMeshAttachedAccessory = this._attachedAccessories[i];
			if (cActorMeshAttachedAccessory.accObjBackLeft == inGameObject ||
				cActorMeshAttachedAccessory.accObjBackRight == inGameObject ||
				cActorMeshAttachedAccessory.accObjCentered == inGameObject ||
				cActorMeshAttachedAccessory.accObjFrontLeft == inGameObject ||
				cActorMeshAttachedAccessory.accObjFrontRight == inGameObject)
			{
				return cActorMeshAttachedAccessory;
			}
		}
		return null;
	}

	public ActorMeshAttachedAccessory GetAttachedAccessoryWithInvId(int inAvatarAccessoryInvId) {
		for (int i = 0; i < this._attachedAccessories.Count; i++) {
			var cActorMeshAttachedAccessory = this._attachedAccessories[i];
			if (cActorMeshAttachedAccessory.info.invId == inAvatarAccessoryInvId) {
				return cActorMeshAttachedAccessory;
			}
		}
		return null;
	}

	/// <summary>
	/// Skips the work when the value matches the last one set. Otherwise it toggles every set
	/// attachment object on every accessory.
	/// </summary>
	public void SetAllSetAttachmentsActive(bool inEnable) {
		if (this.specialAvatarAccessorySetActive == inEnable) {
			return;
		}

		this.specialAvatarAccessorySetActive = inEnable;
		for (int i = 0; i < this._attachedAccessories.Count; i++) {
			if (this._attachedAccessories[i].setAttachments.Count > 0) {
				for(int j = 0; j < this._attachedAccessories[i].setAttachments.Count; j++) {
					this._attachedAccessories[i].setAttachments[j].SetActive(inEnable);
				}
			}
		}
	}

	/// <summary>
	/// A null argument still triggers the set recomputation. The five slot objects are destroyed
	/// before the entry is removed from the list.
	/// </summary>
	public void RemoveAttachedAccessory(ActorMeshAttachedAccessory inAttachedAcc)
	{
		if (inAttachedAcc != null) {
			SafeDestroy(inAttachedAcc.accObjCentered);
			SafeDestroy(inAttachedAcc.accObjFrontLeft);
			SafeDestroy(inAttachedAcc.accObjFrontRight);
			SafeDestroy(inAttachedAcc.accObjBackLeft);
			SafeDestroy(inAttachedAcc.accObjBackRight);

			if (this._attachedAccessories.Contains(inAttachedAcc)) {
				this._attachedAccessories.Remove(inAttachedAcc);
			}
		}

		this.RecalcuateActiveAvatarAccessorySetDef();
	}

	public string[] GetPossibleAccessoryIDs() {
		return null;
	}

	/// <summary>
	/// Loads an accessory's FX object, either the standard attachment or the set attachment, and
	/// parents it under each existing model slot. It exits when the def lacks that kind of
	/// attachment, when no options data exists, or when set attachments were already made for this
	/// accessory.
	/// </summary>
	IEnumerator AttachAttachment(ActorMeshAttachedAccessory inAttachedAcc, bool inIsSetAttachment) {
		if(inAttachedAcc == null) {
			yield break;
		}

		AvatarAccessoryDef accDef = inAttachedAcc.def;
		if(accDef == null) {
			yield break;
		}

		if(!inIsSetAttachment && !accDef.hasAttachment) {
			yield break;
		}
		if(inIsSetAttachment && !accDef.hasSetAttachment) {
			yield break;
		}

		if(inAttachedAcc.data == null && inAttachedAcc.footData == null) {
			yield break;
		}

		if(inIsSetAttachment && inAttachedAcc.setAttachments.Count > 0) {
			yield break;
		}

		// The bundle folder comes from the regular options, or from the foot options' front bundle
		// when the accessory is foot-type. The path is the def's full bundle ID, then that folder,
		// then "/Attachment/" or "/SetAttachment/".
		string accFullBundleID = inAttachedAcc.data != null ? inAttachedAcc.data.bundleID : inAttachedAcc.footData.frontBundleID;

		GameObject asset = null;

		string sAttachment = "/Attachment/";
		if(inIsSetAttachment) {
			sAttachment = "/SetAttachment/";
		}
		string path = inAttachedAcc.def.fullBundleID + accFullBundleID + sAttachment;

		this.qualityLevel = this.MeshQuality;
		yield return GCR.instance.StartCoroutine (BundleManager.instance.LoadBundledAsset<GameObject> (path, (loadedAsset) => {
			asset = loadedAsset;

		}, BundleLoadType.InstantiateAsset, BundleQueue.AvatarNetworkAcc, this.qualityLevel));

		if (asset == null) {
			yield break;
		}

		List<GameObject> validObjects = new List<GameObject>();
		if (inAttachedAcc.accObjCentered != null) {
			validObjects.Add(inAttachedAcc.accObjCentered);
		}
		if(inAttachedAcc.accObjBackLeft != null) {
			validObjects.Add(inAttachedAcc.accObjBackLeft);
		}
		if(inAttachedAcc.accObjBackRight != null) {
			validObjects.Add(inAttachedAcc.accObjBackRight);
		}
		if(inAttachedAcc.accObjFrontLeft != null) {
			validObjects.Add(inAttachedAcc.accObjFrontLeft);
		}
		if(inAttachedAcc.accObjFrontRight != null) {
			validObjects.Add(inAttachedAcc.accObjFrontRight);
		}
		if (inAttachedAcc == null || validObjects.Count == 0) {
			if (asset != null) {
				UnityEngine.Object.Destroy (asset);
			}

			yield break;
		}

		// The loaded object serves the first slot. For set attachments, nAsset is cleared after
		// each slot, so every further slot gets its own instantiated copy.
		GameObject nAsset = asset;
		foreach (GameObject validObject in validObjects) {
			if (nAsset == null) {
				nAsset = UnityEngine.Object.Instantiate<GameObject> (asset);
			}

			nAsset.name = "FX";
			nAsset.transform.parent = validObject.transform;
			nAsset.transform.localScale = CoreSharedUtils.One;
			nAsset.transform.localPosition = CoreSharedUtils.Zero;
			nAsset.transform.localRotation = CoreSharedUtils.Identity;

			nAsset.SetLayerRecursively (validObject.layer);

			FXApplyParentAccessoryColor[] cAllFXGroups = nAsset.transform.GetComponentsInChildren<FXApplyParentAccessoryColor> ();
			foreach (FXApplyParentAccessoryColor item in cAllFXGroups) {
				item.ApplyColorFromActorAccessory (inAttachedAcc);
			}

			// A set attachment starts active only when a set is active and its special property is
			// not Hover. Each copy is recorded in setAttachments, so
			// RecalcuateActiveAvatarAccessorySetDef can destroy it later.
			if (inIsSetAttachment) {
				bool bActive = this._activeAvatarAccessorySetDef != null && this._activeAvatarAccessorySetDef.specialPropertyType != SpecialPropertyType.Hover;
				nAsset.SetActive (bActive);
				inAttachedAcc.setAttachments.Add (nAsset);
				nAsset = null;
			}
			else {
				inAttachedAcc.attachment = asset;
			}
		}
	}

	/// <summary>
	/// Loads an accessory's options data (the foot variant for Feet) and picks the options for this
	/// avatar. It removes whatever conflicts with the new accessory's attach points, creates the
	/// entry and loads its models. It leaves them parented under this transform and inactive, then
	/// applies quality, colors, jiggle and set effects. The models are placed on the body now only
	/// when inUpdateMeshNow is true; otherwise UpdateAttachedAccessoriesForCurrentMesh must be
	/// called later.
	/// </summary>
	public IEnumerator AttachAccessoryWithInfo(ClothingInfo inInfo, Action<ActorMeshAttachedAccessory> outResult = null, bool inUpdateMeshNow = false) {
		AvatarAccessoryDef cAccessoryDef = inInfo.def as AvatarAccessoryDef;
		if(cAccessoryDef == null) {
			yield break;
		}

		var bundlePath = cAccessoryDef.fullBundleID;

		AvatarAccessoryDataObject cAccessoryDataObject = null;
		AvatarAccessoryFootDataObject cAccessoryFootDataObject = null; 
		if(cAccessoryDef.attachPoint == ActorMeshAccessoryAttachPoint.Feet) {
			cAccessoryFootDataObject = null;
			yield return GCR.instance.StartCoroutine( BundleManager.instance.LoadBundledAsset<AvatarAccessoryFootDataObject>(bundlePath+"data/", (loadedAsset) => {
				cAccessoryFootDataObject = loadedAsset;
			}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc));

		} else {
			cAccessoryDataObject = null;
			yield return GCR.instance.StartCoroutine( BundleManager.instance.LoadBundledAsset<AvatarAccessoryDataObject>(bundlePath+"data/", (loadedAsset) => {
				cAccessoryDataObject = loadedAsset;
			}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc) );
		}

		AvatarAccessoryOptions cAccessoryOptions = null;
		AvatarAccessoryFootOptions cAccessoryFootOptions = null;

		if(cAccessoryDef.attachPoint == ActorMeshAccessoryAttachPoint.Feet) {
			if(cAccessoryFootDataObject == null) {
				yield break;
			}

			cAccessoryFootOptions = null;
			// Foot options are chosen by avatar def ID, and regular options by the avatar def
			// object. Both calls need _avatarDef.
			cAccessoryFootOptions = cAccessoryFootDataObject.GetAccessoryOptionsForAvatarID(this._avatarDef.defID);
		} else {
			if(cAccessoryDataObject == null) {
				yield break;
			}

			cAccessoryOptions = null;
			cAccessoryOptions = cAccessoryDataObject.GetAccessoryOptionsForAvatarDef(this._avatarDef);
		}

		// Conflicts are collected before anything is removed. If the new accessory uses Head as
		// its primary point and Face as attachPoint2, whatever sits on Head and on Face is
		// removed. So is any existing accessory whose attachPoint2 or attachPoint3 is Head.
		List<ActorMeshAttachedAccessory> removeAccessories = null;
		ActorMeshAttachedAccessory alreadyAttachedAcc = this.GetAttachedAccessoryOnAttachPoint(cAccessoryDef.attachPoint);
		if (alreadyAttachedAcc != null) {
			if (removeAccessories == null) {
				removeAccessories = new List<ActorMeshAttachedAccessory>();
			}
			removeAccessories.Add(alreadyAttachedAcc);
		}

		if(cAccessoryDef.attachPoint2 != ActorMeshAccessoryAttachPoint.None) {
			alreadyAttachedAcc = null;
			alreadyAttachedAcc = this.GetAttachedAccessoryOnAttachPoint(cAccessoryDef.attachPoint2);
			if (alreadyAttachedAcc != null) {
				if (removeAccessories == null) {
					removeAccessories = new List<ActorMeshAttachedAccessory>();
				}
				removeAccessories.Add(alreadyAttachedAcc);
			}
		}

		if(cAccessoryDef.attachPoint3 != ActorMeshAccessoryAttachPoint.None) {
			alreadyAttachedAcc = null;
			alreadyAttachedAcc = this.GetAttachedAccessoryOnAttachPoint(cAccessoryDef.attachPoint3);
			if (alreadyAttachedAcc != null) {
				if (removeAccessories == null) {
					removeAccessories = new List<ActorMeshAttachedAccessory>();
				}
				removeAccessories.Add(alreadyAttachedAcc);
			}
		}

		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			alreadyAttachedAcc = null;
			alreadyAttachedAcc = this._attachedAccessories[i];
			if(alreadyAttachedAcc.def.attachPoint2 == cAccessoryDef.attachPoint || alreadyAttachedAcc.def.attachPoint3 == cAccessoryDef.attachPoint) {
				if (removeAccessories == null) {
					removeAccessories = new List<ActorMeshAttachedAccessory>();
				}
				removeAccessories.Add(alreadyAttachedAcc);
			}
		}

		if(removeAccessories != null) {
			for (int i = 0; i < removeAccessories.Count; i++) {
				this.RemoveAttachedAccessory(removeAccessories[i]);
			}
		}

		// Defaults are used only when neither options object was found, and then both defaults are
		// filled.
		if(cAccessoryOptions == null && cAccessoryFootOptions == null) {
			cAccessoryOptions = AvatarAccessoryOptions.GetDefault();
			cAccessoryFootOptions = AvatarAccessoryFootOptions.GetDefault();
		}

		ActorMeshAttachedAccessory nAttachedAcc = new ActorMeshAttachedAccessory {
			def = cAccessoryDef, 
			info = inInfo, 
			data = cAccessoryOptions,
			footData = cAccessoryFootOptions,
			attachPoint = cAccessoryDef.attachPoint
		};
		// The entry joins the list before its models load, so lookups and set recomputations made
		// during the loads already see it.
		this._attachedAccessories.Add(nAttachedAcc);

		// Marks Feet, Face and Neck accessories as hidden at the Medium LOD distance in
		// SetLODDistance.
		switch(nAttachedAcc.attachPoint) {
		case ActorMeshAccessoryAttachPoint.Feet:
		case ActorMeshAccessoryAttachPoint.Face:
		case ActorMeshAccessoryAttachPoint.Neck:
			nAttachedAcc.useLOD = true;
			break;
		}

		switch(nAttachedAcc.attachPoint) {
		case ActorMeshAccessoryAttachPoint.Feet:
			{
				// Foot-type accessories have up to four models. The front pair comes from the
				// front bundle and the back pair from the back bundle, and each side is loaded
				// separately. Back sides load only if the matching backpack attach node exists on
				// the mesh.
				var frontModelBundlePath = bundlePath + cAccessoryFootOptions.frontBundleID +"/DataQuality/";
				var backModelBundlePath = bundlePath + cAccessoryFootOptions.backBundleID +"/DataQuality/";

				if (cAccessoryFootOptions.frontLeft) {
					nAttachedAcc.accObjFrontLeft = null;
					DataQuality cDataQuality = null;
					this.qualityLevel = this.MeshQuality;
					yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DataQuality>(
						frontModelBundlePath, (loadedAsset) => {
						cDataQuality = loadedAsset;
					}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc, this.qualityLevel));
					if (this != null && this.gameObject != null) {
						GameObject modelToLoad = SharedUtils.GetModelFromDataQuality(frontModelBundlePath, cDataQuality, this.MeshQuality);
						nAttachedAcc.accObjFrontLeft = (GameObject)SharedUtils.Instance(modelToLoad);
					}

					if (nAttachedAcc.accObjFrontLeft != null) {
						nAttachedAcc.accObjFrontLeft.transform.SplitAllMaterials();
						nAttachedAcc.accObjFrontLeft.SetActive(false);

						// While the body animator is disabled (a static actor), legacy Animation
						// components on the accessory do not autoplay.
						if (this._meshAnimator != null && this._meshAnimator.enabled == false) {
							Animation cAnim = nAttachedAcc.accObjFrontLeft.GetComponent<Animation>();
							if (cAnim != null) {
								cAnim.playAutomatically = false;
							}
						}
					}
				}

				if (cAccessoryFootOptions.frontRight) {
					nAttachedAcc.accObjFrontRight = null;
					DataQuality cDataQuality = null;
					this.qualityLevel = this.MeshQuality;
					yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DataQuality>(
						frontModelBundlePath, (loadedAsset) => {
						cDataQuality = loadedAsset;
					}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc, this.qualityLevel));
					if (this != null && this.gameObject != null) {
						GameObject modelToLoad = SharedUtils.GetModelFromDataQuality(frontModelBundlePath, cDataQuality, this.MeshQuality);
						nAttachedAcc.accObjFrontRight = (GameObject)SharedUtils.Instance(modelToLoad);
					}

					if (nAttachedAcc.accObjFrontRight != null) {
						nAttachedAcc.accObjFrontRight.transform.SplitAllMaterials();
						nAttachedAcc.accObjFrontRight.SetActive(false);

						if (this._meshAnimator != null && this._meshAnimator.enabled == false) {
							Animation cAnim = nAttachedAcc.accObjFrontRight.GetComponent<Animation>();
							if (cAnim != null) {
								cAnim.playAutomatically = false;
							}
						}

					}
				}

				// A bounds check on the attach-node table, since AttachNodes is null without a
				// mesh.
				bool bAvailable = this.AttachNodes != null && (int)ActorMeshAttachNode.LargeBackpack < this.AttachNodes.Length;

				if (cAccessoryFootOptions.backLeft && bAvailable && this.AttachNodes[(int)ActorMeshAttachNode.LargeBackpack] != null) {
					nAttachedAcc.accObjBackLeft = null;
					DataQuality cDataQuality = null;
					this.qualityLevel = this.MeshQuality;
					yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DataQuality>(
						backModelBundlePath, (loadedAsset) => {
						cDataQuality = loadedAsset;
					}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc, this.qualityLevel));
					if (this != null && this.gameObject != null) {
						GameObject modelToLoad = SharedUtils.GetModelFromDataQuality(backModelBundlePath, cDataQuality, this.MeshQuality);
						nAttachedAcc.accObjBackLeft = (GameObject)SharedUtils.Instance(modelToLoad);
					}

					if (nAttachedAcc.accObjBackLeft != null) {
						nAttachedAcc.accObjBackLeft.transform.SplitAllMaterials();
						nAttachedAcc.accObjBackLeft.SetActive(false);

						if (this._meshAnimator != null && this._meshAnimator.enabled == false) {
							Animation cAnim = nAttachedAcc.accObjBackLeft.GetComponent<Animation>();
							if (cAnim != null) {
								cAnim.playAutomatically = false;
							}
						}
					}
				}

				bAvailable = this.AttachNodes != null && (int)ActorMeshAttachNode.SmallBackpack < this.AttachNodes.Length;

				if (cAccessoryFootOptions.backRight && bAvailable && this.AttachNodes[(int)ActorMeshAttachNode.SmallBackpack] != null) {
					nAttachedAcc.accObjBackRight = null;
					DataQuality cDataQuality = null;
					this.qualityLevel = this.MeshQuality;
					yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DataQuality>(
						backModelBundlePath, (loadedAsset) => {
						cDataQuality = loadedAsset;
					}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc, this.qualityLevel));
					if (this != null && this.gameObject != null) {
						GameObject modelToLoad = SharedUtils.GetModelFromDataQuality(backModelBundlePath, cDataQuality, this.MeshQuality);
						nAttachedAcc.accObjBackRight = (GameObject)SharedUtils.Instance(modelToLoad);
					}

					if (nAttachedAcc.accObjBackRight != null) {
						nAttachedAcc.accObjBackRight.transform.SplitAllMaterials();
						nAttachedAcc.accObjBackRight.SetActive(false);

						if (this._meshAnimator != null && this._meshAnimator.enabled == false) {
							Animation cAnim = nAttachedAcc.accObjBackRight.GetComponent<Animation>();
							if (cAnim != null) {
								cAnim.playAutomatically = false;
							}
						}
					}
				}

				break;
			}
		default:
			{
				// Non-foot accessories have one centered model. The ear-hiding flag is copied from
				// the options, to be read by UpdateAttachedAccessoriesForCurrentMesh.
				var modelBundlePath = bundlePath + cAccessoryOptions.bundleID +"/DataQuality/";
				nAttachedAcc.disableEarLayer = cAccessoryOptions.disableEarLayer;
				nAttachedAcc.accObjCentered = null;

				DataQuality cDataQuality = null;

				this.qualityLevel = this.MeshQuality;
				yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<DataQuality>(
					modelBundlePath, (loadedAsset) => {
					cDataQuality = loadedAsset;
				}, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkAcc, this.qualityLevel));
				if (this != null && this.gameObject != null) {
					GameObject modelToLoad = SharedUtils.GetModelFromDataQuality(modelBundlePath, cDataQuality, this.MeshQuality);
					nAttachedAcc.accObjCentered = (GameObject)SharedUtils.Instance(modelToLoad);
				}

				if (nAttachedAcc.accObjCentered != null) {
					nAttachedAcc.accObjCentered.transform.SplitAllMaterials();

					if (this._meshAnimator != null && this._meshAnimator.enabled == false) {
						Animation cAnim = nAttachedAcc.accObjCentered.GetComponent<Animation>();
						if (cAnim != null) {
							cAnim.playAutomatically = false;
						}
					}
				}
				break;
			}
		}

		// The component was destroyed during the loads, so the new entry's objects are destroyed
		// too.
		if (this == null) {
			nAttachedAcc.Destroy();
			yield break;
		}

		// Each loaded slot is parented under this transform, kept inactive and given a renderer
		// reference: the slot's own renderer, or else the first skinned mesh found beneath it.
		// UpdateAttachedAccessoriesForCurrentMesh later moves the slots onto attach nodes and
		// activates them.
		if (nAttachedAcc.accObjCentered != null) {
			nAttachedAcc.accTransCentered = nAttachedAcc.accObjCentered.transform;
			nAttachedAcc.accTransCentered.parent = this.transform;
			nAttachedAcc.accObjCentered.SetActive(false);
			nAttachedAcc.accRendererCentered = nAttachedAcc.accObjCentered.GetComponent<Renderer>();
			if (nAttachedAcc.accRendererCentered == null) {
				Transform childSkinnedMesh = nAttachedAcc.accTransCentered.FindSkinnedMeshObject();
				if (childSkinnedMesh != null) {
					nAttachedAcc.accRendererCentered = childSkinnedMesh.GetComponent<Renderer>();
				}
			}
		}

		if (nAttachedAcc.accObjFrontLeft != null) {
			nAttachedAcc.accTransFrontLeft = nAttachedAcc.accObjFrontLeft.transform;
			nAttachedAcc.accTransFrontLeft.parent = this.transform;
			nAttachedAcc.accObjFrontLeft.SetActive(false);
			nAttachedAcc.accRendererFrontLeft = nAttachedAcc.accObjFrontLeft.GetComponent<Renderer>();
			if (nAttachedAcc.accRendererFrontLeft == null) {
				Transform childSkinnedMesh = nAttachedAcc.accTransFrontLeft.FindSkinnedMeshObject();
				if (childSkinnedMesh != null) {
					nAttachedAcc.accRendererFrontLeft = childSkinnedMesh.GetComponent<Renderer>();
				}
			}
		}


		if (nAttachedAcc.accObjFrontRight != null) {
			nAttachedAcc.accTransFrontRight = nAttachedAcc.accObjFrontRight.transform;
			nAttachedAcc.accTransFrontRight.parent = this.transform;
			nAttachedAcc.accObjFrontRight.SetActive(false);
			nAttachedAcc.accRendererFrontRight = nAttachedAcc.accObjFrontRight.GetComponent<Renderer>();
			if (nAttachedAcc.accRendererFrontRight == null) {
				Transform childSkinnedMesh = nAttachedAcc.accTransFrontRight.FindSkinnedMeshObject();
				if (childSkinnedMesh != null) {
					nAttachedAcc.accRendererFrontRight = childSkinnedMesh.GetComponent<Renderer>();
				}
			}
		}


		if (nAttachedAcc.accObjBackLeft != null) {
			nAttachedAcc.accTransBackLeft = nAttachedAcc.accObjBackLeft.transform;
			nAttachedAcc.accTransBackLeft.parent = this.transform;
			nAttachedAcc.accObjBackLeft.SetActive(false);
			nAttachedAcc.accRendererBackLeft = nAttachedAcc.accObjBackLeft.GetComponent<Renderer>();
			if (nAttachedAcc.accRendererBackLeft == null) {
				Transform childSkinnedMesh = nAttachedAcc.accTransBackLeft.FindSkinnedMeshObject();
				if (childSkinnedMesh != null) {
					nAttachedAcc.accRendererBackLeft = childSkinnedMesh.GetComponent<Renderer>();
				}
			}
		}

		if (nAttachedAcc.accObjBackRight != null) {
			nAttachedAcc.accTransBackRight = nAttachedAcc.accObjBackRight.transform;
			nAttachedAcc.accTransBackRight.parent = this.transform;
			nAttachedAcc.accObjBackRight.SetActive(false);
			nAttachedAcc.accRendererBackRight = nAttachedAcc.accObjBackRight.GetComponent<Renderer>();
			if (nAttachedAcc.accRendererBackRight == null) {
				Transform childSkinnedMesh = nAttachedAcc.accTransBackRight.FindSkinnedMeshObject();
				if (childSkinnedMesh != null) {
					nAttachedAcc.accRendererBackRight = childSkinnedMesh.GetComponent<Renderer>();
				}
			}
		}

		// The accessory takes the quality last written to qualityLevel, which is MeshQuality after
		// the loads above.
		nAttachedAcc._quality = this.qualityLevel;
		nAttachedAcc.SetQuality( nAttachedAcc._quality);

		nAttachedAcc.SetColorFromDefIDs (inInfo.color1DefID, inInfo.color2DefID, inInfo.color3DefID, inInfo.color4DefID);

		// While a Scale-type set is active, the standard FX attachment is not added.
		bool cAttachStandardAttachment = true;
		if (this._activeAvatarAccessorySetDef != null && this._activeAvatarAccessorySetDef.specialPropertyType == SpecialPropertyType.Scale) {
			cAttachStandardAttachment = false;
		}

		// Accessory jiggle applies only to a centered model whose options enable it. It uses the
		// model's "Root" child as the bone root, under the same local-or-Medium rule as body
		// jiggle.
		if (this.IsLocal || (nAttachedAcc._quality >= AssetQualityLevel.Medium)) {
			if ((cAccessoryDataObject != null) && (cAccessoryDataObject.useJiggle)) {
				if(nAttachedAcc.accObjCentered != null) {
					var jigAccessory = nAttachedAcc.accObjCentered.AddComponent<DynamicBone>();
					jigAccessory.m_UpdateRate = 30f;
					jigAccessory.m_Root = nAttachedAcc.accObjCentered.transform.FindChildByName("Root");
				}
			}
		}

		// Recomputed after the entry is complete, since adding this accessory may complete a set.
		this.RecalcuateActiveAvatarAccessorySetDef();

		yield return null;

		// When false, the models stay inactive under this transform until
		// UpdateAttachedAccessoriesForCurrentMesh runs.
		if (inUpdateMeshNow) {
			this.UpdateAttachedAccessoriesForCurrentMesh();
		}

		// The standard FX is loaded and awaited before the callback, so outResult receives the
		// accessory with its attachment in place.
		if(this.UsesAccessoryFX && cAttachStandardAttachment) {
			yield return GCR.instance.StartCoroutine(this.AttachAttachment(nAttachedAcc, false));
		}

		if(outResult != null) {
			outResult(nAttachedAcc);
		}

		yield break;
	}

	/// <summary>
	/// Destroys every set attachment and counts the equipped accessories per set. The first set, in
	/// dictionary order, whose count reaches its accessoryIDs count becomes active. Set FX are then
	/// attached to that set's members, the base scale is reapplied, and the current animation is
	/// replayed if the active set changed.
	/// </summary>
	public void RecalcuateActiveAvatarAccessorySetDef() {
		AvatarAccessorySetDef cPrevious = this._activeAvatarAccessorySetDef;
		this._activeAvatarAccessorySetDef = null;

		Dictionary<AvatarAccessorySetDef, int> cTotalFoundInSet = new Dictionary<AvatarAccessorySetDef, int>();
		for (int i = 0; i < this._attachedAccessories.Count; i++) {
			ActorMeshAttachedAccessory cAcc = this._attachedAccessories[i];

			// All set attachments are destroyed on each pass, and only the members of the newly
			// active set get new ones below.
			if(cAcc.setAttachments.Count > 0) {
				for(int nSetAttachmentIter = 0; nSetAttachmentIter < cAcc.setAttachments.Count; ++nSetAttachmentIter) {
					if(cAcc.setAttachments[nSetAttachmentIter] != null) {
						UnityEngine.Object.Destroy(cAcc.setAttachments[nSetAttachmentIter]);
					}
				}
				cAcc.setAttachments.Clear();
			}

			// A belongsToSet of "-1" is treated as not being in any set.
			if (cAcc.def.belongsToSet == "-1") {
				continue;
			}

			AvatarAccessorySetDef cAvatarAccessorySetDef = ChartDataObject<AvatarAccessorySetDef, AvatarAccessorySetChartData>.GetDefWithDefID(cAcc.def.belongsToSet);
			if (cAvatarAccessorySetDef != null) {
				if(!cTotalFoundInSet.ContainsKey(cAvatarAccessorySetDef)) {
					cTotalFoundInSet.Add(cAvatarAccessorySetDef, 1);
				}
				else {
					cTotalFoundInSet[cAvatarAccessorySetDef]++;
				}
			}
		}

		// A set listing three accessory IDs becomes active once three equipped accessories name
		// it.
		foreach (KeyValuePair<AvatarAccessorySetDef, int> kvp in cTotalFoundInSet) {
			if (kvp.Value >= kvp.Key.accessoryIDs.Count) {
				if (this._activeAvatarAccessorySetDef != kvp.Key) {
					this._activeAvatarAccessorySetDef = kvp.Key;
					if (this._activeAvatarAccessorySetDef.specialPropertyType == SpecialPropertyType.None) {
						SetAllSetAttachmentsActive(true);
					}
				}
				// The progress request is sent only when ActorBase's user is the local user.
				if (this.ActorBase.userInfo == UserInfo.Me.User) {
					AchievementXtHandler.RequestAchievementProgress( new string[] { "44089", "44091" }, this._activeAvatarAccessorySetDef.defID, 1);
				}
				break;
			}
		}
		// Set attachments load without waiting, so they appear after this method returns.
		if (this.UsesAccessoryFX && this._activeAvatarAccessorySetDef != null) {
			for (int i = 0; i < this._attachedAccessories.Count; i++) {
				ActorMeshAttachedAccessory cAcc = this._attachedAccessories[i];
				if(cAcc.def.belongsToSet != this._activeAvatarAccessorySetDef.defID) {
					continue;
				}

				if(!cAcc.def.hasSetAttachment) {
					continue;
				}

				GCR.instance.StartCoroutine(this.AttachAttachment(cAcc, true));
			}
		}

		// A Scale-type set multiplies the base scale: 1.2 with a property of 1.5 gives 1.8 on each
		// axis. Without such a set, the plain _avatarScale is written, which undoes an earlier
		// multiplier.
		float scaleVar = this._avatarScale;
		if (this._activeAvatarAccessorySetDef != null && this._activeAvatarAccessorySetDef.specialPropertyType == SpecialPropertyType.Scale) {
			scaleVar *= this._activeAvatarAccessorySetDef.specialPropertyFloat;
		}

		if (this._baseTransform != null) {
			this._baseTransform.transform.localScale = new Vector3(scaleVar, scaleVar, scaleVar);
		}

		// Setting the name to movement first keeps PlayAnim from skipping the replay. The replay
		// picks up speed or state effects of the new set.
		if (this._activeAvatarAccessorySetDef != cPrevious) {
			var cCurrentAnimationName = this.CurrentAnimationName;
			this.CurrentAnimationName = AnimationMovementTriggerName;
			this.PlayAnim(cCurrentAnimationName);
		}
	}

	/// <summary>
	/// Decides whether an attach point may hold an accessory under a limit of three. Earlier
	/// entries in cPriority have lower priority. Fewer than three accessories, or a point already
	/// in use, gives true. Otherwise the lowest-priority occupied point is found; if it ranks below
	/// the requested point, its accessory is removed and true is returned. With Feet, Neck and Back
	/// attached, a request for Head removes Feet. With Neck, Face and Tail attached, a request for
	/// Feet returns false.
	/// </summary>
	bool IsValidLQAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint) {
		List<ActorMeshAccessoryAttachPoint> cPriority = new List<ActorMeshAccessoryAttachPoint>(new ActorMeshAccessoryAttachPoint[] {
			ActorMeshAccessoryAttachPoint.Feet,
			ActorMeshAccessoryAttachPoint.Neck,
			ActorMeshAccessoryAttachPoint.Face,
			ActorMeshAccessoryAttachPoint.Tail,
			ActorMeshAccessoryAttachPoint.Back,
			ActorMeshAccessoryAttachPoint.Head});

		List<ActorMeshAccessoryAttachPoint> cCurrentPoints = new List<ActorMeshAccessoryAttachPoint>();
		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cAcc = this._attachedAccessories[i];
			cCurrentPoints.Add(cAcc.attachPoint);
		}

		if (cCurrentPoints.Count < 3) {
			return true;
		}

		if (cCurrentPoints.Contains(inAttachPoint)) {
			return true;
		}

		var cLowestPriority = cCurrentPoints[0];
		for (int i = 1; i < cCurrentPoints.Count; i++) {
			if (cPriority.IndexOf(cCurrentPoints[i]) < cPriority.IndexOf(cLowestPriority)) {
				cLowestPriority = cCurrentPoints[i];
			}
		}

		var cAttachPointIndex = cPriority.IndexOf(inAttachPoint);
		var cLowestPriorityIndex = cPriority.IndexOf(cLowestPriority);
		if (cLowestPriorityIndex < cAttachPointIndex) {
			ActorMeshAttachedAccessory cRemovingAccessory = this.GetAttachedAccessoryOnAttachPoint(cLowestPriority);
			if (cRemovingAccessory != null) {
				this.RemoveAttachedAccessory(cRemovingAccessory);
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Places every attached accessory on the current mesh. Each centered model is parented to the
	/// attach node for its point, and each foot-type slot to its foot or backpack node. The
	/// options' offset, scale and rotation are applied, the layer is set and the model is
	/// activated. hideEars and hideTail are rebuilt from the accessories. Run it after the body or
	/// the accessory list changes.
	/// </summary>
	public void UpdateAttachedAccessoriesForCurrentMesh() {
		if(this == null) {
			Debug.LogError("this is null");
			return;
		}

		// These are reset before the loop, so removing the accessory that caused the hiding makes
		// ears or tail show again on the next MUpdate.
		this.hideTail = false;
		this.hideEars = false;
		this.hideCape = true;

		for (int i = 0; i < this._attachedAccessories.Count; i++)
		{
			ActorMeshAttachedAccessory cAcc = this._attachedAccessories[i];
			if (cAcc.disableEarLayer) {
				this.hideEars = true;
			}

			if(cAcc.accObjCentered != null && this.AttachNodes != null) {
				switch(cAcc.attachPoint) {
				case ActorMeshAccessoryAttachPoint.Head:
					cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Head];
					break;
				case ActorMeshAccessoryAttachPoint.Face:
					cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Face];
					break;
				case ActorMeshAccessoryAttachPoint.Back:
					// A Back accessory can go to the hip or the balloon node instead, according to
					// its options' alternate attach point.
					if (cAcc.data.alternateAttachPoint == ActorMeshAlternateBackAttachPoint.Waist) {
						cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Hip];
					}
					else if (cAcc.data.alternateAttachPoint == ActorMeshAlternateBackAttachPoint.Balloon) {
						cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Balloon];
					}
					else {
						cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Back];
					}
					break;
				case ActorMeshAccessoryAttachPoint.Neck:
					cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Neck];
					break;
				case ActorMeshAccessoryAttachPoint.Tail:
					cAcc.accTransCentered.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.Tail];
					this.hideTail = true;
					break;
				}

				// The layer is set, then the local transform is taken from the options, relative
				// to the new parent node.
				cAcc.accTransCentered.SetLayer(base.gameObject.layer);

				cAcc.accTransCentered.transform.localPosition = cAcc.data.offset;
				cAcc.accTransCentered.transform.localScale = cAcc.data.scale;
				cAcc.accTransCentered.transform.localEulerAngles = cAcc.data.rotation;
				cAcc.accObjCentered.SetActive(true);
			}


			// SET ACCESSORY ON THE CORRECT SIDE.
			if(this.AttachNodes != null) {
				if(cAcc.accObjFrontLeft != null) {
					// A missing transform skips the rest of this accessory's slots through
					// continue, not just this one slot.
					if(cAcc.accTransFrontLeft == null) {
						continue;
					}

					cAcc.accTransFrontLeft.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.LFoot_Accessory_Attach];

					cAcc.accTransFrontLeft.SetLayer(base.gameObject.layer);

					cAcc.accTransFrontLeft.transform.localPosition = new Vector3(cAcc.footData.frontOffset.x, cAcc.footData.frontOffset.y, cAcc.footData.frontOffset.z);
					cAcc.accTransFrontLeft.transform.localScale = new Vector3(cAcc.footData.frontScale.x, cAcc.footData.frontScale.y, cAcc.footData.frontScale.z);
					cAcc.accTransFrontLeft.transform.localEulerAngles = new Vector3(cAcc.footData.frontRotation.x, cAcc.footData.frontRotation.y, cAcc.footData.frontRotation.z);
					cAcc.accObjFrontLeft.SetActive(true);

				}

				if(cAcc.accObjFrontRight != null) {
					if(cAcc.accTransFrontRight == null) {
						continue;
					}

					cAcc.accTransFrontRight.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.RFoot_Accessory_Attach];

					cAcc.accTransFrontRight.SetLayer(base.gameObject.layer);

					// The right side mirrors the left. The X offset and X scale are negated, and
					// the Y and Z rotation are negated. A front offset of (0.1, 0, 0.2) becomes
					// (-0.1, 0, 0.2).
					cAcc.accTransFrontRight.transform.localPosition = new Vector3(cAcc.footData.frontOffset.x*-1f, cAcc.footData.frontOffset.y, cAcc.footData.frontOffset.z);
					cAcc.accTransFrontRight.transform.localScale = new Vector3(cAcc.footData.frontScale.x*-1f, cAcc.footData.frontScale.y, cAcc.footData.frontScale.z);
					cAcc.accTransFrontRight.transform.localEulerAngles = new Vector3(cAcc.footData.frontRotation.x, cAcc.footData.frontRotation.y*-1f, cAcc.footData.frontRotation.z*-1f);
					cAcc.accObjFrontRight.SetActive(true);

				}

				if(cAcc.accObjBackLeft != null) {
					if(cAcc.accTransBackLeft == null) {
						continue;
					}

					cAcc.accTransBackLeft.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.LargeBackpack];

					cAcc.accTransBackLeft.SetLayer(base.gameObject.layer);

					cAcc.accTransBackLeft.transform.localPosition = new Vector3(cAcc.footData.backOffset.x, cAcc.footData.backOffset.y, cAcc.footData.backOffset.z);
					cAcc.accTransBackLeft.transform.localScale = new Vector3(cAcc.footData.backScale.x, cAcc.footData.backScale.y, cAcc.footData.backScale.z);
					cAcc.accTransBackLeft.transform.localEulerAngles = new Vector3(cAcc.footData.backRotation.x, cAcc.footData.backRotation.y, cAcc.footData.backRotation.z);
					cAcc.accObjBackLeft.SetActive(true);

				}

				if(cAcc.accObjBackRight != null) {
					if(cAcc.accTransBackRight == null) {
						continue;
					}

					cAcc.accTransBackRight.transform.parent = this.AttachNodes[(int)ActorMeshAttachNode.SmallBackpack];

					cAcc.accTransBackRight.SetLayer(base.gameObject.layer);

					cAcc.accTransBackRight.transform.localPosition = new Vector3(cAcc.footData.backOffset.x*-1f, cAcc.footData.backOffset.y, cAcc.footData.backOffset.z);
					cAcc.accTransBackRight.transform.localScale = new Vector3(cAcc.footData.backScale.x*-1f, cAcc.footData.backScale.y, cAcc.footData.backScale.z);
					cAcc.accTransBackRight.transform.localEulerAngles = new Vector3(cAcc.footData.backRotation.x, cAcc.footData.backRotation.y*-1f, cAcc.footData.backRotation.z*-1f);
					cAcc.accObjBackRight.SetActive(true);

				}
			}
		}

		if (this._meshAnimator == null) {
			return;
		}

		// The mover's dirt colors are refreshed so the newly placed accessories pick them up. This
		// step runs only when the body animator exists.
		if (this.Mover != null) {
			this.Mover.ForceUpdateDirtColors();
		}
	}

	/// <summary>
	/// The plain eye object and the eyelash object are mutually exclusive. The choice is stored, so
	/// BuildActor reapplies it after a rebuild.
	/// </summary>
	public void SetEyeLash(bool inEnabled) {
		this._eyeLashEnabled = inEnabled;

		if(this._eyeLashEnabled) {
			if(this._meshSkinnedEyeObject) {
				this._meshSkinnedEyeObject.SetActive(false);
			}
			if(this._meshSkinnedEyeLashObject) {
				this._meshSkinnedEyeLashObject.SetActive(true);
			}
		}
		else {
			if(this._meshSkinnedEyeObject) {
				this._meshSkinnedEyeObject.SetActive(true);
			}
			if(this._meshSkinnedEyeLashObject) {
				this._meshSkinnedEyeLashObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A valid ID switches LoadAndApplyEye to the pet eye path and changes the eye coloring in
	/// UpdateBodyColors. It takes effect on the next load.
	/// </summary>
	public void SetEyeMesh(string inMeshID) {
		this._eyeMeshID = inMeshID;
	}

	[NonSerialized]
	string _eyeTextureBundleID = "Eye01";

	/// <summary>
	/// The folder name under the shared Eyes path, used on the next non-pet LoadAndApplyEye.
	/// </summary>
	public void SetEyeTexture(string inBundleID) {
		this._eyeTextureBundleID = inBundleID;
	}

	/// <summary>
	/// Passed to GetCachedObject along with the new path, and updated whenever a texture arrives.
	/// </summary>
	[NonSerialized]
	string _priorEyePath = null;

	/// <summary>
	/// Built once. It searches the mesh for children named after each entry of PetUserEyeList and
	/// stops at the first entry not found, so later entries are not searched. If read before the
	/// mesh exists, it caches an empty list that is never refilled.
	/// </summary>
	public List<Transform> EyeMeshes {
		get {
			if (this._eyeMeshes == null) {
				this._eyeMeshes = new List<Transform>();
				if (this._meshObject != null) {
					for (int i = 0; i < ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.PetUserEyeList.Count; i++) {
						if (ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.PetUserEyeList[i] == null) {
							continue;
						}

						Transform foundMesh = this.FastFindChildByName(this._meshObject.transform, ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.PetUserEyeList[i].bundleID, true, false, true);
						if (foundMesh == null) {
							break;
						}

						this._eyeMeshes.Add(foundMesh);
					}
				}
			}

			return this._eyeMeshes;
		}
	}

	public IEnumerator LoadAndApplyEye()
	{
		// Pet branch: one shared pet eye texture is written to every eye mesh's materials. The
		// mesh named _eyeMeshID stays active and the others are deactivated. If no name matches,
		// the first mesh is activated.
		if (BaseDef.isValidDefID(this._eyeMeshID)) {
			string petEyesPath = ("/Avatars/Shared/Eyes/EyePet/");

			Texture2D petEyesTexture = null;
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
				petEyesPath, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkMesh,
				(Texture2D loadedTexture) => {
				petEyesTexture = loadedTexture;
				this._priorEyePath = petEyesPath;
			}, AssetQualityLevel.None, this._priorEyePath));
			if (this == null || this.gameObject == null) {
				yield break;
			}

			int foundEyeIndex = -1;
			for (int i = 0; i < this.EyeMeshes.Count; i++) {
				if (petEyesTexture) {
					var eyeMeshRenderer = this.EyeMeshes[i].GetComponent<Renderer>();
					if (eyeMeshRenderer != null) {
						for (int j = 0; j < eyeMeshRenderer.sharedMaterials.Length; j++) {
							Material sharedMat = eyeMeshRenderer.sharedMaterials[j];
							if (sharedMat != null) {
								sharedMat.SetTexture("_MainTex", null);
								sharedMat.SetTexture("_MainTex", petEyesTexture);
							}
						}
					}
				}

				if (this.EyeMeshes[i] != null) {
					if (this.EyeMeshes[i].name == this._eyeMeshID) {
						foundEyeIndex = i;
					}
					else {
						CoreSharedUtils.SetActive(this.EyeMeshes[i].gameObject, false);
					}
				}
			}

			if (foundEyeIndex == -1) {
				foundEyeIndex = 0;
			}

			if (foundEyeIndex < this.EyeMeshes.Count && this.EyeMeshes[foundEyeIndex] != null) {
				CoreSharedUtils.SetActive(this.EyeMeshes[foundEyeIndex].gameObject, true);
			}

			yield break;
		}

		// Non-pet branch: the chosen eye texture goes into the materials of both the eye and the
		// eyelash renderers, so either one can be shown by SetEyeLash.
		string eyesPath = ("/Avatars/Shared/Eyes/" + this._eyeTextureBundleID + "/");

		Texture2D eyesTexture = null;
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
			eyesPath, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkMesh,
			(Texture2D loadedTexture) => {
			eyesTexture = loadedTexture;
			this._priorEyePath = eyesPath;
		}, AssetQualityLevel.None, this._priorEyePath));
		if (eyesTexture) {
			GameObject targetGameObject = this._meshSkinnedEyeObject;
			if (targetGameObject != null) {
				Renderer targetRenderer = targetGameObject.GetComponent<Renderer>();

				if (targetRenderer != null) {
					for (int i = 0; i < targetRenderer.sharedMaterials.Length; i++) {
						Material sharedMat = targetRenderer.sharedMaterials[i];
						if (sharedMat != null) {
							sharedMat.SetTexture("_MainTex", null);
							sharedMat.SetTexture("_MainTex", eyesTexture);
						}
					}
				}
			}

			targetGameObject = this._meshSkinnedEyeLashObject;
			if (targetGameObject != null) {
				Renderer targetRenderer = targetGameObject.GetComponent<Renderer>();
				if (targetRenderer != null) {
					for (int i = 0; i < targetRenderer.sharedMaterials.Length; i++) {
						Material sharedMat = targetRenderer.sharedMaterials[i];
						if (sharedMat != null) {
							sharedMat.SetTexture("_MainTex", null);
						}
					}

					for (int i = 0; i < targetRenderer.sharedMaterials.Length; i++) {
						Material sharedMat = targetRenderer.sharedMaterials[i];
						if (sharedMat != null) {
							sharedMat.SetTexture("_MainTex", eyesTexture);
						}
					}
				}
			}
		}
	}

	[NonSerialized]
	string _patternTextureBundleID = "Pattern00";

	public void SetBodyPatternTexture(string inBundleID) {
		this._patternTextureBundleID = inBundleID;
	}

	[NonSerialized]
	public bool hideCape = true;

	[NonSerialized]
	string _priorBodyPatternPath = null;

	/// <summary>
	/// The pattern path is the def's full bundle ID, then "Patterns/", then the pattern ID, loaded
	/// at the given quality. The texture goes only into the body renderer's first shared material.
	/// </summary>
	public IEnumerator LoadAndApplyBodyPatternTexture(AssetQualityLevel inQuality = AssetQualityLevel.Low) {
		if(this._avatarDef == null) {
			yield break;
		}

		string patternPath = this._avatarDef.fullBundleID + "Patterns/" + this._patternTextureBundleID;

		Texture2D patternTexture = null;
		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
			patternPath, this.gameObject, BundleLoadType.LoadAsset, BundleQueue.AvatarNetworkMesh,
			(Texture2D loadedTexture) => {
			patternTexture = loadedTexture;
			this._priorBodyPatternPath = patternPath;
		},
		inQuality, this._priorBodyPatternPath));
		if (this == null || this.gameObject == null) {
			yield break;
		}

		if (patternTexture) {
			GameObject targetRenderer = this._meshSkinnedObject;
			if(targetRenderer != null) {
				Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
				if(haveRenderer != null) {
					Material sharedMat = haveRenderer.sharedMaterials[0];
					if(sharedMat != null) {
						sharedMat.SetTexture("_MainTex", null);
						sharedMat.SetTexture("_MainTex", patternTexture);
					}
				}
			}
		}
	}

	/// <summary>
	/// IDs 0 to 2 are body colors and ID 3 is the eye color, with white for any other ID. It throws
	/// if the requested ColorDef has not been set yet.
	/// </summary>
	public Color GetBodyColor(int inID) {
		switch (inID) {
		case 0: {
				return this._bodyColor0Ref.primaryColor;
			}
		case 1: {
				return this._bodyColor1Ref.primaryColor;
			}
		case 2: {
				return this._bodyColor2Ref.primaryColor;
			}
		case 3: {
				return this._eyeColor0Ref.primaryColor;
			}
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// IDs outside 0 to 3 are ignored. The colors are reapplied at once, which has no visible
	/// effect until all four defs are set.
	/// </summary>
	public void SetBodyColor(int inID, ColorDef inColorDef) {
		if (inID > 3 || inID < 0) {
			return;
		}

		switch (inID) {
		case 0: {
				this._bodyColor0Ref = inColorDef;
				break;
			}
		case 1: {
				this._bodyColor1Ref = inColorDef;
				break;
			}
		case 2: {
				this._bodyColor2Ref = inColorDef;
				break;
			}
		case 3: {
				this._eyeColor0Ref = inColorDef;
				break;
			}
		}

		this.UpdateBodyColors();
	}

	/// <summary>
	/// Sets the probe multiplier on every shared material of the renderers found from this
	/// transform, body and accessories alike.
	/// </summary>
	public void SetAccessoryProbeColor(Color color) {
		var cAllRenderers = this.gameObject.transform.GetAllComponentsOfType<Renderer>();
		for (int i = 0; i < cAllRenderers.Count; i++) {
			var cRenderer = cAllRenderers[i];
			for (int j = 0; j < cRenderer.sharedMaterials.Length; j++) {
				Material cMat = cRenderer.sharedMaterials[j];
				cMat.SetColor("_ProbeColorMult", color);
			}
		}
	}

	/// <summary>
	/// Writes the body color channels from defs 0 and 1 (primary and occluded) and def 2 (primary
	/// only) into the body's shared materials. The eye materials get a fixed red channel and the
	/// eye def's primary color as green. Pet eyes take their occluded green from a fixed chart
	/// color def, while the normal eye and eyelash take it from the eye def's eyeSecondaryColor.
	/// Because shared materials are edited, any other renderer using the same material asset
	/// changes too.
	/// </summary>
	public void UpdateBodyColors() {
		// If we don't have colors yet, don't bother.
		if (this._bodyColor0Ref == null || this._bodyColor1Ref == null  || this._bodyColor2Ref == null  || this._eyeColor0Ref == null) {
			return;
		}

		GameObject targetRenderer = null;
		if (this._meshSkinnedObject != null) {
			targetRenderer = this._meshSkinnedObject;
		} else {
			targetRenderer = this._meshObject;
		}

		if (targetRenderer != null) {
			Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
			if (haveRenderer != null) {
				for (int i = 0; i < haveRenderer.sharedMaterials.Length; i++) {
					Material sharedMat = haveRenderer.sharedMaterials[i];
					sharedMat.SetColor("_RedColor", this._bodyColor0Ref.primaryColor);
					sharedMat.SetColor("_RedColorOccluded", this._bodyColor0Ref.bodySecondaryColor);
					sharedMat.SetColor("_GreenColor", this._bodyColor1Ref.primaryColor);
					sharedMat.SetColor("_GreenColorOccluded", this._bodyColor1Ref.bodySecondaryColor);
					sharedMat.SetColor("_BlueColor", this._bodyColor2Ref.primaryColor);
				}
			}
		}

		targetRenderer = null;

		if (BaseDef.isValidDefID(this._eyeMeshID)) {
			ColorDef grayColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID("18355");
			for (int i = 0; i < this.EyeMeshes.Count; i++) {
				targetRenderer = this.EyeMeshes[i].gameObject;
				if (targetRenderer != null) {
					Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
					if (haveRenderer != null) {
						for (int j = 0; j < haveRenderer.sharedMaterials.Length; j++) {
							var cMat = haveRenderer.sharedMaterials[j];
							cMat.SetColor("_RedColor", new Color(244f / 255f, 224f / 255f, 211f / 255f, 1));
							cMat.SetColor("_GreenColor", this._eyeColor0Ref.primaryColor);
							cMat.SetColor("_GreenColorOccluded", grayColor.bodySecondaryColor);
						}
					}
				}
			}
		}

		targetRenderer = this._meshSkinnedEyeObject;
		if (targetRenderer != null) {
			Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
			if (haveRenderer != null) {
				for (int i = 0; i < haveRenderer.sharedMaterials.Length; i++) {
					var cMat = haveRenderer.sharedMaterials[i];
					cMat.SetColor("_RedColor", new Color(244f / 255f, 224f / 255f, 211f / 255f, 1));
					cMat.SetColor("_GreenColor", this._eyeColor0Ref.primaryColor);
					cMat.SetColor("_GreenColorOccluded", this._eyeColor0Ref.eyeSecondaryColor);
				}
			}
		}

		targetRenderer = this._meshSkinnedEyeLashObject;
		if (targetRenderer != null) {
			Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
			if (haveRenderer != null) {
				for (int i = 0; i < haveRenderer.sharedMaterials.Length; i++) {
					var cMat = haveRenderer.sharedMaterials[i];
					cMat.SetColor("_RedColor", new Color(244f / 255f, 224f / 255f, 211f / 255f, 1));
					cMat.SetColor("_GreenColor", this._eyeColor0Ref.primaryColor);
					cMat.SetColor("_GreenColorOccluded", this._eyeColor0Ref.eyeSecondaryColor);
				}
			}
		}
	}

	/// <summary>
	/// Resamples lighting once per frame until the actor is destroyed or UpdateLighting stops the
	/// routine. It runs on GCR, so disabling this component does not stop it.
	/// </summary>
	IEnumerator UpdateAnimatedFakeLights()
	{
		yield return null;

		while (this != null && this.gameObject != null && this.gameObject.transform != null) {
			UpdateLighting(true);
			yield return null;
		}
	}

	/// <summary>
	/// Sets the additive probe color on the body, then passes it to each accessory as the additive
	/// argument, with null for the multiplier.
	/// </summary>
	public void SetAdditiveLightColor(Color inColor) {
		GameObject targetRenderer = null;
		if (this._meshSkinnedObject != null) {
			targetRenderer = this._meshSkinnedObject;
		} else {
			targetRenderer = this._meshObject;
		}

		if (targetRenderer != null) {
			Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
			if (haveRenderer != null) {
				for (int i = 0; i < haveRenderer.sharedMaterials.Length; i++) {
					haveRenderer.sharedMaterials[i].SetColor("_ProbeColorAdd", inColor);
				}
			}
		}

		for (int i = 0; i < this._attachedAccessories.Count; i++) {
			var cActorMeshAttachedAccessory = this._attachedAccessories[i];
			cActorMeshAttachedAccessory.SetProbeMultColor(null, inColor);
		}
	}

	/// <summary>
	/// Does nothing until accessories are marked finished, or on devices below quality level 30.
	/// With inResampleFakeLighting false, the last color is reused and the lighting is treated as
	/// not animated, which stops a running per-frame routine.
	/// </summary>
	public void UpdateLighting(bool inResampleFakeLighting) {
		if(!this.finishedBuildingAccessories) {
			return;
		}

		if ((int)CorePlatformManager.DeviceQuality >= 30) {
			Color cFakeLightMultColor = this._lastFakeLightMultColor;
			bool bIsAnimated = false;
			if (inResampleFakeLighting) {
				Actor_FakeLight.GetColorsForPosition(this.gameObject.transform.position, out cFakeLightMultColor, out bIsAnimated);
			}

			// The routine is started only on the change to animated and stopped only on the change
			// back, so repeated calls do not stack routines.
			if(bIsAnimated && !this._lastFakeLightAnimated) {
				this._fakeLightRoutine = GCR.instance.StartCoroutine(this.UpdateAnimatedFakeLights());
			}
			else if(!bIsAnimated && this._lastFakeLightAnimated) {
				if (this._fakeLightRoutine != null) {
					GCR.instance.StopCoroutine(this._fakeLightRoutine);
					this._fakeLightRoutine = null;
				}
			}
			this._lastFakeLightAnimated = bIsAnimated;

			// The color is pushed only when it differs from the last one sampled, which avoids
			// rewriting every material each frame.
			if (cFakeLightMultColor != this._lastFakeLightMultColor) {
				this._lastFakeLightMultColor = cFakeLightMultColor;
				this.SetProbeMultColor(cFakeLightMultColor);
			}
		}
	}

	/// <summary>
	/// Both dirt setters act on every child under OffsetBase, so reading OffsetBase creates it if
	/// needed.
	/// </summary>
	public void SetMultiShaderDirty(bool inActive) {
		this.OffsetBase.SetAllChildMultiShaderDirty(inActive);
	}

	public void SetMultiShaderDirtyColor(Color inColor) {
		this.OffsetBase.SetAllChildShaderColor("_DirtyColor", inColor);
	}

	/// <summary>
	/// Sets the probe multiplier on the body renderer and on each accessory. It leaves
	/// _lastFakeLightMultColor unchanged, so a later UpdateLighting that samples the same color as
	/// before does not rewrite it.
	/// </summary>
	public void SetProbeMultColor(Color inColor) {
		GameObject targetRenderer = null;
		if (this._meshSkinnedObject != null) {
			targetRenderer = this._meshSkinnedObject;
		} else {
			targetRenderer = this._meshObject;
		}

		if (targetRenderer != null) {
			Renderer haveRenderer = targetRenderer.GetComponent<Renderer>();
			if (haveRenderer != null) {
				for (int i = 0; i < haveRenderer.sharedMaterials.Length; i++) {
					Material cMat = haveRenderer.sharedMaterials[i];
					cMat.SetColor("_ProbeColorMult", inColor);
				}
			}
		}

		for (int i = 0; i < this._attachedAccessories.Count; i++) {
			var cActorMeshAttachedAccessority = this._attachedAccessories[i];
			cActorMeshAttachedAccessority.SetProbeMultColor(inColor, null);
		}
	}

	/// <summary>
	/// Returns null when there is no local avatar or it has no info yet.
	/// </summary>
	public static AvatarDef GetLocalAvatarDef() {
		if (Avatar_Local.instance != null && Avatar_Local.instance.avatarInfo != null) {
			return Avatar_Local.instance.avatarInfo.Def;
		}

		return null;
	}

	/// <summary>
	/// True only when there is a body and its animator is disabled. The setter dereferences the
	/// animator without checking it, so it needs a loaded body.
	/// </summary>
	public bool IsStatic {
		get {
			return this._meshSkinnedObject != null && this._meshAnimator != null && !this._meshAnimator.enabled;
		}
		set {
			this._meshAnimator.enabled = !value;
		}
	}

	/// <summary>
	/// Records the state name even while the GameObject is inactive, so a later replay uses it. The
	/// movement trigger fires at once. Any other state goes through PlayAnimRoutine, which first
	/// loads that state's animation group. A pending routine and any one-shot watcher are stopped
	/// first, so only the newest request runs.
	/// </summary>
	public void PlayAnim(string inAnimName, bool inOneShot = false) {
		if (this == null) {
			return;
		}

		if (!this.VerifyMeshAnimator()) {
			return;
		}

		// A repeated non-one-shot request for the current state is ignored, while a one-shot can
		// restart the same state.
		if (!inOneShot && this.CurrentAnimationName == inAnimName) {
			return;
		}

		this.CurrentAnimationName = inAnimName;

		if (!this.gameObject.activeInHierarchy) {
			return;
		}

		if (this._playAnimRoutine != null) {
			StopCoroutine(this._playAnimRoutine);
			this._playAnimRoutine = null;
		}

		if (inAnimName == AnimationMovementTriggerName) {
			this._meshAnimator.SetTrigger(inAnimName);
			return;
		}

		if (this._oneShotRoutine != null) {
			StopCoroutine(this._oneShotRoutine);
		}

		this._playAnimRoutine = StartCoroutine(this.PlayAnimRoutine(inAnimName, inOneShot, false));
	}

	/// <summary>
	/// Re-enables a static animator and raises a Far LOD to Medium, waiting a frame after each. It
	/// loads the group named by the state's prefix, so "Dance_Spin" loads "Dance". The float cache
	/// is cleared before the trigger fires, so the next SetAnimationFloat calls reach the animator
	/// again.
	/// </summary>
	private IEnumerator PlayAnimRoutine(string inStateName, bool inOneShot = false, bool inAllowRepeat = false) {
		if (this.IsStatic) {
			this.IsStatic = false;
			yield return null;
		}

		if (this.currentLODDistance == ActorMeshLODDistance.Far) {
			this.SetLODDistance(ActorMeshLODDistance.Medium);
			yield return null;
		}

		string animationGroup = inStateName.Split(new char[] {'_'})[0];
		if (!this._loadedAnimationGroupObjects.ContainsKey(animationGroup)) {
			yield return GCR.instance.StartCoroutine(this.LoadAnimationGroup(animationGroup));
			yield return null;
		}

		this.ClearAnimationFloats();
		this._meshAnimator.SetTrigger(inStateName);

		if (inOneShot) {
			this._oneShotRoutine = StartCoroutine(this.StopOneShotAnim(inStateName));
		}
	}

	/// <summary>
	/// Waits until the animator enters the state, then switches back to movement once the
	/// fractional part of normalizedTime reaches 0.9. For example, 2.93 gives 0.93. If the state is
	/// left earlier, it only clears the field.
	/// </summary>
	private IEnumerator StopOneShotAnim(string inStateName) {
		yield return new WaitUntil(() => this._meshAnimator.GetCurrentAnimatorStateInfo(0).IsName(inStateName));

		while (this._meshAnimator != null && this._meshAnimator.GetCurrentAnimatorStateInfo(0).IsName(inStateName)) {
			if (this._meshAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f >= 0.9f) {
				this.IsMovementAnimation = true;
				this._oneShotRoutine = null;
				yield break;
			}
			yield return null;
		}

		this._oneShotRoutine = null;
	}

	/// <summary>
	/// Both calls return quietly when no body or animator exists. Pausing also makes IsStatic true,
	/// and PlayAnimRoutine re-enables the animator.
	/// </summary>
	public void PauseAnimator() {
		if (!this.VerifyMeshAnimator()) {
			return;
		}

		this._meshAnimator.enabled = false;
	}

	public void UnPauseAnimator() {
		if (!this.VerifyMeshAnimator()) {
			return;
		}

		this._meshAnimator.enabled = true;
	}

	/// <summary>
	/// Assigning false only logs an error. Assigning true plays the movement trigger unless it is
	/// already current.
	/// </summary>
	public bool IsMovementAnimation {
		get {
			return this.CurrentAnimationName == AnimationMovementTriggerName;
		}
		set {
			if (!value) {
				Debug.LogError("Movement State cannot be set false, play an animation to achieve this");
			}

			if (this.CurrentAnimationName == AnimationMovementTriggerName) {
				return;
			}

			this.PlayAnim(AnimationMovementTriggerName);
		}
	}

	/// <summary>
	/// A Dance set multiplies the speed only while the current animation is the action named after
	/// the '&amp;' in its reference, so "a&amp;b" looks up action "b". A SlowMo set multiplies the
	/// speed whatever is playing: 1 times 0.5 gives 0.5.
	/// </summary>
	public void SetAnimationSpeed(float inSpeed) {
		if (!this.VerifyMeshAnimator()) {
			return;
		}

		if (this._activeAvatarAccessorySetDef != null) {
			if (this._activeAvatarAccessorySetDef.specialPropertyType == SpecialPropertyType.Dance) {
				var cList = this._activeAvatarAccessorySetDef.specialPropertyRef.Split(new char[] {'&'});
				if (cList.Length > 1) {
					var cAction = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(cList[1], false);
					if (cAction != null && this.CurrentAnimationName == cAction.animationName) {
						inSpeed *= this._activeAvatarAccessorySetDef.specialPropertyFloat;
					}
				}
			}
			if (this._activeAvatarAccessorySetDef.specialPropertyType == SpecialPropertyType.SlowMo) {
				inSpeed *= this._activeAvatarAccessorySetDef.specialPropertyFloat;
			}
		}

		this._meshAnimator.speed = inSpeed;
	}

	/// <summary>
	/// Returns true only when the value actually changed. An unchanged value neither writes to the
	/// animator nor counts as a change.
	/// </summary>
	public bool SetAnimationBool(string inVarName, bool inValue) {
		if (!this.VerifyMeshAnimator()) {
			return false;
		}

		int cAnimId = GetCachedAnimationIDWithName(inVarName);
		if (this._meshAnimator.GetBool(cAnimId) == inValue) {
			return false;
		}

		this._meshAnimator.SetBool(cAnimId, inValue);
		return true;
	}

	public bool SetAnimationTrigger(string inVarName) {
		if (!this.VerifyMeshAnimator()) {
			return false;
		}

		int cAnimId = GetCachedAnimationIDWithName(inVarName);
		this._meshAnimator.SetTrigger(cAnimId);
		return true;
	}

	/// <summary>
	/// Static and shared by all instances, like the hash fields below. The hashes use -1 to mean
	/// "not computed yet" and are filled on first read.
	/// </summary>
	private static string _animationMovementTriggerName = "Movement";

	private static int _animationIDWalkType = -1;
	private static int _animationIDIdleType = -1;
	private static int _animationIDActionType = -1;
	private static int _animationIDRunType = -1;
	private static int _animationIDMoveSpeed = -1;

	private static Dictionary<string, int> _cachedAnimationIDs = new Dictionary<string, int>();

	public static string AnimationMovementTriggerName {
		get {
			return _animationMovementTriggerName;
		}
	}

	public static int AnimationIDWalkType {
		get {
			if (_animationIDWalkType == -1) {
				_animationIDWalkType = Animator.StringToHash("WalkType");
			}
			return _animationIDWalkType;
		}
	}

	public static int AnimationIDIdleType {
		get {
			if (_animationIDIdleType == -1) {
				_animationIDIdleType = Animator.StringToHash("IdleType");
			}
			return _animationIDIdleType;
		}
	}

	public static int AnimationIDActionType {
		get {
			if (_animationIDActionType == -1) {
				_animationIDActionType = Animator.StringToHash("ActionType");
			}
			return _animationIDActionType;
		}
	}

	public static int AnimationIDRunType {
		get {
			if (_animationIDRunType == -1) {
				_animationIDRunType = Animator.StringToHash("RunType");
			}
			return _animationIDRunType;
		}
	}

	public static int AnimationIDMoveSpeed {
		get {
			if (_animationIDMoveSpeed == -1) {
				_animationIDMoveSpeed = Animator.StringToHash("MoveSpeed");
			}
			return _animationIDMoveSpeed;
		}
	}

	/// <summary>
	/// Caches Animator.StringToHash results by name for all instances, so each parameter name is
	/// hashed only once.
	/// </summary>
	private static int GetCachedAnimationIDWithName(string inName) {
		int cResult = 0;
		if (ActorMesh._cachedAnimationIDs.TryGetValue(inName, out cResult)) {
			return cResult;
		}

		cResult = Animator.StringToHash(inName);
		ActorMesh._cachedAnimationIDs.Add(inName, cResult);
		return cResult;
	}

	public void ClearAnimationFloats() {
		this._lastAnimationFloatValues.Clear();
	}

	/// <summary>
	/// Skips the animator write when the value equals the last one sent for that hash. Sending
	/// MoveSpeed 1.0 twice writes once, and the second call returns false. The cache is cleared on
	/// each triggered state.
	/// </summary>
	public bool SetAnimationFloat(int inVarID, float inValue) {
		if (!this.VerifyMeshAnimator()) {
			return false;
		}

		float lastFloat = 0;
		if (this._lastAnimationFloatValues.TryGetValue(inVarID, out lastFloat)) {
			if (lastFloat == inValue) {
				return false;
			}

			this._lastAnimationFloatValues[inVarID] = inValue;
		} else {
			this._lastAnimationFloatValues.Add(inVarID, inValue);
		}

		this._meshAnimator.SetFloat(inVarID, inValue);

		return true;
	}

	/// <summary>
	/// Every animator helper calls this first. Without both a body and its animator, they do
	/// nothing.
	/// </summary>
	private bool VerifyMeshAnimator() {
		if (this._meshObject == null || this._meshAnimator == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Destroy is used in play mode and DestroyImmediate in the editor, where Destroy cannot be
	/// called outside play mode.
	/// </summary>
	public static void SafeDestroy(GameObject inObject) {
		if (inObject == null) {
			return;
		}

		if (Application.isPlaying) {
			UnityEngine.Object.Destroy(inObject);
		}
		else {
			UnityEngine.Object.DestroyImmediate(inObject);
		}
	}

	/// <summary>
	/// Sets the layer only on the body, eye and eyelash objects themselves and on each accessory
	/// slot's root, not on their children. All three body objects must exist.
	/// </summary>
	public void SetActorLayer(int inLayerIndex) {
		this._meshSkinnedObject.layer = inLayerIndex;
		this._meshSkinnedEyeObject.layer = inLayerIndex;
		this._meshSkinnedEyeLashObject.layer = inLayerIndex;

		// One five-slot buffer is reused for every accessory. Null slots are skipped.
		var cAttachedAccessoryGameObjects = new GameObject[5];
		for (var i = 0; i < this._attachedAccessories.Count; i++) {
			cAttachedAccessoryGameObjects[0] = this._attachedAccessories[i].accObjBackLeft;
			cAttachedAccessoryGameObjects[1] = this._attachedAccessories[i].accObjBackRight;
			cAttachedAccessoryGameObjects[2] = this._attachedAccessories[i].accObjCentered;
			cAttachedAccessoryGameObjects[3] = this._attachedAccessories[i].accObjFrontLeft;
			cAttachedAccessoryGameObjects[4] = this._attachedAccessories[i].accObjFrontRight;

			for (var j = 0; j < 5; j++) {
				if (cAttachedAccessoryGameObjects[j] != null) {
					cAttachedAccessoryGameObjects[j].layer = inLayerIndex;
				}
			}
		}
	}

	/// <summary>
	/// Inserts the material at index 0 of every body and accessory renderer. SetRenderQueue then
	/// gives material 0 the lowest queue, so this pass renders first. Reading Renderer.materials
	/// gives each renderer its own material copies.
	/// </summary>
	public void AddDepthClearPass(Material inDepthClearMaterial) {
		if (this._meshSkinnedObject) {
			InsertMaterial(this._meshSkinnedObject.GetComponent<Renderer>(), inDepthClearMaterial, 0);
		}

		if (this._meshSkinnedEyeObject) {
			InsertMaterial(this._meshSkinnedEyeObject.GetComponent<Renderer>(), inDepthClearMaterial, 0);
		}

		if (this._meshSkinnedEyeLashObject) {
			InsertMaterial(this._meshSkinnedEyeLashObject.GetComponent<Renderer>(), inDepthClearMaterial, 0);
		}

		var cAccessoryRenderers = this.GetAccessoryRenderers();
		for (int i = 0; i < cAccessoryRenderers.Count; i++) {
			InsertMaterial(cAccessoryRenderers[i], inDepthClearMaterial, 0);
		}
	}

	/// <summary>
	/// Collects the renderers of all five slots of every accessory, children included, leaving out
	/// particle renderers. One list buffer is reused for each slot.
	/// </summary>
	private List<Renderer> GetAccessoryRenderers() {
		var cFoundAccessoryGameObjects = new GameObject[5];
		var cResult = new List<Renderer>();
		var cFoundRenderers = new List<Renderer>();
		for (var i = 0; i < this._attachedAccessories.Count; i++) {
			cFoundAccessoryGameObjects[0] = this._attachedAccessories[i].accObjBackLeft;
			cFoundAccessoryGameObjects[1] = this._attachedAccessories[i].accObjBackRight;
			cFoundAccessoryGameObjects[2] = this._attachedAccessories[i].accObjCentered;
			cFoundAccessoryGameObjects[3] = this._attachedAccessories[i].accObjFrontLeft;
			cFoundAccessoryGameObjects[4] = this._attachedAccessories[i].accObjFrontRight;

			for (var j = 0; j < 5; j++) {
				if (cFoundAccessoryGameObjects[j] != null) {
					cFoundAccessoryGameObjects[j].GetComponentsInChildren(cFoundRenderers);
					for (var k = 0; k < cFoundRenderers.Count; k++) {
						if (cFoundRenderers[k] is ParticleSystemRenderer == false) {
							cResult.Add(cFoundRenderers[k]);
						}
					}
				}
			}
		}

		return cResult;
	}

	/// <summary>
	/// The inverse of AddDepthClearPass over the same renderers. Each array shrinks by one.
	/// </summary>
	public void RemoveDepthClearPass(Material inDepthClearMaterial) {
		if (this._meshSkinnedObject) {
			RemoveMaterial(this._meshSkinnedObject.GetComponent<Renderer>(), inDepthClearMaterial);
		}

		if (this._meshSkinnedEyeObject) {
			RemoveMaterial(this._meshSkinnedEyeObject.GetComponent<Renderer>(), inDepthClearMaterial);
		}

		if (this._meshSkinnedEyeLashObject) {
			RemoveMaterial(this._meshSkinnedEyeLashObject.GetComponent<Renderer>(), inDepthClearMaterial);
		}

		var accessoryRenderers = this.GetAccessoryRenderers();
		for (int i = 0; i < accessoryRenderers.Count; i++) {
			RemoveMaterial(accessoryRenderers[i], inDepthClearMaterial);
		}
	}

	/// <summary>
	/// With index 0, materials [A, B] become [D, A, B]. The index is clamped to 0 through the old
	/// length, so an out-of-range index appends at the end instead of failing.
	/// </summary>
	private void InsertMaterial(Renderer inRenderer, Material inNewMaterial, int inIndex) {
		if (inRenderer == null) {
			return;
		}

		Material[] cOldMaterials = inRenderer.materials;
		Material[] cNewMaterials = new Material[cOldMaterials.Length + 1];

		inIndex = Mathf.Clamp(inIndex, 0, cNewMaterials.Length - 1);
		for (int i = 0; i < cNewMaterials.Length; i++) {
			if (i == inIndex) {
				cNewMaterials[i] = inNewMaterial;
			}
			else if (i > inIndex) {
				cNewMaterials[i] = cOldMaterials[i - 1];
			}
			else {
				cNewMaterials[i] = cOldMaterials[i];
			}
		}

		inRenderer.materials = cNewMaterials;
	}

	/// <summary>
	/// Copies every material except the matching one into an array one shorter. Removing D from [D,
	/// A, B] finds index 0 and gives [A, B].
	/// </summary>
	private void RemoveMaterial(Renderer inRenderer, Material inRemoveMaterial) {
		if (inRenderer == null) {
			return;
		}

		Material[] cOldMaterials = inRenderer.materials;
		Material[] cNewMaterials = new Material[cOldMaterials.Length - 1];

		int cRemoveIndex = cNewMaterials.Length;
		for (int i = 0; i < cOldMaterials.Length; i++) {
			if (cOldMaterials[i] == inRemoveMaterial) {
				cRemoveIndex = i;
			}

			if (i < cRemoveIndex) {
				cNewMaterials[i] = cOldMaterials[i];
			}
			else {
				cNewMaterials[i - 1] = cOldMaterials[i];
			}
		}

		inRenderer.materials = cNewMaterials;
	}
}
