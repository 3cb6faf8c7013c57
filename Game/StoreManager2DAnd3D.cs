/*
 * Builds in-game stores from chart data. StoreManager2D waits for the StoreManager singleton, the
 * level and the local avatar. It may then spawn a mannequin at an attach point, turns the store's
 * accessory def IDs into a filtered list of purchasable defs, and dresses the mannequin from a
 * calendar-chosen store; a button click then opens the window that matches the store type.
 * StoreManager3D resolves the same IDs and fills its scene slots one per frame, pairing each slot
 * with the next buyable def. Both register on the StoreManager singleton during setup and clear
 * that reference when destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using FENSANOR.NGUI;
using DeInspektor.Attributes;
using UnityEngine;


/// <summary>
/// Store component that turns chart data into a purchasable list and an optional dressed mannequin.
/// The list is shown through a UI window rather than by spawning objects in the scene.
/// </summary>
[ManagedBehaviourManager("StoreManager")]
public class StoreManager2D : ManagedBehaviour
{
	[RootSelector("Store Def", "StoreChartData")]
	public string storeChartDefID = "Jamaa_Store_Interior";

	[RootSelector("Avatar Def", "AvatarChartData")]
	public string mannequinChartDefID = string.Empty;

	[RootSelector("Mannequin Store List", "ListChartData")]
	public string mannequinStoreListDefID = string.Empty;

	[RootSelector("Mannequin Store Calendar List", "ListChartData")]
	public string mannequinCalendarListDefID = string.Empty;

	/// <summary>
	/// Passed to UI_Shop.Open only for stores that are not pet or avatar stores.
	/// </summary>
	public UI_Shop.EStoreSkin storeSkin;

	public GameObject mannequinAttachPoint;

	/// <summary>
	/// Stays null when there is no attach point, no avatar def is found, or the actor could not be
	/// created; SetMannequinAccessories exits at once in that case.
	/// </summary>
	private ActorBase _spawnedMannequin;

	/// <summary>
	/// Filled by SetAccessoryInfos and read by OpenStore and StoreOpened, so opening before setup
	/// finishes shows whatever the list holds at that moment.
	/// </summary>
	private List<PurchasableDef> _purchasableDefs = new List<PurchasableDef>();


	/// <summary>
	/// SetupStore resets this to false, so a value set in the inspector is overwritten; while
	/// false, defs that are not available to buy are dropped.
	/// </summary>
	public bool forceShowAll;


	public bool storeInitialized { get; private set; }

	/// <summary>
	/// Stays null until SetMannequinAccessories gets past all of its checks.
	/// </summary>
	public List<string> mannequinAccessories { get; private set; }

	public StoreManager.EStoreType storeType { get; private set; }

	public List<string> accessories { get; private set; }


	/// <summary>
	/// Returns null without creating anything when the store def ID does not resolve. Otherwise it
	/// makes a child GameObject under inParent and sets the def ID and skin on the new component,
	/// which SetupStore reads once MStart runs.
	/// </summary>
	public static StoreManager2D OpenNewStore(string inStoreChartDefID, UI_Shop.EStoreSkin inSkin, Transform inParent)
	{
		StoreDef storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inStoreChartDefID, true);
		if (storeDef == null)
		{
			return null;
		}

		GameObject storeObj = new GameObject("Store " + storeDef.defName);
		storeObj.transform.parent = inParent;

		StoreManager2D storeManager2D = storeObj.AddComponent<StoreManager2D>();
		storeManager2D.storeChartDefID = inStoreChartDefID;
		storeManager2D.storeSkin = inSkin;

		return storeManager2D;
	}

	public override void MStart()
	{
		base.MStart();

		base.StartCoroutine(SetupStore());
	}
	private void ClearInfos()
	{
		_purchasableDefs.Clear();
	}
	/// <summary>
	/// Polls once per frame until each dependency exists, so it can start before the singletons are
	/// ready. storeInitialized becomes true only if the coroutine reaches its end.
	/// </summary>
	private IEnumerator SetupStore()
	{
		storeInitialized = false;
		while (SingletonManagerBase<StoreManager>.instance == null)
		{
			yield return null;
		}
		// Registration happens before the level and avatar waits, so StoreManager can reach this
		// component while setup is still pending.
		SingletonManagerBase<StoreManager>.instance.storeManager2D = this;
		while (LevelBase.instance == null)
		{
			yield return null;
		}
        while(Avatar_Local.instance == null) {
            yield return null;
        }

        forceShowAll = false;

        if (mannequinAttachPoint != null && (Avatar_Local.instance != null)) {
            AvatarDef cAvatarDef = null;
            AvatarInfo cAvatarInfo = null;

            // A valid mannequinChartDefID builds a default avatar of that def; otherwise the
            // mannequin is based on the local player's avatar info.
            bool bSpecificMannequin = BaseDef.isValidDefID(mannequinChartDefID);
            if (bSpecificMannequin) {
                cAvatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(mannequinChartDefID, true);
                if (cAvatarDef != null) {
                    cAvatarInfo = AvatarInfo.CreateDefault(cAvatarDef);
                }
            } else {
                cAvatarDef = Avatar_Local.instance.avatarInfo.def as AvatarDef;
                cAvatarInfo = Avatar_Local.instance.avatarInfo.Clone();
            }

            if (cAvatarDef == null) {
                // Ends setup early: storeType, accessories and the purchasable list are never
                // filled, and storeInitialized stays false.
                yield break;
            }

            ActorBase cActorBase = null;
            cActorBase = AvatarManager.CreateAvatarNow("29427", cAvatarInfo, mannequinAttachPoint.transform.position, mannequinAttachPoint.transform.rotation, null);
            
            // Without its actor prefab no mannequin is made, and the store is set up without one.
            if (cActorBase != null) {
                // Parenting first and then resetting local scale and position places the mannequin
                // exactly on the attach point at unit scale, whatever world position it was
                // created at.
                cActorBase.transform.parent = mannequinAttachPoint.transform;
                cActorBase.transform.localScale = CoreSharedUtils.One;
                cActorBase.transform.localPosition = CoreSharedUtils.Zero;

                // Gives every child the attach point's layer, so anything that draws or culls by
                // that layer treats the mannequin the same way.
                cActorBase.gameObject.SetLayerRecursively(mannequinAttachPoint.layer);
                _spawnedMannequin = cActorBase;
            }
        }

        // storeType must be set before SetAccessoryInfos, because its value picks which chart list
        // the accessory IDs are matched against.
        storeType = StoreManager.GetStoreType(storeChartDefID);
		accessories = StoreManager.GetAccessories(storeChartDefID, storeType, forceShowAll);

		SetAccessoryInfos();

		storeInitialized = true;
    }

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (SingletonManagerBase<StoreManager>.instance != null)
		{
			SingletonManagerBase<StoreManager>.instance.storeManager2D = null;
		}
	}

	public void BtnClicked_Open()
	{
		OpenStore();
	}

	/// <summary>
	/// Pet and avatar stores open their own windows directly. Every other type opens the generic
	/// shop window and fills it in the StoreOpened callback.
	/// </summary>
	private void OpenStore()
	{
		if(storeType == StoreManager.EStoreType.PET)
		{
			// The pet window also receives the first purchasable def as its initial selection.
			UI_Window_PetShop.Open(_purchasableDefs, storeChartDefID, _purchasableDefs[0]);
		}
		else if(storeType== StoreManager.EStoreType.AVATAR)
		{
			List<AvatarDef> avatarDefs = new List<AvatarDef>();
			for (int i = 0; i < _purchasableDefs.Count; i++)
			{
				// The as cast turns any def that is not an AvatarDef into a null entry rather than
				// throwing.
				AvatarDef ad = _purchasableDefs[i] as AvatarDef;
				avatarDefs.Add(ad);
			}
			// We want to add these because these are for our special case avatars where we are only showing special case avatars in the primary store
			ListDef specialAvatarList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("18723", true);

			// Adds each avatar from the fixed special list once. Contains skips any that are
			// already among the store's own defs.
			for (int i = 0; i < specialAvatarList.refs.Count; i++)
			{
				AvatarDef ad = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(specialAvatarList.refs[i], true);
				if (!avatarDefs.Contains(ad))
				{
					avatarDefs.Add(ad);
				}
			}

			UI_Window_AvatarCreate.Open(avatarDefs, UI_Window_AvatarCreate.SelectionMode.Mode.Purchase, null, null, null);
		}
		else
		{
			// The window opens with a callback, so the shop contents are supplied only once
			// StoreOpened runs.
			AJPWWindowManager.OpenWindow<UI_Shop>("UI_Window_Shop", new Action<UI_Shop>(StoreOpened));
		}
	}

	private void PopupNoItems(string inButton)
	{
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(false);
		}
	}

	void StoreOpened(AJPWWindow inWindow)
	{
		// An empty purchasable list leaves the opened window unfilled.
		if(_purchasableDefs.Count > 0)
		{
			UI_Shop.Open(_purchasableDefs, storeChartDefID, storeSkin);
		}
	}

	/// <summary>
	/// Rebuilds _purchasableDefs from scratch. It loads the ID lists of every chart type up front,
	/// but only the list for the current storeType is searched for each accessory ID. For example,
	/// in a DEN store an ID found in the den list is added once; the same ID in other charts is
	/// ignored.
	/// </summary>
	private void SetAccessoryInfos()
	{
		ClearInfos();
		List<string> allDenDefs = ChartDataObject<DenDef, DenChartData>.GetDefIDs();
		List<string> allDenAccessoryDefs = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefIDs();
		List<string> allPetAccessory = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefIDs();
		List<string> allAvAccessories = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefIDs();
		List<string> allAvatar = ChartDataObject<AvatarDef, AvatarChartData>.GetDefIDs();
		List<string> allPets = ChartDataObject<AvatarDef, PetChartData>.GetDefIDs();
		List<string> allCurrencyExchanges = ChartDataObject<CurrencyExchangeDef, CurrencyExchangeChartData>.GetDefIDs();
		List<string> allStoreMusic = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefIDs();
		List<string> allPackStatus = ChartDataObject<PackStatusDef, PackStatusChartData>.GetDefIDs();

		for (int i = 0; i < accessories.Count; i++)
		{
			string accessoryDefID = accessories[i];
			// Skips accessory entries that fail isValidDefID before any chart lookup.
			if (!BaseDef.isValidDefID(accessoryDefID))
			{
				continue;
			}

			if (storeType == StoreManager.EStoreType.AVATAR)
			{
				for (int j = 0; j < allAvatar.Count; j++)
				{
					string avatarDefID = allAvatar[j];
					if (avatarDefID == accessoryDefID)
					{
						AvatarDef avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(avatarDefID, true);
						// This continue only moves on to the next chart ID; the Contains check is
						// what keeps an accessory listed twice from producing a duplicate def.
						if (_purchasableDefs.Contains(avatarDef))
						{
							continue;
						}
						_purchasableDefs.Add(avatarDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.DENACCESSORY)
			{
				for (int j = 0; j < allDenAccessoryDefs.Count; j++)
				{
					string denAccessoryDefID = allDenAccessoryDefs[j];
					if (denAccessoryDefID == accessoryDefID)
					{
						DenAccessoryDef denAccessoryDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(denAccessoryDefID, true);
						if (_purchasableDefs.Contains(denAccessoryDef))
						{
							continue;
						}
						_purchasableDefs.Add(denAccessoryDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.AVATARACCESSORY)
			{
				for (int j = 0; j < allAvAccessories.Count; j++)
				{
					string avatarAccDefID = allAvAccessories[j];
					if (avatarAccDefID == accessoryDefID)
					{
						AvatarAccessoryDef avatarAccDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(avatarAccDefID, true);
						// Avatar accessory defs flagged as pet accessories are kept out of avatar
						// accessory stores.
						if(avatarAccDef.isPetAccessory)
						{
							continue;
						}
						else if (_purchasableDefs.Contains(avatarAccDef))
						{
							continue;
						}
						_purchasableDefs.Add(avatarAccDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.PETACCESSORY)
			{
				for (int j = 0; j < allPetAccessory.Count; j++)
				{
					string avatarAccDefID = allPetAccessory[j];
					if (avatarAccDefID == accessoryDefID)
					{
						AvatarAccessoryDef avatarAccDef = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(avatarAccDefID, true);
						if (_purchasableDefs.Contains(avatarAccDef))
						{
							continue;
						}
						_purchasableDefs.Add(avatarAccDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.DEN)
			{
				for (int j = 0; j < allDenDefs.Count; j++)
				{
					string denDefID = allDenDefs[j];
					if (denDefID == accessoryDefID)
					{
						DenDef denDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(denDefID, true);
						if (_purchasableDefs.Contains(denDef))
						{
							continue;
						}
						_purchasableDefs.Add(denDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.PACKSTATUS)
			{
				for (int j = 0; j < allPackStatus.Count; j++)
				{
					string packStatusDefID = allPackStatus[j];
					if (packStatusDefID == accessoryDefID)
					{
						PackStatusDef packStatusDef = ChartDataObject<PackStatusDef, PackStatusChartData>.GetDefWithDefID(packStatusDefID, true);
						if (_purchasableDefs.Contains(packStatusDef))
						{
							continue;
						}
						_purchasableDefs.Add(packStatusDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.PET)
			{
				for (int j = 0; j < allPets.Count; j++)
				{
					string petDefID = allPets[j];
					if (petDefID == accessoryDefID)
					{
						AvatarDef petDef = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(petDefID, true);
						// Pet defs that fail to resolve are skipped here before being added.
						if(petDef == null)
						{
							continue;
						}
						if (_purchasableDefs.Contains(petDef))
						{
							continue;
						}
						_purchasableDefs.Add(petDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.DENMUSIC)
			{
				for (int j = 0; j < allStoreMusic.Count; j++)
				{
					string musicDefID = allStoreMusic[j];
					if (musicDefID == accessoryDefID)
					{
						DenAudioDef musicDef = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(musicDefID, true);
						if (_purchasableDefs.Contains(musicDef))
						{
							continue;
						}
						_purchasableDefs.Add(musicDef);
					}
				}
			}
			else if (storeType == StoreManager.EStoreType.CURRENCYEXCHANGE)
			{
				for (int j = 0; j < allCurrencyExchanges.Count; j++)
				{
					string currencyExchangeID = allCurrencyExchanges[j];
					if (currencyExchangeID == accessoryDefID)
					{
						CurrencyExchangeDef currencyExchangeDef = ChartDataObject<CurrencyExchangeDef, CurrencyExchangeChartData>.GetDefWithDefID(currencyExchangeID, true);
						if (_purchasableDefs.Contains(currencyExchangeDef))
						{
							continue;
						}
						// Exchange is only visible if the event is active
						CalendarDef ticketDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID("28151", true);
						// Exchanges that pay out Tickets are listed only while the fixed calendar
						// def reports IsAvailable; other result currencies ignore the calendar.
						if(currencyExchangeDef.resultCurrencyType == CurrencyType.Tickets && !ticketDef.IsAvailable)
						{
							continue;
						}
						_purchasableDefs.Add(currencyExchangeDef);
					}
				}
			}
		}
		// A second pass that drops defs no longer available to buy. Null entries are left in
		// place.
		if(!forceShowAll)
		{
			// Check availability again
			for (int i = 0; i < _purchasableDefs.Count; i++)
			{
				PurchasableDef def = _purchasableDefs[i];
				if (def == null)
				{
					continue;
				}
				if (!def.IsAvailableToBuy)
				{
					_purchasableDefs.Remove(def);
					// Steps back after Remove so the element that shifted into slot i is checked.
					// For example, with [A, B, C] and B unavailable, removing B at i = 1 moves C
					// to index 1, and the i-- followed by i++ tests C next.
					i--;
				}
			}
		}

		// Dressing the mannequin runs as its own coroutine after the list is built;
		// storeInitialized does not wait for it.
		StartCoroutine(SetMannequinAccessories());
	}

	/// <summary>
	/// Treats the two list defs as parallel arrays. The first calendar that is available chooses
	/// the store at the same index, and that store's first accessory ref supplies the outfit. For
	/// example, if calendar 0 is inactive and calendar 1 is active, store ref 1 is used.
	/// </summary>
	private IEnumerator SetMannequinAccessories()
    {
        if (_spawnedMannequin == null)
        {
            yield break;
        }

        ListDef cMannequinStoreList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(mannequinStoreListDefID, true);
        ListDef cMannequinStoreCalendarList = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID(mannequinCalendarListDefID, true);

        // Equal counts are required because the calendar index found below is reused to index the
        // store list.
        if(cMannequinStoreList == null || cMannequinStoreCalendarList == null || cMannequinStoreList.refs.Count != cMannequinStoreCalendarList.refs.Count)
        {
            yield break;
        }
        
        int iCalendarIdx = -1;
        for(int i = 0; i < cMannequinStoreCalendarList.refs.Count; i++)
        {
            CalendarDef cCalendarDef = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(cMannequinStoreCalendarList.refs[i], true);

            if (cCalendarDef != null && cCalendarDef.IsAvailable)
            {
                iCalendarIdx = i;
                break;
            }
        }

        if(iCalendarIdx == -1)
        {
            yield break;
        }

        string sStoreDefID = cMannequinStoreList.refs[iCalendarIdx];
        StoreDef cStoreDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(sStoreDefID, true);

        if(cStoreDef == null)
        {
            yield break;
        }

        string sStoreAccessoriesDefID = cStoreDef.storeAccessoryRef[0];

        mannequinAccessories = StoreManager.GetStoreAccessories(sStoreAccessoriesDefID, storeType, forceShowAll);
        var attachPoints = new List<ActorMeshAccessoryAttachPoint>();
        var attachingAvAcc = new List<ClothingInfo>();

        for (int i = 0; i < mannequinAccessories.Count; i++)
        {
            AvatarAccessoryDef cAvatarAccessoryDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(mannequinAccessories[i], true);
            if(cAvatarAccessoryDef == null || !cAvatarAccessoryDef.IsAvailableToBuy)
            {
                continue;
            }

            ClothingInfo ci = StoreManager.GetAvatarAccessoryInfo(cAvatarAccessoryDef);
            // Only the first available accessory for each attach point is kept. If two hats share
            // an attach point, the earlier one in mannequinAccessories wins and the later one is
            // skipped.
            if (!attachPoints.Contains(cAvatarAccessoryDef.attachPoint))
            {
                attachPoints.Add(cAvatarAccessoryDef.attachPoint);
                attachingAvAcc.Add(ci);
            }
        }

        // With nothing to attach, the mannequin keeps its current outfit.
        if (attachingAvAcc.Count == 0)
        {
            yield break;
        }

        // The override is applied only after the mesh has finished building. The coroutine then
        // waits until the accessory meshes finish too.
        while (!_spawnedMannequin.Mesh.finishedBuilding)
        {
            yield return null;
        }

        _spawnedMannequin.overrideAccessories = attachingAvAcc;
        _spawnedMannequin.UpdateAccessoriesFromInfo();

        while (!_spawnedMannequin.Mesh.finishedBuildingAccessories)
        {
            yield return null;
        }
    }

    private void OnDrawGizmos()
	{
		if (mannequinAttachPoint != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(mannequinAttachPoint.transform.position, mannequinAttachPoint.transform.localScale.x);

			Gizmos.color = Color.blue;
			Vector3 start = mannequinAttachPoint.transform.position;
			Vector3 end = mannequinAttachPoint.transform.position + (mannequinAttachPoint.transform.TransformDirection(Vector3.forward) * 1.5f);
			Gizmos.DrawLine(start, end);
			Gizmos.color = Color.white;
        }
	}
}

/// <summary>
/// Store component that places purchasable items into preplaced scene slots instead of opening a
/// list window. The slots are filled one per frame.
/// </summary>
[ManagedBehaviourManager("StoreManager")]
public class StoreManager3D : ManagedBehaviour
{
	[RootSelector("Store Def", "StoreChartData")]
	public string storeChartDefID = "Jamaa_Store_Interior";
	/// <summary>
	/// Scene slots to fill. Each slot takes the next available def, so an unavailable def does not
	/// use up a slot.
	/// </summary>
	public List<StoreManager.StoreAccessoryInfo> storeAccessoryInfo = new List<StoreManager.StoreAccessoryInfo>();
	public bool touchable = true;

	/// <summary>
	/// Cursor into _accessories. Every SpawnStoreAccessory call moves it forward by one, whether or
	/// not a def was placed.
	/// </summary>
	private int _accessoryIndex;
	private StoreManager.EStoreType _storeType;
	private List<string> _accessories = new List<string>();


	public StoreManager.EStoreType storeType { get { return _storeType; } }

	public bool storeInitialized { get; private set; }

	public List<string> accessories { get { return _accessories; } }


	

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (SingletonManagerBase<StoreManager>.instance != null)
		{
			SingletonManagerBase<StoreManager>.instance.storeManager3D = null;
		}
	}


	/// <summary>
	/// Unlike the 2D version, this waits only for the level before it reads the store type and
	/// accessories. It then registers on the StoreManager singleton.
	/// </summary>
	private IEnumerator SetupStore()
	{
		storeInitialized = false;

		while (LevelBase.instance == null)
		{
			yield return null;
		}

		_storeType = StoreManager.GetStoreType(storeChartDefID);
		_accessories = StoreManager.GetAccessories(storeChartDefID, _storeType, false);

		SingletonManagerBase<StoreManager>.instance.storeManager3D = this;

		int storeAccCount = 0;
		if (storeAccessoryInfo.Count == 0)
		{
		}
		else
		{
			// storeAccCount advances only when a spawn succeeds or the slot is empty, so a
			// rejected def retries the same slot with the next def. For example, with accessories
			// [X, Y] and X unavailable, slot 0 receives Y on the next frame.
			while (storeAccCount < storeAccessoryInfo.Count)
			{
				StoreManager.StoreAccessoryInfo storeInfo = storeAccessoryInfo[storeAccCount];
				if (storeInfo == null || storeInfo.accessory == null)
				{
					storeAccCount++;
					continue;
				}

				if (SpawnStoreAccessory(storeInfo, touchable))
				{
					storeAccCount++;
				}

				// Setup ends when either the defs or the slots run out; leftover slots stay empty.
				if (_accessoryIndex >= _accessories.Count || storeAccCount >= storeAccessoryInfo.Count)
				{
					storeInitialized = true;
					yield break;
				}

				// Spreads spawning out to one attempt per frame.
				yield return new WaitForEndOfFrame();
			}
		}
		storeInitialized = true;
	}

	/// <summary>
	/// Looks up the def at the cursor in the chart for the current store type. If the def is
	/// buyable, the passed slot object itself gets it as its purchasableDef and StoreManager is
	/// asked to spawn it. Returns whether a spawn was started; CURRENCYEXCHANGE stores have no
	/// branch here, so they return false.
	/// </summary>
	private bool SpawnStoreAccessory(StoreManager.StoreAccessoryInfo inStoreInfo, bool inTouchable)
	{
		StoreManager.StoreAccessoryInfo accessoryInfo = null;
		// Keeps "-1" when the cursor has already passed the end of _accessories.
		string defID = "-1";
		if (_accessoryIndex < _accessories.Count)
		{
			defID = _accessories[_accessoryIndex];
		}
		else
		{
		}

		if (!BaseDef.isValidDefID(defID))
		{
		}
		else if (_storeType == StoreManager.EStoreType.DENACCESSORY)
		{
			DenAccessoryDef denAccessoryDef = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defID, true);
			if (!denAccessoryDef.IsAvailableToBuy)
			{
				
			}
			else
			{
				// Writes the def into the caller's slot object, so the entry in storeAccessoryInfo
				// keeps this def afterward.
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = denAccessoryDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.AVATARACCESSORY)
		{
			AvatarAccessoryDef avatarDef = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(defID, true);
			if (!avatarDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = avatarDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.PETACCESSORY)
		{
			AvatarAccessoryDef avatarDef = ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>.GetDefWithDefID(defID, true);
			if (!avatarDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = avatarDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.DEN)
		{
			DenDef denDef = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(defID, true);
			if (!denDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = denDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.PACKSTATUS)
		{
			PackStatusDef denDef = ChartDataObject<PackStatusDef, PackStatusChartData>.GetDefWithDefID(defID, true);
			if (!denDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = denDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.PET)
		{
			AvatarDef petDef = ChartDataObject<AvatarDef, PetChartData>.GetDefWithDefID(defID, true);
			if (!petDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = petDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.AVATAR)
		{
			AvatarDef avDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(defID, true);
			if (!avDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = avDef;
			}
		}
		else if (_storeType == StoreManager.EStoreType.DENMUSIC)
		{
			DenAudioDef musicDef = ChartDataObject<DenAudioDef, DenAudioChartData>.GetDefWithDefID(defID, true);
			if (!musicDef.IsAvailableToBuy)
			{
			}
			else
			{
				accessoryInfo = inStoreInfo;
				accessoryInfo.purchasableDef = musicDef;
			}
		}

		if (accessoryInfo != null)
		{
			// The spawn runs as StoreManager's coroutine but is started on this component.
			StartCoroutine(SingletonManagerBase<StoreManager>.instance.External_SpawnStoreItem(storeChartDefID, accessoryInfo, inTouchable));
		}

		// Advanced on every path, so each def is tried exactly once.
		_accessoryIndex++;
		return accessoryInfo != null;
	}
    /// <summary>
    /// Setup starts as a coroutine, so storeInitialized is false until it completes.
    /// </summary>
    public override void MStart()
    {
        base.MStart();
        StartCoroutine (SetupStore());
    }

}
/// <summary>
/// Plain data holder that groups Touchable objects under a def ID and a name.
/// </summary>
public class RuntimeTouchableLayer
{
	public string defID;
	public string name;
	public List<Touchable> registeredTouchables = new List<Touchable>();
}
