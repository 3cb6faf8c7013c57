/*
 * Runs the NGUI screens of the touch pool mini-game: a HUD with a gem count, a minimap dot and a
 * reward marker, a pool of touch fill indicators, creature point bursts, and popups for quitting,
 * how to play, fun facts and the creature log. Start caches the game singleton, clones ten
 * indicators beside the template and fits the minimap to the camera aspect, so methods that use
 * the game or the indicator pool need Start to have run. Game code borrows an indicator index with
 * GetAvailableTouchIndex, drives it through ShowTouchIndicator, UpdateTouchIndicator and
 * HideTouchIndicator, and then hands it back with ReturnTouchIndex. Showing the fun fact, quit or
 * log popup pauses the game, and hiding it unpauses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.TouchPool
{
public class TouchPoolUI : MonoBehaviour
{
	/// <summary>
	/// Number of indicator clones made in Start, and so the cap on indicators in use at once. Once
	/// all of them are borrowed, GetAvailableTouchIndex returns -1.
	/// </summary>
	private const int MAX_INDICATORS = 10;

	/// <summary>
	/// Turns screen positions into world positions for indicators and point bursts. Start also
	/// reads its aspect to size the minimap.
	/// </summary>
	public Camera uiCamera;

	[Header("Main HUD")]
	public GameObject hud;
	public GameObject obj_redXQuitButton;
	public UIButton btn_redXQuit;
	public GameObject obj_numGems;
	public UILabel lbl_numGems;
	public GameObject obj_showTouchPoolLogButton;
	public UIButton btn_showTouchPoolLog;
	public GameObject obj_touchPoolLogButton_PresentReady;
	public GameObject obj_miniMap_indicatorSprite;
	//mini map -bounds
	public Vector2 miniMapMinBounds;
	/// <summary>
	/// Local-position range of the minimap dot, which UpdateMiniMap lerps between. Start moves both
	/// x bounds by half the sprite's width change.
	/// </summary>
	public Vector2 miniMapMaxBouns;
	/// <summary>
	/// Templates indexed through EnumListAttribute.EnumValueToIndex of a CreatureType.
	/// ShowCreaturePointBurst clones the entry each time, and a null entry shows nothing.
	/// </summary>
	[EnumList(typeof(CreatureType), .35f)]
	public GameObject[] creaturePointBurts;
	public GameObject obj_pointBurst;
	public GameObject obj_pb_hermitCrab;
	public UILabel lbl_pb_hermitCrabNumFound;
	public GameObject obj_pb_ray;
	public UILabel lbl_pb_rayNumFound;
	public GameObject obj_pb_seaUrchinFound;
	public UILabel lbl_pb_seaUrchin;
	public GameObject obj_pb_horseShoeCrabFound;
	public UILabel lbl_pb_horseShoeCrab;
	public GameObject obj_pb_seaSlugFound;
	public UILabel lbl_pb_seaSlug;
	public GameObject obj_pb_starFishFound;
	public UILabel lbl_pb_starFish;

	[Header("Touch Fill Indicator")]
	public TouchIndicator obj_touchFillIndicator;
	public UISprite spr_touchFillIndicator_radial360;

	[Header("Popup - Quit Game Confirmation")]
	public GameObject pop_quitGameConfirmation;
	public UILabel lbl_quitGameConfirmation_totalGemsEarned;
	public UIButton btn_quitGameConfirmation_yesQuit;
	public UIButton btn_quitGameConfirmation_noQuit;

	[Header("Popup - How To Play")]
	public GameObject pop_howToPlay;
	public UIButton btn_closeHowToPlayPopup;
	public UILabel lbl_howToPlay;
	public GameObject pop_howToPlay_iOS;
	public GameObject pop_howToPlay_PCMAC;

	[Header("Popup - Fun Fact")]
	public GameObject pop_FunFact;
	public MiniGameFactUI funfactUI;
	/// <summary>
	/// Facts sit in one flat list with five per creature type, so a fact's index is type * 5 +
	/// slot.
	/// </summary>
	private const int cFactsPerCreatureType = 5;
	/// <summary>
	/// Set by ShowFactPopup and read by SwitchFact, so the switch buttons pick facts of the type
	/// that was last shown.
	/// </summary>
	CreatureType currentFactPopupCreatureType;
	public UIButton btn_closeFunFactPopup;
	public UILabel lbl_funFactText;
	public UITexture tex_funFactImage;
	/// <summary>
	/// factFoundCreatureIcons, factNotFoundCreatureIcons, factFoundCreatureIconHighlights and
	/// switchFactButtons are indexed by the same slot. ShowFactPopup loops over this array's
	/// length, so the other three must be at least as long.
	/// </summary>
	public UITexture[] factFoundCreatureIcons;
	public UITexture[] factNotFoundCreatureIcons;
	public GameObject[] factFoundCreatureIconHighlights;
	public UIButton[] switchFactButtons;
	/// <summary>
	/// Indexed directly by (int)CreatureType in ShowFactPopup.
	/// </summary>
	public Texture[] creatureTextures;

	public UITexture tex_foundCreature_01_iconNotFoud;
	public UITexture tex_foundCreature_01_iconFound;
	public GameObject obj_foundCreature_01_newFindOutline;

	public UITexture tex_foundCreature_02_iconNotFoud;
	public UITexture tex_foundCreature_02_iconFound;
	public GameObject obj_foundCreature_02_newFindOutline;

	public UITexture tex_foundCreature_03_iconNotFoud;
	public UITexture tex_foundCreature_03_iconFound;
	public GameObject obj_foundCreature_03_newFindOutline;

	public UITexture tex_foundCreature_04_iconNotFoud;
	public UITexture tex_foundCreature_04_iconFound;
	public GameObject obj_foundCreature_04_newFindOutline;

	public UITexture tex_foundCreature_05_iconNotFoud;
	public UITexture tex_foundCreature_05_iconFound;
	public GameObject obj_foundCreature_05_newFindOutline;


	[Header("Popup - Touch Pool Log")]
	public GameObject pop_touchPoolLog;
	public UIButton btn_touchPoolLog_close;
	public UILabel lbl_touchPoolLog_header;
	[Header("popup - Touch Pool Log - Hermit Crabs")]
	public GameObject obj_touchPoolLog_HermitCrabs_present_notFound;
	public GameObject obj_touchPoolLog_HermitCrabs_present_foundNotOpened;
	public UIButton btn_touchPoolLog_HermitCrabs_present;
	public GameObject obj_touchPoolLog_HermitCrabs_present_opened;
	public UILabel lbl_touchPoolLog_HermitCrabs_numFound;
	public UILabel lbl_touchPoolLog_HermitCrabs_header;
	public GameObject obj_touchPoolLog_HermitCrabs_found_01;
	public GameObject obj_touchPoolLog_HermitCrabs_found_02;
	public GameObject obj_touchPoolLog_HermitCrabs_found_03;
	public GameObject obj_touchPoolLog_HermitCrabs_found_04;
	public GameObject obj_touchPoolLog_HermitCrabs_found_05;
	public UIButton btn_touchPoolLog_HermitCrabs_factSheet;
	[Header("popup - Touch Pool Log - HorseShoe Crabs")]
	public GameObject obj_touchPoolLog_HorseShoeCrabs_present_notFound;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_present_foundNotOpened;
	public UIButton btn_touchPoolLog_HorseShoeCrabs_present;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_present_opened;
	public UILabel lbl_touchPoolLog_HorseShoeCrabs_numFound;
	public UILabel lbl_touchPoolLog_HorseShoeCrabs_header;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_found_01;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_found_02;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_found_03;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_found_04;
	public GameObject obj_touchPoolLog_HorseShoeCrabs_found_05;
	public UIButton btn_touchPoolLog_HorseShoeCrabs_factSheet;
	[Header("popup - Touch Pool Log - Sea Slugs")]
	public GameObject obj_touchPoolLog_SeaSlugs_present_notFound;
	public GameObject obj_touchPoolLog_SeaSlugs_present_foundNotOpened;
	public UIButton btn_touchPoolLog_SeaSlugs_present;
	public GameObject obj_touchPoolLog_SeaSlugs_present_opened;
	public UILabel lbl_touchPoolLog_SeaSlugs_numFound;
	public UILabel lbl_touchPoolLog_SeaSlugs_header;
	public GameObject obj_touchPoolLog_SeaSlugs_found_01;
	public GameObject obj_touchPoolLog_SeaSlugs_found_02;
	public GameObject obj_touchPoolLog_SeaSlugs_found_03;
	public GameObject obj_touchPoolLog_SeaSlugs_found_04;
	public GameObject obj_touchPoolLog_SeaSlugs_found_05;
	public UIButton btn_touchPoolLog_SeaSlugs_factSheet;
	[Header("popup - Touch Pool Log - Rays")]
	public GameObject obj_touchPoolLog_Rays_present_notFound;
	public GameObject obj_touchPoolLog_Rays_present_foundNotOpened;
	public UIButton btn_touchPoolLog_Rays_present;
	public GameObject obj_touchPoolLog_Rays_present_opened;
	public UILabel lbl_touchPoolLog_Rays_numFound;
	public UILabel lbl_touchPoolLog_Rays_header;
	public GameObject obj_touchPoolLog_Rays_found_01;
	public GameObject obj_touchPoolLog_Rays_found_02;
	public GameObject obj_touchPoolLog_Rays_found_03;
	public GameObject obj_touchPoolLog_Rays_found_04;
	public GameObject obj_touchPoolLog_Rays_found_05;
	public UIButton btn_touchPoolLog_Rays_factSheet;
	[Header("popup - Touch Pool Log - Sea Urchins")]
	public GameObject obj_touchPoolLog_SeaUrchins_present_notFound;
	public GameObject obj_touchPoolLog_SeaUrchins_present_foundNotOpened;
	public UIButton btn_touchPoolLog_SeaUrchins_present;
	public GameObject obj_touchPoolLog_SeaUrchins_present_opened;
	public UILabel lbl_touchPoolLog_SeaUrchins_numFound;
	public UILabel lbl_touchPoolLog_SeaUrchins_header;
	public GameObject obj_touchPoolLog_SeaUrchins_found_01;
	public GameObject obj_touchPoolLog_SeaUrchins_found_02;
	public GameObject obj_touchPoolLog_SeaUrchins_found_03;
	public GameObject obj_touchPoolLog_SeaUrchins_found_04;
	public GameObject obj_touchPoolLog_SeaUrchins_found_05;
	public UIButton btn_touchPoolLog_SeeaUrchins_factSheet;
	[Header("popup - Touch Pool Log - Sea Stars")]
	public GameObject obj_touchPoolLog_SeaStars_present_notFound;
	public GameObject obj_touchPoolLog_SeaStars_present_foundNotOpened;
	public UIButton btn_touchPoolLog_SeaStars_present;
	public GameObject obj_touchPoolLog_SeaStars_present_opened;
	public UILabel lbl_touchPoolLog_SeaStars_numFound;
	public UILabel lbl_touchPoolLog_SeaStars_header;
	public GameObject obj_touchPoolLog_SeaStars_found_01;
	public GameObject obj_touchPoolLog_SeaStars_found_02;
	public GameObject obj_touchPoolLog_SeaStars_found_03;
	public GameObject obj_touchPoolLog_SeaStars_found_04;
	public GameObject obj_touchPoolLog_SearStars_found_05;
	public UIButton btn_touchPoolLog_SeaStars_factSheet;

	TouchPoolGame _game;
	List<TouchIndicator> _touchIndicators;
	/// <summary>
	/// Free indices into _touchIndicators. As a stack, the index returned last is the first one
	/// handed out again.
	/// </summary>
	Stack<int> _unusedTouchIndicies;

	[Header("Point Burst")]
	public int pointBurst_tween = 7000;
	public int touchFillIndicator_tweenIn = 7900;
	public int touchFillIndicator_tweenOut = 7901;
	public int quitGameConfirmation_tweenIn = 7200;
	public int quitGameConfrimation_tweenOut = 7201;
	public int howToPlay_tweenIn = 7400;
	public int howToPlay_tweenOut = 7401;
	public int funFact_tweenIn = 7500;
	public int funFact_tweenOut = 7501;
	public int touchPoolLog_tweenIn = 7300;
	public int touchPoolLog_tweenOut = 7301;

	void Start()
	{
		_game = MiniGameBase<TouchPoolGame, TouchPoolData>.instance;

		_touchIndicators = new List<TouchIndicator>(MAX_INDICATORS);
		_unusedTouchIndicies = new Stack<int>();

		for(int i = 0; i < MAX_INDICATORS; i++) {
			// Each clone is a child of the template's parent. Index i is pushed after it, so the
			// first pop returns 9.
			GameObject obj = NGUITools.AddChild(obj_touchFillIndicator.transform.parent.gameObject, obj_touchFillIndicator.gameObject); 
			TouchIndicator touchIndicator = obj.GetComponent<TouchIndicator>();

			_touchIndicators.Add(touchIndicator);
			_unusedTouchIndicies.Push(i);
		}

		if(obj_miniMap_indicatorSprite) {
			UISprite indicatorSprite = obj_miniMap_indicatorSprite.GetComponent<UISprite>();
			if(indicatorSprite) {
				// If we're using a wide screen, need to align bottom of mini-map with
				//	the bottom of the screen.
				float screenWidth = indicatorSprite.height * uiCamera.aspect;
				// For example, a sprite 200 wide and 100 high with aspect 16/9 gives screenWidth
				// 177.78 and widthPad 22.22. Min x then drops by 11.11, max x rises by 11.11, and
				// the sprite width becomes 178. When the screen is wider than the sprite, widthPad
				// is negative and the bounds narrow instead.
				float widthPad = indicatorSprite.width - screenWidth;
				miniMapMinBounds.x -= widthPad * 0.5f;
				miniMapMaxBouns.x += widthPad * 0.5f;
				indicatorSprite.width = Mathf.RoundToInt(screenWidth);
			}
		}
	}

	public void BtnClicked_FactSwitch1()
	{
		SwitchFact(0);
	}

	public void BtnClicked_FactSwitch2()
	{
		SwitchFact(1);
	}

	public void BtnClicked_FactSwitch3()
	{
		SwitchFact(2);
	}

	public void BtnClicked_FactSwitch4()
	{
		SwitchFact(3);
	}

	public void BtnClicked_FactSwitch5()
	{
		SwitchFact(4);
	}

	/// <summary>
	/// inCreatureID is the slot 0 to 4 within currentFactPopupCreatureType. For type 2 and slot 3
	/// the fact shown is 13, and only slot 3 is highlighted. Nothing happens, sound included, when
	/// funfactUI is unset.
	/// </summary>
	void SwitchFact(int inCreatureID)
	{
		if(funfactUI) {
			TouchPoolAudio.PlayFunFactBtnClicked();

			int factsPerCelatureType = 5;
			int startIndex = ((int)currentFactPopupCreatureType * factsPerCelatureType);
			int creatureFactIndex = startIndex +  inCreatureID;

			funfactUI.ShowFact(creatureFactIndex);

			for(int i = 0; i < factFoundCreatureIconHighlights.Length; i++) {
				factFoundCreatureIconHighlights[i].SetActive(i == inCreatureID);
			}
		}
	}

	public void BtnClicked_ExitGame()
	{
		TouchPoolAudio.PlayExitGameButton();
		// Gems are awarded before GemsEarned is read, so the popup shows the value after the
		// award.
		_game.AwardEarnedGems();
		ShowQuitConfirmation(_game.GemsEarned);
	}

	public void BtnClicked_QuitGameConfirmation_Yes()
	{
		if(_game) {
			// Relies on the Unity null check, so a destroyed or missing game does nothing.
			_game.ExitGame();
		}
	}

	public void BtnClicked_QuitGameConfirmation_No()
	{
		HideQuitConfirmation();
	}

	public void BtnClicked_CloseHowToPlay()
	{
		HideHowToPlay();
		// Closing the how-to-play popup is also what brings the HUD back.
		ShowHud();
	}

	public void BtnClicked_CloseFunFact()
	{
		HideFactPopup();
	}

	public void BtnClicked_OpenTouchPoolLog()
	{
		ShowCreatureLog();
	}

	public void BtnClicked_CloseTouchPoolLog()
	{
		HideCreatureLog();
	}

    /// <summary>
    /// HideCreatureLog only plays the out tween and leaves the log active. This method deactivates
    /// it, and its name marks it as the step after that tween.
    /// </summary>
    public void OnCreatureLogTweenedOut()
    {
        if (pop_touchPoolLog) pop_touchPoolLog.SetActive(false);
    }

	public void ShowHowToPlay()
	{
		if(pop_howToPlay) {
			TouchPoolAudio.PlayPopUpEnter();
			pop_howToPlay.SetActive(true);
			// The popup is activated before its tween starts, because components on an inactive
			// object don't update.
			UIUtils.PlayTweenGroup(pop_howToPlay, howToPlay_tweenIn, true);
		}
	}

	public void HideHowToPlay()
	{
		if(pop_howToPlay) {
			UIUtils.PlayTweenGroup(pop_howToPlay, howToPlay_tweenOut, true);
			TouchPoolAudio.PlayPopUpExit();
		}
		
	}

	/// <summary>
	/// inCreatureID is the slot within inCreatureType. The game is paused only when pop_FunFact
	/// exists, while the fact text, icons and buttons are set either way.
	/// </summary>
	public void ShowFactPopup(CreatureType inCreatureType, int inCreatureID)
	{
		currentFactPopupCreatureType = inCreatureType;
		Texture creatureTexture = creatureTextures[(int)inCreatureType];

		if(pop_FunFact) {
			pop_FunFact.SetActive(true);
			UIUtils.PlayTweenGroup(pop_FunFact, funFact_tweenIn, true);
			TouchPoolAudio.PlayPopUpSuccess();

			_game.Pause();
		}

		if(funfactUI) {
			int startIndex = (int)inCreatureType * cFactsPerCreatureType;
			int creatureFactIndex = startIndex + inCreatureID;
			funfactUI.ShowFact(creatureFactIndex);
		}

		// Bitmask where bit i set means slot i of this type has been found.
		int allCreaturesCaptureForType = _game.GetAllCreaturesCapturedForType(inCreatureType);

		for(int i = 0; i < factFoundCreatureIcons.Length; i++) {
			// For example, a mask of 5 (binary 00101) shows the found icons and enables the
			// buttons for slots 0 and 2 only. The other slots stay hidden and their buttons
			// disabled.
			bool bCreatureFound = (allCreaturesCaptureForType & (1 << i)) != 0;
			factFoundCreatureIcons[i].gameObject.SetActive(bCreatureFound);

			switchFactButtons[i].enabled = bCreatureFound;

			// Found and not-found icons share the type's texture, and only which one is active
			// differs.
			factFoundCreatureIcons[i].mainTexture = creatureTexture;
			factNotFoundCreatureIcons[i].mainTexture = creatureTexture;

			factFoundCreatureIconHighlights[i].SetActive(i == inCreatureID);
		}
	}

	public void HideFactPopup()
	{
		// Unpauses before the popup check, so it runs even when pop_FunFact is unset.
		_game.UnPause();
		
		if(pop_FunFact) {
			UIUtils.PlayTweenGroup(pop_FunFact, funFact_tweenOut, true);
			TouchPoolAudio.PlayPopUpExit();
		}
	}

	public void ShowQuitConfirmation(int inGems)
	{
		if(pop_quitGameConfirmation) {
			TouchPoolAudio.PlayPopUpEnter();
			pop_quitGameConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(pop_quitGameConfirmation, quitGameConfirmation_tweenIn, true);
			

			// Needs lbl_quitGameConfirmation_totalGemsEarned assigned once the popup exists.
			lbl_quitGameConfirmation_totalGemsEarned.text = inGems.ToString();

			// pause the game;
			if(!_game.IsPaused()) {
				_game.Pause();
			}
		}
	}

	public void HideQuitConfirmation()
	{
		TouchPoolAudio.PlayPopUpExit();

		// Unpauses whether or not ShowQuitConfirmation paused the game.
		_game.UnPause();
		if(pop_quitGameConfirmation) {
			UIUtils.PlayTweenGroup(pop_quitGameConfirmation, quitGameConfrimation_tweenOut, true);

		}
	}

	public void ShowCreatureLog()
	{
		if(pop_touchPoolLog) {
			pop_touchPoolLog.SetActive(true);
			UIUtils.PlayTweenGroup(pop_touchPoolLog, touchPoolLog_tweenIn, true);
			TouchPoolAudio.PlayMenuOpen();

			_game.Pause();
		}
	}

	public void HideCreatureLog()
	{
		_game.UnPause();
		if(pop_touchPoolLog) {
			UIUtils.PlayTweenGroup(pop_touchPoolLog, touchPoolLog_tweenOut, true);
		}
	}

	public void ShowHud()
	{
		if(hud)
			hud.SetActive(true);
	}

	public void HideHud()
	{
		if(hud)
			hud.SetActive(false);
	}

	/// <summary>
	/// Returns -1 when all indicators are borrowed. The indicator methods ignore out-of-range
	/// indices, so passing -1 to them does nothing.
	/// </summary>
	public int GetAvailableTouchIndex()
	{
		if(_unusedTouchIndicies.Count > 0) {
			return _unusedTouchIndicies.Pop();
		}

		return -1;
	}

	/// <summary>
	/// Out-of-range indices, -1 included, are dropped. Nothing stops the same index being pushed
	/// twice, after which two callers could get it, so each borrowed index should be returned once.
	/// </summary>
	public void ReturnTouchIndex(int inTouchIndex)
	{
		if(inTouchIndex >= 0 && inTouchIndex < _touchIndicators.Count) {
			_unusedTouchIndicies.Push(inTouchIndex);
		}
	}

	/// <summary>
	/// Resets the fill to 0 before the in tween. The rollover sound plays at the indicator's
	/// position from before UpdateTouchIndicator moves it.
	/// </summary>
	public void ShowTouchIndicator(int inTouchIndex)
	{
		if(inTouchIndex >= 0 && inTouchIndex < _touchIndicators.Count) {
			TouchIndicator touchFillIndicator = _touchIndicators[inTouchIndex];
			touchFillIndicator.gameObject.SetActive(true);
			touchFillIndicator.SetFill(0.0f);

			UIUtils.PlayTweenGroup(touchFillIndicator.gameObject, touchFillIndicator_tweenIn, true);
			//begin anim
			TouchPoolAudio.PlayCircleTimeLp();
			TouchPoolAudio.PlayCreatureRollover(touchFillIndicator.transform.position);

		}
	}

	/// <summary>
	/// Stops the in tween before deactivating. StopCircleTimeLp takes no index, so hiding any
	/// indicator calls it even while others are still shown.
	/// </summary>
	public void HideTouchIndicator(int inTouchIndex)
	{
		if(inTouchIndex >= 0 && inTouchIndex < _touchIndicators.Count) {
			TouchIndicator touchFillIndicator = _touchIndicators[inTouchIndex];
			UIUtils.StopTweenGroup(touchFillIndicator.gameObject, touchFillIndicator_tweenIn, true);
			touchFillIndicator.gameObject.SetActive(false);
			TouchPoolAudio.StopCircleTimeLp();
		}
	}

	/// <summary>
	/// inPos is in screen pixels and is mapped through uiCamera. inFill goes to SetFill unchanged.
	/// </summary>
	public void UpdateTouchIndicator(int inTouchIndex, float inFill, Vector3 inPos)
	{
		if(inTouchIndex >= 0 && inTouchIndex < _touchIndicators.Count) {
			TouchIndicator touchFillIndicator = _touchIndicators[inTouchIndex];
			touchFillIndicator.SetFill(inFill);

			Vector3 screenToWorldPos = uiCamera.ScreenToWorldPoint(inPos);
			touchFillIndicator.transform.position = screenToWorldPos;
		}
	}

	/// <summary>
	/// xt and yt are fractions across the bounds, and Mathf.Lerp clamps them to 0..1. For example,
	/// bounds (-50,-30) to (50,30) with xt 0.25 and yt 0.5 put the dot at (-25,0). Assigning a
	/// Vector2 to localPosition sets z to 0.
	/// </summary>
	public void UpdateMiniMap(float xt, float yt)
	{
		Vector2 miniMapDotPos;
		miniMapDotPos.x = Mathf.Lerp(miniMapMinBounds.x, miniMapMaxBouns.x, xt);
		miniMapDotPos.y = Mathf.Lerp(miniMapMinBounds.y, miniMapMaxBouns.y, yt);
	
		obj_miniMap_indicatorSprite.transform.localPosition = miniMapDotPos;
	}

	public void UpdateGemsEarned(int inGems)
	{
		if(lbl_numGems) {
			lbl_numGems.text = inGems.ToString();
		}
	}

	/// <summary>
	/// Each call clones a new burst beside its template, and nothing here destroys it. inCount is
	/// written to the first UILabel found under the clone.
	/// </summary>
	public void ShowCreaturePointBurst(CreatureType inCreatureType, int inCount, Vector2 inScreenPos)
	{
		int creatureIndex = EnumListAttribute.EnumValueToIndex(inCreatureType);

		GameObject creaturePointBurst = creaturePointBurts[creatureIndex];
		if(creaturePointBurst) {
			GameObject obj = NGUITools.AddChild(creaturePointBurst.transform.parent.gameObject, creaturePointBurst);

			Vector3 screenToWorldPos = uiCamera.ScreenToWorldPoint(inScreenPos);
			obj.transform.position = screenToWorldPos;
			
			// Activated before the tween and the label lookup, so both act on a live object.
			obj.SetActive(true);
			UIUtils.PlayTweenGroup(obj, pointBurst_tween, true);

			UILabel anyLabel = obj.GetComponentInChildren<UILabel>();
			if(anyLabel) {
				anyLabel.text = inCount.ToString();
			}
		}
	}

	/// <summary>
	/// Mirrors _game.RewardWaiting only when called, so callers must call it after that value
	/// changes.
	/// </summary>
	public void UpdateRewardIndicator() {
		if(obj_touchPoolLogButton_PresentReady) {
			obj_touchPoolLogButton_PresentReady.SetActive(_game.RewardWaiting);
		}
	}
}
}
