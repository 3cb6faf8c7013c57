/*
 * Runs the Pushy mini-game's screens: the close button HUD, timer, how-to-play, results,
 * play-again, quit confirmation, info and text popups, plus floating point bursts. Close buttons
 * only start a closing tween group. Hiding the popup and handing control to PushyGameManager
 * happen in the separate *_tweenComplete methods, which must be invoked once that tween ends. The
 * game manager reference is cached in Start, so any handler that uses it depends on Start having
 * run. ShowResults and ShowOtherPlayerLeft are coroutines and must be started with StartCoroutine
 * for their waits to take effect.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.Pushy {
public class PushyUIManager : MonoBehaviour {

	/// <summary>
	/// Hidden from the inspector and filled in by other code. It is used only to format the
	/// player-has-left message.
	/// </summary>
	[HideInInspector]
	public	string opponentName;
		
	[Header("In Game UI")]
	public GameObject obj_mainGameScreen;
	public GameObject obj_xButton;
	public GameObject obj_timerUI;
	public UILabel lbl_timerUI;	
	
	[Header("321Go")]
	public GameObject pop_321Go;
	public GameObject pop_321Go_3;
	public GameObject pop_321Go_2;
	public GameObject pop_321Go_1;
	public GameObject pop_321Go_Go;
		
	[Header("How To Play POPUP")]
	public GameObject pop_howToPlay;
		
	[Header("Level Results POPUP")]
	public GameObject pop_levelResultsWin;
	public UILabel lbl_resultsPop_header;
	public UILabel lbl_resultsPop_score;
	public UILabel lbl_resultsPop_bonusGems;
	public UILabel lbl_resultsPop_gemsEarned;
	
	[Header("Play Again POPUP")]
	public GameObject pop_playAgain;
	
	[Header("Quit Confirmation / Return To Menu POPUP")]
	public GameObject pop_quitConfirmation;
	/// <summary>
	/// Filled from gameTotalGemsEarned when the exit button is pressed and not refreshed while the
	/// popup stays open.
	/// </summary>
	public UILabel lbl_XXXTotalGemsEarnedNumber;
	
	[Header("Further Info POPUP")]
	public GameObject pop_info;
	public UIButton btn_closePopInfo;
	
	[Header("Text Popups")]
	public GameObject popText_infoText;
	public UILabel lbl_popText_infoText_front;
	public UILabel lbl_popText_infoText_back;
	public GameObject popText_waitingForPlayer;
	public UILabel lbl_popText_waitingForPlayer_front;
	public UILabel lbl_popText_waitingForPlayer_back;
	public GameObject popText_playerHasLeft;
	public UILabel lbl_popText_playerHasLeft_front;
	public UILabel lbl_popText_playerHasLeft_back;	
	
	[Header("Point Burst")]
	public GemBreaker.GemBreakerPointBurst	pop_pointBurst;
	public UILabel lbl_pointBurst_gems;

	/// <summary>
	/// Tick components on the three result labels, looked up on the first ShowResults call and
	/// reused afterwards.
	/// </summary>
	private	UI_Tick					_tickResultsScore;
	private	UI_Tick					_tickResultsBonusGems;
	private	UI_Tick					_tickResultsGemsEarned;
	private PushyGameManager		_gameManager;


    //------------------------------------------------------------
    void Start() {
        // If PushyGameManager.instance is not set yet when Start runs, every handler below that
        // uses _gameManager will fail.
        _gameManager = PushyGameManager.instance;
    }
    
    //------------------------------------------------------------
    public void btnClicked_openInfoPopup() {
    	pop_info.SetActive(true);
		// Opening plays the info group together with the how-to-play flip. Closing plays the
		// matching pair in reverse order.
		UIUtils.PlayTweenGroup(pop_info, 7400);
		UIUtils.PlayTweenGroup(pop_howToPlay, 7001); // how to play tween 'flip' tween
    }
    //------------------------------------------------------------
    public void btnClicked_closeInfoPopup() {
		UIUtils.PlayTweenGroup(pop_howToPlay, 7000); // how to play tween 'unflip' tween
		// The info popup is not deactivated here. Only its closing tween group is played.
		UIUtils.PlayTweenGroup(pop_info, 7401);
    }
    
    //------------------------------------------------------------
    public void btnClicked_exitGame() {
		// Hides the close button while the confirmation is open. The stay handler shows it again.
		showHud(false);
    	pop_quitConfirmation.SetActive(true);
		lbl_XXXTotalGemsEarnedNumber.text = _gameManager.gameTotalGemsEarned.ToString();
    }
    
    //------------------------------------------------------------
    public void btnClicked_quitConfirmation_quit() {
    	_gameManager.ExitGame();
    }
    
    //------------------------------------------------------------
    public void btnClicked_quitConfirmation_stay() {
		showHud(true);
    	pop_quitConfirmation.SetActive(false);
    }
    
    //------------------------------------------------------------
    public void btnClicked_closeHowToPlay() {
    	// Same effect as showHud(true), since the HUD consists only of this button.
    	obj_xButton.SetActive(true);
		pop_howToPlay.SetActive(false);
		
        // Hide a canvas showing "Waiting for xxx"
        _gameManager.OnHowToPlayClosed();
        
        // Stop splash music
        MiniGameAudioBase.StopSplashMusic();
    }
    
    //------------------------------------------------------------
    public void HideWaitingForPlayer() {
		popText_waitingForPlayer.SetActive(false);
    }    
    
    //------------------------------------------------------------
    public void ShowWaitingForPlayer() {
		popText_waitingForPlayer.SetActive(true);
    }
    
    //------------------------------------------------------------
    public void btnClicked_closeResultsPopup() {
		// The popup stays active until resultsPopupClose_tweenComplete hides it and requests the
		// rematch window.
		UIUtils.PlayTweenGroup(pop_levelResultsWin, 7101);
    }
    //------------------------------------------------------------
    public void btnClicked_playAgain_yes() {
		UIUtils.PlayTweenGroup(pop_playAgain, 7201);
    }
    //------------------------------------------------------------
    public void btnClicked_playAgain_no() {
    	_gameManager.ExitGame();
    }
    
    //------------------------------------------------------------
    public void resultsPopupClose_tweenComplete() {
		pop_levelResultsWin.SetActive(false);
		_gameManager.ShowRematchWindow();
    }
    
    //------------------------------------------------------------
    public void howToPlayPopupClose_tweenComplete() {
    	showHud(true);
		pop_howToPlay.SetActive(false);
    }
    
    //------------------------------------------------------------
    public void playAgainPopupClose_tweenComplete() {
		pop_playAgain.SetActive(false);
		
    	showHud(true);
		// The game is reset only after the play-again popup is gone and the HUD is back.
		_gameManager.ResetGame();
    }
    
    //------------------------------------------------------------
    public IEnumerator ShowResults(int inTimeGems, int inBonusGems) {

		// stop the screen timer
		UIUtils.StopTweenGroup(obj_timerUI, 9000);
		
        showHud(false);
		// WaitForSeconds uses scaled time, so a timeScale of zero would stall the results here.
		yield return new WaitForSeconds(0.2f);

		// One null check covers all three ticks because they are always fetched together.
		if (!_tickResultsScore) {
			_tickResultsScore		= lbl_resultsPop_score.GetComponent<UI_Tick>();
			_tickResultsBonusGems	= lbl_resultsPop_bonusGems.GetComponent<UI_Tick>();
			_tickResultsGemsEarned	= lbl_resultsPop_gemsEarned.GetComponent<UI_Tick>();
		}
		
	    // if player is winner, change the title of the popup from 'You Lost' to 'You Won'
		if (_gameManager.winCondition == EWinCondition.SUCCESS) {
			// Only EWinCondition.SUCCESS selects the first header string. Every other condition
			// gets the second.
			lbl_resultsPop_header.text = LocalizationChartData.GetString("19072");
		} else {
			lbl_resultsPop_header.text = LocalizationChartData.GetString("27423");
		}

		// show the results popup
		pop_levelResultsWin.SetActive(true);

		// do tweens for results screen intro
		UIUtils.PlayTweenGroup(pop_levelResultsWin, 7100);
        
		if (_gameManager.winCondition == EWinCondition.SUCCESS) {
			lbl_resultsPop_header.text = LocalizationChartData.GetString("19072");
		} else {
			lbl_resultsPop_header.text = LocalizationChartData.GetString("27423");
		}

		// show point totals
		tickIt(_tickResultsScore,		inTimeGems.ToString(),						lbl_resultsPop_score.text);
		tickIt(_tickResultsBonusGems,	inBonusGems.ToString(),						lbl_resultsPop_bonusGems.text);
		// The earned total is the sum of the two parts, so 120 time gems plus 30 bonus gems ticks
		// up to 150.
		tickIt(_tickResultsGemsEarned,	(inTimeGems + inBonusGems).ToString(),		lbl_resultsPop_gemsEarned.text);
    }
    
    //------------------------------------------------------------
    void tickIt(UI_Tick inTick, string inText, string inLblText) {
		// animate total points

		inLblText = "00";
		// The tick is disabled while its target and reset state change, then re-enabled to run
		// again with the new maximum.
		inTick.enabled		= false; 
		// The text always comes from int.ToString, so it parses back to the same number, for
		// example "150" to 150f.
		inTick.m_max		= float.Parse(inText);
		inTick.Reset();
		inTick.enabled		= true;
    }
    
    //------------------------------------------------------------
    public void ShowHowToPlay() {
        // Show how to play splash screen
    	pop_howToPlay.SetActive(true);
		// Starts the how-to-play intro tween. btnClicked_closeHowToPlay later stops the splash
		// music.
		UIUtils.PlayTweenGroup(pop_howToPlay, 7000);
		showHud(false);

        PushyAudio.PlayMusPushyhtp();
    }  

    //------------------------------------------------------------
    void showHud(bool inShow) {
    	// Only the close button is toggled. The timer UI is hidden separately in
    	// ShowOtherPlayerLeft.
    	obj_xButton.SetActive(inShow);
    }
  
     //-------------------
    public void ShowPointBurst(Vector3 inPos, int inPoints, int inMultiplyer) {
		// The result is null when no burst prefab is assigned, and then nothing is shown.
		GemBreaker.GemBreakerPointBurst	b	= InstantiatePointBurst(pop_pointBurst, inPos);
		if ( b ) {
			// Points 10 with multiplier 3 display as "10 X 3".
			b.ShowTextBurst(inPoints.ToString() + " X " + inMultiplyer.ToString(), inMultiplyer);
		}
    }
    
    //-------------------
    public void ShowPointBurst(Vector3 inPos, int inPoints) {
		GemBreaker.GemBreakerPointBurst	b	= InstantiatePointBurst(pop_pointBurst, inPos);
		if ( b ) {
			b.ShowPointBurst(inPoints);
		}
    }
    
    //-------------------
    public IEnumerator ShowOtherPlayerLeft() {
    	// hide all UI
    	obj_timerUI.SetActive(false);
		// Everything that could cover the message is hidden, including an open quit confirmation.
		pop_howToPlay.SetActive(false);
		popText_waitingForPlayer.SetActive(false);
		popText_infoText.SetActive(false);
		pop_quitConfirmation.SetActive(false);
		obj_xButton.SetActive(false);

		// The opponent's name is inserted into the localized template, and the same text goes on
		// the front and back labels.
		string lmsg				= string.Format(LocalizationChartData.GetString("20365"), opponentName);
		lbl_popText_playerHasLeft_front.text = lmsg;
		lbl_popText_playerHasLeft_back.text = lmsg;
		
		popText_playerHasLeft.SetActive(true);
    	UIUtils.PlayTweenGroup(popText_playerHasLeft, 8);
    	// After two seconds only the message is hidden. None of the hidden UI is shown again.
    	yield return new WaitForSeconds(2.0f);
		
		popText_playerHasLeft.SetActive(false);
    }
    
    //----------------
	GemBreaker.GemBreakerPointBurst InstantiatePointBurst(GemBreaker.GemBreakerPointBurst inBurstPrefab, Vector3 inWorldPos) {

		// An unassigned prefab yields null, and both ShowPointBurst overloads check for that.
		if ( inBurstPrefab == null ) {
			return null;
		}

		GemBreaker.GemBreakerPointBurst				results		= Instantiate(inBurstPrefab);
		
		if ( results ) {
			GameObject	aGO					= results.gameObject;
			// Only a burst carrying UILabel_Flashup is reparented and positioned. Without it, the
			// instance stays where Instantiate put it.
			UILabel_Flashup aFlash			= aGO.GetComponent<UILabel_Flashup>();
			
			if ( aFlash ) {
				aGO.transform.parent 			= aFlash.uiRoot.transform;
				// Assigning Transform.parent keeps the world scale, which alters localScale under
				// the UI root, so the scale is reset to one.
				aGO.transform.localScale 		= Vector3.one;
				
				// The game camera is handed over before ShowFlashup receives the world position.
				aFlash.gameCamera		= _gameManager.gameCamera;
				aFlash.ShowFlashup(null, inWorldPos);
			}
		}
		
		return results;
	}
    
}
}
