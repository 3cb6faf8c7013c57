using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Tracks up to five pointers at once, each index holding hover, lock and timing state for one
/// touch.
/// </summary>
public class UI_Keyboard_Key_Touch : MonoBehaviour
{	
	public static UI_Keyboard_Key_Touch		instance = null;

	private List<UI_Keyboard_Key>	_hoverKeys = new List<UI_Keyboard_Key>();					// Key that is currently interacted
	private List<UI_Keyboard_Key>	_lastHoverKeys = new List<UI_Keyboard_Key>();				// Last key that was interacted
	private List<float>				_hoverKeysDownTime = new List<float>();						// How long any finger has been down touching a key
	private List<float>				_hoverKeysRepeatTime = new List<float>();					// Time tracker per touch updated when the action repeats at interval
	private List<float>				_hoverKeysLastClickTime = new List<float>();				// Time tracker per touch updated everytime the key is clicked
	private List<UI_Keyboard_Key>	_lockedKeys = new List<UI_Keyboard_Key>();					// Always holds the key clicked no matter where your finger slides
	private List<KeyboardKeyCommand?>	_lockedKeyCommand = new List<KeyboardKeyCommand?>();	// This stores the key locked
	private UI_Keyboard_Key 		_lastPopupKey = null;

	private int _touchCount = 5;

	
	public void Awake()
	{
		instance = this;

		for( int i=0; i<_touchCount; i++ )
		{
			_hoverKeys.Add( null );
			_lastHoverKeys.Add( null );
			_lockedKeys.Add( null );
			
			_hoverKeysDownTime.Add( 0f );
			_hoverKeysRepeatTime.Add( 0f );
			_hoverKeysLastClickTime.Add( 0f );

			_lockedKeyCommand.Add( null );
		}
	}
	
	public void OnEnable()
	{
		instance = this;
	}

	public void OnDisable()
	{
		instance = null;
	}
	
	public void OnDestroy()
	{
		instance = null;
	}

	public void Update()
	{
		if( KeyboardManager.instance == null )
			return;

		// While closed, all per-touch state is cleared and pending presses are dropped so they
		// don't carry over when it reopens.
		if( KeyboardManager.instance.KeyboardOpen == false )
		{
			for( int i=0; i<_touchCount; i++ )
			{
				_hoverKeys[ i ] = null;
				_lastHoverKeys[ i ] = null;
				_lockedKeys[ i ] = null;

				_hoverKeysDownTime[ i ] = 0;
				_hoverKeysRepeatTime[ i ] = 0;
				_hoverKeysLastClickTime[ i ] = 0;

				_lockedKeyCommand[ i ] = null;

				var mouseOrTouch = GetTouch( i );
				if( mouseOrTouch != null )
				{
					if( mouseOrTouch.pressStarted == true )
						mouseOrTouch.pressStarted = false; 
					else if( mouseOrTouch.pressed != null )
						mouseOrTouch.pressed = null; 
				}
			}

			return;
		}

		// Indexes match UICamera touch IDs, so each list must hold exactly _touchCount entries
		// from Awake.
		int totalTouches = _touchCount;

		for( int touchID=0; touchID<totalTouches; touchID++ )
		{
			var touchedKey = TouchedKey( touchID );

			if( touchedKey != null )
			{
				if( touchedKey.keyInfo.command == KeyboardKeyCommand.InputField )
					continue; // Don't exit while touching input field

				/// Check for collisions with other touches, this could happen when using your fingers
				for( int i=0; i<totalTouches; i++ )
				{
					if( _hoverKeys[ i ] == touchedKey )
						continue; // only one finger per key
				}
			}

			// A released pointer, or one pressing off any key, drops its lock.
			var touch = GetTouch( touchID );
			if( touch == null || touch.pressStarted == false || ( touch.pressStarted == true && touchedKey == null ) )
			{
				_lockedKeys[ touchID ] = null; // Release the finger upon release of the mouse or when you release a grid press
				_lockedKeyCommand[ touchID ] = null;
			}

			// Runs only when the key under the finger changed and no lock pins it; otherwise
			// timers advance below.
			if( _hoverKeys[ touchID ] != touchedKey && _lockedKeys[ touchID ] == null )
			{
				if( _hoverKeys[ touchID ] != null )
				{
					/// Check to see if we we released from the current touch or if our mouse left screen bounds
					/// This helps with the input field not blurring when the mouse goes outside bounds while typing
					_hoverKeys[ touchID ].ScaleDwn();

					
					// Release any keys that are not popup keys
					if( _lastPopupKey != null && touchedKey != null && touchedKey.keyInfo.isPopupKey == false )
					{
						_lastPopupKey.OnHoldRelease( 10 );
						_lastPopupKey = null;
					}
					
					if( _lockedKeyCommand[ touchID ] != null && touchedKey != null && touchedKey.keyInfo.command != _lockedKeyCommand[ touchID ] )
					{
						_lastHoverKeys[ touchID ] = _hoverKeys[ touchID ];
						_hoverKeys[ touchID ] = null;
					}
	
					// Letters fire on release, not on press, so sliding across keys types only the
					// last one.
					if( touch == null || touch.pressStarted == false || ( touch.pressStarted == true && touchedKey == null ) )
					{
						if( _hoverKeys[ touchID ].keyInfo.IsHoldable == false && _hoverKeys[ touchID ].keyInfo.IsShift == false )
							_hoverKeys[ touchID ].OnClick();

						// Make sure to not check out of the popup key context if we are holding any keys still
						// This doesn't work if we have a popup + holdble key active
						if( _lastPopupKey != null )
						{							
							_lastPopupKey.OnHoldRelease( 10 );
							_lastPopupKey = null;
						}
	
						if( _hoverKeys[ touchID ].keyInfo.IsShift == true )
						{
							// A second shift tap within 0.25 seconds counts as a double tap.
							if( _hoverKeys[ touchID ].keyInfo.IsDoubleTappable == true && Time.realtimeSinceStartup - _hoverKeysLastClickTime[ touchID ] <= 0.25f )
							{
								_hoverKeys[ touchID ].OnDoubleClick();
							}
							else
							{
								_hoverKeys[ touchID ].OnClick();
							}					
							
							_hoverKeysLastClickTime[ touchID ] = Time.realtimeSinceStartup; // Keep track of last click time
						}
					}
				}

				// Reset time
				_hoverKeysDownTime[ touchID ] = 0;
				_hoverKeysRepeatTime[ touchID ] = 0;

				if( touchedKey != null )
				{
					/// Updates command to new command when you first touch the key
					if( _lockedKeyCommand[ touchID ] == null )
					{
						_lockedKeyCommand[ touchID ] = touchedKey.keyInfo.command;
					}

				}

				/// Holds key focus on HoldRepeat type
				if( _lockedKeys[ touchID ] == null || _lockedKeys[ touchID ] == touchedKey )
				{
					// A press that started on a letter won't move to a non-letter key.
					if( touchedKey != null && 
						( _lockedKeyCommand[ touchID ] == KeyboardKeyCommand.Letter && touchedKey.keyInfo.IsLetter ) == false &&
						( _lockedKeyCommand[ touchID ] == KeyboardKeyCommand.Letter ) == true )
					{
						// Don't lock keys of different types
					}
					else
					{
						_lastHoverKeys[ touchID ] = _hoverKeys[ touchID ];
						_hoverKeys[ touchID ] = touchedKey;

						if( _hoverKeys[ touchID ] != null )
						{
							_hoverKeys[ touchID ].ScaleUp();

							if( _hoverKeys[ touchID ].keyInfo.IsLetter == false )
							{
								// Non-letter keys lock so the finger can slide off without losing
								// them.
								_lockedKeys[ touchID ] = touchedKey;
							}
						}
					}
				}
				else
				{
					_lastHoverKeys[ touchID ] = _hoverKeys[ touchID ];
					_hoverKeys[ touchID ] = null;
				}
			}
			else
			{
				if( _hoverKeys[ touchID ] != null )
				{
					/// Show popup keys at 0.3 seconds
					if( _hoverKeys[ touchID ].keyInfo.IsPopup == true && _hoverKeysDownTime[ touchID ] >= 0.3f )
					{
						_hoverKeys[ touchID ].OnHold( _hoverKeysDownTime[ touchID ] );
						_lastPopupKey = _hoverKeys[ touchID ];
					}

					/// Keys that are hold repeatable
					if( _hoverKeys[ touchID ].keyInfo.IsRepeater == true && _hoverKeysDownTime[ touchID ] >= 0.25f )
					{
						_hoverKeysRepeatTime[ touchID ] += Time.deltaTime;
	
						if( _hoverKeysRepeatTime[ touchID ] >= 0.1f )
						{
							_hoverKeysRepeatTime[ touchID ] = 0;
							_hoverKeys[ touchID ].OnClick();
						}
					}
				}

				/// Collect total amount of time that we hold the mouse
				if( _hoverKeys[ touchID ] != null || _lockedKeys[ touchID ] != null )
				{
					_hoverKeysDownTime[ touchID ] += Time.deltaTime;
				}
			}
		}
	}

	UICamera.MouseOrTouch GetTouch( int inTouchID )
	{
		UICamera.MouseOrTouch mouseOrTouch = null;

			mouseOrTouch = UICamera.GetTouch( inTouchID );

		return mouseOrTouch;
	}

	UI_Keyboard_Key TouchedKey( int inTouchID, bool inReleased = false )
	{
		var mouseOrTouch = GetTouch( inTouchID );

		if( mouseOrTouch == null ) return null;
		// With inReleased, only pointers not pressing count; otherwise only pressing ones do.
		if( inReleased == true && mouseOrTouch.pressStarted == true ) return null;
		if( inReleased == false && mouseOrTouch.pressStarted == false ) return null;

		Vector2 position = mouseOrTouch.pos;
		Ray ray = UICamera.currentCamera.ScreenPointToRay( position );
        // Only keyboard and popup layers are hit, so other UI can't block key detection.
        int layerMask = GetLayer.Keyboard(true) | GetLayer.UIPopups(true);

        RaycastHit hit;
        if( Physics.Raycast( ray, out hit, float.PositiveInfinity, layerMask ) == true )
		{
			UI_Keyboard_Key key = hit.collider.gameObject.GetComponentInParent<UI_Keyboard_Key>();

			if( key != null )
			{
				return key;
			}
		}

		return null;
	}
}
