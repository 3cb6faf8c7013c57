using System;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Photo album tile; index -1 marks a placeholder that loads no photo and can never be selected.
/// </summary>
[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_PhotoAlbum_Item : ManagedBehaviour
{
	/// <summary>
	/// The photo for the item
	/// </summary>
	public UITexture texturePhoto = null;

	/// <summary>
	/// The selected group
	/// </summary>
	public GameObject groupSelected = null;

	/// <summary>
	/// The index of the item
	/// </summary>
	private int _index = -1;

	/// <summary>
	/// Whether the item is selected
	/// </summary>
	public bool isSelected = false;

	/// <summary>
	/// The main album window that all selected items will be recorded
	/// </summary>
	private UI_Window_PhotoAlbum _album = null;

	/// <summary>
	/// The index of this item
	/// </summary>
	public int index
	{
		get
		{
			return _index;
		}
	}

	/// <summary>
	/// The panel
	/// </summary>
	public UIPanel panel = null;
	
	/// <summary>
	/// The target for the animation
	/// </summary>
	public Transform tweenRotTarget = null;

	/// <summary>
	/// The loading copy
	/// </summary>
	public GameObject groupLoading = null;

	/// <summary>
	/// Sets up this button with the correct image
	/// </summary>
	/// <param name="inIndex">The index</param>
	public void Setup( UI_Window_PhotoAlbum inAlbum, int inIndex )
	{
		// store the album
		_album = inAlbum;
		
		// store our index
		_index = inIndex;
		
		// for debugging
		gameObject.name = "Photo_" + _index.ToString();
		
		// dont load placeholders
		if( _index == -1 )
		{
			// Placeholders keep no texture, so BtnClicked ignores them.
			texturePhoto.mainTexture = null;
			return;
		}
		
		// set the texture for the photo
		if( texturePhoto.mainTexture != UI_Window_JamCam.pictureRoll[ _index ] )
		{
			// The active photo count rises only when a different, non-null texture is assigned, so
			// setting up the same photo twice counts it once.
			texturePhoto.mainTexture = UI_Window_JamCam.pictureRoll[ _index ];

			// for stats
			if( texturePhoto.mainTexture != null )
			{
				UI_Window_PhotoAlbum.activePhotos++;
			}
		}
	}

	/// <summary>
	/// Handles when this button is clicked
	/// </summary>
	public void BtnClicked()
	{
		// Tiles without a photo do nothing in any album mode.
		if( texturePhoto.mainTexture == null )
		{
			return;
		}


		// default mode
		if( _album.mode == UI_Window_PhotoAlbum.AlbumMode.Default )
		{
			// open the photo
			_album.FocusImage( texturePhoto.mainTexture );
		}
		// delete mode
		else if( _album.mode == UI_Window_PhotoAlbum.AlbumMode.Delete )
		{
			// toggle selected state
			SetSelected( !isSelected );
		}
	}
	
	/// <summary>
	/// Sets whether this button is selected or not
	/// </summary>
	/// <param name="inBool">If set to <c>true</c> in bool.</param>
	public void SetSelected( bool inBool )
	{
		// no clicking on placeholders
		bool set = inBool;
		// A placeholder is always deselected and removed from the album list even when selection
		// is requested.
		if( _index == -1 )
		{
			set = false;
		}
		
		SharedUtils.SetActiveUI( groupSelected, set );

		// animation
		transform.DOScale( new Vector3( .8f, .8f, 1.0f ), 1 ).ChangeStartValue( new Vector3( 1.2f, 1.2f, 1.0f ) ).SetEase( SingletonManagerBase<GameUIManager>.instance.squiggle );
			
		// update the bool
		isSelected = set;

		// add or remove from the album list
		if( set )
		{
			_album.AddToSelectedItemList( this );
		}
		else
		{
			_album.RemoveFromSelectedItemList( this );
		}
	}
	
	/// <summary>
	/// Sets whther we are loading or not
	/// </summary>
	/// <param name="inLoading">Whether we should be loading or not</param>
	public void Loading( bool inBool )
	{
		SharedUtils.SetActiveUI( groupLoading, inBool );
	}
	
	/// <summary>
	/// Tweens the in.
	/// </summary>
	/// <param name="itemIndex">Index of the item.</param>
	public void TweenIn( int itemIndex )
	{
		// set time
		float tweenDelta = UnityEngine.Random.Range ( 0.2f, 0.6f );
		
		// angle
		Vector3 rotation;
		
		// if even
		if( itemIndex % 2 == 0)
		{
			// Even items tilt between -15 and 0 degrees and odd ones between 0 and 15, so
			// neighbouring tiles lean in opposite directions.
			rotation = new Vector3( 0.0f, 0.0f, UnityEngine.Random.Range( -15.0f, 0.0f ) );
		}
		// if odd
		else
		{
			rotation = new Vector3( 0.0f, 0.0f, UnityEngine.Random.Range( 0.0f, 15.0f ) );
		}
		
		// tween rotation
		tweenRotTarget.DORotate( rotation, tweenDelta, RotateMode.Fast ).ChangeStartValue( Vector3.zero );

		// tween alpha
		panel.DOFade( 1, tweenDelta ).ChangeStartValue( 0 );
	}
}
