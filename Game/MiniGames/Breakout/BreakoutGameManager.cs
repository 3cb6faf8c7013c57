/*
 * Runs one Breakout session inside the mini-game framework. On start it rescales the top-level UI
 * roots, locks rotation and shows the title screen. SetUpLevel then fades in, resets score and
 * lives, can show a level info popup, and plays a 3-2-1-Go countdown before the ball launches.
 * During play, the block, enemy, powerup and ball-fall callbacks update score and lives, while
 * self-chaining coroutines spawn enemies on timers that freeze while paused. Clearing all blocks
 * or losing the last life ends the level, awards gems and saves progress. Exit restores the
 * physics and UI settings saved earlier.
 */
using System;
using FENSANOR.NGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.Breakout
{
    public class BreakoutGameManager : MiniGameBase<BreakoutGameManager, BreakoutGameData>
    {
        /// <summary>
        /// Session phases. gamePaused makes chq return zero, so every countdown and spawn timer
        /// that ticks through chq stops advancing.
        /// </summary>
        public enum EgameState
        {
            gameChallengeInfo = 0,
            gameRunning,
            levelOver,
            title,
            levelSelect,
            gamePaused,

        }

        /// <summary>
        /// Tween group ids passed to UIUtils.PlayTweenGroup for the info, countdown and in-game UI
        /// animations.
        /// </summary>
        const int TweenInfoTitleShow = 7300;
        const int TweenCountdownShow = 10;
        const int TweenIngameShow = 3006;
        const int TweenIngameShowScore = 3002;

        public EgameState gameState { get; set; }

        public Camera gameCamera; // tmp.

        public int startingLives = 3;

        [Header("Power Up Controls")]
        public float minPowerupDelay = 10.0f;
        public float maxPowerupDelay = 20.0f;
        public float powerballTime = 10.0f;

        public BreakoutData_Scriptable allLevelsData;
        public BreakoutData.BreakoutLevelData currentLevelData { get; set; }

        public int Lives { get; set; }
        public int LevelsUnlocked { get; set; }  // Level up to which levels are unlocked

        public BreakoutLevelManager levelManager;
        public BreakoutInputHandler inputHandler;
        public BreakoutUIManager uiManager;

        public bool disableStuff = true;

        public int gameTotalGemsEarned { get; set; }

        float _fadeInTime = 0.5f;
        float _fadeOutTime = 0.5f;

        /// <summary>
        /// Seconds left before the next destroyed block may drop a powerup. It counts down in
        /// Update and is refilled with a random value between minPowerupDelay and maxPowerupDelay.
        /// </summary>
        float _powerupDelay;
        int _score;
        /// <summary>
        /// Combo counter for the current life. It is reset on each new life, and HitBlock uses it
        /// to scale the points for successive blocks.
        /// </summary>
        int _blocksHitOnLife;

        /// <summary>
        /// Physics values captured in SetPhysics2DOverrides, so that RestorePhysics2DOverrides can
        /// put back whatever was active before the game changed them.
        /// </summary>
        float _savedFixedTimeStep;
        int _savedVelocityIterations;
        int _savedPositionIterations;

        /// <summary>
        /// Must run before RestorePhysics2DOverrides, because the restore writes back only the
        /// values saved here.
        /// </summary>
        void SetPhysics2DOverrides()
        {
            _savedFixedTimeStep = Time.fixedDeltaTime;
            _savedPositionIterations = Physics2D.positionIterations;
            _savedVelocityIterations = Physics2D.velocityIterations;

            Time.fixedDeltaTime = data.fixedTimeStep;
            Physics2D.positionIterations = data.positionIterations;
            Physics2D.velocityIterations = data.velocityIterations;

        }

        void RestorePhysics2DOverrides()
        {
            Time.fixedDeltaTime = _savedFixedTimeStep;
            Physics2D.positionIterations = _savedPositionIterations;
            Physics2D.velocityIterations = _savedVelocityIterations;
        }
        public override void UAwake()
        {
            base.UAwake();
            // Normally this is toggled by the orientation manager whenever the orientation changes.
            // But this game needs to be locked into LandscapeLeft so if that's all we care about, there's no need to change this on screen orientation change events.
            // Therefore we toggle the AutoRotateScrim ourselves here at start.
            if (uiManager)
            {
                uiManager.ShowAutoRotateScrim();
            }
            // The overrides are applied at wake, and Exit undoes them through
            // RestorePhysics2DOverrides.
            SetPhysics2DOverrides();
        }

        public override void MStart()
        {
            base.MStart();
        }

        protected override void StartGame()
        {
            base.StartGame();
            StartCoroutine(SetupGame());

        }
        /// <summary>
        /// Parallel lists with matching indexes: each UIRoot's original manualHeight is stored at
        /// the same index, so RestoreAutoRotateAndExitGame can restore the heights pairwise.
        /// </summary>
        List<UIRoot> _coreRoot = new List<UIRoot>();
        List<int> _savedManualHeight = new List<int>();

        IEnumerator SetupGame()
        {
            var roots = FindObjectsOfType<UIRoot>();
            for (var i = 0; i < roots.Length; i++)
            {
                // Only parentless roots are changed. Example: a saved manualHeight of 720 becomes
                // FloorToInt(1.7777778 * 720) = 1280.
                if (roots[i].transform.parent == null)
                {
                    _coreRoot.Add(roots[i]);
                    _savedManualHeight.Add(roots[i].manualHeight);
                    roots[i].manualHeight = Mathf.FloorToInt(1.7777778f * _savedManualHeight[_savedManualHeight.Count - 1]);
                }
            }

            yield return new WaitForSeconds(0.25f);

            // The waits on either side give the UI a moment to settle around the rotation lock
            // before the title shows and the scrim raised in UAwake is hidden.
            SharedUtils.EnableAutoRotate(false, true, ScreenOrientation.Unknown, null);

            yield return new WaitForSeconds(0.5f);

            // Takes the higher of the in-memory unlock count and the saved one, then raises it
            // further if the level manager already points past it.
            LevelsUnlocked = Mathf.Max(LevelsUnlocked, MiniGameUserData.Breakout.GetHighestLevelUnLocked());

            if (levelManager.currentLevelIndex > LevelsUnlocked)
            {
                LevelsUnlocked = levelManager.currentLevelIndex;
            }
            uiManager.SetupLevelSelectScreen(allLevelsData.levels.Length, LevelsUnlocked);
            // Highest point at which a destroyed block dropper may leave a block. It is the bottom
            // edge of levelTop minus three rows. Example: y 10, scale 1 and rowHeight 0.5 give 10
            // - 0.5 - 1.5 = 8.
            _maxBlockDropperHeight = levelManager.levelTop.transform.position.y - levelManager.levelTop.transform.localScale.y / 2.0f - levelManager.rowHeight * 3.0f;

            gameState = EgameState.title;
            uiManager.obj_TitleScreen.SetActive(true);

            uiManager.HideAutoRotateScrim();
        }


        /// <summary>
        /// Reads currentLevelData in showLevelInfo, so the level data must be assigned before this
        /// is called.
        /// </summary>
        public void SetUpLevel()
        {
            gameState = EgameState.gameChallengeInfo;

            StartCoroutine(fadeIn());
            levelManager.SetupLevel();
            // Lowest block-drop height, six rows above the paddle's start. Example: a start y of
            // -8 and rowHeight 0.5 give -5, so drops happen only strictly between -5 and the
            // maximum.
            _minBlockDropperHeight = inputHandler.paddle.startPositionY + levelManager.rowHeight * (float)6;

            // Score and the per-type hit counters start from zero on every level, and lives go
            // back to startingLives.
            _score = _blocksHit = _phantomsHit = _batsHit = _protosHit = 0;
            Lives = startingLives;
            uiManager.lbl_lives.text = Lives.ToString();
            uiManager.lbl_score.text = _score.ToString();

            _powerupsCaught = 0;

            StartCoroutine(showLevelInfo());
        }

        int _protosHit, _batsHit, _phantomsHit, _blocksHit, _powerupsCaught;

        /// <summary>
        /// Waits half the fade before showing anything. The info popup appears only while
        /// LevelsUnlocked is 0, and the coroutine polls each frame until something deactivates the
        /// popup.
        /// </summary>
        IEnumerator showLevelInfo()
        {
            yield return new WaitForSeconds(_fadeInTime / 2.0f);
            if (LevelsUnlocked == 0)
            {
                UIUtils.PlayTweenGroup(uiManager.pop_infoTitleScreen, TweenInfoTitleShow, true, true);
                uiManager.pop_infoTitleScreen.SetActive(true);

                while (uiManager.pop_infoTitleScreen.activeSelf) { yield return null; }
            }

            yield return new WaitForSeconds(0);
            _blocksHitOnLife = 0;
            inputHandler.gameObject.SetActive(true);
            // Each level gets fresh copies of its enemy counts, because EnemySpawner decrements
            // these copies as it spawns.
            _numberOfBouncyEnemies = currentLevelData.numberOfBouncyEnemies;
            _numberOfFloatyEnemies = currentLevelData.numberOfFloatyEnemies;
            _enemySpawning = _firstEnemySpawned = false;

            StartCoroutine(show321go());

        }

        float _minBlockDropperHeight, _maxBlockDropperHeight;

        /// <summary>
        /// Frame time that stops while paused. Every wait loop that adds this value freezes during
        /// the quit confirmation and resumes where it left off.
        /// </summary>
        float chq()
        {
            return (gameState == EgameState.gamePaused) ? 0.0f : Time.deltaTime;
        }
        float _secondsBeforeFirstEnemy, _secondsBetweenEnemies;
        int _numberOfBouncyEnemies, _numberOfFloatyEnemies;
        bool _firstEnemySpawned, _enemySpawning;
        /// <summary>
        /// Shows each of 3, 2, 1 and Go for one unpaused second, so the countdown takes about four
        /// seconds of play time. Only then does setGameRunning start the ball, and all the
        /// countdown popups are hidden afterwards.
        /// </summary>
        IEnumerator show321go()
        {
            uiManager.pop_321Go.SetActive(true);

            uiManager.pop_321Go_3.SetActive(true);
            BreakoutAudio.Text321();
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_3, TweenCountdownShow, true, true);
            float t = 0.0f;
            while (t < 1.0f)
            {
                yield return null;
                t += chq();
            }
            BreakoutAudio.Text321();
            uiManager.pop_321Go_2.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_2, TweenCountdownShow, true, true);
            t = 0.0f;
            while (t < 1.0f)
            {
                yield return null;
                t += chq();
            }

            BreakoutAudio.Text321();
            uiManager.pop_321Go_1.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_1, TweenCountdownShow, true, true);
            t = 0.0f;
            while (t < 1.0f)
            {
                yield return null;
                t += chq();
            }

            BreakoutAudio.TextGo();
            uiManager.pop_321Go_Go.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_Go, TweenCountdownShow, true, true);
            t = 0.0f;
            while (t < 1.0f)
            {
                yield return null;
                t += chq();
            }

            setGameRunning();
            uiManager.pop_321Go.SetActive(false);
            uiManager.pop_321Go_3.SetActive(false);
            uiManager.pop_321Go_2.SetActive(false);
            uiManager.pop_321Go_1.SetActive(false);
            uiManager.pop_321Go_Go.SetActive(false);
        }

        void setGameRunning()
        {
            uiManager.obj_IngameUI.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.obj_IngameUI, TweenIngameShow, true, true);
            UIUtils.PlayTweenGroup(uiManager.obj_IngameUI_Score, TweenIngameShowScore, true, true);
            _powerupDelay = UnityEngine.Random.Range(minPowerupDelay, maxPowerupDelay);

            // The flag is cleared first because StopAllCoroutines in BallFell can kill a spawner
            // mid-wait and leave the flag set. If it stayed set, the new EnemySpawner would do
            // nothing and no enemies would appear after a lost life.
            _enemySpawning = false;
            // A level that already spawned waits secondsBetweenEnemies and a fresh one waits
            // secondsBeforeFirstEnemy.
            StartCoroutine(EnemySpawner(_firstEnemySpawned ? currentLevelData.secondsBetweenEnemies : currentLevelData.secondsBeforeFirstEnemy));

            gameState = EgameState.gameRunning;

            levelManager.StartBall();
        }



        /// <summary>
        /// Chains itself. The flag lets only one delay run at a time, so extra calls from enemyHit
        /// or enemyFell during a wait return at once. After the delay it spawns only while the
        /// enemy count is below the level maximum. Reaching the maximum ends the chain until the
        /// next hit or fall starts a new one. Nothing runs while disableStuff is true.
        /// </summary>
        IEnumerator EnemySpawner(float inDelay)
        {
            if (!disableStuff && !_enemySpawning)
            {
                _firstEnemySpawned = _enemySpawning = true;
                float t = 0.0f;
                while (t < inDelay)
                {
                    yield return null;
                    t += chq();
                }
                _enemySpawning = false;

                int numEnemies = levelManager.CurrentLevel.GetComponentsInChildren<BreakoutEnemy>().Length;
                if (numEnemies < currentLevelData.maxNumberEnemiesOnScreen)
                {
                    // The count is checked before it is decremented, so a count of 2 yields two
                    // bouncy spawns, then floaty ones, then block droppers for good. An exhausted
                    // counter keeps going negative but never passes the check again.
                    if (_numberOfBouncyEnemies-- > 0)
                    {
                        levelManager.SpawnEnemyBouncy();
                    }
                    else if (_numberOfFloatyEnemies-- > 0)
                    {
                        levelManager.SpawnEnemyFloaty();
                    }
                    else
                    {
                        levelManager.SpawnEnemyBlockDropper();
                    }



                    StartCoroutine(EnemySpawner(currentLevelData.secondsBetweenEnemies));
                }
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stops all running coroutines, including spawners and countdowns, before showing results,
        /// so none of them can change state after the level ends.
        /// </summary>
        void bo_gameOver(bool inWin)
        {
            gameState = EgameState.levelOver;
            BreakoutAudio.StopLoopingAudio();
            StopAllCoroutines();
            uiManager.obj_IngameUI.SetActive(false);
            inputHandler.gameObject.SetActive(false);
            var gemsEarned = AwardGemsFromScore();

            if (inWin)
            {
                // hide next button if last level
                if (levelManager.currentLevelIndex == allLevelsData.levels.Length - 1)
                {
                    uiManager.obj_levelResults_btn_next.SetActive(false);

                }
                else
                {
                    uiManager.obj_levelResults_btn_next.SetActive(true);
                }

                // Unlocks the next level. Example: winning index 4 makes LevelsUnlocked at least
                // 5, and that value is saved.
                LevelsUnlocked = Mathf.Max(levelManager.currentLevelIndex + 1, LevelsUnlocked);
                MiniGameUserData.Breakout.SetHighestLevelUnLocked(LevelsUnlocked);

                var wooIndex = -1;
                // prizeLevels holds 1-based level numbers, so index 4 matches an entry of 5 if
                // that prize is unclaimed. When several entries match, the last one is used.
                for (var i = 0; i < data.prizeLevels.Length; i++)
                {
                    if (((levelManager.currentLevelIndex + 1) == data.prizeLevels[i]) && !MiniGameUserData.Breakout.GetPrizeLevelCompleted(i))
                    {
                        wooIndex = i;
                    }
                }

                if (wooIndex >= 0)
                {
                    // show reward
                    StartCoroutine(WaitForGiftPopup(wooIndex, _score, gemsEarned));
                }
                else
                {
                    StartCoroutine( ShowRoundResultsPopupDelayed(1.0f, _score, gemsEarned));
                }
            }
            else
            {
                uiManager.ShowLevelFail( _score, gemsEarned );
            }

            SendAchievementUpdate(LevelsUnlocked, false, new string[0]);
		}

        /// <summary>
        /// Uses integer division, so any remainder is dropped. Example: a score of 1250 with a
        /// denominator of 100 awards 12 gems.
        /// </summary>
        int AwardGemsFromScore()
        {
            var gemsEarned = _score / data.scoreToGemsDenominator;
            GiveGems(gemsEarned);
            gameTotalGemsEarned += gemsEarned;
            return gemsEarned;
        }

        void OnGiftPopupClosed(AJPWWindow window)
        {
            // Removes the listener so that later closes of the same window cannot run this again.
            window.OnCloseEvent.RemoveListener(OnGiftPopupClosed);
            _giftPopupOpen = false;
        }

        bool _giftPopupOpen;
        /// <summary>
        /// Marks the prize claimed before the popup appears. It then polls the window manager for
        /// up to about five seconds of frame time, waits until OnGiftPopupClosed clears the flag,
        /// and then shows the results. If no popup is found, it goes straight to the results.
        /// </summary>
        IEnumerator WaitForGiftPopup(int inLevelRewardIndex, int inScore, int inGemsEarned)
        {
            yield return new WaitForSeconds( 0.5f );
            MiniGameUserData.Breakout.SetPrizeLevelCompleted( inLevelRewardIndex );
            
            var timer = 0.0f;
            UI_Popup_Gift giftPopup = null;
            while (giftPopup == null && timer <= 5.0f)
            {
                timer += Time.deltaTime;
                giftPopup = CALRELIAWindowManager.GetWindow( "UI_Popup_Gift" ) as UI_Popup_Gift;
                if (giftPopup)
                {
                    _giftPopupOpen = true;
                    giftPopup.OnCloseEvent.AddListener( OnGiftPopupClosed );
                }
                else
                {
                    yield return null;
                }
            }

            if (giftPopup != null)
            {
                yield return new WaitWhile( () => _giftPopupOpen == true );
            }

            StartCoroutine( ShowRoundResultsPopupDelayed( 0.5f, inScore, inGemsEarned));
        }

        IEnumerator ShowRoundResultsPopupDelayed(float inDelay, int inScore, int inGems)
        {
            yield return new WaitForSeconds( inDelay );
            uiManager.ShowLevelWin( inScore, inGems );
        }

        public void CleanupLevel()
        {
            StopAllCoroutines();
            BreakoutAudio.PowerupFlameDestroy();
            Destroy(levelManager.CurrentLevel);
        }

        public void Exit()
        {
            // Stop music while we still have the windowSceneData from Setup (stop automatically has no windowSceneData)
            MiniGameAudioBase.StopMusic();
            // UnPause runs before the physics restore and the exit coroutine, so the exit proceeds
            // unpaused.
            UnPause();
            RestorePhysics2DOverrides();
            StartCoroutine(RestoreAutoRotateAndExitGame());
        }

        /// <summary>
        /// Raises the scrim before the UI heights are restored. The heights return by index from
        /// the lists filled in SetupGame, and then the UI is cleaned up and the game exits.
        /// </summary>
        IEnumerator RestoreAutoRotateAndExitGame()
        {
            if (uiManager)
            {
                uiManager.ShowAutoRotateScrim();
            }
            yield return new WaitForSeconds(0.25f);

            for (var i = 0; i < _coreRoot.Count; i++)
            {
                _coreRoot[i].manualHeight = _savedManualHeight[i];
            }
            uiManager.cleanup();
            ExitGame();
        }


        IEnumerator fadeIn()
        {
            uiManager.blackScreen.gameObject.SetActive(true);
            // Alpha falls from 1 at a rate of 1/_fadeInTime per second. With 0.5 s, that is about
            // 30 frames at 60 fps, after which the black screen is hidden.
            for (float t = 1.0f; t > 0.0f; t -= Time.deltaTime / _fadeInTime)
            {

                uiManager.blackScreen.alpha = t;
                yield return null;
            }

            uiManager.blackScreen.gameObject.SetActive(false);
        }


        /// <summary>
        /// Unlike fadeIn, this leaves the black screen active at almost full alpha when it
        /// finishes.
        /// </summary>
        IEnumerator fadeOut()
        {
            uiManager.blackScreen.gameObject.SetActive(true);
            uiManager.blackScreen.alpha = 0.0f;
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _fadeOutTime)
            {

                uiManager.blackScreen.alpha = t;
                yield return null;
            }
        }

        public void BallFell()
        {
            BreakoutAudio.BallFell();

            var balls = levelManager.CurrentLevel.GetComponentsInChildren<BreakoutBall>();
            // When the level holds anything other than exactly one ball, only the sound plays, and
            // no life or reset is affected.
            if (balls.Length != 1)
            {
                // looks like a trick ball fell.
            }
            else
            {
                var powerups = levelManager.CurrentLevel.GetComponentsInChildren<BreakoutPowerup>();
                foreach (var p in powerups)
                {
                    Destroy(p.gameObject);
                }
                var paddle = levelManager.CurrentLevel.GetComponentInChildren<BreakoutPaddle>();
                paddle.GoWide(false);

                var enemies = levelManager.CurrentLevel.GetComponentsInChildren<BreakoutEnemy>();
                foreach (var e in enemies)
                {
                    playFX(e.disappearFX, e.transform.position);
                    Destroy(e.gameObject);
                }

                // Stops pending enemy spawners and other coroutines before the next countdown.
                // setGameRunning later starts a spawner again.
                StopAllCoroutines();
                // Lives is decremented before the check. Example: with 3 starting lives, the third
                // fall reaches 0 and ends the level as a loss.
                uiManager.lbl_lives.text = (--Lives).ToString();

                if (Lives == 0)
                {
                    bo_gameOver(false);
                }
                else
                {
                    gameState = EgameState.gameChallengeInfo;
                    levelManager.NextLife();
                    _blocksHitOnLife = 0;
                    StartCoroutine(show321go());
                }

            }
        }

        public void powerupCaught()
        {
            _powerupsCaught++;
            _score += data.powerupPoints;
        }

        public void ExtraLife()
        {
            uiManager.lbl_lives.text = (++Lives).ToString();
            uiManager.pulseLives();

        }

        public void playFX(ParticleSystem inParticle, Vector2 inPosition)
        {
            if (inParticle)
            {
                ParticleSystem ps = Instantiate<ParticleSystem>(inParticle);
                ps.transform.parent = levelManager.CurrentLevel.transform;
                ps.transform.localPosition = inPosition;
                ps.transform.rotation = Quaternion.identity;
                ps.transform.localScale = Vector2.one;
                // Each effect is parented to the level and removed after its main duration, so
                // clearing the level also clears effects still playing.
                Destroy(ps.gameObject, ps.main.duration);
            }
        }

        public void enemyFell(GameObject go)
        {
            Destroy(go);
            StartCoroutine(EnemySpawner(currentLevelData.secondsBetweenEnemies));
        }

        public void enemyHit(Transform inTrans)
        {
            // Asks for the next spawn at once. The guard in EnemySpawner drops the request if a
            // delay is already running.
            StartCoroutine(EnemySpawner(currentLevelData.secondsBetweenEnemies));
            BreakoutAudio.EnemyDestroyed();
            var enemy = inTrans.GetComponent<BreakoutEnemy>();
            playFX(enemy.disappearFX, inTrans.position);
            Destroy(inTrans.gameObject);



            if (enemy.collidableType == BreakoutData.EBoardData.ENEMY_BOUNCY)
            {
                _protosHit++;
                _score += data.enemyProtoPoints;
            }
            else if (enemy.collidableType == BreakoutData.EBoardData.ENEMY_BLOCKDROPPER)
            {
                _phantomsHit++;
                _score += data.enemyStandardPoints;
                // A block dropper leaves a block only when destroyed strictly between
                // _minBlockDropperHeight and _maxBlockDropperHeight.
                if (inTrans.position.y > _minBlockDropperHeight)
                {
                    if (inTrans.position.y < _maxBlockDropperHeight)
                    {
                        levelManager.SpawnBlock(inTrans.position);
                        BreakoutAudio.BrickDrop();
                    }
                }
            }
            else  // BLOCKFLOATER
            {
                _batsHit++;
                _score += data.enemyBatPoints;
            }
            UpdateScore();
        }





        void UpdateScore()
        {
            uiManager.lbl_score.text = _score.ToString();
            uiManager.pulseScore();
        }

        void Update()
        {
            if (!disableStuff)
            {
                if (gameState == EgameState.gameRunning)
                {
                    // The powerup timer only advances while the game is running and disableStuff
                    // is false. It stops at or below zero until HitBlock spawns a powerup and
                    // refills it.
                    if (_powerupDelay > 0.0f)
                    {
                        _powerupDelay -= Time.deltaTime;
                    }
                }
            }
        }



        /// <summary>
        /// HITSx0 blocks never break. A HITSx2 block turns into HITSx1 and shows one random crack.
        /// Every other type, including HITSx1, is destroyed and scored.
        /// </summary>
        public IEnumerator HitBlock(BreakoutBlock inBlock, Vector2 inPos)
        {
            if (inBlock.collidableType == BreakoutData.EBoardData.HITSx0)
            {
                BreakoutAudio.BrickMetal();
                playFX(levelManager.hitsX0HitFX, inPos);
            }

            else if (inBlock.collidableType == BreakoutData.EBoardData.HITSx2)
            {
                inBlock.collidableType = BreakoutData.EBoardData.HITSx1;
                inBlock.cracks[UnityEngine.Random.Range(0, inBlock.cracks.Length)].SetActive(true);
                BreakoutAudio.BrickGreyCrack();
                yield return null;
            }
            else
            {

                ++_blocksHit;

                // The first block on a life earns blockFirst. Later blocks earn blockAdditional
                // times a count that rises from 1, so the 2nd, 3rd and 4th hits earn
                // blockAdditional times 1, 2 and 3.
                if (_blocksHitOnLife == 0)
                {
                    _score += data.blockFirst;
                    _blocksHitOnLife = 1;
                }
                else
                {
                    _score += data.blockAdditional * _blocksHitOnLife++;
                }

                if (inBlock.collidableType== BreakoutData.EBoardData.BLUE)
                {
                        playFX(levelManager.blueDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.GREEN)
                {
                    playFX(levelManager.greenDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.INDIGO)
                {
                    playFX(levelManager.indigoDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.ORANGE)
                {
                    playFX(levelManager.orangeDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.RED)
                {
                    playFX(levelManager.redDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.VIOLET)
                {
                    playFX(levelManager.violetDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.YELLOW)
                {
                    playFX(levelManager.yellowDisappearFX, inPos);
                }
                else if (inBlock.collidableType == BreakoutData.EBoardData.HITSx1)
                {
                    playFX(levelManager.hitsX2DisappearFX, inPos);
                    BreakoutAudio.BrickGreyShatter();

                }



                // HITSx1 blocks already played their shatter sound above, so the generic destroy
                // sound is skipped for them.
                if (inBlock.collidableType != BreakoutData.EBoardData.HITSx1)
                {
                    BreakoutAudio.BlockDestroyed();

                }

                UpdateScore();
                var pos = inPos;
                Destroy(inBlock.gameObject);
                // Destroy takes effect only at the end of the current frame, so waiting until then
                // stops BlocksGone from still counting this block.
                yield return new WaitForEndOfFrame();
                if (levelManager.BlocksGone())
                {
                    bo_gameOver(true);
                }
                else if (_powerupDelay <= 0.0f)
                {
                    levelManager.SpawnPowerup(pos);
                    _powerupDelay = UnityEngine.Random.Range(minPowerupDelay, maxPowerupDelay);
                }
            }
        }


        EgameState _savedWhilePaused;


        /// <summary>
        /// Saves the state and switches to gamePaused, which freezes every chq-based timer. Input
        /// is also turned off while the dialog is open.
        /// </summary>
        protected override void OnGlobalQuitConfirmationOpened()
        {
            _savedWhilePaused = gameState;
            gameState = EgameState.gamePaused;
            inputHandler.gameObject.SetActive(false);
        }

        protected override void OnGlobalQuitConfirmationClosed(string s)
        {
            // Any close result other than "btn_yes" resumes play with the saved state.
            if (s == "btn_yes")
            {
                Exit();
            }
            else
            {
                // Resume
                gameState = _savedWhilePaused;
                inputHandler.gameObject.SetActive(true);
            }
        }
    }
}
