/*
 * Guides the player through the tutorial UI. It locks every HUD button, then unlocks the avatar,
 * emote and currency buttons one at a time. Each unlocked button's click is wired to the
 * TutorialManager singleton, and a shared focus circle and arrow point at it. The _hudButtons list
 * is the lock set that DisableHudButtons and EnableHudButtons switch; taking a button out of it
 * lets that button stay enabled when a later lock message arrives. Coroutines poll each frame
 * until the UI_HUD and UI_AvatarCustomizer singletons and their children exist. CleanupUI, which
 * OnDisable also runs, unlocks the HUD, drops the message listener and destroys the skip button
 * and focus objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class TutorialUIManager : MonoBehaviour {
	public UIButton skipBtn;
	public GameObject customizationGUI;
	public Transform peckHolder;
	public GameObject textBubble;
	public UIButton nextBtn;
	public PeckTracker peckTracker;
	public GameObject focusCircle;
	public GameObject focusArrow;
	public UITweener tweenPeckUI;

	//holders for buttons
	private List<UIButton> _hudButtons = new List<UIButton>();
	
	/// <summary>
	/// Ring menus collected by OpenColorTab, OpenEyeTab and OpenFurTab. The list is only ever
	/// appended to, so CloseRingMenus checks every menu collected so far.
	/// </summary>
	private List<UIRingMenu> _activeRingMenus = new List<UIRingMenu>();

	/// <summary>
	/// The coroutine does its real work only once UI_HUD exists. After that, any
	/// "OnHUDToggleColliders" message re-locks every button still in _hudButtons.
	/// </summary>
	public void Initialize() {
		//setup button colliders
		StartCoroutine(InitHudColliders());
		
		//listen for enable/disable events
		CoreMessageManager.AddListener("OnHUDToggleColliders", DisableHudButtons, string.Empty);
		
		MakeCustomizationPeck();
		
		UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.NONE, false);
	}

	/// <summary>
	/// Because CleanupUI destroys the skip button and focus objects, they are gone after the first
	/// disable.
	/// </summary>
	private void OnDisable() {
		CleanupUI();
	}

	public void ShowSkipBtn(bool inStartOfScene) {
		
		if(skipBtn != null) {
			// Moved under the HUD's "botRight_grp" child at 0.8 scale and local offset (-200,
			// -26).
			skipBtn.transform.parent = UI_HUD.instance.transform.FindChildByName("botRight_grp");
			skipBtn.transform.localScale = new Vector3(0.8f,0.8f,1);
			skipBtn.transform.localPosition = new Vector3(-200, -26, 0);
			// Turned off and then on, so the button ends active whatever its earlier state.
			skipBtn.transform.SetActiveUI(false);
            skipBtn.transform.SetActiveUI(true);

            // The skip handler is attached only when this is called with inStartOfScene true.
            if (inStartOfScene)
			    skipBtn.onClick.Add(new EventDelegate(TutorialManager.instance.SkipTutorial));
		}
	}

	public void StartPeckTracker(Peck inPeck) {
		peckTracker.SetTarget(inPeck.transform);
		peckTracker.ToggleTracking(true);
	}

	/// <summary>
	/// Runs every frame, showing the tracker's indicator only while no avatar customizer instance
	/// exists.
	/// </summary>
	private void Update() {
		if(peckTracker != null) {
			peckTracker.tracker.SetActiveUI(UI_AvatarCustomizer.instance == null);
		}
	}

	public void StopPeckTracker() {
		peckTracker.ToggleTracking(false);
	}

	/// <summary>
	/// Passing false takes the button out of the lock set, so a later lock message leaves it
	/// enabled.
	/// </summary>
	public void EnableAvatarBtn() {
		UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.AVATAR, true);

		UIButton avatarBtn = UI_HUD.instance.avatarButton;
		AddButtonActive(avatarBtn,false);
		avatarBtn.isEnabled = true;

		avatarBtn.onClick.Add(new EventDelegate(TutorialManager.instance.OnAvatarBtnPressed));
		UIUtils.PlayTweenGroup("Tutorial_EnableAvatarBtn");
		HighlightAvatarIcon();
	}
	
	public void DisableAvatarBtn() {
		
		UIButton avatarBtn = UI_HUD.instance.avatarButton;
		AddButtonActive(avatarBtn,true);
		avatarBtn.isEnabled = false;

		
		// A new EventDelegate is passed here, so removal relies on NGUI's EventDelegate equality
		// matching the same target and method.
		avatarBtn.onClick.Remove(new EventDelegate(TutorialManager.instance.OnAvatarBtnPressed));
		UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.NONE, false);
	}

	public void EnableEmoteBtn() {
		UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.EMOTE, true);

		UIButton emoteBtn = UI_HUD.instance.emoteButton;
		AddButtonActive(emoteBtn,false);
		emoteBtn.isEnabled = true;

		emoteBtn.onClick.Add(new EventDelegate(TutorialManager.instance.OnEmoteBtnPressed));
		UIUtils.PlayTweenGroup("Tutorial_EnableEmoteBtn");
		HighlightEmoteIcon();
		//make sure the avatar plays the correct emote
		Avatar_Local.instance.OnEmote += TutorialManager.instance.OnPlayerEmote;
	}
	
	public void DisableEmoteBtn() {
		UIButton emoteBtn = UI_HUD.instance.emoteButton;
		AddButtonActive(emoteBtn,true);
		emoteBtn.isEnabled = false;

		Avatar_Local.instance.OnEmote -= TutorialManager.instance.OnPlayerEmote;

		emoteBtn.onClick.Remove(new EventDelegate(TutorialManager.instance.OnEmoteBtnPressed));
		UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.NONE, false);
	}

	public void EnableCurrencyBtn() {
		UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.CURRENCY, true);

		UIButton currency = UI_HUD.instance.currencyButton;
		AddButtonActive(currency,false);
		currency.isEnabled = true;

		UIUtils.PlayTweenGroup("Tutorial_EnableCurrencyBtn");
		HighlightCurrencyIcon();
		currency.onClick.Add(new EventDelegate(TutorialManager.instance.OnCurrencyChecked));
	}
	
	/// <summary>
	/// Unlike the avatar and emote versions, this leaves the HUD tutorial elements as they are.
	/// </summary>
	public void DisableCurrencyBtn() {
		UIButton currency = UI_HUD.instance.currencyButton;
		AddButtonActive(currency,true);
		currency.isEnabled = false;
		currency.onClick.Remove(new EventDelegate(TutorialManager.instance.OnCurrencyChecked));
	}

	/// <summary>
	/// inAdd true puts the button in the lock set; false takes it out. A null button is ignored.
	/// The list keeps duplicates and Remove drops only the first match, so a button added twice
	/// needs two removals before it stops being locked.
	/// </summary>
	public void AddButtonActive(UIButton inButton, bool inAdd) {
		if(inButton == null) {
			return;
		}

		if(inAdd) {
			_hudButtons.Add(inButton);
		}
		else {
			_hudButtons.Remove(inButton);
		}
	}

	public void PrepareCustomizationMenu() {

		StartCoroutine(WaitAndPrepareCustomizationMenu());
	}

	/// <summary>
	/// Stops any audio still playing, shows the bubble and sets the label from the localized
	/// textID. On the last message it hides the first UIButton under customizationGUI, sets the
	/// bubble background height to 270 and enables the customizer's exit button. It replays the
	/// peck tween from the start and yields a single frame.
	/// </summary>
	public IEnumerator DoPeckUIChat(DialogueItem inDialogue, bool isLastMessage) {
		
		//stop the previous dialogue. there are some cases where the 
		//previous dialogue was not told to stop
		TutorialAudio.StopTutorialAudio();

		//avatar view- putting these in because they will be needed for later tutorial content
		textBubble.SetActive (true);
		if (isLastMessage) {
			customizationGUI.GetComponentInChildren<UIButton>().gameObject.SetActive(false);
			textBubble.transform.Find ("bg").GetComponent<UITexture>().height = 270;
			EnableExitButton ();
		}

		UILabel label = customizationGUI.GetComponentInChildren<UILabel> ();
		label.text = LocalizationChartData.GetString(inDialogue.textID);

		TutorialAudio.PlayTutorialAudio (inDialogue.audioClip,OnPeckUIChatAudioFinished);

		tweenPeckUI.ResetToBeginning ();
		tweenPeckUI.Play (true);
		yield return null;
	}

	private void OnPeckUIChatAudioFinished() {
		StartCoroutine (FinishPeckUIChat ());
	}

	private IEnumerator FinishPeckUIChat() {
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Both color wheels get OnColorWheelOpened, so the first wheel opened hides the focus circle.
	/// The color group's ring menus are recorded for CloseRingMenus.
	/// </summary>
	private void OpenColorTab() {
		UI_AvatarCustomizer.instance.m_colorWheel_Color1.RingMenu.OpenButton.onClick.Add(new EventDelegate(OnColorWheelOpened));
		UI_AvatarCustomizer.instance.m_colorWheel_Color2.RingMenu.OpenButton.onClick.Add(new EventDelegate(OnColorWheelOpened));

		HighlightPrimaryColor();

		_activeRingMenus.AddRange(new List<UIRingMenu>(UI_AvatarCustomizer.instance.m_colorGroup.GetComponentsInChildren<UIRingMenu>()));
	}

	/// <summary>
	/// Closes earlier menus, then polls each frame until the eyes tab has a parent UIButton. It
	/// then enables that button and triggers the tab, and polls again until the eyes group holds
	/// ring menus before recording them. Neither poll has a time limit.
	/// </summary>
	public IEnumerator OpenEyeTab() {
		CloseRingMenus();

		UIButton tabBtn = UI_AvatarCustomizer.instance.m_eyesTab.GetComponentInParent<UIButton>();
		while(tabBtn == null) {
			yield return null;
			tabBtn = UI_AvatarCustomizer.instance.m_eyesTab.GetComponentInParent<UIButton>();
		}

		//enable the button 
		UI_AvatarCustomizer.instance.m_eyesTab.GetComponentInParent<UIButton>().isEnabled = true;

		UI_AvatarCustomizer.instance.TabClicked_Eyes ();
		UI_AvatarCustomizer.instance.m_eyesTab.GetComponent<UI_Btn_Master_02> ().OnClick();

		UIRingMenu[] menus = UI_AvatarCustomizer.instance.m_eyesGroup.GetComponentsInChildren<UIRingMenu>();

		while(menus.Length == 0) {
			yield return null;
			menus = UI_AvatarCustomizer.instance.m_eyesGroup.GetComponentsInChildren<UIRingMenu>();
		}

		_activeRingMenus.AddRange(new List<UIRingMenu>(menus));
	}

	/// <summary>
	/// Follows the same steps as OpenEyeTab on the patterns tab, except that the button OnClick
	/// runs before TabClicked_Patterns.
	/// </summary>
	public IEnumerator OpenFurTab() {
		CloseRingMenus();

		UIButton tabBtn = UI_AvatarCustomizer.instance.m_patternsTab.GetComponentInParent<UIButton>();
		while(tabBtn == null) {
			yield return null;
			tabBtn = UI_AvatarCustomizer.instance.m_patternsTab.GetComponentInParent<UIButton>();
		}

		//enable the button 
		UI_AvatarCustomizer.instance.m_patternsTab.GetComponentInParent<UIButton>().isEnabled = true;

		UI_AvatarCustomizer.instance.m_patternsTab.GetComponent<UI_Btn_Master_02> ().OnClick();
		UI_AvatarCustomizer.instance.TabClicked_Patterns ();

		UIRingMenu[] menus = UI_AvatarCustomizer.instance.m_patternsGroup.GetComponentsInChildren<UIRingMenu>();

		while(menus.Length == 0) {
			yield return null;
			menus = UI_AvatarCustomizer.instance.m_patternsGroup.GetComponentsInChildren<UIRingMenu>();
		}

		_activeRingMenus.AddRange(new List<UIRingMenu>(menus));
	}

	private void HighlightAvatarIcon() {
		//the focus circle
		if(focusCircle != null) {
			// Here the circle and arrow copy the avatar button's world position rather than being
			// parented to it, so they do not follow the button if it moves.
			focusCircle.transform.position = UI_HUD.instance.avatarButton.transform.position;
			focusCircle.SetActive(true);
		}

		//the focus arrow
		if(focusArrow != null) {
			focusArrow.transform.position = UI_HUD.instance.avatarButton.transform.position;
			focusArrow.transform.eulerAngles = new Vector3(0, 0, -180);
			focusArrow.SetActive(true);
		}

		TutorialAudio.PlayFocusCircleSound();
		TutorialAudio.PlayFocusArrowSound();
	}

	/// <summary>
	/// Parented with zero local position so both stay on their targets. The circle sits on the
	/// first color wheel, and the arrow sits on the group background rotated 90 degrees.
	/// </summary>
	private void HighlightPrimaryColor() {
		//the focus circle
		focusCircle.transform.parent = UI_AvatarCustomizer.instance.m_colorWheel_Color1.transform;
		focusCircle.transform.localPosition = Vector3.zero;
		focusCircle.SetActive(true);

		focusArrow.transform.parent = UI_AvatarCustomizer.instance.groupBackground.transform;
		focusArrow.transform.localPosition = Vector3.zero;
		focusArrow.transform.eulerAngles = new Vector3(0, 0, 90);
		focusArrow.SetActive(true);
		TutorialAudio.PlayFocusCircleSound();
		TutorialAudio.PlayFocusArrowSound();
	}

	/// <summary>
	/// Adds two click handlers: the manager's exit callback and a delegate that stops tutorial
	/// audio.
	/// </summary>
	public void EnableExitButton() {
		UIButton exitButton = UI_AvatarCustomizer.instance.customizeCloseBtn.GetComponent<UIButton>();
		exitButton.isEnabled = true;
		
		exitButton.onClick.Add(new EventDelegate(TutorialManager.instance.OnExitCustomization));
		exitButton.onClick.Add (new EventDelegate(delegate() { TutorialAudio.StopTutorialAudio (); }));

		CloseRingMenus();

		HighlightExitButton();
	}

	private void HighlightExitButton() {
		//the focus circle
		focusCircle.transform.parent = UI_AvatarCustomizer.instance.customizeCloseBtn.transform;
		focusCircle.transform.localPosition = Vector3.zero;
		focusCircle.SetActive(true);
		
		focusArrow.transform.parent = UI_AvatarCustomizer.instance.customizeCloseBtn.transform;
		focusArrow.transform.localPosition = Vector3.zero;
		focusArrow.transform.eulerAngles = new Vector3(0, 0, -90);
		focusArrow.SetActive(true);
		TutorialAudio.PlayFocusCircleSound ();
		TutorialAudio.PlayFocusArrowSound();
	}

	private void HighlightEmoteIcon() {
		//the focus circle
		focusCircle.transform.parent = UI_HUD.instance.emoteButton.transform;
		focusCircle.transform.localPosition = Vector3.zero;
		focusCircle.SetActive(true);
		
		focusArrow.transform.parent = UI_HUD.instance.emoteButton.transform;
		focusArrow.transform.localPosition = Vector3.zero;
		focusArrow.transform.eulerAngles = new Vector3(0, 0, -180);
		focusArrow.SetActive(true);

		TutorialAudio.PlayFocusCircleSound();
		TutorialAudio.PlayFocusArrowSound();
	}

	private void HighlightCurrencyIcon() {
		//the focus circle
		focusCircle.transform.parent = UI_HUD.instance.currencyButton.transform;
		focusCircle.transform.localPosition = Vector3.zero;
		focusCircle.SetActive(true);
		
		focusArrow.transform.parent = UI_HUD.instance.currencyButton.transform;
		focusArrow.transform.localPosition = Vector3.zero;
		focusArrow.transform.eulerAngles = new Vector3(0, 0, 0);
		focusArrow.SetActive(true);

		TutorialAudio.PlayFocusCircleSound();
		TutorialAudio.PlayFocusArrowSound();
	}

	/// <summary>
	/// Only focusCircle is null-checked; focusArrow is assumed to exist whenever the circle does.
	/// </summary>
	public void HideFocusElements() {
		if(focusCircle == null) {
			return;
		}

		// Unparenting first means destroying the button or menu they were attached to does not
		// destroy them as well.
		focusCircle.transform.parent = null;
		focusCircle.SetActive(false);
		
		focusArrow.transform.parent = null;
		focusArrow.SetActive(false);
	}

	public void HideFocusCircle() {
		//unparent
		focusCircle.transform.parent = null;
		focusCircle.SetActive(false);
	}

	/// <summary>
	/// Hides the focus elements and waits for the customizer. It then slides the guide popup in and
	/// binds the next button and back button to OnNextBtnPressed. It hides clothing, disables the
	/// exit, eye and pattern buttons, and opens the color tab.
	/// </summary>
	private IEnumerator WaitAndPrepareCustomizationMenu() {
		
		HideFocusElements();

		while(UI_AvatarCustomizer.instance == null) {
			yield return null;
		}

		//avatar view
		skipBtn.gameObject.SetActiveUI(false);
		ShowMenuPeck ();
		
		nextBtn.onClick.Add(new EventDelegate(TutorialManager.instance.OnNextBtnPressed));

		BackButtonHandler.Push(TutorialManager.instance.OnNextBtnPressed);
		
		//disable uneeded stuff
		UI_AvatarCustomizer.instance.groupAvatarClothing.SetActive(false);

		UI_AvatarCustomizer.instance.customizeCloseBtn.GetComponent<UIButton>().isEnabled = false;
		UI_AvatarCustomizer.instance.m_eyesTab.GetComponentInParent<UIButton>().isEnabled = false;
		UI_AvatarCustomizer.instance.m_patternsTab.GetComponentInParent<UIButton>().isEnabled = false;

		UIRingMenu[] menusToDisable = UI_AvatarCustomizer.instance.m_colorGroup.GetComponentsInChildren<UIRingMenu>();
		
		OpenColorTab();

		// After one second the tutorial advances on its own, with the same call the next button
		// makes.
		yield return new WaitForSeconds(1);

		TutorialManager.instance.OnNextBtnPressed();
	}

	public void ShowMenuPeck() {
		customizationGUI.GetComponent<TweenPosition>().PlayForward();
		TutorialAudio.PlayPopupPeck();
	}

	public void HideMenuPeck() {
		customizationGUI.SetActive(false);
		customizationGUI.GetComponent<TweenPosition>().PlayReverse();
	}

	/// <summary>
	/// Only menus reporting IsOpen are closed; closed ones are skipped.
	/// </summary>
	private void CloseRingMenus() {
		for(int i=0; i<_activeRingMenus.Count; i++) {
			if(_activeRingMenus[i].IsOpen) {
				_activeRingMenus[i].Close();
			}
		}
	}

	/// <summary>
	/// Runs once: on the first call it removes itself from both color wheels.
	/// </summary>
	private void OnColorWheelOpened() {
		HideFocusCircle();
		UI_AvatarCustomizer.instance.m_colorWheel_Color1.RingMenu.OpenButton.onClick.Remove(new EventDelegate(OnColorWheelOpened));
		UI_AvatarCustomizer.instance.m_colorWheel_Color2.RingMenu.OpenButton.onClick.Remove(new EventDelegate(OnColorWheelOpened));
	}

	private void MakeCustomizationPeck() {
	}

	/// <summary>
	/// Waits for UI_HUD, starts the currency status check if a currency object exists, and waits
	/// until the HUD has at least one UIButton. It then adds every HUD button to the lock set,
	/// takes the skip button back out because it shares the HUD parent, and locks the set.
	/// </summary>
	private IEnumerator InitHudColliders() {
		while(UI_HUD.instance == null) {
			yield return null;
		}
		
		if(UI_HUD.instance.currency != null) {
			StartCoroutine(UI_HUD.instance.currency.CheckCurrencyStatusAndDisable());
		}
		
		while(UI_HUD.instance.GetComponentsInChildren<UIButton>().Length == 0) {
			yield return null;
		}

		//get the hud buttons for future reference
		UIButton[] hudButtons = UI_HUD.instance.GetComponentsInChildren<UIButton>();
		
		//disable all buttons
		for(int i=0; i<hudButtons.Length; i++) {
			if(hudButtons[i] != null) {
				AddButtonActive(hudButtons[i],true);
			}
		}
		
		//the tutorial skip btn is in the same parent as the hud. we need to explicitly disable it
		AddButtonActive(skipBtn,false);

		DisableHudButtons(null);
	}
	
	/// <summary>
	/// Disables the hud buttons.
	/// </summary>
	/// <param name="inMessage">In message. This parameter is not used</param>
	private void DisableHudButtons(Message inMessage) {
		// Entries that no longer compare non-null in Unity, for example destroyed buttons, are
		// skipped.
		for(int i=0; i<_hudButtons.Count; i++) {
			if(_hudButtons[i] != null) {
				_hudButtons[i].isEnabled = false;
			}
		}
	}
	
	public void EnableHudButtons() {
		for(int i=0; i<_hudButtons.Count; i++) {
			if(_hudButtons[i] != null) {
				_hudButtons[i].isEnabled = true;
			}
		}
	}

	/// <summary>
	/// Cleanup this instance.
	/// </summary>
	public void CleanupUI() {
		//reset the hud
		if(UI_HUD.instance != null)
		{
			// The HUD reset runs only if UI_HUD still exists; listener removal and the destroys
			// below run either way.
			UI_HUD.instance.ToggleTutorialElements(UI_TutorialObject.Type.NONE,true);
			UI_HUD.instance.currency.HideCurrency();
			UI_HUD.instance.UpdateGuestLockedButtons();
			EnableHudButtons();
		}
		
		//cleanup
		CoreMessageManager.RemoveListener("OnHUDToggleColliders", DisableHudButtons, string.Empty);
		Destroy(skipBtn.gameObject);
		Destroy(focusArrow);
		Destroy(focusCircle);
	}
}
