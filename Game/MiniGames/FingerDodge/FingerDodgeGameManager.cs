/*
 * Runs one FingerDodge session. On start it rescales the top-level UI roots, switches off
 * auto-rotate, loads the saved high score and the gem rate, and then shows the start menu after a
 * fade. A touch starts a run, and lifting the finger ends it. While a run is on, MUpdate tracks
 * the height climbed as distance, completes the high-score and session lines, and pays gems out in
 * batches of at least 250. The scroller, spawners, player, camera and goal lines register through
 * the properties and are all reset in RestartGame, while the static
 * FingerDodgeObstructions.pauseMovement flag freezes and frees every obstacle.
 */
using UnityEngine;
using MiniGames;

namespace MiniGames.FingerDodge
{
	public class FingerDodgeGameManager : MiniGameBase<FingerDodgeGameManager, FingerDodgeData>
	{
		public GameObject touchControls;
		public GameObject gameOverPopUpText;
		public GameObject fingerDownPopUpText;
		public GameObject tutorialText;
        public GameObject tutorialText2;
        public GameObject distanceResultsPopUp;
		public GameObject gemsResultsPopUp;
		public GameObject scoreHUD;
		public GameObject gemHUD;
		public GameObject closeHUD;
		public GameObject uiObject;

		public GameObject failMarker;

		public FingerDodgeUIController uiController;
		
		public UILabel distanceResultsLabel;
		
		public UILabel distanceLabel;
		public UILabel highScoreLabel;

		public UILabel gemCountLabel;

		public UI_Tick tickGems;
		public UI_Tick tickDistanceGems;
		public UI_Tick tickTotalGems;

		/// <summary>
		/// Inspector default only; InitGame overwrites it from a balance chart entry.
		/// </summary>
		public float gemsAwardedPerMeter = 3f;

		public float failMarkerZOffset;
		public int failMarkerMax;

		public bool canCheat;

        private bool canWarn = true;
        private float currentDistanceGoal;
		
		/// <summary>
		/// earnedGems is the distance reward and is set only in Failure, gemCount holds pickups and
		/// goal bonuses, and alreadyGivenGems is what MUpdate has already paid, so the results
		/// screen pays only the rest.
		/// </summary>
		private int earnedGems;
		private int alreadyGivenGems;
		
		private int gemCount;
		
		/// <summary>
		/// Chooses what FaderFinished does when a fade ends: true shows the start menu, false runs
		/// RestartGame.
		/// </summary>
		private bool fadeIn;
		
		private bool gotHighScore;
		private bool gotSessionScore;
		
		private float distance;
		private float distanceRecord;
		/// <summary>
		/// RestartGame does not clear sessionRecord, so it keeps the best distance for this
		/// manager's lifetime, while distanceRecord starts from the saved high score.
		/// </summary>
		private float sessionRecord;

		private System.Collections.Generic.List<GameObject> failMarkerList = new System.Collections.Generic.List<GameObject>();

		public float DistanceRecord
		{
			get { return distanceRecord; }
		}
		
		public float SessionRecord
		{
			get { return sessionRecord; }
		}
	
		private FingerDodgeGoalLine goalLine;		
		private FingerDodgeGoalLine highScoreLine;
		private FingerDodgeGoalLine sessionScoreLine;
				
		public FingerDodgeGoalLine GoalLine
		{
			get{return goalLine;}
			set
			{
				goalLine = value;
			}
		}
		
		public FingerDodgeGoalLine HighScoreLine
		{
			get{return highScoreLine;}
			set
			{
				highScoreLine = value;
			}
		}
		
		public FingerDodgeGoalLine SessionScoreLine
		{
			get{return sessionScoreLine;}
			set
			{
				sessionScoreLine = value;
			}
		}
		
		private FingerDodgeCameraFollow gameCamera;
		public FingerDodgeCameraFollow GameCamera
		{
			set{gameCamera = value;}
		}
		
		private bool gameStart;
		public bool GameStart
		{
			get{return gameStart;}
		}
		
		private Transform playerTrans;
		private FingerDodgePlayer player;
		public FingerDodgePlayer Player
		{
			get{return player;}
			set
			{
				// The setter caches the transform, and MUpdate and Failure read playerTrans, so
				// the player must be assigned through this property before a run starts.
				player = value;
				playerTrans = player.transform;
			}
		}
		
		private FingerDodgeLevelScroller levelScroller;
		public FingerDodgeLevelScroller LevelScroller
		{
			get{return levelScroller;}
			set
			{
				levelScroller = value;
			}
		}
		
		private FingerDodgeObjectSpawner objectSpawner;
		public FingerDodgeObjectSpawner ObjectSpawner
		{
			get{return objectSpawner;}
			set
			{
				objectSpawner = value;
			}
		}
		
		private FingerDodgeLevelSpawner terrainSpawner;
		public FingerDodgeLevelSpawner TerrainSpawner
		{
			get{return terrainSpawner;}
			set
			{
				terrainSpawner = value;
			}
		}

		// Override parent Awake.
		public override void Awake()
		{
			base.Awake();
			touchControls.SetActive(false);
			if (uiController)
			{
				uiController.ShowFadeScreen();
			}
		}

		/// <summary>
		/// These are parallel lists: _savedManualHeight[i] is the original height of _coreRoot[i].
		/// RotateScreenAndInitGame fills them, and they are written back on exit.
		/// </summary>
		System.Collections.Generic.List<UIRoot> _coreRoot = new System.Collections.Generic.List<UIRoot>();
		System.Collections.Generic.List<int> _savedManualHeight = new System.Collections.Generic.List<int>();
		private System.Collections.IEnumerator RestoreAutoRotateAndExitGame()
		{
			// The heights are restored after the fade screen is shown and 0.25 s have passed, then
			// base.ExitGame runs.
			uiController.ShowFadeScreen();
			yield return new WaitForSeconds(0.25f);
			player.gameObject.SetActive(false);

			for (int i = 0; i < _coreRoot.Count; i++)
			{
				_coreRoot[i].manualHeight = _savedManualHeight[i];
			}

			base.ExitGame();
		}

		private System.Collections.IEnumerator RotateScreenAndInitGame()
		{
			yield return new WaitForSeconds(0.25f);

			_coreRoot.Clear();
			_savedManualHeight.Clear();
			
			UIRoot[] roots = FindObjectsOfType<UIRoot>();
			foreach(UIRoot root in roots)
			{
				// Only roots with no parent are rescaled; nested roots are left alone.
				if (root.transform.parent == null)
				{
					_coreRoot.Add(root);
					_savedManualHeight.Add(root.manualHeight);
					// The height is scaled by 16/9 and floored, so 720 becomes 1280.
					root.manualHeight = Mathf.FloorToInt((16f / 9f) * _savedManualHeight[_savedManualHeight.Count - 1]);
				}
			}

			yield return new WaitForSeconds(0.25f);

			// After the heights change, a further 0.5 s passes before InitGame, about 1 s after
			// StartGame in all.
			SharedUtils.EnableAutoRotate(false, true, ScreenOrientation.Unknown, null);
            
			yield return new WaitForSeconds(0.5f);
			InitGame();
		}

		// Override parent start game.
		protected override void StartGame()
		{
			base.StartGame();
			StartCoroutine(RotateScreenAndInitGame());
		}
				
		private void InitGame()
		{
			gemHUD.SetActive(false);
			scoreHUD.SetActive(false);
			closeHUD.SetActive(true);
			
			// With fadeIn set, the end of this fade makes FaderFinished call ShowStartMenu.
			fadeIn = true;
			uiController.FadeFromBlack(true);
			
			// Obstacles stay frozen until StartMiniGame clears the flag.
			FingerDodgeObstructions.pauseMovement = true;
			
			distanceRecord = MiniGameUserData.FingerDodge.GetHighScore();
			highScoreLabel.text = distanceRecord.ToString();
			
			var gemCountCsv = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("20354", true);
			gemsAwardedPerMeter = gemCountCsv.Float;
			
			ExitGameIfFocusChange = true;
		}
		
		public void AddGems(int inAmount)
		{
			gemCount += inAmount;
		}
		
		/// <summary>
		/// Clearing fadeIn makes this fade's FaderFinished call RestartGame. RestartGame fades back
		/// in with fadeIn set, which leads to the start menu.
		/// </summary>
		public void ResetGame()
		{
			gemsResultsPopUp.SetActive(false);
			fadeIn = false;
			uiController.FadeFromBlack(false);
		}
		
		public void RestartGame()
		{
			gameStart = false;
			
			canWarn = true;
			
			gotHighScore = false;
			gotSessionScore = false;
			
			currentDistanceGoal = 0f;
				
            gemHUD.SetActive(false);
            scoreHUD.SetActive(false);
            closeHUD.SetActive(false);
			
			distance = 0f;
			
			earnedGems = 0;
			alreadyGivenGems = 0;
			
			distanceLabel.text = distance.ToString();
			distanceResultsLabel.text = "0";

			gemCount = 0;
			gemCountLabel.text = gemCount.ToString();
			
			player.ResetPlayer();
			
			gameCamera.ResetCamera();


			objectSpawner.Reset();
			terrainSpawner.ResetSpawner();

			levelScroller.Reset();
			
			touchControls.SetActive(false);
			distanceResultsPopUp.SetActive(false);
			
			gameOverPopUpText.SetActive(false);
			fingerDownPopUpText.SetActive(false);
			scoreHUD.SetActive(false);
			tutorialText.SetActive(false);
            tutorialText2.SetActive(false);

			fadeIn = true;
            uiController.FadeFromBlack(true);

			// Only the single oldest marker is removed per restart. With one marker added per
			// failed run, this holds the list at failMarkerMax: with a max of 3, a fourth marker
			// gives count 4 > 3 and the oldest is destroyed.
			if (failMarkerList.Count > failMarkerMax)
			{
				Destroy(failMarkerList[0]);
				failMarkerList.RemoveAt(0);
			}

			player.CollidingObjectName = "None";
			
			FingerDodgeAudio.RestartMusic();
		}

		/// <summary>
		/// While no run is on, any call starts one, whatever isPressed is. During a run, a lift
		/// without canCheat ends it, except the first lift under 2 m: that one only stops and
		/// pauses the game and uses up the single warning, which only RestartGame gives back.
		/// </summary>
		public void ScreenPressed(bool isPressed)
		{
			if (!gameStart)
			{
				StartMiniGame();
				if (!canWarn)
				{
					fingerDownPopUpText.SetActive(false);
				}
			}
			else
			{
				if (!canCheat && !isPressed)
				{
					fingerDownPopUpText.SetActive(true);
					if (canWarn && distance < 2f)
					{
						canWarn = false;
						gameStart = false;
						FingerDodgeObstructions.pauseMovement = true;
					}
					else
					{
						Failure();
					}
				}
			}
		}

        System.Collections.IEnumerator PlayTutorial()
        {
            tutorialText2.SetActive(true);
            yield return new WaitForSeconds(2.5f);
            tutorialText2.SetActive(false);
        }

		public void ResultsContinuePressed()
		{
		}	
		
		/// <summary>
		/// Fader callback; it branches on fadeIn as set by InitGame, ResetGame and RestartGame.
		/// </summary>
		public void FaderFinished()
		{
			if (fadeIn)
			{
				fadeIn = false;
				ShowStartMenu();
			}
			else
			{
				RestartGame();
			}
		}
		
		public void ShowStartMenu()
		{
			tutorialText.SetActive(true);
			closeHUD.SetActive(true);
			FingerDodgeAudio.PlayIntroSplash();
			touchControls.SetActive(true);
		}
	
		public void StartMiniGame()
		{	
			FingerDodgeAudio.PlayTouchStart();
			// gameStart gates MUpdate here and the level scroller's movement.
			gameStart = true;
			StartCoroutine(player.TurnOnTrail());
			gemHUD.SetActive(true);
			scoreHUD.SetActive(true);
			closeHUD.SetActive(false);
			tutorialText.SetActive(false);
            StartCoroutine(PlayTutorial());
            
			FingerDodgeObstructions.pauseMovement = false;
		}
		
		public override void Success()
		{
			base.Success();
		}

		// Override parent Fail.
		public override void Failure()
		{
			base.Failure();

			FingerDodgeAudio.PlayFailStinger();
			
			// Gems from distance are floored, for example 12 m at 3 per meter gives 36.
			earnedGems = (int)Mathf.Floor(distance * gemsAwardedPerMeter);
			
			if (failMarker != null)
			{
				// The marker sits at the player's position moved by failMarkerZOffset along z and
				// is parented to the manager's parent.
				Vector3 pos = new Vector3(playerTrans.position.x, playerTrans.position.y, playerTrans.position.z + failMarkerZOffset);
				GameObject marker = (GameObject)Instantiate(failMarker, pos, Quaternion.identity);
				marker.transform.parent = transform.parent;

				failMarkerList.Add(marker);
				FingerDodgeAudio.PlaySnowImpact();
			}
			
			gameStart = false;
			
			touchControls.SetActive(false);
			FingerDodgeObstructions.pauseMovement = true;
			
			tutorialText.SetActive(false);
            tutorialText2.SetActive(false);
            
			gameOverPopUpText.SetActive(true);
			FingerDodgeAudio.PlayGameOver();
		}
		
		public void GameOverTextFinished()
		{
			fingerDownPopUpText.SetActive(false);
			gameOverPopUpText.SetActive(false);
			// The tweener is re-enabled and rewound so the popup animates again the next time it
			// is shown.
			gameOverPopUpText.GetComponent<UITweener>().enabled = true;
			gameOverPopUpText.GetComponent<UITweener>().ResetToBeginning();
			StartCoroutine(ShowFinishScreen());	
		}

		System.Collections.IEnumerator ShowFinishScreen()
		{
			yield return new WaitForSeconds(0.25f);

			gemHUD.SetActive(false);
			scoreHUD.SetActive(false);
			
			MiniGamePopupUIManager.PopupResultSingleLevelFunFact();
		}

		public void SetResultsScreen()
		{
			// distanceRecord has already been raised to distance in MUpdate when the record was
			// beaten; it is truncated to an int.
			MiniGameUserData.FingerDodge.SetHighScore((int)distanceRecord);
			
			SendAchievementUpdate(Mathf.RoundToInt(distance), true);
			
			int totalGems = earnedGems + gemCount;
			int dist = (int)Mathf.Ceil(distance);
			
			// Pays only what MUpdate has not paid. For example, 100 m at a rate of 3 gives 300,
			// plus 20 gemCount makes 320; if 250 were already given, 70 is paid. The amount never
			// goes below 0.
			int remainingGems = Mathf.Max(totalGems - alreadyGivenGems, 0);
			GiveGems(remainingGems);
			
			// The popup shows the full total, not just the remainder.
			MiniGamePopupUIManager.PopupResultSingleRound(totalGems, dist, gotHighScore);
		}
		
		/// <summary>
		/// Hides the controls and asks for confirmation; the actual exit happens in ExitGame.
		/// </summary>
		public void ExitButton()
		{
			closeHUD.SetActive(false);
			tutorialText.SetActive(false);
			touchControls.SetActive(false);
			uiController.ShowQuitConfirmation();
		}
		
		System.Collections.IEnumerator DisplayExitText()
		{
			yield return new WaitForSeconds(0.25f);
		}
		
		/// <summary>
		/// The player is cleaned up first; the coroutine then restores the UI heights and calls
		/// base.ExitGame.
		/// </summary>
		public override void ExitGame()
		{
			player.CleanupPlayer();
			StartCoroutine(RestoreAutoRotateAndExitGame());
		}
		
		System.Collections.IEnumerator FinalExit()
		{
			yield return new WaitForSeconds(0.25f);
			
			player.gameObject.SetActive(false);
			uiObject.SetActive(false);
			base.ExitGame();
		}
		
		public void SetNextDistanceGoal(float inDistance)
		{
			// The first call after a restart, with goal 0, only stores the new goal. Later calls
			// complete the current goal line and add the bonusGems of the spawnList entry at
			// CurrentLevel, so goalLine and that index must be valid.
			if (currentDistanceGoal != 0f)
			{
				goalLine.GoalComplete();
				var bonusGems = objectSpawner.spawnList[objectSpawner.CurrentLevel].bonusGems;
				goalLine.SetText("+" + bonusGems.ToString() + " " + LocalizationChartData.GetString("17742"));
				gemCount += bonusGems;
			}
			
			currentDistanceGoal = inDistance;
		}
		
		public override void MUpdate()
		{
			base.MUpdate();
			
			if (gameStart)
			{
				gemCountLabel.text = gemCount.ToString();
				// Distance only grows and is rounded up: a height of 4.2 gives 5, and falling back
				// never lowers it.
				if (playerTrans.position.y > distance)
				{
					distance = Mathf.Ceil(playerTrans.position.y);
				}
				
				distanceLabel.text = distance.ToString();
				
				if (distance > distanceRecord)
				{
					if (!gotHighScore)
					{
						// Fires once per run and only on a frame where the line's y is above 0.
						// The record still follows distance on every frame that beats it.
						if (highScoreLine.transform.position.y > 0f)
						{
							gotHighScore = true;
							highScoreLine.GoalComplete();
						}
					}
					distanceRecord = distance;
					highScoreLabel.text = distanceRecord.ToString();
				}
				
				if (distance > sessionRecord)
				{
					if (!gotSessionScore)
					{
						if (sessionScoreLine.transform.position.y > 0f)
						{
							gotSessionScore = true; 
							sessionScoreLine.GoalComplete();
						}
					}
					sessionRecord = distance;
				}

				// A batch is paid only once it reaches 250. For example, at a rate of 3 and 84 m,
				// 252 gems are due; they are paid and alreadyGivenGems becomes 252.
				int earnedGemsAfterDist = Mathf.FloorToInt(distance * gemsAwardedPerMeter);
				int actualEarnedGems =  earnedGemsAfterDist + gemCount - alreadyGivenGems;

				if (actualEarnedGems >= 250)
				{
					GiveGems(actualEarnedGems);
					alreadyGivenGems += actualEarnedGems;
				}
			}
		}

		/// <summary>
		/// All three tickers are disabled, the gems are given and the maximums are set, then each
		/// ticker is reset and enabled 0.5 s apart so they count in sequence.
		/// </summary>
		System.Collections.IEnumerator PlayResultTickers()
		{
			tickGems.enabled = false;
			tickDistanceGems.enabled = false;
			tickTotalGems.enabled = false;

			int totalGems = earnedGems + gemCount;
			GiveGems(totalGems);

			tickGems.m_max = gemCount;
			tickDistanceGems.m_max = earnedGems;
			tickTotalGems.m_max = totalGems;
			
			float timeDelay = 0.5f;
			
			yield return new WaitForSeconds(timeDelay);
			tickGems.GetComponent<UI_Tick>().Reset();
			tickGems.enabled = true;
			
			
			yield return new WaitForSeconds(timeDelay);
			tickDistanceGems.GetComponent<UI_Tick>().Reset();
			tickDistanceGems.enabled = true;
			
			
			yield return new WaitForSeconds(timeDelay);
			tickTotalGems.GetComponent<UI_Tick>().Reset();
			tickTotalGems.enabled = true;
		}
		
		/// <summary>
		/// Puts the three result tickers back to "00" with zero maximums.
		/// </summary>
		void ResetResults()
		{
			UILabel tickGemsLabel = tickGems.GetComponent<UILabel>();
			UILabel tickTimeLabel = tickDistanceGems.GetComponent<UILabel>();
			UILabel tickScoreLabel = tickTotalGems.GetComponent<UILabel>();
			
			tickGemsLabel.text = "00";
			tickTimeLabel.text = "00";
			tickScoreLabel.text = "00";
			tickGems.m_max = 0f;
			tickDistanceGems.m_max = 0f;
			tickTotalGems.m_max = 0f;
		}
	}
}
