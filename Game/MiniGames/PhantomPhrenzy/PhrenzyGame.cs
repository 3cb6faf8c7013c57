/*
 * Runs the phantom-fighting mini-game: it holds tuning data, drives level transitions and the end
 * of a run, and sends recognized gestures to the enemy manager and player. A run starts when
 * OnDifficultySelected launches the MoveToLevel coroutine. That coroutine turns gesture input off,
 * plays the story and cutscene UI, puts the player on the level's camera node, then calls
 * enemyManager.StartLevel and turns input back on. OnAttackComplete, OnPlayerHit, OnPlayerDeath
 * and OnLevelComplete report results back; OnLevelComplete either chains MoveToLevel again or runs
 * EndGame. EndGame pays gems, shows the story popup, records rewards and calls RestartGame(false),
 * keeping the lost level in _replayLevelIndex so Replay resumes there. Unlock and reward flags
 * combine in-memory fields with progress saved in MiniGameUserData.
 */
using System.Collections;
using DG.Tweening;
using GestureRecognizer;
using UnityEngine;

namespace MiniGames.PhantomPhrenzy
{
    /// <summary>
    /// Groups one speed value for each of the four difficulties; PhrenzyData holds an array of
    /// these.
    /// </summary>
    [System.Serializable]
    public class LevelSpeedOverrides
    {
        public float easySpeed;
        public float mediumSpeed;
        public float hardSpeed;
        public float expertSpeed;
    }
    
    /// <summary>
    /// Tuning values layered on MiniGameData; this class reaches them through the inherited data
    /// field.
    /// </summary>
    [System.Serializable]
    public class PhrenzyData : MiniGameData
    {
        public float playerHitCooldown = 5f;
        /// <summary>
        /// Health is set back to this at StartGame, RestartGame and every MoveToLevel, so damage
        /// never carries from one level into the next.
        /// </summary>
        public int startHealth = 3;
        public int basePhantomHitScore;
        public int baseBossHitScore;
        public float comboCooldown;
        public float showTutorialDistance = 7f;
        public float minimumSwipeDistance = 30f;
        
        [Header("Level Speed Overrides")] 
        public float globalSpeedAdjustment = 1.0f;
        public LevelSpeedOverrides[] levelSpeedOverrides;
        
        public int[] scorePerGem_Group10Thousand;
    }

    /// <summary>
    /// The generic base is given this game type and its data type, which is where the data field
    /// used below comes from.
    /// </summary>
    public class PhrenzyGame : MiniGameBase<PhrenzyGame, PhrenzyData>
    {
        /// <summary>
        /// Its GameObject's active state is the gesture input switch (see SetGestureInputEnabled),
        /// and MoveToLevel sets its strokeCameraDepth for each level.
        /// </summary>
        public GestureManager gestureManager;
        public ContinuousGestureManager continuousGestureManager;
        public EnemyManager enemyManager;
        public Camera gameCam;
        public PhrenzyUI uiManager;
        public PhrenzyLevelData levelData;
        public ScoreManager scoreManager;
        public Canvas gestureIconCanvas;
        public PhrenzyShadowManager shadowManager;
        public PhrenzyPlayer player;
        
        [Header("Editor Cheats")]
        [HideInInspector] [MGConsoleField] 
        public bool godMode;
        [HideInInspector] 
        public bool testLevel;
        /// <summary>
        /// In this class only SetStartLevel writes this and testLevel.
        /// </summary>
        [HideInInspector] 
        public int skipToTestLevel;

        /// <summary>
        /// Cached in StartGame and driven by triggers in MoveToLevel.
        /// </summary>
        private Animator _playerAnimator;
        private Difficulty _selectedDifficulty;
        /// <summary>
        /// Counts kills between level changes; MoveToLevel and EndGame send it to
        /// SendAchievementUpdate and then zero it.
        /// </summary>
        private int _killsThisRound;
        /// <summary>
        /// Running gem total for the run, shown in story popups and cleared by RestartGame.
        /// </summary>
        private int _gemsEarned;
        /// <summary>
        /// Session unlock flags; the public properties OR them with saved progress.
        /// </summary>
        private bool _difficultyMedium;
        private bool _difficultyHard;
        private bool _difficultyExpert;
        /// <summary>
        /// Set by the Show*Tutorial methods and cleared when a hit with the matching gesture lands.
        /// </summary>
        private bool _isShowingHorizontalTutorial;
        private bool _isShowingVerticalTutorial;
        private bool _rewardEasy;
        private bool _rewardMedium;
        private bool _rewardHard;
        private bool _rewardExpert;
        
        /// <summary>
        /// -1 means no replay target. After a loss EndGame stores the failed level here, and the
        /// next OnDifficultySelected starts there and resets it.
        /// </summary>
        private int _replayLevelIndex = -1;

        public int GemsEarned => _gemsEarned;

        /// <summary>
        /// Reads true if either the session flag is set or saved progress reaches 1. Setting true
        /// also saves level 1. Setting false clears only the session flag, so a saved unlock still
        /// reads true.
        /// </summary>
        public bool DifficultyMediumUnlocked
        {
            get => _difficultyMedium || MiniGameUserData.PhantomPhrenzy.GetHighestLevelUnLocked() >= 1;
            set
            {
                _difficultyMedium = value;
                if (_difficultyMedium)
                {
                    MiniGameUserData.PhantomPhrenzy.SetHighestLevelUnLocked(1);
                }
            }
        }
        
        /// <summary>
        /// Same pattern as DifficultyMediumUnlocked, saving and testing level 2.
        /// </summary>
        public bool DifficultyHardUnlocked
        {
            get => _difficultyHard || MiniGameUserData.PhantomPhrenzy.GetHighestLevelUnLocked() >= 2;
            set
            {
                _difficultyHard = value;
                if (_difficultyHard)
                {
                    MiniGameUserData.PhantomPhrenzy.SetHighestLevelUnLocked(2);
                }
            }
        }
        
        /// <summary>
        /// Same pattern, saving and testing level 3; the getter is true once saved progress is 3 or
        /// more.
        /// </summary>
        public bool DifficultyExpertUnlocked
        {
            get => _difficultyExpert || MiniGameUserData.PhantomPhrenzy.GetHighestLevelUnLocked() >= 3;
            set
            {
                _difficultyExpert = value;
                if (_difficultyExpert)
                {
                    MiniGameUserData.PhantomPhrenzy.SetHighestLevelUnLocked(3);
                }
            }
        }
        
        public  Difficulty SelectedDifficulty => _selectedDifficulty;

        /// <summary>
        /// True while either gesture tutorial overlay is up.
        /// </summary>
        public bool IsShowingTutorial => _isShowingHorizontalTutorial || _isShowingVerticalTutorial;

        /// <summary>
        /// Set true only for Easy level 0 after the how-to-play screen. It is cleared by
        /// ShowHorizontalTutorial, by a successful horizontal hit and at the start of each
        /// MoveToLevel.
        /// </summary>
        public bool DoHorizontalTutorial { get; set; }
        
        public bool DoVerticalTutorial { get; set; }
        
        /// <summary>
        /// Same pattern as the unlock flags, using prize slot 0; Medium, Hard and Expert use slots
        /// 1 to 3. EndGame sets the slot for the chosen difficulty on a win.
        /// </summary>
        public bool RewardEasy
        {
            get => _rewardEasy || MiniGameUserData.PhantomPhrenzy.GetPrizeLevelCompleted(0);
            set
            {
                _rewardEasy = value;
                if (_rewardEasy)
                {
                    MiniGameUserData.PhantomPhrenzy.SetPrizeLevelCompleted(0);
                }
            }
        }

        public bool RewardMedium
        {
            get => _rewardMedium || MiniGameUserData.PhantomPhrenzy.GetPrizeLevelCompleted(1);
            set
            {
                _rewardMedium = value;
                if (_rewardMedium)
                {
                    MiniGameUserData.PhantomPhrenzy.SetPrizeLevelCompleted(1);
                }
            }
        }

        public bool RewardHard
        {
            get => _rewardHard || MiniGameUserData.PhantomPhrenzy.GetPrizeLevelCompleted(2);
            set
            {
                _rewardHard = value;
                if (_rewardHard)
                {
                    MiniGameUserData.PhantomPhrenzy.SetPrizeLevelCompleted(2);
                }
            }
        }

        public bool RewardExpert
        {
            get => _rewardExpert || MiniGameUserData.PhantomPhrenzy.GetPrizeLevelCompleted(3);
            set
            {
                _rewardExpert = value;
                if (_rewardExpert)
                {
                    MiniGameUserData.PhantomPhrenzy.SetPrizeLevelCompleted(3);
                }
            }
        }

        /// <summary>
        /// Runs the base start first, then clears the session unlock flags, blocks gestures until a
        /// level starts and drops any replay target.
        /// </summary>
        public override void MStart()
        {
            base.MStart();
            
            _difficultyMedium = false;
            _difficultyHard = false;

            SetGestureInputEnabled(false);

            _replayLevelIndex = -1;
        }

        /// <summary>
        /// Prepares the player (pet and starting health), refreshes shadows and opens the title
        /// screen with the current unlock state; no level starts until a difficulty is picked.
        /// </summary>
        protected override void StartGame()
        {
            base.StartGame();
            
            _playerAnimator = player.GetComponent<Animator>();
            
            if (player)
            {
                player.CreatePet();
                player.Health = data.startHealth;
            }

            if (shadowManager)
            {
                shadowManager.UpdateShadowSettings();
            }

            if (uiManager)
            {
                uiManager.ShowTitleScreen(DifficultyMediumUnlocked, DifficultyHardUnlocked, DifficultyExpertUnlocked);
                
                uiManager.SetFullHealth();
            }
        }

        /// <summary>
        /// Resets enemies, score, gems, player and tutorials. With true it also shows the title
        /// screen and clears the replay target. EndGame passes false so that _replayLevelIndex
        /// survives for Replay. That reset sits inside the uiManager check, so without a UI it is
        /// skipped.
        /// </summary>
        public void RestartGame(bool restartAndShowTitleScreen = true)
        {
            enemyManager.Restart();
            scoreManager.ResetScore();
            
            _gemsEarned = 0;
            player.Restart();
            player.Health = data.startHealth;
            HideTutorials();

            if (uiManager)
            {
                uiManager.HideResults();

                if (restartAndShowTitleScreen)
                {
                    uiManager.CinematicBarsOut(false);
                    uiManager.ShowTitleScreen(DifficultyMediumUnlocked, DifficultyHardUnlocked, DifficultyExpertUnlocked);
                    _replayLevelIndex = -1;
                }
            }
        }

        /// <summary>
        /// Restarts at the same difficulty once the story book is closed; OnDifficultySelected then
        /// picks up any stored replay level.
        /// </summary>
        public override void Replay()
        {
            StartCoroutine(WaitForStoryCloseThenRestart());
        }

        private IEnumerator WaitForStoryCloseThenRestart()
        {
            yield return new WaitWhile(() => uiManager.IsStoryBookOpen);
            OnDifficultySelected(_selectedDifficulty);
        }

        /// <summary>
        /// Starts at enemyManager.StartAtLevel unless a replay level is stored. For example, a loss
        /// on level 3 stores 3, so the run restarts at 3 and the index goes back to -1, so it is
        /// used once.
        /// </summary>
        public void OnDifficultySelected(Difficulty inDifficulty)
        {
            _selectedDifficulty = inDifficulty;
            
            uiManager.SetFullHealth();

            int levelToStartWith = enemyManager.StartAtLevel;
            if (_replayLevelIndex >= 0)
            {
                levelToStartWith = _replayLevelIndex;
                _replayLevelIndex = -1;
            }
            
            StartCoroutine(MoveToLevel(levelToStartWith));
        }
        
        /// <summary>
        /// Both overloads turn their recognizer's result into a GestureTypes value and go through
        /// one shared handler, so discrete and continuous input behave the same.
        /// </summary>
        public void OnGestureRecognized(Gesture inGesture, Result inResult)
        {
            var type = gestureManager.GetTypeFromResult(inResult);
            HandleGestureRecoginized(type);
        }

        public void OnGestureRecognized(ContinuousGestureRecognizer.Result inResult)
        {
            var type = continuousGestureManager.GetTypeFromResult(inResult);
            HandleGestureRecoginized(type);
        }

        /// <summary>
        /// The success stinger plays for every recognized gesture, before the enemy manager has
        /// decided whether anything was hit.
        /// </summary>
        private void HandleGestureRecoginized(GestureTypes inGestureType)
        {
            PhrenzyAudio.PlayGestureSuccessStinger();
            enemyManager.OnGestureAttack(inGestureType);
            player.OnGestureComlpeted(inGestureType);
        }

        /// <summary>
        /// inNextLevel is the index to move to. If it is in range, the stinger is for the level
        /// just finished (inNextLevel - 1). Past the end, the run is won: the next difficulty is
        /// unlocked (Expert unlocks nothing) and EndGame gets the last index. With 5 levels,
        /// inNextLevel 5 gives EndGame(SUCCESS, 4).
        /// </summary>
        public void OnLevelComplete(int inNextLevel)
        {
            if (inNextLevel < levelData.levels.Count)
            {
                PhrenzyAudio.PlayLvlsuccessStinger(inNextLevel- 1);

                StartCoroutine(MoveToLevel(inNextLevel));
            }
            else
            {
                PhrenzyAudio.PlaySuccessStinger();

                if (_selectedDifficulty == Difficulty.Easy)
                {
                    DifficultyMediumUnlocked = true;
                }
                else if (_selectedDifficulty == Difficulty.Medium)
                {
                    DifficultyHardUnlocked = true;
                }
                else if (_selectedDifficulty == Difficulty.Hard)
                {
                    DifficultyExpertUnlocked = true;
                }

                StartCoroutine(EndGame(EWinCondition.SUCCESS, inNextLevel - 1));
            }
        }
        
        /// <summary>
        /// Any phantom or boss hit counts as success. A successful Horizontal or Vertical gesture
        /// marks that tutorial as learned and hides it. Phantom and boss hits are scored separately
        /// and kills are added up. With no hits the score manager records a failure. The score
        /// display is refreshed in both cases.
        /// </summary>
        public void OnAttackComplete(int inHits, int inKills, int inBossHits, GestureTypes inAttackGesture)
        {
            if (inHits > 0 || inBossHits > 0)
            {
                if (inAttackGesture == GestureTypes.Horizontal)
                {
                    DoHorizontalTutorial = false;
                    if (_isShowingHorizontalTutorial)
                    {
                        uiManager.HideHorizontalGestureTutorial();
                        _isShowingHorizontalTutorial = false;
                    }
                }
                else if (inAttackGesture == GestureTypes.Vertical)
                {
                    DoVerticalTutorial = false;
                    if (_isShowingVerticalTutorial)
                    {
                        uiManager.HideVerticalGestureTutorial();
                        _isShowingVerticalTutorial = false;
                    }
                }
                
                if (player)
                {
                    player.OnAttackSuccess();
                }

                if (scoreManager)
                {
                    if (inHits > 0)
                    {
                        scoreManager.OnHitPhantoms(inHits);
                    }
                    if (inBossHits > 0)
                    {
                        scoreManager.OnHitBoss(inBossHits);
                    }
                }
                
                _killsThisRound += inKills;
            }
            else if (scoreManager)
            {
                scoreManager.OnHitFailure();
            }
            
            if (uiManager)
            {
                uiManager.UpdateScore(scoreManager.TotalScore);
            }
        }
        
        /// <summary>
        /// Shows player.Health as it stands at call time, flashes the hit scrim, shakes the game
        /// camera, then lets the enemy manager react.
        /// </summary>
        public void OnPlayerHit()
        {
            uiManager.SetHealth(player.Health);
            uiManager.ShowHitScrim();
            
            ObjectShaker.Shake(gameCam.gameObject, 1.33f, 0.03f, new Vector3(0.03f, 0.03f, 0.015f), AnimationCurve.EaseInOut(0, 1, 1, 0));
            
            enemyManager.OnPlayerHit();
        }

        /// <summary>
        /// Input is cut at once so no gesture lands during the death sequence. The current enemy
        /// level goes to EndGame, which stores it as the replay level.
        /// </summary>
        public void OnPlayerDeath()
        {
            PhrenzyAudio.PlayStingerDeath();
            SetGestureInputEnabled(false);
            StartCoroutine(EndGame(EWinCondition.FAILURE, enemyManager.CurrentLevel));
        }
        
        /// <summary>
        /// Order: input off, gems paid for the level in play, kills sent, HUD hidden, bars in. On a
        /// win the finished level's boss outro plays if the boss implements ILevelCutScenes. After
        /// one second the story popup opens: level + 1 for a win, -1 for a loss.
        /// </summary>
        private IEnumerator EndGame(EWinCondition inCondition, int inLevelGameEnded)
        {
            SetGestureInputEnabled(false);
            UpdateEndLevelGems();
            SendAchievementUpdate(_killsThisRound, true);
            _killsThisRound = 0;
            
            uiManager.HideHUD();
            uiManager.CinematicBarsIn(false);
            
            if (inCondition == EWinCondition.SUCCESS)
            {
                // On success inLevelGameEnded is the last level's index, as passed by
                // OnLevelComplete.
                var wonLevel = levelData.levels[inLevelGameEnded];
                var outro = wonLevel.levelBoss;
                if (outro != null && outro is ILevelCutScenes)
                {
                    var levelOutro = outro as ILevelCutScenes;
                    yield return StartCoroutine(levelOutro.LevelOutCutScene());
                }
            }
            
            yield return new WaitForSeconds(1);

            if (inCondition == EWinCondition.SUCCESS)
            {
                _replayLevelIndex = -1;
                uiManager.ShowStoryPopup(inLevelGameEnded + 1, scoreManager.TotalScore, _gemsEarned);
            }
            else if(inCondition == EWinCondition.FAILURE)
            {
                _replayLevelIndex = inLevelGameEnded;
                uiManager.ShowStoryPopup(-1, scoreManager.TotalScore, _gemsEarned);
            }
            
            // Rewards are saved and the game is reset only once the story book is open, so the
            // reset happens behind the popup; Replay then waits for it to close.
            yield return new WaitUntil(() => uiManager.IsStoryBookOpen);

            if (inCondition == EWinCondition.SUCCESS)
            {
                if (_selectedDifficulty == Difficulty.Easy)
                {
                    RewardEasy = true;
                }
                else if (_selectedDifficulty == Difficulty.Medium)
                {
                    RewardMedium = true;
                }
                else if (_selectedDifficulty == Difficulty.Hard)
                {
                    RewardHard = true;
                }
                else if (_selectedDifficulty == Difficulty.Expert)
                {
                    RewardExpert = true;
                }
            }
            
            RestartGame(false);
        }

        /// <summary>
        /// Gems come from the current level's score, which is then reset so a later call cannot pay
        /// it again. The amount is granted through GiveGems and added to the run total. Called at
        /// each level transition and at EndGame.
        /// </summary>
        private void UpdateEndLevelGems()
        {
            var gemsToGive = scoreManager.ComputeGemsForCurrentLevel();
            scoreManager.ResetCurrentLevelScore();
            GiveGems(gemsToGive);
            _gemsEarned += gemsToGive;
        }

        /// <summary>
        /// Runs the full transition into level inLevel: audio stopped, input off and HUD hidden
        /// first, gameplay started and input on last, so no gesture reaches enemies mid-transition.
        /// </summary>
        private IEnumerator MoveToLevel(int inLevel)
        {
            PhrenzyAudio.StopAll();

            SetGestureInputEnabled(false);
            
            // Used first as the exit animation when leaving a level and later as the entry
            // animation for ordinary levels.
            var triggerStr = "Out_Idle0";
            
            uiManager.HideHUD();

            DoHorizontalTutorial = false;
            DoVerticalTutorial = false;

            // Leaving a played level (inLevel above 0 and a current level set): pay that level's
            // gems, send kills, bring bars in and play the exit animation. Otherwise this is the
            // first level of a run.
            if (inLevel > 0 && enemyManager.CurrentLevel >= 0)
            {
                UpdateEndLevelGems();
                SendAchievementUpdate(_killsThisRound, true);
                _killsThisRound = 0;
                uiManager.CinematicBarsIn(false);

                yield return new WaitForSeconds(0.5f);
                if (_playerAnimator)
                {
                    _playerAnimator.SetTrigger(triggerStr);
                }
                yield return new WaitForSeconds(1f);
            }
            else
            {
                // Only an Easy run starting at level 0 shows how-to-play. Waiting for it to open
                // before waiting for it to close matters, because WaitWhile alone would pass at
                // once if the screen had not opened yet.
                if (_selectedDifficulty == Difficulty.Easy && inLevel == 0)
                {
                    uiManager.ShowHowToPlay();
                    yield return new WaitUntil(() => uiManager.IsHowToPlayOpen);
                    yield return new WaitWhile(() => uiManager.IsHowToPlayOpen);
                    
                    DoHorizontalTutorial = true;
                    DoVerticalTutorial = true;
                }
                
                uiManager.CinematicBarsIn(false);
            }
            

            // inLevel must be a valid index into levelData.levels.
            var nextLevel = levelData.levels[inLevel];
            
            // While the story book covers the screen, the animator is reset to this level and the
            // player is moved onto the level's camera node, so the jump is not visible.
            uiManager.ShowStoryPopup(inLevel, scoreManager.TotalScore, _gemsEarned);
            
            uiManager.FadeOutToBlack();
            
            
            yield return new WaitUntil(() => uiManager.IsStoryBookOpen);
            
            _playerAnimator.SetInteger("CurrentLevel", inLevel);
            _playerAnimator.SetTrigger("Restart");
            
            yield return new WaitForEndOfFrame();
            
            // Zero local position places the player exactly on the level's camera node.
            player.transform.parent = nextLevel.cameraNode;
            player.transform.localPosition = Vector3.zero;
            player.Health = data.startHealth;
            uiManager.SetFullHealth();
            
            
            yield return new WaitWhile(() => uiManager.IsStoryBookOpen);
            
            uiManager.FadeInFromBlack();
            
            PhrenzyAudio.HandleLevelChange(inLevel);

            // Depth is 50 for most levels and 20 on the final one.
            gestureManager.strokeCameraDepth = 50;
            
            // The second-to-last level uses the throne room intro and the last uses the tower
            // intro; others keep Out_Idle0. With 6 levels, index 4 gets the throne room and index
            // 5 the tower.
            if (inLevel == levelData.levels.Count - 2)
            {
                triggerStr = "Out_ThroneRoom_Intro";
            }
            
            if (inLevel >= levelData.levels.Count - 1)
            {
                triggerStr = "Out_Tower_Intro";
                gestureManager.strokeCameraDepth = 20;
            }
            
            if (_playerAnimator)
            {
                _playerAnimator.SetTrigger(triggerStr);
            }

            // After a fixed 2.5 s the boss intro cutscene runs if the level's boss implements
            // ILevelCutScenes; the bars and HUD follow, then enemies start.
            yield return new WaitForSeconds(2.5f);
            
            var levelIntroCutscene = nextLevel.levelBoss;
            if (levelIntroCutscene != null && levelIntroCutscene is ILevelCutScenes)
            {
                var levelIntro = levelIntroCutscene as ILevelCutScenes;
                yield return StartCoroutine(levelIntro.LevelInCutScene());
            }

            uiManager.CinematicBarsOut(false);
            yield return new WaitForSeconds(0.5f);

            uiManager.ShowHUD();

            uiManager.UpdateScore(scoreManager.TotalScore);
            uiManager.UpdateLevelText(inLevel + 1);

            enemyManager.StartLevel(inLevel, _selectedDifficulty);
            SetGestureInputEnabled(true);
        }

        /// <summary>
        /// Reads the same switch that SetGestureInputEnabled writes.
        /// </summary>
        private bool GetGestureInputEnabled()
        {
            return gestureManager.gameObject.activeSelf;
        }

        /// <summary>
        /// Input is blocked by deactivating the gesture manager's whole GameObject; this is used
        /// during transitions, pauses and the end of a run.
        /// </summary>
        private void SetGestureInputEnabled(bool inEnable)
        {
            gestureManager.gameObject.SetActive(inEnable);
        }

        public void ShowHorizontalTutorial()
        {
            _isShowingHorizontalTutorial = true;
            uiManager.ShowHorizontalGestureTutorial();
            DoHorizontalTutorial = false;
        }
        
        public void ShowVerticalTutorial()
        {
            _isShowingVerticalTutorial = true;
            uiManager.ShowVerticalGestureTutorial();
            DoVerticalTutorial = false;
        }
        
        private void HideTutorials()
        {
            uiManager.HideHorizontalGestureTutorial();
            uiManager.HideVerticalGestureTutorial();
        }

        /// <summary>
        /// Pauses audio, blocks gestures and stops any camera shake started by OnPlayerHit.
        /// </summary>
        public override void OnGamePaused()
        {
            base.OnGamePaused();

            PhrenzyAudio.OnGamePaused();
            SetGestureInputEnabled(false);
            ObjectShaker.StopShake(gameCam.gameObject);
        }

        /// <summary>
        /// Resumes audio and always turns gesture input back on.
        /// </summary>
        public override void OnGameUnPaused()
        {
            base.OnGameUnPaused();

            PhrenzyAudio.OnGameUnPaused();
            SetGestureInputEnabled(true);
        }
        
        /// <summary>
        /// The game stays paused while the quit dialog is open; "btn_yes" exits, and any other
        /// result unpauses.
        /// </summary>
        protected override void OnGlobalQuitConfirmationOpened()
        {
            Pause();
        }

        protected override void OnGlobalQuitConfirmationClosed(string s)
        {
            if (s == "btn_yes")
            {
                ExitGame();
            }
            else
            {
                UnPause();
            }
        }

        /// <summary>
        /// Console command: sends each of the nine gesture types through the normal handler in
        /// turn, each playing the stinger and reaching enemies and player.
        /// </summary>
        [MGConsoleCommand("attack")]
        private void DoAllGestures()
        {
            HandleGestureRecoginized(GestureTypes.Vertical);
            HandleGestureRecoginized(GestureTypes.Horizontal);
            HandleGestureRecoginized(GestureTypes.ArrowDown);
            HandleGestureRecoginized(GestureTypes.ArrowLeft);
            HandleGestureRecoginized(GestureTypes.ArrowRight);
            HandleGestureRecoginized(GestureTypes.ArrowUp);
            HandleGestureRecoginized(GestureTypes.Cirlce);
            HandleGestureRecoginized(GestureTypes.Heart);
            HandleGestureRecoginized(GestureTypes.Infinity);
        }
        
        /// <summary>
        /// Takes a one-based level number. testLevel is on only for 1 to levels.Count. Example: 3
        /// stores 2 and returns "testLevel on, starting on level 3"; 0 stores -1 and returns
        /// "testLevel off".
        /// </summary>
        [MGConsoleCommand("SetStartLevel")]
        private string SetStartLevel(int inStartLevel)
        {
            // subtract 1 b/c the start level doesn't start on the first enemy, it starts on the 0th which has no enemies.
            skipToTestLevel = inStartLevel - 1;

            if (inStartLevel > 0 && inStartLevel <= levelData.levels.Count)
            {
                testLevel = true;
            }
            else
            {
                testLevel = false;
            }

            string result = "testLevel";
            if (testLevel)
            {
                result += " on, starting on level " + (inStartLevel);
            }
            else
            {
                result += " off";
            }
            
            return result;
        }
        
        /// <summary>
        /// Console command: each setter saves its unlock level, ending at 3, and the title screen
        /// is redrawn with all three unlocked.
        /// </summary>
        [MGConsoleCommand("UnlockAll")]
        private string UnlockAllDifficulties()
        {
            DifficultyMediumUnlocked = true;
            DifficultyHardUnlocked = true;
            DifficultyExpertUnlocked = true;
            uiManager.ShowTitleScreen(DifficultyMediumUnlocked, DifficultyHardUnlocked, DifficultyExpertUnlocked);
            return "All difficulties unlocked!";
        }
    }
}
