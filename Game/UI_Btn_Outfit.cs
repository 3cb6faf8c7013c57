/*
 * Represents one saved outfit, or the "add outfit" slot, in the outfits window. In set mode Setup
 * builds a small preview avatar from the viewer's avatar wearing this outfit's accessories. A
 * click in that mode runs a coroutine that clears what the viewer's avatar wears, equips this
 * outfit's list, and asks the clothing window to refresh. In add mode a click asks the outfits
 * window for a new outfit button. UpdateIsCurrentOutfit marks this button selected when the
 * player's attached accessories match its list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_Btn_Outfit : ManagedBehaviour 
{
	public enum MODE
	{
		set,
		add,
	}
	public MODE mode;
	public GameObject groupSet;
	public GameObject groupAdd;

	public UILabel label; 
	public Transform avatarParent;

	private ActorBase _spawnedAvatar;
	private bool _spawningOutfit;
	
	private UI_Window_Outfits _outfitWindow;
	private UI_Window_AvatarClothing _clothingWindow;
	public GameObject groupSelected;
	public GameObject groupLoading;

	public bool avatarLoaded { get; private set; }
	private List< ClothingInfo > _accessories; 
	public List< ClothingInfo > Accessories
	{
		get
		{
			return _accessories; 
		}
	}

	private int _index; 
	public int index 
	{
		get
		{
			return _index; 
		}
		set
		{
			_index = value; 
		}
	}
	
	override public void MUpdate()
	{
		base.MUpdate();

		// Evaluated every frame, so a later change of mode switches the visible group without
		// another call.
		CoreSharedUtils.SetActive( groupSet, mode == MODE.set );
		SharedUtils.SetActiveUI( groupAdd, mode == MODE.add );
	}
	
	public void Setup( UI_Window_Outfits inWindow, MODE inMode, int Index, List< ClothingInfo > inAccessories ) 
	{
		mode = inMode;

		// The clothing window is found among the parents, not passed in, so this button must sit
		// inside one.
		_clothingWindow = GetComponentInParent<UI_Window_AvatarClothing>();
		_outfitWindow = inWindow;
		_accessories = inAccessories; 
		_index = Index;

		switch( mode )
		{
		case MODE.set:
			UpdateName( _index );

			DestroyAvatar();
			SpawnAvatar();
			break;
		case MODE.add:
			break;
		}

		// Gives a name that falls as the index rises: index 3 gives 9996 and "Outfit: -9996";
		// index -1 is replaced by "AddOutfit".
		int reverseIndex = 9999 - _index;
		string buttonName = "Outfit: -" + reverseIndex.ToString("0000");
		if( _index == -1)
		{
			buttonName = "AddOutfit";
		}

		gameObject.name = buttonName;
	}
	
	public void BtnClicked_Outfit()
	{
		if( mode == MODE.add)
		{
			_outfitWindow.SpawnOutfitButton(); 
		}
		else if( mode == MODE.set )
		{
			// The flag blocks a second coroutine from repeated clicks and is cleared on every exit
			// path of SpawnAccessories.
			if (_spawningOutfit == false)
			{
				_spawningOutfit = true;
				StartCoroutine( SpawnAccessories() );
			}
		}
	}
	
	IEnumerator SpawnAccessories()
	{
		_outfitWindow.SetSelectedOutfit( this );

		UI_AvatarViewer.instance.spawnedAvatar.info.EquippedAccessories.Clear();
		UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories( ActorMeshAccessoryAttachPoint.All );
		// After each yield the button may have been destroyed; Unity's overloaded == makes this ==
		// null true in that case, and the coroutine stops.
		yield return null;
		
		if( this == null )
		{
			_spawningOutfit = false;
			yield break;
		}

		CoreSharedUtils.ClearAssets();

		yield return null;
		
		if( this == null )
		{
			_spawningOutfit = false;
			yield break;
		}

		for (int i = 0; i < _accessories.Count; ++i)
		{
            // Null entries in the outfit list are skipped rather than equipped.
            if (_accessories[i] == null)
            {
                continue;
            }

			UI_AvatarViewer.instance.spawnedAvatar.info.SetEquipped( _accessories[ i ], true );
		}

		UI_AvatarViewer.instance.spawnedAvatar.info.ApplyChangesToRegisteredActors();

		//Resize Menu
		if( _accessories.Count > 0 )
		{
			GCR.instance.StartCoroutine( _clothingWindow.UpdateTRButtons() );
		}

		//Update Clothing
		GCR.instance.StartCoroutine( _clothingWindow.UpdateActiveAccessorySet() );

		// The clothing window's close button is re-enabled only once equipping has finished.
		_clothingWindow.closeButton.enabled = true;
		_spawningOutfit = false;
	}

	public void BtnClicked_DeleteOutift()
	{
		AJPWWindowManager.QueuePopupYesNo( LocalizationChartData.GetString( "34443" ) , string.Empty , OnConfirmDeleteOutfit,
			LocalizationChartData.GetString( "19638" ), LocalizationChartData.GetString( "2561" ) );
	}

	private void OnConfirmDeleteOutfit( string inButton )
	{
		// Only the "btn_yes" answer deletes; any other button just closes the popup.
		if( inButton == "btn_yes" )
		{
			_outfitWindow.DeleteOutfit( _index, true );
		}
	}
	
	public void UpdateName( int inIndex )
	{
		if( mode == MODE.set )
		{
			// In add mode the label is left untouched.
			label.text = "Outfit " + inIndex;
		}
	}
	
	public void SetSelected( bool inBool )
	{
        SharedUtils.SetActiveUI( groupSelected, inBool );

		if( inBool)
		{
			// Selecting registers this button with the window; deselecting does not clear
			// currentSelectedOutfit.
			_outfitWindow.currentSelectedOutfit = this;
		}
	}
	
	public void DestroyAvatar()
	{
		if( _spawnedAvatar != null )
		{
			Destroy( _spawnedAvatar.gameObject );
			_spawnedAvatar = null; 
 			avatarLoaded = false; 
		}
	}

	public void SpawnAvatar()
	{
		// The preview is built from the viewer avatar's info through Clone, then dressed through
		// overrideAccessories.
		ActorInfo aInfo = UI_AvatarViewer.instance.spawnedAvatar.avatarInfo.Clone();

		_spawnedAvatar = AvatarManager.CreateAvatarNow( "26494", aInfo, Vector3.zero, Quaternion.identity, delegate(ActorInfo avatarBase) 
		{
			// Once the avatar has loaded, its effects are switched off for the preview.
			_spawnedAvatar.transform.SetActiveFXRecursively( false );});

		_spawnedAvatar.transform.parent = avatarParent;

		AvatarDef avatarDef = aInfo.def as AvatarDef;
		
		//Set Rotation
		SharedUtils.SetDaisRotation(_spawnedAvatar.transform, aInfo.def , true );

		// Scale and position come from the avatar definition's UI values, and the layer is set to
		// avatarParent's layer.
		_spawnedAvatar.transform.localScale = new Vector3( avatarDef.uiScale, avatarDef.uiScale, avatarDef.uiScale ) ;
		_spawnedAvatar.transform.localPosition = avatarDef.uiPosition;

		_spawnedAvatar.transform.SetLayer( avatarParent.gameObject.layer );

		_spawnedAvatar.overrideAccessories = _accessories; 
	}

	public void UpdateIsCurrentOutfit()
	{
		List< ClothingInfo > info = UI_AvatarViewer.instance.spawnedPlayer.GetAllAttachedAccessoryInfos();
		// Lists of different length never change selection. For equal lengths, outfit [A,B]
		// against worn [B,A] gives 2 of 2 and selects, while [A,B] against [A,C] gives 1 of 2 and
		// deselects.
		if( _accessories.Count == info.Count )
		{
			bool select = false; 
			int numAccToCount = 0; 
			for( int i = 0; i < _accessories.Count; ++i )
			{
				if( info.Contains( _accessories[ i ] ) )
				{
					numAccToCount++; 
				}
			}

			select = numAccToCount == _accessories.Count; 

			SetSelected( select );
		}
	}
}//class
