/*
 * Drives a runner session from setup to results. StartGame and Replay both run the SetupGame
 * coroutine, which clears per-run state, records the player's start position, creates the avatar
 * once, starts intro audio and finally sets _canRun. BeginRun then starts the mover, the follower
 * and input. All distances and scores are measured along x from that recorded start. On death,
 * EndRun settles score and gems and waits for FactUIOpen to be set false before showing results.
 * Tutorial pauses halt the player, follower and mover together and resume them together.
 */
using System.Collections;
using UnityEngine;


namespace MiniGames.PhantomRunner
{
    /// <summary>
    /// Serializable session data with no fields of its own; it is the data type argument to
    /// MiniGameBase.
    /// </summary>
    [System.Serializable]
    public class PhantomRunData : MiniGameData
    {
        public PhantomRunData()
        {
        }
    }

    /// <summary>
    /// Other components reach this manager through MiniGameBase&lt;PhantomRunGameManager,
    /// PhantomRunData&gt;.instance, which the follower and input read in their Start.
    /// </summary>
    public class PhantomRunGameManager : MiniGameBase<PhantomRunGameManager, PhantomRunData>
    {
        //
        // public fields
        //

        public PhantomRunGameMover gameMover;
        /// <summary>
        /// The camera is set to follow gameMover rather than the avatar, and its Camera aspect
        /// feeds CalculateDistancePerHit.
        /// </summary>
        public PhantomRunCamera    gameCamera;
        public PhantomRunInput     input;
        public PhantomRunPlayer    player;
        public PhantomRunUIManager uiManager;
        public GameObjectPoolManager poolManager;
        public HighScoreSignPost    highScoreSignPost;
        /// <summary>
        /// SetupGame, BeginRun and EndRun skip the follower when it is unassigned; the tutorial
        /// methods and CalculateDistancePerHit use it without a check.
        /// </summary>
        public PhantomRunFollower   phantomFollower;
        [Space(16)]
        public MoodChanger          moodChanger;
        public float                moodChangeTime = 1.0f;
        [Space(16)]
        public int startHealth = 3;

        /// <summary>
        /// The generator supplies tutorial templates, checkpoint rewards and target speeds by
        /// distance, and follows the mover once a run begins.
        /// </summary>
        [Header("Must assign in new scene")]
        public PhantomRunLevelGenerator levelGenerator;

        //
        // Private Fields
        //
        private GameObject   _playerObj                = null;
        private bool         _previousMoverState       = false;
        /// <summary>
        /// _canRun becomes true only at the end of SetupGame and _running becomes true in BeginRun;
        /// since only SetupGame clears _running, BeginRun stays blocked after a death until Replay.
        /// </summary>
        private bool         _running                  = false;
        private bool         _canRun                   = false;
        private Vector3      _playerStartPos           = new Vector3(0,0,0);
        /// <summary>
        /// Set in MStart and cleared by the first SetupGame, so the tutorial decision is made once
        /// per manager lifetime, not on every replay.
        /// </summary>
        private bool         _firstSession             = false;
        /// <summary>
        /// Set when a run starts with tutorial music, so the first checkpoint swaps to the main
        /// theme exactly once.
        /// </summary>
        private bool         _switchToMainMusicOnFirstCheckpoint = false;
        private bool         _doTutorial               = false;
        private bool         _tutorialPause            = false;    //Pauses the run while a tutorial is shown
        /// <summary>
        /// Best distance over this manager's lifetime, kept across replays and combined with the
        /// stored high score.
        /// </summary>
        private int          _sessionHighScore         = 0;
        private System.DateTime _startTime;
        private int          _earnedGems               = 0;        //been earned, not been given
        private int          _awardedGems              = 0;        //been earned, has been given
        private float        _maxSpeed = 0;

        public bool DoTutorial => _doTutorial;
        public bool tutorialPause => _tutorialPause;

        /// <summary>
        /// Total gems of the current run: batches already given plus the pending remainder.
        /// </summary>
        public int EarnedGems => _earnedGems + _awardedGems;

        public bool FactUIOpen { get; set; }

        public int highScore { get; set; }

        /// <summary>
        /// Null when no input component is assigned.
        /// </summary>
        public Transform TouchTransform => input? input.touchPoint.transform : null;

        //--------------------------------------//
        // Overridden Functions from MonoBehaviour
        //--------------------------------------//
        #region Monobehaviour overrides

        public override void MAwake()
        {
            base.MAwake();
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();
        }

        public override void MStart()
        {
            base.MStart();
            _firstSession = true;
            this.FactUIOpen = false;
        }

        protected override void StartGame()
        {
            base.StartGame();
            // Setup runs as a coroutine because avatar creation and the short delay span frames;
            // BeginRun is refused until it finishes.
            StartCoroutine(SetupGame());

        }

        public override void ExitGame()
        {
            // Avatar cleanup, clearing the generator target and removing pools all happen before
            // base.ExitGame.
            CleanupAvatar();
            levelGenerator.SetTarget(null);
            poolManager.RemoveAllPools();
            base.ExitGame();
        }

        public override void Replay()
        {
            base.Replay();
            // ClearTutorials also calls the follower's unpause, which restarts its loop audio; the
            // StopAllAudio call in SetupGame silences it later.
            ClearTutorials();
            // The player goes back to the recorded start before SetupGame re-reads its position,
            // so _playerStartPos keeps the same value across replays.
            player.gameObject.transform.position = _playerStartPos;
            player.health = startHealth;
            player.Reset();
            // Restart stops the mover and returns it to its own start position; the camera is then
            // snapped to it.
            gameMover.Restart();
            gameCamera.UpdatePosition();
            levelGenerator.Reset();
            ResetMood();
            StartCoroutine(SetupGame());
        }

        private IEnumerator SetupGame()
        {
            _running    = false;
            _canRun     = false;
            
            _earnedGems = 0;
            _awardedGems = 0;
            _tutorialPause = false;

            input.enabled = false;

            _playerStartPos = player.transform.position;

            if(phantomFollower)
            {
                // Puts the follower at its farthest offset at once, so it can glide in after
                // BeginRun.
                phantomFollower.SetPreRunPosition();
            }

            // Waits for avatar setup to finish before audio and the camera are switched on.
            yield return StartCoroutine(SetupAvatar());

            yield return new WaitForSeconds(0.25f);

            PhantomRunAudio.StopAllAudio();
            PhantomRunAudio.PlayIntroMusic();

            gameCamera.gameObject.SetActive(true);

            PhantomRunAudio.StartAmbience();

            //Tutorial data
            if(_firstSession)
            {
                _firstSession = false;

                // Tutorials run only when templates exist and the stored tutorial flag is not
                // completed; an empty or null tiles array means no tutorial even for a new user.
                bool hasTutorials = levelGenerator.tutorialTempates.tiles != null && levelGenerator.tutorialTempates.tiles.Length > 0;
                _doTutorial = (MiniGameUserData.PhantomRunner.IsTutorialCompleted() == false && hasTutorials);
            }

            levelGenerator.SetupCheckpointRewards();

            uiManager.ShowStartScreen();

            // Last step, so a tap during setup cannot start a run.
            _canRun = true;
        }

        private IEnumerator SetupAvatar()
        {
            Vector3 playerPos = Vector3.zero;
            Quaternion playerDir = Quaternion.LookRotation(Vector3.right);

            // The avatar is created only on the first setup; replays reuse _playerObj.
            if(_playerObj == null)
            {
                ActorInfo avInfo = null;
                avInfo = UserInfo.Me.User.CurrentAvInfo;

                // _playerObj is assigned only inside this callback, so if it never runs the avatar
                // setup below is skipped.
                yield return StartCoroutine(AvatarManager.CreateAvatarAndWait("22110", avInfo, playerPos, playerDir,
           (ActorBase avatarBase) =>
           {
               _playerObj = avatarBase.gameObject;
               if (uiManager != null)
               {
                   uiManager.SetHUDAvatarIcon(avatarBase.AvatarIcon);
               }
           }, false));
            }

            if(_playerObj)
            {
                player.SetupAvatar(_playerObj);

                if(gameCamera)
                {
                    // The camera tracks the mover, not the avatar.
                    gameCamera.SetTarget(gameMover.transform);
                }
            }


            player.OverrideFootStepDirtColor();
        }

        private void CleanupAvatar()
        {
            player.CleanUpAvatar();
        }

        public void BeginRun()
        {
            // Ignored while a run is active or before setup has finished.
            if(_running || !_canRun)
            {
                return;
            }

            if(levelGenerator)
            {
                levelGenerator.SetTarget(gameMover.gameObject);
            }

            PhantomRunAudio.PlayTapToPlay();

            if(gameMover)
            {
                // The first speed comes from the generator's speed for distance 0 and is applied
                // at once, with no ramp.
                float targetSpeed = levelGenerator.GetTargetSpeedForDistance(0.0f);
                gameMover.StartMoving(targetSpeed);
            }

            if(player)
            {
                player.health = startHealth;
                // Computed from the current camera, follower and mover positions, so it relies on
                // the mover being back at its start.
                player.distancePerHit = CalculateDistancePerHit();

                uiManager.ShowHUD();
                uiManager.HidePhantomFrame();
            }
   
            if(phantomFollower)
            {
                phantomFollower.SetRunPosition();
            }

            // The sign post appears only when the best score so far exceeds 25: a best of 25 hides
            // it, 26 shows it.
            highScore = Mathf.Max(MiniGameUserData.PhantomRunner.GetHighScore(), _sessionHighScore);

            if(highScore > 25)
            {
                highScoreSignPost.gameObject.SetActive(true);
                highScoreSignPost.PlacePost(highScore);
            }
            else
            {
                highScoreSignPost.gameObject.SetActive(false);
            }


            // Input comes on only now; SetupGame turned it off.
            input.enabled = true;

            _running = true;

            _startTime = DateUtils.Now;

            _maxSpeed = 0.0f;
            
            if (DoTutorial)
            {
                PhantomRunAudio.PlayTutorialMusic();
                _switchToMainMusicOnFirstCheckpoint = true;
            }
            else
            {
                PhantomRunAudio.PlayMainTheme();
            }
        }

        public override void MUpdate()
        {
            base.MUpdate();

            // Tracks the peak mover speed while the run is live and the player has health;
            // BeginRun resets it to zero.
            if (_running && player != null && player.health > 0 && _maxSpeed < gameMover.speed)
            {
               _maxSpeed = gameMover.speed;
            }
        }

        public float GetPlayerDistance()
        {
            return GetDistanceFromPositionX(player.transform.position.x);
        }

        /// <summary>
        /// Maps a distance back to world x without rounding: start x 2 and distance 10 give x 12.
        /// </summary>
        public float GetPositionXFromDistance(float inDistance)
        {
            return _playerStartPos.x + inDistance;
        }

        /// <summary>
        /// Returns distance as game units from the player start position.
        /// </summary>
        public float GetDistanceFromPositionX(float inPositionX)
        {
            // Both values are rounded up before subtracting, so the result is whole: start x 0.2
            // and position 10.5 give 11 - 1 = 10.
            return Mathf.Ceil(inPositionX) - Mathf.Ceil(_playerStartPos.x);
        }

        public void EarnGems(int inCount)
        {
            _earnedGems += inCount;

            // Gems are handed out in batches once the pending count reaches 250: 240 pending plus
            // 15 gives 255, all 255 are given and moved to _awardedGems, and pending returns to 0.
            // Any remainder below 250 is given in EndRun.
            if(_earnedGems >= 250)
            {
                _awardedGems += _earnedGems;
                GiveGems(_earnedGems);
                _earnedGems = 0;
            }

            PhantomRunAudio.PlayGemCounter();
        }

        public void OnPlayerDeath()
        {
            ClearTutorials();

            // Input and mover stop at once and the rest of the ending plays out over time in
            // EndRun; _running stays true.
            input.enabled = false;
            gameMover.StopMoving();

            StartCoroutine(EndRun());

        }

        private IEnumerator EndRun()
        {
            uiManager.HideCloseButton();


            if (phantomFollower)
            {
                phantomFollower.SetEndRunPosition();
            }

            PhantomRunAudio.StopTensionMusic();
            PhantomRunAudio.PlayEndGameStinger();
 
            // The caught effect plays half a second after the end stinger, and scoring follows 1.5
            // seconds after that.
            yield return new WaitForSeconds(0.5f);

            player.PlayCaughtFX();

            yield return new WaitForSeconds(1.5f);

            // The previous best is read before SetHighScore stores this run, so the results popup
            // compares against the old value.
            int prevHighScore = Mathf.Max(_sessionHighScore, MiniGameUserData.PhantomRunner.GetHighScore());
            int playerDistance = (int)GetPlayerDistance();
            _sessionHighScore = Mathf.Max(playerDistance, _sessionHighScore);

            // Gives only the pending remainder; batches from EarnGems were already given, and
            // EarnedGems below still counts both.
            GiveGems(_earnedGems);
            MiniGameUserData.PhantomRunner.SetHighScore(playerDistance);

            SendAchievementUpdate(playerDistance, true);

            GameOver(EWinCondition.NOT_AVAILABLE);

            MiniGamePopupUIManager.PopupResultSingleLevelFunFact();
            // FactUIOpen is public and set true here; the coroutine polls once per frame until
            // other code sets it false, and only then shows results.
            this.FactUIOpen = true;

            while (FactUIOpen)
            {
                yield return null;
            }

            uiManager.ShowResultsPopup(playerDistance, prevHighScore, EarnedGems);

        }

        public void TutorialPause(PhantomRunUIManager.UITutorialType inTutorial)
        {
            // Player, follower and mover are all halted; TutorialUnPause and ClearTutorials undo
            // the same three.
            _tutorialPause = true;
            player.OnTutorialPause();
            phantomFollower.OnTutorialPause();
            gameMover.PauseMoving();

            PhantomRunAudio.PlayTutorialPopup();

            uiManager.TutorialShow(inTutorial);
        }

        public void TutorialUnPause(PhantomRunUIManager.UITutorialType inTutorial)
        {

            // The success sound plays only when a pause was actually active.
            if(_tutorialPause)
            {
                PhantomRunAudio.PlayTutorialSuccess();
            }

            _tutorialPause = false;
            player.OnTutorialUnPause();
            phantomFollower.OnTutorialUnPause();
            gameMover.ResumeMoving();

            uiManager.TutorialHide(inTutorial);
        }

        public void ClearTutorials()
        {
            // Unlike TutorialUnPause, this resumes without a sound and hides every tutorial panel.
            _tutorialPause = false;
            player.OnTutorialUnPause();
            phantomFollower.OnTutorialUnPause();
            gameMover.ResumeMoving();
            uiManager.TutorialHideAll();
        }

        public void OnTutorialComplete()
        {
            // Storing completion keeps later setups from choosing the tutorial for this user.
            _doTutorial = false;

            MiniGameUserData.PhantomRunner.SetTutorialCompleted(true);
        }

        public int GetCheckpointReward()
        {
            float playerDistance = GetPlayerDistance();

            return levelGenerator.GetRewardForDistance(playerDistance);
        }

        public void OnCheckpointReached()
        {
            // Any checkpoint ends the tutorial for this manager's remaining runs without storing
            // completion.
            _doTutorial = false;

            float playerDistance  = GetPlayerDistance();
            // Setting targetSpeed rather than speed lets the mover ramp to the new speed at its
            // own acceleration.
            gameMover.targetSpeed = levelGenerator.GetTargetSpeedForDistance(playerDistance);

            PhantomRunAudio.PlayCheckpointCheer();

            if(_switchToMainMusicOnFirstCheckpoint)
            {
                PhantomRunAudio.PlayMainTheme();
                _switchToMainMusicOnFirstCheckpoint = false;
            }
        }

        public void ChangeMood(bool inChangeToBad)
        {
            if(moodChanger)
            {
                moodChanger.ChangeMood(moodChangeTime, inChangeToBad);
            }

            // The phantom frame and the mood music change only when uiManager is assigned.
            if(uiManager)
            {
                if(inChangeToBad)
                {
                    uiManager.ShowPhantomFrame();

                    PhantomRunAudio.PlayDangerStinger();
                    PhantomRunAudio.CrossFadeFromMainToTensionMusic();
                }
                else        
                {
                    uiManager.HidePhantomFrame();

                    PhantomRunAudio.CrossFadeFromTensionToMainMusic();
                }
            }
        }

        public void ResetMood()
        {
            if(moodChanger)
            {
                moodChanger.ResetMood();
            }
        }
        #endregion

        //--------------------------------------//
        // Private Functions
        //--------------------------------------//
        #region Private Functions

        //calculate the distance between the nearest to obstacle and the bad mood hit amount
        private float CalculateDistancePerHit()
        {
            // The buffer is 4 units at an aspect of 1.7777778 and scales with it; an aspect of
            // 1.3333 gives about 3.
            float buffer = 4.0f * (gameCamera.GetComponent<Camera>().aspect / 1.7777778f);

            // The follower's parent is its camera anchor, set in the follower's Start.
            float furthestPoint = phantomFollower.transform.parent.position.x + buffer;

            float playerPoint = gameMover.transform.position.x;

            float allowableDist = Mathf.Abs(playerPoint - furthestPoint);

            // Splits the gap between the mover and that point over startHealth - 1 hits: anchor x
            // 0, buffer 4, mover x 10 and health 3 give 6 / 2 = 3 units per hit.
            return allowableDist / (startHealth - 1);
        }

        #endregion

        //--------------------------------------//
        // Public Functions
        //--------------------------------------//
        #region Debug

        public void ForceTutorialOn()
        {
            // Only sets the flag, which affects the music choice at the next BeginRun; nothing is
            // stored.
            _doTutorial = true;
        }

        public void ForceTutorialOff()
        {
            _doTutorial = false;
        }

        #endregion

    }
}
