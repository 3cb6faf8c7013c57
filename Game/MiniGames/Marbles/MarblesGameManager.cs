/*
 * Runs a two-player networked marbles match on top of PVPGameBase: it parses server messages,
 * drives a turn state machine and steps a fixed-point physics engine in FixedUpdate. The start
 * message assigns the local and remote seats. SetupGame then loads the avatars and shows
 * how-to-play, the inviting player picks a level, and the 'start' message runs BeginGame to build
 * the level and enter the first turn. A local turn goes PlacingMarble, ShootingMarble,
 * WatchingTurn, after which waitForMarbleMovement reports scores and marble positions. A remote
 * turn is replayed from 'shoot' and then corrected to the positions in 'endTurn', and 'mr' tears
 * the level down for a rematch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MiniGames.Marbles;
using MiniGames.Marbles.DPhysics;
using MiniGames.Marbles.DPhysics.Numeric;
using AJPWVector2Int = MiniGames.Marbles.DPhysics.Numeric.CALRELIAVector2Int;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MiniGames.Marbles
{
    public class MarblesGameManager : PVPGameBase<MarblesGameManager, PhantomBlastData>
    {
        /// <summary>
        /// Per-seat data. Position and score come from the inspector, the ids and playerInfoIndex
        /// are filled from the start message, and wentFirst is set in BeginGame.
        /// </summary>
        [Serializable]
        public class Player
        {
            public Transform position;
            public int score;
            [NonSerialized] public int playerInfoIndex;
            [NonSerialized] public int playerId;
            [NonSerialized] public bool wentFirst;
        }

        /// <summary>
        /// The marble the active player places and flicks. It is appended to marbles in BeginGame
        /// and is skipped by removal and by position correction.
        /// </summary>
        public Marble Shooter;

        public enum MarbleGameState
        {
            Starting,
            PlacingMarble,
            ShootingMarble,
            WatchingTurn,
            WaitForOpponentsShot,
            WatchingOpponentTurn,
            GameEnded,
        }

        public List<MarblesLevel> Levels;
        /// <summary>
        /// Replaced by MarblesLevel.Setup with the level's own list, so later Adds here also change
        /// that list. End-of-turn positions are matched to it by index.
        /// </summary>
        [HideInInspector] public List<Marble> marbles;
        
        /// <summary>
        /// In physics-engine units. A position whose Length exceeds it counts as outside the ring,
        /// and waitForMarbleMovement only waits on marbles within twice this distance of the
        /// centre.
        /// </summary>
        public int ringRadius;
        /// <summary>
        /// Scratch list that is rebuilt from rBody positions each time a turn ends, either before
        /// sending or before comparing.
        /// </summary>
        private List<AJPWVector2Int> marblePositions = new List<AJPWVector2Int>();
        /// <summary>
        /// Positions parsed from the last 'endTurn' message, in the same order as marbles.
        /// </summary>
        private List<AJPWVector2Int> _marblePositionsFromServer = new List<AJPWVector2Int>();

        public float sleepThreshold;

        public float autoStartTime = 10f;
        public float autoLevelSelectTime = 8f;
        /// <summary>
        /// Counts down in MUpdate only while positive, so -1 disables it. On expiry the pending
        /// how-to-play close or level choice is forced.
        /// </summary>
        private float _autoCloseTimer;
        private bool _howToPlayClosed;
        private bool _levelSelected;

        private int _selectedLevelIndex;
        public int SelectedLevelIndex { get { return _selectedLevelIndex; } }

        public MarblePlacer Placer;
        public MarbleFlicker Flicker;
        public MarblesCamera GameCamera;

        public MarblesUIManager uiManager;
        public MarblesWorldManager worldManager;
        private bool _splitControls;
        public bool SplitControls { get { return _splitControls; } }

        public Player Player1;
        public Player Player2;

        /// <summary>
        /// Chosen in HandleStartMessage by matching the local user name against seat 0; _opponent
        /// is the other seat.
        /// </summary>
        private Player _me;
        private Player _opponent;

        private MarblesLevel _level;
        private PhysicsEngine _pEngine = null;
        private MarbleGameState _curState;
        public MarblesGameManager.MarbleGameState CurState { get { return _curState; } }
        private MiniGameBase.MiniGameAvatarInfo[] _storedPlayerInfo;
        /// <summary>
        /// Velocity of the last local flick, echoed to the server in the 'shoot' message.
        /// </summary>
        private AJPWVector2Int flickVelocity;

        /// <summary>
        /// Scores reported by the server in 'endTurn'. They are applied only after the opponent's
        /// replay has settled.
        /// </summary>
        private int _meScoreFromServer;
        private int _opponentScoreFromServer;
        /// <summary>
        /// Set by the 'endTurn' message; waitForMarbleMovement waits for it and then clears it.
        /// </summary>
        private bool _opponentTurnEnded;

        /// <summary>
        /// Decides which player picks the level and, through BeginGame, which one shoots second.
        /// </summary>
        private bool _inviteSentByMe;

        private static Dictionary<string, int> bcd;

        private EWinCondition _myWinCondition;

        /// <summary>
        /// Both input components start disabled, and EnterState turns them on. Placing the marble
        /// moves straight to ShootingMarble, and a flick is handled by MarbleFlicked.
        /// </summary>
        public override void MAwake()
        {
            base.MAwake();
            Placer.enabled = false;
            Placer.OnMarblePlaced += () => EnterState(MarbleGameState.ShootingMarble);
            Flicker.OnMarbleFlicked += MarbleFlicked;
            Flicker.enabled = false;
        }

        public override void MStart()
        {
            base.MStart();
            Init(false);
        }

        protected override void StartGame()
        {
            base.StartGame();
            SpoofMiniGameStartForFakeServer();
        }

        /// <summary>
        /// The fields from index 3 are: the inviter's seat index, both player ids, then the avatar
        /// inventory id and user name for seat 0 and then for seat 1. For example, if seat 1's user
        /// name is the local one, _me becomes Player2.
        /// </summary>
        protected override void HandleStartMessage(string[] inParams)
        {
            base.HandleStartMessage(inParams);
            int index = 3;
            int whoSentInvite = int.Parse(inParams[index++]);
            Player1.playerId = int.Parse(inParams[index++]);
            Player2.playerId = int.Parse(inParams[index++]);

            _storedPlayerInfo = new MiniGameBase.MiniGameAvatarInfo[2];
            _storedPlayerInfo[0].avatarInvId = int.Parse(inParams[index++]);
            _storedPlayerInfo[0].userName = inParams[index++];
            _storedPlayerInfo[0].parentToTransform = true;
            _storedPlayerInfo[0].avatarActorDefID = "27400";
            Player1.playerInfoIndex = 0;

            _storedPlayerInfo[1].avatarInvId = int.Parse(inParams[index++]);
            _storedPlayerInfo[1].userName = inParams[index++];
            _storedPlayerInfo[1].parentToTransform = true;
            _storedPlayerInfo[1].avatarActorDefID = "27400";
            Player2.playerInfoIndex = 1;

            if (_storedPlayerInfo[Player1.playerInfoIndex].userName == UserInfo.Me.UserName)
            {
                _me = Player1;
                _opponent = Player2;
            }
            else
            {
                _me = Player2;
                _opponent = Player1;
            }

            // The local avatar is always placed at Player1.position and the opponent's at
            // Player2.position, whichever seat index each one holds.
            _storedPlayerInfo[_me.playerInfoIndex].avatarTransform = Player1.position;
            _storedPlayerInfo[_opponent.playerInfoIndex].avatarTransform = Player2.position;

            _inviteSentByMe = whoSentInvite == _me.playerInfoIndex;
            
            if (uiManager)
            {
                uiManager.SetPlayer1UI(UserInfo.Me.User.GetUserName(true), _me.playerInfoIndex);

                // The opponent's UI is only set when that user name resolves to a known user.
                var playerInfo = UserInfo.GetByUserName(_storedPlayerInfo[_opponent.playerInfoIndex].userName);
                if (playerInfo != null)
                {
                    uiManager.SetPlayer2UI(playerInfo.GetUserName(true), _opponent.playerInfoIndex);
                }
            }

            StartCoroutine(SetupGame());
        }

        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            base.HandleMessage(inCmd, inParams);
            // Payload fields begin at index 3, after the header slots that appear in the spoofed
            // arrays.
            int index = 3;
            switch (inCmd)
            {
                case "start":
                {
                    // Fields are the starting seat index, one skipped value and the level index.
                    // BeginGame recomputes which player shoots first, so myTurn is not used there.
                    int playerID = int.Parse(inParams[index++]);
                    bool myTurn = _me.playerInfoIndex == playerID;

                    index++;
                    int levelIndex = int.Parse(inParams[index++]);

                    StartCoroutine(BeginGame(myTurn, levelIndex));
                    break;
                }
                case "updatePlacePosition":
                {
                    if (_curState == MarbleGameState.WaitForOpponentsShot)
                    {
                        // The angle is parsed with the invariant culture, so a '.' decimal point
                        // parses the same in every locale. It is only applied while the opponent
                        // is aiming.
                        Placer.TargetRotation = float.Parse(inParams[index++], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    break;
                }

                case "shoot":
                {
                    if (_curState == MarbleGameState.WaitForOpponentsShot)
                    {
                        string ballPosString = inParams[index++];
                        string ballVelString = inParams[index++];
                        // The replay first yields on AttachVisual, so the state switch below takes
                        // effect before the replayed marbles move. waitForMarbleMovement later
                        // relies on that state.
                        GCR.instance.StartCoroutine(ReplayOpponentTurn(ballPosString, ballVelString));
                        EnterState(MarbleGameState.WatchingOpponentTurn);
                    }
                    break;
                }

                case "endTurn":
                {
                    // This is accepted both while waiting and while replaying. The flag lets the
                    // server result arrive before or after the replay has settled.
                    if (_curState == MarbleGameState.WaitForOpponentsShot || _curState == MarbleGameState.WatchingOpponentTurn)
                    {
                        // The scores sit at index 3 and 4 in seat order, so seat 1's score is read
                        // from index 4 whichever seat is local.
                        _meScoreFromServer = int.Parse(inParams[index + _me.playerInfoIndex]);
                        _opponentScoreFromServer = int.Parse(inParams[index + _opponent.playerInfoIndex]);
                        index += 2;

                        var marblePositions = inParams[index++];
                        // The list holds flat x,y pairs: '10,20,30,40' becomes (10,20) and
                        // (30,40).
                        var marbleArray = marblePositions.Split(',');

                        _marblePositionsFromServer = new List<AJPWVector2Int>();
                        for(int i = 0; i < marbleArray.Length; i+= 2)
                        {
                            _marblePositionsFromServer.Add(new AJPWVector2Int(int.Parse(marbleArray[i]), int.Parse(marbleArray[i+1])));
                        }
                        _opponentTurnEnded = true;
                    }
                    break;
                }

                case "emote":
                {
                    // Slot 1 of the UI is always the opponent.
                    MarblesUIManager.EmoteType emoteType = (MarblesUIManager.EmoteType)int.Parse(inParams[index++]);
                    uiManager.SetEmote(1, emoteType);
                    break;
                }

                case "gameover":
                {
                    // 0 or 1 is a seat index, and HandleEndGame treats 2 as a tie.
                    int playerThatWon = int.Parse(inParams[index++]);
                    GCR.instance.StartCoroutine(HandleEndGame(playerThatWon));
                    break;
                }
                case "mr":
                {
                    // Rematch reset: every marble except the shooter is removed, and the shooter
                    // is hidden and moved away from the ring in both its transform and the engine.
                    // Obstacles then leave the engine and the level object is destroyed before
                    // setup restarts.
                    for (int i = 0; i < marbles.Count; i++)
                    {
                        if (marbles[i] != Shooter)
                        {
                            marbles[i].RemoveMarble();
                        }
                    }

                    marbles.Clear();

                    Shooter.gameObject.SetActive(false);
                    Shooter.DetachVisual();

                    Shooter.transform.position = new Vector3(0, 2, 50); //move far away from ring so it's not in the way
                    Shooter.rBody.SetPosition(0, 5000);
                    Shooter.marbleVisual.transform.position = new Vector3(0, 2, 50);

                    _pEngine.Update(30);

                    for (int i = 0; i < _level.obstacles.Count; i++)
                    {
                        _level.obstacles[i].RemoveFromEngine();
                    }

                    Destroy(_level.gameObject);

                    Init(true);
                    
                    _curState = MarbleGameState.Starting;

                    // The starting seat named in the message takes over the inviter role, so that
                    // player picks the next level.
                    var startingPlayerIndex = int.Parse(inParams[index++]);
                    _inviteSentByMe = startingPlayerIndex == _me.playerInfoIndex;
                    _levelSelected = false;

                    // Re-enters the flow at the point where how-to-play closes, so the tutorial is
                    // not shown again.
                    OnHowToPlayClosed();
                    break;
                }
            }
        }

        protected override void HandleLeaveMessage(string[] inParams)
        {
            base.HandleLeaveMessage(inParams);
            //the opponent left the game for one reason or another.. so you win
            if (_curState != MarbleGameState.GameEnded)
            {
                GCR.instance.StartCoroutine(HandleEndGame(_me.playerInfoIndex));

                if (!_howToPlayClosed)
                {
                    uiManager.BtnClicked_CloseHowToPlay();
                }
                else if (!_levelSelected)
                {
                    uiManager.btnClicked_LevelSelectLevel();
                }
            }
        }

        [MGConsoleCommand]
        private void TestOpponentChat(int chatIndex)
        {
            // Console hook that feeds a chat index through the same path as a received 'chat'
            // message, at payload index 3.
            string[] param = new string[] { string.Empty, string.Empty, string.Empty, chatIndex.ToString() };
            OnChatMessage(param);
        }

        [MinigameMessage("chat")]
        public void OnChatMessage(string[] data)
        {
            int index = 3;
            int opponentChat = int.Parse(data[index++]);
            // Slot 1 is the opponent's chat display.
            uiManager.SetChat(1, opponentChat);
        }

        internal void OnResultsClosed()
        {
            ShowRematchWindow();
        }

        internal void OnHowToPlayClosed()
        {
            // Ignored once the game has ended. The inviter gets level select with an
            // autoLevelSelectTime countdown, while the other player sends 'ready' with '-1',
            // meaning no level chosen, and waits.
            if (_curState != MarbleGameState.GameEnded)
            {
                _howToPlayClosed = true;
                GameCamera.TweenCameraDown();

                _autoCloseTimer = -1f;
                if (_inviteSentByMe)
                {
                    _autoCloseTimer = autoLevelSelectTime;
                    uiManager.ShowLevelSelect();
                }
                else
                {
                    _levelSelected = true;
                    MinigameXtHandler.SendMessage(miniGameID, "ready", "-1");
                    if (uiManager)
                    {
                        uiManager.ShowWaitingForPlayer();
                    }

                    // Also feeds a local 'start' message with a random level.
                    SpoofMarblesStartForFakeServer(UnityEngine.Random.Range(0, Levels.Count));
                }
            }
        }

        internal void OnLevelSelected(int selectedLevelIndex)
        {
            if (_curState != MarbleGameState.GameEnded)
            {
                // Cancelling the countdown stops MUpdate from picking a random level after this
                // choice.
                _autoCloseTimer = -1f;
                _levelSelected = true;

                _selectedLevelIndex = selectedLevelIndex;
                uiManager.btnClicked_LevelSelectLevel();

                // The chosen level index is the 'ready' payload, and a local 'start' for the same
                // level follows.
                MinigameXtHandler.SendMessage(miniGameID, "ready", selectedLevelIndex.ToString());
                if (uiManager)
                {
                    uiManager.ShowWaitingForPlayer();
                }

                SpoofMarblesStartForFakeServer(selectedLevelIndex);
            }
        }

        private void SpoofMarblesStartForFakeServer(int inLevelIndex)
        {
            // Laid out like a server 'start' message: from index 3 come the local seat, a random
            // value from 0 to 9 that HandleMessage skips, and then the level index.
            string[] inParams = new string[]
            {
                    "mm",
                    null,
                    "start",
                    _me.playerInfoIndex.ToString(),
                    UnityEngine.Random.Range(0, 10).ToString(),
                    inLevelIndex.ToString()
            };

            SpoofMiniGameMessageForFakeServer(inParams);
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();
        }

        #region set up
        private void Init(bool inRematch)
        {
            ExitGameIfFocusChange = true;

            // The physics engine is created only on the first call; a rematch keeps it and only
            // resets the avatar poses.
            if (!inRematch)
            {
                SetupPhysics();
            }
            else
            {
                SetAvatarAnimation(0, "Action_Sit", false);
                SetAvatarAnimation(1, "Action_Sit", false);
            }
        }

        private IEnumerator SetupGame()
        {
            SetUpAvatars(_storedPlayerInfo);
            // Waits one frame at a time until every avatar has loaded, then starts the
            // autoStartTime countdown that closes how-to-play.
            while (!AllAvatarsFinishedLoading())
            {
                yield return null;
            }
            _autoCloseTimer = autoStartTime;
            if (uiManager)
            {
                uiManager.ShowHowToPlay();
            }

            MarblesAudio.PlayAmbientWind();

            yield return null;
        }

        private IEnumerator BeginGame(bool hasFirstShot, int levelIndex)
        {
            // The incoming hasFirstShot is replaced here. The player who did not send the invite
            // shoots first, and in fake-server mode the local player does.
            hasFirstShot = !_inviteSentByMe || NetworkManager.IsFakeServerMode;

            _level = Instantiate(Levels[levelIndex]);

            // Setup must run before the loop below, because it spawns the level's marbles and
            // replaces the marbles list. Every marble then registers with the shared engine,
            // including the shooter appended next.
            _level.Setup();

            marbles.Add(Shooter);
            for (int i = 0; i < marbles.Count; i++)
            {
                marbles[i].Init(_pEngine);
            }

            for (int i = 0; i < _level.obstacles.Count; i++)
            {
                _level.obstacles[i].Init(_pEngine);
            }

            _myWinCondition = EWinCondition.NOT_AVAILABLE;

            if (uiManager)
            {
                uiManager.HideWaitingForPlayer();
                uiManager.ShowReadyText();
            }

            // Leaves the ready text up for 1.5 seconds before the first turn.
            yield return new WaitForSeconds(1.5f);

            if (hasFirstShot)
            {
                _me.wentFirst = true;
                _opponent.wentFirst = false;
                EnterState(MarbleGameState.PlacingMarble);
            }
            else
            {
                _me.wentFirst = false;
                _opponent.wentFirst = true;
                EnterState(MarbleGameState.WaitForOpponentsShot);
            }

            GameCamera.TweenToTopDown(_level.startRotation);            
        }
        #endregion

        private void FixedUpdate()
        {
            if (_pEngine != null)
            {
                // Steps the engine by 30 on every physics tick once it exists, whether or not a
                // turn is in progress.
                _pEngine.Update(30);
            }
        }

        public override void MUpdate()
        {
            base.MUpdate();
            
            // Only a positive timer counts down. On the first expiry how-to-play is closed, and if
            // OnHowToPlayClosed restarts the timer, a later expiry picks a random level.
            if (_autoCloseTimer > 0)
            {
                _autoCloseTimer -= Time.deltaTime;
                if (_autoCloseTimer <= 0)
                {
                    if (!_howToPlayClosed)
                    {
                        uiManager.BtnClicked_CloseHowToPlay();
                    }
                    else if (!_levelSelected)
                    {
                        uiManager.btnClicked_LevelSelectLevel();
                        OnLevelSelected(UnityEngine.Random.Range(0, Levels.Count));
                    }
                }
            }
        }

        private void SetupPhysics()
        {
            // Integer world size for the fixed-point engine. Positions sent over the network use
            // the same units.
            AJPWVector2Int worldSi = new AJPWVector2Int(100000, 100000);

            _pEngine = new PhysicsEngine(worldSi);
        }

        /// <summary>
        /// Sets up input, UI and the shooter for the new state, then records it. Starting and
        /// GameEnded have no case and only change _curState. UI slot 0 is always the local player
        /// and slot 1 the opponent.
        /// </summary>
        public void EnterState(MarblesGameManager.MarbleGameState state)
        {
            switch (state)
            {
                case MarbleGameState.PlacingMarble: //it's my turn, need to choose where to put the marble
                {
                    uiManager.SetPlayerActive(0, _me.playerInfoIndex, true);
                    uiManager.SetPlayerActive(1, _opponent.playerInfoIndex, false);
                    uiManager.SetTurn(_me.playerInfoIndex, true);

                    Shooter.gameObject.SetActive(true);
                    // The shooter's visual is reset and held in the placer's marbleHolder until
                    // ShootingMarble unparents it.
                    Shooter.DetachVisual();
                    Shooter.marbleVisual.angularVelocity = Vector3.zero;
                    Shooter.marbleVisual.rotation = Quaternion.identity;
                    Shooter.marbleVisual.transform.SetParent(Placer.marbleHolder);
                    Shooter.marbleVisual.transform.localPosition = Vector3.zero;

                    Placer.enabled = true;
                    Flicker.enabled = true;
                    Placer.SetIsMyTurn(true);

                    SetMarbleHighlights(true);
                    break;
                }
                case MarbleGameState.ShootingMarble: //it's my turn, and I've placed the marble, waiting for me to flick it
                {
                    // Unparents the visual from the placer's holder. The flicker stays enabled to
                    // take the shot.
                    Shooter.marbleVisual.transform.SetParent(null);
                    Placer.enabled = false;
                    Flicker.enabled = true;
                    break;
                }
                case MarbleGameState.WatchingTurn: //I've flicked the marble, waiting for it to stop moving
                {
                    Flicker.enabled = false;
                    Placer.enabled = false;
                    GCR.instance.StartCoroutine(waitForMarbleMovement());
                    break;
                }
                case MarbleGameState.WaitForOpponentsShot: //waiting for opponent to either place the shot, or flick
                {
                    uiManager.SetTurn(_opponent.playerInfoIndex, false);
                    uiManager.SetPlayerActive(0, _me.playerInfoIndex, false);
                    uiManager.SetPlayerActive(1, _opponent.playerInfoIndex, true);

                    Shooter.gameObject.SetActive(true);

                    Shooter.DetachVisual();
                    Shooter.marbleVisual.transform.SetParent(Placer.marbleHolder);
                    Shooter.marbleVisual.transform.localPosition = Vector3.zero;
                    Shooter.marbleVisual.transform.localRotation = Quaternion.identity;

                    Placer.enabled = true;
                    // The placer stays enabled for the opponent's aim, with its TargetRotation set
                    // by 'updatePlacePosition' messages.
                    Placer.SetIsMyTurn(false);
                    
                    //rest all marbles and give them time to stop moving before accepting shot
                    for (int i = 0; i < marbles.Count; i++)
                    {
                        marbles[i].rBody.SetVelocity(0, 0);
                    }


                    break;
                }
                case MarbleGameState.WatchingOpponentTurn: //I'm watching as opponent flicks the marble
                    {
                        Shooter.marbleVisual.transform.SetParent(null);
                        Placer.enabled = false;
                        uiManager.EndTurn();
                        break;
                    }
            }

            _curState = state;
        }

        /// <summary>
        /// Polls each frame until no marble that is still in the ring is both moving and within
        /// twice ringRadius of the centre, so marbles that drift farther do not hold up the turn.
        /// After freezing the visuals and a one-second pause, it branches on state: a local shot
        /// reports to the server, while a replayed shot waits for the server's result and applies
        /// it.
        /// </summary>
        private IEnumerator waitForMarbleMovement()
        {
            bool isMovement = true;
            while (isMovement)
            {
                isMovement = false;
                for (int i = 0; i < marbles.Count; i++)
                {
                    if (!marbles[i].IsOutOfRing && marbles[i].rBody.IsMoving() && marbles[i].rBody.DistFromCenter() < ringRadius*2)
                    {
                        isMovement = true;
                        break;
                    }
                }

                yield return null;
            }
            
            for (int i = 0; i < marbles.Count; i++)
            {
                marbles[i].FreezeVisual();
            }

            //give the marbles time to settle
            yield return new WaitForSeconds(1);

            if (_curState == MarbleGameState.WatchingTurn)
            {
                // Layout: [0] is the command, [1] and [2] are the scores in seat order and [3] is
                // the positions. With the local seat at 1, my score goes to [2].
                string[] endTurnParams = new string[4];
                endTurnParams[0] = "endTurn";
                endTurnParams[1 + _me.playerInfoIndex] = _me.score.ToString();
                endTurnParams[1 + _opponent.playerInfoIndex] = _opponent.score.ToString();
                endTurnParams[3] = CreateMarblePositionString();
                MinigameXtHandler.SendMessage(miniGameID, endTurnParams);

                if ((_me.score >= 6 && !_me.wentFirst) || _opponent.score >= 6)
                {
                    if (NetworkManager.IsFakeServerMode)
                    {
                        // In fake-server mode the local seat is passed as the winner straight to
                        // the local gameover handling.
                        var msg = new string[] {"mm", null, "gameover", _me.playerInfoIndex.ToString()};

                        HandleMessage("gameover", msg);
                    }
                    else
                    {
                        // Scores are sent in Player1, Player2 order.
                        MinigameXtHandler.SendMessage(miniGameID, "gameover", Player1.score.ToString(), Player2.score.ToString());
                    }
                }
                else
                {
                    if (NetworkManager.IsFakeServerMode)
                    {
                        // With no remote opponent, the local player takes the next turn.
                        EnterState(MarblesGameManager.MarbleGameState.PlacingMarble);
                    }
                    else
                    {
                        EnterState(MarblesGameManager.MarbleGameState.WaitForOpponentsShot);
                    }
                }
            }
            else if (_curState == MarbleGameState.WatchingOpponentTurn)
            {
                // Waits until 'endTurn' has supplied the server scores and positions.
                while (!_opponentTurnEnded)
                {
                    yield return null;
                }
                _opponentTurnEnded = false;


                marblePositions.Clear();
                for (int i = 0; i < marbles.Count; i++)
                {
                    marblePositions.Add(marbles[i].rBody.Position);
                }

               // Every non-shooter marble is compared with the server position at the same index.
               // Any mismatch is snapped to the server value with its velocity cleared.
               for (int i = 0; i < marblePositions.Count; i++)
                {
                    if (i != marbles.IndexOf(Shooter))
                    {
                        if (marblePositions[i] != _marblePositionsFromServer[i])
                        {
                            // Outside the ring means Length greater than ringRadius.
                            // mustRemoveFromRing is true when the marble is outside locally but
                            // inside per the server, and leads to RestoreToRing; mustAddToRing is
                            // the reverse case and leads to RemoveFromRing.
                            bool mustRemoveFromRing =
                                (marblePositions[i].Length - ringRadius > 0) &&
                                !(_marblePositionsFromServer[i].Length - ringRadius > 0);

                            bool mustAddToRing =
                               (_marblePositionsFromServer[i].Length - ringRadius > 0) &&
                                !(marblePositions[i].Length - ringRadius > 0);

                            marbles[i].rBody.SetVelocity(0, 0);
                            marbles[i].rBody.SetPosition(_marblePositionsFromServer[i].X, _marblePositionsFromServer[i].Y);

                            if (mustAddToRing)
                            {
                               marbles[i].RemoveFromRing();
                            }

                            if (mustRemoveFromRing)
                            {
                               marbles[i].RestoreToRing();
                            }
                        }
                    }
                }

                //update my score
                if (_me.score != _meScoreFromServer)
                {
                    // Shows the difference before adopting the server score. For example, a local
                    // 2 against a server 3 shows one collected marble.
                    uiManager.ShowMarblesCollected(0, _meScoreFromServer - _me.score, _me.score);
                    _me.score = _meScoreFromServer;
                }

                //update opponent's score
                if (_opponent.score != _opponentScoreFromServer)
                {
                    uiManager.ShowMarblesCollected(1, _opponentScoreFromServer - _opponent.score, _opponent.score);
                    _opponent.score = _opponentScoreFromServer;
                }

                EnterState(MarblesGameManager.MarbleGameState.PlacingMarble);
            }
        }

        /// <summary>
        /// Highlights the shooter and every marble owned by the local seat. Enabling also plays a
        /// chime and three pulses half a second apart.
        /// </summary>
        public void SetMarbleHighlights(bool enabled)
        {
            Shooter.HighlightMarble(enabled);

            for (int i = 0; i < marbles.Count; i++)
            {
                if (marbles[i].ownershipIndex == _me.playerInfoIndex)
                {
                    marbles[i].HighlightMarble(enabled);
                }
            }

            if (enabled)
            {
                MarblesAudio.PlayHighlightChime();
                GCR.instance.StartCoroutine(PlayMarbleHighlightPulse());
            }
            else
            {
                GCR.instance.StopCoroutine(PlayMarbleHighlightPulse());
            }
        }

        private IEnumerator PlayMarbleHighlightPulse()
        {
            for (int i = 0; i < 3; i++)
            {
                MarblesAudio.PlayHighlightPulse();
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Ends the turn by flicking with zero velocity, so the usual 'shoot' message and
        /// WatchingTurn flow still run.
        /// </summary>
        public void OnTimeRanOut()
        {
            Flicker.CancelDrag();
            MarbleFlicked(new AJPWVector2Int(0, 0));
        }

        public override void DoRematch()
        {
            // Clears both the local scores and the server-reported scores, so the next endTurn
            // comparison starts from zero.
            _opponent.score = 0;
            _opponentScoreFromServer = 0;

            _me.score = 0;
            _meScoreFromServer = 0;
           
            uiManager.ResetUIForRematch();

            MarblesAudio.RestartMarblesMusic();
        }

        private void MarbleFlicked(AJPWVector2Int marbleVelocity)
        {
            // Every marble except the shooter is stopped before the shot is reported.
            for (int i = 0; i < marbles.Count; i++)
            {
                if (!marbles[i].isShooter)
                {
                    marbles[i].rBody.SetVelocity(0, 0);
                }
                SetMarbleHighlights(false);
            }

            uiManager.EndTurn();

            //send shot to server
            string positionString = Shooter.rBody.Position.X + "," + Shooter.rBody.Position.Y;
            flickVelocity = marbleVelocity;
            string velocityString = flickVelocity.X + "," + flickVelocity.Y;

            MinigameXtHandler.SendMessage(miniGameID, "shoot", positionString, velocityString);
            EnterState(MarbleGameState.WatchingTurn);
        }

        /// <summary>
        /// The point goes to the seat that owns the collected marble, whoever's turn it is. The UI
        /// receives the score before the increment, and the sound depends on whether the owner's
        /// own turn is the one being watched.
        /// </summary>
        public void MarbleCollected(Marble marble)
        {
            bool isMe = (marble.ownershipIndex == _me.playerInfoIndex);
            if (isMe)
            {
                if (uiManager)
                {
                    uiManager.ShowMarblesCollected(0, 1, _me.score);
                }

                if (_curState == MarbleGameState.WatchingTurn)
                {
                    MarblesAudio.PlayMarbleCollected();
                }
                else
                {
                    MarblesAudio.PlayOpponentMarbleCollected();
                }
                _me.score++;
            }
            else
            {
                if (uiManager)
                {
                    uiManager.ShowMarblesCollected(1, 1, _opponent.score);
                }

                if (_curState == MarbleGameState.WatchingOpponentTurn)
                {
                    MarblesAudio.PlayMarbleCollected();
                }
                else
                {
                    MarblesAudio.PlayOpponentMarbleCollected();
                }
                _opponent.score++;
            }
        }

        /// <summary>
        /// Builds a flat comma list of each marble's engine position in marbles order, matching the
        /// 'endTurn' parser. Marbles at (10,20) and (30,40) give '10,20,30,40'.
        /// </summary>
        private string CreateMarblePositionString()
        {
            marblePositions.Clear();
            for (int i = 0; i < marbles.Count; i++)
            {
                marblePositions.Add(marbles[i].rBody.Position);
            }

            string positionString = string.Empty;
            for (int i = 0; i < marblePositions.Count; i++)
            {
                positionString += marbles[i].rBody.Position.X + ",";
                positionString += marbles[i].rBody.Position.Y;
                if (i < marblePositions.Count - 1)
                {
                    positionString += ",";
                }
            }

            return positionString;
        }

        /// <summary>
        /// Mirrors the opponent's shot: attach the visual, place the shooter at the sent position,
        /// pause a second, then apply the sent velocity. It ends in the server-result branch of
        /// waitForMarbleMovement.
        /// </summary>
        private IEnumerator ReplayOpponentTurn(string ballPosString, string ballVelString)
        {
            yield return GCR.instance.StartCoroutine(Shooter.AttachVisual(true));

            string[] positionStrings = ballPosString.Split(',');
            Shooter.rBody.SetPosition(int.Parse(positionStrings[0]), int.Parse(positionStrings[1]));

            yield return new WaitForSeconds(1f);

            string[] velocityString = ballVelString.Split(',');
            AJPWVector2Int flickVelocity = new AJPWVector2Int(int.Parse(velocityString[0]), int.Parse(velocityString[1]));

            MarblesAudio.PlayMarbleShot();
            Shooter.rBody.SetVelocity(flickVelocity.X, flickVelocity.Y);

            yield return GCR.instance.StartCoroutine(waitForMarbleMovement());
        }

        private IEnumerator HandleEndGame(int playerThatWon)
        {
            MarblesAudio.StopMarblesMusic();

            // The three reward amounts are read from the balance chart by def id on every call,
            // before the GameEnded guard.
            int gemWinAmount = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32428", true).Int;
            int gemLoseAmount = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32431", true).Int;
            int gemTieAmount = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32425", true).Int;

            // The guard makes the ending run once; later calls only stop music and read the
            // rewards.
            if (_curState != MarbleGameState.GameEnded)
            {

                _curState = MarbleGameState.GameEnded;
                // A loss keeps this default amount.
                int gemsWon = gemLoseAmount;

                // 2 means a tie; any other value is the winning seat, and 1 - seat gets the fail
                // animation.
                if (playerThatWon == 2)
                {
                    GameOver(EWinCondition.TIE);
                    //tie
                    SetAvatarAnimation(0, "PVP_Celebrate", false);
                    SetAvatarAnimation(1, "PVP_Celebrate", false);
                    gemsWon = gemTieAmount;
                    _myWinCondition = EWinCondition.TIE;
                }
                else
                {
                    SetAvatarAnimation(playerThatWon, "PVP_Celebrate", false);
                    SetAvatarAnimation(1 - playerThatWon, "PVP_Fail", false);

                    if (playerThatWon == _me.playerInfoIndex)
                    {
                        GameOver(EWinCondition.SUCCESS);

                        // A win pays the win amount only when _gameTime is above 15; with
                        // _gameTime at 10 it pays the tie amount.
                        gemsWon = _gameTime > 15 ? gemWinAmount : gemTieAmount;
                        _myWinCondition = EWinCondition.SUCCESS;

                    }
                    else
                    {
                        GameOver(EWinCondition.FAILURE);
                        _myWinCondition = EWinCondition.FAILURE;
                        
                    }
                }

                if (_myWinCondition == EWinCondition.SUCCESS)
                {
                    uiManager.ShowWinnerText();
                    MarblesAudio.PlayStingerSuccess();
                }
                else if (_myWinCondition == EWinCondition.FAILURE)
                {
                    uiManager.ShowLoserText();
                    MarblesAudio.PlayStingerFail();
                }
                else if (_myWinCondition == EWinCondition.TIE)
                {
                    uiManager.ShowTieText();
                    MarblesAudio.PlayStingerSuccess();
                }

                // No grant is made when the amount is zero.
                if (gemsWon != 0)
                {
                    GiveGems(gemsWon);
                }

                // The results screen follows the win, loss or tie text after 1.5 seconds.
                yield return new WaitForSeconds(1.5f);
                if (uiManager)
                {
                    uiManager.ShowResults(gemsWon);
                }

            }
        }
    }
}
