/*
 * Spawns traveling salesman NPCs with their stores in the current level when chart data allows it.
 * Check walks a fixed list of salesman defs. For each def whose level is the loaded one and whose
 * level, calendar and store pass their checks, it creates a GameObject at the def's position, adds
 * this component and calls Setup. The setup coroutine spawns the avatar and starts loading an
 * optional bundle model. It then builds a child store object holding a 2D store manager, a
 * world-space enter button, and a trigger volume that is handed that button.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TravelingSalesman : ManagedBehaviour
{
	[System.NonSerialized]
	public ActorBase salesman;

	public NPCDef npcDef
	{
		get;
		private set;
	}

	private GameObject _salesmanObject;
	private TravelingSalesmanDef _travelingSalesmanDef;


	public static void Check()
	{
		// Without a RoomManager there is no current level to match, so nothing is read or spawned.
		if(RoomManager.instance == null)
		{
			return;
		}

		// Each ref in this list is a TravelingSalesmanDef ID. The loop does not stop at a match,
		// so several matching entries spawn several salesmen.
		ListDef travelingSalesmanLevelsList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("39776", true);
		string currentLevelDefID = RoomManager.instance.CurrentLevelDef.defID;

		for(int i = 0; i < travelingSalesmanLevelsList.refs.Count; i++)
		{
			string travelingSalesmanDefID = travelingSalesmanLevelsList.refs[i];

			// Invalid refs, missing defs, and defs with any invalid level, calendar or store ref
			// are skipped without ending the scan.
			if(!BaseDef.isValidDefID(travelingSalesmanDefID))
			{
				continue;
			}

			TravelingSalesmanDef travelingSalesmanDef = ChartDataObject<TravelingSalesmanDef, TravelingSalesmanChartData>.GetDefWithDefID(travelingSalesmanDefID, true);

			if(travelingSalesmanDef == null)
			{
				//	Def missing
				continue;
			}

			if(!BaseDef.isValidDefID(travelingSalesmanDef.levelRef))
			{
				continue;
			}

			if(!BaseDef.isValidDefID(travelingSalesmanDef.calendarRef))
			{
				continue;
			}

			if(!BaseDef.isValidDefID(travelingSalesmanDef.storeRef))
			{
				continue;
			}

			LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(travelingSalesmanDef.levelRef, true);

			if(levelDef == null || !levelDef.IsAvailable)
			{
				continue;
			}

			// Only the currently loaded level qualifies.
			if(levelDef.defID != currentLevelDefID)
			{
				continue;
			}

			CalendarDef calendarDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(travelingSalesmanDef.calendarRef, true);

			if(calendarDef == null || !calendarDef.IsAvailable)
			{
				continue;
			}

			StoreDef storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(travelingSalesmanDef.storeRef, true);

			// A store with no accessory entries counts as empty, and no salesman spawns for it.
			if(storeDef == null || storeDef.storeAccessoryRef.Count <= 0)
			{
				continue;
			}

			//	Conditions met

			GameObject itemGameObject = new GameObject("Traveling Salesman [" + travelingSalesmanDef.defName + "]");

			itemGameObject.transform.position = travelingSalesmanDef.bundleLevelPosition;
			itemGameObject.transform.eulerAngles = travelingSalesmanDef.bundleLevelRotation;

			TravelingSalesman travelingSalesman = itemGameObject.AddComponent<TravelingSalesman>();
			// Setup has to run before the coroutine reads the def's storeRef, npcRef and
			// bundleIDRef.
			travelingSalesman.Setup(travelingSalesmanDef);
		}
	}

	public void Setup(TravelingSalesmanDef inTravelingSalesmanDef)
	{
		_travelingSalesmanDef = inTravelingSalesmanDef;
		StartCoroutine(SetupCoroutine());
	}

	private IEnumerator SetupCoroutine()
	{
		// blockingSize scales the store object, so its children sit in a space stretched by 3.5 x
		// 2.5 x 2.5. uiScale gives the button a world scale of 0.0013.
		Vector3 blockingSize = new Vector3(3.5f, 2.5f, 2.5f);
		Vector3 volumeSize = new Vector3(8, 4, 3);
		float uiScale = 1.3f / 1000f;
		StoreDef storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(_travelingSalesmanDef.storeRef, true);

		SpawnSalesmanAvatar();
		StartCoroutine(SpawnBundleIDs());
		
		//	Store
		GameObject travelingSalesmanStoreGameObject = new GameObject("Traveling Salesman Store");

		travelingSalesmanStoreGameObject.transform.parent = gameObject.transform;
		// Raises the store's center by half its 2.5 height, to 1.25 above the root.
		travelingSalesmanStoreGameObject.transform.localPosition = new Vector3(0.0f, blockingSize.y * 0.5f, 0.0f);
		travelingSalesmanStoreGameObject.transform.localRotation = CoreSharedUtils.Identity;
		travelingSalesmanStoreGameObject.transform.localScale = blockingSize;

		StoreManager2D storeManager = travelingSalesmanStoreGameObject.AddComponent<StoreManager2D>();

		storeManager.storeChartDefID = storeDef.defID;
		storeManager.storeSkin = StoreManager.GetStoreSkin(storeDef.defID);
		
		//	UI Button
		GameObject enterStoreGameObject = new GameObject("Traveling Salesman 2D Enter Store");

		// Scale and rotation are set before parenting. Assigning parent keeps the world transform,
		// so the button keeps a uniform 0.0013 scale instead of inheriting the store's stretch.
		enterStoreGameObject.transform.localScale = uiScale * CoreSharedUtils.One;
		enterStoreGameObject.transform.localRotation = CoreSharedUtils.Identity;
		enterStoreGameObject.transform.parent = travelingSalesmanStoreGameObject.transform;
		// Position is set after parenting, so it is local. A local 0.65 becomes 1.625 world units
		// above the store center, which is 2.875 above the root.
		enterStoreGameObject.transform.localPosition = new Vector3(0f, 0.65f, 0f);

		UI_EnterStoreButton_TravelingSalesman btn = enterStoreGameObject.AddComponent<UI_EnterStoreButton_TravelingSalesman>();
		btn.Setup(storeDef, this);
		// Waits frame by frame until the button has created a child, so the layer change below
		// reaches its content. The trigger volume is not built until then.
		while(enterStoreGameObject.transform.childCount == 0)
		{
			yield return null;
		}

		enterStoreGameObject.SetLayerRecursively(GetLayer.UI3D());

		//	Box Collider

		GameObject travelingSalesmanVolume = new GameObject("Traveling Salesman Volume");

		travelingSalesmanVolume.transform.parent = travelingSalesmanStoreGameObject.transform;
		travelingSalesmanVolume.transform.localPosition = CoreSharedUtils.Zero;
		// Under the scaled store, the 8 x 4 x 3 trigger spans 28 x 10 x 7.5 world units.
		travelingSalesmanVolume.transform.localScale = CoreSharedUtils.One;		//	World Object Scale
		travelingSalesmanVolume.transform.localRotation = CoreSharedUtils.Identity;

		BoxCollider travelingSalesmanVolumeCollider = travelingSalesmanVolume.AddComponent<BoxCollider>();

		travelingSalesmanVolumeCollider.isTrigger = true;
		travelingSalesmanVolumeCollider.size = volumeSize;

		InteractiveShop interactiveShop = travelingSalesmanVolume.AddComponent<InteractiveShop>();

		interactiveShop.buttonObject = enterStoreGameObject;

		travelingSalesmanVolume.SetLayerRecursively(GetLayer.PlayerInteract());
	}

	private void SpawnSalesmanAvatar()
	{
		// npcDef stays readable so the speech state machine can pick lines for this NPC. If it is
		// null, no avatar spawns, but the store is still built.
		npcDef = NPC.GetNpcDef(_travelingSalesmanDef.npcRef);

		if(npcDef == null)
		{
			return;
		}

		AvatarDef avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(npcDef.avatarRef, true);

		// Falls back to a fixed avatar def when the NPC's avatar ref does not resolve.
		if(avatarDef == null)
		{
			avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID("19752", true);
		}

		string unformattedActorName = LocalizationChartData.GetString(avatarDef.localizedNameID);

		AvatarInfo avatarInfo = AvatarInfo.CreateNPC(unformattedActorName, avatarDef.defID);

		Vector3 savedSpawnPosition = _travelingSalesmanDef.avatarLevelPosition;
		Quaternion savedSpawnRotation = Quaternion.Euler(_travelingSalesmanDef.avatarLevelRotation);

		// The avatar is placed by its own position and rotation in the def, not at the root
		// object's bundle position.
		salesman = AvatarManager.CreateAvatarNow(npcDef.actorRef, avatarInfo, savedSpawnPosition, savedSpawnRotation, null);
		salesman.ActorUI.DisableNameBar();

		TravelingSalesmanStateMachine_Speech speechStateMachine = salesman.GetComponent<TravelingSalesmanStateMachine_Speech>();

		if(speechStateMachine != null)
		{
			// Lets the speech component reach npcDef through this salesman.
			speechStateMachine.parentSalesman = this;
		}
	}

	private IEnumerator SpawnBundleIDs()
	{
		//	Get bundleID path
		if(!BaseDef.isValidDefID(_travelingSalesmanDef.bundleIDRef))
		{
			yield break;
		}

		BundleIDDef bundleIdDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(_travelingSalesmanDef.bundleIDRef, true);

		if(bundleIdDef == null)
		{
			yield break;
		}

		if(!BaseDef.isValidDefID(bundleIdDef.path))
		{
			yield break;
		}

		//	Cache object
		GameObject cachedObject = null;

		yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<GameObject>(bundleIdDef.path, gameObject, BundleLoadType.LoadAsset, BundleQueue.Default, (GameObject loadedObject) =>
		{
			cachedObject = loadedObject;
		}));

		if(cachedObject == null)
		{
			yield break;
		}

		// Instanced at the root's pose and then zeroed locally under it, so it sits exactly on the
		// root.
		GameObject instancedObject = (GameObject)SharedUtils.Instance(cachedObject, gameObject.transform.position, gameObject.transform.rotation);

		instancedObject.name = "Traveling Salesman Bundle";

		instancedObject.transform.parent = gameObject.transform;
		instancedObject.transform.localPosition = CoreSharedUtils.Zero;
		instancedObject.transform.localRotation = CoreSharedUtils.Identity;

		if(bundleIdDef.path.CaseInsensitiveContains("denaccessories"))
		{
			//	That bundleID always has two colliders on it. Get rid of them.
			Interactable.DestroyBoxCollider(instancedObject);
			Interactable.DestroyMeshCollider(instancedObject);
		}
	}
}
