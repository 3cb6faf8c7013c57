/*
 * Runs the on-screen display for a two-player bowling match. It covers the turn banners and
 * countdown, the emote and canned-chat bubbles, the strike, spare and turkey banners, and the
 * quit, how-to-play and end-game popups. Start caches the shared BowlingGameManager and resets the
 * UI. From then on, public methods such as StartUp, PlayersTurnStart, PlayersTurnEnd, the Show
 * methods and ActivateEndGamePopup drive what is visible, while Update counts down the bubble
 * timers and the turn clock. Button handlers show an emote or chat locally and also send it
 * through MinigameXtHandler. For each player an emote and a chat cancel each other, so only one
 * bubble stays up at a time.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MiniGames.Bowling
{
	/*===============================================*/
	public class PVP_Bowling_UI_Manager : MonoBehaviour
	{
		/// <summary>
		/// Set from BowlingGameManager.instance in Start and used for the turn timer, pause state,
		/// exit, effect objects and miniGameID, so public methods that touch it need Start to have
		/// run first.
		/// </summary>
		BowlingGameManager	_game;

		public GameObject	obj_closeButton;
		public UIButton		btn_closeGame;

		[Header("chat feature objects")]
		public GameObject	obj_player1_chatBubble;
		public GameObject	obj_player2_chatBubble;
		public GameObject	obj_player1_chatOptionsButtons;
		public UIButton		btn_player1_chatOption1;
		public UIButton		btn_player1_chatOption2;
		public UIButton		btn_player1_chatOption3;
		public UIButton		btn_player1_chatOption4;

		public GameObject	obj_player1Scorecard;

		public GameObject	obj_player1NameActive;
		public UILabel		lbl_player1NameActiveFront;
		public UILabel		lbl_player1NameActiveBack;
		public GameObject	obj_player1NameInactive;
		public UILabel		lbl_player1NameInactive;

		public UISprite		spr_player1_round1_outline_active;
		public UISprite		spr_player1_round1_outline_inactive;
		public UILabel		lbl_player1_round1_totalScore_active;
		public UILabel		lbl_player1_round1_totalScore_inactive;

		public UISprite		spr_player1_round1_a_outline_active;
		public UILabel		lbl_player1_round1_a_active;
		public UISprite		spr_player1_round1_a_outline_inactive;
		public UILabel		lbl_player1_round1_a_inactive;

		public UISprite		spr_player1_round1_2_bgd_active;
		public UILabel		lbl_player1_round1_2_active;
		public UILabel		lbl_player1_round1_2_inactive;

		public UISprite		spr_player1_round1_3_bgd_active;
		public UILabel		lbl_player1_round1_3_active;
		public UILabel		lbl_player1_round1_3_inactive;

		public UISprite		spr_player1_round2_outline_active;
		public UISprite		spr_player1_round2_outline_inactive;
		public UILabel		lbl_player1_round2_totalScore_active;
		public UILabel		lbl_player1_round2_totalScore_inactive;

		public UISprite		spr_player1_round2_a_outline_active;
		public UILabel		lbl_player1_round2_a_active;
		public UISprite		spr_player1_round2_a_outline_inactive;
		public UILabel		lbl_player1_round2_a_inactive;

		public UISprite		spr_player1_round2_2_bgd_active;
		public UILabel		lbl_player1_round2_2_active;
		public UILabel		lbl_player1_round2_2_inactive;

		public UISprite		spr_player1_round2_3_bgd_active;
		public UILabel		lbl_player1_round2_3_active;
		public UILabel		lbl_player1_round2_3_inactive;

		public UISprite		spr_player1_round3_outline_active;
		public UISprite		spr_player1_round3_outline_inactive;
		public UILabel		lbl_player1_round3_totalScore_active;
		public UILabel		lbl_player1_round3_totalScore_inactive;

		public UISprite		spr_player1_round3_a_outline_active;
		public UILabel		lbl_player1_round3_a_active;
		public UISprite		spr_player1_round3_a_outline_inactive;
		public UILabel		lbl_player1_round3_a_inactive;

		public UISprite		spr_player1_round3_2_bgd_active;
		public UILabel		lbl_player1_round3_2_active;
		public UILabel		lbl_player1_round3_2_inactive;

		public UISprite		spr_player1_round3_3_bgd_active;
		public UILabel		lbl_player1_round3_3_active;
		public UILabel		lbl_player1_round3_3_inactive;

		public UISprite		spr_player1_round3_4_bgd_active;
		public UILabel		lbl_player1_round3_4_active;
		public UILabel		lbl_player1_round3_4_inactive;

		public GameObject	obj_player1_emoticonButtons;
		public UIButton		btn_player1_emo_heart;
		public UIButton		btn_player1_emo_grin;
		public UIButton		btn_player1_emo_wink;
		public UIButton		btn_player1_emo_laugh;

		/// <summary>
		/// Whether this object is active decides whether Update runs the turn countdown and whether
		/// PlayersTurnEnd has anything to tear down.
		/// </summary>
		public GameObject	obj_player1_timer;
		public UILabel		lbl_player1_time;
		/// <summary>
		/// SetEmote activates this bubble, but no code here deactivates it; it is hidden only
		/// through tween group 101.
		/// </summary>
		public  GameObject	obj_player1_emoBubble;
		public GameObject	obj_player1_emo_heart;
		public UITexture	spr_player1_emo_heart;
		public GameObject	obj_player1_emo_grin;
		public UITexture	spr_player1_emo_grin;
		public GameObject	obj_player1_emo_wink;
		public UITexture	spr_player1_emo_wink;
		public GameObject	obj_player1_emo_laugh;
		public UITexture	spr_player1_emo_laugh;

		public GameObject	obj_player2Scorecard;

		public GameObject	obj_player2NameActive;
		public UILabel		lbl_player2NameActiveFront;
		public UILabel		lbl_player2NameActiveBack;
		public GameObject	obj_player2NameInactive;
		public UILabel		lbl_player2NameInactive;

		public UISprite		spr_player2_round1_outline_active;
		public UISprite		spr_player2_round1_outline_inactive;
		public UILabel		lbl_player2_round1_totalScore_active;
		public UILabel		lbl_player2_round1_totalScore_inactive;

		public UISprite		spr_player2_round1_a_outline_active;
		public UILabel		lbl_player2_round1_a_active;
		public UISprite		spr_player2_round1_a_outline_inactive;
		public UILabel		lbl_player2_round1_a_inactive;

		public UISprite		spr_player2_round1_2_bgd_active;
		public UILabel		lbl_player2_round1_2_active;
		public UILabel		lbl_player2_round1_2_inactive;

		public UISprite		spr_player2_round1_3_bgd_active;
		public UILabel		lbl_player2_round1_3_active;
		public UILabel		lbl_player2_round1_3_inactive;

		public UISprite		spr_player2_round2_outline_active;
		public UISprite		spr_player2_round2_outline_inactive;
		public UILabel		lbl_player2_round2_totalScore_active;
		public UILabel		lbl_player2_round2_totalScore_inactive;

		public UISprite		spr_player2_round2_a_outline_active;
		public UILabel		lbl_player2_round2_a_active;
		public UISprite		spr_player2_round2_a_outline_inactive;
		public UILabel		lbl_player2_round2_a_inactive;

		public UISprite		spr_player2_round2_2_bgd_active;
		public UILabel		lbl_player2_round2_2_active;
		public UILabel		lbl_player2_round2_2_inactive;

		public UISprite		spr_player2_round2_3_bgd_active;
		public UILabel		lbl_player2_round2_3_active;
		public UILabel		lbl_player2_round2_3_inactive;

		public UISprite		spr_player2_round3_outline_active;
		public UISprite		spr_player2_round3_outline_inactive;
		public UILabel		lbl_player2_round3_totalScore_active;
		public UILabel		lbl_player2_round3_totalScore_inactive;

		public UISprite		spr_player2_round3_a_outline_active;
		public UILabel		lbl_player2_round3_a_active;
		public UISprite		spr_player2_round3_a_outline_inactive;
		public UILabel		lbl_player2_round3_a_inactive;

		public UISprite		spr_player2_round3_2_bgd_active;
		public UILabel		lbl_player2_round3_2_active;
		public UILabel		lbl_player2_round3_2_inactive;

		public UISprite		spr_player2_round3_3_bgd_active;
		public UILabel		lbl_player2_round3_3_active;
		public UILabel		lbl_player2_round3_3_inactive;

		public UISprite		spr_player2_round3_4_bgd_active;
		public UILabel		lbl_player2_round3_4_active;
		public UILabel		lbl_player2_round3_4_inactive;

		public GameObject	obj_player2_timer;
		public UILabel		lbl_player2_time;
		public  GameObject	obj_player2_emoBubble;
		public  GameObject	obj_player2_emo_heart;
		public UITexture	spr_player2_emo_heart;
		public  GameObject	obj_player2_emo_grin;
		public UITexture	spr_player2_emo_grin;
		public  GameObject	obj_player2_emo_wink;
		public UITexture	spr_player2_emo_wink;
		public  GameObject	obj_player2_emo_laugh;
		public UITexture	spr_player2_emo_laugh;

		public GameObject	obj_player1Turn;
		public UILabel		lbl_player1Turn;
		public UILabel		lbl_player1TurnBack;
		public GameObject	obj_player2Turn;
		public UILabel		lbl_player2Turn;
		public UILabel		lbl_player2TurnBack;
		public GameObject	obj_playerHasLeft;
		public UILabel		lbl_playerHasLeft;
		public UILabel		lbl_playerHasLeftBack;
		public GameObject	obj_infoText;
		public UILabel		lbl_infoText;
		public UILabel		lbl_infoTextBack;
		public GameObject	obj_draw;
		public UILabel		lbl_draw;
		public UILabel		lbl_drawBack;


		public GameObject	obj_turkey;
		public GameObject	obj_turkeyPlayer1;
		public UILabel		lbl_turkeyPlayer1;
		public UILabel		lbl_turkeyPlayer1Back;
		public GameObject	obj_turkeyPlayer2;
		public UILabel		lbl_turkeyPlayer2;
		public UILabel		lbl_turkeyPlayer2Back;
		public UILabel		lbl_turkey;
		public UILabel		lbl_turkeyBack;
		
	
		public GameObject	obj_howToPlay;
		public UILabel		lbl_howToPlayHeader;
		public UILabel		lbl_howToPlayInstructions;
		public UIButton		btn_closeHowToPlay;

		public GameObject	obj_howToPlay_iOS;
		public GameObject	obj_howToPlay_PCMAC;


		public GameObject	obj_endGamePopup;
		public UILabel		lbl_greatGame;
		public UILabel		lbl_gemsEarned;
		public UILabel		lbl_numGemsEarned;
		public UIButton		btn_closeEndGamePopup;
		public UILabel		lbl_closeEndGamePopup;


		public GameObject	obj_Arrows_sideToSide;
		public GameObject	obj_Arrows_downTheLane;

		/// <summary>
		/// Seconds each bubble has left on screen; a value above zero means the bubble is showing.
		/// The 1 timers belong to player slot 0 and the 2 timers to slot 1. SetEmote and SetChat
		/// set them to 5, and Update plays the hide tween when one runs out.
		/// </summary>
		float	_emote1Timer;
		float	_emote2Timer;
		float	_chat1Timer;
		float	_chat2Timer;
		/// <summary>
		/// Set when ToggleChatChoices opens the option panel and cleared when it closes it;
		/// SendChat ignores option clicks while this is false.
		/// </summary>
		bool	_chatChoicesOpen;
		
		//quit confirmation objects
		public GameObject	obj_quitConfirmationPopup;
		public UILabel		lbl_quitConfirmationTitle;
		public UILabel		lbl_quitConfirmationBodyText;
		public UIButton		btn_quitConfirmationYes;
		public UILabel		lbl_quitConfrimationYes;
		public UIButton		btn_quitConfrimationNo;
		public UILabel		lbl_quitConfirmationNo;

		//waiting for player
		public GameObject	obj_waitingForPlayer;
		public UILabel		lbl_waitingForPlayer;
		public UILabel		lbl_waitingForPlayerLabel;

		//player turn
		private float _previousTurnTimer;

		//play again popup objects
		public GameObject	obj_playAgainPopup;
		public UILabel		lbl_playAgainTitle;
		public UILabel		lbl_playAgainBodyText;
		public UIButton		btn_playAgainYes;
		public UILabel		lbl_playAgainYes;
		public UIButton		btn_playAgainNo;
		public UILabel		lbl_playAgainNo;


		//local settings
		public uint 		player1_chatBubble_tweenIn		= 110;		//the chat bubble object always stays in the UI, it is only tweened in and out
		public uint 		player1_chatBubble_tweenOut		= 111;		//the chat bubble object always stays in the UI, it is only tweened in and out
		/// <summary>
		/// One object per canned chat line, in button order; SetChat activates only the entry whose
		/// index equals chatIndex.
		/// </summary>
		public List<GameObject> player1ChatGroups = new List<GameObject>();

		/// <summary>
		/// These defaults match player 1's group IDs, but they are played on
		/// obj_player2_chatBubble, so they animate a different object.
		/// </summary>
		public uint 		player2_chatBubble_tweenIn		= 110;		//the chat bubble object always stays in the UI, it is only tweened in and out
		public uint 		player2_chatBubble_tweenOut		= 111;		//the chat bubble object always stays in the UI, it is only tweened in and out
		public List<GameObject> player2ChatGroups = new List<GameObject>();

		/// <summary>
		/// Tween group IDs that open and close the chat option panel, played on that panel by
		/// ToggleChatChoices.
		/// </summary>
		public uint			chatOptionsButtons_tweenIn		= 42;
		public uint			chatOptionsButtons_tweenOut		= 43;

		/*===============================================*/
		void Start()
		{
			_game		=	BowlingGameManager.instance;
			// Starts from a known state by hiding the close button and popups and ending any turn
			// display left visible.
			ResetUI();
		}

		/*===============================================*/
		public void PlayPawSwipeSound()
		{
			BowlingAudio.PlayPawSwipeUpSound();
			// The down-the-lane arrow is shown first so that tween group 1000 has a visible target
			// to animate.
			SharedUtils.SetActiveUI(obj_Arrows_downTheLane, true);	//show the next arrow
			UIUtils.PlayTweenGroup(gameObject, 1000, true, true);	//animate the next arrow
		}

		public void InfoTextTweenComplete()
		{

		}

		/*===============================================*/
		void Update()
		{
			// A timer is only decremented while it is positive, so the hide tween plays exactly
			// once, on the frame it crosses zero. For example, with 0.02 s left and a 0.033 s
			// frame the timer becomes -0.013 and group 101 plays; on later frames the check is
			// false.
			if(_emote1Timer > 0.0f)
			{
				_emote1Timer	-=	Time.deltaTime;
				if(_emote1Timer <= 0.0f)
				{
					// Group 101 hides player 1's emote bubble; SetChat plays the same group when a
					// chat replaces the emote.
					UIUtils.PlayTweenGroup(gameObject, 101, true, true);
				}
			}
			if(_emote2Timer > 0.0f)
			{
				_emote2Timer	-=	Time.deltaTime;
				if(_emote2Timer <= 0.0f)
				{
					// Group 104 hides player 2's emote bubble; SetChat uses it the same way.
					UIUtils.PlayTweenGroup(gameObject, 104, true, true);
				}
			}

			if(_chat1Timer > 0.0f)
			{
				_chat1Timer	-=	Time.deltaTime;
				if(_chat1Timer <= 0.0f)
				{
					UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut, true, true);
				}
			}
			if(_chat2Timer > 0.0f)
			{
				_chat2Timer	-=	Time.deltaTime;
				if(_chat2Timer <= 0.0f)
				{
					UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut, true, true);
				}
			}

			// The countdown only runs while the local player's timer is visible, which
			// PlayersTurnStart sets up only when it is our turn.
			if(obj_player1_timer.activeSelf)
			{
				// _previousTurnTimer holds last frame's value, so the warning fires only on the
				// frame the timer crosses 5 s. For example, going from 5.01 to 4.98 fires it once;
				// the next frame starts at 4.98 and does not fire again.
				if(_previousTurnTimer > 5f && _game.turnTimer <= 5f)
				{
					//tween in the hurry up message
					UIUtils.PlayTweenGroup(gameObject,	70, true, true);
					// The hurry-up text goes into the shared info banner, the same one the strike,
					// spare and turkey messages use, so it replaces whatever banner text was
					// there.
					lbl_infoText.text		= LocalizationChartData.GetString("27283");		//hurry up message
					lbl_infoTextBack.text	= lbl_infoText.text;
					SharedUtils.SetActiveUI(obj_infoText, true);
					// Group 7 animates the info banner; it is replayed for every message shown
					// there.
					UIUtils.PlayTweenGroup(gameObject,	7, true, true);

					//play the sound for warning
					BowlingAudio.PlayHurryUpSound();
				}

				// The cast truncates, so adding one shows the whole seconds still running. For
				// example, 4.3 shows 5, 0.2 shows 1 and exactly 4.0 shows 5.
				int timeRnd = 1+(int)(_game.turnTimer);		//get the next integer as the time remaining
				// Same crossing test as the hurry-up warning, but at 1 s, so the timer-up sound
				// plays once per turn.
				if(_previousTurnTimer > 1f && _game.turnTimer <= 1f)
				{
					BowlingAudio.PlayTimerUpSound();
				}

				lbl_player1_time.text		=	timeRnd.ToString();
				// Saved for the next frame's crossing tests; PlayersTurnStart overwrites it at the
				// start of each turn.
				_previousTurnTimer			=	_game.turnTimer;
			}
		}

		/*===============================================*/
		public void ShowTurkey()
		{
			// Differs from ShowStrike only in the text key: both play the strike sound and
			// activate the strike effect object.
			lbl_infoText.text		= LocalizationChartData.GetString("28079");		//TURKEY! message
			lbl_infoTextBack.text	= lbl_infoText.text;
			SharedUtils.SetActiveUI(obj_infoText, true);
			UIUtils.PlayTweenGroup(gameObject,	7, true, true);
			BowlingAudio.PlayStrikeSound();
			_game._FXStrikeInstance.SetActive(true);
		}

		/*===============================================*/
		public void ShowStrike()
		{
			lbl_infoText.text		= LocalizationChartData.GetString("28006");		//STRIKE!  message
			lbl_infoTextBack.text	= lbl_infoText.text;
			SharedUtils.SetActiveUI(obj_infoText, true);
			UIUtils.PlayTweenGroup(gameObject,	7, true, true);
			BowlingAudio.PlayStrikeSound();
			_game._FXStrikeInstance.SetActive(true);
		}

		/*===============================================*/
		public void ShowSpare()
		{
			// Uses the info banner and group 7 like a strike, but with the spare sound and the
			// spare effect object.
			lbl_infoText.text		= LocalizationChartData.GetString("28005");		//SPARE!  message
			lbl_infoTextBack.text	= lbl_infoText.text;
			SharedUtils.SetActiveUI(obj_infoText, true);
			UIUtils.PlayTweenGroup(gameObject,	7, true, true);
			BowlingAudio.PlaySpareSound();
			_game._FXSpareInstance.SetActive(true);
		}

		/*===============================================*/
		public void btnClicked_close_confirmation()
		{
			// HideCloseButton also deactivates the quit popup, so it has to run before the popup
			// is turned on, or the popup would be turned straight back off.
			HideCloseButton();

			SharedUtils.SetActiveUI(obj_quitConfirmationPopup, true);
			UIUtils.PlayTweenGroup(gameObject,	115, true, true);

			// Only pauses when the game is not already paused.
			if(!_game.IsPaused()){
				_game.Pause();
			}
		}

		/*===============================================*/
		public void btnClicked_close_yes()
		{
			// Exiting goes straight to the game manager; the popup is not dismissed here.
			_game.ExitGame();
		}

		/*===============================================*/
		public void btnClicked_close_no()
		{
			// UnPause is called whether or not the confirmation was the thing that paused the
			// game.
			SharedUtils.SetActiveUI(obj_quitConfirmationPopup, false);
			ShowCloseButton();
			_game.UnPause();
		}

		/*===============================================*/
		public void StartUp()
		{

			// This waiting label stays up until PlayersTurnStart for our turn or PlayersTurnEnd
			// hides it.
			ShowWaitingForPlayer("17573");		//waiting for other player

			// Tells the other side through MinigameXtHandler that this client is ready, tagged
			// with this mini game's ID.
			MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{ "ready" });
			ShowCloseButton();
			SharedUtils.SetActiveUI(obj_player1_emoticonButtons, true);

			//Player1
			UIUtils.PlayTweenGroup(gameObject,		21, true, true);
			UIUtils.PlayTweenGroup(gameObject,		40, true, true);
			UIUtils.PlayTweenGroup(gameObject,		23, true, true);

			//Player2
			UIUtils.PlayTweenGroup(gameObject,		31, true, true);
			UIUtils.PlayTweenGroup(gameObject,		50, true, true);
			UIUtils.PlayTweenGroup(gameObject,		33, true, true);

			//clear out scores
			_game.UpdateScoreboard(0, 0, 0);
			_game.UpdateScoreboard(1, 0, 0);
		}

		/*===============================================*/
		public void btnClicked_closeHowToPlay()
		{
		}

		/*===============================================*/
		public void btnClicked_closeEndGamePopup()
		{
			// The popup is hidden before the game manager is told, so whatever the manager does
			// next starts with the popup already gone.
			SharedUtils.SetActiveUI(obj_endGamePopup, false);
			_game.ClosedEndGamePopup();
		}

		/*===============================================*/
		public void ResetUI()
		{
			// HideCloseButton already closes the quit popup. PlayersTurnEnd only acts on parts
			// that are active, so it does nothing on a fresh layout.
			HideCloseButton();
			SharedUtils.SetActiveUI(obj_endGamePopup, false);
			SharedUtils.SetActiveUI(obj_quitConfirmationPopup, false);
			PlayersTurnEnd();
		}

		/*===============================================*/
		public void HideCloseButton()
		{
			// Every caller that hides the close button also dismisses any open quit confirmation.
			SharedUtils.SetActiveUI(obj_quitConfirmationPopup, false);
			SharedUtils.SetActiveUI(obj_closeButton, false);
		}

		/*===============================================*/
		public void ShowCloseButton()
		{
			SharedUtils.SetActiveUI(obj_closeButton, true);
		}

		/*===============================================*/
		public void PlayerLeft(string inText)
		{
			// The close button is taken away so no quit confirmation can open over the notice.
			// inText is shown as given, with no localization lookup here.
			HideCloseButton();
			lbl_playerHasLeft.text			= inText;
			lbl_playerHasLeftBack.text		= inText;
			SharedUtils.SetActiveUI(obj_playerHasLeft, true);
			UIUtils.PlayTweenGroup(gameObject,	6, true, true);
		}

		/*===============================================*/
		public void HandleHowToPlayPopup()
		{
			// Only the header text is set here; lbl_howToPlayInstructions is left with whatever it
			// already holds.
			SharedUtils.SetActiveUI(obj_howToPlay, true);
			UIUtils.PlayTweenGroup(gameObject,	1, true, true);

			lbl_howToPlayHeader.text		=	LocalizationChartData.GetString("17568");		//how to play header

		}

		/*===============================================*/
		public void HideHowToPlay()
		{
			// The guard keeps hide tween 2 from playing when the panel is already closed. The
			// object is deactivated in the same call, right after the tween starts.
			if(obj_howToPlay.activeSelf)
			{
				UIUtils.PlayTweenGroup(gameObject,	2, true, true);
				SharedUtils.SetActiveUI(obj_howToPlay, false);
			}
		}

		/*===============================================*/
		public bool IsHowToPlayOpen()
		{
			return obj_howToPlay.activeSelf;
		}

		/*===============================================*/
		public void ActivateEndGamePopup(int inResultType, int inGemsWon)
		{
			// The close button, any leftover how-to-play panel and the turn display are all
			// cleared before the result is shown.
			HideCloseButton();

			HideHowToPlay();	//hide this in case it was left open

			PlayersTurnEnd();	//make sure no turn ends happen once the game ends

			//the popup
			BowlingAudio.PlayPopUpSound();

			// 0 is a loss, 1 a win and 2 a tie. Any other value plays no result sound and leaves
			// lbl_greatGame with its earlier text.
			switch(inResultType)
			{
				case 2:
					BowlingAudio.PlayNiceTrySound();
					lbl_greatGame.text			= LocalizationChartData.GetString("19800");	//tie
					break;
				case 1:
					BowlingAudio.PlayGreatJobSound();
					lbl_greatGame.text			= LocalizationChartData.GetString("17646");	//win
					break;
				case 0:
					BowlingAudio.PlayNiceTrySound();
					lbl_greatGame.text			= LocalizationChartData.GetString("17828");	//lose
					break;
			}
			lbl_gemsEarned.text				= LocalizationChartData.GetString("17647");	//gems earned
			lbl_numGemsEarned.text			= inGemsWon.ToString();						//number of gems earned
			// The label's UI_Tick component gets the gem total as m_max and is reset each time the
			// popup opens.
			UI_Tick gemTick = lbl_numGemsEarned.GetComponent<UI_Tick>();
			gemTick.m_max = inGemsWon;
			gemTick.Reset();

			SharedUtils.SetActiveUI(obj_endGamePopup, true);
			// Group 111 animates the popup in after it has been activated.
			UIUtils.PlayTweenGroup(gameObject,	111, true, true);
		}

		/*===============================================*/
		public void Player1EmoticonHeart()
		{
			// Shows the emote in the local slot 0 first, then sends the same name; SetEmote with
			// index 1 is what shows an emote in player 2's slot.
			SetEmote(0, "heart");
			MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{ "emote", "heart" });
		}

		/*===============================================*/
		public void Player1EmoticonGrin()
		{
			SetEmote(0, "grin");
			MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{ "emote", "grin" });
		}

		/*===============================================*/
		public void Player1EmoticonWink()
		{
			SetEmote(0, "wink");
			MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{ "emote", "wink" });
		}

		/*===============================================*/
		public void Player1EmoticonLaugh()
		{
			SetEmote(0, "laugh");
			MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{ "emote", "laugh" });
		}

		/*===============================================*/
		public void SetEmote(int playerIndex, string inEmoteType)
		{
			// Index 0 is player 1's slot and 1 is player 2's slot; any other index changes
			// nothing.
			switch(playerIndex)
			{
				case 0:
					// The pop-in sound and tween only play when no emote is showing. A second
					// emote while one is up just swaps the icon and restarts the 5 s timer.
					if(_emote1Timer <= 0f)
					{
						BowlingAudio.PlayEmotePopupSound();
						obj_player1_emoBubble.SetActive(true);
						UIUtils.PlayTweenGroup(gameObject, 100, true, true);
					}
					
					//always turn off the chat, the emote overrides the chat message
					if(_chat1Timer > 0f)
					{
						// This select sound plays only in slot 0, and only when a chat bubble is
						// actually cut off.
						BowlingAudio.PlayEmoteSelectSound();
						_chat1Timer		= 0f;
						UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenOut, true, true);
					}
					
					// Restarted on every call, so the bubble stays for 5 s after the latest emote;
					// Update then hides it with group 101.
					_emote1Timer	=	5f;
					// Exactly one icon is on when the name is heart, grin, wink or laugh; any
					// other string leaves all four off while the bubble still shows.
					obj_player1_emo_heart.SetActive(inEmoteType == "heart");
					obj_player1_emo_grin.SetActive(inEmoteType == "grin");
					obj_player1_emo_wink.SetActive(inEmoteType == "wink");
					obj_player1_emo_laugh.SetActive(inEmoteType == "laugh"); 
					break;
				case 1:
					// Same flow as slot 0, but with no sounds.
					if(_emote2Timer <= 0f)
					{
						obj_player2_emoBubble.SetActive(true);
						UIUtils.PlayTweenGroup(gameObject,	103, true, true);
					}

					//always turn off the chat, the emote overrides the chat message
					if(_chat2Timer > 0f)
					{
						_chat2Timer		= 0f;
						UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenOut, true, true);
					}

					_emote2Timer	=	5f;
					obj_player2_emo_heart.SetActive(inEmoteType == "heart");
					obj_player2_emo_grin.SetActive(inEmoteType == "grin");
					obj_player2_emo_wink.SetActive(inEmoteType == "wink");
					obj_player2_emo_laugh.SetActive(inEmoteType == "laugh"); 

					break;
			}

		}

		/*===============================================*/
		public void ToggleChatChoices()
		{
			// Opens only when the flag is clear and the panel is not active in the hierarchy.
			// Closing plays the out tween but does not deactivate the panel here. If the flag is
			// set while the panel is inactive in the hierarchy, neither branch runs.
			if(!_chatChoicesOpen && !obj_player1_chatOptionsButtons.activeInHierarchy)
			{
				_chatChoicesOpen	=	true;
				obj_player1_chatOptionsButtons.SetActive(true);
				UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenIn, true, true);
			}
			else if(obj_player1_chatOptionsButtons.activeInHierarchy)
			{
				_chatChoicesOpen	=	false;
				UIUtils.PlayTweenGroup(obj_player1_chatOptionsButtons, (int)chatOptionsButtons_tweenOut, true, true);
			}
		}

		/*===============================================*/
		public void SendChat1()
		{
			SendChat(0);
		}
		public void SendChat2()
		{
			SendChat(1);
		}
		public void SendChat3()
		{
			SendChat(2);
		}
		public void SendChat4()
		{
			SendChat(3);
		}
		/// <summary>
		/// chatIndex is 0 to 3, from the four option buttons. Clicks made while the flag is clear,
		/// including during the close tween, are ignored.
		/// </summary>
		private void SendChat(int chatIndex)
		{
			if(_chatChoicesOpen){
				// The panel is closed first, then the chat is shown in slot 0, then the index is
				// sent as a string.
				ToggleChatChoices();		//close the choices after you pick one
				SetChat(0, chatIndex);
				MinigameXtHandler.SendMessage(_game.miniGameID, new string[]{ "chat", chatIndex.ToString() });
			}
		}

		/*===============================================*/
		public void SetChat(int playerIndex, int chatIndex)
		{
			switch(playerIndex)
			{
				// Same pattern as SetEmote: the bubble only tweens in when no chat is showing, and
				// any emote in the same slot is hidden and its timer zeroed.
				case 0:
					
					//potentially animate the bubble in
					if(_chat1Timer <= 0f)
					{
						UIUtils.PlayTweenGroup(obj_player1_chatBubble, (int)player1_chatBubble_tweenIn, true, true);
					}
					
					//always turn off the emote, the chat overrides the emote
					if(_emote1Timer > 0f)
					{
						UIUtils.PlayTweenGroup(gameObject, 101, true, true);
						_emote1Timer		= 0f;
					}

					//turn on the choice the player selected and turn off all the other choices
					_chat1Timer	=	5f;
					// If chatIndex is outside the list, every group goes inactive while the bubble
					// still tweens in and shows.
					for(int i=0; i<player1ChatGroups.Count; i++)
					{
						player1ChatGroups[i].SetActive(i == chatIndex);
					}
					break;
				case 1:
					
					//potentially animate the bubble in
					if(_chat2Timer <= 0f)
					{
						UIUtils.PlayTweenGroup(obj_player2_chatBubble, (int)player2_chatBubble_tweenIn, true, true);
					}
					
					//always turn off the emote, the chat overrides the emote
					if(_emote2Timer > 0f)
					{
						UIUtils.PlayTweenGroup(gameObject, 104, true, true);
						_emote2Timer		= 0f;
					}

					//turn on the choice the player selected and turn off all the other choices
					_chat2Timer	=	5f;
					for(int i=0; i<player2ChatGroups.Count; i++)
					{
						player2ChatGroups[i].SetActive(i == chatIndex);
					}
					break;
			}
		}

		/*===============================================*/
		public void PlayersTurnStart(bool bOurTurn, string playerName)
		{
			// Setting this to 20 lets the 5 s and 1 s crossing checks in Update fire during the
			// new turn. If a low value such as 0.3 were left over from the last turn, neither
			// crossing would ever be seen.
			_previousTurnTimer		=	20f;
			
			// On our turn the waiting label is hidden and the countdown is shown. Otherwise the
			// opponent's banner and the waiting label are shown, and the countdown stays off. Both
			// banners fill playerName into the same localized template.
			if (bOurTurn){

				//instructions
				SharedUtils.SetActiveUI(obj_waitingForPlayer, false);

				lbl_player1Turn.text		=	string.Format(LocalizationChartData.GetString("19806"),playerName);
				lbl_player1TurnBack.text	=	lbl_player1Turn.text;
				SharedUtils.SetActiveUI(obj_player1Turn, true);
				UIUtils.PlayTweenGroup(gameObject,	4, true, true);
				
				//turn on and activate the timer
				SharedUtils.SetActiveUI(obj_player1_timer, true);
				// Group 73 brings the timer in; PlayersTurnEnd plays group 74 to take it out.
				UIUtils.PlayTweenGroup(gameObject, 73, true, true);
				
			} else {

				//instructions
				lbl_player2Turn.text		=	string.Format(LocalizationChartData.GetString("19806"),playerName);
				lbl_player2TurnBack.text	=	lbl_player2Turn.text;
				SharedUtils.SetActiveUI(obj_player2Turn, true);
				UIUtils.PlayTweenGroup(gameObject,	5, true, true);

				ShowWaitingForPlayer("17573");			//waiting for other player

			}

			BowlingAudio.PlayPlayerTurnSound();
		}

		/*===============================================*/
		public void PlayersTurnEnd()
		{
			// Only tears down the countdown if it is showing, so calling this repeatedly or on a
			// fresh layout is harmless.
			if(obj_player1_timer.activeSelf)
			{
				UIUtils.PlayTweenGroup(gameObject, 74, true, true);
				SharedUtils.SetActiveUI(obj_player1_timer, false);

				//kill any timers that were active
				UITweener[] tweeners= obj_player1_timer.GetComponents<UITweener>();
				foreach (UITweener tweener in tweeners){
					if(tweener.tweenGroup == 70){	//check to see if this is the tween to kill
						tweener.enabled = false;
						tweener.ResetToBeginning();
					}
				}
			}

			// The waiting label is cleared at the end of every turn, whoever's turn it was.
			if(obj_waitingForPlayer.activeSelf)
			{
				SharedUtils.SetActiveUI(obj_waitingForPlayer, false);
			}
		}

		/*===============================================*/
		public void ShowWaitingForPlayer(string messageLocID)
		{
			// messageLocID is a localization key; the back label gets the same text as the front
			// label.
			lbl_waitingForPlayer.text			= LocalizationChartData.GetString(messageLocID);		//waiting for player
			lbl_waitingForPlayerLabel.text		= lbl_waitingForPlayer.text;							//waiting for player

			SharedUtils.SetActiveUI(obj_waitingForPlayer, true);
		}

	}
}
