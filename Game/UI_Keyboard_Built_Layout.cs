/*
 * Holds the keys built for one keyboard layout and its background, and reskins them all at once.
 * Shift reads as on while capsLock is set.
 */
using UnityEngine;
using System.Collections.Generic;


public class UI_Keyboard_Built_Layout : MonoBehaviour
{
	#region Members

	public KeyboardType 	layoutType;
	public Transform 		parentTransform;
	[System.NonSerialized] public List<UI_Keyboard_Key> builtKeys = new List<UI_Keyboard_Key>();	

	public UISprite			backgroundSprite;
	public UIAnchor			anchor;

	private bool 			_shiftState = false;
	[System.NonSerialized] public bool 			capsLock = false;

	#endregion
	#region Properties

	public bool shiftState
	{
		get
		{
			// The setter writes only _shiftState, so clearing shift leaves caps lock in force.
			return capsLock || _shiftState;
		}
		set
		{
			_shiftState = value;
		}
	}

	#endregion
	#region Public Methods

	public void ApplySkin( UI_Keyboard_Skin inSkin )
	{
		// A null skin changes nothing. Otherwise the background and every key in builtKeys take
		// the skin's atlas and sprites.
		if( inSkin == null )
			return;

		/// BG
		backgroundSprite.atlas = inSkin.skinAtlas;
		backgroundSprite.spriteName = inSkin.GetTextureForSkinID( KeyboardSkinID.KeyboardBackground ).name;

		/// Keys
		for( int i=0; i<builtKeys.Count; i++ )
		{
			UI_Keyboard_Key builtKey = builtKeys[ i ];
			builtKey.ApplySkin( inSkin );
		}
	}

	#endregion
}
