/*
 * Builds and drives one item tile. Create instantiates the window manager's item prefab, parents
 * it and runs Setup, which stores the def and colour IDs, counts owned copies, names the label and
 * objects, and toggles badges for den, premium, trade, recycle and set membership. Setting mode
 * applies the inventory, shop or trade styling, and Refresh applies it again later. Slower work
 * runs as coroutines on GCR.instance: den interactivity and set icons load through
 * ObjectCacheManager, and Setup also spawns a 3D model under modelParent. Enable and disable add
 * and remove the currency listener that recolours the price tag, and destroy clears textures and
 * the spawned model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.Core;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_InventoryItem : ManagedBehaviour
{
	/// <summary>
	/// Gift has no styling method of its own, so assigning it passes false to all three mode
	/// methods, and the shop method's false branch hides the price tag.
	/// </summary>
	public enum Mode
	{
		Inventory,
		Shop,
		Trade,
		Gift
	}
	
	[Header("Common")]
	public UITexture iconItem;
	public UILabel labelItemName;
	public UIWidget background;
	public Transform modelParent;
	public GameObject groupLoading;
	public Transform scaleTransform;
	public UISprite spriteOverlay;
	public UISprite spriteBG;
	public UISprite spriteNameBG;
	public GameObject groupCantTrade;
	public GameObject groupCantRecycle;
	public GameObject groupNewInventoryItem;
	
	[Header("Shop")]
	public UILabel labelItemPrice;
	public UISprite spritePriceTagBG;
	public GameObject groupPriceTag;
	public UISprite spriteCurrency;
	/// <summary>
	/// Passed to StoreManager.SetStoreStatus in shop mode, but only for items that are not rare.
	/// </summary>
	public UI_Btn_Master.ObjectStoreStatus status;

#region Den Only
	[Header("Den Items Only")]
	public GameObject groupIsInteractive;
	public UITexture textureIsInteractive;
	/// <summary>
	/// Set by CheckIfInteractive when the den def lists any allowed pet IDs, and it picks the
	/// pet-type icon over the social icon.
	/// </summary>
	bool _isPetToy = false;
	public GameObject groupIsWallpaper;
	public GameObject groupIsFlooring;

#endregion
	
#region Accessories Only
	
	[Header("Accessories Only")]
	public GameObject groupIsPartOfSet;
	public UITexture textureIsPartOfset;
	public UIWidget mainWidget;
	
#endregion
	
	[Header("Is Current")]
	public GameObject groupIsCurrent;
	/// <summary>
	/// Background tint that SetInventoryMode and SetTradeMode apply to spriteBG.
	/// </summary>
	Color _defaultColor =SharedUtils.SetColor(255, 237, 204);

	#region Owned
	[Header("Already Owned")]
	public GameObject groupOwned;
	public UILabel labelQuantityOwned;
	/// <summary>
	/// Number of matching entries in the last list given to RefreshIsOwned, shown in the owned
	/// badge and in the BtnClicked_OwnedItem popup.
	/// </summary>
	int _numOwned =0;
	
	#endregion
	
	#region Sapphire Item
	[Header("Sapphire Item")]
	public GameObject groupIsSapphireItem;
	#endregion
	
	#region Rare Item
	[Header("Rare Item")]
	public GameObject groupIsRare;
	#endregion
	#region Pet Clothing
	
	[Header("Pet Clothing Item")]
	public GameObject groupIsPetClothing;
	#endregion Pet Clothing

	
	bool _loading = false;
	Mode _mode = Mode.Inventory;

	public bool loading { get { return _loading; } }
	/// <summary>
	/// Each assignment runs all three mode methods, with at most one of them getting true, so
	/// leaving shop mode also hides and clears the price tag.
	/// </summary>
	public Mode mode
	{ 
		get { return _mode; } 
		set 
		{ 
			_mode= value; 
			SetInventoryMode(value == Mode.Inventory);
			SetShopMode(value == Mode.Shop);
			SetTradeMode(value == Mode.Trade);
		}
	}

	/// <summary>
	/// Set only by Setup, and it must be set before mode or Refresh is used, because SetShopMode
	/// reads its fields directly.
	/// </summary>
	public PurchasableDef def { get; private set; }
	/// <summary>
	/// The four colour IDs are passed to SharedUtils.GetModel. The ActorInfo overload of Create
	/// fills them from body 1, body 2, eye and pattern colours, in that order.
	/// </summary>
	public string color1DefID { get; private set; }
	public string color2DefID { get; private set; }
	public string color3DefID { get; private set; }
	public string color4DefID { get; private set; }

	public override void MOnEnable ()
	{
		base.MOnEnable ();
		CoreMessageManager.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
		// Resizes on every enable, so the widget follows any scale change made while disabled.
		SetWidgetSize();
	}
	
	/// <summary>
	/// Sizes mainWidget to cover spriteBG in world space by scaling each dimension by the ratio of
	/// their lossy scales, then truncating to int. Example: spriteBG width 200 at lossy x 0.5, with
	/// mainWidget at 0.25, gives 200 * 2 = 400. Nothing changes if either reference is missing.
	/// </summary>
	public void SetWidgetSize() {
		if(spriteBG != null && mainWidget != null) {
			float xScale = spriteBG.transform.lossyScale.x / mainWidget.transform.lossyScale.x;
			float yScale = spriteBG.transform.lossyScale.y / mainWidget.transform.lossyScale.y;
			mainWidget.width = (int)(spriteBG.width * xScale);
			mainWidget.height = (int)(spriteBG.height * yScale);
		}
	}

	public override void MOnDisable ()
	{
		base.MOnDisable ();
		CoreMessageManager.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
	}

	public override void MOnDestroy ()
	{
		base.MOnDestroy ();
		ClearMemory();
	}

	/// <summary>
	/// Drops the texture references on the icon and the set badge and destroys the model container.
	/// SpawnModel also calls it when the tile disappears in the middle of a load.
	/// </summary>
	void ClearMemory()
	{
		// Clear memory
		if (iconItem != null && iconItem.mainTexture != null)
		{
			iconItem.mainTexture = null;
		}
		
		if (textureIsPartOfset != null && textureIsPartOfset.mainTexture != null)
		{
			textureIsPartOfset.mainTexture = null;
		}
		
		if(_attachGameObject != null){
			Destroy(_attachGameObject);
		}
	}

	/// <summary>
	/// Container that SpawnModel creates under modelParent. Each spawn replaces it, and ClearMemory
	/// destroys it.
	/// </summary>
	GameObject _attachGameObject = null;

	private bool _3dObjectSpawned = false;

	/// <summary>
	/// Copies the actor's body, eye and pattern colour IDs into the four colour slots and passes
	/// the actor on for the model spawn.
	/// </summary>
	public static UI_InventoryItem Create(ActorInfo inInfo, PurchasableDef inDef, Mode inMode, Transform inParent, float inScale, List<string> userItemIDs = null, bool isCurrent = false, bool isNewInventoryItem = false)
	{
		GameObject itemGo = (GameObject)SharedUtils.Instance(SingletonManagerBase<AJPWWindowManager>.instance.inventoryItemPrefab);
		UI_InventoryItem inventoryItem = itemGo.GetComponent<UI_InventoryItem>();
		// Parenting must come before Setup, because Setup renames transform.parent.
		inventoryItem.transform.SetParentUI(inParent);
		inventoryItem.Setup(inInfo, inDef, inMode,inInfo.colorBody1DefID,inInfo.colorBody2DefID, inInfo.colorEyeDefID, inInfo.colorPatternDefID, inScale, isCurrent, isNewInventoryItem, userItemIDs);

		return inventoryItem;
	}
	
	/// <summary>
	/// Uses explicit colour IDs and passes a null ActorInfo, but still goes through the Setup
	/// overload that starts a model spawn.
	/// </summary>
	public static UI_InventoryItem Create(PurchasableDef inDef, Mode inMode, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID, Transform inParent, float inScale, List<string> userItemIDs = null, bool isCurrent = false, bool isNewInventoryItem = false)
	{
		GameObject itemGo = (GameObject)SharedUtils.Instance(SingletonManagerBase<AJPWWindowManager>.instance.inventoryItemPrefab);
		UI_InventoryItem inventoryItem = itemGo.GetComponent<UI_InventoryItem>();
		inventoryItem.transform.SetParentUI(inParent);
		inventoryItem.Setup(null, inDef, inMode,inColor1DefID,inColor2DefID, inColor3DefID, inColor4DefID, 
	                    inScale, isCurrent, isNewInventoryItem,userItemIDs);
		
		return inventoryItem;
	}

	void Setup(ActorInfo inInfo, PurchasableDef inDef, Mode inMode, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID, float inScale, bool isCurrent = false, bool isNewInventory = false, List<string> userItemIDs = null)
	{
		Setup (inDef, inMode, inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID, inScale, isCurrent, isNewInventory, userItemIDs);
		// The spawn coroutine runs on GCR.instance, not on this component, so it can outlive the
		// tile; SpawnModel therefore checks for destruction after each yield.
		GCR.instance.StartCoroutine(SpawnModel(inInfo));
	}
	
	void Setup(PurchasableDef inDef, Mode inMode, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID,
	           float inScale, bool isCurrent = false, bool isNewInventory = false, List<string> userItemIDs = null)
	{		
		def = inDef;
		color1DefID = inColor1DefID;
		color2DefID = inColor2DefID;
		color3DefID = inColor3DefID;
		color4DefID = inColor4DefID;

		// Must follow the assignment of def, since the owned count compares against def.defID.
		RefreshIsOwned(userItemIDs);
		string defNameText = LocalizationChartData.GetString(def.localizedNameID);
		labelItemName.text = defNameText;

		
		// Both the parent and this object take the localized item name.
		transform.parent.name = defNameText;
		gameObject.name = defNameText;
		
		DenAccessoryDef denDef = def as DenAccessoryDef;
		// Hotspot den items skip the interactivity check and the wallpaper and flooring badges.
		if(denDef != null && !denDef.hotSpotItem)
		{	
			GCR.instance.StartCoroutine(CheckIfInteractive(denDef));
			
			SharedUtils.SetActiveUI(groupIsWallpaper, denDef.itemType == DenAccessoryDef.EItemType.WALLPAPER);
			SharedUtils.SetActiveUI(groupIsFlooring, denDef.itemType == DenAccessoryDef.EItemType.FLOORING);
		}
		
		// Applying mode here needs def to be set already, and it decides groupPriceTag's state,
		// which the premium check below reads.
		mode = inMode;
		scaleTransform.localScale = new Vector3(inScale, inScale, inScale);

		SetCurrent(isCurrent);
		
		SharedUtils.SetActiveUI(groupNewInventoryItem, isNewInventory);
		
		bool isPremium = def.IsPremium;
		SharedUtils.SetActiveUI(groupIsSapphireItem, isPremium);
		
		if(isPremium) {
			UISprite gSprite = groupIsSapphireItem.GetComponentInChildren<UISprite>();
			if(gSprite) {
				// The premium badge sprite is hidden while a price tag is showing, so in shop mode
				// only the price tag's currency icon is visible.
				gSprite.enabled = !groupPriceTag.activeSelf;
			}
		}

		UI_Window_Trade uiTrade = AJPWWindowManager.GetWindow("UI_Window_Trade") as UI_Window_Trade;
		UI_Window_RecycleItem uiRecycle = AJPWWindowManager.GetWindow("UI_Window_RecycleItem") as UI_Window_RecycleItem;
		
		// The can't-trade and can't-recycle badges appear only while GetWindow returns the
		// matching window.
		SharedUtils.SetActiveUI(groupCantTrade, !inDef.canTrade && uiTrade != null);
		SharedUtils.SetActiveUI(groupCantRecycle, !inDef.canRecycle && uiRecycle != null);
		
		AvatarAccessoryDef avDef = def as AvatarAccessoryDef;
		if(avDef !=null)
		{
			GCR.instance.StartCoroutine(CheckIfSet(avDef));
			SharedUtils.SetActiveUI(groupIsPetClothing, avDef.isPetAccessory);
		}
	}

	/// <summary>
	/// Loads the den item's data asset only when SharedUtils.DenAccDefHasData allows it. The item
	/// counts as interactive if it has any social info entries or any allowed pets; pet toys show
	/// the pet-type icon and the others show a fixed image def. A missing or null load hides the
	/// badge.
	/// </summary>
	IEnumerator CheckIfInteractive(DenAccessoryDef inDef)
	{
		bool interactive = false;
		if(SharedUtils.DenAccDefHasData(inDef))
		{
			DenAccessoryDataObject data = null;
			string dataPath = "DenAccessories/" + inDef.bundleID + "/Data";
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<DenAccessoryDataObject>(dataPath, gameObject,  BundleLoadType.LoadAsset, BundleQueue.UI, delegate(DenAccessoryDataObject loadedObj)
            {
				data = loadedObj;
            }));
            
			if(data != null)
			{
				_isPetToy = inDef.allowedPetIDs.Count > 0;
				if(data.socialInfo.Count > 0 || _isPetToy)
				{
					interactive = true;

					if(_isPetToy)
					{
						// Peticon from pet types
						SharedUtils.SetPetTypeIcon(inDef.allowedPetIDs, textureIsInteractive);
					} else {
						// Social Interactive
						SharedUtils.SetIconUsingImageDefID("33924", textureIsInteractive, SharedUtils.EImageQuality.DeviceHigh);
					}
				}
			}
		}

		// Reached on every path, so the badge is always set, to false when nothing was loaded.
		SharedUtils.SetActiveUI(groupIsInteractive, interactive);

		yield break;
	}
	
	/// <summary>
	/// Waits until the end of the frame and then, if the tile, def and set still exist, loads the
	/// set's icon and shows the part-of-set badge; otherwise it hides the badge. The badge is still
	/// shown when the image def is missing, with a null texture.
	/// </summary>
	IEnumerator CheckIfSet(AvatarAccessoryDef inDef)
	{
		yield return new WaitForEndOfFrame();
		
		// this != null uses Unity's destroyed-object check, because this coroutine runs on
		// GCR.instance and can outlive the tile.
		if(this != null && gameObject != null && inDef != null && inDef.BelongsToSetDef != null)
		{
			ImageDef setImageDef = ImageChartData.GetDefWithDefID(inDef.BelongsToSetDef.iconDefID, true);
			Texture2D myTex = null;
			
			if(setImageDef != null)
			{
				yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(setImageDef.bundleID, gameObject, BundleLoadType.LoadAsset, BundleQueue.UI, delegate(Texture2D loadedTexture)
                {
                    myTex = loadedTexture;
                }));
			}
			
			if(textureIsPartOfset != null)
			{
				textureIsPartOfset.mainTexture = myTex;
				textureIsPartOfset.MakePixelPerfect();
			}
			
			SharedUtils.SetActiveUI(groupIsPartOfSet, true);
		} else {
			
			SharedUtils.SetActiveUI(groupIsPartOfSet, false);
		}
	} // CheckIfSet

	/// <summary>
	/// Rebuilds the 3D preview. It waits for the tile to be active, destroys any earlier container
	/// and waits a frame, creates a new one under modelParent with an identity transform on the
	/// parent's layer, and then awaits SharedUtils.GetModel. After each yield it checks for
	/// destruction and calls ClearMemory before exiting. It finishes by removing mesh colliders
	/// under modelParent, clearing the loading state and showing scaleTransform.
	/// </summary>
	IEnumerator SpawnModel(ActorInfo inInfo = null)
	{	
		if(this == null || gameObject == null)
		{
			ClearMemory();
			yield break;
		}

		// The loop also ends if the object is destroyed before it is activated, and the check
		// below then exits.
		while(gameObject != null && !gameObject.activeInHierarchy) // Failsafe for prefab dying before activation continues
		{
			yield return null;
		}
		
		if(this == null || gameObject == null)
		{
			ClearMemory();
			yield break;
		}
		
		if(_attachGameObject!=null) 
		{
			Destroy(_attachGameObject);
			// Waits one frame so the old container is gone before a new one is created.
			yield return null;						
		}
		
		if(this == null || gameObject == null)
		{
			ClearMemory();
			yield break;
		}
		
		string atachName = "Attachment";
		if(def != null)
		{
			atachName = "Attachment" + def.defName;
		}

		_attachGameObject = new GameObject(atachName);
		_attachGameObject.transform.parent = modelParent;
		_attachGameObject.transform.localPosition = CoreSharedUtils.Zero;
		_attachGameObject.transform.localRotation = CoreSharedUtils.Identity;
		_attachGameObject.transform.localScale = CoreSharedUtils.One;
		// Puts the whole container, children included, on modelParent's layer.
		CoreGameObjectExtensions.SetLayerRecursively(_attachGameObject, modelParent.gameObject.layer);
		
		yield return GCR.instance.StartCoroutine(SharedUtils.GetModel(_attachGameObject, iconItem, def, color1DefID,color2DefID, color3DefID, color4DefID,true, true,true,inInfo));

		if(this == null)
		{
			ClearMemory();
			yield break;
		}

		if(modelParent != null)
		{
			// Collects the mesh colliders under modelParent once the model is built, and destroys
			// each one that is not null.
			List<MeshCollider> _allChildColliders = modelParent.GetAllChildMeshColliders(false);
			//clearing all child colliders in the renderer object hierarchy
			for(int index =0; index < _allChildColliders.Count; index++)
			{
				if(_allChildColliders[index] != null)
				{
					Destroy(_allChildColliders[index]);
				}
			}
		}

		Loading(false);
		if(scaleTransform != null)
		{
			SharedUtils.SetActiveUI(scaleTransform.gameObject,true);
		}
	}
	
	/// <summary>
	/// Touches groupLoading only when the state actually changes.
	/// </summary>
	void Loading(bool inLoading)
	{
		if (_loading != inLoading)
		{
			_loading = inLoading;
			SharedUtils.SetActiveUI(groupLoading,inLoading);
		}
	}
	
	/// <summary>
	/// A false argument leaves the current background colour unchanged.
	/// </summary>
	void SetInventoryMode(bool inInvMode)
	{
		if (inInvMode)
		{
			spriteBG.color = _defaultColor;
		}
	}
	
	//To be called externally when the defs are loaded
	public void Refresh()
	{
		SetInventoryMode (mode == Mode.Inventory);
		SetShopMode (mode == Mode.Shop);
		SetTradeMode (mode == Mode.Trade);
	}
	
	/// <summary>
	/// In shop mode, rare items show the rare badge in place of a store status. Every item then
	/// shows the price tag with its currency icon, formatted cost and affordability colouring.
	/// Outside shop mode, the rare badge follows def.isRare, and the price tag is hidden and its
	/// label emptied.
	/// </summary>
	void SetShopMode(bool inShopMode)
	{
		if (inShopMode) 
		{
			if (def.isRare) 
			{
				SharedUtils.SetActiveUI(groupIsRare, def.isRare);
			} else {
				StoreManager.SetStoreStatus (def, status);
			}

			SharedUtils.SetActiveUI(groupPriceTag, true);
			
			SharedUtils.SetCurrencyIcon (def.CurrencyType, spriteCurrency, 0);
			labelItemPrice.text = SharedUtils.FormatNumber (def.GetCost ());

			StoreManager.UpdatePriceTagColor (def, spritePriceTagBG, labelItemPrice, gameObject);

		} else {
			
			SharedUtils.SetActiveUI(groupIsRare, def.isRare);
			
			SharedUtils.SetActiveUI(groupPriceTag, false);
			labelItemPrice.text = string.Empty;
		}
	}
	
	void SetTradeMode(bool inTradeMode)
	{
		if (inTradeMode)
		{
			spriteBG.color = _defaultColor;
		}
	}
		
	/// <summary>
	/// Recolours the price tag on every currency update, whatever the mode.
	/// </summary>
	void OnCurrencyUpdate(Message inMessage) {
		StoreManager.UpdatePriceTagColor (def, spritePriceTagBG, labelItemPrice, gameObject);
	}
	
	public void SetCurrent( bool inValue )
	{
		SharedUtils.SetActiveUI(groupIsCurrent,inValue);
	}	
	
	public void BtnClicked_OwnedItem()
	{
		// The localized text takes the owned count as its first format argument.
		AJPWWindowManager.QueuePopupOK(string.Format(LocalizationChartData.GetString("28912"), _numOwned.ToString()));
	}
	
	/// <summary>
	/// Counts the entries in userItemIDs that equal def.defID, with each duplicate counted.
	/// Example: [A, B, A] with def A gives 2 and shows the badge with "2". A null def or null list
	/// gives 0 and hides the badge.
	/// </summary>
	public void RefreshIsOwned(List<string> userItemIDs)
	{
		_numOwned = 0;
		
		if (def != null && userItemIDs != null)
		{
			for (int i = 0; i < userItemIDs.Count; i++)
			{
				if (userItemIDs[i] == def.defID)
				{
					_numOwned++;
				}
			}
		}
		
		if (_numOwned == 0)
		{
			SharedUtils.SetActiveUI(groupOwned,false);
		}
		else
		{
			SharedUtils.SetActiveUI(groupOwned,true);

			labelQuantityOwned.text = _numOwned.ToString();
			
			// When the item is owned, the name label gets a fixed width and position. The zero
			// branch leaves the label's layout as it was.
			labelItemName.width = 369;
			labelItemName.transform.localPosition = new UnityEngine.Vector3(24.8f, - 138, 0);
		}
		
	}

}
