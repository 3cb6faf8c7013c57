/*
 * Runs a square match-3 board as a state machine driven from Update. Setup leads to MoveTiles,
 * where tiles drop and new ones spawn into gaps. MoveTiles leads to Ready once nothing moves and
 * attacks are done, and there the player drags a chain through the shared chainer. A released
 * chain of three or more goes to ConsumingChain, which removes its tiles one by one, hands them to
 * the attack manager and hits their neighbours before returning to MoveTiles. A board with no
 * match is shuffled through ShuffleTiles, and tiles are animated toward the cells the grid array
 * assigns them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MiniGames.Match3
{
    public class GameBoard : MonoBehaviour
    {
        public GameObject tilePrefab;
        public float tileMoveTime = 0.15f;
        /// <summary>
        /// Negative value passed to each tile's Fall every frame while the board refills.
        /// </summary>
        public float tileGravity = -6f;
        /// <summary>
        /// Parent for spawned tile objects; each new tile is placed first among its siblings.
        /// </summary>
        public Transform spawnParent;

        /// <summary>
        /// Side length of the square grid; cells are indexed [col,row] with row 0 at the bottom,
        /// and spawn heights and sorting order are derived from it.
        /// </summary>
        public int gridSize = 8;
        
        /// <summary>
        /// Base per-spawn chances for power-up tiles, rolled in CanBePowerUpTile; the heart chance
        /// is also divided by the last chain length.
        /// </summary>
        public float powerUpChanceHeart     = 0.05f;
        public float powerUpChanceBoomseed  = 0.02f;
        public float powerUpChanceChain     = 0.02f;

        /// <summary>
        /// Added to powerUpChanceHeart before the division by chain length; CleanUp resets it to
        /// zero.
        /// </summary>
        public float HeartChanceBoost { get; set; }
        /// <summary>
        /// When set, the next MoveTiles frame that spawns at least one tile turns a random spawned
        /// tile into a heart, unless a heart is already tracked; the flag is cleared in that frame
        /// whether or not the conversion happened.
        /// </summary>
        public bool ForceHeartSpawnNextTurn { get; set; }

        /// <summary>
        /// Each power-up kind has one tracking slot; while a slot is taken, CanBePowerUpTile rolls
        /// no random spawn of that kind.
        /// </summary>
        public bool HasPowerUpHeart => _powerUpHeart != null;
        public bool HasPowerUpBoomseed => _powerUpBoomseed != null;
        public bool HasPowerUpLink => _powerUpLink != null;
        
        /// <summary>
        /// Current phase of the state machine; Unintialized and GameOver have no handler in Update,
        /// so nothing runs in them.
        /// </summary>
        private GameBoardState gameBoardState;
        /// <summary>
        /// Logical board: each cell holds at most one tile reference, and a tile's BoardPos must
        /// match the cell holding it, which SetGridCell keeps in step.
        /// </summary>
        private GameBoardCell[,] _gameBoardGrid;
        
        /// <summary>
        /// Countdown used by HandleGameBoardMovingTiles; every Ready frame sets it back to zero.
        /// </summary>
        private float _movingTilesTimer;
        /// <summary>
        /// Countdown between removals while consuming a chain; it is increased rather than reset,
        /// so a long frame's overshoot carries into the next interval.
        /// </summary>
        private float _chainClearTileTimer;
        
        public  float perTileChainClearTime = 0.1f;

        /// <summary>
        /// Seconds spent in Ready since the last hint or released chain, compared with hintTime by
        /// HintDetector.
        /// </summary>
        private float _showHintTimer;
        public float hintTime = 1f;
        
        /// <summary>
        /// Tiles that UpdateMoveTiles interpolates from one row above their cell down into it.
        /// </summary>
        private List<BoardTile> _movingTiles;
        private Chainer _chainer;

        /// <summary>
        /// Length of the chain most recently released, or the count of '0' cells from a layout. It
        /// divides the heart spawn chance, so longer chains make hearts rarer on the refill. Ready
        /// frames hold it at zero until the next release.
        /// </summary>
        private int _lastChainLength;

        private Match3GameManager _game;

        private BoardTile _powerUpHeart;
        private BoardTile _powerUpBoomseed;
        private BoardTile _powerUpLink;
        
        /// <summary>
        /// Tiles already hit during the current chain, so a tile next to several chain tiles is hit
        /// only once; ClearHitTileCache creates and clears it when a chain is completed.
        /// </summary>
        private List<BoardTile> _cachedHitTiles;

        /// <summary>
        /// Enables UpdateDimming calls; it is off during the initial fill and switched on from the
        /// first Ready frame.
        /// </summary>
        private bool _doDimming;
        
        [Header("Dimmer Values")]
        public SpriteRenderer boardDimmer;
        public float         startDimmerAlpha;
        public float         endDimmerAlpha = 0.3f;

        /// <summary>
        /// Alpha range and duration handed to every tile SetDim call.
        /// </summary>
        public float startTileAlpha = 1f;
        public float endTileAlpha = 0.5f;
        public float dimDuration = 0.125f;
        /// <summary>
        /// Gate on leaving MoveTiles: it is cleared when a chain is completed and set again by
        /// OnAttacksDone, so input stays closed until then.
        /// </summary>
        private bool _attacksDone;
        /// <summary>
        /// True while a boomseed sequence runs; ConsumingChain does not end until it is false
        /// again.
        /// </summary>
        private bool _explodingTiles;
        /// <summary>
        /// Tiles spawned during the current MoveTiles frame, cleared at the start of each such
        /// frame and used to pick a forced heart.
        /// </summary>
        private List<BoardTile> _cachedSpawnTileList;
        /// <summary>
        /// Positions still to explode in the running boomseed sequence; boomseeds caught in a blast
        /// are queued here.
        /// </summary>
        private Queue<BoardPos> _explosionPositions;
        
        /// <summary>
        /// Builds the grid and caches the game manager and its chainer. HintDetector's first pass
        /// only reads gameBoardState, which is Unintialized here, so starting it before _chainer is
        /// assigned never reaches the chainer. Setup with a layout writes to the grid and to
        /// _cachedSpawnTileList, so it has to come after this method.
        /// </summary>
        private void Start()
        {
            _game                       = MiniGameBase<Match3GameManager, Match3Data>.instance;
            
            gameBoardState              = GameBoardState.Unintialized;
            
            _movingTiles                = new List<BoardTile>();
            
            InitGameBoardGrid();

            StartCoroutine(HintDetector());
            _chainer = _game.chainer;
            _cachedSpawnTileList = new List<BoardTile>();
        }

        /// <summary>
        /// Gives every cell its own GameBoardCell with a null tile, so later code can read .tile of
        /// any in-range cell directly.
        /// </summary>
        private void InitGameBoardGrid()
        {
            _gameBoardGrid = new GameBoardCell[gridSize, gridSize];
            for (int c = 0; c < gridSize; c++)
            {
                for (int r = 0; r < gridSize; r++)
                {
                    _gameBoardGrid[c, r] = new GameBoardCell(c, r, null);
                }
            }
        }

        /// <summary>
        /// The handlers are separate ifs in this order, so a change to a later state runs that
        /// state's handler in the same frame. Setup reaches MoveTiles at once, MoveTiles can reach
        /// Ready, and Ready can reach ConsumingChain. A change to an earlier state waits for the
        /// next frame.
        /// </summary>
        private void Update()
        {
            if (gameBoardState == GameBoardState.Setup)
            {
                HandleGameBoardSetup();
            }

            if (gameBoardState == GameBoardState.MoveTiles)
            {
                HandleGameBoardMoveTiles();
            }

            if (gameBoardState == GameBoardState.Ready)
            {
                HandleGameBoardReady();
            }

            if (gameBoardState == GameBoardState.ConsumingChain)
            {
                HandleGameBoardConsumeChain();
            }

            if (gameBoardState == GameBoardState.ShuffleTiles)
            {
                HandleGameBoardShuffleTiles();
            }
        }

        /// <summary>
        /// Resets the per-round flags and starts the first fill; _attacksDone starts true so the
        /// board can reach Ready without an attack callback.
        /// </summary>
        private void HandleGameBoardSetup()
        {
            gameBoardState      = GameBoardState.MoveTiles;
            _attacksDone        = true;
            _explodingTiles     = false;
            _doDimming          = false;
        }

        /// <summary>
        /// Removes the chain from its head, one tile each time the timer runs out. The cell is
        /// emptied first so later hits and explosions see it as gone. The tile then goes to the
        /// attack manager via ConsumeTile, the chainer drops it, and its four neighbours are hit.
        /// At perTileChainClearTime 0.1, a five-tile chain takes about half a second.
        /// </summary>
        private void HandleGameBoardConsumeChain()
        {
            if (_chainer.chain.Count > 0) {
                _chainClearTileTimer -= Time.deltaTime;
                if (_chainClearTileTimer <= 0) {
                    BoardTile tile = _chainer.chain[0];
                
                    _gameBoardGrid[tile.BoardPos.col, tile.BoardPos.row].tile = null;
                
                    ConsumeTile(tile);
                    _chainer.DestroyTileInChain(tile);
                
                    _chainClearTileTimer += perTileChainClearTime;
                    // Hits use the removed tile's position, so modifiers, boomseeds and hearts
                    // next to any chain tile react.
                    HitAdjacentTiles(tile.BoardPos);
                }
            }

            // Leaves only when the chain is empty and no explosion coroutine is running, so tiles
            // removed by a blast reach the attack manager before OnChainConsumed and the refill.
            if (_chainer.chain.Count <= 0 && !_explodingTiles) {
                _chainer.ClearChain();
                _game.attackManager.OnChainConsumed();
                gameBoardState = GameBoardState.MoveTiles;
                // The chain is clear and the state is no longer Ready, so this dims every tile
                // during the refill.
                if (_doDimming)
                {
                    UpdateDimming();
                }
            }
        }

        /// <summary>
        /// One refill step per frame: grid moves and spawns first, then an optional forced heart,
        /// then the visual fall. The board becomes Ready only in a frame where neither the grid nor
        /// any tile moved and the attacks are done.
        /// </summary>
        private void HandleGameBoardMoveTiles()
        {
            bool movedTiles = false;
            // Cleared before MoveTiles so only this frame's spawns are candidates for the forced
            // heart.
            _cachedSpawnTileList.Clear();
            if (MoveTiles()) {
                movedTiles = true;
            }
            if (ForceHeartSpawnNextTurn && _cachedSpawnTileList.Count > 0)
            {
                if (_powerUpHeart == null)
                {
                    
                    int randSpawnTile = Random.Range(0, _cachedSpawnTileList.Count);
                    BoardTile spawnTile = _cachedSpawnTileList[randSpawnTile];
                    if (spawnTile)
                    {
                        spawnTile.TileType = BoardTileType.PinkHeart;
                        _powerUpHeart = spawnTile;
                    }
                }
                ForceHeartSpawnNextTurn = false;
            }
            // Runs every frame even when MoveTiles changed nothing, because tiles spawned or
            // reassigned earlier may still be falling on screen.
            if (UpdateTilePositions()) {
                movedTiles = true;
            }

            if (_doDimming)
            {
                UpdateDimming();
            }
            
            // if nothing has move then we can accept input
            if (!movedTiles && _attacksDone)
            {
                gameBoardState = GameBoardState.Ready;
            }
        }

        /// <summary>
        /// Counts down by at most tileMoveTime per frame, so one long frame cannot skip the
        /// interpolation. When the timer expires it runs a refill step and places the moving tiles
        /// once more, now at their end point.
        /// </summary>
        private void HandleGameBoardMovingTiles()
        {
            if (_movingTilesTimer > 0)
            {
                _movingTilesTimer -= Mathf.Min(Time.deltaTime, tileMoveTime);

                UpdateMoveTiles();

                if (_movingTilesTimer <= 0)
                {
                    HandleGameBoardMoveTiles();
                    UpdateMoveTiles();
                }
            }
        }

        /// <summary>
        /// Runs every frame while waiting for input. A board without any three-tile match is
        /// shuffled first, and the input handling below still runs in that frame.
        /// </summary>
        private void HandleGameBoardReady()
        {
            if (!BoardHasMatch())
            {
                ShuffleBoard();
            }
            
            // Held at zero while idle, so _lastChainLength only holds a value during the consume
            // and refill that follow a release.
            _lastChainLength = 0;
            _doDimming = true;
            
            // Holding the button extends or edits the chain each frame, and presses over UI are
            // ignored. On release, chains of three or more are consumed and shorter ones
            // discarded.
            if (Input.GetMouseButton(0) && !UIUtils.InputOverUI)
            {
                _chainer.UpdateChain();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (_chainer.chain.Count >= 3)
                {
                    // The length is captured before consumption empties the chain. Clearing the
                    // hit cache and the hint timer gives the new consume fresh per-chain state.
                    _lastChainLength = _chainer.chain.Count;
                    gameBoardState = GameBoardState.ConsumingChain;
                    _attacksDone = false;
                    _game.attackManager.OnChainCompleted();
                    ClearHitTileCache();
                    _showHintTimer = 0;
                }
                else
                {
                    _chainer.ClearChain();
                }
            }

            if (_doDimming)
            {
                UpdateDimming();
            }
            
            _movingTilesTimer = 0;
        }

        /// <summary>
        /// Animates each movable tile toward its reassigned cell and returns to MoveTiles only in a
        /// frame where no tile reports still moving. Immovable tiles were not shuffled and are
        /// skipped.
        /// </summary>
        private void HandleGameBoardShuffleTiles()
        {
            bool shuffleBoard = false;
            // move tiles until in new position
            for (int c = 0; c < gridSize; c++)
            for (int r = 0; r < gridSize; r++) {
                BoardTile tile = _gameBoardGrid[c, r].tile;
                if (tile == null) {
                    continue;
                }
                if (!tile.Moveable) {
                    continue;
                }

                Vector3 newPos     = new Vector3(tile.BoardPos.col, tile.BoardPos.row, 0);
                if (tile.MoveTowards(newPos, 10, -1, true)) {
                    shuffleBoard = true;
                }
            }
            
            if (!shuffleBoard)
            {
                gameBoardState = GameBoardState.MoveTiles;
            }
        }

        /// <summary>
        /// Creates a tile, sets its cell and type, and records it in the grid and the spawn list. A
        /// negative height offset places it directly in its cell. Otherwise it starts above the
        /// board at row gridSize plus the offset, so with gridSize 8, three tiles spawned into one
        /// column start at rows 8, 9 and 10 and fall in stacked order.
        /// </summary>
        private BoardTile SpawnTile(int inColumn, int inRow, int inHeightOffset, BoardTileType inForceType = BoardTileType.Empty) {
            int heightPos = gridSize + inHeightOffset;
            if (inHeightOffset < 0) {
                heightPos = inRow;
            }
            
            Vector3    tilePos        = GridToWorldPos(inColumn, heightPos);
            GameObject tileGameObject = (GameObject)SharedUtils.Instance(tilePrefab, tilePos, Quaternion.identity);
            tileGameObject.transform.parent = spawnParent;
            tileGameObject.transform.SetAsFirstSibling();
            BoardTile tile = tileGameObject.GetComponent<BoardTile>();
            tile.BoardPos.col = inColumn;
            tile.BoardPos.row = inRow;

            // A forced type skips the power-up roll; Empty marks "no force", so an Empty tile
            // cannot be forced.
            if (inForceType != BoardTileType.Empty) {
                tile.TileType = inForceType;
            } else {
                // some slots may force some sort of pickup/power up tile
                BoardTileType powerUpTile = CanBePowerUpTile();
                if (powerUpTile != BoardTileType.Empty) {
                    tile.TileType = powerUpTile;
                } else {
                    tile.TileType = BoardTile.PickRandomStandardType();
                }
            }

            // track power up tiles
            if (tile.TileType == BoardTileType.PinkHeart) {
                _powerUpHeart = tile;
            }

            if (tile.TileType == BoardTileType.Boomseed) {
                _powerUpBoomseed = tile;
            }

            if (tile.TileType == BoardTileType.Link) {
                _powerUpLink = tile;
            }

            _gameBoardGrid[inColumn, inRow].tile = tile;
            // Lower rows get the higher value: with gridSize 8, row 0 gets 8 and row 7 gets 1.
            tile.SetSortingOrder(gridSize - inRow);

            _cachedSpawnTileList.Add(tile);
            return tile;
        }

        /// <summary>
        /// Frees the power-up slot the tile held and hands the tile to the attack manager, either
        /// as a heart or as an attack tile. It then undims the tile and raises its sorting order to
        /// gridSize + 1, above every grid tile. Callers empty the grid cell themselves.
        /// </summary>
        private void ConsumeTile(BoardTile inTile) {
            
            if (inTile == _powerUpHeart) {
                _powerUpHeart = null;
            }

            if (inTile == _powerUpBoomseed) {
                _powerUpBoomseed = null;
            }

            if (inTile == _powerUpLink) {
                _powerUpLink = null;
            }

            if (inTile.TileType == BoardTileType.PinkHeart)
            {
                _game.attackManager.AddHeartTile(inTile);
            }
            else
            {
                _game.attackManager.AddTileToAttack(inTile);
            }
            
            inTile.SetDim(false, startTileAlpha,endTileAlpha, dimDuration);
            inTile.SetSortingOrder(gridSize + 1);
        }

        /// <summary>
        /// Returns true only if some column had a tile reassigned to a lower cell; spawns alone do
        /// not count, and their fall is reported by UpdateTilePositions instead.
        /// </summary>
        private bool MoveTiles() {
            bool movedTiles = false;
            for (int c = 0; c < gridSize; c++) {
                if (MoveTilesInColumn(c)) {
                    movedTiles = true;
                }
            }

            return movedTiles;
        }

        /// <summary>
        /// Compacts one column on the grid, then spawns into the remaining gaps. For each empty
        /// cell from the bottom up, the nearest tile above drops into it, unless that tile cannot
        /// fall, in which case the cell stays empty. Only grid positions change here; tiles reach
        /// their cells through Fall.
        /// </summary>
        private bool MoveTilesInColumn(int inCol, bool setFallDelay = true) {
            bool movedTiles = false;

            for (int r = 0; r < gridSize; r++) {
                BoardTile slotTile = _gameBoardGrid[inCol, r].tile;
                if (slotTile != null) {
                    // tile already in slot
                    continue;
                }

                // check all the tiles from this one up
                BoardTile checkTile = null;
                // Only the first tile found matters: a blocked tile ends the search, so tiles
                // above a blocker never pass it.
                for (int cr = r + 1; cr < gridSize; cr++) {
                    checkTile = _gameBoardGrid[inCol, cr].tile;
                    if (checkTile != null) {
                        // don't move this tile if it belongs to the chain
                        if (!CanTileFall(checkTile)) {
                            checkTile = null;
                        }

                        break;
                    }
                }

                if (checkTile != null) {
                    SetGridCell(checkTile, inCol, r);
                    movedTiles = true;
                }
            }
            
            bool spawnedTiles  = false;
            int  spawnRowCount = 0;
            // A cell is spawned into only if no tile anywhere above it in the column is blocked.
            // Gaps under a blocker or a chained tile stay empty until a diagonal slide fills them.
            for (int r = 0; r < gridSize; r++) {
                bool hasMoveBlocker = false;
                for (int rr = r + 1; rr < gridSize; rr++) {
                    if (_gameBoardGrid[inCol, rr].tile != null) {
                        if (!CanTileFall(_gameBoardGrid[inCol, rr].tile)) {
                            hasMoveBlocker = true;
                        }
                    }
                }

                if (hasMoveBlocker) {
                    continue;
                }

                BoardTile slotTile = _gameBoardGrid[inCol, r].tile;
                if (slotTile == null) {
                    // spawnRowCount stacks this column's new tiles: the first starts at row
                    // gridSize and each next one a row higher, keeping their order.
                    SpawnTile(inCol, r, spawnRowCount);
                    spawnRowCount++;
                    spawnedTiles = true;
                }
            }

            // after we've instanced stuff make them fall at the start as a distinct group
            if (setFallDelay && spawnedTiles) {
                // Staggers the start of the fall. A bottom tile more than half a cell above its
                // target gets the random group delay. A tile above that, resting within 1.5 units
                // of the tile below, gets that tile's delay plus 0.06 plus the group delay. With a
                // group delay of 0.02, a stack of three gets 0.02, 0.10 and 0.18. Diagonal slides
                // pass setFallDelay false and assign no new delays.
                float groupFallDelay = Random.Range(0f, 0.06f);

                for (int r = 0; r < gridSize; r++) {
                    BoardTile tile           = _gameBoardGrid[inCol, r].tile;
                    if (tile == null) {
                        continue;
                    }

                    Vector3   gridTilePos    = GridToWorldPos(tile.BoardPos);
                    float          tileHeightDist = tile.gameObject.transform.position.y;
                    if (r == 0) {
                        if (tileHeightDist - gridTilePos.y > 0.5f) {
                            tile.FallDelay = groupFallDelay;
                        }
                    } else {
                        BoardTile lastTile = _gameBoardGrid[inCol, r - 1].tile;
                        if (tile != null && lastTile != null) {
                            float lastTileHeight = lastTile.gameObject.transform.position.y;
                            if (tileHeightDist - gridTilePos.y > 0.5f && 
                                tileHeightDist - lastTileHeight < 1.5f) {
                                tile.FallDelay = lastTile.FallDelay + 0.06f + groupFallDelay;
                            }
                        }
                    }
                }
            }

            return movedTiles;
        }

        /// <summary>
        /// A tile stays put if it is not movable or is still in the current chain. This keeps
        /// chained tiles in place while the chain is consumed, and through MoveTilesInColumn it
        /// also holds back the tiles above them.
        /// </summary>
        private bool CanTileFall(BoardTile inTile) {
            bool canTileMove = true;
            if (!inTile.Moveable) {
                canTileMove = false;
            }

            if (_chainer.chain.Contains(inTile)) {
                canTileMove = false;
            }

            return canTileMove;
        }

        /// <summary>
        /// Steps every tile's fall and reports whether any tile is still moving. A tile at rest
        /// tries a diagonal slide. OnStoppedFalling fires when Fall ends while the tile was above
        /// its row, a check made before Fall runs.
        /// </summary>
        private bool UpdateTilePositions() {
            bool movingPosition = false;

            for (int c = 0; c < gridSize; c++) {
                for (int r = 0; r < gridSize; r++) {
                    BoardTile tile = _gameBoardGrid[c, r].tile;
                    if (tile) {
                        bool falling = tile.gameObject.transform.position.y > tile.BoardPos.row;
                        if (tile.Fall(tileGravity)) {
                            movingPosition = true;
                        } else {
                            if (falling) {
                                tile.OnStoppedFalling();
                            }

                            if (MoveTileToEmptyNeighbor(tile)) {
                                movingPosition = true;
                                // The slide emptied this cell, and MoveTilesInColumn may have
                                // dropped a new tile into it, so the same row is visited again to
                                // update that tile this frame.
                                r--;
                            }
                        }
                    }
                }
            }

            return movingPosition;
        }

        /// <summary>
        /// Slides a resting tile one row down and one column sideways when that diagonal cell is
        /// empty, trying left before right. This lets tiles flow around blockers into gaps that
        /// vertical compaction cannot reach. The column it left is then compacted and refilled.
        /// Tiles in the bottom row, immovable tiles and chained tiles never slide.
        /// </summary>
        private bool MoveTileToEmptyNeighbor(BoardTile inTile) {
            if (!CanTileFall(inTile)) {
                return false;
            }

            bool   movedPosition = false;
            int    tileCol  = inTile.BoardPos.col;
            int    tileRow  = inTile.BoardPos.row;
            if (tileRow <= 0) {
                return false;
            }

            int checkRow = tileRow - 1;
            int leftCol  = tileCol    - 1;
            int rightCol = tileCol    + 1;

            int moveToCol                                     = tileCol;
            if (leftCol >= 0 && _gameBoardGrid[leftCol, checkRow].tile == null) {
                moveToCol = leftCol;
            } else if (rightCol < gridSize && _gameBoardGrid[rightCol, checkRow].tile == null) {
                moveToCol = rightCol;
            }

            if (moveToCol != tileCol) {
                SetGridCell(inTile, moveToCol, checkRow);
                MoveTilesInColumn(tileCol, false);
                movedPosition = true;
            }

            return movedPosition;
        }

        /// <summary>
        /// Moves a tile to a cell in both the grid and its BoardPos. The old cell is emptied only
        /// if it still points to this tile: during ShuffleBoard another tile may already have been
        /// placed there, and clearing it would drop that tile from the grid. A tile already in the
        /// target cell is overwritten, so callers target empty cells or, as the shuffle does,
        /// reassign every tile.
        /// </summary>
        private void SetGridCell(BoardTile inTile, int col, int row) {
            int tileCol = inTile.BoardPos.col;
            int tileRow = inTile.BoardPos.row;
            if (tileCol == col && tileRow == row) {
                return;
            }

            _gameBoardGrid[col, row].tile = inTile;
            if (_gameBoardGrid[tileCol, tileRow].tile == inTile) {
                _gameBoardGrid[tileCol, tileRow].tile = null;
            }

            inTile.BoardPos.col = col;
            inTile.BoardPos.row = row;
            inTile.SetSortingOrder(gridSize - row);
        }

        /// <summary>
        /// Interpolates each tile from one row above its cell down to the cell by the fraction of
        /// tileMoveTime elapsed. With tileMoveTime 0.15 and 0.05 left, the fraction is 1 - 0.333 =
        /// 0.667, two thirds of the way down.
        /// </summary>
        private void UpdateMoveTiles() {
            float dtTime = 1 - Mathf.Clamp01(_movingTilesTimer / tileMoveTime);
            for (int i = 0; i < _movingTiles.Count; i++) {
                BoardTile tile            = _movingTiles[i];
                Vector3   startPos        = GridToWorldPos(tile.BoardPos.col, tile.BoardPos.row + 1);
                Vector3   endPos          = GridToWorldPos(tile.BoardPos);
                tile.gameObject.transform.position = Vector3.Lerp(startPos, endPos, dtTime);
            }
        }

        /// <summary>
        /// Hits the four orthogonal neighbours, skipping sides that fall off the board.
        /// </summary>
        private void HitAdjacentTiles(BoardPos inPos)
        {
            if (inPos.col > 0)
            {
                HitGameBoardCell(inPos.col - 1, inPos.row);
            }

            if (inPos.col < gridSize - 1)
            {
                HitGameBoardCell(inPos.col + 1, inPos.row);
            }

            if (inPos.row > 0)
            {
                HitGameBoardCell(inPos.col, inPos.row - 1);
            }

            if (inPos.row < gridSize - 1)
            {
                HitGameBoardCell(inPos.col, inPos.row + 1);
            }
        }

        /// <summary>
        /// Applies one hit per tile per chain. A tile with a modifier only gets Hit; otherwise a
        /// boomseed starts an explosion, and a heart is taken off the grid and given to the attack
        /// manager. Other tiles are unaffected. ClearHitTileCache must have created the cache
        /// first.
        /// </summary>
        private void HitGameBoardCell(int inCol, int inRow)
        {
            BoardTile tile = _gameBoardGrid[inCol, inRow].tile;

            if (tile == null)
            {
                return;
            }

            if (_cachedHitTiles.Contains(tile))
            {
                return;
            }
            
            _cachedHitTiles.Add(tile);

            if (tile.TileModifier != TileModifierType.None)
            {
                tile.Hit();
            }
            else
            {
                if (tile.TileType == BoardTileType.Boomseed)
                {
                    DoBoomseedExplosion(inCol, inRow);
                }

                if (tile.TileType == BoardTileType.PinkHeart)
                {
                    _gameBoardGrid[inCol, inRow].tile = null;
                    _game.attackManager.AddHeartTile(tile);
                }
            }
        }

        private void ClearHitTileCache()
        {
            if (_cachedHitTiles == null)
            {
                _cachedHitTiles = new List<BoardTile>();
            }
            else
            {
                _cachedHitTiles.Clear();
            }
        }

        private void DoBoomseedExplosion(int inCol, int inRow)
        {
            StartCoroutine(BoomseedExplosionSequence(inCol, inRow));
        }

        /// <summary>
        /// Breadth-first series of explosions. Each queued position explodes its own cell, waits
        /// 0.1 s, then explodes the 3x3 square around it and the four cells two steps away in a
        /// straight line, 13 cells on an open board. Any boomseed caught is queued and processed in
        /// turn, so one hit can cascade across the board. The queue is rebuilt at the start of each
        /// sequence.
        /// </summary>
        private IEnumerator BoomseedExplosionSequence(int inCol, int inRow)
        {
            _explodingTiles = true;
            _explosionPositions = new Queue<BoardPos>();
            _explosionPositions.Enqueue(new BoardPos(inCol, inRow));

            while (_explosionPositions.Count > 0)
            {
                BoardPos explosionPosition = _explosionPositions.Dequeue();
                var explodeTime = new WaitForSeconds(0.1f);
                ExplodeTile(_gameBoardGrid[explosionPosition.col, explosionPosition.row].tile);
                
                yield return explodeTime;

                int startCol = explosionPosition.col - 1;
                int startRow = explosionPosition.row - 1;
                for (int col = startCol; col <= explosionPosition.col + 1; col++)
                {
                    if (col < 0 || col >= gridSize)
                    {
                        continue;
                    }

                    for (int row = startRow; row <= explosionPosition.row + 1; row++)
                    {
                        if (row < 0 || row >= gridSize)
                        {
                            continue;
                        }

                        ExplodeTile(_gameBoardGrid[col, row].tile);
                    }
                }
                
                if (explosionPosition.col - 2 >= 0)
                {
                    // explode left one
                    ExplodeTile(_gameBoardGrid[explosionPosition.col - 2,
                        explosionPosition.row].tile);
                }
                
                if (explosionPosition.col + 2 < gridSize)
                {
                    // explode right one
                    ExplodeTile(_gameBoardGrid[explosionPosition.col + 2,
                        explosionPosition.row].tile);
                }
                
                if (explosionPosition.row - 2 >= 0)
                {
                    // explode down one
                    ExplodeTile(_gameBoardGrid[explosionPosition.col,
                        explosionPosition.row - 2].tile);
                }
                
                if (explosionPosition.row + 2 < gridSize)
                {
                    // explode up one
                    ExplodeTile(_gameBoardGrid[explosionPosition.col,
                        explosionPosition.row + 2].tile);
                }
            }

            _explodingTiles = false;
        }

        /// <summary>
        /// Plays the effect and sound for every tile a blast reaches. Chain tiles keep their cell
        /// because chain consumption removes them; every other tile is taken off the grid and
        /// consumed. A boomseed queues its position first, so its own pattern is applied later in
        /// the sequence.
        /// </summary>
        private void ExplodeTile(BoardTile inTile)
        {
            if (inTile == null)
            {
                return;
            }
                    
            if (inTile.TileType == BoardTileType.Boomseed)
            {
                _explosionPositions.Enqueue(inTile.BoardPos);
            }
                    
            inTile.DoExplosionFX();
            Match3Audio.PlayTileBoomseedExplode();
            if (!_chainer.chain.Contains(inTile))
            {
                _gameBoardGrid[inTile.BoardPos.col, inTile.BoardPos.row].tile = null;
                ConsumeTile(inTile);
            }
        }
        
        /// <summary>
        /// Starts a fill of whatever the grid holds; the next Update moves into MoveTiles, which
        /// spawns random tiles into the empty cells.
        /// </summary>
        public void Setup() {
            gameBoardState = GameBoardState.Setup;
        }

        public void Setup(BoardLayout inLayout, bool forceHeartAtStart) {
            string[] rows = inLayout.layout.Split('\n');

            int startChainLength = 0;
            for (int r = 0; r < gridSize; r++) {
                if (gridSize - 1 - r >= rows.Length) {
                    continue;
                }
                string row = rows[gridSize - 1 - r];

                for (int c = 0; c < row.Length; c++) {
                    switch (row[c]) {
                        case 'B': // Blocker tile
                            SpawnTile(c, r, -1, BoardTileType.Blocker);
                            break;
                        
                        case '0': // Empty slot
                            // The count becomes _lastChainLength, the divisor of the heart chance
                            // during the first refill.
                            startChainLength += 1;
                            break;
                        
                        case '1': // Element 1 - Fire
                            SpawnTile(c, r, -1, BoardTileType.RedMushroom);
                            break;
                        
                        case '2': // Element 2 - Wind
                            SpawnTile(c, r, -1, BoardTileType.GreenLeaf);
                            break;
                        
                        case '3': // Element 3 - Earth
                            SpawnTile(c, r, -1, BoardTileType.YellowLightning);
                            break;
                        
                        case '4': // Element 4 - Water
                            SpawnTile(c, r, -1, BoardTileType.BlueWaterDroplet);
                            break;
                        
                        case '5': // Element 5 - Light
                            SpawnTile(c, r, -1, BoardTileType.OrangeSun);
                            break;
                        
                        case 'L': // Link Tile
                            SpawnTile(c, r, -1, BoardTileType.Link);
                            break;
                        
                        case 'H': // Heart Tile
                            SpawnTile(c, r, -1, BoardTileType.PinkHeart);
                            break;
                        
                        case 'S': // Boomseed
                            SpawnTile(c, r, -1, BoardTileType.Boomseed);
                            break;
                    }
                }
            }

            ForceHeartSpawnNextTurn = forceHeartAtStart;
            _lastChainLength = startChainLength;
            gameBoardState = GameBoardState.Setup;
        }

        public Vector3 GridToWorldPos(BoardPos inPos) {
            return GridToWorldPos(inPos.col, inPos.row);
        }

        /// <summary>
        /// Cells are one unit apart in the board's local space, with cell (0,0) at its local
        /// origin; the board transform's position, rotation and scale map that to world space.
        /// </summary>
        public Vector3 GridToWorldPos(int inCol, int inRow) {
            Vector3 localPos = new Vector3(inCol, inRow, 0);
            return transform.TransformPoint(localPos);
        }

        /// <summary>
        /// Random.value lies in [0, 1] inclusive, so a chance of 1 or more always succeeds.
        /// </summary>
        private bool ChanceRoll(float inChance) {
            if (Random.value <= inChance) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rolls at most one power-up per spawned tile, in the order heart, boomseed, link, each
        /// only while none of its kind is tracked; a later kind is rolled only if the earlier ones
        /// produced nothing. The heart chance is (powerUpChanceHeart + HeartChanceBoost) /
        /// _lastChainLength. With 0.05, a boost of 0.03 and a four-tile chain, each spawn has a
        /// 0.02 chance.
        /// </summary>
        public BoardTileType CanBePowerUpTile() {
            BoardTileType powerUp = BoardTileType.Empty;

            if (!HasPowerUpHeart) {
                float heartChance = powerUpChanceHeart;
                heartChance += HeartChanceBoost;
                float heartWithChainLength = heartChance / _lastChainLength;
                if (ChanceRoll(heartWithChainLength)) {
                    powerUp = BoardTileType.PinkHeart;
                }
            }
            
            if (!HasPowerUpBoomseed && powerUp == BoardTileType.Empty &&
                ChanceRoll(powerUpChanceBoomseed)) {
                powerUp = BoardTileType.Boomseed;
            }

            if (!HasPowerUpLink && powerUp == BoardTileType.Empty &&
                ChanceRoll(powerUpChanceChain)) {
                powerUp = BoardTileType.Link;
            }

            return powerUp;
        }

        /// <summary>
        /// During a chain, the last chained tile sets the rule, and highlighted tiles always stay
        /// lit. A non-link power-up dims everything else, a link dims only the other non-link
        /// power-ups, and a standard type dims tiles of other types except links. With no chain,
        /// every tile is dimmed outside Ready and undimmed in Ready.
        /// </summary>
        public void UpdateDimming()
        {
            BoardTileType dimType = BoardTileType.Empty;
            BoardTile currentTile = null;
            bool dim = false;
            if (_chainer.chain.Count > 0) {
                dim = true;
                currentTile = _chainer.chain[_chainer.chain.Count - 1];
                dimType = currentTile.TileType;
            }else if (gameBoardState != GameBoardState.Ready) {
                dim = true;
                dimType = BoardTileType.Empty;
            }
            
            for (int c = 0; c < gridSize; c++) {
                for (int r = 0; r < gridSize; r++) {
                    BoardTile tile = _gameBoardGrid[c, r].tile;
                    if (tile != null) {
                        bool shouldDim = false;
                        if (dimType == BoardTileType.Empty) {
                            shouldDim = true;
                        }else if (!tile.Highlighted) {
                            // link chain
                            bool checkLinkMatch = false;
                            if (currentTile != null && currentTile.IsPowerUpType()) {
                                checkLinkMatch = currentTile.TileType != BoardTileType.Link;
                            }

                            if (checkLinkMatch) {
                                shouldDim = true;
                            } else {
                                if (dimType == BoardTileType.Link) {
                                    shouldDim = false;
                                    if (tile.IsPowerUpType() && tile.TileType != BoardTileType.Link) {
                                        shouldDim = true;
                                    }
                                } else {
                                    shouldDim = tile.TileType != dimType && tile.TileType != BoardTileType.Link;
                                }
                            }
                        }

                        tile.SetDim(dim && shouldDim, startTileAlpha, endTileAlpha, dimDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Reopens the path from MoveTiles to Ready, which HandleGameBoardReady closes when a chain
        /// is completed.
        /// </summary>
        public void OnAttacksDone() {
            _attacksDone = true;
        }

        public void OnTileChained(BoardTile inTile) {
            SetNeighborsActive(inTile, true);
        }
        
        public void OnTileUnChained(BoardTile inTile) {
            SetNeighborsActive(inTile, false);
        }

        /// <summary>
        /// GameOver has no Update handler, so input, consumption and refills all stop.
        /// </summary>
        public void OnGameOver()
        {
            gameBoardState = GameBoardState.GameOver;
        }
        
        /// <summary>
        /// Puts the modifier on a random movable tile; chain hits on that tile then call Hit
        /// instead of triggering its boomseed or heart reaction.
        /// </summary>
        public void OnBoardAttack(TileModifierType inTileModifier)
        {
            if (_cachedValidAttackTiles == null)
            {
                _cachedValidAttackTiles = new List<BoardTile>();
            }
            else
            {
                _cachedValidAttackTiles.Clear();
            }

            for (int c = 0; c < gridSize; c++)
            {
                for (int r = 0; r < gridSize; r++)
                {
                    BoardTile tile = _gameBoardGrid[c, r].tile;
                    if (tile != null && tile.Moveable)
                    {
                        _cachedValidAttackTiles.Add(tile);
                    }
                }
            }
                
            int index = Random.Range(0, _cachedValidAttackTiles.Count);
            BoardTile attackedTile = _cachedValidAttackTiles[index];
            attackedTile.TileModifier = inTileModifier;
        }
        
        /// <summary>
        /// Picks a random movable tile without changing it, refilling the same scratch list that
        /// OnBoardAttack uses.
        /// </summary>
        public BoardTile GetTileToAttack()
        {
            if (_cachedValidAttackTiles == null)
            {
                _cachedValidAttackTiles = new List<BoardTile>();
            }
            else
            {
                _cachedValidAttackTiles.Clear();
            }

            for (int c = 0; c < gridSize; c++)
            {
                for (int r = 0; r < gridSize; r++)
                {
                    BoardTile tile = _gameBoardGrid[c, r].tile;
                    if (tile != null && tile.Moveable)
                    {
                        _cachedValidAttackTiles.Add(tile);
                    }
                }
            }

            int index = Random.Range(0, _cachedValidAttackTiles.Count);
            return _cachedValidAttackTiles[index];
        }

        /// <summary>
        /// Switches the power-up state of the four orthogonal neighbours of a chained or unchained
        /// tile, skipping empty cells and sides off the board.
        /// </summary>
        private void SetNeighborsActive(BoardTile inTile, bool inActive) {
            int c = inTile.BoardPos.col;
            int r = inTile.BoardPos.row;

            if (c - 1 >= 0 && _gameBoardGrid[c - 1, r].tile != null) {
                _gameBoardGrid[c - 1, r].tile.SetPowerUpActive(inActive);
            }

            if (c + 1 < gridSize && _gameBoardGrid[c + 1, r].tile != null) {
                _gameBoardGrid[c + 1, r].tile.SetPowerUpActive(inActive);
            }

            if (r - 1 >= 0 && _gameBoardGrid[c, r - 1].tile != null) {
                _gameBoardGrid[c, r - 1].tile.SetPowerUpActive(inActive);
            }

            if (r + 1 < gridSize && _gameBoardGrid[c, r + 1].tile != null) {
                _gameBoardGrid[c, r + 1].tile.SetPowerUpActive(inActive);
            }
        }

        /// <summary>
        /// Destroys every tile, empties the grid and clears power-up tracking and the heart boost.
        /// The state returns to Unintialized, which Update ignores, so a Setup call is needed to
        /// run the board again.
        /// </summary>
        public void CleanUp() {
            gameBoardState = GameBoardState.Unintialized;
            
            HeartChanceBoost = 0;
            if (_gameBoardGrid != null) {
                for (int c = 0; c < gridSize; c++) {
                    for (int r = 0; r < gridSize; r++) {
                        BoardTile tile = _gameBoardGrid[c, r].tile;
                        if (tile) {
                            Destroy(tile.gameObject);
                        }

                        _gameBoardGrid[c, r].tile = null;
                    }
                }
            }

            _powerUpHeart        = null;
            _powerUpBoomseed     = null;
            _powerUpLink         = null;
        }

        /// <summary>
        /// Runs for the life of the component. In Ready, once hintTime seconds pass with no chain
        /// started, it finds a match and flashes its tiles one by one, 0.25 s apart, then restarts
        /// the count.
        /// </summary>
        private IEnumerator HintDetector() {
            while (true) {
                if (gameBoardState == GameBoardState.Ready) {
                    _showHintTimer += Time.deltaTime;
                    if (_showHintTimer > hintTime && _chainer.chain.Count <= 0) {
                        List<BoardTile> matchTiles = FindMatchForHint();
                        if (matchTiles != null) {
                            for (int i = 0; i < matchTiles.Count; i++) {
                                matchTiles[i].ShowHint();
                                yield return new WaitForSeconds(0.25f);
                            }
                        }

                        _showHintTimer = 0;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Scans row by row and stops at the first cell that starts a match, leaving that match in
        /// _cachedMatches for FindMatchForHint.
        /// </summary>
        private bool BoardHasMatch()
        {
            bool hasMatch = false;
            for (int r = 0; r < gridSize && !hasMatch; r++) {
                for (int c = 0; c < gridSize && !hasMatch; c++) {
                    if (IsMatchAtPosition(c, r)) {
                        hasMatch = true;
                    }
                }
            }

            return hasMatch;
        }
        
        /// <summary>
        /// Working stack for IsMatchAtPosition; after a successful search it holds the three
        /// matched tiles in path order.
        /// </summary>
        private List<BoardTile> _cachedMatches;

        /// <summary>
        /// Tiles already found to be dead ends in the current search.
        /// </summary>
        private List<BoardTile> _cachedCheckedTiles;
        /// <summary>
        /// Scratch list of movable tiles, shared by OnBoardAttack and GetTileToAttack.
        /// </summary>
        private List<BoardTile> _cachedValidAttackTiles;

        /// <summary>
        /// Copies the match because _cachedMatches is overwritten by the next search, which Ready
        /// runs every frame.
        /// </summary>
        private List<BoardTile> FindMatchForHint() {

            if (BoardHasMatch()) {
                List<BoardTile> retList = new List<BoardTile>(_cachedMatches);
                return retList;
            }

            return null;
        }

        private bool IsMatchAtPosition(BoardPos inPos) {
            return IsMatchAtPosition(inPos.col, inPos.row);
        }
        
        /// <summary>
        /// Depth-first search from this cell for a path of three movable tiles of one type, where
        /// each step can go to any of the eight surrounding cells. From the last tile on the path
        /// it takes the first unused same-type neighbour in a fixed order; with none, it marks that
        /// tile checked and backs up. Example: from (2,2), with no orthogonal match, diagonal (3,3)
        /// is taken, then (4,3) to its right, giving three.
        /// </summary>
        private bool IsMatchAtPosition(int inCol, int inRow) {
            if (inCol < 0 || inCol >= gridSize) {
                return false;
            }

            if (inRow < 0 || inRow >= gridSize) {
                return false;
            }

            BoardTile tile = _gameBoardGrid[inCol, inRow].tile;
            if (tile == null) {
                return false;
            }

            if (!tile.Moveable) {
                return false;
            }

            if (_cachedMatches == null) {
                _cachedMatches = new List<BoardTile>();
            }

            _cachedMatches.Clear();

            if (_cachedCheckedTiles == null) {
                _cachedCheckedTiles = new List<BoardTile>();
            }

            _cachedCheckedTiles.Clear();
            
            _cachedMatches.Add(tile);
            while (_cachedMatches.Count > 0) {
                if (_cachedMatches.Count >= 3) {
                    break;
                }

                BoardTile lastTile = _cachedMatches[_cachedMatches.Count - 1];
                BoardPos pos = lastTile.BoardPos;

                if (CheckMatchingTileType(lastTile.TileType, pos.col + 1, pos.row)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col + 1, pos.row].tile);
                    continue;
                }
                if (CheckMatchingTileType(lastTile.TileType, pos.col - 1, pos.row)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col - 1, pos.row].tile);
                    continue;
                }

                if (CheckMatchingTileType(lastTile.TileType, pos.col, pos.row + 1)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col, pos.row + 1].tile);
                    continue;
                }

                if (CheckMatchingTileType(lastTile.TileType, pos.col, pos.row - 1)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col, pos.row - 1].tile);
                    continue;
                }
                
                if (CheckMatchingTileType(lastTile.TileType, pos.col + 1, pos.row + 1)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col + 1, pos.row + 1].tile);
                    continue;
                }
                
                if (CheckMatchingTileType(lastTile.TileType, pos.col + 1, pos.row - 1)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col + 1, pos.row - 1].tile);
                    continue;
                }
                
                if (CheckMatchingTileType(lastTile.TileType, pos.col - 1, pos.row - 1)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col - 1, pos.row - 1].tile);
                    continue;
                }
                
                if (CheckMatchingTileType(lastTile.TileType, pos.col - 1, pos.row + 1)) {
                    _cachedMatches.Add(_gameBoardGrid[pos.col - 1, pos.row + 1].tile);
                    continue;
                }

                _cachedCheckedTiles.Add(lastTile);
                _cachedMatches.RemoveAt(_cachedMatches.Count - 1);
            }

            return _cachedMatches.Count >= 3;
        }

        /// <summary>
        /// A neighbour extends the path only if it is on the board, movable, not already on the
        /// path or marked checked, and of the same type.
        /// </summary>
        private bool CheckMatchingTileType(BoardTileType inMatchType, int inCol, int inRow) {
            if (inCol < 0 || inCol >= gridSize) {
                return false;
            }

            if (inRow < 0 || inRow >= gridSize) {
                return false;
            }

            BoardTile tile = _gameBoardGrid[inCol, inRow].tile;
            if (tile == null) {
                return false;
            }

            if (!tile.Moveable) {
                return false;
            }

            if (_cachedMatches.Contains(tile) || _cachedCheckedTiles.Contains(tile)) {
                return false;
            }

            if (tile.TileType == inMatchType) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gathers every movable tile and its cell and makes sure at least three of them share a
        /// type. It then deals the tiles to a shuffled copy of the same cells, so immovable tiles
        /// and empty cells keep their places. Only the grid changes here; ShuffleTiles animates the
        /// tiles, and the next Ready frame checks again and shuffles once more if no match exists.
        /// </summary>
        private void ShuffleBoard() {
            
            // build a list of all our tiles
            List<BoardTile> tiles = new List<BoardTile>();
            List<BoardPos> validPos = new List<BoardPos>();
            for (int c = 0; c < gridSize; c++)
            for (int r = 0; r < gridSize; r++) {
                BoardTile tile = _gameBoardGrid[c, r].tile;
                if (tile == null) {
                    continue;
                }
                if (!tile.Moveable) {
                    continue;
                }

                tiles.Add(tile);
                validPos.Add(new BoardPos(c, r));
            }
            
            // Sorting by type puts equal types next to each other, so a run of three in the sorted
            // list shows that some type occurs at least three times.
            tiles.Sort((x, y) => x.TileType.CompareTo(y.TileType));

            int matchingIndex = -1;
            for (int i = 0; i < tiles.Count - 2; i++)
            {
                if (tiles[i].TileType == tiles[i + 1].TileType &&
                    tiles[i].TileType == tiles[i + 2].TileType)
                {
                    matchingIndex = i;
                    break;
                }
            }

            if (matchingIndex < 0)
            {
                // No type occurs three times, so the first three tiles are retyped to a common
                // standard type.
                tiles[0].TileType = BoardTileType.RedMushroom;
                tiles[1].TileType = BoardTileType.RedMushroom;
                tiles[2].TileType = BoardTileType.RedMushroom;
                matchingIndex = 0;
            }
            
            if (matchingIndex >= 0)
            {
                BoardPos[] posArray = validPos.ToArray();
                SharedUtils.ShuffleArray(posArray);

                // re-assign our tiles & move them 
                for (int i = 0; i < tiles.Count; i++)
                {
                    BoardTile tile = tiles[i];
                    BoardPos newPos = posArray[i];
                    // Each tile goes to a distinct cell from the list, and SetGridCell's check on
                    // the old cell keeps tiles that already moved in from being cleared.
                    SetGridCell(tile, newPos.col, newPos.row);
                }

                gameBoardState = GameBoardState.ShuffleTiles;
            }
        }
    }
}
