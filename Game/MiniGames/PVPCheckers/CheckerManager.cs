/*
 * Runs the local side of a two-player networked checkers match. It parses the start message into
 * player slots and avatars. It waits for the how-to-play screen and a server "start", then turns
 * board clicks into single moves or multi-jump chains. It animates each hop and sends it to the
 * opponent, and replays moves received from the opponent. Shared counters gate input and decide
 * when a turn ends, how gems are paid, when a tie countdown runs, and who wins. Turns pass through
 * endTurn and the "startTurn" message, and every end of game goes through HandleEndGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using UnityEngine;

namespace MiniGames.PVPCheckers
{
    public class CheckerManager : PVPGameBase<CheckerManager, CheckerData>
    {
        #region VARIABLES

        #region SETUP-VARIABLE

#pragma warning disable 0414
        public TestOptions testOptions;

#pragma warning restore 0414
        /// <summary>
        /// Used as the tween duration in seconds for the horizontal and vertical moves in
        /// MovePiece, not as a speed.
        /// </summary>
        [Tooltip("How long the moving piece will take to tween from start cell to end cell.")]
        public float journeySpeed = 1f;

        /// <summary>
        /// Seconds InitializeGame waits after showing the how-to-play panel before closing it
        /// itself, if the player has not closed it.
        /// </summary>
        public float autoStartTime = 10f;
        /// <summary>
        /// World Y target of the vertical tween in MovePiece; coinJumpCurve shapes how the piece
        /// travels toward it over journeySpeed seconds.
        /// </summary>
        public float coinJumpHeight = 2f;
        /// <summary>
        /// Seconds a spawned coin pile or gem bag stays in the scene before SpawnGems destroys it.
        /// </summary>
        public float gemsLifeSpan = 3f;
        public int turnTime = 20;
        /// <summary>
        /// Number of consecutive non-capturing moves, counted for both players, after which a
        /// reduced board becomes a tie; the countdown starts ten moves earlier.
        /// </summary>
        public int turnsForTie = 40;
        
        /// <summary>
        /// One seat at the table. The serialized fields are the scene platform and highlight. The
        /// non-serialized fields are filled from the start message.
        /// </summary>
        [Serializable]
        public class Player
        {
            public Transform platformPosition;
            public GameObject platformHighlight;

            /// <summary>
            /// Index into _storedPlayerInfo (0 or 1); also the value compared with the "start" and
            /// "gameover" payloads.
            /// </summary>
            [NonSerialized]
            public int playerInfoIndex;
            [NonSerialized]
            public int playerId;
            [NonSerialized]
            public bool wentFirst;
        }

        /// <summary>
        /// Turn flow: MyMove accepts clicks, WatchingTurn means the local move is animating and is
        /// being sent, WaitForOpponentsMove replays incoming moves, and GameEnded stops endTurn and
        /// leave handling.
        /// </summary>
        public enum CheckersGameState
        {
            HowToPlay,
            MyMove,
            WatchingTurn,
            WaitForOpponentsMove,
            GameEnded
        }

        public enum TestOptions
        {
            normal,
            multiJump,
            multiJump2,
            noMoves,
            noMoves2,
            jira5041,
            endGame
        };

        /// <summary>
        /// player1 is the inviter's slot for ids and info index, but its platform and highlight
        /// always show the local player, whichever slot that is.
        /// </summary>
        public Player player1;
        public Player player2;
        
        /// <summary>
        /// Started in SetupGame; its elapsed time scales the end-of-game gem payout.
        /// </summary>
        private Stopwatch _levelStopwatch = new Stopwatch();
        
        public CheckersMinigameUIManager uiManager;
        public GameBoard gameBoard;

        /// <summary>
        /// Avatar data for slots 0 and 1, filled by HandleStartMessage and passed to SetUpAvatars
        /// once InitializeGame runs.
        /// </summary>
        private MiniGameBase.MiniGameAvatarInfo[] _storedPlayerInfo;

        public bool inviter { get; set; }

        /// <summary>
        /// Aliases of player1 or player2 chosen by inviter; used wherever slot indexes must be
        /// compared with network payloads.
        /// </summary>
        private Player _me, _opponent;

        #endregion

        #region GAMEPLAY
        
        public int piecesForWin { get; set; }
        public int gemsWon { get; set; }

        /// <summary>
        /// Set when the player closes the how-to-play panel, so the auto-start in InitializeGame
        /// does not close it a second time.
        /// </summary>
        private bool _howToPlayClosed;
        private bool _otherPlayerLeft;
        private bool _tieConditionMet;
        private bool _timeRanOut;
        
        /// <summary>
        /// Non-capturing moves since the last capture. TieConditionsPossible increments it, and a
        /// capture in MovePiece resets it to 0.
        /// </summary>
        private int _turnsSinceLastJump;

        /// <summary>
        /// Consecutive turns ended by the timer. It resets to 0 when the player moves on their own,
        /// unless it has already reached 2. OnTimeRanOut stops auto-moving on the third.
        /// </summary>
        public int timedOutTurns { get; set; }

        /// <summary>
        /// Cell holding the piece being moved; during a jump chain it follows the piece to each
        /// landing cell.
        /// </summary>
        public GameBoardCell selectedCell { get; set; }
        private int _piecesCaptured;
        /// <summary>
        /// Number of capture animations still running (see RemovePiece). SetSelectedCell ignores
        /// clicks and HandleJumps waits while it is non-zero.
        /// </summary>
        private int _piecesActive;
        private int _opponentPiecesCaptured;
        
        /// <summary>
        /// Hops of the jump chain being built this turn, in order; element 0 starts on the piece's
        /// original cell. It is empty when no chain is in progress.
        /// </summary>
        public List<GameBoard.MoveInfo> turnMovesAvailable { get; set; }

        /// <summary>
        /// Opponent pieces captured this turn; picks the gem tier in UpdateHUD and the pile or bag
        /// prefab in SpawnGems. Reset by "start" and "startTurn".
        /// </summary>
        private int _piecesJumpedThisTurn;

        public CheckersGameState gameState { get; set; }

        public GameObject coinPile;
        public GameObject gemBag;

        public AnimationCurve coinJumpCurve;
        public AnimationCurve coinWaitCurve;
#endregion

        #endregion

        #region UNITY FUNCTIONS

        public override void MAwake()
        {
            base.MAwake();
        }

        public override void MStart()
        {
            base.MStart();
        }

        protected override void StartGame()
        {
            base.StartGame();
        }

        public override void MOnDestroy()
        {
            base.MOnDestroy();
        }

        #endregion
        
        /// <summary>
        /// Payload fields start at index 4: the two player ids, then an inventory id and a user
        /// name for slot 0 and then for slot 1.
        /// </summary>
        protected override void HandleStartMessage(string[] inParams)
        {
            base.HandleStartMessage(inParams);

            ExitGameIfFocusChange = true;
            int i = 4;
            
            player1.playerId = int.Parse(inParams[i++]);
            player2.playerId = int.Parse(inParams[i++]);

            _storedPlayerInfo = new MiniGameBase.MiniGameAvatarInfo[2];

            _storedPlayerInfo[0].avatarInvId = int.Parse(inParams[i++]);
            _storedPlayerInfo[0].userName = inParams[i++];
            _storedPlayerInfo[0].parentToTransform = true;
            _storedPlayerInfo[0].avatarActorDefID = "27400";
            player1.playerInfoIndex = 0;

            _storedPlayerInfo[1].avatarInvId = int.Parse(inParams[i++]);
            _storedPlayerInfo[1].userName = inParams[i++];
            _storedPlayerInfo[1].parentToTransform = true;
            _storedPlayerInfo[1].avatarActorDefID = "27400";
            player2.playerInfoIndex = 1;
            
            // The local player is the inviter when slot 0's user name matches the local user, and
            // then owns player1's slot.
            inviter = _storedPlayerInfo[player1.playerInfoIndex].userName == UserInfo.Me.UserName;

            if (inviter)
            {
                _me = player1;
                _opponent = player2;
            }
            else
            {
                _me = player2;
                _opponent = player1;
            }
            
            // The local avatar always stands on player1's platform and the opponent on player2's,
            // so the board is seen from the same side on both clients.
            _storedPlayerInfo[_me.playerInfoIndex].avatarTransform = player1.platformPosition;
            _storedPlayerInfo[_opponent.playerInfoIndex].avatarTransform = player2.platformPosition;
            
            UserInfo userInfo = UserInfo.GetByUserName(_storedPlayerInfo[_opponent.playerInfoIndex].userName);

            if (userInfo != null)
            {
                uiManager.SetPlayerUI(UserInfo.Me.User.GetUserName(true), userInfo.GetUserName(true));
            }

            // Game setup waits on avatar loading inside the coroutine, so turnMovesAvailable and
            // the board exist only after InitializeGame reaches SetupGame.
            StartCoroutine(InitializeGame());
        }

        protected override void HandleMessage(string inCmd, string[] inParams)
        {
            base.HandleMessage(inCmd, inParams);

            // Payload values for these commands start at index 3 of inParams.
            switch (inCmd)
            {
                case "start":
                    uiManager.HideWaitingForPlayer();
                    UIUtils.PlayTweenGroup(uiManager.grp_player1ExpressionButtons, 40);
                    _piecesJumpedThisTurn = 0;

                    // inParams[3] is the slot index of the player who moves first; only that
                    // client enters MyMove.
                    if (_me.playerInfoIndex == int.Parse(inParams[3]))
                    {
                        gameState = CheckersGameState.MyMove;
                        uiManager.SetPlayerActive(true);
                        player1.platformHighlight.SetActive(true);
                    }
                    else
                    {
                        gameState = CheckersGameState.WaitForOpponentsMove;
                        uiManager.SetPlayerActive(false);
                        player2.platformHighlight.SetActive(true);
                    }

                    break;

                // Remote hop: start row/col, end row/col, then an optional jumped row/col that is
                // sent as empty strings when nothing was captured. It is replayed while in
                // WaitForOpponentsMove, so MovePiece does not send it back.
                case "move":
                    GameBoard.MoveInfo move = new GameBoard.MoveInfo(gameBoard.GetCell(new GridPos(int.Parse(inParams[3]), int.Parse(inParams[4])), true),
                                                       gameBoard.GetCell(new GridPos(int.Parse(inParams[5]), int.Parse(inParams[6])), true));
                    if (inParams[7] != string.Empty)
                    {
                        move.jumpedCell = gameBoard.GetCell(new GridPos(int.Parse(inParams[7]), int.Parse(inParams[8])), true);
                    }

                    StartCoroutine(MovePiece(move));
                    break;
                
                // The opponent ended its turn, so the jump-chain state is reset and input is
                // enabled again.
                case "startTurn":
                    _piecesJumpedThisTurn = 0;
                    turnMovesAvailable.Clear();

                    // The second-timeout popup stays up until the next turn starts.
                    if (timedOutTurns == 2)
                    {
                        uiManager.pop_timedOutTwice.SetActive(false);
                    }

                    gameState = CheckersGameState.MyMove;

                    uiManager.SetPlayerActive(true);
                    player1.platformHighlight.SetActive(true);
                    player2.platformHighlight.SetActive(false);

                    break;

                case "emote":
                    CheckersMinigameUIManager.EmoteType emoteType = (CheckersMinigameUIManager.EmoteType)Enum.Parse(typeof(CheckersMinigameUIManager.EmoteType), inParams[3]);
                    // Incoming emotes and chat are always shown on side 1 of the UI.
                    uiManager.SetEmote(1, emoteType);

                    break;

                case "chat":
                    uiManager.SetChat(1, int.Parse(inParams[3]));

                    break;

                case "gameover":
                    HandleEndGame(int.Parse(inParams[3]));
                    break;

            }
        }

        protected override void HandleLeaveMessage(string[] inParams)
        {
            // A leave after the game ended is ignored, so the results screen is not replaced by a
            // forfeit.
            base.HandleLeaveMessage(inParams);

            if (gameState != CheckersGameState.GameEnded)
            {
                StartCoroutine(HandleOtherPlayerLeft());
            }
        }

        #region PRIVATE FUNCTIONS

        /// <summary>
        /// Returns true only if no opponent piece has a legal move. It calls MoveMaker for each
        /// opponent piece, which refills gameBoard.movesAvailable, and stops at the first cell
        /// where that list is non-empty.
        /// </summary>
        private bool OpponentHasNoMoves()
        {
            foreach (GameBoardCell cell in gameBoard.boardSquares)
            {
                if (cell.coin
                    && cell.coin.checkerType == CheckerPiece.CheckerType.NetworkPlayer)
                {
                    gameBoard.MoveMaker(cell, cell.coin.isKing, false, false, false);
                }

                if (gameBoard.movesAvailable.Count > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ends the local turn after a move or jump chain has finished animating. It clears
        /// selection and chain state, then either wins the game at once if the opponent is left
        /// without a move, or passes the turn to the server with "endTurn".
        /// </summary>
        private void endTurn()
        {
            // Guards against a late animation coroutine ending a turn after a win, loss, tie or
            // opponent leave.
            if (gameState == CheckersGameState.GameEnded)
            {
                return;
            }

            gameState = CheckersGameState.WaitForOpponentsMove;
            _timeRanOut = false;
            selectedCell = null;
            gameBoard.movesAvailable.Clear();
            turnMovesAvailable.Clear();

            if (OpponentHasNoMoves())
            {
                playerWins();
            }
            else
            {
                uiManager.SetPlayerActive(false);
                player1.platformHighlight.SetActive(false);
                player2.platformHighlight.SetActive(true);

                string[] data = new string[] { "endTurn" };
                MinigameXtHandler.SendMessage(miniGameID, data);
            }
        }

        /// <summary>
        /// Reports a tie to the server as slot -1 and applies it locally, because this client does
        /// not receive its own gameover back through HandleMessage.
        /// </summary>
        private void tieGame()
        {
            string[] data = new string[] { "gameover", "-1" };
            MinigameXtHandler.SendMessage(miniGameID, data);

            HandleEndGame(-1);
        }

        private void playerWins()
        {
            string[] data = new string[] { "gameover", _me.playerInfoIndex.ToString() };
            MinigameXtHandler.SendMessage(miniGameID, data);

            HandleEndGame(_me.playerInfoIndex);
        }

        /// <summary>
        /// Builds the "move" payload that HandleMessage reads on the other client at offsets 3 to
        /// 8. Empty strings in the jumped fields mark a non-capturing move.
        /// </summary>
        private void SendMoveToOpponent(GameBoard.MoveInfo inMove)
        {
            string[] params1 = new string[7];

            params1[0] = "move";
            params1[1] = inMove.startCell.gridPos.row.ToString();
            params1[2] = inMove.startCell.gridPos.col.ToString();
            params1[3] = inMove.endCell.gridPos.row.ToString();
            params1[4] = inMove.endCell.gridPos.col.ToString();

            if (inMove.jumpedCell)
            {
                params1[5] = inMove.jumpedCell.gridPos.row.ToString();
                params1[6] = inMove.jumpedCell.gridPos.col.ToString();
            }
            else
            {
                params1[5] = params1[6] = string.Empty;
            }

            MinigameXtHandler.SendMessage(miniGameID, params1);
        }

        #endregion

        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Called when the how-to-play panel closes, by a click or by the auto-start. It sends
        /// "ready" and shows the waiting popup until the server's "start" arrives. It does nothing
        /// after the opponent has left.
        /// </summary>
        internal void OnHowToPlayClosed()
        {
            if (_otherPlayerLeft)
            {
                return;
            }
            else
            {
                CheckerAudio.RestartMusic();
            }

            _howToPlayClosed = true;

            string[] data = new string[] { "ready", "-1" };
            MinigameXtHandler.SendMessage(miniGameID, data);

            uiManager.ShowWaitingForPlayer();
        }

        /// <summary>
        /// Handles a click on a board cell. A click on an own piece selects it or deselects it. A
        /// click on a legal target moves the piece, or adds a hop to the jump chain. A click on a
        /// highlighted earlier cell of the chain rolls the chain back to that cell.
        /// </summary>
        internal void SetSelectedCell(GameBoardCell inCell)
        {
            // Input is ignored while capture animations run, so the board model and the animations
            // cannot get out of step.
            if (_piecesActive != 0)
            {
                return;
            }
            
            if (uiManager.popText_yourTurn.activeSelf)
            {
                uiManager.TurnPopUp_tweenComplate();
            }
            
            // A new piece can only be chosen while no jump chain is in progress; once a hop is
            // staged the player must finish or roll back the chain.
            if (inCell.coin
                && inCell.coin.checkerType == CheckerPiece.CheckerType.Player
                && turnMovesAvailable.Count == 0)
            {
                turnMovesAvailable.Clear();

                if (selectedCell && selectedCell.coin)
                {
                    selectedCell.coin.coinHighlight.SetActive(false);
                    selectedCell.coin.kingHighlight.SetActive(false);
                }

                // A second click on the selected piece deselects it and hides its move targets.
                if (inCell == selectedCell)
                {
                    selectedCell.coin.coinHighlight.SetActive(false);
                    selectedCell.coin.kingHighlight.SetActive(false);
                    selectedCell = null;

                    gameBoard.SetMoveHighlights(false);
                }
                else
                {
                    selectedCell = inCell;
                    if (selectedCell.coin.isKing)
                    {
                        selectedCell.coin.kingHighlight.SetActive(true);
                    }
                    else
                    {
                        selectedCell.coin.coinHighlight.SetActive(true);
                    }

                    CheckerAudio.PlayCheckerSelect();
                    // Fills gameBoard.movesAvailable for this piece and shows its targets.
                    gameBoard.MoveMaker(inCell, inCell.coin.isKing, true, false, true);
                }
            }
            else if (!inCell.coin && selectedCell)
            {
                // GetMove returns the available move ending at the clicked cell, or null if the
                // cell is not a target.
                GameBoard.MoveInfo thisMove = gameBoard.GetMove(inCell);

                if (thisMove != null)
                {
                    CheckerAudio.PlayCheckerSelect();

                    // A jump is staged, not animated. The coin is moved straight to the landing
                    // cell, and the next hops are computed from there.
                    if (thisMove.jumpedCell)
                    {
                        GameBoardCell startCell = selectedCell;
                        selectedCell = thisMove.endCell;
                        gameBoard.MoveMaker(selectedCell, startCell.coin.isKing, true, true, true);
                        turnMovesAvailable.Add(thisMove);

                        // The chain ends when no further jump exists or the timer has expired. The
                        // coin is put back on the chain's first cell, and HandleJumps replays
                        // every staged hop in order.
                        if (gameBoard.movesAvailable.Count == 0 || _timeRanOut)
                        {
                            gameState = CheckersGameState.WatchingTurn;

                            turnMovesAvailable[0].startCell.coin = startCell.coin;
                            turnMovesAvailable[0].startCell.coin.transform.position = turnMovesAvailable[0].startCell.transform.position;

                            gameBoard.SetMoveHighlights(false);

                            foreach (GameBoard.MoveInfo move in turnMovesAvailable)
                            {
                                move.startCell.highlight.SetActive(false);
                            }

                            StartCoroutine(HandleJumps());

                            if (!_timeRanOut && timedOutTurns != 2)
                            {
                                timedOutTurns = 0;
                            }
                        }
                        else
                        {
                            // More jumps are possible, so the coin waits on the landing cell and
                            // the vacated cell stays highlighted as a rollback point.
                            selectedCell.coin = startCell.coin;
                            selectedCell.coin.transform.position = selectedCell.transform.position;
                            startCell.coin = null;
                            startCell.highlight.SetActive(true);
                        }
                    }
                    else
                    {
                        gameState = CheckersGameState.WatchingTurn;
                        gameBoard.SetMoveHighlights(false);
                        StartCoroutine(MovePiece(thisMove));

                        if (!_timeRanOut && timedOutTurns != 2)
                        {
                            timedOutTurns = 0;
                        }
                    }
                }
                else if (inCell.highlight.activeSelf)
                {
                    // Rollback: hops are removed from the end of the chain until the one starting
                    // at the clicked cell is found. Example: with staged hops A→B and B→C, a click
                    // on A hides C's highlight, drops both hops, puts the coin on A and recomputes
                    // moves as a fresh start.
                    CheckerAudio.PlayCheckerSelect();

                    GameBoardCell oldSelectedCell = selectedCell;

                    for (int i = turnMovesAvailable.Count - 1; i >= 0; i--)
                    {
                        if (inCell == turnMovesAvailable[i].startCell)
                        {
                            selectedCell = inCell;
                            selectedCell.coin = oldSelectedCell.coin;
                            oldSelectedCell.coin = null;
                            selectedCell.coin.transform.position = selectedCell.transform.position;

                            turnMovesAvailable.RemoveAt(i);

                            // Index 0 is the piece's original cell, so its moves are computed as
                            // for a new selection; later cells are computed as chain
                            // continuations.
                            if (i == 0)
                            {
                                gameBoard.MoveMaker(selectedCell, selectedCell.coin.isKing, true, false, true);
                            }
                            else
                            {
                                gameBoard.MoveMaker(selectedCell, selectedCell.coin.isKing, true, true, true);
                            }

                            break;
                        }
                        else
                        {
                            turnMovesAvailable[i].endCell.highlight.SetActive(false);
                            turnMovesAvailable.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the turn timer runs out. It undoes any staged jump chain and counts the
        /// timeout. Unless this is the third timeout in a row, it then plays a random legal move
        /// for a random own piece through SetSelectedCell.
        /// </summary>
        public void OnTimeRanOut()
        {
            _timeRanOut = true;

            if (selectedCell && selectedCell.coin)
            {
                selectedCell.coin.coinHighlight.SetActive(false);
                selectedCell.coin.kingHighlight.SetActive(false);
            }

            // The coin is returned to the cell where the chain started, and all chain highlights
            // are cleared, so the auto-move starts from a consistent board.
            if (turnMovesAvailable.Count != 0)
            {
                turnMovesAvailable[0].startCell.coin = selectedCell.coin;
                turnMovesAvailable[0].startCell.coin.transform.position =
                turnMovesAvailable[0].startCell.transform.position;
                selectedCell.coin = null;

                foreach (GameBoard.MoveInfo move in turnMovesAvailable)
                {
                    move.startCell.highlight.SetActive(false);
                    move.endCell.highlight.SetActive(false);
                }

                turnMovesAvailable.Clear();
            }

            // On the third consecutive timeout no move is made.
            if (++timedOutTurns == 3)
            {
                return;
            }

            // Collects the indexes of own pieces that have at least one legal move; MoveMaker
            // refills gameBoard.movesAvailable for each piece checked.
            List<int> randomIndexes = new List<int>();

            GameBoardCell gbc;
            int currentIndex = 0, boardSquaresCount = gameBoard.boardSquares.Count;
            for (; currentIndex < boardSquaresCount; currentIndex++)
            {
                gbc = gameBoard.boardSquares[currentIndex];

                if (gbc.coin
                    && gbc.coin.checkerType == CheckerPiece.CheckerType.Player)
                {
                    gameBoard.MoveMaker(gbc, gbc.coin.isKing, false, false, true);

                    if (gameBoard.movesAvailable.Count > 0)
                    {
                        randomIndexes.Add(currentIndex);
                    }
                }
            }

            if (randomIndexes.Count > 0)
            {
                selectedCell = gameBoard.boardSquares[randomIndexes.Random()];

                gameBoard.MoveMaker(selectedCell, selectedCell.coin.isKing, false, false, true);
                // Goes through the normal click path. Because _timeRanOut is set, a jump ends its
                // chain at once instead of waiting for more clicks.
                SetSelectedCell(gameBoard.movesAvailable.Random().endCell);
            }
        }

        /// <summary>
        /// Ends the match in the local player's favour after the opponent leaves. It sets GameEnded
        /// first so pending turn logic stops, clears every popup, and shows the notice for two
        /// seconds.
        /// </summary>
        private IEnumerator HandleOtherPlayerLeft()
        {
            gameState = CheckersGameState.GameEnded;

            _otherPlayerLeft = true;

            uiManager.obj_timerUI.SetActive(false);
            uiManager.pop_howToPlay.SetActive(false);
            uiManager.popText_waitingForPlayer.SetActive(false);
            uiManager.popText_infoText.SetActive(false);
            uiManager.popText_yourTurn.SetActive(false);
            uiManager.popText_opponentTurn.SetActive(false);
            uiManager.pop_quitConfirmation.SetActive(false);
            uiManager.pop_timedOutTwice.SetActive(false);
            uiManager.pop_inactivityBoot.SetActive(false);

            StartCoroutine(uiManager.ShowOtherPlayerLeft());
            yield return new WaitForSeconds(2f);

            HandleEndGame(_me.playerInfoIndex);
        }

        /// <summary>
        /// Finishes the match for slot inPlayerThatWon, or -1 for a tie. It plays win or lose
        /// animations, reports the outcome, and pays the completion gems.
        /// </summary>
        private void HandleEndGame(int inPlayerThatWon)
        {
            gameState = CheckersGameState.GameEnded;

            if (inPlayerThatWon == -1)
            {
                SetAvatarAnimation(0, "PVP_Fail");
                SetAvatarAnimation(1, "PVP_Fail");

                GameOver(EWinCondition.TIE);
            }
            else
            {
                SetAvatarAnimation(inPlayerThatWon, "PVP_Celebrate");
                // Slots are 0 and 1, so 1 - winner is always the other slot.
                SetAvatarAnimation(1 - inPlayerThatWon, "PVP_Fail");

                if (inPlayerThatWon == _me.playerInfoIndex)
                {
                    GameOver(EWinCondition.SUCCESS);
                }
                else
                {
                    GameOver(EWinCondition.FAILURE);
                }
            }

            // Mathf.Lerp clamps its factor, so the payout grows from min to max over the first
            // 480000 ms of play and then stays at max. Example: min 100, max 500, 240000 ms gives
            // 300; after a loss or tie that halves to 150; it is floored to a multiple of 50 and
            // then raised to at least min, giving 150.
            int gemsEarned = (int)Mathf.Lerp(data.minGemPayout, data.maxGemPayout, _levelStopwatch.ElapsedMilliseconds / 480000f);

            if (inPlayerThatWon != _me.playerInfoIndex)
            {
                gemsEarned = (int)(gemsEarned * .5f);
            }

            gemsEarned = Mathf.Max(data.minGemPayout, (int)(Math.Floor(gemsEarned / 50d) * 50d));

            GiveGems(gemsEarned);

            StartCoroutine(uiManager.ShowResults(gemsWon, gemsEarned));
        }

        /// <summary>
        /// Waits for both avatars to load, then shows the how-to-play panel and builds the board.
        /// After autoStartTime seconds it closes the panel itself if the player has not.
        /// </summary>
        private IEnumerator InitializeGame()
        {
            SetUpAvatars(_storedPlayerInfo);

            while (!AllAvatarsFinishedLoading())
            {
                yield return null;
            }

            uiManager.ShowHowToPlay();

            SetupGame();

            yield return new WaitForSeconds(autoStartTime);

            if (!_howToPlayClosed)
            {
                uiManager.pop_info.SetActive(false);
                uiManager.btnClicked_closeHowToPlay();
            }
        }

        /// <summary>
        /// Resets the per-match counters, labels and tie state, and restarts the payout stopwatch
        /// before the board is built. The rematch path calls it again through Cleanup.
        /// </summary>
        private void SetupGame()
        {
            _levelStopwatch.Reset();
            _levelStopwatch.Start();
            
            gemsWon = 0;
            _piecesCaptured = 0;
            _opponentPiecesCaptured = 0;
            _turnsSinceLastJump = 0;

            // -1 keeps the tie countdown hidden until MovePiece sets it.
            uiManager.turnUntilTie = -1;
            _tieConditionMet = false;
            
            uiManager.lbl_player2Captures_back.text = "0";
            uiManager.lbl_player1Captures_back.text = uiManager.lbl_mainHUD_gems_back.text = uiManager.lbl_mainHUD_gems.text = uiManager.lbl_player1Captures_front.text = uiManager.lbl_player2Captures_front.text = "0";

            // A fresh list is created here, so turnMovesAvailable is null until the first
            // SetupGame runs.
            turnMovesAvailable = new List<GameBoard.MoveInfo>();

            uiManager.obj_xButton.SetActive(false);

            gameBoard.Setup();
        }

        /// <summary>
        /// Clears the previous match for a rematch: it hides highlights, destroys every piece still
        /// on the board, sits both avatars, and then rebuilds through SetupGame.
        /// </summary>
        public void Cleanup()
        {
            gameBoard.SetMoveHighlights(false);

            foreach (GameBoard.MoveInfo move in turnMovesAvailable)
            {
                move.startCell.highlight.SetActive(false);
            }

            foreach (GameBoardCell cell in gameBoard.boardSquares)
            {
                if (cell.coin)
                {
                    Destroy(cell.coin.gameObject);
                }
            }

            SetAvatarAnimation(0, "Action_Sit");
            SetAvatarAnimation(1, "Action_Sit");

            SetupGame();
        }

        /// <summary>
        /// Replays a finished jump chain hop by hop. Each MovePiece is awaited and sends its own
        /// hop to the opponent. The method then waits until every capture animation has released
        /// _piecesActive before ending the turn, because MovePiece never ends a turn for a
        /// capturing move.
        /// </summary>
        private IEnumerator HandleJumps()
        {
            for (int i = 0, turns = turnMovesAvailable.Count; i < turns; i++)
            {
                yield return StartCoroutine(MovePiece(turnMovesAvailable[i]));
            }

            while (_piecesActive > 0)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            endTurn();
        }

        /// <summary>
        /// Moves a piece for either player. The board model is updated at once, and then the jump
        /// animation runs. A capture is resolved halfway through the hop, a piece that lands on an
        /// end row is promoted, and for local non-capturing moves the method ends the turn or runs
        /// the tie countdown.
        /// </summary>
        private IEnumerator MovePiece(GameBoard.MoveInfo inMove)
        {
            // Only local moves are in WatchingTurn, so moves replayed from the opponent are not
            // echoed back.
            if (gameState == CheckersGameState.WatchingTurn)
            {
                SendMoveToOpponent(inMove);
            }

            if (uiManager.timerActive)
            {
                uiManager.timerActive = false;
                UIUtils.PlayTweenGroup(uiManager.obj_timerUI, 3005);
            }

            CheckerAudio.PlayCheckerSelect();

            // The board model changes before the animation, so checks made during or after the
            // tween already see the coin on its end cell.
            CheckerPiece movedCoin = inMove.endCell.coin = inMove.startCell.coin;
            inMove.startCell.coin = null;
            inMove.startCell.highlight.SetActive(false);
            movedCoin.coinHighlight.SetActive(false);
            movedCoin.kingHighlight.SetActive(false);

            float timeToWait = 0f;
            CheckerPiece jumpedPiece = inMove.jumpedCell != null ? inMove.jumpedCell.coin : null;

            if (movedCoin.isKing)
            {
                movedCoin.kingAnim.SetTrigger("Jump");
                timeToWait = movedCoin.startJumpWaitKing;

                if (movedCoin.checkerType == CheckerPiece.CheckerType.Player)
                {
                    CheckerAudio.PlayZiosJump();
                    if (jumpedPiece != null && jumpedPiece.isKing)
                    {
                        CheckerAudio.PlayZiosSuccess();
                    }
                }
                else
                {
                    CheckerAudio.PlayPhantomJump();
                }
            }
            else
            {
                movedCoin.standardAnim.SetTrigger("Jump");
                timeToWait = movedCoin.startJumpWaitStandard;

                CheckerAudio.PlayCheckerMove();
            }

            yield return new WaitForSeconds(timeToWait);

            Vector3 endingPos = inMove.endCell.transform.position;
            movedCoin.rb.DOMoveX(endingPos.x, journeySpeed).SetEase(coinWaitCurve);
            movedCoin.rb.DOMoveZ(endingPos.z, journeySpeed).SetEase(coinWaitCurve);

            movedCoin.rb.DOMoveY(coinJumpHeight, journeySpeed).SetEase(coinJumpCurve);

            // Half the jump clip length: the capture is applied at the midpoint and the remaining
            // half is waited afterwards.
            timeToWait = (movedCoin.isKing ? movedCoin.kingJump.length : movedCoin.standardJump.length) * .5f;
            yield return new WaitForSeconds(timeToWait);

            if (inMove.jumpedCell)
            {
                _turnsSinceLastJump = 0;
                // UpdateHUD and RemovePiece both read the jumped coin before their first yield, so
                // they must start before the cell's coin reference is cleared.
                StartCoroutine(UpdateHUD(inMove.jumpedCell));
                StartCoroutine(RemovePiece(inMove.jumpedCell.coin));
                inMove.jumpedCell.coin = null;
            }

            yield return new WaitForSeconds(timeToWait);

            // Promotion happens when the end cell's world z is exactly 7 or 0 and the piece is not
            // already a king.
            float kingPos = inMove.endCell.transform.position.z;
            if ((kingPos == 7 || kingPos == 0) && movedCoin.isKing == false)
            {
                movedCoin.king.SetActive(true);
                movedCoin.standard.SetActive(false);
                movedCoin.isKing = true;

                if (movedCoin.checkerType == CheckerPiece.CheckerType.Player)
                {
                    CheckerAudio.PlaySpawnZios();
                }
                else
                {
                    CheckerAudio.PlaySpawnPhantom();
                }
                
                // A promotion leaves the method early, after the promotion clip. Only a local
                // non-capturing move ends the turn here, and the tie counter is not advanced for
                // this move.
                yield return new WaitForSeconds(movedCoin.kingKing.length);

                if (gameState == CheckersGameState.WatchingTurn && inMove.jumpedCell == null)
                {
                    endTurn();
                }
                yield break;
            }

            // Only non-capturing moves advance the tie counter. With turnsForTie 40, counts 30–31
            // show 5 turns left, 32–33 show 4, 34–35 show 3, 36–37 show 2 and 38–39 show 1. At 40
            // or more the local mover declares the tie.
            if (inMove.jumpedCell == null)
            {
                if (TieConditionsPossible())
                {
                    if (_turnsSinceLastJump <= (turnsForTie - 9))
                    {
                        uiManager.turnUntilTie = 5;

                        if (gameState == CheckersGameState.WatchingTurn)
                        {
                            endTurn();
                        }
                    }
                    else if (_turnsSinceLastJump <= (turnsForTie - 7))
                    {
                        uiManager.turnUntilTie = 4;

                        if (gameState == CheckersGameState.WatchingTurn)
                        {
                            endTurn();
                        }
                    }
                    else if (_turnsSinceLastJump <= (turnsForTie - 5))
                    {
                        uiManager.turnUntilTie = 3;

                        if (gameState == CheckersGameState.WatchingTurn)
                        {
                            endTurn();
                        }
                    }
                    else if (_turnsSinceLastJump <= (turnsForTie - 3))
                    {
                        uiManager.turnUntilTie = 2;

                        if (gameState == CheckersGameState.WatchingTurn)
                        {
                            endTurn();
                        }
                    }
                    else if (_turnsSinceLastJump <= (turnsForTie - 1))
                    {
                        uiManager.turnUntilTie = 1;

                        if (gameState == CheckersGameState.WatchingTurn)
                        {
                            endTurn();
                        }
                    }
                    else if (gameState == CheckersGameState.WatchingTurn)
                    {
                        tieGame();
                    }
                }
                else if (gameState == CheckersGameState.WatchingTurn)
                {
                    endTurn();
                }
            }
        }

        /// <summary>
        /// Increments _turnsSinceLastJump and decides whether the tie countdown applies. It returns
        /// false until the counter reaches turnsForTie - 10. After that it returns true only if at
        /// most two pieces remain on the whole board, and it stops counting at the third piece.
        /// Once true, the result is latched in _tieConditionMet until SetupGame.
        /// </summary>
        private bool TieConditionsPossible()
        {
            if (++_turnsSinceLastJump < (turnsForTie - 10))
            {
                return false;
            }

            if (_tieConditionMet)
            {
                return true;
            }

            int playerCount = 0, networkPlayerCount = 0;

            foreach (GameBoardCell cell in gameBoard.boardSquares)
            {
                if (cell.coin)
                {
                    if (cell.coin.checkerType == CheckerPiece.CheckerType.Player)
                    {
                        playerCount++;
                    }
                    else
                    {
                        networkPlayerCount++;
                    }

                    if (playerCount + networkPlayerCount >= 3)
                    {
                        return false;
                    }
                }
            }

            _tieConditionMet = true;
            return true;
        }

        private IEnumerator KingActive(float inWait)
        {
            _piecesActive++;
            yield return new WaitForSeconds(inWait);
            _piecesActive--;
        }

        /// <summary>
        /// Plays a captured piece's break effect, sound and animation. It holds _piecesActive for
        /// the break clip plus the turn wait, which blocks input and HandleJumps. The object is
        /// destroyed 2.5 seconds after the count is released. Gems spawn only for the opponent's
        /// pieces.
        /// </summary>
        private IEnumerator RemovePiece(CheckerPiece inPiece)
        {
            _piecesActive++;

            float timeToWait = 0f;
            float gemWait = 0f;

            if (inPiece.isKing)
            {
                timeToWait = inPiece.kingDie.length;
                gemWait = inPiece.gemWaitKing;
                inPiece.kingAnim.SetTrigger("Break");
                inPiece.kingExplosion.SetActive(true);

                if (inPiece.checkerType == CheckerPiece.CheckerType.Player)
                {
                    CheckerAudio.PlayZiosFailed();
                    CheckerAudio.PlayZiosDeath();
                }
                else
                {
                    CheckerAudio.PlayPhantomDeath();
                }
                if (inPiece.checkerType == CheckerPiece.CheckerType.Player)
                {
                    inPiece.blueHighlight.SetActive(false);
                }
            }
            else
            {
                timeToWait = inPiece.standardBreak.length;
                gemWait = inPiece.gemWaitStandard;
                inPiece.standardAnim.SetTrigger("Break");
                inPiece.coinExplosion.SetActive(true);

                CheckerAudio.PlayShatterCheckers();
            }

            if (inPiece.checkerType == CheckerPiece.CheckerType.NetworkPlayer)
            {
                StartCoroutine(SpawnGems(inPiece.transform.position, gemWait));
            }

            yield return new WaitForSeconds(timeToWait);

            if (inPiece.isKing)
            {
                inPiece.king.gameObject.SetActive(false);
            }
            else
            {
                inPiece.standard.gameObject.SetActive(false);
            }

            // The clip and wait values are chosen by isKing, which does not change during removal,
            // so the same model that was hidden is timed.
            yield return new WaitForSeconds(inPiece.isKing ? inPiece.turnWaitKing : inPiece.turnWaitStandard);

            _piecesActive--;

            yield return new WaitForSeconds(2.5f);
            Destroy(inPiece.gameObject);

        }

        /// <summary>
        /// Spawns the reward prop at a captured opponent piece after the gem delay.
        /// _piecesJumpedThisTurn is read after that delay, so it already counts this capture: a
        /// pile for the first capture and a bag for later ones in the same chain.
        /// </summary>
        private IEnumerator SpawnGems(Vector3 inPosition, float inWait)
        {
            yield return new WaitForSeconds(inWait);

            GameObject holder = _piecesJumpedThisTurn == 1 ? Instantiate(coinPile) : Instantiate(gemBag);
            holder.transform.position = inPosition;

            if (_piecesJumpedThisTurn > 1)
            {
                CheckerAudio.PlayGemBagDrop();
            }
            else
            {
                CheckerAudio.PlayGemsDrop();
            }

            yield return new WaitForSeconds(gemsLifeSpan);
            Destroy(holder);
        }

        /// <summary>
        /// Updates the HUD for one capture. For a captured opponent piece the gem tier follows the
        /// capture's position in the chain. Example: a triple jump pays single, then double, then
        /// triple, each paid at once through GiveGems and added to gemsWon. For a captured local
        /// piece only the opponent's capture label changes.
        /// </summary>
        private IEnumerator UpdateHUD(GameBoardCell inCell)
        {
            if (inCell.coin.checkerType == CheckerPiece.CheckerType.NetworkPlayer)
            {
                int gemsWonThisTurn = 0;

                if (++_piecesJumpedThisTurn == 1)
                {
                    gemsWonThisTurn = data.gemsPerSingleJump;
                }
                else if (_piecesJumpedThisTurn == 2)
                {
                    gemsWonThisTurn = data.gemsPerDoubleJump;
                }
                else if (_piecesJumpedThisTurn == 3)
                {
                    gemsWonThisTurn = data.gemsPerTripleJump;
                }
                else if (_piecesJumpedThisTurn >= 4)
                {
                    gemsWonThisTurn = data.gemsPerQuadJump;
                }

                GiveGems(gemsWonThisTurn);
                gemsWon += gemsWonThisTurn;
                uiManager.lbl_mainHUD_gems_back.text = uiManager.lbl_mainHUD_gems.text = gemsWon.ToString();

                UIUtils.PlayTweenGroup(uiManager.grp_mainHUD_gems, 10002);
                uiManager.lbl_player1Captures_back.text = uiManager.lbl_player1Captures_front.text = (++_piecesCaptured).ToString();
                UIUtils.PlayTweenGroup(uiManager.grp_player1Captures_NEW, 91001);

                // The point burst waits until the gem prop has appeared, with half a second of
                // margin; the coin's fields are read here, before MovePiece clears the cell.
                float wait = inCell.coin.isKing ? inCell.coin.gemWaitKing : inCell.coin.gemWaitStandard;
                yield return new WaitForSeconds(wait + 0.5f);

                uiManager.ShowPointBurst(inCell.transform.position, gemsWonThisTurn);
            }
            else
            {
                uiManager.lbl_player2Captures_back.text = uiManager.lbl_player2Captures_front.text = (++_opponentPiecesCaptured).ToString();
                UIUtils.PlayTweenGroup(uiManager.grp_player2Captures_NEW, 90001);
            }

            yield return null;
        }

        private IEnumerator makeOpponentMove()
        {
            yield return new WaitForSeconds(4f);

            List<int> possibleMovesIndexes = new List<int>();

            for (int i = 0, cellCount = gameBoard.boardSquares.Count; i < cellCount; i++)
            {
                GameBoardCell gbc = gameBoard.boardSquares[i];

                if (gbc.coin
                    && gbc.coin.checkerType == CheckerPiece.CheckerType.NetworkPlayer)
                {
                    gameBoard.MoveMaker(gbc, gbc.coin.isKing, false, false, false);

                    if (gameBoard.movesAvailable.Count > 0)
                    {
                        possibleMovesIndexes.Add(i);
                    }
                }
            }

            if (possibleMovesIndexes.Count > 0)
            {
                selectedCell = gameBoard.boardSquares[possibleMovesIndexes.Random()];

                gameBoard.MoveMaker(selectedCell, selectedCell.coin.isKing, false, false, false);

                yield return StartCoroutine(MovePiece(gameBoard.movesAvailable.Random()));
                gameBoard.SetMoveHighlights(false);
            }

            bool playerPiecesLeft = false;

            foreach (GameBoardCell cell in gameBoard.boardSquares)
            {
                if (cell.coin && cell.coin.checkerType == CheckerPiece.CheckerType.Player)
                {
                    playerPiecesLeft = true;
                    break;
                }
            }

            if (!playerPiecesLeft)
            {
                HandleEndGame(_opponent.playerInfoIndex);
                yield break;
            }

            string[] inData = new string[3];

            inData[0] = "mm";
            inData[2] = "startTurn";

            HandleMessage("startTurn", inData);
        }

        /// <summary>
        /// Called when the results panel closes; offers a rematch.
        /// </summary>
        public void HandleResultsClosed()
        {
            ShowRematchWindow();
        }

        /// <summary>
        /// A rematch skips the how-to-play wait: it clears the board and then closes the panel
        /// through the same handler as a click, which leads back to the ready exchange.
        /// </summary>
        public override void DoRematch()
        {
            Cleanup();
            uiManager.btnClicked_closeHowToPlay();
        }

#region TESTING

        /// <summary>
        /// Console command that shows chat line chatIndex as if the opponent had sent it.
        /// </summary>
        [MGConsoleCommand]
        private void TestOpponentChat(int chatIndex)
        {
            uiManager.SetChat(1, chatIndex);
        }

#endregion

        #endregion

    }
}
