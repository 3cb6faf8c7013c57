/*
 * Drives the Skee-Ball popups and HUD in response to button and tween-complete events, calling
 * into the shared SkeeBall_GameManager instance fetched in Start. Quitting pauses the game by
 * saving Time.timeScale and then setting it to 0, so choosing to stay can restore the saved value.
 * After a round, ShowResults awards tickets and opens the results group, and closing that group
 * opens the play-again popup. That popup's close handler charges 5 gems, then either shows
 * how-to-play on the first run or resets and resumes the game. Point bursts are instantiated from
 * a prefab and placed over a world position through their UILabel_Flashup component.
 */
using UnityEngine;
using System.Collections;
using MiniGames;
using MiniGames.UI;
using MiniGames.GemBreaker;

namespace MiniGames.SkeeBall { 
public class SkeeBall_UIManager : MonoBehaviour
{
	[Header("In Game UI")]
	public GameObject obj_mainGameScreen;
	public GameObject obj_xButton;
	public GameObject obj_mainHUD_multiplyer;
	public GameObject obj_mainHUD_multiplyer_singleDigitMultiplyer;
	public UILabel lbl_mainHUD_multiplyer;
	public GameObject obj_mainHUD_multiplyer_doubleDigitMultiplyer;
	public UILabel lbl_mainHUD_multiplyer_doubleDigitMultiplyer;
	public GameObject obj_mainHUD_score;
	public UILabel lbl_mainHUD_score;
	public UILabel lbl_mainHUD_score_back;
	public UILabel lbl_mainHUD_hiScore;
	public UILabel lbl_mainHUD_hiScore_back;
	public GameObject obj_mainHUD_frame;

	[Header("How To Play POPUP")]
	public GameObject pop_howToPlay;
	public GameObject pop_howToPlay_iOS;
	public GameObject pop_howToPlay_PCMAC;

	[Header("Level Results POPUP")]
	public MGUICarnivalResultsGroup _group_results;
	public UILabel lbl_resultsPop_header;
	public UILabel lbl_resultsPop_score;
	public UILabel lbl_resultsPop_gemsEarned;

	[Header("Gems Check POPUP")]
	public GameObject pop_playAgain;
	public GameObject pop_notEnoughGems;

	[Header("Quit Confirmation / Return To Menu POPUP")]
	public GameObject pop_quitConfirmation;
	public UILabel lbl_XXXTotalGemsEarnedNumber;

	[Header("Point Burst")]
	public GemBreakerPointBurst pop_pointBurst;
	public UILabel lbl_pointBurst_gems;

	private UI_Tick _tickResultsScore;
	private UI_Tick _tickResultsGemsEarned;
	private SkeeBall_GameManager _gameManager;
	/// <summary>
	/// Time scale saved when the quit popup pauses the game and restored by the stay button; it is
	/// only meaningful between those two calls.
	/// </summary>
	private float _timeScale;

	void Start()
	{
		// The handlers below that use the game manager depend on this running first.
		_gameManager = MiniGameBase<SkeeBall_GameManager, SkeeBall_ChartData>.instance;
	}

	#region Button Events

	public void btnClicked_closeInfoPopup()
	{
		UIUtils.PlayTweenGroup(pop_howToPlay, 7000);
	}

	public void btnClicked_exitGame()
	{
		_gameManager.gameState = SkeeBall_GameManager.EgameState.gamePaused;
		// Saved before zeroing so btnClicked_quitConfirmation_stay can put back whatever scale was
		// active; reading it afterwards would store 0.
		_timeScale = Time.timeScale;
		Time.timeScale = 0f;
		showHud(false);
		pop_quitConfirmation.SetActive(true);
		// Shows tickets already awarded plus those still pending, e.g. 12 won in earlier rounds
		// and 3 pending gives 15.
		lbl_XXXTotalGemsEarnedNumber.text = (_gameManager.ticketsWon + _gameManager.ticketsToAward()).ToString();
	}

	public void btnClicked_quitConfirmation_quit()
	{
		// Pending tickets are awarded before exiting so leaving mid-round keeps them.
		_gameManager.awardTickets(_gameManager.ticketsToAward());
		_gameManager.ExitGame();
	}

	public void btnClicked_quitConfirmation_stay()
	{
		// Restores the scale saved by btnClicked_exitGame; if that was never called, _timeScale
		// still holds its default 0 and the game stays frozen.
		Time.timeScale = _timeScale;
		_gameManager.gameState = SkeeBall_GameManager.EgameState.gameRunning;
		showHud(true);
		pop_quitConfirmation.SetActive(false);
	}

	public void btnClicked_closeHowToPlay()
	{
		UIUtils.PlayTweenGroup(pop_howToPlay, 7001);
	}

	public void btnClicked_playAgain_yes()
	{
		// Only plays the popup's tween; no gems are checked or charged here.
		UIUtils.PlayTweenGroup(pop_playAgain, 7201);
	}

	public void btnClicked_playAgain_no()
	{
		_gameManager.ExitGame();
	}

	public void btnClicked_notEnoughGems_close()
	{
		_gameManager.Exit();
	}

	#endregion

	#region Tween Events

	public void quitConfirmationPopupClose_tweenComplete()
	{
	}

	/// <summary>
	/// Closing how-to-play is what starts play: the X button comes back and setGameRunning is
	/// called, which also completes the first-time path of playAgainPopupClose_tweenComplete.
	/// </summary>
	public void howToPlayPopupClose_tweenComplete()
	{
		showHud(true);
		pop_howToPlay.SetActive(false);
		_gameManager.setGameRunning();
	}

	public void playAgainPopupClose_tweenComplete()
	{
		pop_playAgain.SetActive(false);
		// A replay costs 5 gems, and the balance is checked before MakePayment, so a player with 4
		// gems gets the not-enough-gems popup instead.
		if (UserInfo.Me.Gems >= 5)
		{
			MinigameXtHandler.MakePayment(5, _gameManager.miniGameID, CurrencyType.Gems);
			// firstTime is cleared on the first paid play, so how-to-play appears once and later
			// replays go straight to ResetGame and setGameRunning.
			if (_gameManager.firstTime)
			{
				_gameManager.firstTime = false;
				ShowHowToPlay();
			}
			else
			{
				showHud(true);
				_gameManager.ResetGame();
				_gameManager.setGameRunning();
			}
		}
		else
		{
			// Activated directly, without the tween group that ShowNotEnoughGems plays.
			pop_notEnoughGems.SetActive(true);
		}
	}

	#endregion

	/// <summary>
	/// Tickets are awarded and added to the running ticketsWon before the wait; the results popup
	/// then opens after 0.2 seconds of scaled time, so the wait does not progress while
	/// Time.timeScale is 0.
	/// </summary>
	public IEnumerator ShowResults(int inScore, int inTicketsWon)
	{
		SkeeBall_Audio.StopRoll();
		SkeeBall_Audio.StopFeedRoll();
		_gameManager.awardTickets(inTicketsWon);
		showHud(false);
		_gameManager.ticketsWon += inTicketsWon;

		yield return new WaitForSeconds(0.2f);

		lbl_resultsPop_header.text = LocalizationChartData.GetString("19072");
		_group_results.Open(inScore, inTicketsWon);
		// Subscribed on every call and removed again in OnResultsClosed, so repeated rounds do not
		// stack handlers.
		_group_results.OnCloseCompleteEvent.AddListener(OnResultsClosed);
		SkeeBall_Audio.PlayPoints();
		// The looping ticket sound runs as a coroutine on GCR.instance rather than on this
		// component.
		GCR.instance.StartCoroutine(SkeeBall_Audio.PlayTicketsLoopForDuration(1f, 1f));
	}

	private void OnResultsClosed(MGUIGroup inResultsGroup)
	{
		// Unsubscribes first so the handler fires once per ShowResults call.
		_group_results.OnCloseCompleteEvent.RemoveListener(OnResultsClosed);
		pop_playAgain.SetActive(true);
		UIUtils.PlayTweenGroup(pop_playAgain, 7200);
	}

	public void ShowHowToPlay()
	{
		pop_howToPlay.SetActive(true);
		UIUtils.PlayTweenGroup(pop_howToPlay, 7000);
		showHud(false);
	}

	/// <summary>
	/// Toggles only the X button; the score, multiplier and frame are handled by ShowScore.
	/// </summary>
	private void showHud(bool inShow)
	{
		obj_xButton.SetActive(inShow);
	}

	public void ShowScore(bool inShow)
	{
		obj_mainHUD_score.SetActive(inShow);
		obj_mainHUD_multiplyer.SetActive(inShow);
		obj_mainHUD_frame.SetActive(inShow);
	}

	public void ShowAskToPlay()
	{
		pop_playAgain.SetActive(true);
	}

	public void ShowNotEnoughGems()
	{
		pop_notEnoughGems.SetActive(true);
		UIUtils.PlayTweenGroup(pop_notEnoughGems, 7200);
	}

	/// <summary>
	/// The text is points, " X ", then the multiplier, so 10 points at a multiplier of 3 read "10 X
	/// 3"; the multiplier is also passed separately.
	/// </summary>
	public void ShowPointBurst(Vector3 inPos, int inPoints, int inMultiplyer)
	{
		GemBreakerPointBurst burst = InstantiatePointBurst(pop_pointBurst, inPos);
		if (burst)
			burst.ShowTextBurst(inPoints.ToString() + " X " + inMultiplyer.ToString(), inMultiplyer);
	}

	public void ShowPointBurst(Vector3 inPos, int inPoints)
	{
		GemBreakerPointBurst burst = InstantiatePointBurst(pop_pointBurst, inPos);
		if (burst)
			burst.ShowPointBurst(inPoints);
	}

	/// <summary>
	/// Returns null when no prefab is set. If the clone has a UILabel_Flashup, it is reparented
	/// under that component's UI root, given the game camera and shown at the world position;
	/// otherwise the clone is returned unplaced.
	/// </summary>
	private GemBreakerPointBurst InstantiatePointBurst(GemBreakerPointBurst inBurstPrefab, Vector3 inWorldPos)
	{
		if (inBurstPrefab == null)
			return null;

		GemBreakerPointBurst burst = Instantiate<GemBreakerPointBurst>(inBurstPrefab);
		if (burst)
		{
			GameObject burstObject = burst.gameObject;
			UILabel_Flashup flashup = burstObject.GetComponent<UILabel_Flashup>();
			if (flashup)
			{
				burstObject.transform.parent = flashup.uiRoot.transform;
				// Setting transform.parent keeps the world scale, so the local scale is reset to
				// one under the UI root.
				burstObject.transform.localScale = Vector3.one;
				flashup.gameCamera = _gameManager.gameCamera;
				flashup.ShowFlashup(null, inWorldPos);
			}
		}
		return burst;
	}
}
}
