/*
 * Keeps a checkers board of 32 playable squares, read from boardSquares in row-major order into an
 * 8-row by 4-column grid, and works out where a selected piece can move. Setup places pieces
 * first, using either twelve per side or a fixed test layout picked by the manager's testOptions,
 * and only then builds the grid. During MyMove, Update passes the touched cell to CheckerManager.
 * MoveMaker fills movesAvailable through FindMove, GetNextPos and GetCell and lights the target
 * squares. GetMove then maps a tapped square back to its move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.PVPCheckers
{
    public class GameBoard : MonoBehaviour
    {
        /// <summary>
        /// Forward raises the row index and Back lowers it, as GetNextPos applies.
        /// </summary>
        public enum MoveDirection
        {
            ForwardLeft,
            ForwardRight,
            BackLeft,
            BackRight,
        }

        /// <summary>
        /// One candidate move; jumpedCell holds the captured piece's cell and is null for a plain
        /// step.
        /// </summary>
        public class MoveInfo
        {
            public GameBoardCell startCell;
            public GameBoardCell endCell;
            public GameBoardCell jumpedCell;

            public MoveInfo(GameBoardCell inStart, GameBoardCell inEnd, GameBoardCell inJump = null)
            {
                this.startCell = inStart;
                this.endCell = inEnd;
                this.jumpedCell = inJump;
            }
        }

        public Camera gameCamera;
        public CheckerPiece alphaCoin;
        public CheckerPiece phantomCoin;
        /// <summary>
        /// Needs at least 32 cells in row-major order, since Setup and the layouts index 0 to 31.
        /// </summary>
        public List<GameBoardCell> boardSquares;

        /// <summary>
        /// Holds the moves of the piece in _fromCell from the latest MoveMaker call;
        /// SetMoveHighlights(false) empties it.
        /// </summary>
        public List<MoveInfo> movesAvailable { get; set; }

        private CheckerManager _game;
        /// <summary>
        /// Indexed [row, col] with rows 0-7 and columns 0-3, so a boardSquares index is row * 4 +
        /// col, e.g. 13 is (3,1).
        /// </summary>
        private GameBoardCell[,] _board;
        /// <summary>
        /// _fromCell, _isLocal and _jumpsOnly are set by MoveMaker and read by FindMove, so
        /// FindMove only makes sense inside a MoveMaker call.
        /// </summary>
        private GameBoardCell _fromCell;
        private Ray ray;
        private bool _isLocal;
        private bool _jumpsOnly;

        internal void Setup()
        {
            this.movesAvailable = new List<MoveInfo>();

            // _game is assigned in Start, so Setup must run after this component's Start or it
            // throws.
            switch (this._game.testOptions)
            {
                case CheckerManager.TestOptions.multiJump:
                    this.MultiJumpTestSetup();
                    break;
                case CheckerManager.TestOptions.multiJump2:
                    this.MultiJump2TestSetup();
                    break;
                case CheckerManager.TestOptions.endGame:
                    this.EndGameTestSetup();
                    break;
                case CheckerManager.TestOptions.noMoves:
                    this.NoMovesTestSetup();
                    break;
                case CheckerManager.TestOptions.noMoves2:
                    this.NoMoves2TestSetup();
                    break;
                case CheckerManager.TestOptions.jira5041:
                    this.Jira5041TestSetup();
                    break;
                default:
                    // Standard layout: alphaCoin on indexes 0-11 (rows 0-2) and phantomCoin on 31
                    // down to 20 (rows 7-5).
                    this.SetupCheckersForPlayer(this.alphaCoin, false);
                    this.SetupCheckersForPlayer(this.phantomCoin, true);
                    break;
            }

            // Pieces were placed through boardSquares above; the grid and every gridPos are filled
            // afterwards, whatever the layout.
            this._board = new GameBoardCell[8, 4];
            int index = 0;
            for (int row = 0; row < 8; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    this._board[row, col] = this.boardSquares[index++];
                    this._board[row, col].gridPos = new GridPos(row, col);
                }
            }
        }

        void Start()
        {
            this._game = CheckerManager.instance;
        }

        void Update()
        {
            // Only the first touch, in its Began phase, is read, and only on the local player's
            // move; mouse clicks are not handled here.
            if (this._game.gameState == CheckerManager.CheckersGameState.MyMove)
            {
                if(Input.touchCount > 0)
                {
                    if(Input.GetTouch(0).phase.Equals(TouchPhase.Began))
                    {
                        ray = this.gameCamera.ScreenPointToRay(Input.GetTouch(0).position);
                        RaycastHit hit = new RaycastHit();
                        if(Physics.Raycast(ray, out hit))
                        {
                            // The search covers the hit object and its children, so hits on
                            // objects with no cell are ignored.
                            GameBoardCell cell = hit.transform.GetComponentInChildren<GameBoardCell>();
                            if(cell)
                            {
                                this._game.SetSelectedCell(cell);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the king model, hides the standard one and marks the piece as a king.
        /// </summary>
        private void kingMe(CheckerPiece inCoin)
        {
            inCoin.king.SetActive(true);
            inCoin.standard.SetActive(false);
            inCoin.isKing = true;
        }

        /// <summary>
        /// Each index pair (9/22, 5/26, 6/25, 11/20, 15/16) sums to 31, so the inviter and the
        /// other player get mirrored cells, the same pairing as GetCell's inOpposite. The prefab
        /// choice also flips with inviter.
        /// </summary>
        private void Jira5041TestSetup()
        {
            CheckerPiece coin1 = Instantiate(!this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin1.transform.position = this.boardSquares[!this._game.inviter ? 9 : 22].transform.position;
            kingMe(coin1);
            this.boardSquares[!this._game.inviter ? 9 : 22].coin = coin1;

            CheckerPiece coin2 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin2.transform.position = this.boardSquares[!this._game.inviter ? 5 : 26].transform.position;
            kingMe(coin2);
            this.boardSquares[!this._game.inviter ? 5 : 26].coin = coin2;

            CheckerPiece coin3 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin3.transform.position = this.boardSquares[!this._game.inviter ? 6 : 25].transform.position;
            this.boardSquares[!this._game.inviter ? 6 : 25].coin = coin3;

            CheckerPiece coin4 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin4.transform.position = this.boardSquares[!this._game.inviter ? 11 : 20].transform.position;
            this.boardSquares[!this._game.inviter ? 11 : 20].coin = coin4;

            // Opposite coin
            CheckerPiece coin5 = Instantiate(!this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin5.transform.position = this.boardSquares[!this._game.inviter ? 15 : 16].transform.position;
            this.boardSquares[!this._game.inviter ? 15 : 16].coin = coin5;
        }

        /// <summary>
        /// Follows the same mirrored rule, with each index pair summing to 31; coin1 is made a king
        /// inline, the same way kingMe does it.
        /// </summary>
        private void MultiJump2TestSetup()
        {
            CheckerPiece coin1 = Instantiate(!this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin1.transform.position = this.boardSquares[this._game.inviter ? 17 : 14].transform.position;
            coin1.king.SetActive(true);
            coin1.standard.SetActive(false);
            coin1.isKing = true;
            this.boardSquares[this._game.inviter ? 17 : 14].coin = coin1;

            CheckerPiece coin2 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin2.transform.position = this.boardSquares[this._game.inviter ? 4 : 27].transform.position;
            kingMe(coin2);
            this.boardSquares[this._game.inviter ? 4 : 27].coin = coin2;

            CheckerPiece coin3 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin3.transform.position = this.boardSquares[this._game.inviter ? 5 : 26].transform.position;
            this.boardSquares[this._game.inviter ? 5 : 26].coin = coin3;

            CheckerPiece coin4 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin4.transform.position = this.boardSquares[this._game.inviter ? 12 : 19].transform.position;
            this.boardSquares[this._game.inviter ? 12 : 19].coin = coin4;

            CheckerPiece coin5 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin5.transform.position = this.boardSquares[this._game.inviter ? 13 : 18].transform.position;
            this.boardSquares[this._game.inviter ? 13 : 18].coin = coin5;

            CheckerPiece coin6 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin6.transform.position = this.boardSquares[this._game.inviter ? 21 : 10].transform.position;
            kingMe(coin6);
            this.boardSquares[this._game.inviter ? 21 : 10].coin = coin6;

            CheckerPiece coin7 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin7.transform.position = this.boardSquares[this._game.inviter ? 22 : 9].transform.position;
            kingMe(coin7);
            this.boardSquares[this._game.inviter ? 22 : 9].coin = coin7;

            CheckerPiece coin8 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin8.transform.position = this.boardSquares[this._game.inviter ? 14 : 17].transform.position;
            kingMe(coin8);
            this.boardSquares[this._game.inviter ? 14 : 17].coin = coin8;

            CheckerPiece coin9 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin9.transform.position = this.boardSquares[this._game.inviter ? 6 : 25].transform.position;
            kingMe(coin9);
            this.boardSquares[this._game.inviter ? 6 : 25].coin = coin9;
        }

        /// <summary>
        /// Mirrored like the layouts above: two pieces use one prefab choice and four use the
        /// other.
        /// </summary>
        private void NoMoves2TestSetup()
        {
            CheckerPiece coin1 = Instantiate(!this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin1.transform.position = this.boardSquares[this._game.inviter ? 8 : 23].transform.position;
            this.boardSquares[this._game.inviter ? 8 : 23].coin = coin1;

            CheckerPiece coin2 = Instantiate(!this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin2.transform.position = this.boardSquares[this._game.inviter ? 12 : 19].transform.position;
            this.boardSquares[this._game.inviter ? 12 : 19].coin = coin2;

            CheckerPiece coin3 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin3.transform.position = this.boardSquares[this._game.inviter ? 16 : 15].transform.position;
            this.boardSquares[this._game.inviter ? 16 : 15].coin = coin3;

            CheckerPiece coin4 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin4.transform.position = this.boardSquares[this._game.inviter ? 17 : 14].transform.position;
            this.boardSquares[this._game.inviter ? 17 : 14].coin = coin4;

            CheckerPiece coin5 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin5.transform.position = this.boardSquares[this._game.inviter ? 21 : 10].transform.position;
            this.boardSquares[this._game.inviter ? 21 : 10].coin = coin5;

            CheckerPiece coin6 = Instantiate(this._game.inviter ? this.phantomCoin : this.alphaCoin);
            coin6.transform.position = this.boardSquares[this._game.inviter ? 31 : 0].transform.position;
            this.boardSquares[this._game.inviter ? 31 : 0].coin = coin6;
        }

        /// <summary>
        /// Not mirrored: alphaCoin on 0 and 5-15, phantomCoin on 31 and 26 down to 16, twelve each.
        /// </summary>
        private void NoMovesTestSetup()
        {
            CheckerPiece coin1 = Instantiate(this.alphaCoin);
            coin1.transform.position = this.boardSquares[0].transform.position;
            this.boardSquares[0].coin = coin1;
            CheckerPiece coin2 = Instantiate(this.phantomCoin);
            coin2.transform.position = this.boardSquares[31].transform.position;
            this.boardSquares[31].coin = coin2;

            for(int halfPos = 5; halfPos < 16; halfPos ++)
            {
                int index = halfPos;
                CheckerPiece coin3 = Instantiate(this.alphaCoin);
                coin3.transform.position = this.boardSquares[index].transform.position;
                this.boardSquares[index].coin = coin3;
            }
            for(int halfPos = 5; halfPos < 16; halfPos ++)
            {
                // Mirrors the index, e.g. halfPos 5 gives 26 and 15 gives 16.
                int index = (31 - halfPos);
                CheckerPiece coin3 = Instantiate(this.phantomCoin);
                coin3.transform.position = this.boardSquares[index].transform.position;
                this.boardSquares[index].coin = coin3;
            }
        }

        /// <summary>
        /// Four alphaCoin pieces on 3, 9, 17 and 25 and four phantomCoin pieces on 6, 14, 22 and
        /// 28.
        /// </summary>
        private void MultiJumpTestSetup()
        {
            CheckerPiece coin1 = Instantiate(this.alphaCoin);
            coin1.transform.position = this.boardSquares[3].transform.position;
            this.boardSquares[3].coin = coin1;
            CheckerPiece coin2 = Instantiate(this.phantomCoin);
            coin2.transform.position = this.boardSquares[6].transform.position;
            this.boardSquares[6].coin = coin2;

            CheckerPiece coin3 = Instantiate(this.phantomCoin);
            coin3.transform.position = this.boardSquares[14].transform.position;
            this.boardSquares[14].coin = coin3;

            CheckerPiece coin4 = Instantiate(this.phantomCoin);
            coin4.transform.position = this.boardSquares[22].transform.position;
            this.boardSquares[22].coin = coin4;

            CheckerPiece coin5 = Instantiate(this.phantomCoin);
            coin5.transform.position = this.boardSquares[28].transform.position;
            this.boardSquares[28].coin = coin5;

            CheckerPiece coin6 = Instantiate(this.alphaCoin);
            coin6.transform.position = this.boardSquares[25].transform.position;
            this.boardSquares[25].coin = coin6;

            CheckerPiece coin8 = Instantiate(this.alphaCoin);
            coin8.transform.position = this.boardSquares[17].transform.position;
            this.boardSquares[17].coin = coin8;

            CheckerPiece coin9 = Instantiate(this.alphaCoin);
            coin9.transform.position = this.boardSquares[9].transform.position;
            this.boardSquares[9].coin = coin9;

            // Equals the number of phantomCoin pieces placed in this layout.
            this._game.piecesForWin = 4;
        }

        private void EndGameTestSetup()
        {
            CheckerPiece coin1 = Instantiate(this.alphaCoin);
            coin1.transform.position = this.boardSquares[13].transform.position;
            this.boardSquares[13].coin = coin1;
            CheckerPiece coin2 = Instantiate(this.phantomCoin);
            coin2.transform.position = this.boardSquares[18].transform.position;
            this.boardSquares[18].coin = coin2;
            // Equals the single phantomCoin piece placed.
            this._game.piecesForWin = 1;
        }

        private void SetupCheckersForPlayer(CheckerPiece checkerPrefab, bool opponent)
        {
            for (int i = 0; i < 12; i++)
            {
                int index = i;
                if (opponent)
                {
                    // The opponent fills from the far end: i = 0 gives 31 and i = 11 gives 20.
                    index = 31 - i;
                }
                CheckerPiece coin = Instantiate(checkerPrefab);
                coin.transform.position = this.boardSquares[index].transform.position;
                this.boardSquares[index].coin = coin;
            }
        }

        /// <summary>
        /// Adds at most one move per direction. It is either a jump over an opposing piece onto the
        /// empty cell beyond it, or a step into an empty neighbour. A friendly piece or the board
        /// edge adds nothing.
        /// </summary>
        private void FindMove(MoveDirection inDirection)
        {
            GridPos movePos = GetNextPos(this._fromCell.gridPos, inDirection);
            GameBoardCell cell = GetCell(movePos);
            if (cell)
            {
                if (cell.coin)
                {
                    // && binds tighter than ||, so this reads (local and NetworkPlayer) or (remote
                    // and Player), which matches opposing pieces only.
                    if (this._isLocal && cell.coin.checkerType == CheckerPiece.CheckerType.NetworkPlayer || 
                        !this._isLocal && cell.coin.checkerType == CheckerPiece.CheckerType.Player)
                    {
                        GridPos testPos = GetNextPos(cell.gridPos, inDirection);
                        GameBoardCell test = GetCell(testPos);
                        // The landing cell must exist and be empty, and a cell already listed as
                        // jumped in the manager's turnMovesAvailable cannot be jumped again.
                        if (test && !test.coin && this.cellNotJumped(cell))
                        {
                            this.movesAvailable.Add(new MoveInfo(this._fromCell, test, cell));
                        }
                    }
                }
                else
                {
                    // With inJumpsOnly set, steps are skipped so that only captures are listed.
                    if(!this._jumpsOnly)
                    {
                        this.movesAvailable.Add(new MoveInfo(this._fromCell, cell));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when turnMovesAvailable is empty or none of its entries jumped this cell.
        /// </summary>
        private bool cellNotJumped(GameBoardCell inCell)
        {
            foreach(MoveInfo info in this._game.turnMovesAvailable)
            {
                if(inCell == info.jumpedCell)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Runs in order: clear the old list and highlights, light the start cells from
        /// turnMovesAvailable, collect forward moves for a local piece or backward moves for a
        /// remote one, add the other two directions for a king, then optionally light the
        /// destinations.
        /// </summary>
        internal void MoveMaker(GameBoardCell inFromCell, bool inIsKing, bool inHighlight = true,
                bool inJumpsOnly = false, bool inIsLocal = true)
        {
            this._fromCell = inFromCell;
            this._isLocal = inIsLocal;
            this._jumpsOnly = inJumpsOnly;

            // Must come first because it clears movesAvailable; without it, the previous piece's
            // moves would stay in the list.
            this.SetMoveHighlights(false);

            foreach(MoveInfo info in this._game.turnMovesAvailable)
            {
                info.startCell.highlight.SetActive(true);
            }

            // Local pieces advance toward higher rows and remote pieces toward lower rows.
            if(this._isLocal)
            {
                this.FindMove(MoveDirection.ForwardLeft);
                this.FindMove(MoveDirection.ForwardRight);
            }
            else
            {
                this.FindMove(MoveDirection.BackLeft);
                this.FindMove(MoveDirection.BackRight);
            }

            if (inIsKing)
            {
                if(this._isLocal)
                {
                    this.FindMove(MoveDirection.BackLeft);
                    this.FindMove(MoveDirection.BackRight);
                }
                else
                {
                    this.FindMove(MoveDirection.ForwardLeft);
                    this.FindMove(MoveDirection.ForwardRight);
                }
            }

            // With inHighlight false the list is still built, but no cell is lit.
            if (inHighlight)
            {
                this.SetMoveHighlights(true);
            }
        }

        internal void SetMoveHighlights(bool inActive)
        {
            foreach (MoveInfo info in this.movesAvailable)
            {
                info.endCell.highlight.SetActive(inActive);
            }
            // Turning highlights off also empties the list; turning them on leaves it as is.
            if (!inActive)
            {
                this.movesAvailable.Clear();
            }
        }

        /// <summary>
        /// Returns the first move ending on the cell, or null when the cell is not a destination.
        /// </summary>
        internal MoveInfo GetMove(GameBoardCell inCell)
        {
            foreach (MoveInfo info in this.movesAvailable)
            {
                if (info.endCell == inCell)
                {
                    return info;
                }
            }
            return null;
        }

        private GridPos GetNextPos(GridPos startingPos, MoveDirection direction)
        {
            // The result is not range-checked and may fall off the board; GetCell turns such
            // positions into null.
            GridPos nextGridPos = new GridPos();

            // Next row will either be ahead 1 or back 1
            if (direction == MoveDirection.ForwardLeft || direction == MoveDirection.ForwardRight)
            {
                nextGridPos.row = startingPos.row + 1;
            }
            else
            {
                nextGridPos.row = startingPos.row - 1;
            }

            // Even number rows
            if (startingPos.row % 2 == 0)
            {
                // Front or back left is the previous column.
                if (direction == MoveDirection.ForwardLeft || direction == MoveDirection.BackLeft)
                {
                    // Even rows shift left, e.g. (2,1) ForwardLeft gives (3,0) and ForwardRight
                    // gives (3,1); (2,0) ForwardLeft gives column -1, which is off the board.
                    nextGridPos.col = startingPos.col - 1;
                }
                else // Front or back right is the same column
                {
                    nextGridPos.col = startingPos.col;
                }
            }
            else // Odd number rows
            {
                // Front or back left is the same
                if (direction == MoveDirection.ForwardLeft || direction == MoveDirection.BackLeft)
                {
                    nextGridPos.col = startingPos.col;
                }
                else // Front or back right
                {
                    // Odd rows shift right, e.g. (3,1) ForwardRight gives (4,2), so a jump from
                    // (2,1) to the right lands on (4,2); (3,3) gives column 4, which is off the
                    // board.
                    nextGridPos.col = startingPos.col + 1;
                }
            }
            return nextGridPos;
        }
        
        internal GameBoardCell GetCell(GridPos pos, bool inOpposite=false)
        {
            // Bounds are checked before any flip, and a null return means FindMove adds no move.
            if (pos.row < 0 || pos.row >= 8 || pos.col < 0 || pos.col >= 4)
            {
                return null;
            }

            if (inOpposite)
            {
                // Flips to the other player's view, e.g. (0,0) becomes (7,3), index 0 to 31,
                // matching the mirrored test layouts.
                pos.row = 7 - pos.row;
                pos.col = 3 - pos.col;
            }

            return this._board[pos.row, pos.col];
        }
    }
}
