/*
 * Runs a hidden-object minigame in which each level is played as up to four rounds in a row
 * (gameMode 0 to 3), and the last round is timed. StartGame loads saved progress and shows the
 * title screen. SetUpLevel builds the level and starts a chain of coroutines: showChallengeInfo,
 * then show321go, then ShowNextObjective, then setGameRunning, which sets gameState to
 * gameRunning. Update then reads HitObject, which the input handler writes, and compares it with
 * the first entry of levelManager.HiddenHISOs to award gems and move the objective on. When the
 * list empties or the timer reaches zero, hi_gameOver calls calculateResults, which shows the
 * results, advances the saved round progress, pays gems and saves; PlayNextRound then fades out,
 * cleans up and calls SetUpLevel again.
 */
#region Usings

using System;
using System.Collections;
using System.Diagnostics;
using FENSANOR.NGUI;
using UnityEngine;
	
#endregion //Usings

// ReSharper disable CheckNamespace
namespace MiniGames.HiddenImage
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// data supplies the per-level tables (items to find, star thresholds, payouts), and every one
	/// of them is indexed by levelManager.currentLevelIndex.
	/// </summary>
	public class HiddenImageGameManager : MiniGameBase<HiddenImageGameManager, HiddenImageData>
	{
		#region Constants

		/// <summary>
		/// SetUpLevel compares gameMode with this value. Once the saved progress reaches 4, after
		/// the final round, the level starts again at round 0.
		/// </summary>
		public const float NUM_GAME_MODES = 4f;

		#endregion //Constants

		#region Enums
		
		/// <summary>
		/// Update does no work unless the state is gameRunning. The results code sets roundOver or
		/// levelOver, and that stops ShowNextObjective from turning the objective bar back on.
		/// </summary>
		public enum EgameState
		{
			gameChallengeInfo,
			gameRunning,
			roundOver,
			levelOver,
			title,
            levelSelect,
            gamePaused,
		}
		
		#endregion //Enums

		#region Properties

		/// <summary>
		/// resetHintClicked sets this to true for one second, so BtnClicked_ShowHint ignores
		/// repeated presses made in that time.
		/// </summary>
		public bool hintClicked { get; set; }
		public int starsEarned { get; set; }
		/// <summary>
		/// StartGame sets this to 999. ShowRoundResultsPopupDelayed overwrites it with the level's
		/// previous best before it compares star counts.
		/// </summary>
		public int lastStarsEarned { get; set; }
		
		public EgameState gameState { get; set; }
		
		/// <summary>
		/// The setter ignores writes while a wrong-click penalty is running (_badClickTime &gt; 0),
		/// so clicks made during the penalty are dropped. Update reads the value and clears it
		/// after handling it.
		/// </summary>
		public HiddenImageSelectableObject HitObject
		{
			get { return _hitObject; }
			set { if (_badClickTime <= 0) _hitObject = value; }
		}
		
		public int gameTotalGemsEarned { get { return _gameTotalGemsEarned; } }
		
		#endregion //Properties

		#region Public Member Data
		
		/// <summary>
		/// Holds the current round. It is copied from levelsProgress: 0 to 2 are untimed rounds and
		/// 3 is the timed final round.
		/// </summary>
		public int gameMode;
		
	    public Camera gameCamera;
	    public Camera UICamera;
	    public UIRoot uiRoot;
		/// <summary>
		/// The timed round's starting count in seconds. It is copied into _gameSeconds when that
		/// round begins.
		/// </summary>
		public float timeForFinalRound = 60;
		/// <summary>
		/// Each hint left unused at the end of a round pays data.hintLeftBonus gems.
		/// </summary>
		public int hintsAllowed = 3;
		/// <summary>
		/// Scale given to the holder objects of the objective copies built in ShowNextObjective and
		/// SetUpTextList.
		/// </summary>
		public float objectiveIconSize = 50;
		/// <summary>
		/// When false, calculateResults never searches the prize levels, so the gift popup is never
		/// awaited.
		/// </summary>
		public bool useRewards = true;
		
		// Game prefabs
        public GameObject titleScreenPrefab;
        public HiddenImageLevelManager levelManager;
        public HiddenImageInputHandler inputHandler;
        public HiddenImageUIManager uiManager;
        public HiddenImageHintMask hintMask;

        [Space(10)]
		public float hiddenObjectDissapearTime = .7f;
		public AnimationCurve hiddenObjectDisappearCurve;
		
		#endregion //Public Member Data
		
		#region Private Member Data
		
		/// <summary>
		/// The timed round's starting count. The displayed value is this minus the stopwatch's
		/// elapsed seconds.
		/// </summary>
		float _gameSeconds;
		float _displayGameSeconds;
		float _fadeOutTime = 1.0f;
		float _fadeInTime = 2.0f;
		/// <summary>
		/// Seconds left in the wrong-click penalty. Update counts it down and processes no hits
		/// while it is positive.
		/// </summary>
		float _badClickTime;
		
		/// <summary>
		/// Gems collected for finds in the current round, before the hint and star bonuses.
		/// </summary>
		int _gameGems;
		int _hintsUsed;
		int _numObjectsFound;
		/// <summary>
		/// Targets left in the current batch. Update decrements it on each find, and when it
		/// reaches zero a new objective card is shown.
		/// </summary>
		int _numObjectsInList;
        /// <summary>
        /// Counts steps along the partial-star arrays in the timed round. It resets to 0 when a
        /// full star is reached.
        /// </summary>
        int _lastInGamePartialStarIndex;
		
		/// <summary>
		/// show321go sets this so that the first ShowNextObjective of a level calls setGameRunning,
		/// and later calls only refresh the objective bar.
		/// </summary>
		bool _firstTimeInLevel;
		/// <summary>
		/// When true, SetUpTextList calls nextHint to offer the hint button. nextHint clears it,
		/// and finding a hinted object sets it again.
		/// </summary>
		bool _nextHint;
		bool _giftPopupOpen;

		/// <summary>
		/// Measures elapsed time in the timed round. toggleTimer stops and restarts it, so time
		/// spent paused is not counted.
		/// </summary>
		Stopwatch _levelTimer = new Stopwatch();
		
		GameObject _level;
		GameObject _lastInGamePartialStar;
		GameObject _titleScreenPrefab;
		
		Quaternion _rndRotationDir;
		
		HiddenImageHintMask _hintMask;
		HiddenImageLevel _currentLevel;
		HiddenImageSelectableObject _hitObject;
		int _gameTotalGemsEarned;

	    UILabel _timerText;
		/// <summary>
		/// These tick counters are looked up on the first call to calculateResults and reused after
		/// that.
		/// </summary>
		UI_Tick _tickRoundGems;
		UI_Tick _tickRoundHintsGems;
		UI_Tick _tickRoundTotalGems;
		UI_Tick _tickLevelGems;
		UI_Tick _tickLevelHintsGems;
		UI_Tick _tickLevelTime;
		UI_Tick _tickLevelTotalGems;

		#endregion //Private Member Data

		#region Startup

        public override void MStart()
        {
	        base.MStart();
           
            gameState = EgameState.title;
        }

        /// <summary>
        /// The hint mask is created once here and reused by every level. InitUserVars fills the
        /// progress and star arrays through ref, and the starting gameMode comes from the progress
        /// of level 0.
        /// </summary>
        protected override void StartGame()
        {
	        base.StartGame();
	        			
			// Setup Hint Masking
			_hintMask = Instantiate(hintMask, new Vector3(0, 0, -5), hintMask.transform.rotation);
				
			MiniGameUserData.HiddenImage.InitUserVars(ref levelManager.levelsProgress, ref levelManager.levelsStarsEarned);
			
			lastStarsEarned = 999;
			
			gameMode = levelManager.levelsProgress[0];

			MiniGameAudioBase.PlayMusic(levelManager.currentLevelIndex);
			
			uiManager.obj_TitleScreen.SetActive(true);
		    _titleScreenPrefab = Instantiate(titleScreenPrefab);

			// Hides the placeholder sprites under both objective containers. ShowNextObjective and
			// SetUpTextList place a 3D copy of the target there instead.
			var sprite = uiManager.obj_findNextImage.GetComponentInChildren<UISprite>();
			if (sprite)
				sprite.enabled = false;
		    
			sprite = uiManager.obj_objectiveImage.GetComponentInChildren<UISprite>();
			if (sprite)
				sprite.enabled = false;
		}

		/// <summary>
		/// The null check makes a call before StartGame has created the title screen do nothing.
		/// </summary>
		public void titleScreenDone () {
	        if (_titleScreenPrefab)
                Destroy(_titleScreenPrefab);
		}

		#endregion //Startup

        #region Level Flow

        public void SetUpLevel()
        {
			// Example: the final round raises progress from 3 to 4, and CleanupLevel copies that 4
			// into gameMode. This branch then sets both back to round 0 and saves.
			if (gameMode == NUM_GAME_MODES) 
			{
				levelManager.levelsProgress[levelManager.currentLevelIndex] = gameMode = 0;
				levelManager.SetUserVarLevelValues();
			}
			
			StartCoroutine(fadeIn());
			
			_level = levelManager.SetupLevel();
			_currentLevel = levelManager.levelTemplates[levelManager.currentLevelIndex];
	        _currentLevel.Init();
			
			// Resets the per-round counters. _numObjectsInList is reloaded here only for rounds 1
			// and 2.
			_numObjectsFound = _hintsUsed = _gameGems = 0;
			
            _nextHint = true;

	        if (gameMode == 1) {
		        _numObjectsInList = data.Round2ItemsToFind[levelManager.currentLevelIndex];
	        } else if (gameMode == 2) {
		        _numObjectsInList = data.Round3ItemsToFind[levelManager.currentLevelIndex];
	        }
			
			// On the very first play (level 0 has no stars and no progress) the info panel opens
			// first, and the intro waits for titleInfoClosed. In every other case the intro starts
			// at once.
			if (levelManager.levelsStarsEarned[0] == 0 && levelManager.levelsProgress[0] == 0)
			{
				gameState = EgameState.gameChallengeInfo;
				uiManager.BtnClicked_titleScreenInfoButton();
			}
			else
			{
				StartCoroutine (showChallengeInfo ());
			}
		}
		
		public void titleInfoClosed()
		{
			// Repeats SetUpLevel's first-play test, so closing the info panel starts the intro
			// only in the case where SetUpLevel held it back.
			if	(gameState == EgameState.gameChallengeInfo && levelManager.levelsStarsEarned[0] == 0 && levelManager.levelsProgress[0] == 0)
			{
				StartCoroutine (showChallengeInfo ());
			}
		}
		
		IEnumerator showChallengeInfo () 
		{
			// Waits half of the fade-in before showing the round intro, then later starts the
			// countdown and shows the level's icon.
			yield return new WaitForSeconds(_fadeInTime/2);
			gameState = EgameState.gameChallengeInfo;
			if (inputHandler)
			{
				inputHandler.InitCamera();
			}

			UIUtils.PlayTweenGroup(uiManager.pop_beginningRoundInfo, 7500, true, true, -1, false, -1, -1);
			uiManager.pop_beginningRoundInfo.SetActive(true);
			HiddenImageAudio.PlayInfoIn();
			// The player sees round numbers starting at 1. For example, gameMode 3 is shown as
			// round 4.
			uiManager.lbl_roundXXXbegin.text = LocalizationChartData.Format("32729", (gameMode+1).ToString());
			
			// Round 0 shows its item count, round 1 its count plus the name of the first hidden
			// object, round 2 a fixed text, and round 3 the time limit.
			switch (gameMode) {
				case 0:
					uiManager.lbl_roundBeginDescription.text = LocalizationChartData.Format("32726", data.Round1ItemsToFind[levelManager.currentLevelIndex].ToString());
					break;
				case 1:
					uiManager.lbl_roundBeginDescription.text = LocalizationChartData.Format("32723", data.Round2ItemsToFind[levelManager.currentLevelIndex].ToString(), levelManager.HiddenHISOs[0].displayName);
					break;
				case 2:
					uiManager.lbl_roundBeginDescription.text = LocalizationChartData.GetString("32728");
					break;
				case 3:
					uiManager.lbl_roundBeginDescription.text = LocalizationChartData.Format("32727", timeForFinalRound.ToString());
					break;
			}
			
			yield return new WaitForSeconds(3);
			UIUtils.PlayTweenGroup(uiManager.pop_beginningRoundInfo, 7501, true, true, -1, false, -1, -1);
			HiddenImageAudio.PlayInfoOut();
			StartCoroutine(show321go());

			yield return new WaitForSeconds(0.5f);
			uiManager.tex_theIcon.gameObject.SetActive(true);
			uiManager.tex_theIcon.mainTexture = levelManager.levelTemplates[levelManager.currentLevelIndex].levelSelectIcon;
			UIUtils.PlayTweenGroup(uiManager.tex_theIcon.gameObject, 5555, true, true, -1, false, -1, -1);

			yield return new WaitForSeconds(.6f);
			uiManager.pop_beginningRoundInfo.SetActive(false);
		}
		
		IEnumerator show321go () 
		{
			// The foreground fades about four seconds after this popup appears (1 + 2 + 1 s), and
			// then the first objective is shown.
			uiManager.pop_321Go.SetActive(true);
			yield return new WaitForSeconds(1);
			HiddenImageAudio.Play321Tick();
			yield return new WaitForSeconds(2);
			UIUtils.PlayTweenGroup(uiManager.tex_theIcon.gameObject, 5556, true, true, -1, false, -1, -1);

			yield return new WaitForSeconds(1);
			levelManager.FadeOutForeground(1);
			_firstTimeInLevel = true;
			StartCoroutine(ShowNextObjective());
			

			yield return new WaitForSeconds(1f);
			uiManager.pop_321Go.SetActive(false);
		}
		
		IEnumerator ShowNextObjective()
		{
            // Cancels any click in progress and hides the objective bar while the "find next" card
            // shows a large copy of HiddenHISOs[0].
            inputHandler.endClickAll();
            uiManager.obj_IngameUI_Objective.SetActive(false);
			yield return new WaitForSeconds(0.75f);	
			
			// The count appears only in rounds 1 and 2, where several items of one kind must be
			// found.
			uiManager.lbl_findXNext.text = LocalizationChartData.Format("33067", (gameMode == 1 || gameMode == 2) ? _numObjectsInList.ToString() : string.Empty);
			var old_hhiso =  uiManager.obj_findNextImage.GetComponentInChildren<HiddenImageSelectableObject>();
			
			// The copy from the previous card is destroyed through its parent, which removes the
			// empty holder object as well.
			if (old_hhiso)
				Destroy(old_hhiso.transform.parent.gameObject);
				
			GameObject center = new GameObject();
			HiddenImageSelectableObject hhiso = Instantiate(levelManager.HiddenHISOs[0]);
			
			// DestroyImmediate removes the collider from the display copy within this frame, not
			// at the end of the frame.
			DestroyImmediate(hhiso.GetComponent<MeshCollider>());
			hhiso.gameObject.layer = uiManager.obj_findNextImage.layer;
			hhiso.transform.localScale = new Vector3(hhiso.largeScale, hhiso.largeScale, hhiso.largeScale);
			// Moves the model so that its visual centre sits on the holder's origin. The holder is
			// then parented, pushed to z -3000 and scaled by objectiveIconSize.
			hhiso.transform.position -= hhiso.GetComponent<Renderer>().bounds.center;
			hhiso.transform.parent = center.transform;
			center.transform.parent = uiManager.obj_findNextImage.transform;
			center.transform.localPosition = new Vector3(0, 0, -3000);
			center.transform.localScale = new Vector3(objectiveIconSize, objectiveIconSize, objectiveIconSize);
			
			uiManager.pop_findXNext.SetActive(true);
			UIUtils.PlayTweenGroup(uiManager.pop_findXNext, 7520, true, true, -1, false, -1, -1);
			
			yield return new WaitForSeconds(1.25f);
			// The round may have ended during the wait. In that case the objective bar stays
			// hidden and the game is not restarted.
			if (gameState != EgameState.levelOver && gameState != EgameState.roundOver)
			{
				uiManager.obj_IngameUI_Objective.SetActive(true);
				if (_firstTimeInLevel)
				{
					setGameRunning();
					_firstTimeInLevel = false;
				}
				else
				{
					UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_Objective, 3006, true, true, -1, false, -1, -1);
					SetUpTextList();
				}
			}
			yield return new WaitForSeconds(0.8f);	
			
			uiManager.pop_findXNext.SetActive(false);
		}

		void setGameRunning () {
			
			// gameState is set last, so Update starts handling hits only after the in-game UI and
			// the objective are in place.
			UIUtils.PlayTweenGroup(uiManager.obj_IngameUI, 3006, true, true, -1, false, -1, -1);
			UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_Gems, 3002, true, true, -1, false, -1, -1);
			uiManager.obj_IngameUI.SetActive(true);
			uiManager.lbl_gems.text = "0";
			
			if (gameMode != 3)
			{
				uiManager.obj_IngameUI_Timer.SetActive(false);
			}
			else
			{
				UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_Timer, 3004, true, true, -1, false, -1, -1);
				uiManager.obj_IngameUI_Timer.SetActive(true);
                // In the timed round, the star-progress display is cleared for a fresh run.
                uiManager.obj_InGameUI_StarProgressNEW_Star01_100.SetActive(false);
                uiManager.obj_InGameUI_StarProgressNew_Star02_100.SetActive(false);
                uiManager.obj_InGameUI_StarProgressNew_Star03_100.SetActive(false);
                _lastInGamePartialStarIndex = 0;
                if (_lastInGamePartialStar)
                {
                    _lastInGamePartialStar.SetActive(false);
                }
				// The label starts at the full time, but the stopwatch starts only 1.5 s later, in
				// startTimer.
				_gameSeconds = timeForFinalRound;
				_levelTimer.Reset();
				StartCoroutine(startTimer());
			}
			SetUpTextList();
			gameState = EgameState.gameRunning;
		}
		
		IEnumerator crashSteps()
		{
			yield return new WaitForSeconds(3);
			
			for (int i = 0, l = levelManager._allHISOs.Length; i < l; i++)
			{
				HiddenImageSelectableObject aObj = Instantiate(levelManager._allHISOs[i]);
				GameObject center = new GameObject(aObj.name);
				
				aObj.transform.localScale = new Vector3(aObj.smallScale, aObj.smallScale, aObj.smallScale);
				aObj.transform.position -= aObj.GetComponent<Renderer>().bounds.center;
				aObj.transform.parent = center.transform;
				center.transform.RotateAround(center.transform.position, Vector3.forward, UnityEngine.Random.Range(0f, 360f));
				
				levelManager.HiddenHISOs[0] = levelManager._allHISOs[i];
				StartCoroutine(ShowNextObjective());
				yield return new WaitForSeconds(.5f);
				aObj.Disappear(hiddenObjectDissapearTime, hiddenObjectDisappearCurve);
				yield return new WaitForSeconds(.5f);
				if (i == l - 1)
					i = 0;
			}
		}

		IEnumerator startTimer () {
			yield return new WaitForSeconds(1.5f);
			_levelTimer.Start();
		}
		
		#endregion //Level Flow

		#region Popup Flow
		
		private void OnGiftPopupClosed(AJPWWindow window)
		{
			// Removing the listener makes the handler run once for each popup it was added to.
			window.OnCloseEvent.RemoveListener(OnGiftPopupClosed);
			_giftPopupOpen = false;
		}
		
		private IEnumerator WaitForGiftPopup(int inLevelRewardIndex, int inGemsEarned, int inHintGems)
		{
			//Give the UI some time to update/tick before bringing present up.
			yield return new WaitForSeconds(0.5f);
			// The prize is marked as claimed before the popup is looked for. The loop then polls
			// each frame for up to about 5 s of frame time.
			MiniGameUserData.HiddenImage.SetPrizeLevelCompleted(inLevelRewardIndex);
			float timer = 0f;
			UI_Popup_Gift giftPopup = null;
			while (giftPopup == null && timer <= 5f)
			{
				timer += Time.deltaTime;
				giftPopup = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
				if (giftPopup)
				{
					_giftPopupOpen = true;
					giftPopup.OnCloseEvent.AddListener(OnGiftPopupClosed);
				}
				else
				{
					yield return null;
				}
			}

			//Wait until the popup is closed.
			if (giftPopup != null)
			{
				// If the popup never appears within that time, the results are shown without
				// waiting.
				yield return new WaitWhile(() => _giftPopupOpen);
			}
			
			StartCoroutine(ShowRoundResultsPopupDelayed(0.5f, inGemsEarned, inHintGems));
		}

		IEnumerator ShowRoundResultsPopupDelayed(float inDelay, int inGemsEarned, int inHintGems)
		{
			yield return new WaitForSeconds(inDelay);
			UIUtils.PlayTweenGroup(uiManager.pop_finalRoundComplete, 7100, true, true, -1, false, -1, -1);
			uiManager.pop_finalRoundComplete.SetActive(true);

			uiManager.lbl_finalRoundResults.text = LocalizationChartData.Format("32732", (gameMode+1).ToString());
			uiManager.lbl_xxxItemsFoundFinalRound.text = _numObjectsFound == 1 ? LocalizationChartData.Format("32775", _numObjectsFound.ToString()) : LocalizationChartData.Format("32733", _numObjectsFound.ToString());
			uiManager.lbl_xHintsLeftFinalRound.text = LocalizationChartData.GetString("32774");

			tickIt(_tickLevelGems, _gameGems.ToString(), uiManager.lbl_xxxItemsFoundGemsFinalRound.text);
			tickIt(_tickLevelHintsGems, inHintGems.ToString(), uiManager.lbl_xHintsLeftGemsFinalRound.text);

			// Advances and saves the round progress, for example from 3 to 4; the next SetUpLevel
			// turns 4 back into 0.
			gameMode = ++levelManager.levelsProgress[levelManager.currentLevelIndex];

			lastStarsEarned = levelManager.levelsStarsEarned[levelManager.currentLevelIndex];
			starsEarned = 0;
			uiManager.obj_star1FinalRound.SetActive(false);
			uiManager.obj_star2FinalRound.SetActive(false);
			uiManager.obj_star3FinalRound.SetActive(false);
			// Stars 2 and 3 need at least Round4ItemsFor2Star and Round4ItemsFor3Star finds.
			// starsEarned keeps a value only when the previous best does not exceed it; otherwise
			// it stays 0, and Mathf.Max below keeps the old best.
			if (_numObjectsFound >= 0)
			{
				UIUtils.PlayTweenGroup(uiManager.obj_star1FinalRound, 9100, true, true, -1, false, -1, -1);
				uiManager.obj_star1FinalRound.SetActive(true);
				HiddenImageAudio.PlayStar1(1);
				if (_numObjectsFound >= data.Round4ItemsFor2Star[levelManager.currentLevelIndex])
				{
					UIUtils.PlayTweenGroup(uiManager.obj_star2FinalRound, 9200, true, true, -1, false, -1, -1);
					uiManager.obj_star2FinalRound.SetActive(true);
					HiddenImageAudio.PlayStar2(1.5f);
					if (_numObjectsFound >= data.Round4ItemsFor3Star[levelManager.currentLevelIndex])
					{
						UIUtils.PlayTweenGroup(uiManager.obj_star3FinalRound, 9300, true, true, -1, false, -1, -1);
						uiManager.obj_star3FinalRound.SetActive(true);
						HiddenImageAudio.PlayStar3(2f);
						if (lastStarsEarned <= 3)
						{
							starsEarned = 3;
						}
					}
					else if (lastStarsEarned <= 2)
					{
						starsEarned = 2;
					}
				}
				else if (lastStarsEarned <= 1)
				{
					starsEarned = 1;
				}
			}
			int starGems = 0;
			// Pays gemStarPayouts for each star above the previous best. Example: previous best 1
			// and new 3 pays gemStarPayouts[1] + gemStarPayouts[2].
			if (starsEarned > lastStarsEarned)
			{
				for (int c = 1; c <= data.gemStarPayouts.Length; c++)
				{
					if (c > lastStarsEarned && c <= starsEarned)
					{
						starGems += data.gemStarPayouts[c-1];
					}
				}
			}
			if (starGems != 0)
			{
				uiManager.obj_starBonusFinalRound.SetActive(true);
				uiManager.lbl_starGemsEarnedFinalRound.gameObject.SetActive(true);
				tickIt(_tickLevelTime, starGems.ToString(), uiManager.lbl_starGemsEarnedFinalRound.text);
			}
			else
			{
				uiManager.lbl_starGemsEarnedFinalRound.gameObject.SetActive(false);
				uiManager.obj_starBonusFinalRound.SetActive(false);
			}
			
			inGemsEarned += starGems;
			tickIt(_tickLevelTotalGems, inGemsEarned.ToString(), uiManager.lbl_totalGemsEarnedFinalRound.text);
			// The saved star count never goes down.
			levelManager.levelsStarsEarned[levelManager.currentLevelIndex] = Mathf.Max(starsEarned, lastStarsEarned);

			GiveGems(inGemsEarned);
			SendAchievementUpdate(_numObjectsFound, true);
			_gameTotalGemsEarned += inGemsEarned;
			levelManager.SetUserVarLevelValues();
			
		}
		
		void calculateResults()
		{
			if (!_tickRoundGems)
			{
				_tickRoundGems = uiManager.lbl_xxxItemsFoundGems.GetComponent<UI_Tick>();
				_tickRoundHintsGems = uiManager.lbl_xHintsLeftGems.GetComponent<UI_Tick>();
				_tickRoundTotalGems = uiManager.lbl_totalGemsEarned.GetComponent<UI_Tick>();
				
				_tickLevelGems = uiManager.lbl_xxxItemsFoundGemsFinalRound.GetComponent<UI_Tick>();
				_tickLevelHintsGems = uiManager.lbl_xHintsLeftGemsFinalRound.GetComponent<UI_Tick>();
				_tickLevelTime = uiManager.lbl_starGemsEarnedFinalRound.GetComponent<UI_Tick>();
				_tickLevelTotalGems = uiManager.lbl_totalGemsEarnedFinalRound.GetComponent<UI_Tick>();
			}
			
			// Example: 3 hints allowed and 1 used gives 2 × hintLeftBonus. The clamp at zero
			// covers hints taken after they run out.
			int left = Mathf.Max(0, hintsAllowed - _hintsUsed);
			int hintGems = left * data.hintLeftBonus;
			int totalGems = (hintGems + _gameGems);
			
			// Only the timed round ends the level. Rounds 0 to 2 show the round popup and move
			// progress on by one.
			if (gameMode == 3f)
			{
				gameState = EgameState.levelOver;
				int prizeIndex = -1;
				if (useRewards)
				{
					for (int p = 0; p < data.prizeLevels.Length; p++)
					{			
						// prizeLevels holds 1-based level numbers. A prize also requires the
						// 3-star find count and must not have been claimed yet; if several entries
						// match, the last one wins.
						if (levelManager.currentLevelIndex+1 == data.prizeLevels[p] && _numObjectsFound >= data.Round4ItemsFor3Star[levelManager.currentLevelIndex] && !MiniGameUserData.HiddenImage.GetPrizeLevelCompleted(p))
						{
							prizeIndex = p;
						}
					}
				}
				if (prizeIndex >= 0)
				{
					StartCoroutine(WaitForGiftPopup(prizeIndex, totalGems, hintGems));
				}
				else 
				{
					StartCoroutine (ShowRoundResultsPopupDelayed(1.0f, totalGems, hintGems));
				}
			}
			else
			{
				gameState = EgameState.roundOver;

				UIUtils.PlayTweenGroup(uiManager.pop_roundComplete, 7000, true, true, -1, false, -1, -1);
				uiManager.pop_roundComplete.SetActive(true);
				
				uiManager.lbl_roundxxxResults.text = LocalizationChartData.Format("32732", (gameMode+1).ToString());
				uiManager.lbl_xxxItemsFound.text = _numObjectsFound == 1 ? LocalizationChartData.Format("32775", _numObjectsFound.ToString()) : LocalizationChartData.Format("32733", _numObjectsFound.ToString());
				uiManager.lbl_xHintsLeft.text = LocalizationChartData.GetString("32774");
				
				tickIt(_tickRoundGems, _gameGems.ToString(), uiManager.lbl_xxxItemsFoundGems.text);
				tickIt(_tickRoundHintsGems, hintGems.ToString(), uiManager.lbl_xHintsLeftGems.text);
				tickIt(_tickRoundTotalGems, totalGems.ToString(), uiManager.lbl_XXXTotalGemsEarned.text);
				
				// The round's gems are paid and saved at once, before the player starts the next
				// round.
				gameMode = ++levelManager.levelsProgress[levelManager.currentLevelIndex];
				GiveGems(totalGems);
				SendAchievementUpdate(_numObjectsFound, true);
				_gameTotalGemsEarned += totalGems;
				levelManager.SetUserVarLevelValues();
			}
		}
		
		void tickIt(UI_Tick inTick, string inText, string inLblText)
		{
			 inLblText = "00";
			// Disabling the counter, resetting it and enabling it again restarts its count-up
			// toward the parsed value. The text must parse as a float.
			inTick.enabled = false;
			inTick.m_max = System.Single.Parse(inText);
			inTick.Reset();
			inTick.enabled = true;
		}
		
		void hi_gameOver()
		{
			// Coroutines are stopped before calculateResults, because calculateResults starts its
			// own coroutines, which this call would otherwise stop as well.
			StopAllCoroutines();
			calculateResults();
			uiManager.obj_IngameUI.SetActive(false);
			uiManager.pop_findXNext.SetActive(false);
			setbad(false, Vector3.zero);
		}
		
		#endregion //Popup Flow

		#region Level Management
		
		/// <summary>
		/// Stops any running hint and destroys the level object, then reloads gameMode from the
		/// saved progress of the current level.
		/// </summary>
		public void CleanupLevel()
		{
			_hintMask.StopHint();
			Destroy(_level);
			gameMode = levelManager.levelsProgress[levelManager.currentLevelIndex];
		}
		
		public void Exit()
		{
			MiniGameAudioBase.StopMusic();
			UnPause();
			ExitGame();
		}

		#endregion //Level Management

		#region General
		
		void SetUpTextList()
		{
			// In rounds 1 and 2 the label reads as count, dash, name; in the other rounds it shows
			// only the name. A small-scale copy of the target replaces the previous one.
			uiManager.lbl_objective.text = ((gameMode == 1 || gameMode == 2) ? (_numObjectsInList + " - ") : string.Empty) + levelManager.HiddenHISOs[0].displayName;
			var old_hhiso =  uiManager.obj_objectiveImage.GetComponentInChildren<HiddenImageSelectableObject>();
			
			if (old_hhiso)
				Destroy(old_hhiso.transform.parent.gameObject);
				
			GameObject center = new GameObject();
			HiddenImageSelectableObject hhiso = Instantiate(levelManager.HiddenHISOs[0]);
			
			DestroyImmediate(hhiso.GetComponent<MeshCollider>());
			hhiso.gameObject.layer = uiManager.obj_objectiveImage.layer;
			hhiso.transform.localScale = new Vector3(hhiso.smallScale, hhiso.smallScale, hhiso.smallScale);
			hhiso.transform.position -= hhiso.GetComponent<Renderer>().bounds.center;
			hhiso.transform.parent = center.transform;
			center.transform.parent = uiManager.obj_objectiveImage.transform;
			center.transform.localPosition = new Vector3(0, 0, -3000);
			center.transform.localScale = new Vector3(objectiveIconSize, objectiveIconSize, objectiveIconSize);
			
			if (_nextHint)
				nextHint();
		}
		
		/// <summary>
		/// Places the wrong-click label over the clicked object. The world point goes to the game
		/// camera's viewport, then to the UI camera's screen space, and is then scaled into UIRoot
		/// units with a centred origin.
		/// </summary>
		public void setbad (bool inOn, Vector3 inPos, string inName = "") 
		{
			if (inOn) 
			{
				_badClickTime = .5f;
				uiManager.lbl_WrongClick.text = inName;
				Vector3 screenPos = UICamera.ViewportToScreenPoint(gameCamera.WorldToViewportPoint(inPos));
				// Example: manualHeight 720 on a 2560×1440 screen gives a mod of 0.5. A screen x
				// of 1280 becomes 640 − 16/9 × 360 = 0, the centre.
				float mod = (float)uiRoot.manualHeight / (float)Screen.height;
				screenPos.x = screenPos.x*mod-UICamera.aspect*uiRoot.manualHeight*0.5f;
				screenPos.y = screenPos.y*mod-uiRoot.manualHeight*0.5f;
				uiManager.obj_WrongClick.gameObject.SetActive(true);
				uiManager.obj_WrongClick.transform.localPosition = screenPos;
			}
			else 
				uiManager.obj_WrongClick.gameObject.SetActive(false);
		}
		
		#endregion //General
		
		#region Update

		void Update()
		{
			if (gameState != EgameState.gameRunning || levelManager.HiddenHISOs.Count == 0)
			{
				return;
			}
			if (gameMode == 3)
			{
				// Example: 60 − round(12.6) = 47 seconds shown. When the value reaches zero the
				// round ends.
				_displayGameSeconds = _gameSeconds - Mathf.Round(_levelTimer.ElapsedMilliseconds / 1000f);
				uiManager.lbl_timer.text = _displayGameSeconds.ToString();
				if (_displayGameSeconds <= 0)
				{
					hi_gameOver();
					return;
				}
			}
			// During the penalty, a pending HitObject waits and is handled only on the frame after
			// the countdown ends.
			if (_badClickTime > 0)
            {
                _badClickTime -= Time.deltaTime;
                if (_badClickTime <= 0)
                {
                    setbad(false, Vector3.zero);
                }
                return;
            }

			if (_hitObject)
			{
                // The match is by displayName, so any object named like the current target counts
                // as found.
                if (levelManager.HiddenHISOs[0].displayName == _hitObject.displayName)
				{	
					_hitObject.Disappear(hiddenObjectDissapearTime, hiddenObjectDisappearCurve);		
					// A hinted find pays the hinted-object amount, stops the mask and turns the
					// hint button back on for the next objective.
					if (_hitObject.inHintMode)
					{
						_gameGems += data.gemsAwardedPerHintedObjectFound;
						_hitObject.inHintMode = false;
						_hintMask.StopHint();
						_nextHint = true;
					}
					else
					{
						_gameGems += data.gemsAwardedPerObjectFound;
					}
					
					UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_GemPulseContainer, 3008, true, true, -1, false, -1, -1);
					
					uiManager.lbl_gems.text = _gameGems.ToString();
					HiddenImageAudio.PlayCorrectItem();
					_numObjectsFound++;
					// In the timed round the first find lights star 1. Each later find below a
					// threshold adds the truncated starPecentage value to the index and shows that
					// 1-based partial star, and reaching a threshold shows the full star and
					// resets the index.
					if (gameMode == 3)
					{
                        if (_lastInGamePartialStar)
                        {
                            _lastInGamePartialStar.SetActive(false);
                        }
						if (_numObjectsFound == 1)
						{
							uiManager.obj_InGameUI_StarProgressNEW_Star01_100.SetActive(true);
                            UIUtils.PlayTweenGroup(uiManager.obj_InGameUI_StarProgressNEW_Star01_100, 8040, true, true, -1, false, -1, -1);
                            HiddenImageAudio.PlayStar1(0);
                        }
                        else if (_numObjectsFound < data.Round4ItemsFor2Star[levelManager.currentLevelIndex])
						{
							_lastInGamePartialStarIndex += (int)_currentLevel.starPecentage2;
							_lastInGamePartialStar = uiManager.obj_InGameUI_StarProgressNew_Stars02[_lastInGamePartialStarIndex - 1];
							_lastInGamePartialStar.SetActive(true);
                        }
                        else if (_numObjectsFound == data.Round4ItemsFor2Star[levelManager.currentLevelIndex])
						{
                            _lastInGamePartialStarIndex = 0;
							uiManager.obj_InGameUI_StarProgressNew_Star02_100.SetActive(true);
                            UIUtils.PlayTweenGroup(uiManager.obj_InGameUI_StarProgressNew_Star02_100, 8050, true, true, -1, false, -1, -1);
                            HiddenImageAudio.PlayStar2(0);
						}
						else if (_numObjectsFound < data.Round4ItemsFor3Star[levelManager.currentLevelIndex])
						{
							_lastInGamePartialStarIndex += (int)_currentLevel.starPecentage3;
							_lastInGamePartialStar = uiManager.obj_InGameUI_StarProgressNew_Stars03[_lastInGamePartialStarIndex - 1];
							_lastInGamePartialStar.SetActive(true);
                        }
                        else if (_numObjectsFound == data.Round4ItemsFor3Star[levelManager.currentLevelIndex])
						{
                            _lastInGamePartialStarIndex = 0;
							uiManager.obj_InGameUI_StarProgressNew_Star03_100.SetActive(true);
                            UIUtils.PlayTweenGroup(uiManager.obj_InGameUI_StarProgressNew_Star03_100, 8060, true, true, -1, false, -1, -1);
                            HiddenImageAudio.PlayStar3(0);
                        }
                    }
					
					// If the list is empty, the round ends. If the batch counter runs out, a new
					// objective card is shown. Rounds 1 and 2 otherwise only refresh the label,
					// and the other rounds show a card after each find.
					levelManager.HiddenHISOs.Remove(_hitObject);	
					if (levelManager.HiddenHISOs.Count == 0)
					{
						hi_gameOver();
					}
					else if (--_numObjectsInList <= 0)
					{
						// The refill uses the round 2 count in round 1, and the round 3 count otherwise.
						_numObjectsInList = gameMode == 1 ? data.Round2ItemsToFind[levelManager.currentLevelIndex] : data.Round3ItemsToFind[levelManager.currentLevelIndex];
						StartCoroutine(ShowNextObjective());
					}
					else if (gameMode == 1 || gameMode == 2)
					{
						SetUpTextList();
						UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_Objective, 4441, true, true, -1, false, -1, -1);
					}
					else
					{
						StartCoroutine(ShowNextObjective());
					}
				}
				else
				{
					// A wrong object starts the penalty and shows its name at its parent's
					// position.
					_badClickTime = 1;
					setbad(true, _hitObject.transform.parent.position, _hitObject.displayName);
					HiddenImageAudio.PlayWrongItem();
				}
				// Cleared so that each hit is handled only once.
				_hitObject = null;
			}
		}
		#endregion //Update
		
		#region Button Callbacks
		
		public void BtnClicked_Close()
		{
			ExitGame();
		}

		public void PlayNextRound()
		{
			// nextLevel waits exactly _fadeOutTime, so the level is swapped while the screen is
			// fully black; SetUpLevel's fadeIn then reveals the new round.
			StartCoroutine(fadeOut());
			StartCoroutine (nextLevel());
		}
		
		IEnumerator nextLevel()
		{
			yield return new WaitForSeconds(_fadeOutTime);
			
			CleanupLevel();
			SetUpLevel();
		}
		
		void nextHint()
		{
			_nextHint = false;
			// With no hints left, the button still comes back after 15 s, without a count. Hints
			// taken past the limit still work, but the bonus is clamped at zero.
			int numHintsLeft = hintsAllowed - _hintsUsed;
			if (numHintsLeft > 0)
			{
				uiManager.obj_IngameUI_HintButton.SetActive(true);
				uiManager.lbl_hintsLeftNumber.text = numHintsLeft == 1 ? LocalizationChartData.Format("32772", numHintsLeft.ToString()) : LocalizationChartData.Format("32771", numHintsLeft.ToString());
				UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_HintButton, 3000, true, true, -1, false, -1, -1);
			}
			else
			{
				StartCoroutine(NextHelper());
			}
		}
		
		IEnumerator NextHelper()
		{
			yield return new WaitForSeconds(15);
			// Skipped if the round ended during the wait.
			if (gameState == EgameState.gameRunning)
			{
				uiManager.obj_IngameUI_HintButton.SetActive(true);
				uiManager.lbl_hintsLeftNumber.text = LocalizationChartData.Format("32772", string.Empty);
				UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_HintButton, 3000, true, true, -1, false, -1, -1);
			}
		}

		IEnumerator resetHintClicked () {
			hintClicked = true;
			yield return new WaitForSeconds(1.0f);
			hintClicked = false;
		}

		public void BtnClicked_ShowHint()
		{
			if (hintClicked)
			{
				return;
			}
			// Starts the one-second lockout before anything else, so a second press in the same
			// second returns early.
			StartCoroutine(resetHintClicked());
			inputHandler.endClickAll();
			_hintsUsed++;
			HiddenImageAudio.PlayHintButton();
			UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_HintButton, 3001, true, true, -1, false, -1, -1);
			
			HiddenImageSelectableObject  hintObject = levelManager.HiddenHISOs[0];
			// Marks the current target as hinted so that finding it pays the hinted amount. The
			// mask is centred on the target's parent transform.
			hintObject.inHintMode = true;
			_hintMask.StartHint(hintObject.transform.parent);
		}

		#endregion //Button Callbacks
		
		public void toggleTimer(bool inPause = false)
		{
			// Only the timed round uses the stopwatch; in other rounds, pause and resume do
			// nothing here.
			if (gameMode != 3)
				return;
			if (inPause)
				_levelTimer.Stop();
			else
				_levelTimer.Start();
		}

		#region General Misc
		
		IEnumerator fadeIn()
		{
			uiManager.blackScreen.gameObject.SetActive(true);
			// Alpha falls from 1 to 0 over _fadeInTime seconds, and then the black screen is
			// hidden.
			for (float fadeOutCounter = 1f; fadeOutCounter > 0; fadeOutCounter -= (Time.deltaTime/_fadeInTime))
			{
				uiManager.blackScreen.alpha = fadeOutCounter;
				yield return null;
			}
			uiManager.blackScreen.gameObject.SetActive(false);
		}

		IEnumerator fadeOut()
		{
			uiManager.blackScreen.gameObject.SetActive(true);
			uiManager.blackScreen.alpha = 0;
			// Alpha rises from 0 to 1 over _fadeOutTime. The screen stays black until the next
			// fadeIn.
			for (float fadeOutCounter = 0; fadeOutCounter < 1f; fadeOutCounter += (Time.deltaTime/_fadeOutTime))
			{
				uiManager.blackScreen.alpha = fadeOutCounter;
				yield return null;
			}
		}
		
		
		public void HideGameplay( bool inHide )
		{
			// Hiding gameplay turns the foreground cover on. Showing gameplay fades the cover out
			// over 0.25 s.
			if (inHide) {
				levelManager.foreground.TurnOn(1f);
			}
			else {
	            StartCoroutine(levelManager.foreground.startFadeOut(.25f));
	        }
		}

		#endregion //General Misc
	}
}
