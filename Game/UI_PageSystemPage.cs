/*
 * Shows one page of a paged UI list, creating the page's item widgets only while the page is the
 * current page or next to it. Setup copies layout values from the shared PageSystemInfo and places
 * the page under the cloned page system's grid. Each MUpdate then spawns or destroys the page's
 * items, depending on how far the page is from currentPageIndex. SpawnItems and SpawnItem choose a
 * prefab component type from whichever window reference is set in the info, instantiate the prefab
 * and wrap each instance in a UI_PageSystemItem holder. The query and refresh methods scan those
 * holders in _pageSystemItems, and _itemsSpawned makes sure a page spawns its items only once
 * until they are destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_PageSystemPage : ManagedBehaviour
{
	/// <summary>
	/// Resized in Setup to the size of the cloned page system's panel, so each page covers one full
	/// panel.
	/// </summary>
	public UIWidget widget;
	public UIGrid grid;

	/// <summary>
	/// Shared with the owning page system; stays null until Setup gets both a non-null info and a
	/// non-null prefab, and MUpdate destroys the page while it is null.
	/// </summary>
	private UI_PageSystem.PageSystemInfo _pageSystemInfo;
	private GameObject _itemPrefab = null;
	/// <summary>
	/// Zero-based page number; it sets both which search item slots this page shows and where the
	/// page sits in the parent grid.
	/// </summary>
	private int _pageIndex = 0;
	/// <summary>
	/// Set once the items have been built and cleared by DestroyItems, so MUpdate can call
	/// SpawnPageSystemItems every frame without building the items again.
	/// </summary>
	private bool _itemsSpawned = false;
	/// <summary>
	/// Holds only holders whose item was set up, plus the optional first object holder; it is
	/// cleared whenever the items are spawned or destroyed.
	/// </summary>
	private List<UI_PageSystemItem> _pageSystemItems = new List<UI_PageSystemItem>();

	public UI_PageSystem.PageSystemInfo pageSystemInfo
	{
		get					{	return _pageSystemInfo;		}
	}

	public int pageIndex
	{
		get					{	return _pageIndex;			}
	}

	public List<UI_PageSystemItem> pageSystemItems
	{
		get					{	return _pageSystemItems;	}
	}

	/// <summary>
	/// Also true when the list is empty; otherwise it is false as soon as any holder has been
	/// destroyed or reports that it is not ready.
	/// </summary>
	public bool itemsReady
	{
		get
		{
			for (int i = 0; i < _pageSystemItems.Count; ++i) 
			{
				if( _pageSystemItems[i] == null ||
					_pageSystemItems[i].itemReady == false)
				{
					return false;
				}
			}
			
			return true;				
		}
	}

	/// <summary>
	/// A null info or prefab leaves every field unchanged; a missing clone or clone grid stores the
	/// values but skips sizing, grid setup and positioning.
	/// </summary>
	public void Setup(UI_PageSystem.PageSystemInfo inPageSystemInfo, GameObject inPrefab, int inPageIndex)
	{
		if(inPageSystemInfo == null)
		{
			return;
		}

		if(inPrefab == null)
		{
			return;
		}

		_pageSystemInfo = inPageSystemInfo;
		_itemPrefab = inPrefab;
		_pageIndex = inPageIndex;

		if(_pageSystemInfo.pageSystemCloned == null)
		{
			return;
		}

		if(_pageSystemInfo.pageSystemCloned.grid == null)
		{
			return;
		}

		widget.width = Mathf.RoundToInt(inPageSystemInfo.pageSystemCloned.panelPageSystem.width);
		widget.height = Mathf.RoundToInt(inPageSystemInfo.pageSystemCloned.panelPageSystem.height);

		// Zero-padded to five digits (page 7 becomes "00007"), so sorting pages by name gives the
		// same order as their indices up to 99999.
		name = _pageIndex.ToString("00000");


		// These values set how items are laid out inside this page; the page's own offset comes
		// from pageArrangment in ResetPosition.
		grid.cellWidth = _pageSystemInfo.pageGridWidth;
		grid.cellHeight = _pageSystemInfo.pageGridHeight;
		grid.maxPerLine = _pageSystemInfo.pageGridRowLimit;
		grid.sorting = _pageSystemInfo.pageGridSorting;
		grid.arrangement = _pageSystemInfo.pageGridArrangment;
		grid.pivot = _pageSystemInfo.pageGridPivot;

		// Needs pageSystemCloned.grid to be set, which the checks above guarantee when Setup
		// reaches this line.
		ResetPosition();
	}

	/// <summary>
	/// Places the page inside the shared grid by its index, one cell per page; an arrangement that
	/// is neither Horizontal nor Vertical leaves the page at the origin.
	/// </summary>
	public void ResetPosition()
	{
		gameObject.transform.SetParent(_pageSystemInfo.pageSystemCloned.grid.transform);

		Vector3 pos = CoreSharedUtils.Zero;

		if(_pageSystemInfo.pageArrangment == UIGrid.Arrangement.Horizontal)
		{
			// For example, a cellWidth of 400 puts page 2 at x = 800 and page 0 at x = 0.
			pos.x = _pageSystemInfo.pageSystemCloned.grid.cellWidth * _pageIndex;
		}

		if(_pageSystemInfo.pageArrangment == UIGrid.Arrangement.Vertical)
		{
			// The result is y = cellHeight * (1 - pageIndex); with a cellHeight of 300, page 0
			// sits at +300 and page 2 at -300.
			pos.y = _pageSystemInfo.pageSystemCloned.grid.cellHeight;

			for (int i = 0; i < _pageIndex; ++i) 
			{
				pos.y -= _pageSystemInfo.pageSystemCloned.grid.cellHeight;
			}
		}

		gameObject.transform.localPosition = pos;
		gameObject.transform.localRotation = CoreSharedUtils.Identity;
		gameObject.transform.localScale = CoreSharedUtils.One;

		// Gives the page the grid's layer, so it renders with the rest of the grid.
		gameObject.transform.SetLayer(_pageSystemInfo.pageSystemCloned.grid.gameObject.layer);
	}

	/// <summary>
	/// Only pages within one of the current page keep their items; with currentPageIndex 5, pages
	/// 4, 5 and 6 spawn items, while pages 3 and 7 destroy theirs.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();

		if (_pageSystemInfo == null ||
			_pageSystemInfo.pageSystemCloned == null) 
		{
			// The page cannot place or fill itself without the shared info and its clone, so it
			// removes itself.
			Destroy(gameObject);
			return;
		}

		int pageIndexDeltaFromCurrent = Mathf.Abs(_pageSystemInfo.currentPageIndex - _pageIndex);
		bool currentIndex = (pageIndexDeltaFromCurrent <= 1);

		if(currentIndex)
		{
			SpawnPageSystemItems();
		}
		else
		{
			DestroyItems();
		}
	}

	/// <summary>
	/// Does nothing unless items are spawned; it destroys every child of the grid, including the
	/// first object holder.
	/// </summary>
	private void DestroyItems()
	{
		// Uses Unity's overloaded null check, which is true once this component has been
		// destroyed.
		if(this == null)
			return;
		
		if(_itemsSpawned == false)
			return;

		_pageSystemItems.Clear();
		
		grid.transform.DestroyChildren();
		_itemsSpawned = false;
	}

	private void SpawnPageSystemItems()
	{
		if(_itemsSpawned)
			return;

		// Slot range for this page; when firstObjectInList is set, that object takes slot -1 on
		// page 0. With 8 items per page, page 0 covers slots -1 to 6 and page 1 covers slots 7 to
		// 14; without a first object, page 1 covers slots 8 to 15.
		int startIdx = _pageSystemInfo.itemCountPerPagePerRes * _pageIndex;
		if(_pageSystemInfo.firstObjectInList != null)
			startIdx -= 1;
		int endIdx = startIdx + _pageSystemInfo.itemCountPerPagePerRes;

		_pageSystemItems.Clear();

		// If there are no searched items, the page is still marked as spawned, so MUpdate does not
		// try again until DestroyItems resets the flag.
		if(_pageSystemInfo.searchedSearchItems != null)
		{
			SpawnItems(startIdx, endIdx);
		}

		// Lays out all the holders in one pass after every item has been added.
		RepositionGrid();
		_itemsSpawned = true;
	}

	/// <summary>
	/// Creates an empty holder under the grid, scaled by pageSystemItemSize; the prefab instance is
	/// later placed under it at unit scale, so this scale sets the item's displayed size.
	/// </summary>
	private UI_PageSystemItem AddPageSystemItem(Transform inParent, int inIndex)
	{
		GameObject holderGameObject = new GameObject(inIndex.ToString() + " UI_PageSystemItem");
		holderGameObject.transform.parent = grid.transform;
		holderGameObject.transform.localPosition = CoreSharedUtils.Zero;
		holderGameObject.transform.localRotation = CoreSharedUtils.Identity;
		holderGameObject.transform.localScale = Vector3.one * _pageSystemInfo.pageSystemItemSize;
		holderGameObject.transform.SetLayer(grid.gameObject.layer);

		UI_PageSystemItem _holder =  holderGameObject.AddComponent<UI_PageSystemItem>();
		_holder.pageSystemPage = this;
		_holder.index = inIndex;

		return _holder;
	}

	/// <summary>
	/// Returns before instantiating if the prefab has no T component; this is why SpawnItems can
	/// call it twice with different types and only a matching type creates an instance.
	/// </summary>
	private void SpawnItem<T>(UI_SearchItem.SearchItem inSearchItem, GameObject inPrefab, int inIdx)
	{			
		if (inSearchItem == null)
			return;

		T prefabComponent = inPrefab.GetComponent<T>();
		if(prefabComponent == null)
			return;	
		
		GameObject go = SharedUtils.Instance(inPrefab) as GameObject;
		if(go == null)
			return;
		
		T realComponent = go.GetComponent<T>();
		if(realComponent == null)
		{
			Destroy(go);
		}
		bool foundItem = false;

		UI_PageSystemItem pageSystemItem = null;

		// The holder is created before anyone knows whether setup will succeed; it is removed
		// further down if no branch sets up the item.
		pageSystemItem = AddPageSystemItem(grid.transform, inIdx);

		// The first non-null window reference, in this order, picks the branch. Each branch sets
		// up realComponent only if it has that branch's component type, and passes it the matching
		// field of the search item.
		if(_pageSystemInfo.denSelectionWindow != null)
		{
			if(realComponent is UI_Btn_DenSelectItem)
			{
				UI_Btn_DenSelectItem denSelectionItem = realComponent as UI_Btn_DenSelectItem;
				denSelectionItem.Setup(inSearchItem.purchasableItemInfo, pageSystemItem);
				foundItem = true;
			}
		}
		else if(_pageSystemInfo.inboxWindow != null)
		{
			if(realComponent is UI_Inbox_Item)
			{
				UI_Inbox_Item btnMailItem = realComponent as UI_Inbox_Item;
				btnMailItem.Setup(inSearchItem.jagInfo, pageSystemItem);
				foundItem = true;
			}
		}
		else if(_pageSystemInfo.denMusicWindow != null)
		{
			if(realComponent is UI_DenMusicItem)
			{
				UI_DenMusicItem uiDenMusicItem = realComponent as UI_DenMusicItem;
				uiDenMusicItem.Setup(inSearchItem.purchasableItemInfo, pageSystemItem);
				foundItem = true;
			}
		}
		else if(_pageSystemInfo.denPetsWindow != null)
		{
			if(realComponent is UI_DenPet)
			{
				UI_DenPet uiDenPet = realComponent as UI_DenPet;
				uiDenPet.Setup(inSearchItem.purchasableItemInfo, pageSystemItem);
				foundItem = true;
			}
		}
		else if(_pageSystemInfo.accountListWindow != null)
		{
			if(realComponent is UI_Btn_AccountSelect)
			{
				UI_Btn_AccountSelect UIBtn_AccountSelect = realComponent as UI_Btn_AccountSelect;

				UIBtn_AccountSelect.Setup(inSearchItem.accountListItem, pageSystemItem);

				foundItem = true;
			}
		}
		else if(_pageSystemInfo.recycleWindow != null)
		{
			// Every sub-branch uses UI_Btn_RecycleItem; only the hotspot case passes
			// hotSpotItemInfo, and all the others pass purchasableItemInfo.
			if(inSearchItem.purchasableItemInfo is DenRoomItemInfo)
			{
				UI_Btn_RecycleItem itemUseController = realComponent as UI_Btn_RecycleItem;
				if(itemUseController != null)
				{
					itemUseController.Setup(inSearchItem.purchasableItemInfo, inIdx, pageSystemItem);
					foundItem = true;
				}
			}
			else if(inSearchItem.purchasableItemInfo is PetInfo)
			{
				UI_Btn_RecycleItem itemUseController = realComponent as UI_Btn_RecycleItem;
				if(itemUseController != null)
				{
					itemUseController.Setup(inSearchItem.purchasableItemInfo, inIdx, pageSystemItem);
					foundItem = true;
				}
			}
			else if(inSearchItem.purchasableItemInfo is AvatarInfo)
			{
				UI_Btn_RecycleItem itemUseController = realComponent as UI_Btn_RecycleItem;
				if (itemUseController != null)
				{
					itemUseController.Setup(inSearchItem.purchasableItemInfo, inIdx, pageSystemItem);
					foundItem = true;				
				}
			}
			else if(inSearchItem.hotSpotItemInfo != null)
			{
				UI_Btn_RecycleItem itemUseController = realComponent as UI_Btn_RecycleItem;
				if (itemUseController != null)
				{
					itemUseController.Setup(inSearchItem.hotSpotItemInfo, inIdx, pageSystemItem);
					foundItem = true;				
				}
			}
			else
			{
				UI_Btn_RecycleItem itemUseController = realComponent as UI_Btn_RecycleItem;
				if (itemUseController != null)
				{
					itemUseController.Setup(inSearchItem.purchasableItemInfo, inIdx, pageSystemItem);
					foundItem = true;				
				}	
			}
		}
		else if(_pageSystemInfo.animalSwitchWindow != null)
		{
			// In pet mode only PetInfo entries are set up; in any other mode only AvatarInfo
			// entries are. Both pass false for the selected flag.
			if (UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.CurrentMode == UI_AvatarCustomizer.Mode.Pet)
			{
				if (inSearchItem.purchasableItemInfo is PetInfo) 
				{
					PetInfo petInfo = inSearchItem.purchasableItemInfo as PetInfo;

					bool currentSelectedAvatar = false;
					UI_Btn_AvatarSelect UI_BtnAvatar = realComponent as UI_Btn_AvatarSelect;
					if(UI_BtnAvatar != null)
					{
						UI_BtnAvatar.Setup(petInfo, currentSelectedAvatar, pageSystemItem);
						foundItem = true;
					}
				}
			}
			else if (inSearchItem.purchasableItemInfo is AvatarInfo) 
			{
				AvatarInfo avatarInfo = inSearchItem.purchasableItemInfo as AvatarInfo;
				if(avatarInfo != null)
				{
					bool currentSelectedAvatar = false;
					UI_Btn_AvatarSelect UI_BtnAvatar = realComponent as UI_Btn_AvatarSelect;
					if(UI_BtnAvatar != null)
					{
						UI_BtnAvatar.Setup(avatarInfo, currentSelectedAvatar, pageSystemItem);
						foundItem = true;
					}
				}
			}
		}
		else if(_pageSystemInfo.avatarCreateWindow != null)
		{		
			if(inSearchItem.purchasableItemInfo is AvatarInfo)
			{
				AvatarInfo avatarInfo = inSearchItem.purchasableItemInfo as AvatarInfo;
				bool currentSelectedAvatar = false;
				UI_Btn_AvatarSelect UI_BtnAvatar = realComponent as UI_Btn_AvatarSelect;
				if(UI_BtnAvatar != null)
				{
					UI_BtnAvatar.Setup(avatarInfo, currentSelectedAvatar, pageSystemItem);
					foundItem = true;
				}
			}
		}
		else if(_pageSystemInfo.avatarSwitchARWindow != null)
		{
			// Entries whose purchasableItemInfo is not an AvatarInfo get no setup, and their
			// holder is removed below.
			AvatarInfo avatarInfo = inSearchItem.purchasableItemInfo as AvatarInfo;
			if(avatarInfo != null)
			{
				bool currentSelectedAvatar = false;
				UI_Btn_AvatarSelect UI_BtnAvatar = realComponent as UI_Btn_AvatarSelect;
				if (UI_BtnAvatar != null)
				{
					UI_BtnAvatar.Setup(avatarInfo, currentSelectedAvatar, pageSystemItem);
					foundItem = true;
				}
			}
		}
		else if(_pageSystemInfo.itemEditorWindow != null)
		{
			// SpawnItems also tries UI_ItemEditor_Btn_ColorSelect in this window. A prefab that
			// has only that type is instantiated but gets no setup here, so its holder is
			// discarded.
			UI_ItemEditor_Btn_ItemSelect editorBtnItem = realComponent as UI_ItemEditor_Btn_ItemSelect;
			if (editorBtnItem != null)
			{
				editorBtnItem.Setup(inSearchItem.itemEditorDef, inIdx, pageSystemItem);
				foundItem = true;
			}			
		}
		else if(_pageSystemInfo.ebookWindow != null)
		{
			UI_Btn_EBook eBookPage = realComponent as UI_Btn_EBook;
			if (eBookPage != null)
			{
				eBookPage.Setup(inSearchItem.ebookDef, inIdx, pageSystemItem);
				foundItem = true;
			}	
		}
		else if(_pageSystemInfo.tradeWindow != null || _pageSystemInfo.tradeListMineWindow != null)
		{
			UI_Trade_Item itemUseController = realComponent as UI_Trade_Item;

			if (itemUseController != null)
			{
				itemUseController.Setup(inSearchItem.purchasableItemInfo, inIdx, pageSystemItem, UI_Trade_Item.Mode.None);
				foundItem = true;
			}			
		}
		else if(_pageSystemInfo.shopWindow != null || _pageSystemInfo.petShopWindow != null)
		{
			UI_ShopItem itemUseController = realComponent as UI_ShopItem;
			if (itemUseController != null)
			{
				itemUseController.Setup(pageSystemItem, inSearchItem.purchasableDef, inIdx);
				foundItem = true;
			}
		}
		else if(_pageSystemInfo.hotspotWindow != null)
		{
			UI_HotSpotItem itemUseController = realComponent as UI_HotSpotItem;
			if (itemUseController != null)
			{   
				itemUseController.Setup(pageSystemItem, inSearchItem.hotSpotItemInfo, inIdx);
				foundItem = true;
			}
		}
		else if(_pageSystemInfo.mailComposeWindow != null)
		{
			// Both types are checked, so the prefab's type decides which one is set up, or both
			// are if the prefab has both.
			UI_Btn_JagImage jagImageItem = realComponent as UI_Btn_JagImage;
			if (jagImageItem != null)
			{   
				jagImageItem.Setup(pageSystemItem, inSearchItem.imageDef, inIdx);
				foundItem = true;
			}

			UI_Btn_JagStamp jagStampItem = realComponent as UI_Btn_JagStamp;
			if (jagStampItem != null)
			{   
				jagStampItem.Setup(pageSystemItem, inSearchItem.imageDef, inIdx);
				foundItem = true;
			}
		}		
		else if(_pageSystemInfo.gamesWindow != null)
		{
			UI_Btn_MiniGame miniGamesItem = realComponent as UI_Btn_MiniGame;

			if (miniGamesItem != null)
			{   
				miniGamesItem.Setup(pageSystemItem, inSearchItem.minigameDef, inIdx);
				foundItem = true;
			}
		}
		else 
		{
			// Casts with "as", so a search item of the wrong info type passes null to Setup.
			UI_AvatarAccessoryItem itemUseController = realComponent as UI_AvatarAccessoryItem;
			if (itemUseController != null)
			{
				ClothingInfo ci = inSearchItem.purchasableItemInfo as ClothingInfo; 
				itemUseController.Setup(ci, inIdx, pageSystemItem);
				foundItem = true;
			}
	
			UI_DenItem denItemUseController = realComponent as UI_DenItem;
			if (denItemUseController != null)
			{
				DenAccessoryInfo dai =  inSearchItem.purchasableItemInfo as DenAccessoryInfo;
				denItemUseController.Setup(dai, inIdx, pageSystemItem);
				foundItem = true;
			}
		}

		// The instance is parented under the holder before the holder may be destroyed, so
		// destroying the holder also removes the instance.
		ResetTransformAndSplit(go, pageSystemItem.transform);

		if (foundItem == false)
		{
			Destroy(pageSystemItem.gameObject);
		}


		if(pageSystemItem == null) 
		{
			Destroy(go);
		}
	
		if(foundItem == false || pageSystemItem == null)
			return;

		// Only holders whose item was set up are recorded, so the query methods below see only
		// working items.
		_pageSystemItems.Add(pageSystemItem);
	}
	
	/// <summary>
	/// Walks the page's slot range and picks the component type from the window reference. For
	/// example, the mail window tries both stamp and image types for every slot.
	/// </summary>
	private void SpawnItems(int inStartIdx, int inEndIdx)
	{
		_pageSystemItems.Clear();

		for (int i = inStartIdx; i < inEndIdx; ++i) 
		{
			// Skips slots beyond the end of the list on the last page, as well as filtered-out
			// entries; slot -1 is handled inside IndexIsValid.
			if(!IndexIsValid(i))
			{
				continue;
			}

			if(_pageSystemInfo.denSelectionWindow != null)
			{
				SpawnItem<UI_Btn_DenSelectItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.itemEditorWindow != null)
			{
				SpawnItem<UI_ItemEditor_Btn_ColorSelect>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
				SpawnItem<UI_ItemEditor_Btn_ItemSelect>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.denMusicWindow != null)
			{
				SpawnItem<UI_DenMusicItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.denPetsWindow != null)
			{
				SpawnItem<UI_DenPet>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.accountListWindow != null)
			{
				SpawnItem<UI_Btn_AccountSelect>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.recycleWindow != null)
			{
				SpawnItem<UI_Btn_RecycleItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.avatarSwitchARWindow != null)
			{
				SpawnItem<UI_Btn_AvatarSelect>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.avatarCreateWindow != null ||
				_pageSystemInfo.animalSwitchWindow != null)
			{
				SpawnItem<UI_Btn_AvatarSelect>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.tradeListMineWindow != null ||
					_pageSystemInfo.tradeWindow != null)
			{
				SpawnItem<UI_Trade_Item>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.ebookWindow != null)
			{
				SpawnItem<UI_Btn_EBook>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.shopWindow != null || _pageSystemInfo.petShopWindow != null)
			{
				SpawnItem<UI_ShopItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.hotspotWindow != null)
			{
				SpawnItem<UI_HotSpotItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.mailComposeWindow != null)
			{
				SpawnItem<UI_Btn_JagStamp>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
				SpawnItem<UI_Btn_JagImage>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.gamesWindow != null)
			{
				SpawnItem<UI_Btn_MiniGame>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else if(_pageSystemInfo.inboxWindow != null)
			{
				SpawnItem<UI_Inbox_Item>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
			else
			{
				SpawnItem<UI_AvatarAccessoryItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
				SpawnItem<UI_DenItem>(_pageSystemInfo.searchedSearchItems[i], _itemPrefab, i);
			}
		}
	}

	/// <summary>
	/// Unit local scale leaves the holder's pageSystemItemSize scale in charge of the item's size.
	/// </summary>
	private void ResetTransformAndSplit(GameObject inGameObject, Transform inParent)
	{
		inGameObject.transform.parent = inParent;
		inGameObject.transform.localPosition = CoreSharedUtils.Zero;
		inGameObject.transform.localRotation = CoreSharedUtils.Identity;
		inGameObject.transform.localScale = Vector3.one;
		inGameObject.transform.SplitAllMaterials();
	}

    /// <summary>
    /// For slot -1 with a first object set, this spawns that object into its own holder and records
    /// it ahead of the items. It still returns false for that slot.
    /// </summary>
    private bool IndexIsValid(int inIdx)
    {
		if(inIdx == -1)
		{
			if(_pageSystemInfo.firstObjectInList != null)
			{
				UI_PageSystemItem firstObjectPageSystemItem = AddPageSystemItem(grid.transform, inIdx);
				SpawnFirstObjectOnPage(firstObjectPageSystemItem);
				_pageSystemItems.Add(firstObjectPageSystemItem);
			}
		}
	
		if(inIdx < 0)
			return false;

		if (inIdx >= _pageSystemInfo.searchedSearchItems.Count)
			return false;
		
		// Entries with searched set to false are skipped rather than replaced, so a filtered page
		// can show fewer items than its slot count.
		if (_pageSystemInfo.searchedSearchItems[inIdx].searched == false)
			return false;
		
		return true;
    }

	/// <summary>
	/// Clears the selection on every recycle button on this page; DeselectAll below does the same
	/// for avatar buttons.
	/// </summary>
	public void SetAllUnselected()
	{
		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Btn_RecycleItem uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_Btn_RecycleItem>();
			if (uiBtnItem == null)
				continue;

			uiBtnItem.SetSelected(false);
		}
	}

	public void DeselectAll()
	{
		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Btn_AvatarSelect uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_Btn_AvatarSelect>();
			if (uiBtnItem == null)
				continue;

			uiBtnItem.ToggleSelected(false);
		}
	}

	/// <summary>
	/// Removes the first entry in allSearchItems whose accountListItem is the same reference and
	/// then returns. Nothing is removed when the page has no non-null holder.
	/// </summary>
	public void DeleteAccount(AccountListItem inAccountItem)
	{
		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			for (int j = 0; j < _pageSystemInfo.allSearchItems.Count; ++j) 
			{
				if(inAccountItem == _pageSystemInfo.allSearchItems[j].accountListItem)
				{
					_pageSystemInfo.RemoveSearchItem(j);
					return;
				}
			}
		}

	}

	/// <summary>
	/// Each getter below collects, in holder order, the first component of its type found in each
	/// holder's hierarchy, and skips holders that have none.
	/// </summary>
	public List<UI_Btn_RecycleItem> GetRecycleButtons()
	{
		List<UI_Btn_RecycleItem> recycleItems = new List<UI_Btn_RecycleItem>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Btn_RecycleItem uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_Btn_RecycleItem>();
			if (uiBtnItem == null)
				continue;

			recycleItems.Add(uiBtnItem);
		}

		return recycleItems;
	}

	public List<UI_AvatarAccessoryItem> GetAvatarAccessoryItems()
	{
		List<UI_AvatarAccessoryItem> avatarAccessoryItems = new List<UI_AvatarAccessoryItem>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_AvatarAccessoryItem uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_AvatarAccessoryItem>();
			if (uiBtnItem == null)
				continue;

			avatarAccessoryItems.Add(uiBtnItem);
		}

		return avatarAccessoryItems;
	}

	public List<UI_DenMusicItem> GetMusicButtons()
	{
		List<UI_DenMusicItem> recycleItems = new List<UI_DenMusicItem>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_DenMusicItem uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_DenMusicItem>();
			if (uiBtnItem == null)
				continue;

			recycleItems.Add(uiBtnItem);
		}
		
		return recycleItems;
	}

	public List<UI_ShopItem> GetShopItems()
	{
		List<UI_ShopItem> shopItems = new List<UI_ShopItem>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_ShopItem uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_ShopItem>();
			if (uiBtnItem == null)
				continue;

			shopItems.Add(uiBtnItem);
		}
		
		return shopItems;
	}

	/// <summary>
	/// A generic form of the getters above; the class constraint lets the lookup result be compared
	/// against null.
	/// </summary>
	public List<T> GetPageItemAssets<T>() where T : class
	{
		List<T> items = new List<T>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			T uiBtnItem = _pageSystemItems[i].GetComponentInChildren<T>();
			if (uiBtnItem == null)
				continue;

			items.Add(uiBtnItem);
		}
			
		return items;
	}

	public List<UI_Inbox_Item> GetInboxItems()
	{
		List<UI_Inbox_Item> shopItems = new List<UI_Inbox_Item>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Inbox_Item uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_Inbox_Item>();
			if (uiBtnItem == null)
				continue;

			shopItems.Add(uiBtnItem);
		}

		return shopItems;
	}

	public List<UI_Btn_AvatarSelect> GetButtons()
	{
		List<UI_Btn_AvatarSelect> recycleItems = new List<UI_Btn_AvatarSelect>(); 

		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Btn_AvatarSelect uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_Btn_AvatarSelect>();
			if (uiBtnItem == null)
				continue;

			recycleItems.Add(uiBtnItem);
		}
		
		return recycleItems;
	}

	/// <summary>
	/// A null argument refreshes every avatar button; otherwise only buttons whose actorInfo is
	/// that same reference are refreshed.
	/// </summary>
	public void UpdateAvatar(AvatarInfo inAvatarInfo = null)
	{
		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Btn_AvatarSelect uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_Btn_AvatarSelect>();
			if (uiBtnItem == null)
				continue;

			bool shouldUpdateAvatar = false;

			// Only update specific avatar
			if(inAvatarInfo != null)
			{
				shouldUpdateAvatar = (uiBtnItem.actorInfo == inAvatarInfo);
			}
			else
			{	// Update Everything
				shouldUpdateAvatar = true;
			}

			if(shouldUpdateAvatar)
			{
				uiBtnItem.UpdateAvatar();
			}
		}
	}

	/// <summary>
	/// Asks every account button on this page to work out its selected state again.
	/// </summary>
	public void UpdateSelected(AccountListItem inAccountItem)
	{
		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_Btn_AccountSelect uiBtn = _pageSystemItems[i].GetComponentInChildren<UI_Btn_AccountSelect>();
			if (uiBtn == null)
				continue;

			uiBtn.UpdateIsSelected();
		}
	}

	/// <summary>
	/// Calls Refresh with null on every shop item on this page.
	/// </summary>
	public void RefreshShopItem()
	{
		for (int i = 0; i < _pageSystemItems.Count; ++i) 
		{
			if (_pageSystemItems[i] == null)
				continue;

			UI_ShopItem uiBtnItem = _pageSystemItems[i].GetComponentInChildren<UI_ShopItem>();
			if (uiBtnItem == null)
				continue;

			uiBtnItem.Refresh(null);
		}
	}

	/// <summary>
	/// Parents the instance as the holder's first child, at zero offset and unit scale, and
	/// activates it through SetActiveUI.
	/// </summary>
	public void SpawnFirstObjectOnPage(UI_PageSystemItem inPageSystemItem)
	{
		GameObject go = SharedUtils.Instance(_pageSystemInfo.firstObjectInList) as GameObject;

		go.transform.parent = inPageSystemItem.transform;
		go.transform.localPosition = CoreSharedUtils.Zero;
		go.transform.localRotation = CoreSharedUtils.Identity;
		go.transform.localScale = Vector3.one;
		go.transform.SetAsFirstSibling();
		go.SetActiveUI(true);
	}

	/// <summary>
	/// Safe to call when grid is unassigned; it simply returns.
	/// </summary>
	public void RepositionGrid()
	{
		if(grid == null)
		{
			return;
		}

		grid.Reposition();
	}

	/// <summary>
	/// Destroys the spawned items when the page itself goes away, after the base teardown has run.
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		DestroyItems();
	}
}
