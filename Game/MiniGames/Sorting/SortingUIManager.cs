/*
 * Drives the sorting game's on-screen feedback and menus. These include the HUD counters, heart
 * icons, miss effects, pooled flashup labels, and the how-to-play, wave results and end-game
 * screens, each shown and hidden by playing numbered tween groups. Button handlers forward to the
 * manager cached in Start to begin, pause or exit the game. A miss starts a timer that Update uses
 * to fade a shared scrim material, alongside a camera shake and an optional slow-motion coroutine.
 * ShowWaveResultsAndWait holds its caller until the next-wave button clears a flag.
 */
#region Using Statements
using System.Collections;
using UnityEngine;
#endregion

namespace MiniGames.Sorting
{
	public class SortingUIManager : MonoBehaviour
	{
		#region Inspector
		public Camera uiCamera;

		[Header("Flashups")]
		public Transform flashupContainer;
		public UILabel_Flashup matchFlashupPrefab;
		public UILabel_Flashup missFlashupPrefab;

        [Header("HUD")]
		public GameObject closeButton;
		/// <summary>
		/// Tween group played on the match counter each time it is updated.
		/// </summary>
		public int matchCountTweenGroup = 510;
        public UILabel waveCountText;
        public UILabel matchCountText;
        /// <summary>
        /// Indexed by miss number: the first miss plays a tween on hearts[0], the second on
        /// hearts[1], and so on.
        /// </summary>
        public GameObject[] hearts;
		
		[Header("Miss Feedback")]
        public Material missScrimSharedMat;
        public float missScrimFadeTime;
        public bool doHitPause;
        public bool doVibrate;
        /// <summary>
        /// Base id for heart tweens; heart i uses missesTweenGroup + i, so with 500 the third heart
        /// uses 502.
        /// </summary>
        public int missesTweenGroup = 500;

		public GameObject howToPlayScreen;
		[Header("How To Play Screen")]
        public int howToPlayTweenGroupIn = 1;
        public int howToPlayTweenGroupOut = 2;

        public GameObject waveResultsScreen;
        [Header("Wave Results Screen")]
        public int waveResultsTweenGroupIn = 3;
        public int waveResultsTweenGroupOut = 4;
        public UI_Tick bonusGemsTicker;
        public UI_Tick totalGemsTicker;
        public UILabel heartCountLabel;
        
		public GameObject endGameScreen;
		[Header("End Game Screen")]
		public int endGameTweenGroupIn = 5;
		public int endGameTweenGroupOut = 6;
		public UI_Tick overallGemsTicker;
		#endregion

		#region Members
		/// <summary>
		/// Set while ShowWaveResultsAndWait waits; cleared by BtnClicked_NextWave.
		/// </summary>
		private bool _waitingForWavePopup;
		/// <summary>
		/// Seconds left in the scrim fade; Update counts it down and stops once it goes below 0.
		/// </summary>
		private float _missScrimFadeTimer;

		private SortingGameManager _game;
		#endregion
		
		#region Init
		private void Start()
		{
			_game = SortingGameManager.instance;
		}
		#endregion
	
		private void Update()
		{
			if(_missScrimFadeTimer >= 0 && missScrimSharedMat != null)
			{
				_missScrimFadeTimer -= Time.deltaTime;
				Color color = missScrimSharedMat.GetColor("_Color");
				// Alpha is the remaining fraction of the fade: 0.25 s left of 0.5 s gives 0.5.
				// Clamp01 turns the last, negative value into 0.
				color.a = Mathf.Clamp01(_missScrimFadeTimer / missScrimFadeTime);
				missScrimSharedMat.SetColor("_Color", color);
			}
		}

		#region Flashups & Feedback
        /// <summary>
        /// Pre-creates pools of four match and three miss flashups; it does nothing without a
        /// manager and pool manager.
        /// </summary>
        public void SetupFlashupPool()
        {
            if ((bool)_game && (bool)_game.poolManager)
            {
                _game.poolManager.CreatePool(matchFlashupPrefab.gameObject, 4, false);
                _game.poolManager.CreatePool(missFlashupPrefab.gameObject, 3, false);
            }
        }
		
		#endregion

		#region Buttons
		public void BtnClicked_Close()
		{
			if((bool)_game)
			{
				_game.ExitGame();
			}
		}
		
		/// <summary>
		/// Pauses first if needed; SortingUIActions unpauses when the confirmation popup closes.
		/// The texts are looked up by localization key.
		/// </summary>
		public void BtnClicked_TryClose()
		{
			if(!_game.IsPaused())
			{
				_game.Pause();
			}
			
			string title = LocalizationChartData.GetString("27069");
			string desc = LocalizationChartData.GetString("2550");
			string buttonGreen = LocalizationChartData.GetString("2551");
			
			MiniGamePopupUIManager.PopupAlertChoice(title, desc, buttonGreen);
		}
		
		/// <summary>
		/// Closing the how-to-play screen is what starts the game.
		/// </summary>
		public void BtnClicked_HowToPlayClose()
		{
			HideHowToPlay();
			if((bool)_game)
			{
				_game.BeginGame();
			}
		}

        /// <summary>
        /// Ends the wait loop in ShowWaveResultsAndWait, which then hides the results.
        /// </summary>
        public void BtnClicked_NextWave()
        {
            _waitingForWavePopup = false;
        }

		public void BtnClicked_PlayAgain()
		{
			HideEndGameScreen();

			if((bool)_game)
			{
				_game.BeginGame();
			}
		}
		#endregion
		
		public void SetMatchCount(int inMatches, int inMaxCount)
		{
			if((bool)matchCountText)
			{
				// Shows matches over max, e.g. 3 and 10 give "3/10".
				matchCountText.text = inMatches.ToString() + "/" + inMaxCount.ToString();
				UIUtils.PlayTweenGroup(matchCountText.gameObject, matchCountTweenGroup);
			}
		}
        
		public void SetWaveCount(int inWaveCount)
        {
			if((bool)waveCountText)
			{
				waveCountText.text = inWaveCount.ToString();
			}
        }

        public void SetMissCount(int inMissCount)
        {
            // A count of zero tweens every heart with the extra false argument and plays the
            // hearts-restored sound; any other count removes the heart at count - 1.
            if (inMissCount == 0)
            {
                for (int i = 0; i < hearts.Length; i++)
                {
                    UIUtils.PlayTweenGroup(hearts[i], missesTweenGroup + i, false);
                }

				SortingAudio.PlayUIHeartsRestored();
            }
            else //Remove a heart
            {
                int index = inMissCount - 1;

                // A count beyond the number of hearts returns early with no feedback at all.
                if (index < 0 || index >= hearts.Length)
                    return;

                GameObject heart = hearts[index];
                if (heart)
                {
                    UIUtils.PlayTweenGroup(heart, missesTweenGroup + index);
                }

				//Feedback
                SortingAudio.PlayMissScrimFlash();
                // With the timer at its full value, Update starts at alpha 1 and fades the scrim
                // over missScrimFadeTime.
                _missScrimFadeTimer = missScrimFadeTime;

				//Camera shake
				ObjectShaker.Shake(_game.gameCamera.gameObject, .33f, .1f, Vector3.zero, AnimationCurve.EaseInOut(0, 1, 1, 0));
				
				//Hit pause
				if(doHitPause)
					StartCoroutine(HitPause(.066f));

				//Vibrate
				if(doVibrate)
					Handheld.Vibrate();

                SortingAudio.PlayUIHeartLost();
            }
        }

		/// <summary>
		/// Slow-motion ramp: timeScale starts at 0.08 and rises with elapsed time, clamped to 1;
		/// halfway through, it is 0.58.
		/// </summary>
		private IEnumerator HitPause(float duration)
		{
			float time = 0;
			
			while(time < duration)
			{
				//Someone paused prematurely, stop here
				if(_game.IsPaused())
				{
					// A pause during the ramp stops the coroutine without setting timeScale back
					// to 1.
					yield break;
				}
				
				Time.timeScale = Mathf.Clamp01(.08f + (time / duration));
				
				yield return null;
				// Time.deltaTime is scaled by timeScale, so the ramp lasts longer in real time
				// than its duration.
				time += Time.deltaTime;
			}

			Time.timeScale = 1;
		}
		
		public void ShowMatchFlashup(Vector3 inWorldPos)
		{
			ShowFlashup(matchFlashupPrefab, inWorldPos);
		}

		public void ShowMissFlashup(Vector3 inWorldPos)
        {
			ShowFlashup(missFlashupPrefab, inWorldPos);
        }

		private void ShowFlashup(UILabel_Flashup inFlashup, Vector3 inWorldPos)
		{
            if (inFlashup == null) //Missing? EXIT
            {
				return;
			}
			
			// Spawns at the prefab's own transform; the world position is passed to the flashup
			// afterwards.
			GameObject temp = _game.poolManager.Spawn(inFlashup.gameObject, inFlashup.transform.position, inFlashup.transform.rotation);
			UILabel_Flashup flashup = temp.GetComponent<UILabel_Flashup>();
			if(flashup)
			{
				//Adjustment, needs to be childed to UI
				temp.transform.parent = flashup.uiRoot.transform;
				temp.transform.localScale = Vector3.one;

				flashup.gameCamera = _game.gameCamera;
				flashup.ShowFlashup(null, inWorldPos);
				
				// Despawn waits until the flashup deactivates itself.
				StartCoroutine(WaitAndDespawnFlashup(temp));
			}
		}

		/// <summary>
		/// Polls each frame, so the flashup must eventually set its object inactive or it never
		/// returns to the pool.
		/// </summary>
		private IEnumerator WaitAndDespawnFlashup(GameObject inFlashup)
		{
			//Hacky but functional
			while(inFlashup.activeSelf)
			{
				yield return null;
			}

			_game.poolManager.Despawn(inFlashup);
        }

		public void ShowHowToPlay()
		{
			// The close button is hidden while a screen is up and shown again when the screen is
			// hidden.
			HideCloseButton();

			if(howToPlayScreen)
			{
				howToPlayScreen.SetActive(true);
				UIUtils.PlayTweenGroup(howToPlayScreen, howToPlayTweenGroupIn);
			}
		}
		
		public void HideHowToPlay()
		{
			ShowCloseButton();

			if(howToPlayScreen)
			{
				// Stops the in tween before the out tween plays.
				UIUtils.StopTweenGroup(howToPlayScreen, howToPlayTweenGroupIn, false);
				UIUtils.PlayTweenGroup(howToPlayScreen, howToPlayTweenGroupOut);
			}
		}

        private void ShowWaveResults(int inHeartsLeft, int inBonusGems, int inTotalGems)
        {
            HideCloseButton();

            if (waveResultsScreen)
            {
                waveResultsScreen.SetActive(true);
                UIUtils.PlayTweenGroup(waveResultsScreen, waveResultsTweenGroupIn);

                if (heartCountLabel)
                {
                    heartCountLabel.text = inHeartsLeft.ToString();
                }

                // Each ticker's range is set from 0 to the given amount, then the ticker is reset.
                if (bonusGemsTicker)
                {
                    bonusGemsTicker.m_min = 0;
                    bonusGemsTicker.m_max = inBonusGems;
                    bonusGemsTicker.Reset();
                }

                if (totalGemsTicker)
                {
                    totalGemsTicker.m_min = 0;
                    totalGemsTicker.m_max = inTotalGems;
                    totalGemsTicker.Reset();
                }

				SortingAudio.PlayWaveComplete();
            }

			// Put this here just in case, so that if it is dropped a stinger will still occur.
			SortingAudio.PlayWaveCompleteStinger();
        }
        
		private void HideWaveResults()
        {
            ShowCloseButton();

            if (waveResultsScreen)
            {
				UIUtils.StopTweenGroup(waveResultsScreen, waveResultsTweenGroupIn, false);
                UIUtils.PlayTweenGroup(waveResultsScreen, waveResultsTweenGroupOut);
            }
        }

        /// <summary>
        /// Coroutine: a caller can yield on it to wait until the player presses next wave; the
        /// results are then hidden.
        /// </summary>
        public IEnumerator ShowWaveResultsAndWait(int inHeartsLeft, int inBonusGems, int inTotalGems)
        {
            ShowWaveResults(inHeartsLeft, inBonusGems, inTotalGems);
            _waitingForWavePopup = true;

            while (_waitingForWavePopup)
            {
                yield return null;
            }

            HideWaveResults();
        }

		public void ShowEndGameScreen(int inOverallGemsAwarded)
		{
			HideCloseButton();

			if(endGameScreen)
			{
				endGameScreen.SetActive(true);
				UIUtils.PlayTweenGroup(endGameScreen, endGameTweenGroupIn);

				if(overallGemsTicker)
				{
					overallGemsTicker.m_min = 0;
					// Gives the overall gems ticker a range from 0 to the awarded amount.
					overallGemsTicker.m_max = inOverallGemsAwarded;
					overallGemsTicker.Reset();
				}

				SortingAudio.PlayGameOver();
			}

			// Put this here just in case, so that if it is dropped a stinger will still occur.
			SortingAudio.PlayGameOverStinger();
		}
		
		public void HideEndGameScreen()
		{
			ShowCloseButton();

			if(endGameScreen)
			{
				UIUtils.StopTweenGroup(endGameScreen, endGameTweenGroupIn, false);
				UIUtils.PlayTweenGroup(endGameScreen, endGameTweenGroupOut);
			}
		}

		public void ShowCloseButton()
		{
			if(closeButton)
			{
				closeButton.SetActive(true);
			}
		}

        public void HideCloseButton()
		{
			if(closeButton)
			{
				closeButton.SetActive(false);
			}
		}
	}
}
