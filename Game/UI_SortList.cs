using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row of category buttons that filters avatar, pet or den accessories. Categories with no items
/// are dropped.
/// </summary>
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_SortList : ManagedBehaviour
{
	// manages the list of sorting buttons (avatar and den accessories)

	public CoreAudioSource buttonClickSoundOverride;

	public struct SortInfo
	{
		public string sortID;			// this is the tag that accessories have to determine the order on the sort bar
		public string sortDefName;		// key for the accessory items: ex: "[sortdefref:livingavatarclothing]"
		public string sortDisplayName;	// this is value for the accessory items (ex: "Clothing")
		public ImageDef imageDef;
	}
	public List<SortInfo> sortInfos = new List<SortInfo>();

	public UI_Btn_SortItem sortButtonPrefab;
	public UIGrid grid;
	private List<UI_Btn_SortItem> _sortButtons = new List<UI_Btn_SortItem>();
	public List<UI_Btn_SortItem> SortButtons { get { return _sortButtons; } }

	private bool _setup = false;
	public UI_Btn_SortItem selectedButton { get; private set; }
	public bool hasSetup { get { return _setup; } }
	public UIWidget widgetWidth; // pass in a widget to overflow the sizes into

	public enum ESortType
	{
		AVATAR_ACCESSORIES,
		DEN_ACCESSORIES,
		PET_ACCESSORIES
	}

	private ESortType _sortType = ESortType.AVATAR_ACCESSORIES;
	private UI_CategoryLabelController _catController;

	public override void MAwake()
	{
		base.MAwake();
		_catController = GetComponentInChildren<UI_CategoryLabelController>();
	}

	public void SetSortTypeAndReset(ESortType inSortType, bool isRecycle = false)
	{
		// Set before Reset so that Reset, which rebuilds from _sortType, uses the new type and not
		// the old one.
		_sortType = inSortType;		// dirty work around (I'm sorry)

		if (_setup)
			Reset(isRecycle);
		else
			Setup(inSortType, isRecycle);
	}
	public void Setup(ESortType inSortType, bool isRecycle = false, List<PurchasableDef> inPurchasableDefs = null)
	{
		// Does nothing when already built for this type. Reset clears _setup first to force a
		// rebuild.
		if (_setup && _sortType == inSortType)
			return;
		_setup = true;
		
		ClearList();
		sortInfos.Clear();
		_sortType = inSortType;
		List<string> defIDs = new List<string>();

		switch (inSortType)
		{
			case ESortType.AVATAR_ACCESSORIES:
				defIDs = AvatarAccessorySortChartData.GetDefIDs();
				for (int i = 0; i < defIDs.Count; ++i)
				{
					SortInfo s = new SortInfo();
					AvatarAccessorySortDef aaDef = AvatarAccessorySortChartData.GetDefWithDefID(defIDs[i]);
					ImageDef iDef = ImageChartData.GetDefWithDefID(aaDef.imageRef);
					string sortDisplayName = LocalizationChartData.GetString(aaDef.localizationRef);
					string sortID = defIDs[i];
					s.sortID = sortID;
					s.sortDisplayName = sortDisplayName;
					s.imageDef = iDef;
					s.sortDefName = aaDef.defName;
					sortInfos.Add(s);
				}

				// Without purchasable defs the counts come from the player's own items. With them
				// the counts come from that list.
				if(inPurchasableDefs == null)		// we check this, since in the menu, we can't call some bullshit methods (null bullshit errors), empty list to the rescue!
				{
					// Walks backwards so that RemoveAt does not shift entries not yet visited.
					for (int i = sortInfos.Count - 1; i >= 0; --i)
					{
						List<ClothingInfo> items = new List<ClothingInfo>();
						// In level 21886 the items come from the best dressed source and not from
						// the general avatar items.
						if (RoomManager.instance.CurrentLevelID == "21886")
							items = SharedUtils.GetAvatarItemsBestDressed(sortInfos[i].sortID);
						else
							items = SharedUtils.GetAvatarItems(sortInfos[i].sortID);
						if (items.Count == 0)	// remove the sorting info from the list if there are zero items to view in the Recycler
							sortInfos.RemoveAt(i);	// also done in the addpurchasable list
					}
				} else
				{
					for(int i = sortInfos.Count - 1; i >= 0; --i)
					{
						if (SharedUtils.GetAvatarItemCountWithSortTag(inPurchasableDefs, sortInfos[i].sortID) == 0)
							sortInfos.RemoveAt(i);
					}
				}
				break;
			// Pet categories use the avatar accessory sort chart, so they share its IDs and names.
			case ESortType.PET_ACCESSORIES:
				defIDs = AvatarAccessorySortChartData.GetDefIDs();
				for (int i = 0; i < defIDs.Count; ++i)
				{
					SortInfo s = new SortInfo();
					AvatarAccessorySortDef aaDef = AvatarAccessorySortChartData.GetDefWithDefID(defIDs[i]);
					ImageDef iDef = ImageChartData.GetDefWithDefID(aaDef.imageRef);
					string sortDisplayName = LocalizationChartData.GetString(aaDef.localizationRef);
					string sortID = defIDs[i];
					s.sortID = sortID;
					s.sortDisplayName = sortDisplayName;
					s.imageDef = iDef;
					s.sortDefName = aaDef.defName;
					sortInfos.Add(s);
				}

				if (inPurchasableDefs == null)		// we check this, since in the menu, we can't call some bullshit methods (null bullshit errors), empty list to the rescue!
				{
					for (int i = sortInfos.Count - 1; i >= 0; --i)
					{
						List<ClothingInfo> items = new List<ClothingInfo>();
						items = SharedUtils.GetPetItems(sortInfos[i].sortID);
						if (items.Count == 0)	// remove the sorting info from the list if there are zero items to view in the Recycler
							sortInfos.RemoveAt(i);	// also done in the addpurchasable list
					}
				}
				else
				{
					for (int i = sortInfos.Count - 1; i >= 0; --i)
					{
						if (SharedUtils.GetPetItemCountWithSortTag(inPurchasableDefs, sortInfos[i].sortID) == 0)
							sortInfos.RemoveAt(i);
					}
				}
				break;
			case ESortType.DEN_ACCESSORIES:
				defIDs = DenAccessorySortChartData.GetDefIDs();
				for (int i = 0; i < defIDs.Count; ++i)
				{
					SortInfo s = new SortInfo();
					DenAccessorySortDef daDef = DenAccessorySortChartData.GetDefWithDefID(defIDs[i]);
					ImageDef iDef = ImageChartData.GetDefWithDefID(daDef.imageRef);
					string sortDisplayName = LocalizationChartData.GetString(daDef.localizationRef);
					string sortID = defIDs[i];
					s.sortID = sortID;
					s.sortDisplayName = sortDisplayName;
					s.imageDef = iDef;
					s.sortDefName = daDef.defName;
					sortInfos.Add(s);
				}

				if (inPurchasableDefs == null)
				{
					for (int i = sortInfos.Count - 1; i >= 0; --i)
					{
						List<DenAccessoryInfo> items = SharedUtils.GetDenItems(sortInfos[i].sortID);
						// Den lookups may return null, which counts the same as zero items.
						if (items == null || items.Count == 0)
							sortInfos.RemoveAt(i);
					}
				} else {
					for (int i = sortInfos.Count - 1; i >= 0; --i)
					{
						if (SharedUtils.GetDenItemCountWithSortTag(inPurchasableDefs, sortInfos[i].sortID) == 0)
							sortInfos.RemoveAt(i);
					}
				}
		
				break;

		}

		BuildList();
	}
	private void ClearList()
	{
		SharedUtils.DestroyChildren(grid.transform);
		_sortButtons.Clear();
	}
	public void BtnClicked()
	{
		if (gameObject.activeSelf)
			SharedUtils.SetActiveUI(gameObject, false);
		else
			SharedUtils.SetActiveUI(gameObject, true);

		CoreSharedUtils.ClearAssets(false, false);
	}
	private void BuildList()
	{
		// The grid is hidden while buttons are added and shown again once depth and width are set.
		SharedUtils.SetActiveUI(grid.gameObject, false);

		// The grid orders its children by name. This matches the buttons only if each button's
		// name is its sortDefName, which the selection loop below also relies on.
		grid.sorting = UIGrid.Sorting.Alphabetic;

		// Sorted by sortDefName, not by display name, so the order does not depend on the
		// language.
		sortInfos.Sort(Sort_Alphabetic);
		for (int i = 0; i < sortInfos.Count; ++i)
		{
			var sortButton = SharedUtils.Instance(sortButtonPrefab) as UI_Btn_SortItem;
			sortButton.transform.parent = grid.transform;
			sortButton.transform.localPosition = CoreSharedUtils.Zero;
			sortButton.transform.localScale = CoreSharedUtils.One;
			sortButton.transform.localRotation = CoreSharedUtils.Identity;

			if (buttonClickSoundOverride != null)
			{
				UIButton uiButton = sortButton.GetComponent<UIButton>();
				if (uiButton)
				{
					uiButton.clickAudioSource = buttonClickSoundOverride;
				}
			}

			// Turned off then on so the button's enable logic runs after it has been parented and
			// reset.
			SharedUtils.SetActiveUI(sortButton.gameObject, false);
			SharedUtils.SetActiveUI(sortButton.gameObject, true);

			ImageDef imageDef = sortInfos[i].imageDef;

			sortButton.Setup(imageDef, sortInfos[i].sortDefName, this, sortInfos[i].sortDisplayName);
			_sortButtons.Add(sortButton);
		}

		// this forces the repositioning of the sorting list bar
		for (int i = 0; i < grid.transform.childCount; ++i)
		{
			Transform t = grid.transform.GetChild(i);
			// Selects the button whose object name equals the first sortDefName. No force sort, so
			// no filter message is sent unless a recycler or the best dressed level calls for it.
			if (sortInfos.Count > 0)
			{
				if (sortInfos[0].sortDefName == t.name)
				{
					UI_Btn_SortItem s = t.GetComponent<UI_Btn_SortItem>();
					SetSelectedButton(s, false);
					break;
				}
			}
		}

		SetDepth(sortInfos);
		GCR.instance.StartCoroutine(SetGridWidth());
		SharedUtils.SetActiveUI(grid.gameObject, true);
	}
	private IEnumerator SetGridWidth()
	{
		// With 10 or more categories the cell width is fixed at 100.
		if (sortInfos.Count >= 10) // > than just them left/right arrows?
			grid.cellWidth = 100; 

		grid.repositionNow = true;

		// Waits two frames so the grid can reposition before the first button is clicked.
		yield return null;
		yield return null;

		if (_sortButtons.Count > 0)
			ButtonClick(_sortButtons[0]);
	}
	private void ButtonClickSelected()
	{
		if (selectedButton != null)
		{
			selectedButton.OnClick();
		}
	}
	/// <summary>
	/// A new button becomes the selection and gets its own OnClick. Clicking the selected button
	/// again goes to its UI_Btn_Master_02 component instead. A null argument clicks the current
	/// selection again.
	/// </summary>
	public void ButtonClick(UI_Btn_SortItem inSortButton)
	{
		if (inSortButton != null)
		{
			if (selectedButton != inSortButton)
			{
				selectedButton = inSortButton;
				ButtonClickSelected();
			}
			else
			{
				var uiBtnMaster02 = selectedButton.GetComponent<UI_Btn_Master_02>();
				if (uiBtnMaster02 != null)
					uiBtnMaster02.OnClick();
			}
		}
		else
		{
			ButtonClickSelected();
		}
	}
	private void SetDepth(List<SortInfo> inSortedList)
	{
		List<UI_Btn_SortItem> uis = new List<UI_Btn_SortItem>();
		for (int count = 0; count < inSortedList.Count; ++count)
		{
			Transform t = grid.transform.FindChildByName(inSortedList[count].sortDefName);
			UI_Btn_SortItem s = t.GetComponent<UI_Btn_SortItem>();
			uis.Add(s);
		}
	}
	public override void MUpdate()
	{
		base.MUpdate();
		
		// In the den, retried every frame until a button is selected, picking the alphabetically
		// first category.
		if (_sortType == ESortType.DEN_ACCESSORIES && selectedButton == null)	// kind of nutty, the sort buttons spawn but nothing is checked, so , we can check in the den, im sorry. 
		{
			// ensure something is always selected (mmmm more bandaids)
			sortInfos.Sort(Sort_Alphabetic);
			for (int i = 0; i < grid.transform.childCount; ++i)
			{
				Transform t = grid.transform.GetChild(i);
				if (sortInfos[0].sortDefName == t.name)
				{
					UI_Btn_SortItem s = t.GetComponent<UI_Btn_SortItem>();
					if (s != null)
					{
						ButtonClick(s);
						break;
					}
				}
			}
		}
		// The category label is shown only while the grid has buttons.
		if (_catController && _catController.categoryLabelParent != null)
			SharedUtils.SetActiveUI(_catController.categoryLabelParent.gameObject, grid.transform.childCount > 0);
	}
	public void ReSort(bool inForceSort)
	{
		SetSelectedButton(selectedButton, inForceSort);
	} 
	public void SetSelectedButton(UI_Btn_SortItem inSelectedButton, bool inForceSort)
	{
		// With no buttons the selection is cleared. A null argument falls back to the first
		// button.
		if (_sortButtons.Count == 0)
		{
			selectedButton = null;
			return;
		}
		
		if (inSelectedButton == null)	// do a defual the first item
			inSelectedButton = _sortButtons[0];
		
		selectedButton = inSelectedButton;

		// sort when forced, in the den while recycling, in the avatar recycler or in the best dressed room
		bool inDen = UI_DenCustomize.instance != null && UI_Window_RecycleItem.instance != null;
		bool inAvatarRecycler = UI_AvatarCustomizer.instance != null && UI_AvatarCustomizer.instance.windowClothing != null && UI_Window_RecycleItem.instance != null;
		bool inBestDressed = RoomManager.instance.CurrentLevelID == "21886";
		// this is a pretty sloppy way of handling sorting. Ugh, ok so, in the avatar customization menu, the sorting is already filtered, and we don't want to sort those, we just want 
		// to know what sorting label is selected. For the recyclers though, we want to run a CheckItemInfos, which then runs the FilteredItems. When we moved to Click, the add/remove items message loop was throwing back 
		// to the menu thinking its still doing that. This doesn't work, and I didn't realize it (sigh)
		if ( inForceSort || inDen || inAvatarRecycler || inBestDressed)
			CoreMessageManager.SendMessageOld("SortListFilterItems", new object[0]);
	}
	/// <summary>
	/// Clears both the stored selection and each button's selected flag.
	/// </summary>
	public void SetNoneSelected()
	{
		selectedButton = null;
		for (int i = 0; i < SortButtons.Count; ++i)
		{
			SortButtons[i].selected = false;
		}
	}
	public void Reset(bool isRecycle = false)
	{
		if(_setup)
		{
			_setup = false;
			Setup(_sortType, isRecycle);
		}
	}
	public int Sort_Alphabetic(SortInfo a, SortInfo b)
	{
		string aName = a.sortDefName;
		string bName = b.sortDefName;
		return string.Compare(aName, bName);
	}
}
