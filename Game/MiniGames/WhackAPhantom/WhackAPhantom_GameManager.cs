/*
 * Runs one timed round of whack-a-phantom. StartGame builds one mole per hole and resets the
 * round. Then, while gameState is gameRunning, Update counts the clock down, activates groups of
 * holes from a chosen schedule, and turns touches into queued hole hits. Queued hits are processed
 * one per frame through WhackAPhantom_Hole.HoleHit, which calls back into ScoreHit while that hole
 * is still at the head of the queue. When the clock reaches zero and no mole is hittable, the
 * score and ticket payout go to the UI manager's results coroutine. Any other state freezes the
 * clock, the schedule and touch input.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MiniGames;
using UnityEngine;
using UnityEngine.UI;

namespace MiniGames.WhackAPhantom
{
    public class  WhackAPhantom_GameManager : MiniGameBase<WhackAPhantom_GameManager, WhackAPhantom_ChartData>
    {
        #region Public variables
        public WhackAPhantom_GameData_Scriptable gameData;                                 // link to the level data
        public WhackAPhantom_UIManager    uiManager;
        public Camera  gameCamera;
        public WhackAPhantom_Mole  mole;
        public WhackAPhantom_Hole[]  holes;

        public float gameLength = 45f;
        public int gameIndex = -1;  //start with a random game - must be between 0 and number of games - this is for editor testing only

        public float shakeTime = 0.5f;
        public float shakeIntensity = 0.5f;
        public int shakeVibrato = 10;

        public bool firstTime {get; set;}
        public int ticketsWon {get; set;}
        public EgameState gameState {get; set;}

        public enum EgameState
        {
            title,
            gameRunning,
            gamePaused,
            results
        }

        #endregion

        #region private and protected variables

        /// <summary>
        /// _gameTimer holds the exact remaining time as a float. _secondsLeft holds its truncated
        /// whole seconds and only drops when _gameTimer falls below it; the timer label and timer
        /// sounds follow _secondsLeft.
        /// </summary>
        private float _gameTimer;
        /// <summary>
        /// Counts down the delay before the next schedule step; each step's delay is measured from
        /// the previous step's activation, not from the start of the round.
        /// </summary>
        private float _progressionTimer;
        private float _frameTime;
        private int _activeTilesTileCount;

        private int _secondsLeft;
        private int _gameGems;
        private int _scoreMultiplier;
        private int _progressionIndex;
        private int _gameIndex;
        /// <summary>
        /// Scratch loop counters shared by Update, noActiveMoles and PauseAnims.
        /// </summary>
        private int _tileIndex;
        private int _phantomIndex;
        private int _phantomType;
        private int _score;
        private int _scoreCounter;
        private int _highScore;
        
        private Ray ray;
        private WhackAPhantom_GameData.Games _theGame;
        private List<WhackAPhantom_GameData.Tiles> _gameTiles;
        private WhackAPhantom_GameData.Tiles _activeTiles;
        private WhackAPhantom_GameData.Tile _aTileHole;
        private WhackAPhantom_Mole _hitMole;
        private WhackAPhantom_Hole _hitHole;
        /// <summary>
        /// FIFO of holes touched but not yet scored; a hole is in it at most once because hitHole
        /// sets the hole's hit flag and HoleHit clears it.
        /// </summary>
        private List<WhackAPhantom_Hole> _hitHoles;
        
        #endregion

        #region manager functions

        protected override void StartGame()
        {
            //called from the base class when the game starts
            base.StartGame();
            firstTime = true;
            _hitHoles = new List<WhackAPhantom_Hole>();
            _gameTiles = gameData.tiles;
            // Loaded before ResetGame, which writes it to the HUD high-score label.
            _highScore = MiniGameUserData.WhackAPhantom.GetHighScore();

            // The coroutine builds moles one per frame, so ResetGame and the ask-to-play popup run
            // before most holes have a mole; play waits anyway, since gameState defaults to title
            // until the popup flow sets gameRunning.
            StartCoroutine(setUpBoard());
            ResetGame();
            uiManager.ShowAskToPlay();
        }

        /// <summary>
        /// Restores the clock, HUD labels, multiplier and per-hit value, then picks a schedule and
        /// arms its first step's delay. Step 0 is read unconditionally, so the chosen schedule
        /// needs at least one step.
        /// </summary>
        public void ResetGame()
        {
            WhackAPhantom_Audio.RestartMusic();
            _gameTimer = gameLength;
            _secondsLeft = (int)gameLength;
            uiManager.lbl_timerUI.text = gameLength.ToString();
            uiManager.lbl_mainHUD_score.text = "0";
            uiManager.lbl_mainHUD_hiScore.text = _highScore.ToString();
            _scoreMultiplier = 1;
            _scoreCounter = data.scoreBase;
            _score = 0;
            // Random.Range with int arguments excludes the upper bound, so a random pick lands in
            // 0 to games.Count - 1; any value other than -1 is used directly as the index.
            _gameIndex = gameIndex == -1 ? Random.Range(0, gameData.games.Count) : gameIndex;
            _theGame = gameData.games[_gameIndex];
            _progressionIndex = 0;
            _progressionTimer = _theGame.game[0].delay;
        }

        /// <summary>
        /// Clones the mole prefab under each hole and links hole and mole both ways. Each clone is
        /// left inactive with type NONE until activate is called.
        /// </summary>
        IEnumerator setUpBoard()
        {
            //instantiate moles and position them in the holes
            for(int i = 0; i < holes.Length; i++)
            {
                _hitMole = Instantiate(mole, holes[i].transform, false);
                _hitMole.hole = holes[i];
                holes[i].mole = _hitMole;
                _hitMole.phantomType = WhackAPhantom_Mole.EPhantomType.NONE;
                _hitMole.init();
                _hitMole.gameObject.SetActive(false);
                yield return null;
            }
        }

        public void Exit()
        {
            UnPause();
            ExitGame();
        }

        /// <summary>
        /// The score is scaled by data.payoutAdjustment and truncated toward zero: a score of 250
        /// with an adjustment of 0.1 gives 25 tickets.
        /// </summary>
        public int TicketsToAward()
        {
            return (int)((float)_score * data.payoutAdjustment);
        }

        public void AwardTickets(int inTicketsToAward)
        {
            // Zero or negative amounts never reach GiveGems.
            if(inTicketsToAward > 0)
            {
                GiveGems(inTicketsToAward);
            }
        }

        void Update()
        {
            if(gameState != EgameState.gameRunning)
            {
                //if game is not running - return
				return;	
            }

            // Only the oldest queued hole is scored each frame. HoleHit must run before RemoveAt,
            // because ScoreHit reads the mole from _hitHoles[0].
            if(_hitHoles.Count > 0)
            {
                //score any holes that have been hit and waiting queued in _hitholes list
                _hitHoles[0].HoleHit();
                _hitHoles.RemoveAt(0);
            }

            //check for player hits on the holes
            for (int i = 0; i < Input.touchCount; i++) {
                if (Input.GetTouch(i).phase.Equals(TouchPhase.Began)) {
                    ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
			    	var hit = new RaycastHit();
                    if (Physics.Raycast(ray, out hit))
                    {
                        //check for a hole or a mole hit
                        _hitHole = hit.transform.GetComponentInChildren<WhackAPhantom_Hole>();
                        if(_hitHole)
                        {
                            //hole hit
                            hitHole(_hitHole);
                        }else{
                            _hitMole = hit.transform.GetComponentInChildren<WhackAPhantom_Mole>();
                            if(_hitMole)
                            {
                                //mole hit
                                hitHole(_hitMole.hole);
                            }
                        }
                    }
                }
            }

            // At zero the clock and schedule stop advancing, but queued hits still score and
            // touches still register. The round ends only when the queue is empty and every mole
            // has finished lowering. Switching to results makes the next Update return at the top,
            // so the results coroutine starts once.
            if(_secondsLeft == 0)
            {
                //stop game if timer is 0 and no active moles
                if(_hitHoles.Count == 0 && noActiveMoles())
                {
                    gameState = EgameState.results;
                    StartCoroutine(uiManager.ShowResults(_score, TicketsToAward()));
                }
                return;
            }

            _frameTime = Time.deltaTime;

            _gameTimer -= _frameTime;
            // With a 45 second round, a _gameTimer of 44.98 is below 45, so _secondsLeft becomes
            // 44; frames from there down to 44.0 leave it alone. The label comparison means each
            // new whole second plays its sound once.
            if(_gameTimer < _secondsLeft)
            {
                _secondsLeft = (int)_gameTimer;
                if(uiManager.lbl_timerUI.text != _secondsLeft.ToString())
                {
                    // _secondsLeft becomes 0 as soon as _gameTimer falls below 1, so the round
                    // stops with up to one second of float time left.
                    if(_secondsLeft == 0)
                    {
                        WhackAPhantom_Audio.PlayTimesUp();
                    }
                    else if(_secondsLeft <= 10)
                    {
                        WhackAPhantom_Audio.PlayTimerTick();
                    }
                }
                uiManager.lbl_timerUI.text = _secondsLeft.ToString();
                if(_secondsLeft <= 10)
                {
                    UIUtils.PlayTweenGroup(uiManager.obj_timerUI, (int)WhackAPhantomTween.TimerTick, true, true	, -1f, false, -1f, -1f);
                }
            }

            _progressionTimer -= _frameTime;

            // Each schedule step names a tile set in gameData.tiles and the delay before it fires,
            // and every hole in that set activates together. Once the last step fires,
            // _progressionIndex equals the count and no more groups appear, even if time remains.
            if(_progressionTimer <= 0 && _progressionIndex < _theGame.game.Count)
            {
                bool goodEnter = false;
                bool evilEnter = false;
                bool goldenEnter = false;

                //activate new tile holes
                _activeTiles = _gameTiles[_theGame.game[_progressionIndex++].tileIndex];
                _tileIndex = 0;
                _activeTilesTileCount = _activeTiles.tile.Count;

                while(_tileIndex < _activeTilesTileCount)
                {
                    _aTileHole = _activeTiles.tile[_tileIndex];
                    // The cast goes by enum position: 0 Black, 1 Red, 2 Yellow, 3 NONE. Any type
                    // other than Red or Yellow counts as a good entry for the sound.
                    var actPhant = (WhackAPhantom_Mole.EPhantomType)_aTileHole.phantomType;
                    holes[_aTileHole.holeIndex].mole.activate(actPhant);
                    if(actPhant == WhackAPhantom_Mole.EPhantomType.Red) evilEnter = true;
                    else if(actPhant == WhackAPhantom_Mole.EPhantomType.Yellow) goldenEnter = true;
                    else goodEnter = true;
                    _tileIndex++;
                }

                // Each entry sound plays at most once per step, however many moles of that kind
                // rise.
                if(goodEnter) WhackAPhantom_Audio.PlayEnter();
                if(evilEnter) WhackAPhantom_Audio.PlayEnterElec();
                if(goldenEnter) WhackAPhantom_Audio.PlayEnterGold();

                //calculate delay for next tile activation
                if(_progressionIndex < _theGame.game.Count)
                {
                    _progressionTimer = _theGame.game[_progressionIndex].delay;
                }
            }

        }

        /// <summary>
        /// Returns false as soon as any mole is still hittable; canBeHit stays true from activate
        /// until the mole is hit or finishes lowering. It overwrites the shared loop counters, but
        /// Update calls it only on a path that returns before the tile loop.
        /// </summary>
        bool noActiveMoles()
        {
            _tileIndex = 0;
            _activeTilesTileCount = holes.Length;

            while(_tileIndex < _activeTilesTileCount)
            {
                if(holes[_tileIndex].mole.canBeHit)
                {
                    return false;
                }
                _tileIndex++;
            }
            return true;
        }

        /// <summary>
        /// A second touch on the same hole before it is scored is ignored, so multi-touch on one
        /// hole in the same frame queues it once.
        /// </summary>
        void hitHole(WhackAPhantom_Hole inHole)
        {
            if(inHole.hit)
            {
                //hit registered  - bail
                return;
            }
            inHole.hit = true;

            //store the hole so that the points can be scored/calculated on the update
            _hitHoles.Add(inHole);
        }

        /// <summary>
        /// Yellow raises the multiplier before scoring; Red resets the per-hit value and
        /// multiplier, shakes the camera and scores nothing. With scoreBase 10 and scoreIncrement
        /// 5: Black scores 10 (next value 15), then Yellow makes the multiplier 2 and scores 30
        /// (next 20), then Black scores 40; a Red then returns to 10 x1.
        /// </summary>
        public void ScoreHit()
        {
            _hitMole = _hitHoles[0].mole;
            if(_hitMole.phantomType == WhackAPhantom_Mole.EPhantomType.Yellow)
            {
                _scoreMultiplier++;
            }
            else if(_hitMole.phantomType == WhackAPhantom_Mole.EPhantomType.Red)
            {
                _scoreCounter = data.scoreBase;
                _scoreMultiplier = 1;
                DG.Tweening.ShortcutExtensions.DOShakePosition(gameCamera.transform, shakeTime, Vector3.one * shakeIntensity, shakeVibrato, 90, false, true).SetEase(Ease.OutSine);
            }
            if(_hitMole.phantomType != WhackAPhantom_Mole.EPhantomType.Red)
            {
                if(_scoreMultiplier > 1)
                {
                    uiManager.ShowPointBurst(new Vector3(_hitMole.mTrans.position.x, _hitMole.raisedPosition.y, _hitMole.mTrans.position.z), _scoreCounter, _scoreMultiplier);
                }
                else
                {
                    uiManager.ShowPointBurst(new Vector3(_hitMole.mTrans.position.x, _hitMole.raisedPosition.y, _hitMole.mTrans.position.z), _scoreCounter);
                }
                _score += _scoreCounter * _scoreMultiplier;
                _scoreCounter += data.scoreIncrement;
                uiManager.lbl_mainHUD_score.text = _score.ToString();
                UIUtils.PlayTweenGroup(uiManager.grp_mainHUD_score, (int)WhackAPhantomTween.HUDScore, true, true, -1f, false, -1f, -1f);
                // A new best is saved on every hit that exceeds it, not only at round end.
                if(_score > _highScore)
                {
                    _highScore = _score;
                    uiManager.lbl_mainHUD_hiScore.text = _highScore.ToString();
                    UIUtils.PlayTweenGroup(uiManager.grp_mainHUD_score, (int)WhackAPhantomTween.HUDHiScore, true, true, -1f, false, -1f, -1f);
                    MiniGameUserData.WhackAPhantom.SetHighScore(_highScore);
                }
            }
        }

        /// <summary>
        /// Only moles still hittable have their animator toggled; a mole already hit keeps
        /// animating.
        /// </summary>
        public void PauseAnims(bool inPause)
        {
            _tileIndex = 0;
            _activeTilesTileCount = holes.Length;
            while(_tileIndex < _activeTilesTileCount)
            {
                if(holes[_tileIndex].mole.canBeHit)
                {
                    holes[_tileIndex].mole.PauseAnim(inPause);
                }
                _tileIndex++;
            }
        }
        #endregion
    }
}
