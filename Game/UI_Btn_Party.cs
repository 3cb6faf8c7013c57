using System;
using DG.Tweening;
using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// Party list button: Setup must run before the first MUpdate, which reads the party info with no
/// null check; the button shows a countdown until the start time, then the go-now group for 25
/// minutes, after which it asks the parties window to rebuild.
/// </summary>
[ManagedBehaviourManagerAttribute( "AJPWWindowManager" )]
public class UI_Btn_Party : ManagedBehaviour
{
	/// <summary>
	/// The party info that this party button represents
	/// </summary>
	private PartyManager.PartyInfo _partyInfo = null;

	/// <summary>
	/// The label for the party name
	/// </summary>
	public UILabel labelPartyName = null;

	/// <summary>
	/// The label displaying the time until the party is active
	/// </summary>
	public UILabel labelTimeUntilPary = null;

	/// <summary>
	/// Background texture for the party
	/// </summary>
	public UITexture background = null;

	/// <summary>
	/// The group with the time until it's  party
	/// </summary>
	public GameObject groupTimeUntilParty = null;

	/// <summary>
	/// The group with the online required and other stuff when the party is active
	/// </summary>
	public GameObject groupGoNowButton = null;

	/// <summary>
	/// The loading group
	/// </summary>
	public GameObject loading = null;

	/// <summary>
	/// Whether the party is active and available
	/// </summary>
	private bool _partyAvailable = false;

	/// <summary>
	/// Whether this button is loading
	/// </summary>
	private bool _loading = false;

	/// <summary>
	/// The party group
	/// </summary>
	private Transform partyGroup = null;

	/// <summary>
	/// The tweened objects for this party
	/// </summary>
	private UITweener[] tweenedObjects = null;

	/// <summary>
	/// Sets up the button with its party info
	/// </summary>
	/// <param name="inPartyInfo">The party inPartyInfo</param>
	public void Setup( PartyManager.PartyInfo inPartyInfo )
	{
		// store our party info
		_partyInfo = inPartyInfo;

		// just set the name until the background loads
		string partyName = LocalizationChartData.GetString( _partyInfo.partyDef.localizedName );
		labelPartyName.text = partyName;

		// load the background
		SharedUtils.SetIconUsingImageDefID( _partyInfo.partyDef.imageRef, background, SharedUtils.EImageQuality.DeviceHigh, BackgroundDownloaded );

		// Setup has already read partyDef above, so this check only guards the colour assignment.
		if( _partyInfo != null && _partyInfo.partyDef != null )
		{
			labelTimeUntilPary.color = _partyInfo.partyDef.fontColorTimer;
		}
	}

	/// <summary>
	/// The background for this party has been downloaded
	/// </summary>
	/// <param name="inTexture">The texture that was downloaded</param>
	private void BackgroundDownloaded( Texture2D inTexture )
	{
		// get the party group for this party
		partyGroup = TransformExtensions.FindChildByName( gameObject.transform, _partyInfo.partyDef.defName, false );
		
		// found the party group
		if( partyGroup != null)
		{
			// activate it
			SharedUtils.SetActiveUI( partyGroup.gameObject, true );

			// get all of the tweened objects in this party
			tweenedObjects = partyGroup.GetComponentsInChildren<UITweener>();

			// set the depth of the panel behind our panel
			UIPanel ourPanel = gameObject.GetComponentInParent<UIPanel>();
			// The party group's panel is drawn one depth above this button's panel, so its art
			// layers over the button.
			UIPanel partyPanel = partyGroup.GetComponentInChildren<UIPanel>();
			if( partyPanel && ourPanel )
			{
				partyPanel.depth = ourPanel.depth + 1;
			}

			// check to see if there is a required section that needs to be turned on when the party is available
			Transform groupOnIfAvailable = TransformExtensions.FindChildByName( partyGroup.gameObject.transform, "_groupOnIfAvailable", false );
			// This uses the availability known when the background arrives; MUpdate does not
			// toggle this group again.
			if( groupOnIfAvailable != null )
			{
				SharedUtils.SetActiveUI( groupOnIfAvailable, _partyAvailable );
			}
		}
		else
		{
			// no party group, just activate the text, which is on top of the background texture normally
			SharedUtils.SetActiveUI( labelPartyName.gameObject, true );
		}
	}

	/// <summary>
	/// Sets whther we are loading or not
	/// </summary>
	/// <param name="inLoading">Whether we should be loading or not</param>
	private void Loading( bool inLoading )
	{
		SharedUtils.SetActiveUI( loading, inLoading );
		_loading = inLoading;
	}

	/// <summary>
	/// The background texture is unloaded and cleared when disabled, so a re-enabled button shows
	/// no background until Setup loads it again.
	/// </summary>
	public override void MOnDisable()
	{
		base.MOnDisable();

		// garbage collection please
		if (background.mainTexture != null)
		{
			Resources.UnloadAsset( background.mainTexture );
			background.mainTexture = null;
		}
	}


	/// <summary>
	/// The button was clicked to go to the party
	/// </summary>
	public void BtnClicked_GotoParty()
	{
		// Clicks are ignored while the loading group is shown.
		if (_loading)
		{
			return;
		}

		// allow the player to go to the party
		if( _partyAvailable )
		{
			
			// see if the user has the required avatar
			LevelDef party = LevelChartData.GetDefWithDefID( _partyInfo.partyDef.levelRef );
			bool userHasReqAvatar = false;
			
			// An empty allowed-avatars list means any avatar may enter.
			if( party.allowedAvatars.Count > 0 )
			{
				// party is restricted to certain avatars - check them
				userHasReqAvatar = UserInfo.Me.HasAvatarOfAnyType( party.allowedAvatars );
			}
			else
			{
				// party is not restricted to any avatars
				userHasReqAvatar = true;
			}
			
			// user has the required avatar type
			if( userHasReqAvatar )
			{
				// go to the party
				SingletonManagerBase< RoomManager >.instance.LoadPartyLevel( _partyInfo.partyDef.defID );
			}
			// user does NOT have the required avatar type
			else
			{
				// show a popup informing the player that their avatar needs to be changed
				AJPWWindowManager.OpenWindow<UI_Popup_RequiredAvatar>( "UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded );
				
				// continue this code when the bundle has loaded
				return;
			}
		}
		// party is not available
		else
		{
			// show a message
			AJPWWindowManager.QueuePopupOK( LocalizationChartData.GetString( "18971" ), LocalizationChartData.GetString( "2571" ) );
		}
	}
	
	/// <summary>
	/// Callling when the required avatar prefab has been downloaded
	/// </summary>
	/// <param name="inWindow">The window that was just downloaded</param>
	private void OnRequiredPopupDownloaded( FENSANOR.NGUI.AJPWWindow inWindow )
	{
		// get the main required avatar window
		UI_Popup_RequiredAvatar mainWindow = AJPWWindowManager.GetWindow( "UI_Popup_RequiredAvatar" ) as UI_Popup_RequiredAvatar;
		
		// get the required avatar type
		LevelDef party = LevelChartData.GetDefWithDefID( _partyInfo.partyDef.levelRef );
		// Only the first allowed avatar type is looked up; this runs only after the click path
		// found a non-empty list.
		AvatarDef avatarDef = AvatarChartData.GetDefWithDefID( party.allowedAvatars[ 0 ] );
		string avatarNameStr = LocalizationChartData.GetString( avatarDef.localizedNameID );
		
		// multiple avatar types can visit this party, so don't make it specific to one type
		if( party.allowedAvatars.Count > 1 )
		{
			// get the preset string for bear in the chart data
			string bearName = LocalizationChartData.GetString( "27583" );
			// The avatar name worked out here is not passed to the popup, which is set up from the
			// party def alone.
			if( avatarNameStr == bearName )
			{
				// Team is Bear
				avatarNameStr = LocalizationChartData.GetString( "2806" );

			}
		}
		
		// set the main data in the popup - no callback needed
		mainWindow.Setup( _partyInfo.partyDef, null );
	}

	/// <summary>
	/// The main loop
	/// </summary>
	public override void MUpdate()
	{
		// Runs every frame, so the countdown text is rebuilt each frame while the party has not
		// started.
		base.MUpdate();
		
		// get the date time
		DateTime currentTime = DateUtils.Now;
		
		// get the time that the event starts
		DateTime partyTime = _partyInfo.startTime;
		
		// get the time until the party starts
		double diffInMin = ( partyTime - currentTime ).TotalMinutes;

		// put the available check outside the timestring update check so that it will be updated on each frame for smoothness
		// is time to start the event?
		if( diffInMin <= 0 )
		{
			// party is ending - make sure everyone knows
			if( diffInMin < -25  )
			{
				// Once the party is more than 25 minutes past its start, this button returns early
				// each frame and the parties window is asked to refresh its buttons.
				UI_Window_Parties mainWindow = AJPWWindowManager.GetWindow( "UI_Window_Parties" ) as UI_Window_Parties;
				if( mainWindow != null )
				{
					mainWindow.UpdateButtons();
				}
				
				// dont do anything more to this party
				return;
			}
			
			// available
			_partyAvailable = true;
		}
		// not available
		else
		{
			_partyAvailable = false;
		}

		// only set up the strings if the party isn't active yet
		if( !_partyAvailable )
		{
			// Hours, Minutes and Seconds are the components of the span, not totals; days are
			// dropped, so 1 day 2 hours shows as 2 hours.
			TimeSpan span = partyTime - currentTime;
			
			double spanHours = span.Hours;
			double spanMinutes = span.Minutes;
			double spanSeconds = span.Seconds;

			// setup the strings
			string happeningInString = string.Empty;
			
			// there are hours left
			if( spanHours > 0 )
			{
				// The first string is used for counts above one and the second for exactly one.
				if( spanHours > 1 )
				{
					happeningInString += spanHours.ToString( "f0" ) + " " + LocalizationChartData.GetString( "32184" ) + " ";
				}
				else
				{
					happeningInString += spanHours.ToString( "f0" ) + " " + LocalizationChartData.GetString( "32183" ) + " ";
				}
			}
			
			// there are minutes left
			if( spanMinutes > 0 )
			{
				if( spanMinutes > 1  )
				{
					happeningInString += spanMinutes.ToString( "f0" ) + " " + LocalizationChartData.GetString( "32185" ) + " ";
				}
				else
				{
					happeningInString += spanMinutes.ToString( "f0" ) + " " + LocalizationChartData.GetString( "32186" ) + " ";
				}
			}
			
			// dont include seconds if there is time left in hours
			if( diffInMin <= 1 )
			{
				if( spanSeconds > 1 )
				{
					happeningInString += spanSeconds.ToString( "f0" ) + " " + LocalizationChartData.GetString( "36433" );
				}
				else
				{
					happeningInString += spanSeconds.ToString( "f0" ) + " " + LocalizationChartData.GetString( "36432" );
				}
			}
		
			// set the time string to the below loc string
			labelTimeUntilPary.text = happeningInString;
		}
		
		// toggle the time stuff
		SharedUtils.SetActiveUI( groupTimeUntilParty, !_partyAvailable );

		// toggle the available stuff
		SharedUtils.SetActiveUI( groupGoNowButton, _partyAvailable );

		// turn tweens on/off
		if( tweenedObjects != null && tweenedObjects.Length > 0 )
		{
			// turn the tweens on if you are allowed to enter the party but aren't already playing the tweens
			if( _partyAvailable && !tweenedObjects[ 0 ].enabled )
			{
				// The first tweener's enabled flag stands for all of them, so the set is toggled
				// only when availability changes.
				ToggleAnimationTweens( true );
			}
			// turn the tweens off if you are not allowed to enter the party but are playing the tweens
			else if( !_partyAvailable && tweenedObjects[ 0 ].enabled )
			{
				ToggleAnimationTweens( false );
			}
		}
	}
	
	/// <summary>
	/// Toggles the <see cref="UITweener"/> components on a party object
	/// </summary>
	/// <param name="inValue">if set to <c>true</c> [in value].</param>
	private void ToggleAnimationTweens( bool inValue )
	{
		// make sure there are tweens to turn on / off
		if( tweenedObjects != null )
		{
			// Disabling snaps each tweened object to the local origin; scale is reset to the
			// TweenScale start value both when enabling and when disabling.
			for( int i = 0; i < tweenedObjects.Length; i++ )
			{
				// turn tween on/off
				tweenedObjects[ i ].enabled = inValue;
		
				// reset objects to their initial position
				if( !inValue )
				{
					// position
					tweenedObjects[ i ].transform.localPosition = CoreSharedUtils.Zero;
				}

				// scale
				TweenScale scaleTween = tweenedObjects[ i ].gameObject.GetComponent<TweenScale>();
				if( scaleTween != null )
				{
					tweenedObjects[ i ].transform.localScale = new Vector3( scaleTween.from.x, scaleTween.from.y, scaleTween.from.z );
				}
			}
		}
	}
}
