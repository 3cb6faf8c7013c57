using DG.DeInspektor.Attributes;
using DG.Tweening;
using MiniGames;
using MiniGames.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.PVPStack
{

	/// <summary>
	/// Responsible for holding references to various elements of the PvpStack UI
	/// </summary>
	public class PVPStackUI : MonoBehaviour
	{

		//-----
		// Public
		// ------

		public MGUITimerGroup	roundTimer					= null;				// reference to the round timer
		public MGUITimedGroup	howToPlayScreen				= null;				// reference to the popup describing how to play
		public MGUIGroup		readyGoCountdown			= null;				// reference to the ready 3..2..1..go countdown before gameplay starts 
		public GameObject		judgementScreen				= null;				// reference to the judgement screen (categories and cakes that appear after a stack game finishes)
		public GameObject		hud							= null;				// reference to the full HUD
		public GameObject		closeButton					= null;				// reference to the close button
		public GameObject		waitingForOtherPlayerScreen = null;				// reference to popup that displays "waiting for other player" while waiting to get a response from the server
		public GameObject		quitConfirmationPopup		= null;				// reference to popup asking to confirm quitting

		// Player HUD
		public UILabel			player1NameHUDLabel			= null;				// label displaying the player's name
		public UILabel			player2NameHUDLabel			= null;				// label display the opponent's name

		
		// Gems Tween Container
		public GameObject		Player1_GemsTweenContainer		= null;				// This container will have different positions in HUD and JudgeScreen for Player 1.
		public UILabel			gemsLabel						= null;				// label displaying the player's current gem balance
		
		// Gems Tween Container
		public GameObject		Player2_GemsTweenContainer		= null;				// This container will have different positions in HUD and JudgeScreen for Player 2.
		public UILabel			gemsLabel_player2				= null;				// label displaying the opponent's current gem balance

		public GameObject		judgementScreen_OKbuttonGroup	= null;				// OK button group in the judging screen.

		public GameObject		player1ComboContainer		= null;				// Container for player 1 pop-text.
		public GameObject		player1GreatCombo			= null;				// GreatCombo presenter in player 1 pop-text.
		public GameObject		player1BadCombo				= null;				// BadCombo presenter in player 1 pop-text.
		public UILabel			player1ComboGemsLabel		= null;				// label showing the number of gems received for this stack
		public GameObject		player1HeightBonus			= null;				// bonus text presenter for perfect height.
		public UILabel			player1HeightBonusGemsLabel	= null;				// label to show gems for the perfect height achievement.

		public GameObject		player2ComboContainer		= null;				// Container for player 2 pop-text.
		public GameObject		player2GreatCombo			= null;				// GreatCombo presenter in player 2 pop-text.
		public GameObject		player2BadCombo				= null;				// BadCombo presenter in player 2 pop-text.
		public UILabel			player2ComboGemsLabel		= null;				// label showing the number of gems received for this stack
		public GameObject		player2HeightBonus			= null;				// bonus text presenter for perfect height.
		public UILabel			player2HeightBonusGemsLabel	= null;				// label to show gems for the perfect height achievement.

		public GameObject		popup_Rematch				= null;				// Popup window asks whether player wants to play a rematch
		public UIButton			btn_Rematch_Yes				= null;				// Yes button in "Do you want a rematch?" popup.
		public UIButton			btn_Rematch_No				= null;				// No button in "Do you want a rematch?" popup.

		/// <summary>
		/// these are the individual category frames which show cakes and the percentage bars. each one is like a little mini grid screen
		/// </summary>
		[EnumList(typeof(JudgingCategory), 0.35f)]
		public List<JudgeCategoryUI> categories	= new List<JudgeCategoryUI>();



		//-----------------------------------
		// Private Vars
		//-----------------------------------

		private PVPStackGame	_game		= null;										// quick reference to the game object this UI is referencing	

		private const int kComboChangeTweenGroup = 99;
		//-----------------------------------
		// Core Methods
		//-----------------------------------

		/// <summary>
		/// cache the game reference
		/// </summary>
		private void Start() 
		{
			// The game instance is cached in Start, so calls that reach _game before Start has run
			// see null.
			_game = MiniGameBase<PVPStackGame, PVPStackData>.instance;
		}


		//-----------------------------------
		// Public Methods - UpdateUI
		//-----------------------------------

		/// <summary>
		/// respond to game updating player's gem text
		/// </summary>
		/// <param name="inGemAmount">the player's total gem count</param>
		public void UpdatePlayerGemText(int inGemAmount)
		{		
			if (gemsLabel)
			{
				gemsLabel.text = inGemAmount.ToString();
			}
			
			// Tween group 6060 is replayed with every gem update, giving the counter a pulse even
			// when the amount does not change.
			UIUtils.PlayTweenGroup(Player1_GemsTweenContainer, 6060, true,true);
		}

		/// <summary>
		/// respond to game updating opponent's gem text
		/// </summary>
		/// <param name="inGemAmount">the opponent's total gem count</param>
		public void UpdateOpponentGemText(int inGemAmount)
		{		
			if (gemsLabel_player2)
			{
				gemsLabel_player2.text = inGemAmount.ToString();
			}
			
			UIUtils.PlayTweenGroup(Player2_GemsTweenContainer, 6060, true,true);
		}

		/// <summary>
		/// update the player's name text in the HUD
		/// </summary>
		/// <param name="inName">the player's name being displayed</param>
		public void SetPlayerNameText(PVPPlayer inPlayer, string inName)
		{
			// Any value other than Player1 or Player2 leaves both labels unchanged.
			if (inPlayer == PVPPlayer.Player1)
			{
				player1NameHUDLabel.text = inName;
			}
			else if (inPlayer == PVPPlayer.Player2)
			{
				player2NameHUDLabel.text = inName;
			}
		}

		/// <summary>
		/// show the close button
		/// </summary>
		public void ShowCloseButton()
		{
			if (closeButton)
			{
				closeButton.SetActive(true);
			}
		}

		/// <summary>
		/// hide the close button
		/// </summary>
		public void HideCloseButton()
		{
			if (closeButton)
			{
				closeButton.SetActive(false);
			}
		}

		/// <summary>
		/// show the HUD.
		/// </summary>
		public void ShowHUD()
		{
			if (hud)
			{
				hud.SetActive(true);
			}
		}

		/// <summary>
		/// hide the HUD
		/// </summary>
		public void HideHUD()
		{
			if (hud)
			{
				hud.SetActive(false);
			}
		}

		/// <summary>
		/// show the waiting for other player popup
		/// </summary>
		public void ShowWaitingForPlayer()
		{
			if (waitingForOtherPlayerScreen)
			{
				waitingForOtherPlayerScreen.SetActive(true);
			}
		}

		/// <summary>
		/// hide the waiting for other player popup
		/// </summary>
		public void HideWaitingForPlayer()
		{
			if (waitingForOtherPlayerScreen)
			{
				waitingForOtherPlayerScreen.SetActive(false);
			}
		}

		/// <summary>
		/// show the round timer
		/// </summary>
		public void ShowRoundTimer()
		{
			if (roundTimer != null)
			{
				// Tween group 5001 is the timer's open animation; OnFinalSeconds plays group 5000
				// on the same object.
				UIUtils.PlayTweenGroup(roundTimer.gameObject, 5001, true, true, -1f, false, -1f, -1f);
				// The timer reads the game's GameplayTimer through a delegate each time, so it
				// follows the game's value instead of holding a copy taken at open.
				roundTimer.Open(() => { return _game.GameplayTimer; }, OnTimerTick, OnTimerFinished);
			}
		}

		/// <summary>
		/// when the timer ticks down by a second
		/// </summary>
		private void OnTimerTick()
		{
			PVPStackAudio.PlayTimerTick();
		}

		/// <summary>
		/// when the timer finishes
		/// </summary>
		private void OnTimerFinished()
		{
			PVPStackAudio.PlayTimerFinished();
		}

		/// <summary>
		/// hide the round timer
		/// </summary>
		public void HideRoundTimer()
		{
			if (roundTimer != null)
			{
				roundTimer.Close();
			}
		}

		/// <summary>
		/// show the how to play screen
		/// </summary>
		public void ShowHowToPlay()
		{
			if (howToPlayScreen)
			{
				HideCloseButton();
				HideHUD();
				howToPlayScreen.Open(MiniGameBase<PVPStackGame, PVPStackData>.data.howToPlayDuration);
				// The listener is added after Open and removed in OnHowToPlayClosed, so every
				// opening registers exactly one callback and a repeat opening does not fire
				// ReportHowToPlayClosed twice.
				howToPlayScreen.OnCloseCompleteEvent.AddListener(OnHowToPlayClosed);

				// audio: start how to play music
				PVPStackAudio.PlayMusicHowToPlay();
				PVPStackAudio.PlayHowToPlayAnimationSounds();
			}
		}

		/// <summary>
		/// respond to the how to play screen closing - do things to the game and UI that we want to occur after the player has read through how to play
		/// </summary>
		/// <param name="inHowToPlayGroup">which UI group the method is being called from</param>
		private void OnHowToPlayClosed(MGUIGroup inHowToPlayGroup)
		{
			// Unsubscribe first so later closes of this shared group do not report how-to-play
			// closing again.
			inHowToPlayGroup.OnCloseCompleteEvent.RemoveListener(OnHowToPlayClosed);			
			
			// tell game to start gameplay
			_game.ReportHowToPlayClosed();

			PVPStackAudio.StopHowToPlayAnimationSounds();
			PVPStackAudio.StopMusicHowToPlay();
			ShowCloseButton();
		}


		/// <summary>
		/// show the Countdown (3..2..1..Go!)
		/// </summary>
		public void ShowReadyGoCountdown()
		{
			if (readyGoCountdown != null)
			{
				// Subscribe before Open so the close event cannot be missed; the handler
				// unsubscribes itself so each countdown reports completion once.
				readyGoCountdown.OnCloseCompleteEvent.AddListener(OnReadyGoCountdownComplete);
				readyGoCountdown.Open();

				// fire off initial 3-2-1 sound
				OnCountdown321();
			}
		}

		/// <summary>
		/// respond to the Countdown closing - do things to the game and UI that we want to occur after the player has read through ready go
		/// </summary>
		/// <param name="inCountdownGroup">which UI group the method is being called from</param>
		private void OnReadyGoCountdownComplete(MGUIGroup inCountdownGroup)
		{
			readyGoCountdown.OnCloseCompleteEvent.RemoveListener(OnReadyGoCountdownComplete);
			_game.ReportCountdownComplete();
		}

		public void ShowComboChangeText(PVPPlayer inPlayer, int inComboChange, int inGems)
		{
			GameObject player_ComboContainer	= inPlayer == PVPPlayer.Player1 ? player1ComboContainer		: player2ComboContainer;
			GameObject player_GreatCombo		= inPlayer == PVPPlayer.Player1 ? player1GreatCombo			: player2GreatCombo;
			// Both presenters are cleared first so a great and a bad pop-text never show together;
			// a change of exactly zero leaves both hidden and plays no tween or sound.
			GameObject player_BadCombo			= inPlayer == PVPPlayer.Player1 ? player1BadCombo			: player2BadCombo;
			UILabel player_ComboGemsLabel		= inPlayer == PVPPlayer.Player1 ? player1ComboGemsLabel		: player2ComboGemsLabel;

			player_GreatCombo.SetActive(false);
			player_BadCombo.SetActive(false);

			if (inComboChange > 0)
			{
				// positive combo: good stack ("GreatStack x Gems")
				player_GreatCombo.SetActive(true);

				player_ComboGemsLabel.text = inGems.ToString();
				// Great and bad stacks replay the same tween group on the shared container, so a
				// new result restarts the pop animation instead of stacking a second one.
				UIUtils.PlayTweenGroup(player_ComboContainer, kComboChangeTweenGroup, true, true);

				// play sound
				PVPStackAudio.PlayGreatStack();

				// play a bit of visual fx
				_game.DoGreatStackLineFx(inPlayer);
			}
			else if (inComboChange < 0)
			{
				// negative combo: bad stack ("Bad Stack")
				player_BadCombo.SetActive(true);
				UIUtils.PlayTweenGroup(player_ComboContainer, kComboChangeTweenGroup, true, true);

				// play sound
				PVPStackAudio.PlayBadStack();
			}
		}

		public void ShowHeightBonusGems(PVPPlayer inPlayer, int inGems)
		{
			GameObject player_HeightBonus		= inPlayer == PVPPlayer.Player1 ? player1HeightBonus		: player2HeightBonus;
			// The tween group is played on the parent of the height bonus presenter, so that
			// presenter must sit under its own group object in the hierarchy.
			GameObject player_HeightBonusGroup	= player_HeightBonus.transform.parent.gameObject;
			UILabel player_HeightBonusGemsLabel	= inPlayer == PVPPlayer.Player1 ? player1HeightBonusGemsLabel : player2HeightBonusGemsLabel;
			
			// The bonus presenter is switched on here and nowhere in this class switched off
			// again, so it stays visible until other code hides it.
			player_HeightBonus.SetActive(true);

			player_HeightBonusGemsLabel.text = inGems.ToString();
			// The height bonus reuses the combo tween group id on its parent group; changing
			// kComboChangeTweenGroup changes both animations.
			UIUtils.PlayTweenGroup(player_HeightBonusGroup, kComboChangeTweenGroup, true, true);
		}

		public void HideComboUI()
		{
			player1ComboContainer.SetActive(false);
			player2ComboContainer.SetActive(false);
		}

		/// <summary>
		/// show the judgement screen (call this just before the game shows the "judging" result - it hides all the categories)
		/// </summary>
		public void ShowJudgementScreen()
		{
			// Categories are hidden before the screen is activated so none from a previous match
			// flash up before ShowCategory turns them on one by one.
			HideAllCategories();
			// ---
			judgementScreen.SetActive(true);
		}

		/// <summary>
		/// hide the judgement screen.
		/// </summary>
		public void HideJudgementScreen()
		{
			// Gem counters are tweened back to their HUD positions before the judgement screen
			// goes away, pairing with TweenGemUIPositions(true) when judging starts.
			TweenGemUIPositions(false);
			
			// ---
			judgementScreen.SetActive(false);
		}

		public void TweenGemUIPositions(bool forJudgementScreen)
		{
			// Groups 1555/1557 move the player and opponent gem counters into judging positions
			// and 1556/1558 move them back; the two pairs must stay matched per player.
			if (forJudgementScreen)
			{
				UIUtils.PlayTweenGroup(Player1_GemsTweenContainer, 1555, true, true);
				UIUtils.PlayTweenGroup(Player2_GemsTweenContainer, 1557, true, true);
			}
			else
			{
				UIUtils.PlayTweenGroup(Player1_GemsTweenContainer, 1556, true, true);
				UIUtils.PlayTweenGroup(Player2_GemsTweenContainer, 1558, true, true);
			}
		}

		/// <summary>
		/// hide all of the judgement categories
		/// </summary>
		public void HideAllCategories()
		{
			for (int c = 0; c < categories.Count; c++)
			{
				categories[c].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// show a given judgement category. turns it on with the cakes as well as reveal the winner
		/// </summary>
		public IEnumerator ShowCategory(JudgingCategory inCategory, PVPPlayer inPlayer, float inWaitTime, bool doWaitAtEnd = true)
		{
			// Categories are indexed by the enum's position through EnumListAttribute, so the
			// inspector list must hold one entry per JudgingCategory in enum order or this index
			// misses.
			int index = EnumListAttribute.EnumValueToIndex<JudgingCategory>(inCategory);

			categories[index].gameObject.SetActive(true);
			PVPStackAudio.PlayJudgingCategoryPopup();

			// With doWaitAtEnd true the coroutine lasts twice inWaitTime: one wait before the
			// winner is revealed and one after, e.g. 0.8 gives 1.6 seconds per category.
			yield return new WaitForSeconds(inWaitTime);

			categories[index].RevealWinner(inPlayer);
			PVPStackAudio.PlayJudgingCategoryCheck(inCategory);

            // Pass false for the last category so the caller can show the continue button without
            // an extra pause.
            if (doWaitAtEnd)
            {
                yield return new WaitForSeconds(inWaitTime);
            }
        }

		/// <summary>
		/// shows the continue button after the first set of judgement categories has been shown
		/// </summary>
		public void ShowJudgementContinueButton()
		{
			judgementScreen_OKbuttonGroup.SetActive(true);
			PVPStackAudio.PlayJudgingCategoryPopup();
		}

		/// <summary>
		/// hides the continue button after the first set of judgement categories has been shown
		/// </summary>
		public void HideJudgementContinueButton()
		{
			judgementScreen_OKbuttonGroup.SetActive(false);
		}

		/// <summary>
		/// respond to the continue button being pressed
		/// </summary>
		public void ButtonClick_JudgementScreen_OK()
		{
			HideJudgementScreen();
			HideCloseButton();

			// show the rematch window
			_game.ShowRematchWindow();
		}

		/// <summary>
		/// when the timer reaches its final seconds
		/// </summary>
		public void OnFinalSeconds()
		{
			UIUtils.PlayTweenGroup(roundTimer.gameObject, 5000, true, true);
		}

		public void OnCountdown321()
		{
			// audio: countdown
			PVPStackAudio.PlayCountdown321();
		}

		public void OnCountdownGo()
		{
			// audio: countdown finished
			PVPStackAudio.PlayCountdownGo();
		}

		/// <summary>
		/// show the quit confirmation popup window
		/// </summary>
		public void ShowQuitConfirmationPopup()
		{
			if (quitConfirmationPopup)
			{
				quitConfirmationPopup.SetActive(true);
			}
		}

		/// <summary>
		/// hide the quit confirmation popup window
		/// </summary>
		public void HideQuitConfirmationPopup()
		{
			if (quitConfirmationPopup)
			{
				quitConfirmationPopup.SetActive(false);
			}
		}

		/// <summary>
		/// the button has been clicked to close the minigame
		/// </summary>
		public void BtnClicked_TryClose()
		{			
			ShowQuitConfirmationPopup();
		}

		/// <summary>
		/// quitting has been confirmed
		/// </summary>
		public void BtnClicked_QuitConfirmation_Yes()
		{
			_game.ExitGame();
		}

		/// <summary>
		/// closed popup, canceled a close game
		/// </summary>
		public void BtnClicked_QuitConfirmation_No()
		{
			HideQuitConfirmationPopup();
		}

	}


}
