/*
 * Runs one round of the LongShot mini-game and holds the tuning values that the launcher and
 * ground sets read at start. A round moves through a fixed chain of calls. InitGame fades in,
 * FaderFinished shows the ready text, and ReadyTextFinished waits 2 s to attach the player to the
 * launcher, then 1.5 s more to start it and enable touch. The first ScreenPressed launches and
 * shows the HUD. MUpdate then tracks distance and the record each frame until Failure schedules
 * the finish screen. ResetGame fades out, after which FaderFinished calls RestartGame to reset
 * every part and fade back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniGames.LongShot;

namespace MiniGames.LongShot
{
	public class LongShotGameManager : MiniGameBase<LongShotGameManager, LongShotData> 
	{
		public LongShotUIController uiController;

		[Header("Scoring")]
		public float scoreStageOne = 0f;
		public float scoreStageTwo = 0f;
		public float scoreStageThree = 0f;
		public float scoreStageFour = 0f;
		/// <summary>
		/// Distance at which SetScore next re-triggers the stage-three effect. InitGame seeds it as
		/// scoreStageThree + scoreStageFour, and SetScore moves it on by scoreStageFour each time
		/// it is reached.
		/// </summary>
		private float scoreStageNext = 0f;
		public float jumpBonusHoldTime;
		public int jumpBonusCount;

		[HideInInspector]
		public LongShotPlayer player;
		[Header("Player")]
		[Tooltip("Player Max Velocity X")]
		public float playerMaxVelocityX;
		[Tooltip("Player Max Velocity Y")]
		public float playerMaxVelocityY;
		[Tooltip("Player Max Rotation")]
		public float playerMaxRotation;
		[Tooltip("Player Bonus Max Velocity X")]
		public float bonusMaxVelocityX;
		[Tooltip("Player Bonus Max Velocity Y")]
		public float bonusMaxVelocityY;
		public float crashDecelerateX;
		public float crashDecelerateY;

		[Tooltip("Bounce power X on press")]
		public float jumpPowerX;
		[Tooltip("Bounce power Y on press")]
		public float jumpPowerY;

		[HideInInspector]
		public LongShotLauncher launcher;
		[Header("Launcher")]
		[Tooltip("The constant speed at which the launcher rotates")]
		public float launcherBaseRotateSpeed;
		[Tooltip("The max speed at which the launcher rotates")]
		public float launcherMaxRotateSpeed;
		[Tooltip("The Speed at which the Launcher Reels forward and backwards")]
		public float launcherReelSpeed;
		[Tooltip("Base Launch Power")]
		public float launcherLaunchPowerBase;
		[Tooltip("Max Launch Power")]
		public float launcherLaunchPowerMax;

		[HideInInspector]
		public LongShotTerrainSpawner terrainSpawner;
		[Header("Terrain Spawner")]
		public bool boosterFirst;
		[Tooltip("The Number of Ground Tiles to spawn in each Theme")]
		public int terrainGroundTileCount;
		[Tooltip("The number of Theme Sets before changing to the next Level")]
		public int levelOneThreshold;
		public int levelTwoThreshold;
		public int levelThreeThreshold;
		[Tooltip("The number of Bonus Sets before changing to the next Level")]
		public int bonusOneThreshold;
		public int bonusTwoThreshold;
		public int bonusThreeThreshold;
		public float groundLevel;
		public float edgeColliderYPos = 0f;
		public GroundType currentGroundType;

		[Tooltip("How many objects to spawn in each Theme")]
		public int numSpawnObstacles;
		public int numSpawnBoosters;
		public LongShotObjectType[] spawnObjects;
		public GameObject[] gemPatternObjects;

		[Space(10)]
		public bool gameActive;
		public bool gameStart;
		public bool isBonusStage;
		public bool enableSlomo;
		public bool gamePaused;
		/// <summary>
		/// False until the first ScreenPressed. It makes that first press launch instead of jump,
		/// and it gates distance tracking in MUpdate. RestartGame clears it.
		/// </summary>
		private bool _hasLaunched;

		public Transform gameParent;
		public Transform playerTrans;
		public LongShotCameraFollow gameCamera;
		public GameObject touchControls;
		public LongShotParallax bgParallax;

		public GameObject readyPopUpText;
		public GameObject bonusPopUpText;
		public GameObject distanceResultsPopUp;
		public UILabel distanceResultsLabel;
		public GameObject gemsResultsPopUp;
		public UILabel gemsResultsLabel;

		public UI_Tick tickGems;
		public UI_Tick tickBonusGems;
		public UI_Tick tickTotalGems;
		public TweenColor tweenBonusLabel;
		public float distance;
		public float distanceRecord;
		/// <summary>
		/// Multiplier from distance to earned gems, replaced in InitGame by a balance chart value.
		/// </summary>
		public float distanceMod = 1f;
		public int earnedGems;
		public int gemCount;
		public UILabel distanceLabel;
		public UILabel recordLabel;
		public UILabel gemCountLabel;

		public GameObject closeButton;
		public GameObject recordHUD;
		public GameObject gemHUD;
		public GameObject scoreHUD;
		public GameObject wellSet;
		public GameObject uiObject;
		public bool fadeIn;

		private float cameraDepth = 1f;
        public bool isMusicPlaying = false;

		/// <summary>
		/// Set by MUpdate once distance passes the stored record during this round, and passed to
		/// the result popup.
		/// </summary>
		public bool gotHighScore = false;

		public override void MStart()
		{
			base.MStart();

			gameParent = transform.parent;
			InitGame();
		}

		void InitGame()
		{
			scoreStageNext = scoreStageThree + scoreStageFour;
			gameActive = true;
			SharedUtils.SetActiveUI(readyPopUpText, false);
			CoreSharedUtils.SetActive(touchControls, false);

			SharedUtils.SetActiveUI(closeButton, false);
			SharedUtils.SetActiveUI(recordHUD, false);
			SharedUtils.SetActiveUI(gemHUD, false);
			SharedUtils.SetActiveUI(scoreHUD, false);
			SharedUtils.SetActiveUI(gemsResultsPopUp, false);

			// fadeIn tells FaderFinished which branch to take: true shows the ready text.
			fadeIn = true;
			uiController.FadeFromBlack(true);
			LongShotAudio.PlayIntroMusic();

			// The saved high score becomes the starting record that MUpdate compares distance
			// against.
			distanceRecord = MiniGameUserData.LongShot.GetHighScore();
			MiniGameBalanceDef balanceDef = MiniGameBalanceChartData.GetDefWithDefID("20353", true);
			distanceMod = balanceDef.Float;
		}

		/// <summary>
		/// Linear search by name that returns the first match, or null when no entry has that name,
		/// so ground sets must use a listed spawnObjName.
		/// </summary>
		public LongShotObjectType FindSpawnTypeByName(string inName)
		{
			for (int i = 0; i < spawnObjects.Length; i ++)
			{
				if (spawnObjects[i].name == inName)
				{
					return spawnObjects[i];
				}
			}

			return null;
		}

		/// <summary>
		/// A time scale of 0 also halts the WaitForSeconds coroutines until UnpauseGame. gamePaused
		/// is what stops MUpdate from writing the time scale back to 1 or 0.25 on the next frame.
		/// </summary>
		public void PauseGame()
		{
			Time.timeScale = 0f;
			gamePaused = true;
			player.PausePlayer(true);

			CoreSharedUtils.SetActive(touchControls, false);
			SharedUtils.SetActiveUI(closeButton, false);
			uiController.ShowQuitConfirmation();
		}

		public void UnpauseGame()
		{
			Time.timeScale = 1f;
			gamePaused = false;
			player.PausePlayer(false);

			CoreSharedUtils.SetActive(touchControls, true);
			SharedUtils.SetActiveUI(closeButton, true);
		}

		/// <summary>
		/// Swaps the player's velocity caps between the bonus and the normal values. Only entering
		/// the bonus shows the popup, which BonusTextFinished hides.
		/// </summary>
		public void SetBonusStage(bool inSet)
		{
			if (inSet)
			{
				player.SetMaxVelocity(bonusMaxVelocityX, bonusMaxVelocityY);
				SharedUtils.SetActiveUI(bonusPopUpText, true);
				isBonusStage = true;
			}
			else
			{
				isBonusStage = false;
				player.SetMaxVelocity(playerMaxVelocityX, playerMaxVelocityY);
			}
		}

		public void AddGems(int inAmount)
		{
			gemCount += inAmount;
		}

		/// <summary>
		/// Fades out with fadeIn false, so the FaderFinished call that follows restarts the round
		/// instead of showing the ready text.
		/// </summary>
		public void ResetGame()
		{
			LongShotAudio.StopLoops();

			fadeIn = false;
			uiController.FadeFromBlack(false);
		}

		/// <summary>
		/// Returns every flag, label and component to its pre-launch state, then fades in again so
		/// the ready sequence repeats. The time scale is restored first because a pause leaves it
		/// at 0.
		/// </summary>
		public void RestartGame()
		{
			Time.timeScale = 1f;
			gamePaused = false;
			enableSlomo = false;

			_hasLaunched = false;
			gameStart = false;

			isMusicPlaying = false;

			// reset gothighscore var
			gotHighScore = false;
			
			CoreSharedUtils.SetActive(touchControls, false);
			SharedUtils.SetActiveUI(distanceResultsPopUp, false);

			distance = 0f;
			distanceLabel.text = SharedUtils.FormatNumber(distance);
			distanceResultsLabel.text = "0";
			isBonusStage = false;

			gemCount = 0;
			gemCountLabel.text = SharedUtils.FormatNumber(gemCount);

			launcher.ResetLauncher();
			player.ResetPlayer();
			uiController.Reset();
			bgParallax.Reset();
			terrainSpawner.ResetSpawner();
			gameCamera.ResetCamera();

			SharedUtils.SetActiveUI(gemsResultsPopUp, false);
			SharedUtils.SetActiveUI(bonusPopUpText, false);

			SharedUtils.SetActiveUI(closeButton, false);
			SharedUtils.SetActiveUI(recordHUD, false);
			SharedUtils.SetActiveUI(gemHUD, false);
			SharedUtils.SetActiveUI(scoreHUD, false);
			SharedUtils.SetActiveUI(readyPopUpText, false);

			fadeIn = true;
			uiController.FadeFromBlack(true);
			LongShotAudio.PlayIntroMusic();

			// Clears the result ticker labels, targets and bonus colour left by the previous
			// round.
			ResetResults();
		}

		/// <summary>
		/// Before launch, any call, pressed or released, fires the launcher and shows the HUD.
		/// After launch, the press state goes to the player as jump input. Separately, when the
		/// player's cheat flag is set, each call relaunches it with the jump power.
		/// </summary>
		public void ScreenPressed(bool isPressed)
		{
			if (_hasLaunched)
			{
				if (player.canJump)
				{
					player.SetJump(isPressed);
				}
				if (player.canCheat)
				{
					player.LaunchWithPower(jumpPowerX, jumpPowerY);
				}
			}
			else
			{
				_hasLaunched = true;
				launcher.Launch();
				player.isJumping = true;

				StartMiniGame();
			}
		}

		/// <summary>
		/// Rounds up after scaling. With distanceMod 0.5, a distance of 123 gives 61.5 and so 62
		/// gems, and a distance of 0 gives 0.
		/// </summary>
		public int GetEarnedGems(float inDistance)
		{
			var modDistance = inDistance * distanceMod;
			float roundedDistance = Mathf.Ceil(modDistance);
			int earnedGems = (int)roundedDistance;
			
			return earnedGems;
		}

		public void ResultsContinuePressed()
		{
		}

		/// <summary>
		/// After a fade-in the ready text appears; after the fade-out from ResetGame the round
		/// restarts.
		/// </summary>
		public void FaderFinished()
		{
			if (fadeIn)
			{
				SharedUtils.SetActiveUI(readyPopUpText, true);
				LongShotAudio.PlayReady();
			}
			else
			{
				RestartGame();
			}
		}

		/// <summary>
		/// Ends the ready popup and starts the timed lead-in. The tweener is rewound so the popup
		/// plays from its start the next time it is shown.
		/// </summary>
		public void ReadyTextFinished()
		{
			fadeIn = false;

			SharedUtils.SetActiveUI(readyPopUpText, false);

			var tweener = readyPopUpText.GetComponent<UITweener>();
			if (tweener != null)
			{
				tweener.enabled = true;	// super important, because they turn off and back on forever
				tweener.ResetToBeginning();
			}

			if (player != null)
			{
				player.SetPlayerStart();
			}

			// Two chained coroutines wait 2 s and then 1.5 s of scaled time. So the launcher
			// starts spinning, and touch turns on, 3.5 s after the ready text ends.
			StartCoroutine(StartAnimationFinished());
		}

		private IEnumerator StartAnimationFinished()
		{
			yield return new WaitForSeconds(2f);
			launcher.AttachPlayer();
			player.SetArmadilloBall();
			StartCoroutine(StartLauncher());
		}

		private IEnumerator StartLauncher()
		{
			yield return new WaitForSeconds(1.5f);
			launcher.StartLauncher();
			CoreSharedUtils.SetActive(touchControls, true);
		}

		/// <summary>
		/// Same reset as for the ready popup but with no null check, so bonusPopUpText must carry a
		/// UITweener.
		/// </summary>
		public void BonusTextFinished()
		{
			SharedUtils.SetActiveUI(bonusPopUpText, false);
			var tweener = bonusPopUpText.GetComponent<UITweener>();
			tweener.enabled = true;	// super important, because they turn off and back on forever
			tweener.ResetToBeginning();
		}

		public void StartMiniGame()
		{
			gameStart = true;
			ToggleHUD(true);
		}

		public void ToggleHUD(bool inMode)
		{
			SharedUtils.SetActiveUI(closeButton, inMode);
			SharedUtils.SetActiveUI(recordHUD, inMode);
			SharedUtils.SetActiveUI(gemHUD, inMode);
			SharedUtils.SetActiveUI(scoreHUD, inMode);
		}

		public override void Success()
		{
			base.Success();
		}

        /// <summary>
        /// Schedules the finish screen, stops audio and input, and puts the player in its end
        /// state. It then fixes earnedGems from the final distance, and ShowResults later adds the
        /// collected gems to that.
        /// </summary>
        public override void Failure()
        {
			CallbackHandler();

			LongShotAudio.StopLoops();
			gameStart = false;
			CoreSharedUtils.SetActive(touchControls, false);
			player.SetArmadilloEnd();

			earnedGems = GetEarnedGems(distance);
        }
		
		#region external calls	
		void CallbackHandler()
		{
			StartCoroutine(ShowFinishScreen());
		}

		IEnumerator ShowFinishScreen()
		{
			LongShotAudio.StopLoops();
			// This delay is in scaled time, so it stretches to 9.6 s of real time if slow motion
			// is still on.
			yield return new WaitForSeconds(2.4f);
			if(UI_Window_Facts.instance != null)
			{
				// Sets the depth of the camera above the fact window to cameraDepth, which orders
				// it among the scene's cameras.
				UI_Window_Facts.instance.transform.parent.transform.parent.GetComponent<Camera>().depth = cameraDepth;
			}
			distanceResultsLabel.text = SharedUtils.FormatNumber(distance);
			MiniGamePopupUIManager.PopupResultSingleLevelFunFact();
			LongShotAudio.PlayStingerSuccess();
		}

		/// <summary>
		/// Pays out distance gems plus collected gems, reports the rounded distance, saves a high
		/// score and opens the result popup.
		/// </summary>
		public void ShowResults()
		{
			int totalGems = earnedGems + gemCount;
			int allowedHighScoreDistance = 0;
			
			GiveGems(totalGems);

			SendAchievementUpdate(Mathf.RoundToInt(distance), true);
			
			// Saves the smaller of the final distance and distanceRecord, truncated to int. For
			// example, a final distance of 850 with a record of 900 saves 850.
			if(distance > distanceRecord)
			{
				allowedHighScoreDistance = (int)distanceRecord;
			}
			else
			{
				allowedHighScoreDistance = (int)distance;
			}
			
			MiniGameUserData.LongShot.SetHighScore(allowedHighScoreDistance);

			MiniGamePopupUIManager.PopupResultSingleRound(totalGems, allowedHighScoreDistance, gotHighScore);
        }

		/// <summary>
		/// Hides the scene pieces and clears spawned terrain before the base exit runs.
		/// </summary>
		public override void ExitGame()
		{
			LongShotAudio.StopLoops();
			CoreSharedUtils.SetActive(wellSet, false);
			CoreSharedUtils.SetActive(uiObject, false);
			CoreSharedUtils.SetActive(player.gameObject, false);
			CoreSharedUtils.SetActive(bgParallax.gameObject, false);
			terrainSpawner.ClearSpawner();
			CoreSharedUtils.SetActive(launcher.gameObject, false);
			base.ExitGame();
		}

		public void GivePlayerBonusGem(int inCount)
		{
			uiController.GivePlayerGemBonus(inCount);
		}

		/// <summary>
		/// Picks the highest tier reached, checking from the top. With scoreStageThree 1000 and
		/// scoreStageFour 500, scoreStageNext starts at 1500. Reaching 1500 clears stageThreeSet so
		/// ScoreStageThree fires anew, and the next trigger moves to 2000. Frames between triggers
		/// still call ScoreStageThree.
		/// </summary>
		public void SetScore(float inScore)
		{
			if (inScore >= scoreStageNext)
			{
				// Uses distance rather than inScore; MUpdate passes distance, so the two agree
				// there.
				scoreStageNext = distance + scoreStageFour;
				uiController.stageThreeSet = false;
				uiController.ScoreStageThree();
			}
			else if (inScore >= scoreStageThree)
			{
				uiController.ScoreStageThree();
			}
			else if (inScore >= scoreStageTwo)
			{
				uiController.ScoreStageTwo();
			}
			else if (inScore >= scoreStageOne)
			{
				uiController.ScoreStageOne();
			}
		}

		public override void MUpdate()
		{
			base.MUpdate();

			if (_hasLaunched)
			{
				// Distance is the player's world x rounded up, counted from x 0; for example, 12.2
				// gives 13.
				distance = Mathf.Ceil(playerTrans.position.x);
				SetScore(distance);

				if (distance > distanceRecord)
				{
					gotHighScore = true;
					distanceRecord = distance;
				}

				distanceLabel.text = SharedUtils.FormatNumber(distance);
				recordLabel.text = SharedUtils.FormatNumber(distanceRecord);
			}

			// Writes the time scale on every unpaused frame, so turning enableSlomo on or off
			// takes effect on the next update. Paused frames are skipped so the time scale stays
			// at 0.
			if (!gamePaused)
			{
				if (enableSlomo)
				{
					Time.timeScale = 0.25f;
				}
				else
				{
					Time.timeScale = 1f;
				}
			}

			gemCountLabel.text = SharedUtils.FormatNumber(gemCount);
		}

		/// <summary>
		/// Starts the three gem tickers in turn, 0.5 s apart, with targets of distance gems,
		/// collected gems and their sum. The bonus label tween and colour change happen only when
		/// gems were collected.
		/// </summary>
		IEnumerator PlayResultTickers()
		{
			tickGems.enabled = false;
			tickBonusGems.enabled = false;
			tickTotalGems.enabled = false;
			int totalGems = earnedGems + gemCount;

			tickGems.m_max = earnedGems;
			tickBonusGems.m_max = gemCount;
			tickTotalGems.m_max = totalGems;
			float timeDelay = 0.5f;

			yield return new WaitForSeconds(timeDelay);
			tickGems.GetComponent<UI_Tick>().Reset();
			tickGems.enabled = true;

			yield return new WaitForSeconds(timeDelay);
			tickBonusGems.GetComponent<UI_Tick>().Reset();
			tickBonusGems.enabled = true;

			yield return new WaitForSeconds(timeDelay);
			tickTotalGems.GetComponent<UI_Tick>().Reset();
			tickTotalGems.enabled = true;

			if (gemCount > 0)
			{
				tweenBonusLabel.enabled = true;
				UILabel lbl = tweenBonusLabel.GetComponent<UILabel>();
				lbl.color = SharedUtils.SetColor(28, 90, 238);
			}
		}

		/// <summary>
		/// Sets the labels to "00" and the ticker targets to 0, and returns the bonus label to unit
		/// scale, no tween and its base colour.
		/// </summary>
		void ResetResults()
		{
			UILabel lblGems = tickGems.GetComponent<UILabel>();
			UILabel lblBonusGems = tickBonusGems.GetComponent<UILabel>();
			UILabel lblTotalGems = tickTotalGems.GetComponent<UILabel>();

			lblGems.text = "00";
			lblBonusGems.text = "00";
			lblTotalGems.text = "00";

			tickGems.m_max = 0;
			tickBonusGems.m_max = 0;
			tickTotalGems.m_max = 0;
			tweenBonusLabel.transform.localScale = CoreSharedUtils.One;
			tweenBonusLabel.enabled = false;

			UILabel lbl = tweenBonusLabel.GetComponent<UILabel>();
			lbl.color = SharedUtils.SetColor(94, 54, 23);
		}
		#endregion
		}
}
