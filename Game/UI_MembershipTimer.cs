using UnityEngine;

/// <summary>
/// Membership reminder icon that rocks every few seconds while the subscription nears expiry.
/// </summary>
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_MembershipTimer : ManagedBehaviour {
	/// <summary>
	/// True only for a member with between 1 and the warning threshold of days left; zero days left
	/// hides it.
	/// </summary>
	public bool						Show							{ get { return (UserInfo.Me.DaysLeftOnSubscription > 0 && UserInfo.Me.DaysLeftOnSubscription <= _globallySetNumberOfDaysToWarn && UserInfo.Me.User.isMember); } }

	float							_timer							= 0f;
	UITexture						_texture;
	float							_secondsToAccentuate			= 10f;
	int								_globallySetNumberOfDaysToWarn	= 99; // we will set this to '5' at some point via the server


	//---------------------------------MONO------------------------
	// ------------------------------------------------------------

	public override void MOnEnable () {
		base.MOnEnable();

		// get the texture
		_texture = GetComponent<UITexture>();
		
		// set this to be the number of days remaining until warning
		_globallySetNumberOfDaysToWarn = GlobalChartData.GetIntWithDefID("38294", 0);
		
		// disable image if we are not supposed to be on screen for a membership
		if(!Show && _texture != null) {
			// Clearing the texture hides the icon, but it still receives clicks.
			_texture.mainTexture = null;
		}

		ResetTimer ();
	}

	// an update only if the timer is on
	public override void MUpdate () {
		base.MUpdate ();
		
		// hide
		if(!Show) {
			return;
		}

		// perform shake every few seconds
		if(_timer > 0f) {
			// Counts down by frame time and rocks once every _secondsToAccentuate (10 s), then
			// starts the countdown again.
			_timer -= Time.deltaTime;

			if(_timer <= 0f) {
				// accentuate the image
				Accentuate();

				// reset the timer for more accentuation
				ResetTimer ();
			}
		}
	}
	
	//---------------------------------TIMER -----------------------
	// ------------------------------------------------------------
	void ResetTimer() {
		_timer = _secondsToAccentuate;
	}

	void Accentuate() {
		// play an accentuated motion on the game object
		transform.DoRock(22f,1f);
	}

	//---------------------------------NGUI ------------------------
	// ------------------------------------------------------------
	void OnClick() {
		// open up the membership expiring popup
		AJPWWindowManager.QueuePopup("UI_Popup_Member_Expiring", string.Empty, string.Empty, null, new string[0]);
	}
}
