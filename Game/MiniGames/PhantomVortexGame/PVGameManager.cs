/*
 * Runs a level-based game on a rectangular board. Each level drops a candy at a random spot,
 * scatters light traps around it and spawns phantoms from the board edges away from the candy; the
 * level ends once enough phantoms are caught. MStart caches the board bounds and StartGame shows
 * the title. PlayGame, Retry and NextLevel each lead into startLevel. Each level's props hang
 * under one holder object that LevelOver destroys. gameState is shared with the UI manager and
 * with the spawn coroutine, which holds back phantoms while the state is not gameRunning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

namespace MiniGames.PhantomVortexGame
{
    public class PVGameManager : MiniGameBase<PVGameManager, PhantomVortexGameData>
    {
        public enum EgameState
        {
            title, howToPlay, gameRunning, gamePaused, levelOver
        }

        //Level UI / properties
        public const int MAX_PHANTOMS = 6;

        public PhantomVortexUIManager uiManager;
        public PhantomMover phantom;
        public CandyEndGame candy;
        public PhantomKiller lightTrap;
        public TorchMover torch;
        public Camera gameCamera;
        public Vector3 boardDimensions;
        public Vector3 boardCenter;
        public float randCandyRot;

        public bool success { get; set; }
        public int gameTotalPhantoms { get; set; }
        public int level = 1;
        public int gameTotalGemsEarned { get; set; }
        public int levelTotalGemsEarned { get; set; }
        public float currentPhantomSpeed { get; set; }
        public Vector3 candyPosition { get; set; }
        public List<PhantomKiller> lights { get; set; }

        /// <summary>
        /// State to restore when the global quit dialog closes without quitting.
        /// </summary>
        EgameState _savedWhilePaused = EgameState.title;

        //Placing things
        public float borderWidth = 5f;
        /// <summary>
        /// Minimum distance a new light keeps from the candy, and the starting spacing it keeps
        /// from other lights.
        /// </summary>
        public float prefabRange = 1.25f;
        CandyEndGame _candy;
        PhantomMover[] _phantoms = new PhantomMover[0];
        /// <summary>
        /// Board bounds are derived once in MStart; _currentPrefabRange is the light spacing that
        /// shrinks during one placement; the spawn X/Z pair is written by the anywhereOn helpers
        /// and read right after in SpawnPhantoms.
        /// </summary>
        float _currentPrefabRange, _leftBoundary, _rightBoundary, _topBoundary,
            _bottomBoundary, _delayIncrements, _currentDelayTime, _phantomSpawnX, _phantomSpawnZ;
        /// <summary>
        /// Everything spawned for a level is parented here so LevelOver can remove it with one
        /// Destroy.
        /// </summary>
        GameObject _level; //Holder for level props
        int _levelRewardIndex;
        int _phantomsCaughtThisLevel;
        /// <summary>
        /// Kept so LevelOver can stop this exact coroutine instance.
        /// </summary>
        IEnumerator _spawnPhantoms;
        /// <summary>
        /// Set when the gift popup is found and cleared by its close event; WaitForGiftPopup waits
        /// on it.
        /// </summary>
        bool _giftPopupOpen;

        public EgameState gameState { get; set; }

        public TorchMover gameTorch { get; set; }

        public override void MStart()
        {
            base.MStart();

            // Bounds are the center plus or minus half the size, e.g. center x 0 and width 20 give
            // left -10 and right 10; z is the board's depth axis.
            _rightBoundary = boardCenter.x + (boardDimensions.x / 2);
            _leftBoundary = boardCenter.x - (boardDimensions.x / 2);
            _topBoundary = boardCenter.z + (boardDimensions.z / 2);
            _bottomBoundary = boardCenter.z - (boardDimensions.z / 2);
            // Delay falls by one sixth of its range per level past MAX_PHANTOMS, e.g. 2.5 start
            // and 0.75 minimum give steps of about 0.29, reaching 0.75 at level 12.
            _delayIncrements = (data.startingDelayTime - data.minimumDelayTime) / 6;

            // Created here, before any level, because lightSetup clears and refills it every
            // level.
            lights = new List<PhantomKiller>();
        }

        protected override void StartGame()
        {
            base.StartGame();
            setupGame();
        }
        void setupGame()
        {
            // Stays title until the play button switches it to howToPlay; the info screen's close
            // handler uses that to tell a plain info view from the start of play.
            gameState = EgameState.title;
            uiManager.obj_TitleScreen.SetActive(true);
        }

        public void PlayGame()
        {
            currentPhantomSpeed = data.startingPhantomSpeed;
            _currentDelayTime = data.startingDelayTime;

            // The torch is spawned here at the bottom middle of the viewport, half a unit in front
            // of the camera, and then follows the pointer.
            gameTorch = Instantiate(torch, gameCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f, 0.5f)), Quaternion.identity, transform);

            uiManager.obj_IngameUI.SetActive(true);
            startLevel();
        }

        /// <summary>
        /// Restarts at level 1 with base speed and delay; the running gem total is kept, only the
        /// phantom count is reset.
        /// </summary>
        public void Retry()
        {
            level = 1;
            gameTotalPhantoms = 0;

            currentPhantomSpeed = data.startingPhantomSpeed;
            _currentDelayTime = data.startingDelayTime;

            startLevel();
        }

        public void NextLevel()
        {
            level += 1;
            // Levels up to MAX_PHANTOMS get harder by adding phantoms; only after that does speed
            // rise and delay shrink, the delay clamped at minimumDelayTime.
            if(level > MAX_PHANTOMS)
            {
            currentPhantomSpeed += data.speedIncrement;
            _currentDelayTime = Mathf.Max(data.minimumDelayTime, _currentDelayTime - _delayIncrements);
                
            }
            startLevel();
        }

        void startLevel()
        {
            // Must be gameRunning before the coroutines start, since SpawnPhantoms only places a
            // phantom while running.
            gameState = EgameState.gameRunning;
            _phantomsCaughtThisLevel = 0;
            levelTotalGemsEarned = 0;

            _level = new GameObject("level");
            // Candy x keeps one unit in from each side edge, while z may use the full depth; its
            // yaw is random within plus or minus randCandyRot degrees.
            _candy = Instantiate(candy, new Vector3(Random.Range(_leftBoundary + 1, _rightBoundary - 1), 0, Random.Range(_bottomBoundary ,_topBoundary)), Quaternion.Euler(new Vector3(0, Random.Range(-randCandyRot, randCandyRot), 0)));
            // Cached so spawn side and light spacing read the candy spot without touching the
            // object.
            candyPosition = _candy.transform.position;
            _candy.transform.parent = _level.transform;

            uiManager.InitHUD();

            // Lights and phantoms spawn in parallel coroutines, both paced by _currentDelayTime.
            StartCoroutine(lightSetup());
            _spawnPhantoms = SpawnPhantoms();
            StartCoroutine(_spawnPhantoms);

            PhantomVortexAudio.ResumeMusic();
            PhantomVortexAudio.PlayCandyFall(candyPosition);
            PhantomVortexAudio.PlayTorchFlameLP();
        }

        public void Exit()
        {
            ExitGame();
        }

        public void CaughtPhantom()
        {
            PhantomVortexAudio.PlayPhntmDeath();
            // Pre-increment so the label shows the new total.
            uiManager.lbl_totalPhantomCount.text = (++gameTotalPhantoms).ToString();
            // gemsPerLevel is paid per phantom caught, so clearing level 3 with the default of 3
            // earns 9.
            levelTotalGemsEarned += data.gemsPerLevel;
            uiManager.lbl_levelGems.text = levelTotalGemsEarned.ToString();

            // Ticks the highest-index shown icon that has no check yet, so checks fill from the
            // last icon back toward the first.
            for (int i = uiManager.phantomIcons.Length - 1; i > -1; --i)
            {
                if (uiManager.phantomIcons[i].activeSelf && !uiManager.phantomChecks[i].activeSelf)
                {
                    uiManager.phantomChecks[i].SetActive(true);
                    break;
                }
            }

            // Both counts cap at MAX_PHANTOMS: at level 8 only six phantoms spawn, and the sixth
            // catch ends the level even though 6 is below 8.
            if (++_phantomsCaughtThisLevel >= level || _phantomsCaughtThisLevel == MAX_PHANTOMS)
            {
                success = true;
                StartCoroutine(LevelOver());
            }

        }

        public IEnumerator LevelOver()
        {
            gameState = EgameState.levelOver;

            PhantomVortexAudio.StopLoops();

            uiManager.ToggleHudButtons();
            // Stops spawning at once; phantoms already spawned remain until the holder is
            // destroyed below.
            StopCoroutine(_spawnPhantoms);

            // The level's props stay on screen for 1.2 seconds before the holder is destroyed.
            yield return new WaitForSeconds(1.2f);
            Destroy(_level);

            gameTotalGemsEarned += levelTotalGemsEarned;
            GiveGems(levelTotalGemsEarned);

            // Prize handling runs only on a real server for a won level equal to prizeLevel; every
            // other case shows results after one second.
            if (!NetworkManager.IsFakeServerMode && success)
            {
                if (level == data.prizeLevel)
                {
                    _levelRewardIndex = -1;
                    // Picks the first of three prize slots not yet completed; -1 means all three
                    // are done.
                    for (int i = 0; i < 3; ++i)
                    {
                        if (!MiniGameUserData.PhantomVortexGame.GetPrizeLevelCompleted(i))
                        {
                            _levelRewardIndex = i;
                            break;
                        }
                    }

                    if (_levelRewardIndex >= 0)
                    {
                        yield return new WaitForSeconds(0.5f);
                        {
                            if (_levelRewardIndex >= 0) //Should be since we made it through earlier gauntlet, but whatever
                            {
                                MiniGameUserData.PhantomVortexGame.SetPrizeLevelCompleted(_levelRewardIndex);
                            }
                        }
                    }
                    else //Congratulations!
                    {
                        // All three slots are already done, so a message is sent instead of
                        // marking a slot.
                        MinigameXtHandler.SendMessage(miniGameID, new string[] { "hp" });
                    }

                    // Both prize branches wait for the gift popup before showing results, and
                    // yield break skips the one-second results call below.
                    StartCoroutine(WaitForGiftPopup());
                    yield break;
                }
            }

            StartCoroutine(ShowRoundResultsPopupDelayed(1));
        }

        private IEnumerator WaitForGiftPopup()
        {
            var timer = 0f;
            UI_Popup_Gift giftPopup = null;
            // Polls once a frame for up to about five seconds of frame time; when the window is
            // found the loop ends without yielding.
            while (giftPopup == null && timer <= 5f)
            {
                timer += Time.deltaTime;
                giftPopup = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
                if (giftPopup)
                {
                    _giftPopupOpen = true;
                    var popup = giftPopup as AJPWWindow;
                    popup.OnCloseEvent.AddListener(OnGiftPopupClosed);
                }
                else
                {
                    yield return null;
                }
            }

            // If no popup appears in time, results still show, without waiting for a close.
            if (giftPopup != null)
            {
                yield return new WaitWhile(() => _giftPopupOpen);
            }

            StartCoroutine(ShowRoundResultsPopupDelayed(0.5f));

        }

        private IEnumerator ShowRoundResultsPopupDelayed(float inDelay)
        {
            yield return new WaitForSeconds(inDelay);
            uiManager.ShowResults();
        }

        private void OnGiftPopupClosed(AJPWWindow window)
        {
            // Unsubscribes so the handler runs once per popup.
            window.OnCloseEvent.RemoveListener(OnGiftPopupClosed);
            _giftPopupOpen = false;
        }

        IEnumerator SpawnPhantoms()
        {
            // Array size follows level, but the loop below fills at most MAX_PHANTOMS slots.
            _phantoms = new PhantomMover[level];
            var candyLoc = candyLocation.none;
            // Quadrant of the candy against the board center; the first matching test wins, so a
            // candy on the vertical center line counts as left and one on the horizontal line
            // counts as upper.
            if (candyPosition.x <= boardCenter.x && candyPosition.z >= boardCenter.z)
            {
                candyLoc = candyLocation.upperLeft;
            }
            else if (candyPosition.x <= boardCenter.x && candyPosition.z <= boardCenter.z)
            {
                candyLoc = candyLocation.lowerLeft;
            }
            else if (candyPosition.x >= boardCenter.x && candyPosition.z >= boardCenter.z)
            {
                candyLoc = candyLocation.upperRight;
            }
            else if (candyPosition.x >= boardCenter.x && candyPosition.z <= boardCenter.z)
            {
                candyLoc = candyLocation.lowerRight;
            }

            for (int i = 0; i < level && i < MAX_PHANTOMS; ++i)
            {
                if (gameState == EgameState.gameRunning)
                {
                    // Phantoms enter from one of the two edges far from the candy, chosen with
                    // even odds, e.g. a candy in the upper left sends them in from the bottom or
                    // right edge.
                    switch (candyLoc)
                    {
                        case candyLocation.upperLeft:
                            //one of two
                            if (Random.Range(0, 2) == 0)
                            {
                                anywhereOnBottom();
                            }
                            else
                            {
                                anywhereOnRight();
                            }

                            break;
                        case candyLocation.lowerLeft:
                            //one of two
                            if (Random.Range(0, 2) == 0)
                            {
                                anywhereOnTop();
                            }
                            else
                            {
                                anywhereOnRight();
                            }
                            break;
                        case candyLocation.upperRight:
                            //one of two
                            if (Random.Range(0, 2) == 0)
                            {
                                anywhereOnBottom();
                            }
                            else
                            {
                                anywhereOnLeft();
                            }
                            break;
                        case candyLocation.lowerRight:
                            //one of two
                            if (Random.Range(0, 2) == 0)
                            {
                                anywhereOnTop();
                            }
                            else
                            {
                                anywhereOnLeft();
                            }
                            break;
                    }

                    // Spawn point sits borderWidth outside the board on that edge, at a random
                    // spot along it.
                    PhantomMover p = Instantiate(phantom, new Vector3(_phantomSpawnX, 0f, _phantomSpawnZ), Quaternion.identity);
                    p.transform.parent = _level.transform;
                    _phantoms[i] = p;
                }
                else
                {
                    // While not running, the slot is retried after the delay instead of skipped,
                    // so pausing holds back spawning without losing phantoms.
                    i--;
                }

                // The delay is read on every pass, so a change to _currentDelayTime takes effect
                // mid-level.
                yield return new WaitForSeconds(_currentDelayTime);
            }
        }

        /// <summary>
        /// The anywhereOn helpers fix one coordinate just past an edge and pick the other at random
        /// along that edge.
        /// </summary>
        void anywhereOnTop()
        {
            randomHorizontal();
            _phantomSpawnZ = _topBoundary + borderWidth;
        }

        void anywhereOnBottom()
        {
            randomHorizontal();
            _phantomSpawnZ = _bottomBoundary - borderWidth;
        }

        void anywhereOnRight()
        {
            _phantomSpawnX = _rightBoundary + borderWidth;
            randomVerticle();
        }

        void anywhereOnLeft()
        {
            _phantomSpawnX = _leftBoundary - borderWidth;
            randomVerticle();
        }

        void randomHorizontal()
        {
            _phantomSpawnX = Random.Range(_leftBoundary, _rightBoundary);
        }

        void randomVerticle()
        {
            _phantomSpawnZ = Random.Range(_bottomBoundary, _topBoundary);
        }

        IEnumerator lightSetup()
        {
            lights.Clear();
            for (int i = 0; i < level && i < MAX_PHANTOMS; i++)
            {
                // Spacing resets for each light because spawnALight shrinks it while searching.
                _currentPrefabRange = prefabRange;
                spawnALight();
                // Lights appear at 0.175 of the phantom delay, e.g. about 0.44 seconds apart at
                // the 2.5 start.
                yield return new WaitForSeconds(_currentDelayTime * 0.175f);
            }
        }

        void spawnALight()
        {
            // Picks a random point and retries recursively until it clears the candy by
            // prefabRange and every existing light by the current spacing.
            Vector3 p = new Vector3(Random.Range(_leftBoundary, _rightBoundary), 0, Random.Range(_bottomBoundary, _topBoundary));
            if (Vector3.Distance(p, candyPosition) < prefabRange)
            {
                spawnALight();
            }
            else
            {
                for (int i = 0; i < lights.Count; ++i)
                {
                    // Distance is measured to each light's holder, which sits at the point chosen
                    // for that light.
                    if (Vector3.Distance(p, lights[i].transform.parent.position) < _currentPrefabRange)
                    {
                        // Each clash shrinks the spacing by a twentieth of prefabRange, e.g. 1.25
                        // drops by 0.0625 per retry, so after 20 clashes the light check passes
                        // and a crowded board still gets a point.
                        _currentPrefabRange -= (prefabRange / 20);
                        spawnALight();
                        return;
                    }
                }

                // The holder carries the position and sits under the level holder, so the trap is
                // destroyed with the level.
                GameObject lightHolder = new GameObject("lightHolder");
                PhantomKiller l = Instantiate(lightTrap);
                lightHolder.transform.position = p;
                l.transform.parent = lightHolder.transform;
                lightHolder.transform.parent = _level.transform;
                lights.Add(l);
            }
        }

        enum candyLocation
        {
            upperLeft, lowerLeft, upperRight, lowerRight, none
        };

        protected override void OnGlobalQuitConfirmationOpened()
        {
            // Saves the state before pausing so a cancelled quit resumes where play was.
            _savedWhilePaused = gameState;
            gameState = EgameState.gamePaused;
        }

        protected override void OnGlobalQuitConfirmationClosed(string s)
        {
            // Any answer other than btn_yes restores the saved state.
            if (s == "btn_yes")
            {
                ExitGame();
            }
            else
            {
                gameState = _savedWhilePaused;
            }
        }
    }
}
