/*
 * Builds a ring of colour buttons for one colour slot of an avatar (primary body, secondary body,
 * eyes or pattern) and applies the picked colour through the customiser. On start, a coroutine
 * waits until the customiser has avatar info. It then builds the colour list with the avatar's
 * current colour first, creates one button per colour in the ring menu and selects the current
 * colour. Ring selections arrive in OnRingMenuSelect, which feeds the secret colour codes; a
 * completed code appends that colour as an extra button. mSelectedColorIndex indexes both _colors
 * and mButtons, so the two lists must keep the same length and order.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
using UnityEngine.Events;

namespace FENSANOR.NGUI
{
	[RequireComponent(typeof(UIRingMenu))]
	[AddComponentMenu("FENSANOR/NGUI/Color Wheel (NGUI)")]
	public class UIColorWheel : ManagedBehaviour
	{
		/// <summary>The window whose look the wheel sets: the one its layout gives, else the open avatar customiser.</summary>
		public MonoBehaviour customizer;
		/// <summary>
		/// The avatar customiser singleton is used when the assigned behaviour is null or does not
		/// implement IWheelCustomizer.
		/// </summary>
		private IWheelCustomizer Customizer { get { return customizer as IWheelCustomizer ?? UI_AvatarCustomizer.instance; } }
		/// <summary>
		/// Chooses which slot is read in GetChartColors and StartRoutine and written in
		/// SetColorToAvatar; any other value falls back to the body list, preselects nothing and
		/// writes nothing.
		/// </summary>
		public enum EColorWheelType
		{
			BODY_PRIMARY	= 1,
			BODY_SECONDARY	= 2,
			EYES			= 3,
			PATTERNS		= 4
		}

		public UIRingMenu RingMenu;

		public UIColorWheelButtonBase ButtonTemplate;

		public UISprite ColoredOpenButtonSprite;
		public UISprite ColoredOpenButtonSprite2;
		public CoreAudioSource ColorSelectSound;

		public ColorEvent OnColorPicked;

		/// <summary>
		/// Parallel to _colors, so mButtons[i] shows _colors[i]; it stays null until StartRoutine
		/// builds the ring, and the selection code checks that to tell whether buttons exist.
		/// </summary>
		private List<UIColorWheelButtonBase> mButtons;
		public  EColorWheelType              colorWheelType;

		/// <summary>
		/// Holds the ring's normal selection indicator while the secret-colour indicator stands in
		/// for it, so the normal one can be restored when a regular colour is picked.
		/// </summary>
		private UIWidget _savedSelectionIndicator;

		private int mSelectedColorIndex;

		private bool     BoostColor        = true;
		List<ColorDef> _colors;

		/// <summary>
		/// The getter builds the list on demand and returns the colour at the selected index. The
		/// setter matches every equal entry: before buttons exist it only records the index,
		/// afterwards it selects through SetColor, which also writes to the avatar. A value not in
		/// the list changes nothing.
		/// </summary>
		public ColorDef SelectedColor
		{
			get
			{
				if( _colors == null )
				{
					GetChartColors();
				}
				return _colors[ mSelectedColorIndex ];
			}

			set
			{
				if( _colors == null )
				{
					GetChartColors();
				}
				for( int i = 0; i < _colors.Count; i++ )
				{
					if( _colors[ i ] == value )
					{
						if( mButtons == null )
						{
							mSelectedColorIndex = i;
						}
						else
						{
							SetColor( i, true );
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Button-press sequences that unlock hidden colours; MUpdate advances each one's timer
		/// every managed update.
		/// </summary>
		public List<SecretColorCode> secretColorCodes;
		public UIWidget secretColorSelectionOverride;
		
		private void Reset()
		{
			RingMenu = GetComponent<UIRingMenu>();
		}

		public override void MUpdate()
		{
			for (int i = 0; i < secretColorCodes.Count; i++)
			{
				secretColorCodes[i].UpdateTimer();
			}
		}

		private void GetChartColors()
		{
			List<ColorDef> _colors    = new List<ColorDef>();
			List<ColorDef> colorList  = new List<ColorDef>();
			// Looks the def up by the customiser's def ID, first among avatars and then among
			// pets, and reads the slot colour from that def rather than from the customiser's live
			// info.
			AvatarDef      avatarInfo = AvatarChartData.GetDefWithDefID( Customizer.avatarInfo.defID );
			if( avatarInfo == null )
			{
				avatarInfo = PetChartData.GetDefWithDefID( Customizer.avatarInfo.defID, true );
			}
			ColorDef colorToSelect = null;
			switch( colorWheelType )
			{
				case EColorWheelType.BODY_PRIMARY:
					colorToSelect = ColorChartData.GetDefWithDefID( avatarInfo.colorBody1DefID, true );
					colorList     = ColorChartData.instance.AvatarBodyColorList;
					break;
				case EColorWheelType.BODY_SECONDARY:
					colorToSelect = ColorChartData.GetDefWithDefID( avatarInfo.colorBody2DefID, true );
					colorList     = ColorChartData.instance.AvatarBodyColorList;
					break;
				case EColorWheelType.EYES:
					colorToSelect = ColorChartData.GetDefWithDefID( avatarInfo.colorEyeDefID, true );
					colorList     = ColorChartData.instance.AvatarEyeColorList;
					break;
				case EColorWheelType.PATTERNS:
					colorToSelect = ColorChartData.GetDefWithDefID( avatarInfo.colorPatternDefID, true );
					colorList     = ColorChartData.instance.AvatarPatternColorList;
					break;
				default:
					colorList = ColorChartData.instance.AvatarBodyColorList;
					break;
			}

			// Always add the color to select first
			if( colorToSelect != null )
			{
				_colors.Add( colorToSelect );
			}
			// Appends the slot's chart colours and skips any already present, so the starting
			// colour appears once, at index 0. Example: start colour C and chart [A, C, B] give
			// [C, A, B].
			for( int i = 0; i < colorList.Count; i++ )
			{
				ColorDef tmpColor = colorList[ i ];
				if( !_colors.Contains( tmpColor ) )
				{
					_colors.Add( tmpColor );
				}
			}

			// The list is built in a local that shadows the field and is assigned only when
			// complete.
			this._colors = _colors;
		}

		public override void MStart()
		{
			base.MStart();
			// Runs the setup coroutine on GCR.instance instead of on this component.
			GCR.instance.StartCoroutine( StartRoutine() );
		}

		/// <summary>
		/// If the colour is missing, it is appended with a new button forced onto the last ring,
		/// marked secret, and the ring is re-laid out. In both cases the colour is then selected
		/// and applied to the avatar.
		/// </summary>
		void AddSecretColor(ColorDef inColor)
		{
			int colorIdx = -1;
			for( int i = 0; i < _colors.Count; i++ )
			{
				if( inColor == _colors[i] )
				{
					colorIdx = i;
					break;
				}
			}
			if (colorIdx < 0)
			{
				_colors.Add( inColor );
				colorIdx = _colors.Count - 1;
				var button = AddNewColorButton( colorIdx, true );
				button.IsSecretColor = true;
				RingMenu.Reposition();
			}
			SetColor( colorIdx, true );
		}
		
		Color GetButtonColor( int inIndex )
		{
			return _colors[ inIndex ].primaryColor;
		}

		/// <summary>
		/// Each caller passes the next free index, which equals mButtons.Count before the add, so
		/// the button lines up with its colour in _colors.
		/// </summary>
		UIColorWheelButtonBase AddNewColorButton( int inIndex, bool forceAddToLastRing = false )
		{
			UIColorWheelButtonBase button = Instantiate<UIColorWheelButtonBase>( ButtonTemplate );
			mButtons.Add( button );
			button.Index = inIndex;
			button.Color = GetButtonColor( inIndex );
			if( RingMenu != null )
			{
				RingMenu.Add( button.gameObject, true, 0.2f, forceAddToLastRing );
			}
			return button;
		}

		private IEnumerator StartRoutine()
		{
			// The colour list and the preselection both read the avatar info, so this polls every
			// frame until it exists.
			while( Customizer.avatarInfo == null )
			{
				yield return null;
			}

			yield return 0;

			if( _colors == null )
			{
				GetChartColors();
			}

			mButtons = new List<UIColorWheelButtonBase>( _colors.Count );
			for( int i = 0; i < _colors.Count; i++ )
			{
				AddNewColorButton( i, false );
			}
			// Lays out all buttons once after they are added, then starts listening for ring
			// selections.
			RingMenu.Reposition();
			RingMenu.OnSelectEvent.AddListener( OnRingMenuSelect );

			// Unlike GetChartColors, this reads the slot colour from the customiser's live avatar
			// info.
			ColorDef colorToMatch = null;
			switch( colorWheelType )
			{
				case EColorWheelType.BODY_PRIMARY:
					colorToMatch = ColorChartData.GetDefWithDefID( Customizer.avatarInfo.colorBody1DefID, true );
					break;
				case EColorWheelType.BODY_SECONDARY:
					colorToMatch = ColorChartData.GetDefWithDefID( Customizer.avatarInfo.colorBody2DefID, true );
					break;
				case EColorWheelType.EYES:
					colorToMatch = ColorChartData.GetDefWithDefID( Customizer.avatarInfo.colorEyeDefID, true );
					break;
				case EColorWheelType.PATTERNS:
					colorToMatch = ColorChartData.GetDefWithDefID( Customizer.avatarInfo.colorPatternDefID, true );
					break;
			}

			int colorToSetIndex = -1;
			for( int i = 0; i < _colors.Count; i ++ )
			{
				if( _colors[i] == colorToMatch)
				{
					colorToSetIndex = i;
					break;
				}
			}

			// A current colour missing from the chart list is added only when a secret code names
			// its def ID. Otherwise nothing is selected and mSelectedColorIndex keeps its previous
			// value.
			if (colorToSetIndex < 0)
			{
				foreach (var secretColorCode in secretColorCodes)
				{
					if (secretColorCode.colorDefId.CompareTo(colorToMatch.defID) == 0)
					{
						AddSecretColor( colorToMatch );
						break;
					}
				}
			}
			else
			{
				SetColor( colorToSetIndex, true );
			}
		}

		/// <summary>
		/// An out-of-range index skips selection and tinting but still writes the currently
		/// selected colour to the avatar. select is false when the ring itself reported the pick,
		/// so the ring is not asked to select again.
		/// </summary>
		private void SetColor( int colorIndex, bool select )
		{
			if( colorIndex >= 0 && colorIndex < _colors.Count )
			{
				mSelectedColorIndex = colorIndex;

				if( select )
				{
					RingMenu.Select( mButtons[ colorIndex ].gameObject );
				}

				HSLColor hsl = new HSLColor( _colors[ colorIndex ].primaryColor );
				hsl.s *= 1f;
				// Multiplies every channel, alpha included, by 1.2 while BoostColor is set; e.g. a
				// 0.5 channel becomes 0.6.
				ColoredOpenButtonSprite.color = hsl.ToRGBA() * ( BoostColor ? 1.2f : 1f );
			}
			SetColorToAvatar( SelectedColor );
		}

		/// <summary>
		/// Selects the first entry whose primary colour exactly equals c. With no match, the
		/// current selection is only re-applied. After a match, the repeated write is skipped by
		/// the slot setters' def-ID checks.
		/// </summary>
		public void SetColor( Color c )
		{
			for( int i = 0; i < _colors.Count; i++ )
			{
				if( _colors[ i ].primaryColor == c )
				{
					SetColor( i, true );
					break;
				}
			}

			SetColorToAvatar( SelectedColor );
		}

		IEnumerator WaitThenSetColor( int inColorIndex, bool inSelect )
		{
			yield return new WaitForSeconds( 0.01f );

			SetColor( inColorIndex, inSelect );
		}

		/// <summary>
		/// Wraps around: with 5 colours, index 4 moves to 0.
		/// </summary>
		public void NextColor()
		{
			int index = mSelectedColorIndex + 1;
			if( index >= _colors.Count )
			{
				index = 0;
			}

			SetColor( index, true );
		}

		/// <summary>
		/// Wraps around: with 5 colours, index 0 moves to 4.
		/// </summary>
		public void PreviousColor()
		{
			int index = mSelectedColorIndex - 1;
			if( index < 0 )
			{
				index = _colors.Count - 1;
			}

			SetColor( index, true );
		}

		/// <summary>
		/// Every press is fed to each secret code. If any code completes, its colour is added (when
		/// the def exists), tracking resets on all codes, and the press is not a normal pick.
		/// Otherwise the indicator is swapped, a sound plays, the colour is applied, and
		/// OnColorPicked fires.
		/// </summary>
		void OnRingMenuSelect( GameObject selected )
		{
			var ringButton = selected.GetComponent<UIColorWheelButtonBase>();
			if (ringButton)
			{
				bool secretColorFound = false;
				foreach (var secretColorCode in secretColorCodes)
				{
					if (secretColorCode.CodeComplete(ringButton.Index))
					{
						var newSecretColorDef = ColorChartData.GetDefWithDefID( secretColorCode.colorDefId, true );
						if (newSecretColorDef != null)
						{
							AddSecretColor(newSecretColorDef);
						}
						secretColorFound = true;
					}
				}
				if (secretColorFound)
				{
					foreach (var secretColorCode in secretColorCodes)
					{
						secretColorCode.ResetCodeTracking();
					}
				}
				else
				{
					if (ringButton.IsSecretColor)
					{
						// The swap happens only when the override is not already active. Saving
						// again would store the override itself and lose the normal indicator.
						if (RingMenu.SelectionIndicator != secretColorSelectionOverride)
						{
							_savedSelectionIndicator = RingMenu.SelectionIndicator;
							_savedSelectionIndicator.gameObject.SetActive( false );

							RingMenu.SelectionIndicator = secretColorSelectionOverride;
							RingMenu.ShowSelectionIndicator( selected );
						}
					}
					else if (RingMenu.SelectionIndicator == secretColorSelectionOverride)
					{
						RingMenu.SelectionIndicator = _savedSelectionIndicator;
						secretColorSelectionOverride.gameObject.SetActive( false );

						RingMenu.ShowSelectionIndicator( selected );
					}

					CoreAudioManager.PlaySound( ColorSelectSound );
					SetColor( ringButton.Index, false );
					OnColorPicked.Invoke( _colors[ringButton.Index].primaryColor );
				}
			}
		}

		/// <summary>
		/// Each slot setter skips the customiser when the def ID already matches, so re-applying a
		/// colour does nothing.
		/// </summary>
		private void SetColor_Avatar1( ColorDef InColor )
		{
			if( InColor.defID != Customizer.avatarInfo.colorBody1DefID )
			{
				Customizer.SetBodyColor1( InColor );
			}
		}

		private void SetColor_Avatar2( ColorDef InColor )
		{
			if( InColor.defID != Customizer.avatarInfo.colorBody2DefID )
			{
				Customizer.SetBodyColor2( InColor );
			}
		}

		private void SetColor_Eyes( ColorDef InColor )
		{
			if( InColor.defID != Customizer.avatarInfo.colorEyeDefID )
			{
				Customizer.SetEyeColor( InColor );
			}
		}

		private void SetColor_Patterns( ColorDef InColor )
		{
			if( InColor.defID != Customizer.avatarInfo.colorPatternDefID )
			{
				Customizer.SetPatternColor( InColor );
			}
		}

		public void SetColorToAvatar( ColorDef c )
		{
			switch( colorWheelType )
			{
				case EColorWheelType.BODY_PRIMARY:	SetColor_Avatar1( c );		break;
				case EColorWheelType.BODY_SECONDARY:SetColor_Avatar2( c );		break;
				case EColorWheelType.EYES:			SetColor_Eyes( c );			break;
				case EColorWheelType.PATTERNS:		SetColor_Patterns( c );		break;
			}
		}

		public void CloseRingMenu()
		{
			RingMenu.Close();
		}

		/// <summary>
		/// Rebuilds the list from chart data and recolours existing buttons in place. It adds
		/// buttons for extra colours, destroys surplus ones from the end and re-appends a matching
		/// secret colour. Example: 8 buttons and 6 colours remove indexes 7 and 6. Before the ring
		/// exists, only the selection is set.
		/// </summary>
		public void RefreshColors(ColorDef inSelectedColorDef) {

			if( mButtons != null ) {
				_colors = null;

				GetChartColors();

				for( int i = 0; i < _colors.Count; i++ )
				{
					if( i < mButtons.Count )
					{
						mButtons[i].Color = GetButtonColor( i );
					}
					else
					{
						AddNewColorButton( i );
					}
				}

				if( _colors.Count < mButtons.Count )
				{
					for( int i = mButtons.Count - 1; i >= _colors.Count; i-- )
					{
						RingMenu.Remove( mButtons[ i ].gameObject );
						Destroy( mButtons[ i ].gameObject );
					}
					mButtons.RemoveRange( _colors.Count, mButtons.Count - _colors.Count );
				}

				foreach (var secretColorCode in secretColorCodes)
				{
					if (secretColorCode.colorDefId.CompareTo(inSelectedColorDef.defID) == 0)
					{
						AddSecretColor( inSelectedColorDef );
						break;
					}
				}
				
				RingMenu.Reposition();
			}
			SelectedColor = inSelectedColorDef;
		}
	}

	/// <summary>
	/// A concrete subclass lets the inspector serialize OnColorPicked listeners that receive a
	/// Color.
	/// </summary>
	[System.Serializable]
	public class ColorEvent : UnityEvent<Color> { }

	/// <summary>What a colour, eye or pattern wheel reads and sets: the avatar customiser, or the pet shop's look step.</summary>
	public interface IWheelCustomizer
	{
		ActorInfo avatarInfo { get; }
		void SetBodyColor1(ColorDef inColor);
		void SetBodyColor2(ColorDef inColor);
		void SetEyeColor(ColorDef inColor);
		void SetPatternColor(ColorDef inColor);
		void SetEyes(string inID);
		void SetPattern(string inID);
	}
}
