/*
 * Runs a two-player, server-driven game where ladybugs are dropped into columns of a board.
 * StartGame calls Init, which reads column and row positions from the board's child transforms and
 * resets the leaves; on a first start it also launches the PlayGame coroutine, which each frame
 * ticks the turn timer, moves falling ladybugs and triggers random blinks. Server commands arrive
 * in HandleMessage and move _gameState between waiting, local move, move complete and round
 * ending. Touch input sends a "mark" only during the local player's move; the "mark" reply spawns
 * a ladybug through addBug, and the "markdone" handling either passes the turn through UpdateTurn
 * or ends the round in HandleEndGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// ### The game manager class handles game logic
namespace MiniGames.FourGem
{
    /// <summary>
    /// FourGemInputHandler reaches this object through FourGemGameManager.instance, and the UI
    /// manager and input handler are assigned as scene references.
    /// </summary>
    public class FourGemGameManager : PVPGameBase<FourGemGameManager, FourGemData>
    {
        /// <summary>
        /// Data for a player. This struct holds the id, name, and avatar of a player.
        /// </summary>
        private struct FourGemPlayerData
        {
            /// <summary>
            /// Compared with UserInfo.Me.User.sfsUserId to decide which server slot, 0 or 1,
            /// belongs to the local player.
            /// </summary>
            public int playerId;
            /// <summary>
            /// Raw name from the server's "init" command; used to look up the other player's
            /// UserInfo and as the avatar user name.
            /// </summary>
            public string playerName;
            /// <summary>
            /// Text shown on the labels; stays empty for the other player when
            /// UserInfo.GetByUserName finds nobody.
            /// </summary>
            public string displayName;
            public GameObject playerAvatar;
            /// <summary>
            /// Passed on as avatarInvId when the avatars are set up.
            /// </summary>
            public int playerAvatarId;
        }

        /// <summary>
        /// Because this is a struct, list entries are copies, and List.Remove finds an entry by
        /// comparing every field value.
        /// </summary>
        private struct FourGemFlyingBugData
        {
            public Ladybug_Script bug;
            /// <summary>
            /// Signed rate in board-local units per second; its sign tells PlayGame whether arrival
            /// means passing the row height upward or downward.
            /// </summary>
            public float speed;
            /// <summary>
            /// Index into _bugY where the ladybug stops; equals the number of pieces already in the
            /// column when addBug ran.
            /// </summary>
            public int row;
            public int column;
        }

        /// /// Description of state variables:
        /// Common
        public bool _gameFinished; // Has game finished?

        /// Refrences for objects in prefab
        public Camera gameCamera; // Game Camera

        /// <summary>
        /// Parent for the column containers, the hover marker and the ray; Init looks up
        /// "ColumnPositions" and "RowPositions" under it.
        /// </summary>
        public GameObject _gameBoard; // Game board in scene (for bug spawning)
        /// <summary>
        /// One entry per child of ColumnPositions/Bugs; placement code uses the negated value as
        /// the local x.
        /// </summary>
        private float[] _bugX; // X of column to spawn bug
        /// <summary>
        /// The last entry is the spawn height above the board; the earlier entries are the landing
        /// heights of rows 0 upward.
        /// </summary>
        private float[] _bugY; // Y of row to spawn bug
        private float _bugZ; // Z of row to spawn bug
        /// <summary>
        /// One empty container per column; its child count is the number of ladybugs already placed
        /// there and so the row the next one lands in.
        /// </summary>
        private GameObject[] _gamePieces; // Storators for the ladybugs

        public Ladybug_Script _bugTemplatePlayer1; // Ladybug to spawn for player 1
        public Ladybug_Script _bugTemplatePlayer2; // Ladybug to spawn for player 2
        public GameObject _raysPlayer1; // Rays to show under player 1's ladybug when placing it
        public GameObject _raysPlayer2; // Rays to show under player 2's ladybug when placing it

        public GameObject _endGameEffect; // Effect to show when game ends
        public GameObject _bugLandEffect; // Effect to show when bug lands
        public GameObject _leaves; // Leaves to be added when game is being played

        public FourGemUIManager uiManager; // UI Manager
        public FourGemInputHandler input; // Input handler

        /// Data about bugs on the board
        private List<FourGemFlyingBugData> _flyingBugs; // Bugs that are flying
        /// <summary>
        /// Landed ladybugs are kept for random blinking and the victory celebration, and Init
        /// destroys them on a rematch.
        /// </summary>
        private List<FourGemFlyingBugData> _landedBugs; // Bugs that have landed

        public GameObject _avatarPos1; // Transform to place player 1's avatar
        public GameObject _avatarPos2; // Transform to place player 2's avatar

        /// Player and turn data
        private FourGemPlayerData[] _playerData;

        /// <summary>
        /// 0 or 1: which server slot in _playerData is the local player. The local player is always
        /// shown on the left and at _avatarPos1.
        /// </summary>
        private int _myPlayerIndex;
        /// <summary>
        /// Seconds left in the local player's move: 22 when the turn starts, -1 during the
        /// opponent's turn so PlayGame stops counting down.
        /// </summary>
        public float _turnTimer;

        private int _otherPlayerIndex;
        private int _activePlayerIndex;

        /// <summary>
        /// Server slot of the player who made the last mark; HandleEndGame receives it as the
        /// winner when the mark won.
        /// </summary>
        private int _playerThatMarked;

        /// <summary>
        /// "1" means the mark won. "0" with _markResultData1 "0" means play continues, with
        /// _markResultData2 naming the next active slot; any other "0" result is a tie.
        /// </summary>
        private string _markResult;
        private string _markResultData1;
        private string _markResultData2;
        /// <summary>
        /// Eight values read as four column-and-row pairs that locate the winning ladybugs for the
        /// celebration.
        /// </summary>
        private int[] _markWinners;

        private GameState _gameState;

        private enum GameState
        {
            GameState_WaitForStart,
            GameState_PlayerMove,
            GameState_WaitForMoveComplete,
            GameState_RoundEnding,
            GameState_RoundEnded
        }

        /// <summary>
        /// Column picked by the last HandleTouchDown; HandleTouchUp submits this column.
        /// </summary>
        private int _touchedColumn;
        /// <summary>
        /// The local player's hovering ladybug. addBug takes it over, so the same object dives
        /// instead of a new one being spawned.
        /// </summary>
        private Ladybug_Script _touchMarker;
        private GameObject _touchRay;
        /// <summary>
        /// Seconds until the next random blink; a value of zero or below stops blinking, which
        /// HandleEndGame relies on.
        /// </summary>
        private float _bugBlinkTimer;

        /////////////////////
        // Unity Functions //
        /////////////////////

        public override void MStart()
        {
            base.MStart();
            // Stays here until the server's "round" command hands out the first turn.
            _gameState = GameState.GameState_WaitForStart;
        }

        public override void MOnDisable()
        {
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();
        }

        ////////////////////////
        // MiniGame Functions //
        ////////////////////////

        /// <summary>
        /// Sets up and starts the game. Generates the game board and starts a loop.
        /// </summary>
        protected override void StartGame()
        {
            base.StartGame();
            // A first start, so Init builds fresh player data and bug lists and starts the game
            // loop.
            Init(false);
        }

        private void Init(bool inRematch)
        {
            ExitGameIfFocusChange = true;
            // Input stays off while the board is rebuilt and is switched back on once positions
            // and leaves are set.
            input.enabled = false;
            _gameTime = 0;
            // The first blink check runs one second after setup.
            _bugBlinkTimer = 1;

            // Turn of effects
            _endGameEffect.SetActive(false);
            // Both effects are turned off here, so a later SetActive(true) restarts them from the
            // beginning.
            _bugLandEffect.SetActive(false);

            // Reset some variables if it's not a rematch
            if (!inRematch)
            {
                // Player data and bug lists are created only on a first start; a rematch keeps the
                // player data that "init" filled in.
                _playerData = new FourGemPlayerData[2];
                uiManager.labelPlayer1.text = string.Empty;
                uiManager.labelPlayer2.text = string.Empty;

                _flyingBugs = new List<FourGemFlyingBugData>();
                _landedBugs = new List<FourGemFlyingBugData>();
            }
            else
            {

                // Stops the movement trigger on both avatars before the new round.
                SetAvatarAnimation(0, ActorMesh.AnimationMovementTriggerName, false);
                SetAvatarAnimation(1, ActorMesh.AnimationMovementTriggerName, false);

                foreach (FourGemFlyingBugData leftOverFlyingBug in _flyingBugs)
                {
                    // Ladybug objects from the previous round are destroyed. The columns start
                    // empty again because fresh containers replace the _gamePieces entries below.
                    Destroy(leftOverFlyingBug.bug.gameObject);
                }
                _flyingBugs.Clear();

                foreach (FourGemFlyingBugData leftOverLandedBug in _landedBugs)
                {
                    Destroy(leftOverLandedBug.bug.gameObject);
                }
                _landedBugs.Clear();
            }

            // The z of "ColumnPositions" is used as the depth for every ladybug, marker and spawn
            // position.
            Transform gridPositionsIn = _gameBoard.transform.Find("ColumnPositions");
            _bugZ = gridPositionsIn.transform.localPosition.z;
            Transform gridPositions = gridPositionsIn.transform.Find("Bugs");

            // The column count comes from the number of child markers, so the board width is set
            // by the scene.
            _bugX = new float[gridPositions.childCount];
            _gamePieces = new GameObject[gridPositions.childCount];

            for (int i = 0; i < gridPositions.childCount; i++)
            {
                _bugX[i] = gridPositions.GetChild(i).transform.localPosition.x;
                // An empty container at the board origin; ladybugs are parented to it, so its
                // child count doubles as the row counter.
                _gamePieces[i] = new GameObject();
                _gamePieces[i].transform.parent = _gameBoard.transform;
                _gamePieces[i].transform.localPosition = new Vector3(0, 0, 0);
            }

            Transform rowPositions = _gameBoard.transform.Find("RowPositions").transform.Find("Bugs");
            // For example, with 7 row markers, rows 0 to 5 are landing heights and index 6 is the
            // spawn height, and HandleTouchUp accepts a column while it holds fewer than 6 pieces.
            _bugY = new float[rowPositions.childCount];
            for (int i = 0; i < rowPositions.childCount; i++)
            {
                _bugY[i] = rowPositions.GetChild(i).transform.localPosition.y;
            }

            // Hides every leaf in every column; only the first leaf of each column is shown again,
            // and addLeaf reveals the rest as ladybugs land.
            for (int i = 0; i < _leaves.transform.childCount; i++)
            {
                for (int j = 0; j < _leaves.transform.GetChild(i).childCount; j++)
                {
                    _leaves.transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < _leaves.transform.childCount; i++)
            {
                _leaves.transform.GetChild(i).GetChild(0).gameObject.SetActive(true); // leaf that extends bugs cant' fall begins at 1th index
            }

            input.enabled = true;
            // On a rematch the PlayGame loop from the first start is still running, because only
            // ExitGame sets _gameFinished, so only the music is restarted.
            if (!inRematch)
            {
                StartCoroutine(PlayGame());
            }
            else
            {
                FourGemAudio.PlayFGMusic();
            }
        }

        ///////////////
        // Game Loop //
        ///////////////

        /// <summary>
        /// The game loop updates the turn timer, the falling ladybugs and their blinking until the game has finished.
        /// </summary>
        IEnumerator PlayGame()
        {
            // The loop runs until ExitGame sets this flag; ending a round does not stop it.
            _gameFinished = false;

            // Home screen setup
            FourGemAudio.PlayFGMusic();
            // HandleMessage's "init" case later reads the player ids, names and avatar ids.
            MinigameXtHandler.SendMessage(miniGameID, new string[] { "init" });

            // Show Instructions
            uiManager.ShowHowToPlay();
            FourGemAudio.PlayHowToPlay();

            // Loop
            while (!_gameFinished)
            {
                // Update Turn Timer
                if ((_gameState == GameState.GameState_PlayerMove) && (_turnTimer > 0))
                {
                    float oldTurnTimer = _turnTimer;
                    _turnTimer -= Time.deltaTime;
                    // Each threshold fires once, on the frame the timer crosses it. For example,
                    // going from 7.02 to 6.99 shows the warning. Reaching zero is not handled
                    // here; TimeIsUpCounterTriggered covers that.
                    if ((oldTurnTimer > 7) && (_turnTimer <= 7))
                    {
                        uiManager.ShowTimerWarning();
                    }
                    if ((oldTurnTimer > 5) && (_turnTimer <= 5))
                    {
                        uiManager.ShowTimerCountdown();
                    }
                }

                // Closes the instructions on the frame where adding this frame's delta carries
                // _gameTime to 5 seconds or more.
                if (_gameTime < 5)
                {
                    if (_gameTime + Time.deltaTime >= 5)
                    {
                        uiManager.BtnClicked_CloseInstructions();
                    }
                }

                // Ladybug falling
                for (int i = _flyingBugs.Count; i > 0;)
                {
                    --i;
                    FourGemFlyingBugData flyingBug = _flyingBugs[i];
                    // A ladybug moves only in the dive or flying-down animator states, so it holds
                    // position while its take-off animation plays.
                    if (flyingBug.bug._animator.GetCurrentAnimatorStateInfo(0).IsName("Dive_Down") || flyingBug.bug._animator.GetCurrentAnimatorStateInfo(0).IsName("Flying_Down"))
                    {
                        Vector3 localPosition = flyingBug.bug.transform.localPosition;
                        localPosition.y += Time.deltaTime * flyingBug.speed;

                        bool atDestination = false;
                        // Positive speed means rising toward the row, so arrival is at or above
                        // its height; otherwise arrival is at or below it.
                        if (flyingBug.speed > 0)
                        {
                            if (localPosition.y >= _bugY[flyingBug.row])
                            {
                                atDestination = true;
                            }
                        }
                        else
                        {
                            if (localPosition.y <= _bugY[flyingBug.row])
                            {
                                atDestination = true;
                            }
                        }

                        if (atDestination)
                        {
                            // Snaps to the exact row height so a large frame delta cannot leave
                            // the ladybug past its row.
                            localPosition.y = _bugY[flyingBug.row];
                            flyingBug.bug._animator.SetTrigger("Land");
                            _flyingBugs.Remove(flyingBug);
                            _landedBugs.Add(flyingBug);

                            addLeaf(flyingBug.column, flyingBug.row);

                            FourGemAudio.PlayLadyBugBnceUp();

                            // "markdone" is sent only after landing, so the turn change or the end
                            // of the round waits for the animation to finish.
                            MinigameXtHandler.SendMessage(miniGameID, new string[] { "markdone" });

                            // Turning the effect off and on restarts it for each landing.
                            _bugLandEffect.SetActive(false);
                            _bugLandEffect.SetActive(true);
                        }
                        // Even though flyingBug is a copy, bug is a reference, so the new position
                        // reaches the actual transform.
                        flyingBug.bug.transform.localPosition = localPosition;
                    }
                }

                if (_bugBlinkTimer > 0)
                {
                    _bugBlinkTimer -= Time.deltaTime;
                    if (_bugBlinkTimer <= 0)
                    {
                        // Blinks start once more than three ladybugs have landed; the next blink
                        // is then scheduled 1 to 7 seconds later.
                        if (_landedBugs.Count > 3)
                        {
                            _landedBugs[Random.Range(0, _landedBugs.Count)].bug._animator.SetTrigger("Blink");
                        }
                        _bugBlinkTimer = Random.Range(1.0f, 7.0f);
                    }
                }

                // Waits till next frame to continue
                yield return null;
            }
            // Reached only after ExitGame, which turns off input and stops the looping sounds.
            input.enabled = false;

            FourGemAudio.StopLoops();
        }

        /// <summary>
        /// Works only during the local move; leaving PlayerMove blocks any later touch-up from
        /// sending a mark.
        /// </summary>
        public void TimeIsUpCounterTriggered()
        {
            if (_gameState == GameState.GameState_PlayerMove)
            {
                _gameState = GameState.GameState_WaitForMoveComplete;
                MinigameXtHandler.SendMessage(miniGameID, new string[] { "time" });
                uiManager.ShowTimeIsUp();
            }
        }

        ///////////////////
        // Rematch Logic //
        ///////////////////

        public override void DoRematch()
        {
            // Restores the close button that HandleEndGame hid, then resets the board without
            // starting a second loop.
            uiManager.ShowCloseButton();
            Init(true);
        }

        /////////////////////
        // UI button logic //
        /////////////////////

        public void handleCloseEndGamePopup()
        {
            ShowRematchWindow();
        }

        /// <summary>
        /// The flag makes a repeated exit do nothing and also ends the PlayGame loop.
        /// </summary>
        public override void ExitGame()
        {
            if (!_gameFinished)
            {
                _gameFinished = true;
                base.ExitGame();
            }
        }

        /// <summary>
        /// Overried to handle game messages from server
        /// </summary>
        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            // Command-specific values start at index 3 of inParams in every case below.
            base.HandleMessage(inCmd, inParams);

            switch (inCmd)
            {
                case "init":
                    // Indices 3 to 5 are the first server slot's id, name and avatar id; indices 6
                    // to 8 are the second slot's.
                    _playerData[0].playerId = int.Parse(inParams[3]);
                    _playerData[0].playerName = inParams[4];
                    _playerData[0].playerAvatarId = int.Parse(inParams[5]);
                    _playerData[1].playerId = int.Parse(inParams[6]);
                    _playerData[1].playerName = inParams[7];
                    _playerData[1].playerAvatarId = int.Parse(inParams[8]);

                    // If the first slot's id does not match the local user, the local player is
                    // taken to be slot 1.
                    _myPlayerIndex = _playerData[0].playerId == UserInfo.Me.User.sfsUserId ? 0 : 1;
                    _otherPlayerIndex = _myPlayerIndex == 0 ? 1 : 0;

                    _playerData[_myPlayerIndex].displayName = UserInfo.Me.User.GetUserName(true);
                    UserInfo otherPlayerInfo = UserInfo.GetByUserName(_playerData[_otherPlayerIndex].playerName);
                    _playerData[_otherPlayerIndex].displayName = otherPlayerInfo != null ? otherPlayerInfo.GetUserName(true) : string.Empty;

                    // Label 1 always shows the local player and label 2 the opponent, whatever
                    // their server slots.
                    uiManager.labelPlayer1.text = _playerData[_myPlayerIndex].displayName;
                    uiManager.labelPlayer2.text = _playerData[_otherPlayerIndex].displayName;

                    // Server slot 0 is drawn blue and slot 1 red, so the icon and glow colours on
                    // each side follow the local player's slot.
                    uiManager.graphic_leftPlayerIconBlue.SetActive(_myPlayerIndex == 0);
                    uiManager.graphic_leftPlayerIconRed.SetActive(_myPlayerIndex != 0);
                    uiManager.graphic_rightPlayerIconRed.SetActive(_myPlayerIndex == 0);
                    uiManager.graphic_rightPlayerIconBlue.SetActive(_myPlayerIndex != 0);

                    uiManager.graphic_leftPlayerGlowBlue.SetActive(_myPlayerIndex == 0);
                    uiManager.graphic_leftPlayerGlowRed.SetActive(_myPlayerIndex != 0);
                    uiManager.graphic_rightPlayerGlowRed.SetActive(_myPlayerIndex == 0);
                    uiManager.graphic_rightPlayerGlowBlue.SetActive(_myPlayerIndex != 0);

                    // Turn labels are filled by server slot, not by local and other, matching
                    // ActivatePlayerTurn's 1-or-2 argument.
                    uiManager.labelPlayer1TurnFG.text = System.String.Format(LocalizationChartData.GetString("19806"), _playerData[0].displayName);
                    uiManager.labelPlayer1TurnBG.text = System.String.Format(LocalizationChartData.GetString("19806"), _playerData[0].displayName);
                    uiManager.labelPlayer2TurnFG.text = System.String.Format(LocalizationChartData.GetString("19806"), _playerData[1].displayName);
                    uiManager.labelPlayer3TurnBG.text = System.String.Format(LocalizationChartData.GetString("19806"), _playerData[1].displayName);

                    // Avatar entry 0 is the local player at _avatarPos1; SetAvatarAnimation
                    // indices 0 and 1 follow this order.
                    MiniGameAvatarInfo[] avatarInfo = new MiniGameAvatarInfo[2];
                    avatarInfo[0].userName = _playerData[_myPlayerIndex].playerName;
                    avatarInfo[0].avatarInvId = _playerData[_myPlayerIndex].playerAvatarId;
                    avatarInfo[0].avatarTransform = _avatarPos1.transform;
                    avatarInfo[0].avatarActorDefID = "22115";
                    avatarInfo[1].userName = _playerData[_otherPlayerIndex].playerName;
                    avatarInfo[1].avatarInvId = _playerData[_otherPlayerIndex].playerAvatarId;
                    avatarInfo[1].avatarTransform = _avatarPos2.transform;
                    avatarInfo[1].avatarActorDefID = "22115";

                    SetUpAvatars(avatarInfo);

                    break;

                // Marks the round as ended so HandleLeaveMessage does not run the end-game a
                // second time.
                case "mr":
                    _gameState = GameState.GameState_RoundEnded;
                    break;

                case "round":
                    // Ignored once the round is ending, so a late turn assignment cannot reopen
                    // input.
                    if (_gameState != GameState.GameState_RoundEnding)
                    {
                        _gameState = GameState.GameState_WaitForMoveComplete;
                        _activePlayerIndex = int.Parse(inParams[3]);
                        UpdateTurn();
                    }
                    break;

                // Index 3 is the marking slot, 4 the column, 5 the result and 6 and 7 the result
                // data. On a win, indices 7 to 14 hold the winning pairs.
                case "mark":
                    _playerThatMarked = int.Parse(inParams[3]);
                    _markResult = inParams[5];
                    _markResultData1 = inParams[6];
                    _markResultData2 = inParams[7];
                    if (_markResult == "1")
                    {
                        _markWinners = new int[8];
                        for (int i = 0; i < 8; ++i)
                        {
                            _markWinners[i] = int.Parse(inParams[7 + i]);
                        }
                    }

                    // Slot 0 gets player 1's ladybug template and slot 1 gets player 2's.
                    addBug(_playerThatMarked == 0, int.Parse(inParams[4]));
                    break;

                case "markdone":
                    {
                        // Result "0" with data "0" passes the turn; result "0" with any other data
                        // is a tie, sent as winner 2; otherwise the marker won and the winning
                        // ladybugs celebrate.
                        if (_markResult == "0")
                        {
                            if (_markResultData1 == "0")
                            {
                                _activePlayerIndex = int.Parse(_markResultData2);
                                UpdateTurn();
                            }
                            else
                            {
                                HandleEndGame(2, false);
                            }
                        }
                        else
                        {
                            HandleEndGame(_playerThatMarked, true);
                        }
                    }
                    break;
                case "emote":
                    // Slot 1 is the opponent's side, the same slot the test commands below use.
                    uiManager.SetEmote(1, int.Parse(inParams[3]));
                    break;
                case "chat":
                    uiManager.SetChat(1, int.Parse(inParams[3]));
                    break;
                case "invalid":
                case "wp":
                    // A rejected mark or a turn reassignment throws away the hover marker, and the
                    // turn is re-issued from index 7.
                    if (_touchMarker != null)
                    {
                        Destroy(_touchMarker.gameObject);
                        _touchMarker = null;
                    }
                    _activePlayerIndex = int.Parse(inParams[7]);
                    UpdateTurn();
                    break;
            }
        }

        protected override void HandleLeaveMessage(string[] inParams)
        {
            base.HandleLeaveMessage(inParams);
            // Don't handle a game end twice
            if (_gameState != GameState.GameState_RoundEnded && _gameState != GameState.GameState_RoundEnding)
            {
                // Awards the round to the local player without the celebration, unless the round
                // is already ending or ended.
                HandleEndGame(_myPlayerIndex, false);
            }
        }

        public void HandleEndGame(int inPlayerThatWon, bool inCelebrate)
        {
            // The guard makes the end-game run only once per round, since "markdone" and leave
            // messages can both reach it.
            if (_gameState != GameState.GameState_RoundEnding)
            {
                uiManager.HideCloseButton();
                // Setting the timer to zero stops PlayGame's blink scheduling.
                _bugBlinkTimer = 0;
                _gameState = GameState.GameState_RoundEnding;

                int pvpGemBalance = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34163", true).Int;
                int pvpGemTime = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34162", true).Int;
                int pvpGemBalanceConsolation = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("34155", true).Int;

                // Gems default to the chart's time amount, which a loss keeps with result 0. A tie
                // pays the consolation amount with result 2. A win pays the full balance amount if
                // _gameTime passed 15 seconds, otherwise the consolation amount, with result 1.
                int gemsEarned = pvpGemTime;
                int pvpGemResult = 0;

                FourGemAudio.StopFGMusic();
                if (inPlayerThatWon == 2)
                {
                    GameOver(EWinCondition.TIE);
                    FourGemAudio.PlayNiceTry();

                    SetAvatarAnimation(0, "PVP_Celebrate", false);
                    SetAvatarAnimation(1, "PVP_Celebrate", false);
                    gemsEarned = pvpGemBalanceConsolation;
                    pvpGemResult = 2;
                    StartCoroutine(HandleEndGamePopup(0.5f, pvpGemResult, gemsEarned));
                }
                else
                {
                    // Avatar 0 is always the local player, so the winner's display index is 0 when
                    // the local slot won and 1 otherwise.
                    SetAvatarAnimation(inPlayerThatWon == _myPlayerIndex ? 0 : 1, "PVP_Celebrate", false);
                    SetAvatarAnimation(inPlayerThatWon != _myPlayerIndex ? 0 : 1, "PVP_Fail", false);

                    if (inPlayerThatWon == _myPlayerIndex)
                    {
                        GameOver(EWinCondition.SUCCESS);
                        FourGemAudio.PlayFireworks();
                        FourGemAudio.PlayYouWin();
                        _endGameEffect.SetActive(true);
                        if (_gameTime > 15f)
                        {
                            gemsEarned = pvpGemBalance;
                        }
                        else
                        {
                            gemsEarned = pvpGemBalanceConsolation;
                        }
                        pvpGemResult = 1;
                    }
                    else
                    {
                        GameOver(EWinCondition.FAILURE);
                        FourGemAudio.PlayNiceTry();
                    }

                    if (inCelebrate)
                    {
                        FourGemAudio.PlayLadyBugVictryHop();
                        // Even indices are columns and odd indices are rows. Each pair triggers
                        // Celebrate on the first landed ladybug at that cell.
                        for (int i = 0; i < 8; i += 2)
                        {
                            foreach (FourGemFlyingBugData bug in _landedBugs)
                            {
                                if (bug.row == _markWinners[i + 1] && bug.column == _markWinners[i])
                                {
                                    bug.bug._animator.SetTrigger("Celebrate");
                                    break;
                                }
                            }
                        }
                    }
                    // A decisive result waits 1.25 seconds before the popup so the celebration can
                    // play; a tie waits 0.5 seconds.
                    StartCoroutine(HandleEndGamePopup(1.25f, pvpGemResult, gemsEarned));
                }
                // GiveGems is skipped when the chart amount for this result is zero.
                if (gemsEarned != 0)
                {
                    GiveGems(gemsEarned);
                }
            }
        }

        public IEnumerator HandleEndGamePopup(float inSecondsToDelay, int inResultType, int inGemsWon)
        {
            // The player doesn't need to see instant results for the winning message.
            yield return new WaitForSeconds(inSecondsToDelay);

            uiManager.ActivateEndGamePopup(inResultType, inGemsWon);
        }

        /////////////////////////
        // Actual game methods //
        /////////////////////////

        public void UpdateTurn()
        {
            if (_gameState != GameState.GameState_RoundEnding)
            {
                // The UI expects 1 or 2, so server slot 0 maps to 1 and slot 1 to 2.
                uiManager.ActivatePlayerTurn(_activePlayerIndex == 0 ? 1 : 2, _myPlayerIndex == _activePlayerIndex);
                FourGemAudio.PlayPlayerTurn();
                if (_myPlayerIndex == _activePlayerIndex)
                {
                    // Twenty-two seconds for the local move; PlayGame shows the warning at 7
                    // seconds and the countdown at 5.
                    _turnTimer = 22f;
                    FourGemAudio.PlayTurnStinger();
                    _gameState = GameState.GameState_PlayerMove;
                }
                else
                {
                    // A negative timer stops PlayGame's countdown, and hiding the ray clears the
                    // local aim guide during the opponent's turn.
                    _turnTimer = -1;
                    if (_touchRay != null)
                    {
                        _touchRay.SetActive(false);
                    }
                    _gameState = GameState.GameState_WaitForMoveComplete;
                }
            }
        }

        /// <summary>
        /// inTouchPoint.x arrives already negated by the input handler, so it matches the _bugX
        /// values that placement code negates.
        /// </summary>
        public void HandleTouchDown(Vector3 inTouchPoint)
        {
            if (_gameState == GameState.GameState_PlayerMove)
            {
                int lastColumn = _touchedColumn;
                _touchedColumn = 0;

                // The width of player 1's sprite bounds, halved below, sets how far past a
                // column's x a touch still counts as that column.
                float spriteWidthCenterGap = _bugTemplatePlayer1.transform.GetChild(0).GetComponent<Renderer>().bounds.size.x;
                // Column 0 is the default. For example, with _bugX of 3, 2, 1, 0 and a width of 1,
                // a touch at x 1.2 passes columns 1 and 2 and breaks at 3, selecting column 2.
                for (int i = 1; i < _bugX.Length; i++)
                {
                    // closest will be the greatest index with an x that's larger than inTouchPoint
                    if (inTouchPoint.x > (_bugX[i] + (spriteWidthCenterGap / 2)))
                        break;

                    _touchedColumn = i;
                }

                // The marker hovers at the spawn height, the last _bugY entry, over the chosen
                // column.
                Vector3 newLocation = new Vector3(-_bugX[_touchedColumn], _bugY[_bugY.Length - 1], _bugZ);

                // setup ladybug square position over the touched column
                if (_touchMarker == null)
                {
                    // The template matches the local player's server slot, the same choice addBug
                    // makes for that slot.
                    Ladybug_Script template = UserInfo.Me.User.sfsUserId == _playerData[0].playerId ? _bugTemplatePlayer1 : _bugTemplatePlayer2;
                    _touchMarker = SharedUtils.Instance(template) as Ladybug_Script;
                    _touchMarker.transform.parent = _gameBoard.transform;
                    _touchMarker._animator.SetTrigger("Fly");
                    FourGemAudio.PlayLadyBugAppear();
                    FourGemAudio.PlayLadyBugLp();
                    // Forcing lastColumn to -1 makes the channel-select sound play on the marker's
                    // first appearance.
                    lastColumn = -1;
                }

                _touchMarker.transform.localPosition = newLocation;

                UpdateTouchRay(_touchedColumn, true);

                if (lastColumn != _touchedColumn)
                {
                    FourGemAudio.PlayChannelSelect();
                }
            }
        }

        /// <summary>
        /// Called once on release. A legal column sends the mark and keeps the marker for addBug; a
        /// full column destroys the marker.
        /// </summary>
        public void HandleTouchUp()
        {
            if (_gameState == GameState.GameState_PlayerMove)
            {
                int gamePieceAmount = _gamePieces[_touchedColumn].transform.childCount;

                // allow touch if column isn't full
                if (gamePieceAmount < (_bugY.Length - 1))
                {
                    _gameState = GameState.GameState_WaitForMoveComplete;
                    MinigameXtHandler.SendMessage(miniGameID, new string[] { "mark", _touchedColumn.ToString() });
                }
                else
                {
                    if (_touchMarker != null)
                    {
                        Destroy(_touchMarker.gameObject);
                        _touchMarker = null;
                    }
                }
                UpdateTouchRay(_touchedColumn, false);
            }
            // Stops the marker's loop sound on every release, including when it is not the local
            // move.
            FourGemAudio.StopLoops();
        }

        public void addLeaf(int inColumn, int inRow)
        {
            // Row 0's leaf is shown by Init, and a ladybug landing in row r reveals leaf r + 1.
            // For example, row 2 shows leaf 3. Rows 5 and up reveal nothing.
            if (inRow < 5)
            {
                _leaves.transform.GetChild(inColumn).GetChild(inRow + 1).gameObject.SetActive(true); // leaf is one level ahead or bug row
            }
        }

        public void addBug(bool inPlayerOne, int inColumn)
        {
            // Counted before the new ladybug is parented, so this count is the row it will land
            // in.
            int gamePieceAmount = _gamePieces[inColumn].transform.childCount;

            FourGemFlyingBugData flyingBug;
            // The local player's hover marker continues into the dive; an opponent's ladybug is
            // spawned fresh with the skip-fly trigger.
            if (_touchMarker != null)
            {
                flyingBug.bug = _touchMarker;
                flyingBug.bug._animator.SetTrigger("Fly_Down");
                _touchMarker = null;
            }
            else
            {
                flyingBug.bug = SharedUtils.Instance(inPlayerOne ? _bugTemplatePlayer1 : _bugTemplatePlayer2) as Ladybug_Script;
                flyingBug.bug._animator.SetTrigger("Fly_Down_Skip_Fly");
                FourGemAudio.PlayLadyBugAppear();
            }

            FourGemAudio.PlayLadyBugJump();
            // The dive sound depends on how deep the ladybug falls; counts above 5 play none.
            switch (gamePieceAmount)
            {
                case 0:
                    FourGemAudio.PlayBugDiveT1();
                    break;
                case 1:
                    FourGemAudio.PlayBugDiveT2();
                    break;
                case 2:
                    FourGemAudio.PlayBugDiveT3();
                    break;
                case 3:
                    FourGemAudio.PlayBugDiveT4();
                    break;
                case 4:
                    FourGemAudio.PlayBugDiveT5();
                    break;
                case 5:
                    FourGemAudio.PlayBugDiveT6();
                    break;
            }
            // Parenting at once raises the column's child count, so a following mark in the same
            // column targets the next row even while this ladybug is still falling.
            flyingBug.bug.transform.parent = _gamePieces[inColumn].transform;
            flyingBug.bug.transform.localPosition = new Vector3(-_bugX[inColumn], _bugY[_bugY.Length - 1], _bugZ);
            // Speed is the distance from the spawn height to row min(count, 3), divided by 0.75,
            // so rows 0 to 3 arrive in 0.75 seconds. Rows 4 and up reuse row 3's speed and stop
            // when they reach their own row height.
            flyingBug.speed = (_bugY[(gamePieceAmount > 3 ? 3 : gamePieceAmount)] - flyingBug.bug.transform.localPosition.y) / 0.75f;
            flyingBug.row = gamePieceAmount;
            flyingBug.column = inColumn;
            _flyingBugs.Add(flyingBug);
        }

        /// <summary>
        /// Each child of the rays object serves both as a column position and, indexed by piece
        /// count, as a scale, so the ray's length follows how full the aimed column is.
        /// </summary>
        public void UpdateTouchRay(int inColumn, bool bTouchActive)
        {
            if (bTouchActive)
            {
                GameObject rays = UserInfo.Me.User.sfsUserId == _playerData[0].playerId ? _raysPlayer1 : _raysPlayer2;
                if (_touchRay == null)
                {
                    // The ray is cloned once from the first child and reused, moved and rescaled
                    // on every later touch.
                    _touchRay = SharedUtils.Instance(rays.transform.GetChild(0).gameObject) as GameObject;
                    _touchRay.transform.parent = _gameBoard.transform;
                }

                _touchRay.SetActive(true);
                int gamePieceAmount = _gamePieces[inColumn].transform.childCount;

                Transform columns = rays.transform.GetChild(inColumn);
                _touchRay.transform.localPosition = new Vector3(-columns.localPosition.x, columns.localPosition.y, columns.localPosition.z);
                Transform rows = rays.transform.GetChild(gamePieceAmount);
                _touchRay.transform.localScale = rows.localScale;
            }
            else if (_touchRay)
            {
                // Releasing hides the ray but keeps it for the next touch.
                _touchRay.SetActive(false);
            }
        }

        ///////////
        // Tests //
        ///////////

        #region Test Methods

        [MGConsoleCommand]
        private void testOpponentEmote(int emoteIndex)
        {
            // Lets the console show an opponent emote in slot 1 without a server message.
            uiManager.SetEmote(1, emoteIndex);
        }

        [MGConsoleCommand]
        private void testOpponentChat(int chatIndex)
        {
            uiManager.SetChat(1, chatIndex);
        }
        #endregion
    }
}
