/*
 * Drives the AR overlay controls for the one focused interactive anchor. It fades the control
 * widget, keeps the action and move menus from being open together, and forwards scale and action
 * choices to that anchor. Anchors call SetFocusedAnchor when they spawn or are tapped, and action
 * buttons reach SetActionButton through GetComponentInParent. MStart must run before the menus are
 * toggled because it caches the action buttons.
 */
using UnityEngine;
using DG.Tweening;

public class AR_UI_AnchorController : ManagedBehaviour {
	// Widget that is used to do all of the fading
	public UITable table;
	public UIWidget widgetFade;
	public GameObject groupActionMenu;
	public GameObject groupActionMenuOpenButton;
	public GameObject groupActionMenuCloseButton;
	public UITexture 	menuAvatarIcon;
	public UITexture	menuAvatarIcon2;
	public GameObject groupMoveMenuOpenButton;
	public GameObject groupMoveMenuCloseButton;
	public GameObject groupMoveOn;
	
	// Reference to touch pad stuff
	public UI_Joystick joystickMove;
	public UI_Joystick joystickRot;

	// Array of action buttons
	private AR_Btn_Action[] actionButtons;
	
	private AR_InteractiveAnchor _focusedAnchor;
	public AR_InteractiveAnchor FocusedAnchor {
		get {
			if(_focusedAnchor != null ) return _focusedAnchor;
			return null;
		}
	}

	public override void MStart()
	{
		base.MStart();
		// Controls start invisible and fade in once an anchor gets focus.
		widgetFade.alpha = 0;
		 // Passing true includes inactive children, so buttons under a closed action menu are
		 // still cached.
		 actionButtons = groupActionMenu.GetComponentsInChildren<AR_Btn_Action>(true);
	}

	public void SetFocusedAnchor(AR_InteractiveAnchor inAnchor, bool onSpawned=false)
	{
		// Alpha stays between 0 and 1, so this fades in on every call except the spawn call;
		// PlaySpawnFX calls again with onSpawned false once the avatar is ready.
		if(widgetFade.alpha <= 1.0f && !onSpawned) 
			FadeControlsIn(true);
		_focusedAnchor = inAnchor;
		// If the action menu is open, we can't just leave it, switch
		// to the new avatar's values instead
		if(groupActionMenuCloseButton.activeSelf == true) {
			ToggleActionMenu(true);
		} else {
			ToggleActionMenu(false);
		}

		UpdateMenuAvatarIcon();
	}
	
	public void FadeControlsIn( bool inValue )
	{	
		// Fades are blocked in both directions while the focused avatar still plays its spawn FX.
		if(FocusedAnchor != null && !FocusedAnchor.AvatarDoneSpawning) return;

		float to = 0;
		if(inValue) 
		{
			to = 1.0f;
		} 
		// Completing the running fade first keeps two fades from fighting over alpha.
		widgetFade.DOKill(true);
		widgetFade.DOFade(to, 1.0f);
	}

	// Action menu
	public void BtnClicked_ActionMenu_Open()
	{
		ToggleActionMenu( true );
	}
	
	// Action menu
	public void BtnClicked_ActionMenu_Close() 
	{
		ToggleActionMenu( false );
	}

	public void ToggleActionMenu(bool inValue)
	{
		// With no cached buttons, neither the menu nor its open and close buttons change.
		if( actionButtons.Length == 0 ) return;

		// Opening
		if(inValue) 
		{
			ToggleMoveMenu(false);

			// Open the menu
			groupActionMenu.SetActive(true);
			
			// Animate up!
			foreach(AR_Btn_Action t in actionButtons) {
				// Opening needs a focused anchor, because its CurrentActionString is read here.
				t.selected = ( FocusedAnchor.CurrentActionString == t.animationBoolName );
				t.AnimateUp(true);
			}
		}
		// Just closing
		else 
		{
			// Animate down
			foreach(AR_Btn_Action t in actionButtons) {
				// Closing only scales the buttons to zero; groupActionMenu itself stays active.
				t.AnimateUp(false);
			}
		}
			
		groupActionMenuOpenButton.SetActive(!inValue);
		groupActionMenuCloseButton.SetActive(inValue);
		ResetTable();
	}

	public void BtnClicked_MoveMenu_Open()
	{
		ToggleMoveMenu( true );
	}
	
	public void BtnClicked_MoveMenu_Close() 
	{
		ToggleMoveMenu( false );
	}

	public void ToggleMoveMenu(bool inValue)
	{
		// Without a focused anchor this does nothing, which is why BtnCLicked_CloseMenu closes the
		// menus before clearing the anchor.
		if( FocusedAnchor == null ) return;

		if(inValue) ToggleActionMenu(false);
		
		AR_Btn[] moveSmall = groupMoveOn.GetComponentsInChildren<AR_Btn>();
		float to = 1.0f;
		if(inValue==false) to = 0.0f;

		// Closing
		if( inValue == false )
		{	
			// Animate down
			foreach(AR_Btn g in moveSmall) 
			{
				// Closing leaves groupMoveOn active, with its buttons scaled to zero.
				g.transform.DOScale( to, 0.3f ).OnComplete( OnMoveMenuButtonsSmall ).SetEase( Ease.InOutCubic );
			}
		} 
		// Opening
		else
		{
			foreach(AR_Btn t in moveSmall) {
				t.transform.DOScale( to, 0.3f ).SetEase( Ease.InOutCubic );
			}
			groupMoveOn.SetActive( inValue );
		}
		
		groupMoveMenuOpenButton.SetActive(!inValue);
		groupMoveMenuCloseButton.SetActive(inValue);
		ResetTable();
	}
	
	void OnMoveMenuButtonsSmall() 
	{
	}
	
	// Button to decrease the size of the character
	public void BtnClicked_ScaleDown() 
	{
		// Throws if no anchor is focused, as after BtnCLicked_CloseMenu.
		FocusedAnchor.BtnClicked_ScaleDWN();
	}
	
	// Button to increase the size of the character
	public void BtnClicked_ScaleUp() { 
		FocusedAnchor.BtnClicked_ScaleUP();
	}

	// Start a new action
	public void SetActionButton(AR_Btn_Action inSelected ) 
	{
		// Tapping the already selected action turns it off instead.
		if(inSelected.selected==true) {
			StopActions();
			return;
		}
		inSelected.selected = true;
		FocusedAnchor.SetAction(inSelected.animationBoolName);
		foreach(AR_Btn_Action t in actionButtons) {
			t.selected = (t == inSelected);
		}
	}
	
	public void StopActions()
	{
		// Stopping plays the "Movement" animation and clears every button's highlight.
		_focusedAnchor.SetAction("Movement");
		foreach(AR_Btn_Action t in actionButtons) {
			t.selected = false;
		}
	}
	
	void ResetTable()
	{
		// NGUI's UITable lays out its children again on its next update.
		table.repositionNow = true;
	}

	// Clicked switch
	public void BtnClicked_Switch () {
		OpenAvatarMenu();
	}

	void OpenAvatarMenu()
	{
		// Set before the window opens, so the avatar switch targets the focused anchor.
		UI_Window_AJAR.instance.CurrentAnchor = _focusedAnchor;
		GCR.instance.StartCoroutine( AJPWWindowManager.OpenBundledWindow("UI_Window_AvatarSwitch", null) );
		UI_Window_AJAR.instance.anchorController.FadeControlsIn( false );
		ToggleMoveMenu( false );
	}

	public void BtnCLicked_RemoveAnchor ()
	{
		UI_Window_AJAR.instance.RemoveAnchor(_focusedAnchor);
		BtnCLicked_CloseMenu();
	}

	public void UpdateMenuAvatarIcon() {
		if(_focusedAnchor != null && _focusedAnchor.SpawnedAvatar != null) {
			SharedUtils.SetAvatarIcon(_focusedAnchor.SpawnedAvatar.info.Def, menuAvatarIcon);
			SharedUtils.SetAvatarIcon(_focusedAnchor.SpawnedAvatar.info.Def, menuAvatarIcon2);
		}
	}

	public void BtnCLicked_CloseMenu() {
		ToggleActionMenu(false);
		ToggleMoveMenu(false);
		FadeControlsIn(false);
		_focusedAnchor = null;

	}

	public void BtnClicked_TapAway()
	{
		FadeControlsIn(false);
	}
}
