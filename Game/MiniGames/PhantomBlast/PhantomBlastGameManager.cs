/*
 * Runs the level flow. SetupGame hides the player and shows the start screen. LoadLevel resets
 * state, loads the level and places the player and cameras. WaitForLevelStart calibrates input for
 * two seconds, shows how-to-play on level 0, and waits for StartLevel from a button or, on
 * standalone, an arrow key. While a level runs, MUpdate fails it when the ball drops below the
 * level's failBelowHeight. OnLevelFinished turns time, stars and gems into a reward, and
 * OnLevelFailed pays out only the collected gems. _levelStarted and the stopwatch are shared state
 * that pausing respects.
 */
using System.Collections;
using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MiniGames.PhantomBlast {
    public class PhantomBlastGameManager : MiniGameBase<PhantomBlastGameManager, PhantomBlastData> {

        [Space(8)] public PhantomBlastInput inputManager;
        public PhantomBlastLevelManager levelManager;
        public GameObject player;
        public PlayerBall playerBall;
        public PhantomBlastCameraRig playerCameraRig;
        public TempPlayer tempPlayer;
        public SkyBackdropSwitcher skyBackdropSwitcher;
        public PhantomBlastUIManager uiManager;

        [Header("Debugging Values")] 
        [SerializeField] private int _currentLevel;
        private bool _savedAutoRotateRight = false;
        private bool _savedAutoRotateLeft = false;
        private bool _levelStarted = false;
        /// <summary>
        /// Created fresh by each LoadLevel and null before the first load, hence the null checks in
        /// MUpdate and the pause handlers.
        /// </summary>
        private Stopwatch _levelStopwatch;
        private int _collectedGems;

        public int totalLevels {
            get {
                if (levelManager) {
                    return levelManager.levelList.Length;
                }

                return 0;
            }
        }
        
        [Header("Temp UI")]
        public UILabel levelNameText;
        public UILabel speedText;
        
        public override void MAwake() {
            base.MAwake();
            // Input stays inactive until WaitForLevelStart switches it on.
            if( inputManager ) {
                inputManager.gameObject.SetActive(false);
            }
        }

        public override void MStart() {
            base.MStart();
            MiniGameUserData.PhantomBlast.InitUserVars();
        }

        protected override void StartGame() {
            base.StartGame();
            SetupGame();
        }

        private void SetupGame() {
            if (player) {
                player.SetActive(false);
            }
            
            SharedUtils.DisableAutoRotate( ScreenOrientation.Unknown, null);
            PhantomBlastAudio.RestartPBMusic();

            if (uiManager)
            {
                uiManager.ShowStartScreen();
            }
        }

        public override void ExitGame() {
            base.ExitGame();
        }

        public override void MUpdate() {
            base.MUpdate();

            if (_levelStarted) {
                if (levelManager != null && levelManager.currentLevel != null && playerBall) {
                    // OnLevelFailed clears _levelStarted, so a fall triggers failure only once.
                    if( playerBall.transform.position.y <= levelManager.currentLevel.failBelowHeight ) {
                        OnLevelFailed();
                    }
                }

                if (playerBall != null) {
                    var speed = playerBall.Speed;
                    if (speedText) {
                        speedText.text = Mathf.RoundToInt(speed).ToString() + "m/s";
                    }
                }
            }

            // Runs even when no level is active, so a stopped stopwatch keeps showing its frozen
            // time.
            if (_levelStopwatch != null) {
                uiManager.SetTime((int)_levelStopwatch.ElapsedMilliseconds);
            }
        }

        public void LoadLevel(int inLevel) {
            // Stopping coroutines cancels a pending start wait or failure sequence from the
            // previous load, so they can't act on the new level.
            StopAllCoroutines();
            _levelStarted = false;
            inputManager.enabled = false;
            
            uiManager.SetTime(0);
            
            // The new stopwatch reads zero and doesn't start until StartLevel.
            this._levelStopwatch = new Stopwatch();
            uiManager.HideLevelSelectScreen();
            uiManager.ShowHUD();
            uiManager.HideLevelStartButton();
            
            if( this.levelManager == null ) {
                return;
            }

            this._collectedGems = 0;
            this._currentLevel = inLevel;
            levelManager.LoadLevel(this._currentLevel);

            if (player) {
                player.transform.position = levelManager.levelStart.position;
                player.transform.rotation = levelManager.levelStart.rotation;
                player.SetActive(true);

            }

            if (playerBall) {
                // Resets the ball's local position and rotation relative to its parent after the
                // player is placed.
                playerBall.transform.localPosition = Vector3.zero;
                playerBall.transform.localRotation = Quaternion.identity;
                
                playerBall.SetEnvironmentFX(levelManager.currentLevel.backdropForLevel);
            }

            if (tempPlayer) {
                tempPlayer.ResetCameraPosition();
            }

            if( playerCameraRig ) {
                playerCameraRig.ResetCamera();
            }
            
            if( levelNameText ) {
                levelNameText.text = levelManager.currentLevel.gameObject.name;
            }

            if (uiManager) {
                uiManager.ShowObjective(levelManager.currentLevelBestTime, levelManager.GetLevelTwoStarTime(inLevel), levelManager.GetLevelThreeStarTime(inLevel));
            }

            StartCoroutine(WaitForLevelStart());
        }

        private IEnumerator WaitForLevelStart() {
            if( inputManager ) {
                inputManager.gameObject.SetActive(true);
            }

            this.tempPlayer.UseLevelStartFollowSpeed = true;
            
            PhantomBlastAudio.RestartPBMusic();
            yield return new WaitForEndOfFrame();
            
            
            if (playerBall) {
                playerBall.SetKinematic(true);
            }
            
            Calibrate();

            // Recalibrates every frame for two seconds so the neutral input direction settles
            // before play.
            float timer = 2f;
            while (timer > 0f) {
                yield return null;
                Calibrate();
                timer -= Time.deltaTime;
            }

            // Only the first level shows the how-to-play screen and pauses. The loop below waits
            // until it is dismissed.
            if (this._currentLevel == 0) {
                this.uiManager.ShowHowToPlay(this.inputManager.controlType);
                if( this.IsPaused() == false ) {
                    this.Pause();
                }
            }

            while( this.uiManager.HowToPlayIsVisible ) {
                yield return null;
            }

            this.uiManager.ShowLevelStartButton();

            
            // Keeps calibrating until StartLevel sets _levelStarted. On standalone builds any
            // arrow key also starts the level.
            while (!_levelStarted) {
                Calibrate();
                yield return null;

                if (CorePlatformUtils.IsStandalone) {
                    if( KeyBoardArrowPressed() ){
                        StartLevel();
                    }
                }
            }
        }

        private bool KeyBoardArrowPressed() {
            return Input.GetKey(KeyCode.UpArrow) ||
                   Input.GetKey(KeyCode.DownArrow) ||
                   Input.GetKey(KeyCode.RightArrow) ||
                   Input.GetKey(KeyCode.LeftArrow);
        }
        
        public void Calibrate() {
            inputManager.SetCalibrateDirection();
        }

        [UsedImplicitly]
        public void StartLevel( ) {
            // The stopwatch starts here, and the ball is released only after a final calibration.
            _levelStarted = true;
            
            
            inputManager.enabled = true;
            _levelStopwatch.Start();
            uiManager.HideLevelStartButton();

            Calibrate();
            
            if (playerBall) {
                playerBall.SetKinematic(false);
            }

            tempPlayer.UseLevelStartFollowSpeed = false;
        }

        public void OnLevelFinished() {
            // Ignores a second finish, or a finish after a failure, because both clear
            // _levelStarted.
            if (!_levelStarted) {
                return;
            }
            
            _levelStarted = false;
            inputManager.enabled = false;
            _levelStopwatch.Stop();
            
            var levelTime = (int) _levelStopwatch.ElapsedMilliseconds;
            var levelBestTime = levelManager.currentLevelBestTime;
            
            int stars = levelManager.CaclulateStarsEarned(_currentLevel, levelTime);
            // Old stars are read before SetBestLevelValues overwrites them; the star bonus needs
            // them.
            var oldStars = levelManager.currentLevelStarsEarned;

            levelManager.SetBestLevelValues(_currentLevel, levelTime, stars);
            
            PhantomBlastAudio.StopPBMusic();
            MiniGameAudioBase.PlayResultsSucceed();
            if (inputManager) {
                inputManager.gameObject.SetActive(false);
            }
            if (playerBall) {
                playerBall.SetKinematic(true);
            }

            // Indexes by stars - 1, so stars is expected to be between 1 and the array length.
            var gemMod = data.gemStarMultipliers[stars - 1];
            var gemStarBonus = 0;
            if (stars > oldStars) {
                // Example: oldStars 1, stars 3 and payouts [5,10,20] give 10+20 = 30. With
                // multipliers [1,2,3] and 4 gems, 4*3+30 = 42 gems are given.
                for (int i = 1; i <= data.gemStarPayouts.Length; i++) {
                    if (i > oldStars && i <= stars ) {
                        gemStarBonus += data.gemStarPayouts[i - 1];
                    }
                }
            }
            
            var gemsToGive = ( _collectedGems * gemMod) + gemStarBonus;
            
            GiveGems(gemsToGive);
            // The results screen offers a next-level option only when this isn't the last level.
            var isLastLevel = _currentLevel >= levelManager.leveCount - 1;
            uiManager.ShowSuccessResults((int)_levelStopwatch.ElapsedMilliseconds, levelBestTime,  gemsToGive, _currentLevel, !isLastLevel );
        }

        public void OnLevelFailed() {
            // MUpdate calls this only while a level is started, which is why _levelStarted isn't
            // checked here.
            _levelStopwatch.Stop();
            if (inputManager) {
                inputManager.gameObject.SetActive(false);
            }

            inputManager.enabled = false;
            _levelStarted = false;
            
            StartCoroutine( LevelFailedSequence());
        }

        private IEnumerator LevelFailedSequence() {
            PhantomBlastAudio.PlayPlayerDeath();
            
            // The one-second wait lets the death sound play before the results appear.
            yield return new WaitForSeconds(1f);
            
            PhantomBlastAudio.StopPBMusic();
            MiniGameAudioBase.PlayResultsFail();

            // On failure the raw collected gems are given, with no star multiplier or bonus.
            GiveGems(_collectedGems);
            uiManager.ShowFailureResults();

            if (playerBall) {
                playerBall.SetKinematic(true);
            }

            _levelStarted = false;
        }

        public void OnGemCollected() {
            _collectedGems += data.gemPickupValue;
        }

        public void GoToNextLevel() {
            // Wraps to the first level after the last. For example, with 5 levels, index 4 goes to
            // 0.
            LoadLevel((_currentLevel+1) % totalLevels);
        }

        public void ReloadLevel() {
            LoadLevel(_currentLevel);
        }

        public int GetBestTime(int inLevel) {
            if (levelManager) {
                return levelManager.GetBestTime(inLevel);
            }

            return 0;
        }

        public int GetEarnedStarCount(int inLevel) {
            if (levelManager) {
                return levelManager.GetEarnedStarCount(inLevel);
            }

            return 0;
        }

        // Temp UI Buttons
        public void BtnClicked_NextLevel() {
            LoadLevel((_currentLevel+1) % totalLevels);
        }

        public void BtnClicked_PrevLevel() {
            // Adding totalLevels keeps the result non-negative. For example, index 0 with 5 levels
            // gives (−1+5)%5 = 4.
            LoadLevel((_currentLevel-1 + totalLevels) % totalLevels);
        }
        
        public override void OnGamePaused() {
            base.OnGamePaused();
            if (_levelStopwatch != null) {
                _levelStopwatch.Stop();
            }
        }

        public override void OnGameUnPaused() {
            base.OnGameUnPaused();
            // Unpausing resumes timing only for a level in progress, not on the start or results
            // screens.
            if (_levelStarted && _levelStopwatch != null) {
                _levelStopwatch.Start();
            }
        }

        public void HideCurrentLevel() {
            if (levelManager != null && levelManager.currentLevel != null) {
                levelManager.currentLevel.gameObject.SetActive(false);
            }

            if (playerBall) {
                playerBall.SetKinematic(true);
            }
        }
    }
}
