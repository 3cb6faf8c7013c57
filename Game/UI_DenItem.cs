/*
 * Drives one den-accessory cell in the inventory grid. Setup fills the label and badges from the
 * accessory def and starts SpawnModel on GCR.instance, which builds a fresh attachment object,
 * works out the interactive badge from the cached data asset, loads the model and icon, and then
 * marks the page item ready. MUpdate checks every frame whether the same inventory ID is placed in
 * the den through DenItemManager, and keeps _spawnedInWorld and the highlight in step. A press
 * followed by a mostly vertical drag-out spawns the item while dragging, and BtnClicked_Select
 * toggles it between placed and removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_DenItem : ManagedBehaviour 
{
	static int _unloadCount;

	public DenAccessoryInfo denAccessoryInfo { get; private set; }
	public int inventoryIndex { get; private set; }

	public UITexture		m_icon;
	public UILabel			m_label;
	public UIWidget		 widgetLabelBG;

	public GameObject highlight;
	public bool		allowVisibilityUpdate = false;
	public bool isVisible { get; private set; }
	
	/// <summary>
	/// Refreshed from DenItemManager in each MUpdate; it decides whether drag-out and select spawn
	/// the item or whether select removes it.
	/// </summary>
	bool _spawnedInWorld = false;
    /// <summary>
    /// Mirrors whether groupLoading is shown, so Loading only touches that object when the state
    /// actually changes.
    /// </summary>
    bool _loading = false;
	Vector2 _pressPosition;
    /// <summary>
    /// Set once in Setup and false for fish, flooring and wallpaper items, which can then only be
    /// placed through BtnClicked_Select.
    /// </summary>
    bool _canDragOut = false;
    public GameObject groupLoading;

	/// <summary>
	/// Holder for the loaded model under scaleTransform; each run of SpawnModel destroys it and
	/// creates a new one.
	/// </summary>
	GameObject	_attachGameObject;

	public UILabel			labelDuplicate;
	public GameObject	groupDuplicate;

	public GameObject		groupIsInteractive;
	public UITexture		textureIsInteractive;

	public GameObject			groupNewInventoryItem;
	bool _isNewItem;
	public bool IsNewItem
	{
		get { return _isNewItem; }
		set { _isNewItem = value; }
	}

	public UIWidget mainWidget;
	public UISprite spriteBG;

	public Transform	scaleTransform;

	[Header("Sapphire Item")]
	public GameObject groupIsSapphireItem;

	[Header("Wallpaper")]
	public GameObject	groupIsWallpaper;


    [Header("Flooring")]
    public GameObject groupIsFlooring;

    [Header("Rare Item")]
	public GameObject groupIsRare;

    private UI_PageSystemItem _pageSystemItem;
    /// <summary>
    /// True only while the local avatar and its mover exist and the mover is in MoveInWorld; press
    /// and drag-out do nothing otherwise.
    /// </summary>
    private bool _playerInProperState
    {
        get
        {
            bool properState = false;
            if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld)
            {
                properState = true;
            }
            return properState;
        }
    }

	public override void MOnEnable()
	{
		base.MOnEnable();
        // Resizes the cell's main widget to the background sprite's size each time the cell is
        // enabled.
        if (spriteBG != null && mainWidget != null)
        {
            mainWidget.width = spriteBG.width;
            mainWidget.height = spriteBG.height;
        }
    }

	public override void MOnDisable()
	{
		base.MOnDisable();

        // Hides the spinner and resets _loading, so a cell disabled during a load does not come
        // back still showing as loading.
        Loading(false);
	}

    public void Setup(DenAccessoryInfo inInfo, int inIndex, UI_PageSystemItem inPageSystemItem)
    {
        // _pageSystemItem has to be set before SpawnModel starts, because the coroutine writes its
        // itemReady flag.
        _pageSystemItem = inPageSystemItem;
		denAccessoryInfo = inInfo;
		inventoryIndex = inIndex;
        DenAccessoryDef denAccDef = denAccessoryInfo.def as DenAccessoryDef;

        string localized = LocalizationChartData.GetString(denAccDef.localizedNameID);
		m_label.text = localized;
        // Also renames the GameObject to the localized name.
        name = localized;

		// A name longer than 18 characters switches the label to shrink its text into a fixed 225
		// by 60 box, so a 20-character name is scaled down instead of overflowing.
		if(m_label.text.Length > 18)
		{
			m_label.overflowMethod = UILabel.Overflow.ShrinkContent;
			m_label.width = 225;
			m_label.height = 60;
		}

		_canDragOut = denAccDef.itemType != DenAccessoryDef.EItemType.FISH
            && denAccDef.itemType != DenAccessoryDef.EItemType.FLOORING
            && denAccDef.itemType != DenAccessoryDef.EItemType.WALLPAPER;

        // The interactive badge starts hidden and is only turned on by SpawnModel after the data
        // asset has been checked.
        SharedUtils.SetActiveUI(groupIsInteractive, false);


		bool isPremium = denAccDef.IsPremium;
		SharedUtils.SetActiveUI(groupIsSapphireItem, isPremium);
        SharedUtils.SetActiveUI(groupIsRare, denAccDef.isRare);

		// The new-item badge follows the HUD's newDenItemInfos list, and SetNotNew removes the
		// entry on the first qualifying press.
		IsNewItem = UI_HUD.instance.newDenItemInfos.Contains(inInfo);
		SharedUtils.SetActiveUI(groupNewInventoryItem, IsNewItem);


        // Runs on GCR.instance, so this cell does not own the coroutine and it keeps running while
        // the cell is disabled.
        GCR.instance.StartCoroutine(SpawnModel());
    }

    public void BtnClicked_OnPress()
    {
        if (_canDragOut == false || !_playerInProperState)
        {
            return;
        }

        // Kept so that BtnClicked_OnDragOut can measure which way the pointer has moved since the
        // press.
        _pressPosition = Input.mousePosition;

        // The new flag is cleared here only for draggable items, and only while the player is in
        // the world.
        SetNotNew();
    }

	void SetNotNew()
	{
		if(IsNewItem == true)
		{
			// Taking the entry out of the shared HUD list keeps the badge off when the cell is set
			// up again.
			UI_HUD.instance.newDenItemInfos.Remove(denAccessoryInfo);
			SharedUtils.SetActiveUI(groupNewInventoryItem, false);
			IsNewItem = false;
		}
	}

    public void BtnClicked_OnDragOver()
    {
    }

    public void BtnClicked_OnDragOut()
    {
        if (_canDragOut == false || !_playerInProperState)
        {
            return;
        }

        // Compares horizontal and vertical travel since the press, and the drag only goes on when
        // vertical travel is at least as large as horizontal. For example, a press at (100,100)
        // and a leave at (110,160) give 10 against 60 and continue, while a leave at (180,110)
        // gives 80 against 10 and returns.
        float y = Mathf.Abs(_pressPosition.x - Input.mousePosition.x);
        float x = Mathf.Abs(_pressPosition.y - Input.mousePosition.y);

        if (x < y)
        {
            return;
        }

        // The customize window is told about the drag first, and an item that is already placed in
        // the den is not spawned a second time.
        UI_DenCustomize.instance.DragOut();

		if( _spawnedInWorld == false )
		{
			GCR.instance.StartCoroutine(SpawnDenItemInWorld(true));
		}

        
    }

    IEnumerator SpawnModel()
    {
        // Cleared first so the page system treats the cell as not ready until the model has
        // finished loading at the end.
        _pageSystemItem.itemReady = false;

        // Because the coroutine runs on GCR.instance, it has to poll until the cell is active
        // before it touches the cell's transforms.
        while (gameObject.activeInHierarchy == false)
        {
            yield return null;
        }

        SharedUtils.SetActiveUI(scaleTransform.gameObject, true );

		// First, kill the existing attachment
		if(_attachGameObject != null)
		{
			Destroy(_attachGameObject);
			
			// this gives the Den Item Manager time to reposition
			yield return null;
		}

		// Creates a new holder at the origin of the scale transform, scaled to 0.75, and puts it
		// and its children on the cell's own layer.
		_attachGameObject = new GameObject("Attachment");

		_attachGameObject.transform.parent = scaleTransform;
		_attachGameObject.transform.localPosition = CoreSharedUtils.Zero;
		_attachGameObject.transform.localRotation = CoreSharedUtils.Identity;
		_attachGameObject.transform.localScale	= CoreSharedUtils.One * 0.75f;

		_attachGameObject.SetLayerRecursively(gameObject.layer);

		Loading(true);

        if (denAccessoryInfo == null)
        {
			Loading(false);
            yield break;
        }
        DenAccessoryDef denAccDef = denAccessoryInfo.def as DenAccessoryDef;
        bool isWall = denAccDef.itemType == DenAccessoryDef.EItemType.WALLPAPER;
        bool isFlooring = denAccDef.itemType == DenAccessoryDef.EItemType.FLOORING;

        SharedUtils.SetActiveUI(groupIsWallpaper, isWall);
        SharedUtils.SetActiveUI(groupIsFlooring, isFlooring);


		if(SharedUtils.DenAccDefHasData(denAccDef))
		{
			DenAccessoryDataObject data = null;
			// For a bundleID of chair01, the asset path is DenAccessories/chair01/Data.
			string dataPath = "DenAccessories/" + denAccDef.bundleID + "/Data";
			// Waits for the cache load to finish; if the callback gives no object, data stays null
			// and the interactive badge stays hidden.
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>(dataPath, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, (loadedObject) =>
			{
				data = loadedObject;
			}));

			bool isInteractive = false;
			if(data != null)
			{
				bool doesHaveAllowedPets = denAccDef.allowedPetIDs.Count > 0;

				// An item is interactive when its data has social info or its def lists allowed
				// pets; the pet-type icon is used if there are allowed pets, and a fixed image def
				// otherwise.
				if(data.socialInfo.Count > 0 || doesHaveAllowedPets)
				{
					isInteractive = true;

					if(doesHaveAllowedPets)
					{
						SharedUtils.SetPetTypeIcon(denAccDef.allowedPetIDs, textureIsInteractive);
					}
					else
					{
						SharedUtils.SetIconUsingImageDefID("33924", textureIsInteractive);
					}
				}
			}
			SharedUtils.SetActiveUI(groupIsInteractive, isInteractive);

		}

		// Missing pieces are only reported here; the model load below is skipped instead of the
		// coroutine stopping.
		if (_attachGameObject == null)
		{
		    Dbg.Report("_attachGameObject is NULL");
		}
		if (m_icon == null)
		{
		    Dbg.Report("m_icon is NULL");
		}
		if (denAccessoryInfo == null)
		{
		    Dbg.Report("denAccessoryInfo is NULL");
		}
		if(_attachGameObject != null && denAccessoryInfo != null)
		{
			// Loads the model into the holder and sets the icon, using the four color def IDs of
			// this inventory entry.
			yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(_attachGameObject, m_icon, denAccessoryInfo.def, denAccessoryInfo.color1DefID, denAccessoryInfo.color2DefID, denAccessoryInfo.color3DefID, denAccessoryInfo.color4DefID));
		}

		Loading(false);
        _pageSystemItem.itemReady = true;

    }

    /// <summary>
    /// Shows the spinner while the customize window spawns the item, with a one-frame wait before
    /// and after that call.
    /// </summary>
    IEnumerator SpawnDenItemInWorld(bool inDrag)
    {
		Loading(true);

		yield return null;

		yield return GCR.instance.StartCoroutine(UI_DenCustomize.instance.External_SpawnDenItemInWorld(denAccessoryInfo, inDrag));

		yield return null;

		Loading(false);
    }

	/// <summary>
	/// Works as a toggle: an item that is not in the den is spawned without a drag, and a placed
	/// one is removed by matching its inventory ID.
	/// </summary>
	public void BtnClicked_Select()
	{
		if(_spawnedInWorld == false)
		{
			GCR.instance.StartCoroutine(SpawnDenItemInWorld(false));
		}
		else
		{
			for(int i = 0; i < SingletonManagerBase<DenItemManager>.instance.denItems.Count; ++i)
			{
				DenItem denItem = SingletonManagerBase<DenItemManager>.instance.denItems[i];
				if(denItem.denAccessoryInfo != null)
				{
					if(denItem.denAccessoryInfo.invId == denAccessoryInfo.invId)
					{
						// Only the first den item with a matching inventory ID is removed.
						SingletonManagerBase<DenItemManager>.instance.RemoveDenItem(denItem);
						break;
					}
				}
			}

			// Flooring and wallpaper are not held in denItems, so a match here is reverted through
			// the manager instead.
			if (SingletonManagerBase<DenItemManager>.instance.flooring != null && denAccessoryInfo.invId == SingletonManagerBase<DenItemManager>.instance.flooring.invId)
			{
				SingletonManagerBase<DenItemManager>.instance.RevertFlooring();
			}

            if (SingletonManagerBase<DenItemManager>.instance.wallPaper != null && denAccessoryInfo.invId == SingletonManagerBase<DenItemManager>.instance.wallPaper.invId)
            {
                SingletonManagerBase<DenItemManager>.instance.RevertWallpaper();
            }
        }
    }

	public override void MUpdate()
	{
		base.MUpdate();

		// A cell with no accessory hides itself every frame.
		if(denAccessoryInfo == null)
		{
			SharedUtils.SetActiveUI(gameObject, false);
			return;
		}

		bool spawnedInWorld = false;
		// Scans every placed den item once per frame, so the cost grows with the number of items
		// placed.
		if(SingletonManagerBase<DenItemManager>.instance)
		{
			for(int i = 0; i < SingletonManagerBase<DenItemManager>.instance.denItems.Count; ++i)
			{
				var dI = SingletonManagerBase<DenItemManager>.instance.denItems[i];
				if(dI.denAccessoryInfo == null)
				{
					continue;
				}

				if(dI.denAccessoryInfo.invId == denAccessoryInfo.invId)
				{
					spawnedInWorld = true;
					break;
				}
			}
		}

		// Flooring and wallpaper are not in denItems, so they are matched against the manager's
		// own slots. If the manager is null, these checks are skipped.
		if(spawnedInWorld == false && SingletonManagerBase<DenItemManager>.instance)
		{
			//check flooring and wallpaper
			if ((SingletonManagerBase<DenItemManager>.instance.flooring != null && denAccessoryInfo.invId == SingletonManagerBase<DenItemManager>.instance.flooring.invId)
             || (SingletonManagerBase<DenItemManager>.instance.wallPaper != null && denAccessoryInfo.invId == SingletonManagerBase<DenItemManager>.instance.wallPaper.invId))
			{
				spawnedInWorld = true;
			}
		}

		_spawnedInWorld = spawnedInWorld;

		// The highlight is shown exactly when the item is placed in the den.
		SharedUtils.SetActiveUI(highlight, _spawnedInWorld);
	}

    /// <summary>
    /// Toggles groupLoading only on a real change, which is tracked by _loading.
    /// </summary>
    public void Loading(bool InBool)
    {
        if (_loading != InBool)
        {
            SharedUtils.SetActiveUI(groupLoading, InBool);
            _loading = InBool;
        }
    }
	
}
