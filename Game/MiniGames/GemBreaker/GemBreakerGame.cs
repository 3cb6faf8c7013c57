using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.GemBreaker
{
    public class GemBreakerGame : MiniGameBase<GemBreakerGame, GemBreakerData>
    {
        public enum GameState
        {
            WaitingLevelLoad = 0,
            Init = 1,
            Ready = 2,
            GemLaunched = 3,
            CheckGameBoard = 4,
            WaitForGameBoard = 5,
        }


        private GameState gameState { get; set; } //Updated manually in the Update function.

        [HideInInspector]
        public int currentLevel;
        public Camera gameCamera;
        public GemBreakerBoard board;
        public GemLauncher launcher;
        public GemBreakerUI uiManager;
        public GemBreakerLevels levelManager;
        public bool allowChaining;
        public GameObject cameraShakeFX;
        public Transform avatarSpawnPoint;
        public Transform clearBoardBurstPos;

        public GameObject[] gameplaySceneObjects;

        private Queue<string> _currentLevelLayout; //The incoming level layout string.
        private GemBreakerGem _launchedGem; //Reference to the gem that has been launched.

        //Collision references.
        private GemBreakerGem _gridCollisionGem;
        private Vector3 _gridCollisionPos;
        private bool _gridCollisionDoRowBias;
        private Vector3 _gemPosAtCollision;

        private int _readyCounter; //Tracks the amount of shots the player has had.
        private int _phantomCounter; //Tracks the amount of phantom gems desposited in the bar.
        private int _phantomsDropping; // tracks how many phantoms are dropping

        private int _score; //Tracks the player's score.
        private int _totalGemsEarned; //By the end of the game, this is the amount the player should be awarded, which will be more than the award the player gets for each level is complete.

        private float _savedFixedTimeStep; //Cache this when the game starts and reset when finished.
        private int _savedVelocityIterations; //Same as above for velocity iterations.
        private int _savedPositionIterations; //Same, in both cases increasing the iterations creates more predictable collisions, but can cost performance.

        private ActorBase _avatar;

        private int _levelsUnlocked;

        private bool _overrideUseTrajectory;

        private Tweener _cameraShakeTween;

        private int _popped;

        private float _multiplier = 1.0f;

        private List<GemColors> _availableColors;

        private List<UIRoot> _coreRoot = new List<UIRoot>();
        private List<int> _savedManualHeight = new List<int>();

        private bool _giftPopupOpen;



        public int TotalGemsEarned => _totalGemsEarned;

        public override void UAwake()
        {
            base.UAwake();
            if(uiManager)
            {
                uiManager.ShowAutoRotateScrim();
            }
            // Unity's main loop includes an adjustable FixedUpdate rate, we want to set this to a higher rate while playing so that our physics track more realistically.
            SetPhysics2DOverrides();
        }

        public override void GameOver(EWinCondition inWinCondition)
        {
            _overrideUseTrajectory = false;
            MiniGameAudioBase.StopMusic();
            base.GameOver(inWinCondition);
        }

        public override void ExitGame()
        {
            MiniGameAudioBase.StopAllMusic();

            // This restores the values cached in UAwake. It must run before leaving, because
            // fixedDeltaTime and iterations are global.
            RestorePhysics2DOverrides();

            StartCoroutine(RestoreAutoRotateAndExitGame());
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();

            // These are static events, so they are removed whenever the game goes, by exit or
            // not. Otherwise they would keep this instance alive and fire into it afterwards.
            GemBreakerGem.onGemPopped -= OnGemPopped;
            GemBreakerGem.onGemDropped -= OnGemDropped;
            GemBreakerBoard.onMatchPoppedComplete -= OnMatchPoppedComplete;
            GemBreakerBoard.onChainCombo -= OnChainCombo;
        }

        private IEnumerator RestoreAutoRotateAndExitGame()
        {
            if (uiManager)
            {
                uiManager.ShowAutoRotateScrim();
            }

            // A short delay prevents issues where the core UI scales back up when rotating.
            yield return new WaitForSeconds(0.25f);

            for (int i = 0; i < _coreRoot.Count; ++i)
            {
                // This relies on _savedManualHeight holding one entry per _coreRoot entry, in the
                // same order as WaitForLevelToLoad filled them. If the roots were never collected,
                // the loop does nothing.
                _coreRoot[i].manualHeight = _savedManualHeight[i];

            }

            base.ExitGame();
        }



        // We want to change the FixedUpdate rate and iterations while playing so we override these functions to do so.
        private void SetPhysics2DOverrides()
        {
            // The current global values are cached so that RestorePhysics2DOverrides can put them
            // back.
            _savedFixedTimeStep = Time.fixedDeltaTime;
            _savedPositionIterations = Physics2D.positionIterations;
            _savedVelocityIterations = Physics2D.velocityIterations;

            Time.fixedDeltaTime = data.fixedTimeStep;
            Physics2D.positionIterations = data.positionIterations;
            Physics2D.velocityIterations = data.velocityIterations;
        }

        private void RestorePhysics2DOverrides()
        {
            Time.fixedDeltaTime = _savedFixedTimeStep;
            Physics2D.positionIterations = _savedPositionIterations;
            Physics2D.velocityIterations = _savedVelocityIterations;
        }

        //We reset this here, we dont reset it in MiniGameOver() incase losing does not try to read TotalGemsEarned. In all likelihood this is almost certainly not necessary anyway.
        public override void MStart()
        {
            base.MStart();
            _totalGemsEarned = 0;

            // These subscriptions pair with the removals in MOnDestroy.
            GemBreakerGem.onGemPopped += OnGemPopped;
            GemBreakerGem.onGemDropped += OnGemDropped;
            GemBreakerBoard.onMatchPoppedComplete += OnMatchPoppedComplete;
            GemBreakerBoard.onChainCombo += OnChainCombo;
        }



        protected override void StartGame()
        {
            base.StartGame();
            StartCoroutine(WaitForLevelToLoad());
        }
        
        private IEnumerator WaitForLevelToLoad()
        {
            //Find the avatar first.
            SetupAvatar();

            _coreRoot.Clear();
            _savedManualHeight.Clear();
            UIRoot[] roots = FindObjectsOfType<UIRoot>();
            foreach(var root in roots)
            {
                if(root.transform.parent == null)
                {
                    _coreRoot.Add(root);
                    _savedManualHeight.Add(root.manualHeight);
                    // Each top-level NGUI root's manualHeight is scaled by 16/9 and the original
                    // is saved at the same index, so _coreRoot and _savedManualHeight must stay
                    // the same length and order. For example, a saved height of 720 becomes
                    // FloorToInt(1.777… × 720) = 1280.
                    root.manualHeight = Mathf.FloorToInt((16.0f / 9.0f) * _savedManualHeight[_savedManualHeight.Count-1]);
                }
            }

            yield return new WaitForSeconds(0.25f);

            //This is a backup if the above does not work.
            SharedUtils.EnableAutoRotate();

            // Some of the landscape / portrait configs seem to take some time to trigger the screen change so we wait before showing the UI.
            yield return new WaitForSeconds(0.5f);

            if(uiManager)
            {
                _levelsUnlocked = Mathf.Max(_levelsUnlocked, MiniGameUserData.GemBreaker.GetHighestLevelUnLocked());
                uiManager.SetupLevelSelectScreen(levelManager.levelLayouts.Length, _levelsUnlocked);

                uiManager.HideAutoRotateScrim();
                uiManager.ShowTitleScreen();
                
            }
        }

        private void SetupAvatar()
        {
            _avatar = null;

            ActorInfo actorInfo = UserInfo.Me.User.CurrentAvInfo;

            Vector3 offScreenPosition = new Vector3(-999, -999, -999);
            // The avatar is made at a far off-screen spot and only placed under the spawn point
            // once creation finishes. _avatar stays null until then.
            StartCoroutine(AvatarManager.CreateAvatarAndWait("22087", actorInfo, offScreenPosition, Quaternion.identity, delegate(ActorBase avatarBase)
            {
                _avatar = avatarBase;
                _avatar.gameObject.transform.parent = avatarSpawnPoint;

                _avatar.gameObject.transform.localPosition = Vector3.zero;
                _avatar.gameObject.transform.localRotation = Quaternion.identity;
                _avatar.gameObject.transform.localScale = Vector3.one;
            }));
        }

        public void RetryLevel()
        {
            _overrideUseTrajectory = true;
            SetupLevel(currentLevel);
        }

        public void SetupNextLevel()
        {
            SetupLevel(currentLevel + 1);
        }

        [MGConsoleCommandAttribute]
        public void UnlockLevel(int inLevel, bool forceSpecificLevelUnlocked = false)
        {
            if(forceSpecificLevelUnlocked)
            {
                // Levels are 1-indexed here and stored 0-indexed. The forced form can lower the
                // unlocked count, while the other form only raises it.
                _levelsUnlocked = inLevel - 1;
            }
            else
            {
                _levelsUnlocked = Mathf.Max(inLevel - 1, _levelsUnlocked);
            }

            // inLevel is not used after this line.
            inLevel = Mathf.Max(inLevel, 0); // We want this value to be passed and to be 1-indexed, but we intternally are 0-indexed so we use 0 as a default.

            if(uiManager)
            {
                uiManager.UpdateLevelButtons(_levelsUnlocked);
            }
        }

        [MGConsoleCommandAttribute("clearrewards")]
        public void ClearRewardTracking()
        {
            for (int i = 0; i < data.prizeLevels.Length; ++i)
            {
                MiniGameUserData.Shared.SetUserData("33901", i, false);
                MiniGameUserData.Shared.SetUserData("33900", i, false);
            }

            if(uiManager)
            {
                uiManager.UpdateLevelButtons(_levelsUnlocked);
            }
        }

        [MGConsoleCommand]
        private void WinNextShot()
        {
            _phantomCounter = levelManager.GetPhantomCount(currentLevel);
        }

        /// <summary>
        /// This function instantiates the level layout.
        /// </summary>
        /// <param name="inLevel"></param>
        public void SetupLevel(int inLevel)
        {
            currentLevel = inLevel;

            //Clamp it to the number of levels if we go over.
            if (currentLevel >= levelManager.levelLayouts.Length)
            {
                currentLevel = levelManager.levelLayouts.Length - 1;
            }

            board.Init();

            ShowGameplaySceneObjects();

            //Create the level layout, this is done per level to ensure to teh random number generators are in sync.
            string levelLayout = levelManager.CreateLevelLayout(currentLevel);

            // Split the layout string into rows.
            string[] layoutRows = levelLayout.Split('\n');

            // Create a new queue for the rows we want to pass ot the launcher / board.
            _currentLevelLayout = new Queue<string>(layoutRows.Length);

            // Loop over the rows and add them to the queue.
            for (int i = 0; i < layoutRows.Length; ++i)
            {
                _currentLevelLayout.Enqueue(layoutRows[i]);
            }


            // Trajectory is shown on early levels, and on any retried level once RetryLevel has
            // set the override. GameOver clears the override.
            bool useTrajectory = _overrideUseTrajectory || currentLevel < data.showTrajectoryLevels;

            launcher.useTrajectory = useTrajectory;
            launcher.gemPrefab.allowedColors = levelManager.GetGemColorCount(currentLevel);
            launcher.SetupPreview(launcher.gemPrefab.allowedColors);
            
            // Each start row is dequeued from the layout. The layout must hold at least
            // GetStartRows rows, or Dequeue throws.
            for (int i = 0; i < levelManager.GetStartRows(currentLevel); ++i)
            {
                // Get the row layout string.
                string newRow = _currentLevelLayout.Dequeue();

                // Check that the board has the right number of columns, we 
                // (This assumes that the number of columns in the first row is the number of columns throughout the game).
                if (i == 0 && newRow.Length != board.grid.columns)
                {
                    board.grid.AddRowToGrid();
                }

                List<GemBreakerGem> newRowList = levelManager.CreateLevelRow(newRow, launcher.gemPrefab);

                board.grid.AddFullRowOfGems(newRowList);
            }

            //Update the UI.
            if (uiManager)
            {

                uiManager.ShowHUD();

                // We offset by one since levels are read from 1, but are stored internally from 0.
                uiManager.SetGameplayLevelText(currentLevel + 1);
            }

            //Setup the launcher.
            launcher.Clear();
            // Clear is called before PrepLauncher, so a gem left from the previous level is not
            // kept.
            launcher.PrepLauncher();

            _readyCounter = 0; //Resets the ready counter, which dictates when the rows can move down.
            _phantomCounter = 0; //We are tracking the number of phantom gems so we can determine the win condition when it hits the amount in the level.
            UpdatePhantomCounterUI();

            ResetScore();//Everytime a level is being set-up, we reset the score.

            GemBreakerAudio.PlayGBLevelMusic();

            // Go to ready state after showing popup.
            StartCoroutine(GoToReadyState(true));
        }



        public override void MUpdate()
        {
            switch (gameState)
            {
                case GameState.Ready:
                    HandleReady();
                    break;
                case GameState.GemLaunched:
                    HandleGemLaunched();
                    break;
                case GameState.CheckGameBoard:
                    HandleCheckGameBoard();
                    break;
            }
        }

        private void HandleReady()
        {
            // This bool is to determine if the player has clicked over a GUI element. We don't want to update the laucher trajectory if it's the case.
            bool isOverGUI = UICamera.hoveredObject != UICamera.fallThrough;

            if (launcher)
            {
                // Hide the trajectory UI if mouse cursor is over the GUI.
                if(isOverGUI == true)
                {
                    launcher.HideTrajectory();
                    return;
                }
                
                // Explanation of inputs:
                //  left mouse click = fire projectile (confirm)
                //  space bar        = fire projectile (confirm)
                //  enter            = fire projectile (confirm)
                //  left mouse hold  = show trajectory
                //  left or right    = show trajectory       (desktop)

                //
                // == Firing ==
                //

                // MOUSE OR KEY INPUT
                if (Input.GetMouseButtonUp(0) == true ||
                   Input.GetKeyDown(KeyCode.Space) == true ||
                   Input.GetKeyDown(KeyCode.Return) == true)
                {
                    _launchedGem = launcher.Launch();
                    launcher.HideTrajectory();
                    gameState = GameState.GemLaunched;
                    // The next gem is prepared at once, but input is ignored until GoToReadyState
                    // sets Ready again.
                    launcher.PrepLauncher();
                }
                //
                // == Trajectory ==
                //
                else if (Input.GetMouseButton(0) == true ||
                        (CorePlatformUtils.IsStandalone == true && launcher.HasUsedKeyboardInput == true))
                {
                    launcher.ShowTrajectory();
                }
            }
        }

        private void HandleGemLaunched()
        {
            if (_launchedGem)
            {
                //When a gem is launched, check if it has flown off the screen after lowering its collider. If it has, tell the launcher to prep the next gem.
                if (_launchedGem.transform.position.y < launcher.transform.position.y - 1.0f)
                {
                    _launchedGem = null;
                    StartCoroutine(GoToReadyState(false));
                }
            }
            // This runs every frame in the GemLaunched state, so any caution or danger shake from
            // the last row drop stops as soon as a gem is in flight.
            if(_cameraShakeTween != null)
            {
                // If the gem was not launched in light danger, this will end the shake.
                _cameraShakeTween.Kill(false);
                GemBreakerAudio.StopCamShake();
            }
            _cameraShakeTween = null;
        }

        private void HandleCheckGameBoard()
        {
            if (_gridCollisionGem)
            {
                //Lock the gem to its position at the time of collision.
                _gridCollisionGem.transform.position = _gemPosAtCollision;

                //Pass the gem to the game board to figure out if gems need to be popped, or dropped.
                board.CheckGameBoard(_gridCollisionGem, _gridCollisionDoRowBias);
                _gridCollisionGem = null;
                _launchedGem = null;

                StartCoroutine(WaitForGameBoard());
            }
        }


        private bool CheckForWinCondition()
        {
            // Win takes priority over lose in WaitForGameBoard, so collecting the last phantom
            // wins even if gems are below the death line.
            bool result = _phantomCounter >= levelManager.GetPhantomCount(currentLevel);

            return result;
        }

        private bool CheckForLoseCondition()
        {
            bool result = board.CheckGemsBelowDeathLine();

            return result;
        }

        //Waits until gems have popped or dropped, then increments the ready counter which might start the droping of a new row.
        private IEnumerator WaitForGameBoard()
        {
            gameState = GameState.WaitForGameBoard;

            // This is the same rhythm as in GoToReadyState, checked before _readyCounter is
            // incremented. With 4 turns, the grid moves when the counter is 3, just after the row
            // added at counter 3 in GoToReadyState. A row-drop count of 0 would throw here.
            if ((_readyCounter+1) % levelManager.GetRowDropTurns(currentLevel) == 0)// (_readyCounter+1) because turn count is one off from idx.
            {
                yield return StartCoroutine(MoveGridDown());
            }

            // Pops and drops must finish first so that the score, phantom count and death-line
            // check reflect this shot.
            yield return new WaitUntil(board.IsGameBoardSettled);
            // Phantoms still falling must be counted before the win check. Otherwise the last
            // phantom could land after CheckForWinCondition and the win would be missed.
            yield return new WaitWhile(PhantomsDropping); // Should be executed in WaitForGameboard so almost certain to be false one more is able to spawn
            yield return null;

            // The chain multiplier lasts exactly one shot, and it is reset before the next one.
            _multiplier = 1.0f;

            if (CheckForWinCondition())
            {
                GameOver(EWinCondition.SUCCESS);
            }
            else if (CheckForLoseCondition())
            {
                GameOver(EWinCondition.FAILURE);
            }
            else
            {
                //Used for a side-quest for board clear bonuses.
                if (board.CheckForAllGemsCleared())
                {
                    if (data.showScoreBursts && uiManager != null)
                    {
                        // Delay to give time for the bonus to land after all the other burts land.
                        yield return new WaitForSeconds(0.66f);

                        AddScore(data.clearBoardScore);

                        Vector3 clearBurstPos = clearBoardBurstPos.position;
                        string boardClearStr = LocalizationChartData.GetString("33744"); //Board clear!

                        uiManager.ShowTextBurst(clearBurstPos, boardClearStr, 4);
                        // Center vertically from clear burst text
                        clearBurstPos.y -= 0.5f;
                        uiManager.ShowPointBurst(clearBurstPos, data.clearBoardScore);

                        yield return new WaitForSeconds(0.33f);
                    }
                    else
                    {
                        // Delay to give time for the bonus to land after all the other burts land.
                        yield return new WaitForSeconds(0.66f);
                    }

                    // After a clear, the turn count restarts. The rows added below then move down
                    // right away instead of waiting for the usual rhythm.
                    _readyCounter = 0; //When all gems are cleared, reset the ready counter.

                    // Sub-quest to drop extra rows when all gems are cleared.
                    for (int i = 0; i < data.rowsToAddAfterClear; ++i)
                    {
                        AddNextRowOfGems();
                    }

                    yield return StartCoroutine(MoveGridDown());
                }
                
                StartCoroutine(GoToReadyState());
            }
        }

        private IEnumerator MoveGridDown()
        {
            //No need to move down the grid if no rows have been closed.
            if (!board.grid.HasIncomingRows)
            {
                yield break;
            }

            board.grid.MoveGridDown();
            GemBreakerAudio.PlayPillar();

            yield return new WaitForSeconds(0.36f);

            GemBreakerAudio.PlayPillar();

            //Shake the screen.
            if (gameCamera.transform.parent != null)
            {
                gameCamera.transform.parent.DOShakePosition(data.shakeTime, data.shakeStrength, data.shakeVibrato).SetEase(Ease.OutSine);
            }
            if (cameraShakeFX)
            {
                cameraShakeFX.SetActive(false);
                cameraShakeFX.SetActive(true);
            }

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator GoToReadyState(bool fromInit = false)
        {
            // Show the popup on init.
            if (fromInit && uiManager != null && levelManager != null)
            {
                uiManager.ShowRoundStartPopup(currentLevel + 1, levelManager.GetPhantomCount(currentLevel));

                yield return new WaitForSeconds(2.0f);

                uiManager.HideRoundStartPopup();
            }

            int addRowsTurnCount = levelManager.GetRowDropTurns(currentLevel);

            if (fromInit)
            {
                // Just move grid out without updating shot counter
                board.grid.MoveGridDown();
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                _readyCounter++;

                // This fires one shot before the grid moves, so the new row is queued before
                // WaitForGameBoard calls MoveGridDown on the next turn. For example, with
                // addRowsTurnCount 4, a row is added when the counter is 3, 7, 11 and so on. If
                // addRowsTurnCount is 1, the right side is 0 and every shot adds a row; if it is
                // 0, the modulo throws.
                if (_readyCounter % addRowsTurnCount == (addRowsTurnCount - 1) && _currentLevelLayout.Count > 0)
                {
                    //Grid movement is now hadled in the WaitForGameBoard coroutine.

                    AddNextRowOfGems();

                    // Check new closest row and set shake.
                    int lowestAffectedRow = board.grid.FindLowestRowWithGem(); // uncharted rows wont hold gems count
                    int deathRow = board.grid.DeathLineRow;
                    // Shake is set only when the lowest gem row is within two rows of the death
                    // line. The stronger danger values are used only at exactly deathRow + 1, and
                    // deathRow + 2 uses the caution values. For example, with deathRow 10, a
                    // lowest row of 11 gives danger and 12 gives caution.
                    if (lowestAffectedRow <= deathRow + 2)
                    {
                        float shakeStrength = data.shakeCautionStrength;
                        int shakeQuiveringStrength = data.shakeCautionVibrato;
                        if (lowestAffectedRow == deathRow + 1)
                        {
                            shakeStrength = data.shakeDangerStrength;
                            shakeQuiveringStrength = data.shakeDangerVibrato;
                        }

                        if (gameCamera.transform.parent != null)
                        {
                            // The 10-second shake loops forever, so it keeps going until
                            // HandleGemLaunched kills it on the next launch. The tween is stored
                            // so that it can be killed.
                            _cameraShakeTween = gameCamera.transform.parent.DOShakePosition(10f, shakeStrength, shakeQuiveringStrength, 90f, false, false).SetLoops(-1);
                            GemBreakerAudio.PlayCamShake();
                        }
                    }
                }
            }

            gameState = GameState.Ready;
        }

        //This creates a a new row from the level layout string and passes it to the grid.
        private void AddNextRowOfGems()
        {
            // Keep from out of bounds error 
            // do not break since phantom turns need to happen
            if (_currentLevelLayout.Count <= 0)
            {
                return;
            }

            // Get the row layout string.
            string newRow = _currentLevelLayout.Dequeue();

            // Create the list of gems to add to the board grid.
            List<GemBreakerGem> newRowList = levelManager.CreateLevelRow(newRow, launcher.gemPrefab);

            board.grid.AddFullRowOfGems(newRowList);
        }

        //Here we need to calculate how many gems we want to give the player. This is where we would also want to start setting the xp and save the game.
        public override void Success()
        {
            // Successfully completing a level unlocks the next one.
            _levelsUnlocked = Mathf.Max(currentLevel + 1, _levelsUnlocked);
            MiniGameUserData.GemBreaker.SetHighestLevelUnLocked(_levelsUnlocked);
            SendAchievementUpdate(_levelsUnlocked, false);

            if (uiManager)
            {
                uiManager.UpdateLevelButtons(_levelsUnlocked);
            }

            int gemsEarned = AwardGemsFromScore();

            //Figure out if we got anything special for completign the level.
            int levelRewardIndex = -1;
            for (int i = 0; i < data.prizeLevels.Length; ++i)
            {
                // We can ignore levels already completed -these shouldn't normally be level completes unless going back
                if (currentLevel + 1 == data.prizeLevels[i] && MiniGameUserData.GemBreaker.GetPrizeLevelCompleted(i) == false)
                {
                    levelRewardIndex = i;
                }
            }

            // If got a reward wait for popup
            if (levelRewardIndex >= 0)
            {
                // The prize is marked completed inside WaitForGiftPopup after a delay, and not
                // here.
                StartCoroutine(WaitForGiftPopup(levelRewardIndex, _score, gemsEarned, _totalGemsEarned));
            }
            else
            {
                // otherwise show result popup
                StartCoroutine(ShowRoundResultsPopupDelayed(1f, _score, gemsEarned, _totalGemsEarned));
            }
        }

        public override void Failure()
        {
            base.Failure();

            //Failure might be a weird one to award gems on, but they have to go some place.
            AwardGemsFromScore();

            if (uiManager)
            {
                uiManager.ShowLevelFailurePopup(_totalGemsEarned);
            }
        }
        private int AwardGemsFromScore()
        {
            // _score / pointsPerGem is evaluated before rounding, so if both are ints the division
            // truncates and RoundToInt has no effect. For example, 1250 / 100 gives 12. A
            // pointsPerGem of 0 would throw in integer division.
            int gemsEarned = Mathf.RoundToInt(_score / data.pointsPerGem);

            // Update tracked total.
            GiveGems(gemsEarned);
            // The total builds up across levels in one session and is reset only in MStart.
            _totalGemsEarned += gemsEarned;

            return gemsEarned;
        }

        // This coroutine shows results popup after given delay
        private IEnumerator ShowRoundResultsPopupDelayed(float inDelay, int inScore, int inGems, int inTotalGems)
        {
            // Wait opening popup
            yield return new WaitForSeconds(inDelay);

            MiniGameAudioBase.PlayResultsSucceed();

            //Show the popup.
            if (uiManager)
            {
                // We need to know if this is the last level.
                bool isLastLevel = currentLevel >= levelManager.levelLayouts.Length - 1;

                uiManager.ShowRoundResultsPopup(inScore, inGems, inTotalGems, isLastLevel);
            }
        }

        //This function check the collision to ensure an animation does not already exist.
        //Using the inBiasTowardsRowAbove allows us to bias on certain collisions, we might want to keep this limited to the punctured gems.
        public void OnGemGridCollision(GemBreakerGem inGem, Vector3 inCollisionPoint, bool biasTowardsRowAbove = true)
        {
            // Only the first collision of a launched gem is accepted. After that the state is
            // CheckGameBoard and later contacts are ignored.
            if (gameState == GameState.GemLaunched)
            {
                _launchedGem = inGem;
                _gemPosAtCollision = inGem.transform.position;

                _gridCollisionGem = inGem;
                _gridCollisionPos = inCollisionPoint;
                _gridCollisionDoRowBias = biasTowardsRowAbove;

                gameState = GameState.CheckGameBoard;
            }
        }

        //If the gem collides with the ceiling and the board allows it, we treat it as a grid collision.
        public void OnGemGridBorderCollision(GemBreakerGem inGem, GameObject border, Vector3 inCollisionPoint)
        {
            // A ceiling hit is passed on without row bias, because there is no row above the
            // ceiling.
            if (border == board.grid.ceiling.gameObject && board.CheckCeilingBounce(inGem))
            {
                OnGemGridCollision(inGem, inCollisionPoint, false);
            }
        }

        private void ResetScore()
        {
            _score = 0;
            SetScore(_score);
        }

        private void AddScore(int inAddScore)
        {
            _score += inAddScore;
            SetScore(_score);
        }

        private void SetScore(int inScore)
        {
            _score = inScore;

            if (uiManager)
            {
                uiManager.SetScoreText(_score);
            }
        }

        private void OnGemPopped(GemColors inColor, Vector3 inGemPos)
        {
            _popped++;

            int scoreAmount = 0;
            if (inColor == GemColors.Phantom)
            {
                // This balances OnPhantomGemDropped. WaitForGameBoard waits while this is above
                // zero, so a phantom that drops and never pops would stall that wait.
                _phantomsDropping--;
                _phantomCounter++;

                UpdatePhantomCounterUI();

                // The phantom score grows with how many phantoms have been collected this level.
                // For example, the third phantom with multiplier 50 scores 150.
                scoreAmount = _phantomCounter * data.phantomGemMultiplier;
            }
            else
            {
                //currently increasing bonus by 1 - feature depends on row clear timings -- may be better to recalculate in match check pops
                //called when gem is popped so if someone breaks multiple rows in 1 shot should give more points
                scoreAmount = data.baseGemScore + Mathf.Max(0, (_popped - 3)) * data.additionalGemBonus;
                // The multiplier is reset to 1 only after the board settles in WaitForGameBoard.
                // Chain combos during one shot therefore raise every later pop and drop in that
                // shot.
                scoreAmount = Mathf.RoundToInt(scoreAmount * _multiplier);
            }

            AddScore(scoreAmount);

            if (uiManager != null && data.showScoreBursts == true) uiManager.ShowPointBurst(inGemPos, scoreAmount);
        }

        private void OnGemDropped(GemColors inColor, Vector3 inGemPos)
        {
            if(inColor != GemColors.Phantom)
            {
                //Dropped gems use different scoreing basis (this should not compound).
                int scoreAmount = data.baseGemScore + Mathf.Max(0, (_popped - 3)) * data.additionalGemBonus;
                scoreAmount = Mathf.RoundToInt(scoreAmount * _multiplier);

                AddScore(scoreAmount);

                if (uiManager != null && data.showScoreBursts) uiManager.ShowPointBurst(inGemPos, scoreAmount);
            }
        }

        //When matches are made, we reset the popped counter.
        private void OnMatchPoppedComplete()
        {
            _popped = 0;
        }

        // Adds to the v2 point multiplier for chaining bursts.
        private void OnChainCombo(Vector3 inChainGemPos)
        {
            _multiplier += data.multiplierIncrement;

            // The burst shows the multiplier in steps of the increment. For example, a multiplier
            // of 1.5 with an increment of 0.5 shows 3.
            if (uiManager != null && data.showScoreBursts) uiManager.ShowMultiplierBurst(inChainGemPos, Mathf.RoundToInt(_multiplier / data.multiplierIncrement), data.multiplierIncrement);
        }

        public void OnPhantomGemDropped()
        {
            _phantomsDropping++;
        }

        private void UpdatePhantomCounterUI()
        {
            int phantomsCount = levelManager.GetPhantomCount(currentLevel);

            if (uiManager)
            {
                // This shows how many phantoms are still needed. It can go negative if more are
                // collected than required.
                uiManager.SetPhantomCountText((phantomsCount - _phantomCounter));
            }
        }



        //This is a public function for debug purposes, it destroys any lingering gems the player has.
        public void ClearBoard()
        {
            // Init is not handled in MUpdate, so input and board checks stop until SetupLevel
            // leads back to Ready.
            gameState = GameState.Init;

            board.StopAllCoroutines();
            board.grid.Clear();

            _launchedGem = null;

            launcher.Clear();
        }

        public void HideGameplaySceneObjects()
        {
            if (gameplaySceneObjects == null)
            {
                return;
            }

            foreach (var go in gameplaySceneObjects)
            {
                go.SetActive(false);
            }
        }

        public void ShowGameplaySceneObjects()
        {
            if (gameplaySceneObjects == null)
            {
                return;
            }

            foreach (var go in gameplaySceneObjects)
            {
                go.SetActive(true);
            }
        }

        public List<GemColors> GetAvailableColors()
        {
            if (_availableColors == null)
            {
                _availableColors = new List<GemColors>();
            }

            // The same list instance is reused and filled by the grid on each call, so callers
            // should not keep it between calls.
            board.grid.GemColorList(ref _availableColors);

            return _availableColors;
        }

        public void OnDrawGizmos()
        {
            Color newColor = Color.red;
            newColor.a = 0.5f;
            Gizmos.color = newColor;

            // These gizmos show the last collision contact (small red) and the locked gem position
            // (larger yellow). Different z values keep them apart.
            Vector3 point = _gridCollisionPos;
            point.z = -2;
            Gizmos.DrawSphere(point, 0.1f);

            newColor = Color.yellow;
            newColor.a = 0.5f;
            Gizmos.color = newColor;

            point = _gemPosAtCollision;
            point.z = -1;
            Gizmos.DrawSphere(point, 0.2f);
        }

        private bool PhantomsDropping()
        {
            if (_phantomsDropping > 0)
            {
                return true;
            }
            return false;
        }

        private void OnGiftPopupClosed(AJPWWindow window)
        {
            // The listener is removed first so that a reused window does not call this again.
            window.OnCloseEvent.RemoveListener(OnGiftPopupClosed);
            _giftPopupOpen = false;
        }

        private IEnumerator WaitForGiftPopup(int inLevelRewardIndex, int inScore, int inGemsEarned, int inTotalGems)
        {
            //Short delay to give accrual time to update.
            yield return new WaitForSeconds(0.5f);

            MiniGameUserData.GemBreaker.SetPrizeLevelCompleted(inLevelRewardIndex);

            // Wait for popup
            float timer = 0f;
            UI_Popup_Gift giftPopup = null;
            // This polls for up to about 5 seconds for the gift window. If it never appears,
            // results are still shown without waiting.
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

            // Wait till closing that popup
            if (giftPopup != null)
            {
                // _giftPopupOpen is cleared by OnGiftPopupClosed, which also removes its own
                // listener.
                yield return new WaitWhile(() => _giftPopupOpen);
            }

            // Show results popup after that
            StartCoroutine(ShowRoundResultsPopupDelayed(0.5f, inScore, inGemsEarned, inTotalGems));
        }
    }
}
