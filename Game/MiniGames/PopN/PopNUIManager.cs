/*
 * Drives the PopN HUD and popups: scores, names, the round clock, how to play, waiting, info text,
 * quit confirmation, results and player left. PopNGameManager pushes state into these methods, and
 * the button handlers call back into it through OnHowToPlayClosed, OnResultsClosed, Pause and
 * ExitGame. score1 and score2 mirror the two score labels: the Set methods overwrite them, Add and
 * Bonus add to them, and Subtract clamps them at zero.
 */
namespace MiniGames.PopN
{
	using UnityEngine;

	public class PopNUIManager : MonoBehaviour {


	
		[Header( "HUD" )]
		public GameObject closeButton;

		[System.Serializable]
		public class PlayerHud
		{
			public UILabel playerName;
			public UILabel playerMatches;
			public GameObject yellowGraphic;
			public GameObject pinkGraphic;
		}

		public PlayerHud player1Hud;
		public PlayerHud player2Hud;
	
		
		[Header( "How To Play" )]
		public GameObject howToPlay;
		public int tweenGroupHowToPlay;
		public GameObject pinkInstructionsGraphic;
		public GameObject yellowInstructionsGraphic;

		public GameObject howToPlay_iOS;
		public GameObject howToPlay_PCMAC;


		[Header( "WaitingForPlayer" )]
		public GameObject waitingForPlayer;
		public int tweenGroupWaitingForPlayer;
	
		[Header( "PlayerHasLeft" )]
		public GameObject playerHasLeft;
		public UILabel playerHasLeftFront, playerHasLeftBack;
		public int tweenGroupPlayerHasLeft;
		
		[Header( "Quit Confirmation" )]
		public GameObject popup_QuitConfirmation;

		public int popup_QuitConfirmationTweenIn = 3;
		public int popup_QuitConfirmationTweenOut = 4;

		[Header( "Results" )]
		public GameObject results;
		public UI_Tick labelScore;
		public UI_Tick resultsGemTick;
		public int tweenGroupResults;
		
		[Header( "Info Text" )]
		public GameObject info;
		public UILabel infoTextFront, infoTextBack;
		public int tweenGroupInfoText;
	
		[RootSelector("Ready Text", "LocalizationChartData", false, false )]
		public string readyTextDefID;

		[RootSelector("Winner Text", "LocalizationChartData", false, false )]
		public string winnerTextDefID;
	
		[RootSelector("Loser Text", "LocalizationChartData", false, false )]
		public string loserTextDefID;
		
		PopNGameManager _game;
		
		/// <summary>
		/// score1 feeds player1Hud, which the game manager fills with the local user, and score2
		/// feeds player2Hud.
		/// </summary>
		private int score1;
		private int score2;

		[Header( "Timer Object" )]
		public GameObject timer;
		public UILabel timerText;
		/// <summary>
		/// The last whole-second value shown; UpdateClock uses it to detect the drop into the last
		/// five seconds.
		/// </summary>
		private int _currentTimerSeconds;

		public void AddScore( int newScoreValue )
		{
			score1 += newScoreValue;
			UpdateScore();
		}	

		public void AddScoreP2( int newScoreValue )
		{
			score2 += newScoreValue;
			UpdateScoreP2();
		}	

		/// <summary>
		/// The score never goes below zero; for example, 3 minus 5 leaves 0.
		/// </summary>
		public void SubtractScore( int newScoreValue )
		{
			score1 -= newScoreValue;
		
			if ( score1 < 0 )
			{
				score1 = 0;
			}
		
			UpdateScore();
		}	

		public void SubtractScoreP2( int newScoreValue )
		{
			score2 -= newScoreValue;
		
			if ( score2 < 0 )
			{
				score2 = 0;
			}
		
			UpdateScoreP2();
		}	

		public void BonusScore( int newScoreValue )
		{
			score1 += newScoreValue;
			UpdateScore();
		}	
	
		public void BonusScoreP2( int newScoreValue )
		{
			score2 += newScoreValue;
			UpdateScoreP2();
		}	
	
		public void SetScoreP1( int score )
		{
			score1 = score;
			UpdateScore();
		}
		public void SetScoreP2( int score )
		{
			score2 = score;
			UpdateScoreP2();
		}
		private void UpdateScore()
		{
			player1Hud.playerMatches.text = score1.ToString();
		}

		private void UpdateScoreP2()
		{
			player2Hud.playerMatches.text = score2.ToString();
		}

		/// <summary>
		/// Before the round starts, the clock label shows the full round length.
		/// </summary>
		void Start () {
			_game = PopNGameManager.instance;

			timerText.text = _game.gameRoundTime.ToString();
		}

		public void BtnClicked_TryClose()
		{	
			// Zeroing this means UpdateClock will not start the warning tween until it has
			// recorded a reading of 6 or more again.
			_currentTimerSeconds = 0;
			
			if (_game.IsPaused() == false)
			{
				_game.Pause();	
			}
		
			ShowQuitConfirmation();
		}
	
		public void ShowQuitConfirmation()
		{
			HideCloseButton();
			popup_QuitConfirmation.SetActive(true);
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenIn, true, true);		
		}
	
		public void HideQuitConfirmation()
		{
			UIUtils.PlayTweenGroup(popup_QuitConfirmation, popup_QuitConfirmationTweenOut, true, true);		
			ShowCloseButton();
		}

		public void BtnClicked_QuitConfirmationYes()
		{
			_game.ExitGame();
		}
	
		public void BtnClicked_QuitConfirmationNo()
		{
			// Unpauses only if the game is paused, matching the check in BtnClicked_TryClose.
			if (_game.IsPaused())
			{
				_game.UnPause();
			}
		
			HideQuitConfirmation();
		}

		/// <summary>
		/// Also called by the game manager's auto-close timer, so both paths send the same ready
		/// signal.
		/// </summary>
		public void BtnClicked_CloseHowToPlay()
		{
			if ( howToPlay != null)
			{
				howToPlay.SetActive(false);
			}
		
			if ( _game != null )
			{
				_game.OnHowToPlayClosed();
			}
		}
	
		public void BtnClicked_CloseResults()
		{
			PopNAudio.PlayButton1();
		
			HideResults();

			if ( _game != null )
			{
				_game.OnResultsClosed();
			}

		}
		
		public void HideCloseButton()
		{
			if ( closeButton != null )
			{
				closeButton.SetActive( false );
			}
		}
		
		public void ShowCloseButton()
		{
			if (closeButton != null)
			{
				closeButton.SetActive( true );
			}
		}

		public void SetPlayer1Name( string inName )
		{
			SetLabel( player1Hud.playerName, inName );
		}
		
		public void SetPlayer2Name( string inName )
		{
			SetLabel( player2Hud.playerName, inName );
		}

		public void SetLabel( UILabel inLabel, string inText )
		{
			if ( inLabel != null )
			{
				inLabel.text = inText;
			}
		}
	
		public void ShowHowToPlay()
		{
			if ( howToPlay != null )
			{
				howToPlay.SetActive( true );
				UIUtils.PlayTweenGroup(howToPlay, tweenGroupHowToPlay, true, true);
			
				PopNAudio.PlayHowToPlayPopup();
			}
		}

		public void ShowReadyText()
		{
			string text = LocalizationChartData.GetString( readyTextDefID );
			ShowInfoText( text );
			PopNAudio.PlayReady();
		}
	
		public void ShowWinnerText()
		{
			string text = LocalizationChartData.GetString( winnerTextDefID );
			ShowInfoText( text );
			PopNAudio.PlayFirstPlace();
		}
		public void ShowLoserText()
		{
			string text = LocalizationChartData.GetString( loserTextDefID );
			ShowInfoText( text );
			PopNAudio.PlaySecondPlace();
		}

		public void ShowInfoText( string inText )
		{
			if ( info != null )
			{
				infoTextFront.text = inText;
				infoTextBack.text = inText;
				info.SetActive( true );
				UIUtils.PlayTweenGroup(info, tweenGroupInfoText, true, true);
			}
		}

		public void ShowWaitingForPlayer()
		{
			if ( waitingForPlayer != null )
			{
				waitingForPlayer.SetActive(true);
				UIUtils.PlayTweenGroup(waitingForPlayer, tweenGroupWaitingForPlayer, true, true);
			}
		}
		
		public void HideWaitingForPlayer()
		{
			if ( waitingForPlayer != null )
			{
				waitingForPlayer.SetActive(false);
			}
		}
	
		/// <summary>
		/// Hides the quit confirmation so it cannot stay over the results. Both tickers are reset
		/// to count from 0 up to the gems won and to the score.
		/// </summary>
		public void ShowResults( int inGemsWon, int score )
		{
			if (popup_QuitConfirmation.activeSelf)
			{
				popup_QuitConfirmation.SetActive(false);
			}
		
			if ( results != null )
			{		
				if (resultsGemTick)
				{
					resultsGemTick.m_min = 0;
					resultsGemTick.m_max = inGemsWon;
					resultsGemTick.Reset();
				}
			
				if ( labelScore != null )
				{
					labelScore.m_min = 0;
					labelScore.m_max = score;
					labelScore.Reset();
				}
				
				results.SetActive(true);
				UIUtils.PlayTweenGroup(results, tweenGroupResults, true, true);
			}
		}
	
		public void HideResults()
		{
			if ( results != null )
			{
				results.SetActive(false);
			}
		}
	
		/// <summary>
		/// Rounds up to whole seconds, and negative time shows 0. Examples: 4.3 shows 5, 5.0 shows
		/// 6, 4.99 shows 5. Tween group 8665 plays once when the display drops from 6 or more to 5
		/// or less. At 0, the timer's 8665 tweens are turned off and reset.
		/// </summary>
		public void UpdateClock(float inSecondsRemaining)
		{
			int iSecondsRemaining = (inSecondsRemaining < 0.0f)? 0 : (int) (1 + inSecondsRemaining);
		
			if (iSecondsRemaining <= 5 && _currentTimerSeconds >= 6)
			{
				UIUtils.PlayTweenGroup(gameObject, 8665, true, true);
			
			}

			// hit
			if (iSecondsRemaining == 0)
			{
				UITweener[] tweeners = timer.GetComponentsInChildren<UITweener>();
				foreach (UITweener tweener in tweeners)
				{
					if (tweener.tweenGroup == 8665)
					{
						tweener.enabled = false;
						tweener.ResetToBeginning();
					}
				}
			
			}
		
		
			timerText.text = iSecondsRemaining.ToString();
		
			_currentTimerSeconds = iSecondsRemaining;
		}

	
		/// <summary>
		/// Shows the winner or loser text and stops the timer's group 8665 tweens, in case the game
		/// ends while the warning is still running.
		/// </summary>
		public void HandleEndGame( bool winner )
		{
			HideCloseButton(); 
		
			if ( winner )
			{
				ShowWinnerText();
			}
			else
			{
				ShowLoserText();
			}
		
			// force tweeners off
	
			if(timer != null)
			{
				UITweener[] tweeners = timer.GetComponentsInChildren<UITweener>();
				foreach (UITweener tweener in tweeners)
				{
					if (tweener != null)
						if (tweener.tweenGroup == 8665)
						{
							tweener.enabled = false;
							tweener.ResetToBeginning();
						}
				}
			}
		
		}

		/// <summary>
		/// Closes the how-to-play and waiting popups before showing the player-left message on both
		/// its labels.
		/// </summary>
		public void PlayerLeft(string inText)
		{
			HideCloseButton(); 
		
			if(howToPlay != null)	
				howToPlay.SetActive( false );	// close it if you're closing

			HideWaitingForPlayer();
		
			playerHasLeftFront.text = inText;
			playerHasLeftBack.text = inText;
		
			SharedUtils.SetActiveUI( playerHasLeft, true );
		
			UIUtils.PlayTweenGroup(gameObject, 6, true, true);
			UIUtils.PlayTweenGroup(gameObject, 6, false, true);
		}
	
	}
}
