/*
 * Runs one networked two-player Pushy round. HandleStartMessage reads both players and picks the
 * local side by comparing player1's name with the signed-in user. It then starts InitializeGame,
 * which loads the avatars, wraps each in an input handler and shows the how-to-play popup. Closing
 * the popup, by a click or after autoStartTime, sends "ready". The server's "start" runs the
 * GameBegin countdown, and "goFinished" fixes the server start time and pattern and sets
 * gameRunning. Update then drives the timer and spawns until a fall, a timeout or a leave leads to
 * EndGame, which pays gems by how long the round lasted.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace MiniGames.Pushy
{
    public class PushyGameManager : PVPGameBase<PushyGameManager, PushyGameData>
    {
        [System.Serializable]
        public class Player
        {
            public Transform platformTransform;

            [System.NonSerialized]
            public int playerInfoIndex;
            [System.NonSerialized]
            public int playerId;
        }

        [HideInInspector]
        public bool inviter;
        
        /// <summary>
        /// intro covers the countdown, gameRunning is when the timer and spawns run, halting
        /// follows a fall or a leave, and levelOver is set once scoring starts.
        /// </summary>
        public enum EgameState
        {
            intro,
            gameRunning,
            halting,
            levelOver
        }

        public float zTopBorder = 6f;
        public float zBottomBorder = -6f;
        public float autoStartTime = 10f;

        [HideInInspector]
        public float dTime = .01755448f;
        [SerializeField]
        private float _warmupTime = 5f;
        
        [Tooltip("Where on the board will things 'fall or dive'")]
        public float xTopFall = -6.25f;
        [Tooltip("Where on the board will things 'fall or dive'")]
        public float xBottomFall = -4.25f;

        [Tooltip("For the floating phantoms, where on the board they will be removed")]
        public float xTopRemove = -16f;
        [Tooltip("For the floating phantoms, where on the board they will be removed")]
        public float xBottomRemove = -12f;

        [Tooltip("The Right side of the screen - controls how far the player can go and when phantoms make enter sounds")]
        public float xTopRight = 12.75f;
        [Tooltip("The Right side of the screen - controls how far the player can go and when phantoms make enter sounds")]
        public float xBottomRight = 9f;
        

        public PushyUIManager uiManager;
        public Player player1;
        public Player player2;
        public PushyInputHandler inputHandler;
        public PushyObstacleManager obstacleManager;
        public Camera gameCamera;

        [HideInInspector]
        public float gameTimer;
        
        [HideInInspector]   public PushyInputHandler localPlayer;
        [HideInInspector]   public PushyInputHandler otherPlayer;

        [HideInInspector]   public float wholeFieldWidth;
        [HideInInspector]   public float serverElapsedTime;
        public int bonusGems {get; set;}
        public EgameState gameState {get; set;}
        [System.NonSerialized] public int gameTotalGemsEarned = 0;

        /// <summary>
        /// Seconds shown on the timer. The last shown value is kept so the label and the tick
        /// change once per second.
        /// </summary>
        private int _currentSecondsRemaining;
        private int _lastSecondsRemaining;

        private bool _inviter;
        private bool _howToPlayClosed;
        private bool _otherPlayerLeft;

        private Player _me;
        private Player _opponent;

        private MiniGameAvatarInfo[] _storedPlayerInfo;

        private float _bottomWidth;
        /// <summary>
        /// Seconds on the clock at a fall, which sets the gem reward. SetupGame resets it to 0, and
        /// a timeout leaves that 0 in place.
        /// </summary>
        private int _secondsLeftWhenFell;
        /// <summary>
        /// Server start time in milliseconds, from "goFinished"; move timestamps are measured
        /// against it.
        /// </summary>
        private long _serverStartTime;

        protected override void StartGame()
        {
            base.StartGame();
            // With borders -6 and 6 the width is 12, which GetEdge uses to scale the distance from
            // the bottom.
            _bottomWidth = Mathf.Abs(zBottomBorder);
            wholeFieldWidth = _bottomWidth + zTopBorder;
            UIUtils.PlayTweenGroup(uiManager.obj_timerUI, 3005);
            
            SpoofMiniGameStartForFakeServer();
            CoreSceneMusic.Pause();
        }

        protected override void HandleStartMessage(string[] inParams)
        {
            base.HandleStartMessage(inParams);
            
            ExitGameIfFocusChange = true;
            
            // From index 4 the fields are player1's id, player2's id, then the inventory id and
            // name of player1 and of player2; int.Parse throws on a malformed field.
            int index = 4;
            player1.playerId = int.Parse(inParams [index++]);
            player2.playerId = int.Parse(inParams [index++]);

            _storedPlayerInfo = new MiniGameAvatarInfo[2];

            _storedPlayerInfo[0].avatarInvId = int.Parse(inParams [index++]);
            _storedPlayerInfo[0].userName = inParams [index++];
            _storedPlayerInfo[0].parentToTransform = true;
            _storedPlayerInfo[0].avatarActorDefID = "22111";

            player1.playerInfoIndex = 0;

            _storedPlayerInfo[1].avatarInvId = int.Parse(inParams [index++]);
            _storedPlayerInfo [1].userName = inParams [index++];
            _storedPlayerInfo[1].parentToTransform = true;
            _storedPlayerInfo[1].avatarActorDefID = "22111";

            player2.playerInfoIndex = 1;

            inviter = (_storedPlayerInfo[player1.playerInfoIndex].userName == UserInfo.Me.UserName);

            // Both branches bind slot 0 to player1's platform and slot 1 to player2's; only which
            // Player becomes _me differs.
            if (inviter)
            {
                _me = player1;
                _opponent = player2;

                _storedPlayerInfo[_me.playerInfoIndex].avatarTransform = player1.platformTransform;
                _storedPlayerInfo[_opponent.playerInfoIndex].avatarTransform = player2.platformTransform;
            } else {
                _me = player2;
                _opponent = player1;

                _storedPlayerInfo[_opponent.playerInfoIndex].avatarTransform = player1.platformTransform;
                _storedPlayerInfo[_me.playerInfoIndex].avatarTransform = player2.platformTransform;
            }

            // The opponent's name is set only when a matching user is found.
            UserInfo enemy = UserInfo.GetByUserName(_storedPlayerInfo[_opponent.playerInfoIndex].userName);
            if (enemy != null)
            {
                uiManager.opponentName = enemy.GetUserName(true);
            }

            StartCoroutine(InitializeGame());
        }

        //When the game receives a message, take a specific action
        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            base.HandleMessage(inCmd, inParams);

            switch (inCmd)
            {
                case "start":
                    uiManager.HideWaitingForPlayer();
                    StartCoroutine(GameBegin());
                    break;
                case "goFinished":
                    // inParams[3] is the start time in milliseconds and inParams[4] the pattern
                    // index; Setup must come after the index is set.
                    _serverStartTime = long.Parse(inParams[3]);     //Time when the game officially started
                    obstacleManager.patternIndex = int.Parse(inParams[4]);
                    obstacleManager.Setup();
                    serverElapsedTime = 0;
                    UIUtils.PlayTweenGroup(uiManager.obj_timerUI, 3004);
                    gameState = EgameState.gameRunning;
                    break;
                case "move":
                    // Invariant culture makes the decimal separator read the same in every locale.
                    otherPlayer.OpponentGoHere(new Vector3(float.Parse(inParams[3], System.Globalization.CultureInfo.InvariantCulture),
                                                                0,
                                                                float.Parse(inParams[4], System.Globalization.CultureInfo.InvariantCulture)));
                    // Each move resyncs the clock. For example, a timestamp of 12500 minus a start
                    // of 10000 is 2500 ms, or 2.5 s, so a 30 s round jumps to 27.5 s left.
                    obstacleManager.spawnTime = serverElapsedTime = ((long.Parse(inParams [ 5 ]) - _serverStartTime) * .001f);
                    gameTimer = data.timeToPlay - serverElapsedTime;
                    break;
                case "opponentfell":
                    otherPlayer.opponentFell = true;
                    break;
            }
        }

        public override void DoRematch()
        {
            ResetGame();
            // In fake-server mode, ready goes out at once, and sendReady's simulated "start" then
            // begins the countdown.
            if(NetworkManager.IsFakeServerMode)sendReady();
            uiManager.obj_xButton.SetActive(true);
        }

        private System.Collections.IEnumerator InitializeGame()
        {

            obstacleManager.Init();
            SetUpAvatars(_storedPlayerInfo);
            // Avatars load over several frames, so this polls once a frame, because the actors are
            // looked up just below.
            while(!AllAvatarsFinishedLoading())
            {
                yield return null;
            }

            // Each platform gets its own copy of the handler prefab, and the actor is moved under
            // the handler's mTransform so it follows the handler.
            localPlayer = Instantiate(inputHandler, _me.platformTransform, false);
            ActorBase meActor = _me.platformTransform.GetComponentInChildren<ActorBase>();
            localPlayer.Init(PushyInputHandler.EMoverType.LOCAL, meActor.transform);
            meActor.transform.parent = localPlayer.mTransform;

            otherPlayer = Instantiate(inputHandler, _opponent.platformTransform, false);
            ActorBase yourActor = _opponent.platformTransform.GetComponentInChildren<ActorBase>();
            otherPlayer.Init(PushyInputHandler.EMoverType.NETWORKED, yourActor.transform);
            yourActor.transform.parent = otherPlayer.mTransform;

            uiManager.ShowHowToPlay();
            PushyAudio.PlayAmbPushy();
            SetupGame();

            // If the popup is still open after autoStartTime, it is closed through the same
            // handler a click uses.
            yield return new WaitForSeconds(autoStartTime);

            if(!_howToPlayClosed)
            {
                uiManager.pop_info.SetActive(false);
                uiManager.btnClicked_closeHowToPlay();
            }
        }

        private void SetupGame()
        {
            localPlayer.reset(_me.platformTransform.position);
            otherPlayer.reset(_opponent.platformTransform.position);

            if (NetworkManager.IsFakeServerMode)
            {
                otherPlayer.gameObject.SetActive(false);
            }

            bonusGems = 0;
            _secondsLeftWhenFell = 0;
            gameTimer = data.timeToPlay;
            uiManager.lbl_timerUI.text = gameTimer.ToString();
        }
        
        private System.Collections.IEnumerator GameBegin()
        {
            gameState = EgameState.intro;
            PushyAudio.PlayPushyIntro();

            // The warm-up minus four one-second steps (3, 2, 1, Go), so the default 5 s wait
            // totals about 5 s.
            yield return new WaitForSeconds(_warmupTime - 4);

            // Each step rechecks _otherPlayerLeft so a leave stops the countdown;
            // HandleOtherPlayerLeft hides the popups itself.
            if(_otherPlayerLeft)yield break;

            uiManager.pop_321Go.SetActive(true);
            uiManager.pop_321Go_3.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_3, 10);
            PushyAudio.PlayText321();
            
            // Time.deltaTime is added up so each number stays on screen for about one second.
            float time = 0;
            while(time < 1)
            {
                yield return null;
                time += Time.deltaTime;
            }

            if(_otherPlayerLeft)yield break;

            uiManager.pop_321Go_2.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_2, 10);
            PushyAudio.PlayText321();

            time = 0;
            while(time < 1)
            {
                yield return null;
                time += Time.deltaTime;
            }

            if(_otherPlayerLeft)yield break;
                
            uiManager.pop_321Go_1.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_1, 10);
            PushyAudio.PlayText321();

            time = 0;
            while(time < 1)
            {
                yield return null;
                time += Time.deltaTime;
            }

            if(_otherPlayerLeft)yield break;

            uiManager.pop_321Go_Go.SetActive(true);
            UIUtils.PlayTweenGroup(uiManager.pop_321Go_Go, 10);
            PushyAudio.PlayTextGo();

            time = 0;
            while(time < 1)
            {
                yield return null;
                time += Time.deltaTime;
            }

            uiManager.pop_321Go.SetActive(false);
            uiManager.pop_321Go_3.SetActive(false);
            uiManager.pop_321Go_2.SetActive(false);
            uiManager.pop_321Go_1.SetActive(false);
            uiManager.pop_321Go_Go.SetActive(false);

            if(_otherPlayerLeft)yield break;

            PushyAudio.PlayMainMusic();
            MinigameXtHandler.SendMessage(miniGameID, "startGame");

            // The simulated goFinished carries start time 0 and a random pattern index from 0 to
            // Count - 1.
            SpoofMiniGameMessageForFakeServer("mm", string.Empty, "goFinished", "0", UnityEngine.Random.Range(0, obstacleManager.gameData.gamePatterns.Count).ToString());
        }

        
        public void ResetGame()
        {
            // Lanes are cleared before SetupGame resets the players and timer, and the audio
            // countdowns are rearmed last.
            obstacleManager.ClearLanes();
            SetupGame();
            PushyAudio.Reset();
        }

        internal void OnHowToPlayClosed()
        {
            // Both the auto-close and a click can arrive; the flag sends ready once, and nothing
            // is sent after the opponent has left.
            if(_otherPlayerLeft || _howToPlayClosed)
            {
                return;
            }
            _howToPlayClosed = true;
            sendReady();
        }

        private void sendReady()
        {
            // Sends a random pattern index with ready; the index actually used comes back in
            // "goFinished".
            MinigameXtHandler.SendMessage(miniGameID, "ready", UnityEngine.Random.Range(0, obstacleManager.gameData.gamePatterns.Count).ToString());

            uiManager.ShowWaitingForPlayer();
            SpoofMiniGameMessageForFakeServer("mm", string.Empty, "start", _me.playerInfoIndex.ToString());
        }

        public bool PastFallEdge(float inPosX, float inPositionFromBottom)
        {
            // The fall line runs from xBottomFall at the bottom edge to xTopFall at the top. With
            // the defaults, a point 6 of 12 units up has its edge at -5.25, so x = -5.5 has fallen
            // and x = -5 has not. The first test rejects anything right of xBottomFall.
            return inPosX <= xBottomFall && inPosX <= GetEdge(inPositionFromBottom, xTopFall, xBottomFall);
        }

        public bool PastRemoveEdge(float inPosX, float inPositionFromBottom)
        {
            // Same test against the removal line, from -12 at the bottom to -16 at the top.
            return inPosX <= xBottomRemove && inPosX <= GetEdge(inPositionFromBottom, xTopRemove, xBottomRemove);
        }

        public float GetEdge(float inPositionFromBottom, float inMin, float inMax)
        {
            // Mathf.Lerp clamps the fraction to 0 through 1, so points beyond the borders take the
            // border values.
            return Mathf.Lerp(inMax, inMin, inPositionFromBottom / (wholeFieldWidth));
        }

        public float getPositionFromBottomEdge( float inPosZ )
        {
            // Converts z to the distance above zBottomBorder: with borders -6 and 6, z = -6 gives
            // 0, z = 0 gives 6 and z = 4 gives 10.
            return inPosZ <= 0 ? _bottomWidth - Mathf.Abs(inPosZ) : _bottomWidth + inPosZ;
        }

        public void SomeoneFell(bool inLocal)
        {
            // The round's first fall ends it; a later one (both off the deck) does not end it again.
            if (gameState != EgameState.gameRunning) return;
            PushyAudio.PlayPhntmCheer();

            PushyAudio.StopPhntmSmallRunLP();
            PushyAudio.StopPhntmLargeRun();
            PushyAudio.StopSlideLP();
            PushyAudio.StopPhntmVO();

            gameState = EgameState.halting;
            _secondsLeftWhenFell = _currentSecondsRemaining;
            StartCoroutine(EndGame(1));

            if (inLocal)
            {
                // Only the client whose own player fell sends "fell".
                MinigameXtHandler.SendMessage(miniGameID, "fell");
            }
        }

        private System.Collections.IEnumerator EndGame(float inWait)
        {
            yield return new WaitForSeconds(inWait);
            gameState = EgameState.levelOver;

            localPlayer.StopMoving(false);
            otherPlayer.StopMoving(false);

            UIUtils.PlayTweenGroup(uiManager.obj_timerUI, 3005);
            
            yield return new WaitForSeconds(1);

            // More time left pays less. With 30 s, 25 and 100, falling with 15 s left gives t =
            // 0.5 and 62 gems, while a timeout gives 100.
            int timeGems = (int)Mathf.Lerp(data.maximumTimeGems, data.minimumTimeGems, _secondsLeftWhenFell / data.timeToPlay);

            // Integer division halves the gems, e.g. 62 becomes 31.
            if( !localPlayer.gameObject.activeSelf || _otherPlayerLeft )
            {
                timeGems /= 2;
            }

            MiniGameAudioBase.StopMusic();

            // The result depends only on whether the local mover's GameObject is still active.
            if( localPlayer.gameObject.activeSelf )
            {
                GameOver(EWinCondition.SUCCESS);
            }
            else
            {
                GameOver(EWinCondition.FAILURE);
            }
            StartCoroutine(uiManager.ShowResults(timeGems, bonusGems));
            
            GiveGems(timeGems + bonusGems);
            gameTotalGemsEarned += timeGems + bonusGems;

            // One more HandleDives call after scoring; Update calls it only while halting, not at
            // levelOver.
            obstacleManager.HandleDives();
        }

        protected override void HandleLeaveMessage(string[] inParams)
        {
            base.HandleLeaveMessage(inParams);
            // A leave once the round is ending or over does not end it a second time.
            if(gameState != EgameState.levelOver && gameState != EgameState.halting)
            {
                StartCoroutine(HandleOtherPlayerLeft());
            }
        }

        private System.Collections.IEnumerator HandleOtherPlayerLeft()
        {
            gameState = EgameState.halting;
            // Marking the popup closed keeps a later close from sending ready.
            _howToPlayClosed = _otherPlayerLeft = true;

            uiManager.pop_321Go.SetActive(false);
            uiManager.pop_321Go_3.SetActive(false);
            uiManager.pop_321Go_2.SetActive(false);
            uiManager.pop_321Go_1.SetActive(false);
            uiManager.pop_321Go_Go.SetActive(false);

            if (PushyAudio.instance.phntmSmallRunLPSource.IsPlaying || PushyAudio.instance.phntmLargeRunSource.IsPlaying)
            {
                PushyAudio.PlayPhntmCheer();
            }

            PushyAudio.StopPhntmLargeRun();
            PushyAudio.StopPhntmSmallRunLP();

            yield return StartCoroutine(uiManager.ShowOtherPlayerLeft());
            // If the opponent leaves before play, gameTimer is still 30, giving 31; the clamped
            // Lerp pays the minimum 25, halved to 12.
            _secondsLeftWhenFell = 1 + (int)gameTimer;
            // A leave gets no one-second pause before scoring, unlike a fall.
            StartCoroutine(EndGame(0));
        }

        private void Update()
        {
            if(gameState == EgameState.gameRunning)
            {
                gameTimer -= Time.deltaTime;
                // Adding 1 to the truncated value rounds positive times up: 27.3 shows 28 and 0.4
                // shows 1.
                _currentSecondsRemaining = 1 + (int)gameTimer;
                if( _currentSecondsRemaining != _lastSecondsRemaining )
                {
                    uiManager.lbl_timerUI.text = _currentSecondsRemaining.ToString();
                    _lastSecondsRemaining = _currentSecondsRemaining;
                    
                    // From 10 seconds down, the timer pulses and ticks once per shown second.
                    if( _currentSecondsRemaining <= 10 )
                    {
                        UIUtils.PlayTweenGroup(uiManager.obj_timerUI, 9000);
                        PushyAudio.PlayTimerTick();
                    }
                }

                if( gameTimer <= 0 )
                {
                    PushyAudio.PlayTimesUp();
                    uiManager.lbl_timerUI.text = "0";
                    // A timeout goes straight to levelOver, skipping halting, and leaves
                    // _secondsLeftWhenFell at 0 for the full time gems.
                    gameState = EgameState.levelOver;
                    StartCoroutine(EndGame(0));
                }
                else
                {
                    obstacleManager.HandleSpawns();
                }
            }
            else if( gameState == EgameState.halting )
            {
                // After a fall or a leave, only dives advance; spawning has stopped.
                obstacleManager.HandleDives();
            }
        }
    }
}
