/*
 * One on-screen keyboard key: its background, label and icon, and its pressed-state DOTween
 * animation. Presses, holds and double clicks go to KeyboardManager. Setup must run before
 * ApplySkin, because ApplySkin reads keyInfo and _input, and ScaleDwn restores the depths and
 * colour that Setup records. An InputField key becomes the chat text field. A key whose keyInfo
 * carries popup keys builds child keys on hold and destroys them on release.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UI_Keyboard_Key : MonoBehaviour
{
	#region Members

	public AnimationCurve bgTweenCurve;

	public UISprite 		bgSprite;
	public UILabel			label;
	public UISprite			textureSprite;
	public UIButton			button;
	public BoxCollider 		boxCollider;
	public Transform		scale; // needed because localScale doesn't tween proper z values

	[System.NonSerialized] public	KeyboardKeyInfo keyInfo;
					public 	UI_Keyboard_Skin keySkin;
					public 	bool 	isPopup = false;

					private bool	_isSetup = false;
					private float	_holdScale = 0;

					private int 	_bgDepth;
					private int 	_labelDepth;
					private int		_textureDepth;

 					private Color	_defaultLabelColor;

					private bool	_isShiftKey = false;
					private bool 	_isTexture = false;
					private bool 	_isInput = false;

					private Color	_colorKeyPressed;
					private Color	_colorInlineInputText;

	public GameObject groupIsInput;
					UIInputAJ 		_input;

	[Header("Popup Keys")]
	public GameObject groupPopupKeys;
        public   UITable 		gridPopupKeys;		
					bool 			_popupKeysOn = false;
					
	#endregion

	#region Unity Methods 

	void OnEnable()
	{
		// Zero-length tweens put the key back at rest scale and height, so a key disabled
		// mid-press reappears unpressed.
		scale.DOScale( 1, 0f ).SetEase(Ease.Linear);
		scale.DOLocalMoveY( 0, 0f ).SetEase(Ease.Linear);
		// _defaultLabelColor holds a meaningful value only after Setup.
		if( _isSetup == true )
		{
			label.color = _defaultLabelColor;
		}
	}

	void Update()
	{
		if( _isInput == true )
		{
			// Reapplied every frame for the input field, keeping the text 15 units in from the
			// background's left edge.
			label.leftAnchor.absolute = 15;
		}
	}

	#endregion
	#region Public Methods

	public void ResizeHeight( float inHeight )
	{
		bgSprite.height = (int)inHeight;
		// The icon is 20 units shorter than the background.
		textureSprite.height = (int)inHeight - 20;
	}

	public void ResizeWidth( float inWidth )
	{
		float currWidth = bgSprite.width;
		bgSprite.width = (int)inWidth;
		// Integer division, so an odd width such as 161 gives an offset of -80.
		bgSprite.transform.localPosition = new Vector3( -bgSprite.width / 2, 0, 0 );

	    var uiRoot = GetComponentInParent<UIRoot>();
		// Converts half the width change to world units through the root's scale. For example,
		// going from 100 to 160 at root scale 0.002 shifts the key 30 UI units, or 0.06 world
		// units.
		transform.position = transform.position + new Vector3( ( bgSprite.width - currWidth ) / 2 * uiRoot.transform.localScale.x, 0, 0 );
		label.width = bgSprite.width - 30;
		boxCollider.size = new Vector3( bgSprite.width, bgSprite.height, 1 );
		textureSprite.width = (int)inWidth;
	}
	
	public void Setup( KeyboardKeyInfo inKeySetup )
	{
		keyInfo = inKeySetup;
		label.text = keyInfo.keyString;

		// Saved so ScaleDwn can restore the depths after ScaleUp raises them to 100–102.
		_bgDepth = bgSprite.depth;
		_labelDepth = label.depth;
		_textureDepth = textureSprite.depth;

		_defaultLabelColor = label.color;

		// Popup keys keep the collider size they had before Setup.
		if( keyInfo.isPopupKey == false )
		{
			boxCollider.size = new Vector3( bgSprite.width, bgSprite.height, 1 );
		}

		name = "Keyboard Key (" + keyInfo.keyString + ")";
		_isShiftKey = keyInfo.command == KeyboardKeyCommand.Shift;
		_isInput = inKeySetup.command == KeyboardKeyCommand.InputField;

		SharedUtils.SetActiveUI( groupIsInput, false );
		
		if( _isInput == true )
		{
			// Moves the collider one unit along negative z. Its GameObject also receives the
			// UIInputAJ added next.
			boxCollider.transform.localPosition = new Vector3( 0, 0, -1 );

			_input = boxCollider.gameObject.AddComponent<UIInputAJ>();

			/// Pass required items to input
			_input.label = label;
			_input.label.effectStyle = UILabel.Effect.None;
			_input.Init( false );
			_input.returnType = KeyboardReturnType.Submit;
			_input.keyboardType = KeyboardType.Chat;

			// Registers this field as the keyboard's chat input, the one KeyboardManager submits
			// from.
			KeyboardManager.instance.chatInputField = _input;
	
			_input.text = string.Empty;
			EventDelegate.Add( _input.onSubmit, OnInputSubmit );
			EventDelegate.Add( _input.onChange, OnInputChanged );	

			/// Change visuals
			bgSprite.height = 50;
			bgSprite.flip = UIBasicSprite.Flip.Nothing;
			label.text = string.Empty;
			label.alignment = NGUIText.Alignment.Left;
			label.pivot = UIWidget.Pivot.Left;
			label.leftAnchor.target = bgSprite.transform;
			SharedUtils.SetActiveUI( label.gameObject, true );
		}

		_isSetup = true;
	}

	#endregion
	#region Private - Input Events

	void OnInputSubmit()
	{
		// Clears the field only after the manager has handled the submit.
		KeyboardManager.instance.OnSubmitChat();
		BtnClicked_ClearInput();
	}

	void OnInputChanged()
	{
		// The group shows only while there is text. The label then narrows by 80 instead of 30: on
		// a 400-wide background, 320 rather than 370.
		SharedUtils.SetActiveUI( groupIsInput, _input.text != string.Empty );

		int inputWidth = bgSprite.width - 30;
		if( groupIsInput.activeSelf == true )
		{
			inputWidth = bgSprite.width - 80;
		}
		_input.label.width = inputWidth;
		KeyboardManager.instance.OnChatInputChanged( CommunicationMethod.Chat );
	}

	#endregion
	#region Public - Key Interaction

	public void OnHoldRelease( float inHoldTime )
	{
		KeyboardManager.KeyHoldRelease( keyInfo, inHoldTime );

		// Closes any popup row that OnHold opened.
		if( keyInfo.IsPopup == true )
		{
			ClearPopupKeys();
		}
	}

	public void OnHold( float inHoldTime )
	{
		KeyboardManager.KeyHold( keyInfo, inHoldTime );

		if( keyInfo.IsPopup == true )
		{
			// ShowPopupKeys is safe to call repeatedly, because the popup row is built only once
			// while _popupKeysOn is set.
			ShowPopupKeys();
		}
	}

	public void OnClick()
	{
		KeyboardManager.KeyPress( keyInfo );
	}

	public void OnDoubleClick()
	{
		KeyboardManager.DoubleKeyPress( keyInfo );
	}

	public void SimulateClick(bool inShifted)
	{
		// Runs until its first yield and then waits two end-of-frames before ScaleDwn, so the
		// pressed look shows for about two frames. ScaleUp and the key press happen in the
		// meantime.
		StartCoroutine( SimulateClickRoutine() );
		ScaleUp();
		KeyboardManager.KeyPress( keyInfo, inShifted );
	}

	IEnumerator SimulateClickRoutine()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ScaleDwn();
	}

	public void ScaleUp()
	{
		// Fixed high depths draw the pressed key above its neighbours. _colorKeyPressed comes from
		// the skin via ApplySkin.
		bgSprite.depth = 100;
		label.depth = 101;
		textureSprite.depth = 102;
		label.color = _colorKeyPressed;

		if( isPopup == false )
		{
			// Normal keys grow 2.5x, rise 30 units and bounce their background along bgTweenCurve.
			// Popup keys only grow to 1.1x.
			scale.DOScale( 2.5f, 0.2f ).SetEase(Ease.Linear);
			scale.DOLocalMoveY( 30, 0.2f ).SetEase(Ease.Linear);
			bgSprite.transform.DOLocalMoveY( -10, 0.4f ).SetEase( bgTweenCurve ).ChangeStartValue( Vector3.zero );
		}
		else
		{
			transform.DOScale( 1.1f, 0.1f ).SetEase(Ease.Linear).ChangeStartValue( 1 );
		}
	}

	public void ScaleDwn()
	{
		bgSprite.depth = _bgDepth;
		label.depth = _labelDepth;
		textureSprite.depth = _textureDepth;
		label.color = _defaultLabelColor;

		if( isPopup == false )
		{
			scale.DOScale( 1f, 0.2f ).SetEase(Ease.Linear);
			scale.DOLocalMoveY( 0, 0.2f ).SetEase( Ease.Linear );
			bgSprite.transform.DOLocalMoveY( 10, 0.4f ).SetEase( bgTweenCurve ).ChangeStartValue( Vector3.zero );
		}
		else
		{
			transform.DOScale( 1f, 0.1f ).SetEase( Ease.Linear ).ChangeStartValue( 1.1f );
		}
	}

	public void SetShiftState( bool inShiftState )
	{
		// The shift key and icon keys keep their label. Other keys switch between keyString_alt
		// and keyString.
		if( _isShiftKey == false && _isTexture == false )
		{
			if( inShiftState == true )
			{
				label.text = keyInfo.keyString_alt;
			}
			else
			{
				label.text = keyInfo.keyString;
			}
		}
	}
	#endregion
	#region Apply Skin

	public void ApplySkin( UI_Keyboard_Skin inSkin )
	{
		keySkin = inSkin;

		/// Images
		bgSprite.atlas = inSkin.skinAtlas;
		bgSprite.spriteName = inSkin.GetTextureForSkinID( KeyboardSkinID.KeyBackground ).name;

		/// Text Colors
		_defaultLabelColor = inSkin.colorKeyDefault;
		label.color = _defaultLabelColor;

		_colorKeyPressed = inSkin.colorKeyPressed;
		label.effectColor = inSkin.colorKeyOutline;

		// Decides between icon and label, so keyInfo must already be set by Setup.
		_isTexture = keyInfo.skinIconID != KeyboardSkinID.None;

		/// Icons
		SharedUtils.SetActiveUI( textureSprite.gameObject, _isTexture );
		SharedUtils.SetActiveUI( label.gameObject, _isTexture == false );
		if( _isTexture == true )
		{
			textureSprite.atlas = inSkin.skinAtlas;
			textureSprite.spriteName = inSkin.GetTextureForSkinID( keyInfo.skinIconID ).name;
		}

		/// Input
		if( _input != null )
		{
			bgSprite.spriteName = inSkin.GetTextureForSkinID( KeyboardSkinID.TextField ).name;
			SharedUtils.SetActiveUI( textureSprite.gameObject, false );
			SharedUtils.SetActiveUI( label.gameObject, true );

			_colorInlineInputText = inSkin.colorInlineInputText;
			_input.activeTextColor = Color.white;
			_input.caretColor = _colorInlineInputText;
		}
	}
	#endregion
	#region Popup Keys

	void ShowPopupKeys()
	{
		if( gridPopupKeys != null )
		{
			// Chooses the list by the manager's shift state. If the chosen list is empty, nothing
			// is shown, even though IsPopup checks only popupKeyList.
			var popupKeyList = KeyboardManager.instance.shiftState ? keyInfo.altPopupKeyList : keyInfo.popupKeyList;
			int popupGridCount = popupKeyList.Count;
			if( popupGridCount == 0 )
				return;

			// A key near the left edge (local x below 100) moves its popup row to x 110.
			if( gameObject.transform.localPosition.x < 100 )
			{
				groupPopupKeys.transform.localPosition = new Vector3( 110, groupPopupKeys.transform.localPosition.y, groupPopupKeys.transform.localPosition.z );
			}

			// Builds the popup keys only once per hold. Each is a Letter key marked isPopupKey and
			// given this key's skin.
			if( _popupKeysOn == false )
			{
				for( int i=0; i<popupGridCount; i++ )
				{
					var key = SharedUtils.Instance( KeyboardManager.instance.keyboardData.keyPrefabPopup ) as UI_Keyboard_Key;
		 			key.transform.parent = gridPopupKeys.transform;
					key.transform.localPosition = CoreSharedUtils.Zero;
					key.transform.localScale = CoreSharedUtils.One;
					key.gameObject.SetLayerRecursively( gridPopupKeys.gameObject.layer );

					KeyboardKeyInfo keySetup = new KeyboardKeyInfo();
					keySetup.keyString = popupKeyList[ i ];
					keySetup.command = KeyboardKeyCommand.Letter;
					keySetup.sizeMult = 1;
					keySetup.isPopupKey = true;
					key.Setup( keySetup );
					key.ApplySkin( keySkin );
				}

				gridPopupKeys.repositionNow = true;
			}

			SharedUtils.SetActiveUI( groupPopupKeys, true );
			// On a normal key, this hides its own label while the popup row is open.
			SharedUtils.SetActiveUI( label.gameObject, keyInfo.isPopupKey );

			_popupKeysOn = true;
		}
	}

	void ClearPopupKeys()
	{
		if( gridPopupKeys != null )
		{
			// Destroy takes effect at the end of the frame, so childCount stays fixed and every
			// child in the loop is visited.
			for( int i=0; i<gridPopupKeys.transform.childCount; i++ )
			{
				Transform trans = gridPopupKeys.transform.GetChild( i );
				Destroy( trans.gameObject );
			}

			SharedUtils.SetActiveUI( groupPopupKeys, false );
			// On a normal key, this shows its label again.
			SharedUtils.SetActiveUI( label.gameObject, keyInfo.isPopupKey == false );

			_popupKeysOn = false;
		}
	}

	#endregion

	#region Input Event

	public void BtnClicked_ClearInput()
	{
		// _input is set in Setup only for InputField keys.
		_input.text = string.Empty;
		SharedUtils.SetActiveUI( groupIsInput, false );
	}

	#endregion
}
