/*
 * Places a den accessory at a hotspot location and drives it each frame. Setup records the item
 * and location, optionally attaches a DenAI agent, registers the item as the location's current
 * occupant and starts LoadModel on a shared coroutine host. LoadModel waits for this object to be
 * active and instantiates the cached model as a child. It then adds the model's wallpaper and
 * flooring parts to the DenManager lists and, if a global flag is set, clears overlapping den
 * items. MUpdate ties AI and model visibility to the HotSpotManager state, and MOnDestroy takes
 * the wallpaper and flooring parts back out of the DenManager lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HotSpotItem : ManagedBehaviour
{
	public HotspotItemInfo hotSpotItemInfo { get; private set; }
	public HotSpotLocation hotSpotLocation { get; private set; }

	private GameObject _model;
	public GameObject model
	{
		get { return _model; }
	}

	[Header("Den Upgrade Vars")]
	private List<Transform> _flooring = new List<Transform>();
	private List<Transform> _wallpaper = new List<Transform>();
	/// <summary>
	/// Only set when the accessory data names an agent type other than NONE; stays null otherwise,
	/// which ActivateDenAI tolerates.
	/// </summary>
	public DenAI denAI { get; private set; }

	#region Setup
	public void Setup(DenAccessoryDataObject inDataObject, HotspotItemInfo inHotSpotItemInfo, HotSpotLocation inHotSpotLocation)
	{
		// SetAI passes hotSpotLocation on to the agent, so both fields must be assigned before it
		// runs.
		hotSpotItemInfo = inHotSpotItemInfo;
		hotSpotLocation = inHotSpotLocation;

		//Set AI if needed
		if (inDataObject.aiAgentInfo.agentType != DenAI.EAgentType.NONE)
		{
			SetAI(inDataObject.aiAgentInfo);
		}

		inHotSpotLocation.SetCurrentHotSpotInfo(hotSpotItemInfo);

		GCR.instance.StartCoroutine(LoadModel(hotSpotItemInfo));
	}

	public override void MUpdate()
	{
		base.MUpdate();

		// The agent only runs while no hotspot view is open (state NONE); in any hotspot view it
		// is disabled and the item is pinned to its spawn transform every frame.
		bool isActive = SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState == HotSpotManager.EHotSpotState.NONE;

		ActivateDenAI(isActive);

		//Snap back to spawn location
		if (!isActive)
		{
			gameObject.transform.position = hotSpotLocation.spawnLocation.position;
			gameObject.transform.rotation = hotSpotLocation.spawnLocation.rotation;
		}

		//model
		bool showModel = true;
		bool isInLocationView = (SingletonManagerBase<HotSpotManager>.instance != null) && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState == HotSpotManager.EHotSpotState.HOTSPOT_LOCATION;
		bool isInZoneView = (SingletonManagerBase<HotSpotManager>.instance != null) && SingletonManagerBase<HotSpotManager>.instance.currentHotSpotState == HotSpotManager.EHotSpotState.HOTSPOT_ZONE;

		//Setting visibility
		if (isInZoneView)
		{
			bool isZoneEqual = SingletonManagerBase<HotSpotManager>.instance.currentHotSpotZone == hotSpotLocation.hotSpotZone;

			if (isZoneEqual)
			{
				showModel = true;
			}
			else
			{
				showModel = false;
			}
		}
		else if (isInLocationView)
		{
			//Hot spot look to give this HotSpotLocation's hotSpotInformation. 
			bool isZoneEqual = SingletonManagerBase<HotSpotManager>.instance.currentHotSpotZone == hotSpotLocation.hotSpotZone;
			bool isLocationEqual = SingletonManagerBase<HotSpotManager>.instance.currentHotSpotLocation == hotSpotLocation;
			bool isHotSpotItemInfoIsEqual = hotSpotLocation != null && hotSpotItemInfo != null && hotSpotLocation.currentHotspotItemInfo != null && hotSpotLocation.currentHotspotItemInfo.invId == hotSpotItemInfo.invId;
			if (isLocationEqual && isHotSpotItemInfoIsEqual && isZoneEqual)
			{
				showModel = true;
			}
			else
			{
				showModel = false;
			}
		}
		else
		{
			showModel = true;
		}

		CoreSharedUtils.SetActive(_model, showModel);
	}

	private void ActivateDenAI(bool inActive)
	{
		// Writes enabled only when it differs from the wanted value.
		if (denAI != null && denAI.enabled != inActive)
		{
			denAI.enabled = inActive;
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		// Mirrors the registration in SetWallpaperAndFlooring: the same case-insensitive "tinted"
		// name test picks the same list, so each part leaves the list it was added to.
		if (SingletonManagerBase<DenManager>.instance != null)
		{
			//Den Wallpaper
			for (int i = 0; i < _wallpaper.Count; i++)
			{
				if (_wallpaper[i] != null)
				{
					if (CoreSharedUtils.CaseInsensitiveContains(_wallpaper[i].name, "tinted"))
					{
						SingletonManagerBase<DenManager>.instance.DenWallsTinted.Remove(_wallpaper[i].gameObject);
					}
					else
					{
						SingletonManagerBase<DenManager>.instance.DenWalls.Remove(_wallpaper[i].gameObject);
					}
				}
			}

			//Den Flooring
			for (int i = 0; i < _flooring.Count; i++)
			{
				if (_flooring[i] != null)
				{
					if (CoreSharedUtils.CaseInsensitiveContains(_flooring[i].name, "tinted"))
					{
						SingletonManagerBase<DenManager>.instance.DenFloorsTinted.Remove(_flooring[i].gameObject);
					}
					else
					{
						SingletonManagerBase<DenManager>.instance.DenFloors.Remove(_flooring[i].gameObject);
					}
				}
			}
		}
	}
	#endregion Setup

	#region Den Customization
	/// <summary>
	/// Assigns inTexture as the main texture on the materials of each listed transform's Renderer,
	/// skipping null transforms.
	/// </summary>
	private void SetTextureOnGameObject(List<Transform> inTransforms, Texture inTexture)
	{
		for (int i = 0; i < inTransforms.Count; i++)
		{
			if (inTransforms[i] == null)
			{
				continue;
			}

			Transform flooringTransform = inTransforms[i];
			Renderer meshRenderer = flooringTransform.gameObject.GetComponent<Renderer>();

			if (meshRenderer == null)
			{
				return;
			}

			for (int j = 0; j < meshRenderer.materials.Length; j++)
			{
				meshRenderer.materials[j].mainTexture = null;
				meshRenderer.materials[j].mainTexture = inTexture;
			}
		}
	}
	#endregion Den Customization

	#region Load_Assets
    private IEnumerator LoadModel(HotspotItemInfo inInfo)
    {
        if (gameObject == null)
        {
            yield break;
        }

        //Wait for object to be enabled
        while (!gameObject.activeInHierarchy)
        {
            yield return null;
        }
         
        if (inInfo == null)
        {
            yield break;
        }

        DenAccessoryDef def = inInfo.def as DenAccessoryDef;

        if (def == null)
        {
            yield break;
        }

        // Example: a bundleID of abc gives DenAccessories/abc/Model/.
        string path = $"DenAccessories/{def.bundleID}/Model/";
        
        GameObject asset = null;
        GameObject loadedObj = null;
        yield return StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(path, gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemMesh, OnLoad));

        // Called by GetCachedObject with the loaded prefab; the captured local carries it out of
        // the callback and stays null if the callback never runs.
        void OnLoad(GameObject loadedObject)
        {
            loadedObj = loadedObject;
        }

        if (loadedObj == null)
        {
            Dbg.Report($"loadedObj not found: {path}. Breaking");
            yield break;
        }

        //Start asset offscreen
        Vector3 pos = new Vector3(0f, -10000f, 0f);
        asset = (GameObject)SharedUtils.Instance(loadedObj, pos, CoreSharedUtils.Identity);

        if (asset == null)
        {
            yield break;
        }

        //Change color
        SharedUtils.ChangeColor(asset, inInfo.color1DefID, inInfo.color2DefID, inInfo.color3DefID, inInfo.color4DefID);
		
        //Set Parameters
        asset.name = def.defName;
        asset.transform.parent = gameObject.transform;

        //Center
        asset.transform.localPosition = CoreSharedUtils.Zero;
        asset.transform.localRotation = CoreSharedUtils.Identity;

        TransformExtensions.SplitAllMaterials(asset.transform);

        _model = asset;

        //Remove colliders
        Interactable.DestroyMeshCollider(gameObject);
        Interactable.DestroyBoxCollider(gameObject);

        //Set wallpaper and flooring
        SetWallpaperAndFlooring();

        // A global chart flag decides whether den items overlapping this accessory are removed.
        bool clearOnUpgrade = GlobalChartData.GetBoolWithDefID("37702");

        if (clearOnUpgrade)
        {
	        //Clear if there are items overlapping
	        ClearDenItemsFromLocation();
        }

        DenAccessoryDataObject dataObject = null;
        // The data asset is only fetched when SharedUtils reports the def has data; its path is
        // the def's fullBundleID with Data appended.
        if (SharedUtils.DenAccDefHasData(def))
        {
	        string dataPath = $"{def.fullBundleID}Data";
	        yield return StartCoroutine(ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>(dataPath, gameObject, BundleLoadType.LoadAsset, BundleQueue.DenItemData, OnDataLoad));
            
	        void OnDataLoad(DenAccessoryDataObject loadedObject)
	        {
		        dataObject = loadedObject;
	        }

	        if (dataObject == null)
	        {
		        yield break;
	        }
        }
    }

	private void ClearDenItemsFromLocation()
	{
		//Get all detection points
		List<Transform> collisionTransforms = TransformExtensions.FindChildrenByName(this.gameObject.transform, new string[]{"itemdetection"});

		//List of den items to delete
		List<DenItem> overlappedDenItems = new List<DenItem>();

		//Get intersecting items
		for (int i = 0; i < collisionTransforms.Count; i++)
		{
			if (collisionTransforms[i] == null)
			{
				continue;
			}

			BoxCollider collisionBoxCollider = collisionTransforms[i].GetComponent<BoxCollider>();
      
			// Each den item is tested against every detection box by world-space bounds overlap;
			// the Contains check keeps an item touching several boxes from being listed twice.
			for (int j = 0; j < SingletonManagerBase<DenItemManager>.instance.denItems.Count; j++)
			{
				DenItem denItem = SingletonManagerBase<DenItemManager>.instance.denItems[j];
          
				if (denItem == null)
				{
					continue;
				}

				if (denItem.boxCollider.bounds.Intersects(collisionBoxCollider.bounds))
				{
					if (!overlappedDenItems.Contains(denItem))
					{
						overlappedDenItems.Add(denItem);
					}
				}
			}
		}

		//Delete den items
		for (int i = 0; i < overlappedDenItems.Count; i++)
		{
			if (overlappedDenItems[i] == null)
			{
				continue;
			}

			SingletonManagerBase<DenItemManager>.instance.RemoveDenItem(overlappedDenItems[i]);
		}
	}

	private void SetWallpaperAndFlooring()
	{
		// Both lists are replaced on every call, even when no DenManager exists.
		_wallpaper = TransformExtensions.FindChildrenByName(this.gameObject.transform, new string[] { "wallpaper" });
		_flooring = TransformExtensions.FindChildrenByName(this.gameObject.transform, new string[] { "flooring" });

		//If we are in the decorate mode, then we will auto use the existing texture and apply it to the den item
		if (SingletonManagerBase<DenManager>.instance != null)
		{
			//Den Wallpaper
			for (int i = 0; i < _wallpaper.Count; i++)
			{
				if (_wallpaper[i] != null)
				{
					if (CoreSharedUtils.CaseInsensitiveContains(_wallpaper[i].name, "tinted"))
					{
						SingletonManagerBase<DenManager>.instance.DenWallsTinted.Add(_wallpaper[i].gameObject);
					}
					else
					{
						SingletonManagerBase<DenManager>.instance.DenWalls.Add(_wallpaper[i].gameObject);
					}
				}
			}

			//Den Flooring
			for (int i = 0; i < _flooring.Count; i++)
			{
				if (_flooring[i] != null)
				{
					if (CoreSharedUtils.CaseInsensitiveContains(_flooring[i].name, "tinted"))
					{
						SingletonManagerBase<DenManager>.instance.DenFloorsTinted.Add(_flooring[i].gameObject);
					}
					else
					{
						SingletonManagerBase<DenManager>.instance.DenFloors.Add(_flooring[i].gameObject);
					}
				}
			}

			//Set wallpaper and flooring
			if (_wallpaper.Count > 0)
			{
				SetTextureOnGameObject(_wallpaper, SingletonManagerBase<DenItemManager>.instance.wallpaperTexture);
			}

			if (_flooring.Count > 0)
			{
				SetTextureOnGameObject(_flooring, SingletonManagerBase<DenItemManager>.instance.flooringTexture);
			}
		}
	}
	#endregion Load_Assets

	#region AI
	/// <summary>
	/// Adds a new DenAI component on each call and hands it this item's location.
	/// </summary>
	private void SetAI(DenAI.AgentInfo inAgentInfo)
	{
		denAI = gameObject.AddComponent<DenAI>();
		denAI.Setup(inAgentInfo, hotSpotLocation);
	}
	#endregion AI
}
