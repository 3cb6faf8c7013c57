/*
 * Runs an outfit picker that sits on top of the avatar clothing window. On open it swaps the UI
 * groups and remembers the clothing window's accessory sort choice. It also builds an add button
 * plus one button per saved outfit, and OnClose undoes each of those changes. Saved outfits are
 * arrays of inventory ids held by UserInfo.Me. A button's index must match its position in
 * _outfitButtonList and its saved outfit slot, so deletion renumbers the buttons. After any
 * change, RepositionOutfits lays out the table, resets the scroll view and recomputes which button
 * is selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_Outfits : AJPWWindow
{
	public GameObject[] groupOutfitMenuOn;
	public GameObject[] groupOutfitMenuOff;
	public UI_Btn_Outfit outfitButtonPrefab;
	public UITable table;
	public UIScrollView scrollView;

	/// <summary>
	/// Holds only set-mode buttons in saved-outfit order; the add button is a table child but is
	/// never added here, which keeps list position equal to button index.
	/// </summary>
	public List<UI_Btn_Outfit> _outfitButtonList;
	public UI_Btn_Outfit currentSelectedOutfit;

	public UI_Btn_SortItem lastSorted;
	public UI_Window_AvatarClothing clothingWindow;

	[RootSelector( "Max Free Outfits", "GlobalChartData", false, false )]
	public string maxFreeOutfitsDefId;
	/// <summary>
	/// Read on each open with a default of 0, so when the chart lookup misses, every new outfit is
	/// refused because OutfitCount &gt;= 0.
	/// </summary>
	private int _maxFreeOutfits;

	protected override void OnOpen()
	{
		base.OnOpen();

		_maxFreeOutfits = GlobalChartData.GetIntWithDefID( maxFreeOutfitsDefId, 0 );

		// Captured before SetNoneSelected clears the sort list below, so OnClose can put the same
		// sort button back.
		lastSorted = clothingWindow.sortListAccessories.selectedButton;

		CoreSharedUtils.SetActiveUIGroup( groupOutfitMenuOn, true );
		CoreSharedUtils.SetActiveUIGroup( groupOutfitMenuOff, false );

		UI_AvatarViewer.instance.MoveToOutfit();

		// Clearing first keeps a reopened window from stacking a second set of buttons on the old
		// ones.
		ClearOutfitButtons();
		BuildOutfitButtons();

		clothingWindow.sortListAccessories.SetNoneSelected();
		SharedUtils.SetActiveUI( clothingWindow.gridR.gameObject, false );
	}
	protected override void OnClose()
	{
		base.OnClose();

		CoreSharedUtils.SetActiveUIGroup( groupOutfitMenuOn, false );
		CoreSharedUtils.SetActiveUIGroup( groupOutfitMenuOff, true );

		clothingWindow.sortListAccessories.SetSelectedButton( lastSorted, true );

		UI_AvatarViewer.instance.MoveToTopRight();

		SharedUtils.SetActiveUI( clothingWindow.gridR.gameObject, true );
	}

	private void BuildOutfitButtons()
	{
		SpawnAddButton();

		int count = UserInfo.Me.OutfitCount;
		for( int i = 0; i < count; i++ )
		{
			int[] outfitInvIds = UserInfo.Me.GetOutfit( i );
			List<ClothingInfo> outfit = new List<ClothingInfo>();
			for( int j = 0; j < outfitInvIds.Length; j++ )
			{
				ClothingInfo info = UserInfo.Me.User.GetAvatarAccessoryByInvId( outfitInvIds[j] );
				if( info != null )
				{
					outfit.Add( info );
				}
			}

			//Will delete an outfit slot if its items are fully missing
			if( outfit.Count == 0 )
			{
				DeleteOutfit( i, false );
				// Example: with 3 outfits where slot 1 has no owned items, slot 1 is removed and
				// count becomes 2. Because i is stepped back, the outfit that moved into slot 1 is
				// read next, so each button's index still matches its saved slot.
				count--; i--;
			}
			else
			{
				UI_Btn_Outfit outfitButton = SharedUtils.Instantiate<UI_Btn_Outfit>( outfitButtonPrefab );
				outfitButton.transform.parent = table.transform;
				outfitButton.transform.localPosition = CoreSharedUtils.Zero;
				outfitButton.transform.localRotation = CoreSharedUtils.Identity;
				outfitButton.transform.localScale = CoreSharedUtils.One;
				outfitButton.Setup( this, UI_Btn_Outfit.MODE.set, i, outfit );
				_outfitButtonList.Add( outfitButton );
			}
		}

		GCR.instance.StartCoroutine( RepositionOutfits() );
	}
	public void SpawnOutfitButton()
	{
		List<ClothingInfo> equippedItems = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.EquippedAccessories;

		//Prevent making dupes, the key here is that the array order has to be the same
		for( int j = 0; j < _outfitButtonList.Count; j++ )
		{
			// Order matters: the same ids in a different order count as a different outfit.
			bool areSame = _outfitButtonList[j].Accessories.Count == equippedItems.Count;
			if( areSame )
				for( int i = 0; i < _outfitButtonList[j].Accessories.Count && areSame; i++ )
				{
					areSame = _outfitButtonList[j].Accessories[i].invId == equippedItems[i].invId; 
				}


			if( areSame )
			{
				AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "35206" ), string.Empty, null, null );
				return;
			}
		}


		if( UserInfo.Me.OutfitCount >= _maxFreeOutfits )
		{
			AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "19634" ), string.Empty, null, null );
			return;
		}

		int count = _outfitButtonList.Count;
		// Appending keeps the new button's index equal to the slot AddOutfit appends to, as long
		// as the list mirrors the saved outfits.
		int buttonIndex = count;

		if( equippedItems.Count == 0)
		{
			AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "19637" ), LocalizationChartData.GetString( "18154" ), null, null );
			return;
		}

		int[] listOfIds = new int[equippedItems.Count];
		for( int i = 0; i < equippedItems.Count; i++ )
		{
			listOfIds[i] = equippedItems[i].invId;
		}

		UserInfo.Me.AddOutfit( listOfIds, true );

		UI_Btn_Outfit outfitButton = SharedUtils.Instantiate<UI_Btn_Outfit>( outfitButtonPrefab );
		outfitButton.transform.parent = table.transform;
		outfitButton.transform.localPosition = CoreSharedUtils.Zero;
		outfitButton.transform.localRotation = CoreSharedUtils.Identity;
		outfitButton.transform.localScale = CoreSharedUtils.One;
		outfitButton.Setup( this, UI_Btn_Outfit.MODE.set, buttonIndex, equippedItems );
		
		_outfitButtonList.Add( outfitButton );
		SetSelectedOutfit( outfitButton );

		GCR.instance.StartCoroutine( RepositionOutfits() );
	}
	private void SpawnAddButton()
	{
		UI_Btn_Outfit outfitButton = SharedUtils.Instantiate<UI_Btn_Outfit>( outfitButtonPrefab );
		outfitButton.transform.parent = table.transform;
		outfitButton.transform.localPosition = CoreSharedUtils.Zero;
		outfitButton.transform.localRotation = CoreSharedUtils.Identity;
		outfitButton.transform.localScale = CoreSharedUtils.One;
		outfitButton.Setup( this, UI_Btn_Outfit.MODE.add, -1, null );
	}
	
	private void ClearOutfitButtons()
	{
		// Unity's Destroy takes effect after the frame, so childCount and GetChild stay stable
		// through this loop, and the add button is removed too.
		for( int i = 0; i < table.transform.childCount; i++ )
		{
			Transform t = table.transform.GetChild( i );
			if( t == null )
				continue;

			Destroy( t.gameObject );
		}

		_outfitButtonList.Clear();
	}
	public void DeleteOutfit( int inIndex, bool deleteButton )
	{
		UserInfo.Me.RemoveOutfit( inIndex, true );

		// BuildOutfitButtons passes false because the empty outfit never got a button.
		if( deleteButton )
		{
			GameObject buttonToDestroy = _outfitButtonList[inIndex].gameObject;
			_outfitButtonList.RemoveAt( inIndex );
			Destroy( buttonToDestroy );
			// Renumbering after RemoveAt keeps SetSelectedOutfit's index lookup pointing at the
			// right button.
			ReorderButtonIndexes();
			GCR.instance.StartCoroutine( RepositionOutfits() );
		}
	}
	private void ReorderButtonIndexes()
	{
		for( int i = 0; i < _outfitButtonList.Count; i++ )
		{
			_outfitButtonList[i].index = i;
			_outfitButtonList[i].UpdateName( i );
		}
	}
	IEnumerator RepositionOutfits()
	{
		table.repositionNow = true;
		table.sorting = UITable.Sorting.Alphabetic;

		// The short wait lets the table finish its reposition before the scroll view is reset
		// against the new layout.
		yield return new WaitForSeconds( 0.1f );

		scrollView.ResetPosition();
		
		UpdateCurrentSelected();
	}

	public void SetSelectedOutfit( UI_Btn_Outfit inOutfitButton )
	{
		SetAllUnselected();
		// Looks the button up by its index, so this relies on ReorderButtonIndexes having kept
		// indexes in step with the list.
		_outfitButtonList[inOutfitButton.index].SetSelected( true );
		currentSelectedOutfit = inOutfitButton;
	}
	private void SetAllUnselected()
	{
		for( int i = 0; i < _outfitButtonList.Count; i++ )
		{
			_outfitButtonList[i].SetSelected( false );
		}
		currentSelectedOutfit = null;
	}
	private void UpdateCurrentSelected()
	{
		// This also nulls currentSelectedOutfit. The loop then stops at the first button whose
		// groupSelected is active, or once currentSelectedOutfit becomes non-null. Otherwise it
		// asks each button in turn to check whether it is the current outfit.
		SetAllUnselected();
		for( int i = 0; i < _outfitButtonList.Count; i++ )
		{
			//If they are new picks, no need to continue finding
			if( _outfitButtonList[i].groupSelected.activeSelf )
				return;
			else if( currentSelectedOutfit != null)
				return;

			_outfitButtonList[i].UpdateIsCurrentOutfit();
		}
	}
}
