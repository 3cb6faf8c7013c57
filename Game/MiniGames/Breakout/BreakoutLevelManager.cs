/*
 * Builds and runs the Breakout playfield. Start fits the side walls to the block grid and works
 * out the enemy spawn points. SetupLevel creates a fresh "level" root that holds a paddle clone,
 * the starting ball and the block grid. Later calls add balls, blocks, powerups and enemies under
 * that same root. PowerBall, ResetBallSpeed, SpawnMultiBall, BlocksGone and the powerup code find
 * their objects by searching CurrentLevel's children, so anything not parented to it is missed.
 * Start has to run before SetupLevel because it caches _game. Inside SetupLevel the paddle clone
 * is given to the input handler before NextLife reads it back from there.
 */
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutLevelManager : MonoBehaviour
    {
        /// <summary>
        /// Index into allLevelsData.levels. SetupLevel resets any out-of-range value to 0 instead
        /// of failing.
        /// </summary>
        public int currentLevelIndex = 0;

        [Header("Level Bounds Info")]
        public BoxCollider2D levelTop;
        public BoxCollider2D levelLeft;
        public BoxCollider2D levelRight;
        public BoxCollider2D levelBottom;
        public ParticleSystem hitFX;
        public BreakoutBall ball;
        public BreakoutPaddle paddle;
        public ParticleSystem paddleHitFX;
        /// <summary>
        /// Cached in Start and dereferenced by almost every other method.
        /// </summary>
        private BreakoutGameManager _game;
        /// <summary>
        /// Root object created anew by each SetupLevel call. Everything spawned during play is
        /// parented here so GetComponentsInChildren can find it.
        /// </summary>
        public GameObject CurrentLevel { get; set; }
        public float LevelMiddle { get; set; }
        /// <summary>
        /// The ball resting on the paddle: created by NextLife and launched by StartBall.
        /// </summary>
        private BreakoutBall _startingBall;
        /// <summary>
        /// X of the leftmost column's centre for the current level, set in SetupLevel. Both
        /// PlaceObjects and SpawnBlock start their column walk here.
        /// </summary>
        private float _columnStart = 0;
        /// <summary>
        /// Y of the top row's centre, derived from the top wall in SetupLevel.
        /// </summary>
        public float RowStart { get; set; }
        /// <summary>
        /// Written each time PlaceObjects places a block, so after a build it holds the y of the
        /// lowest row that got a block.
        /// </summary>
        public float RowEnd { get; set; }

        [Header("Game Board Setup Info")]
        public float rowHeight = 20;
        public float columnWidth = 20;

        /// <summary>
        /// Two points just above the top wall at plus and minus a third of the wall offset, and
        /// four points 2 units beyond the side walls' centres, all filled in by Start.
        /// </summary>
        private Vector2[] _enemySpawnPointsTop = new Vector2[2];
        private Vector2[] _enemySpawnPointsSides = new Vector2[4];

        [Header("Powerup Setup Info")]
        public BreakoutPowerup powerup;
        public Material powerupMultiBallMaterial;
        public Material powerupWidePaddleMaterial;
        public Material powerupResetBallSpeedMaterial;
        public Material powerupExtraLifeMaterial;
        public Material powerupPowerBallMaterial;

        #region Enemies
        [Header("Enemy Setup Info")]
        public BreakoutEnemy enemyBouncy;
        public BreakoutEnemy enemyBlockDropper;
        public BreakoutEnemy enemyFloaty;
        /// <summary>
        /// Index of the last top spawn point used. The spawn methods advance it before use, so it
        /// starts at a random point and then alternates.
        /// </summary>
        private int _enemySpawnBouncyNext;
        private int _enemySpawnBouncyBlockDropperNext;
        #endregion

        #region Blocks
        [Header("Block Setup Info")]
        public BreakoutBlock block;
        public BreakoutBlock blockX2;
        public BreakoutBlock blockX0;
        public Material blockMaterial;
        public Material blockHighlight;
        public Material blockGemHighlight;
        public Texture blockTexture;
        public Texture blockHitsX2Texture;
        public Color blockRedColor;
        public Color blockRedHighlightColor;
        public Color blockOrangeColor;
        public Color blockOrangeHighlightColor;
        public Color blockYellowColor;
        public Color blockYellowHighlightColor;
        public Color blockGreenColor;
        public Color blockGreenHighlightColor;
        public Color blockBlueColor;
        public Color blockBlueHighlightColor;
        public Color blockIndigoColor;
        public Color blockIndigoHighlightColor;
        public Color blockVioletColor;
        public Color blockVioletHighlightColor;

        public Color blockHitsX2Color;
        public Color blockHitsX0Color;

        public ParticleSystem redDisappearFX;
        public ParticleSystem orangeDisappearFX;
        public ParticleSystem yellowDisappearFX;
        public ParticleSystem greenDisappearFX;
        public ParticleSystem blueDisappearFX;
        public ParticleSystem indigoDisappearFX;
        public ParticleSystem violetDisappearFX;
        public ParticleSystem hitsX2DisappearFX;

        public ParticleSystem hitsX0HitFX;
        #endregion

        /// <summary>
        /// Sizes the walls only from level 0's first row. Example: columnWidth 20, 10 columns and a
        /// wall 4 wide give x = 20*10/2 + 2 = 102, so the walls sit at ±102 and their inner faces
        /// at ±100, exactly the grid's half-width.
        /// </summary>
        void Start()
        {
            _game = MiniGameBase<BreakoutGameManager, BreakoutGameData>.instance;
            var x = (columnWidth * _game.allLevelsData.levels[0].rowsInfo[0].columnsInfo.Length / 2) + (levelRight.transform.localScale.x / 2);
            levelRight.transform.position = new Vector2(x, 0);
            levelLeft.transform.position = new Vector2(-x, 0);

            // Integer Random.Range excludes its upper bound, so each counter starts at 0 or 1.
            _enemySpawnBouncyNext = Random.Range(0, _enemySpawnPointsTop.Length);
            _enemySpawnBouncyBlockDropperNext = Random.Range(0, _enemySpawnPointsTop.Length);
            // This equals (top + bottom) / 2. Example: top wall at 40 and bottom at -20 give 10.
            LevelMiddle = levelTop.transform.position.y - ((levelTop.transform.position.y - levelBottom.transform.position.y) / 2);
            _enemySpawnPointsTop[0] = new Vector2(-x / 3, levelTop.transform.position.y + 1);
            _enemySpawnPointsTop[1] = new Vector2(x / 3, _enemySpawnPointsTop[0].y);
            // Despite its name, this is a sixth of the top-to-bottom wall distance. With top 40
            // and bottom -20 it is 10, putting the side points at y 30 and y 20, both in the upper
            // half.
            var halfHeight = (levelTop.transform.position.y - levelBottom.transform.position.y) / 2 / 3;
            // Left-side points sit 2 units outside the left wall's centre. Entries 2 and 3 mirror
            // them on the right at the same heights.
            _enemySpawnPointsSides[0] = new Vector2(-x - 2, levelTop.transform.position.y - halfHeight);
            _enemySpawnPointsSides[1] = new Vector2(_enemySpawnPointsSides[0].x, LevelMiddle + halfHeight);
            _enemySpawnPointsSides[2] = new Vector2(-_enemySpawnPointsSides[0].x, _enemySpawnPointsSides[0].y);
            _enemySpawnPointsSides[3] = new Vector2(-_enemySpawnPointsSides[0].x, _enemySpawnPointsSides[1].y);
        }

        /// <summary>
        /// Builds a new level root, a paddle clone and the starting ball, then the block grid for
        /// currentLevelIndex, and restarts the music.
        /// </summary>
        public void SetupLevel()
        {
            CurrentLevel = new GameObject("level");
            // The clone starts at the prefab's startWidth. Its position is set before it is
            // parented, so world and local coordinates agree at that point.
            var paddleClone = Instantiate(paddle, new Vector3(0, paddle.startPositionY, 1), Quaternion.identity);
            paddleClone.transform.localScale = new Vector3(paddle.startWidth, 1, 1);
            paddleClone.transform.localPosition = new Vector2(0, paddle.startPositionY);
            paddleClone.CurrentWidth = paddle.startWidth;
            paddleClone.transform.parent = CurrentLevel.transform;
            _game.inputHandler.paddle = paddleClone;
            // Paddle travel limit: the right wall's inner face, minus half the paddle's width,
            // plus 0.5. Example: inner face 100 and width 5 give 98. BreakoutPaddle recomputes the
            // same formula while it resizes.
            _game.inputHandler.MaxLeftRightPaddle = (levelRight.transform.position.x - levelRight.transform.localScale.x / 2) - (paddleClone.CurrentWidth / 2) + 0.5f;

            // Must follow the input-handler assignment above, because NextLife seats the ball on
            // _game.inputHandler.paddle.
            NextLife();
            if (currentLevelIndex < 0 || currentLevelIndex >= _game.allLevelsData.levels.Length)
                currentLevelIndex = 0;
            _game.currentLevelData = _game.allLevelsData.levels[currentLevelIndex];
            // Centre of the top row: the top wall's lower face minus half a row. Example: wall at
            // 40 with height 2 and rowHeight 20 give 39 - 10 = 29.
            RowStart = levelTop.transform.position.y - levelTop.transform.localScale.y / 2 - rowHeight / 2;
            // Left column centre. With 10 columns of width 20 this is -90, so the grid is
            // centred between the walls for even and odd counts alike.
            _columnStart = -(columnWidth * (_game.currentLevelData.rowsInfo[0].columnsInfo.Length - 1) / 2);
            // Relies on RowStart and _columnStart having just been set for this level.
            PlaceObjects(_game.currentLevelData, CurrentLevel.transform);
            MiniGameAudioBase.PlayMusic(currentLevelIndex);
            CoreSceneMusic.Restart();
        }

        /// <summary>
        /// Walks the rows top to bottom and each row left to right, one cell of columnWidth by
        /// rowHeight at a time. A NONE cell only advances the column. Otherwise the cell value
        /// picks the prefab (HITSx0 to blockX0, HITSx2 to blockX2, anything else to block), and
        /// makeBlock styles it. Every row restarts at _columnStart, so rows may have different
        /// lengths.
        /// </summary>
        public void PlaceObjects(BreakoutData.BreakoutLevelData inLevelData, Transform inParent)
        {
            var row = RowStart;
            for (int i = 0; i < inLevelData.rowsInfo.Length; i++)
            {
                var column = _columnStart;

                var tempRow = inLevelData.rowsInfo[i];
                for (int j = 0; j < tempRow.columnsInfo.Length; j++)
                {
                    if (tempRow.columnsInfo[j] == (int)BreakoutData.EBoardData.NONE)
                    {
                        column += columnWidth;
                        continue;
                    }

                    Object blockType;
                    
                    switch(tempRow.columnsInfo[j])
                    {
                        case (int)BreakoutData.EBoardData.HITSx0: blockType = blockX0; break;
                        case (int)BreakoutData.EBoardData.HITSx2: blockType = blockX2; break;
                        default: blockType = block; break;
                    }

                    makeBlock(new Vector2(column, row), tempRow.columnsInfo[j], inParent, blockType);
                    RowEnd = row;
                    column += columnWidth;
                }
                row -= rowHeight;
            }
        }

        /// <summary>
        /// Each block gets its own copies of the shared materials, so recolouring one block leaves
        /// the others alone. A HITSx2 block gets the x2 texture and colour and no highlight
        /// materials. A HITSx0 block gets the plain texture and the x0 colour. Every other value
        /// goes through the colour switch. A value that matches none of the seven colours keeps the
        /// prefab's collidableType and the template colours.
        /// </summary>
        private BreakoutBlock makeBlock(Vector2 inPos, int inType, Transform inParent, Object inObject)
        {
            var blockClone = (BreakoutBlock)Object.Instantiate(inObject, inPos, Quaternion.identity);
            var tempMat = Instantiate(blockMaterial);

            if (inType == (int)BreakoutData.EBoardData.HITSx2)
            {
                tempMat.SetTexture("_MainTex", blockHitsX2Texture);
                blockClone.collidableType = BreakoutData.EBoardData.HITSx2;
                tempMat.color = blockHitsX2Color;
            }
            else
            {
                tempMat.SetTexture("_MainTex", blockTexture);
                if (inType == (int)BreakoutData.EBoardData.HITSx0)
                {
                    blockClone.collidableType = BreakoutData.EBoardData.HITSx0;
                    tempMat.color = blockHitsX0Color;
                }
                else
                {
                    var tempHighlightMat = Instantiate(blockHighlight);
                    var tempGemHighlightMat = Instantiate(blockGemHighlight);
                    switch (inType)
                    {
                        case (int)BreakoutData.EBoardData.BLUE:
                            blockClone.collidableType = BreakoutData.EBoardData.BLUE;
                            tempMat.color = blockBlueColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockBlueHighlightColor;
                            break;
                        case (int)BreakoutData.EBoardData.GREEN:
                            blockClone.collidableType = BreakoutData.EBoardData.GREEN;
                            // Each colour shifts the highlight texture horizontally by its own
                            // offset. Red and blue keep the template's offset.
                            tempHighlightMat.SetTextureOffset("_MainTex", new Vector2(0.3f, 0f));
                            tempMat.color = blockGreenColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockGreenHighlightColor;
                            break;
                        case (int)BreakoutData.EBoardData.INDIGO:
                            blockClone.collidableType = BreakoutData.EBoardData.INDIGO;
                            tempHighlightMat.SetTextureOffset("_MainTex", new Vector2(0.8f, 0.0f));
                            tempMat.color = blockIndigoColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockIndigoHighlightColor;
                            break;
                        case (int)BreakoutData.EBoardData.ORANGE:
                            blockClone.collidableType = BreakoutData.EBoardData.ORANGE;
                            tempHighlightMat.SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
                            tempMat.color = blockOrangeColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockOrangeHighlightColor;
                            break;
                        case (int)BreakoutData.EBoardData.RED:
                            blockClone.collidableType = BreakoutData.EBoardData.RED;
                            tempMat.color = blockRedColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockRedHighlightColor;
                            break;
                        case (int)BreakoutData.EBoardData.VIOLET:
                            blockClone.collidableType = BreakoutData.EBoardData.VIOLET;
                            tempHighlightMat.SetTextureOffset("_MainTex", new Vector2(0.2f, 0.0f));
                            tempMat.color = blockVioletColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockVioletHighlightColor;
                            break;
                        case (int)BreakoutData.EBoardData.YELLOW:
                            blockClone.collidableType = BreakoutData.EBoardData.YELLOW;
                            tempHighlightMat.SetTextureOffset("_MainTex", new Vector2(0.65f, 0f));
                            tempMat.color = blockYellowColor;
                            tempHighlightMat.color = tempGemHighlightMat.color = blockYellowHighlightColor;
                            break;
                    }
                    // Only the colour branch assigns the highlight renderers. HITSx0 and HITSx2
                    // blocks keep whatever their prefabs carry.
                    blockClone.highlightRenderer.material = tempHighlightMat;
                    blockClone.gemHighlightRenderer.material = tempGemHighlightMat;
                }
            }

            blockClone.myRenderer.material = tempMat;
            // The block is scaled to fill one grid cell and then parented to the given root.
            blockClone.transform.localScale = new Vector2(columnWidth, rowHeight);
            blockClone.transform.parent = inParent;

            return blockClone;
        }

        /// <summary>
        /// Seats a new ball on top of the current paddle at y = paddle centre + half the paddle
        /// height + the prefab collider's radius + a 0.1 gap. Parenting it to the paddle makes it
        /// follow the paddle until StartBall detaches it. The new ball replaces the earlier
        /// _startingBall reference.
        /// </summary>
        public void NextLife()
        {
            var paddle = _game.inputHandler.paddle;
            var ballClone = Instantiate(ball, new Vector3(paddle.transform.position.x, paddle.transform.position.y + paddle.transform.localScale.y / 2 + ball.GetComponentInChildren<CircleCollider2D>().radius + .1f), ball.transform.localRotation);
            ballClone.transform.parent = paddle.transform;
            ballClone.Paddle = paddle;
            _startingBall = ballClone;
        }

        /// <summary>
        /// Blocks of type HITSx0 don't count, so the level counts as cleared once only those
        /// remain. It also returns true when no blocks exist at all.
        /// </summary>
        public bool BlocksGone()
        {
            var blocks = CurrentLevel.GetComponentsInChildren<BreakoutBlock>();
            foreach (var block in blocks)
                if (block.collidableType != BreakoutData.EBoardData.HITSx0)
                    return false;

            return true;
        }

        /// <summary>
        /// Needs NextLife to have run first. Re-parenting to the level root stops the ball
        /// following the paddle before it is launched straight up at the prefab's start speed.
        /// </summary>
        public void StartBall()
        {
            _startingBall.transform.parent = CurrentLevel.transform;
            _startingBall.InitBall(ball.ballStartSpeed, Vector2.up);
            // Layer -1 with time 0 restarts the Bounce state from its beginning.
            _game.inputHandler.paddle.paddleAnimator.Play("Bounce", -1, 0);
            BreakoutAudio.BallHitPaddle();
        }

        /// <summary>
        /// Picks a type by weighted roll. The weights are summed in the order extra, powerball,
        /// slow, spread, wide, with slow mapping to RESETBALLSPEED and spread to MULTIBALL.
        /// Example: weights 1,2,3,2,2 and a roll of 4 fail &lt;1 and &lt;3 but pass &lt;6, giving
        /// RESETBALLSPEED. If every weight is zero the roll is 0, no test passes, and the type is
        /// WIDEPADDLE.
        /// </summary>
        public void SpawnPowerup(Vector2 inPosition)
        {
            var chanceGot = UnityEngine.Random.Range(0, _game.currentLevelData.chanceOfExtra + _game.currentLevelData.chanceOfPowerball + _game.currentLevelData.chanceOfSlow + _game.currentLevelData.chanceOfSpread + _game.currentLevelData.chanceOfWide);
            var powerupClone = Instantiate(powerup, inPosition, powerup.transform.localRotation);
            var col = powerupClone.GetComponentInChildren<Collider2D>();
            // Balls pass through the falling powerup. Balls created later by SpawnMultiBall get
            // the same treatment there.
            var existingBalls = CurrentLevel.GetComponentsInChildren<BreakoutBall>();
            foreach (var eBall in existingBalls)
                Physics2D.IgnoreCollision(col, eBall.myCol);
            if (chanceGot < _game.currentLevelData.chanceOfExtra)
                powerupClone.PowerupType = BreakoutPowerup.EPowerupType.EXTRALIFE;
            else if (chanceGot < _game.currentLevelData.chanceOfExtra + _game.currentLevelData.chanceOfPowerball)
                powerupClone.PowerupType = BreakoutPowerup.EPowerupType.POWERBALL;
            else if (chanceGot < _game.currentLevelData.chanceOfExtra + _game.currentLevelData.chanceOfPowerball + _game.currentLevelData.chanceOfSlow)
                powerupClone.PowerupType = BreakoutPowerup.EPowerupType.RESETBALLSPEED;
            else if (chanceGot < _game.currentLevelData.chanceOfExtra + _game.currentLevelData.chanceOfPowerball + _game.currentLevelData.chanceOfSlow + _game.currentLevelData.chanceOfSpread)
                powerupClone.PowerupType = BreakoutPowerup.EPowerupType.MULTIBALL;
            else
                powerupClone.PowerupType = BreakoutPowerup.EPowerupType.WIDEPADDLE;
            BreakoutAudio.PowerupFall();
            switch (powerupClone.PowerupType)
            {
                case BreakoutPowerup.EPowerupType.MULTIBALL: powerupClone.myRenderer.material = powerupMultiBallMaterial; break;
                case BreakoutPowerup.EPowerupType.WIDEPADDLE: powerupClone.myRenderer.material = powerupWidePaddleMaterial; break;
                case BreakoutPowerup.EPowerupType.RESETBALLSPEED: powerupClone.myRenderer.material = powerupResetBallSpeedMaterial; break;
                case BreakoutPowerup.EPowerupType.EXTRALIFE: powerupClone.myRenderer.material = powerupExtraLifeMaterial; break;
                case BreakoutPowerup.EPowerupType.POWERBALL: powerupClone.myRenderer.material = powerupPowerBallMaterial; break;
            }
            // Parenting to the level root lets SpawnMultiBall find this powerup with
            // GetComponentInChildren.
            powerupClone.transform.parent = CurrentLevel.transform;
        }

        public void PowerBall()
        {
            var allBalls = CurrentLevel.GetComponentsInChildren<BreakoutBall>();
            foreach (var existingBall in allBalls)
                existingBall.PowerBall();
        }

        /// <summary>
        /// Each ball found gets two clones at its position. Then the original and the two clones
        /// are aimed at the minimum, middle and maximum bounce angle. allBalls is captured before
        /// cloning, so the new clones are not cloned again in the same call: 1 ball becomes 3, and
        /// 2 balls become 6.
        /// </summary>
        public void SpawnMultiBall()
        {
            var paddle = CurrentLevel.GetComponentInChildren<BreakoutPaddle>();
            var allBalls = CurrentLevel.GetComponentsInChildren<BreakoutBall>();
            var currentPowerup = CurrentLevel.GetComponentInChildren<BreakoutPowerup>();
            foreach (var ball in allBalls)
            {
                var ballClone = Instantiate(this.ball, ball.transform.position, this.ball.transform.localRotation);
                var ballClone2 = Instantiate(this.ball, ball.transform.position, this.ball.transform.localRotation);
                // Runs while the clones are still unparented, so the clones ignore each other and
                // every ball already under the level root.
                ignoreBalls(ballClone, ballClone2);
                // Only the first powerup found under the root is checked.
                if (currentPowerup)
                {
                    var col = currentPowerup.GetComponentInChildren<Collider2D>();
                    Physics2D.IgnoreCollision(col, ballClone.myCol);
                    Physics2D.IgnoreCollision(col, ballClone2.myCol);
                }
                ballClone.transform.parent = CurrentLevel.transform;
                ballClone.Paddle = paddle;
                ballClone2.transform.parent = CurrentLevel.transform;
                ballClone2.Paddle = paddle;
                // The original ball is re-aimed too, so all three leave at different angles.
                multiballVelocity(ball, ball, ball.minimumBounceAngle);
                multiballVelocity(ball, ballClone, ball.MidBounceAngle);
                multiballVelocity(ball, ballClone2, ball.maximumBounceAngle);
            }
        }

        /// <summary>
        /// Keeps each ball's direction but sets its speed back to ballStartSpeed. Example: velocity
        /// (6,8) with a start speed of 5 becomes (3,4).
        /// </summary>
        public void ResetBallSpeed()
        {
            var allBalls = CurrentLevel.GetComponentsInChildren<BreakoutBall>();
            foreach (var existingBall in allBalls)
            {
                existingBall.CurrentMoveSpeed = existingBall.ballStartSpeed;
                existingBall.ballRB.velocity = existingBall.ballRB.velocity.normalized * existingBall.CurrentMoveSpeed;
                existingBall.CurrentMoveDir = new Vector2(existingBall.ballRB.velocity.x, existingBall.ballRB.velocity.y);
            }
        }

        /// <summary>
        /// Gives the spawned ball the spawning ball's horizontal and vertical signs, tilted inAngle
        /// degrees from vertical. Example: velocity (3,4) and an angle of 30 rotate up clockwise by
        /// 30 degrees to (0.5, 0.866). An x of exactly zero is treated as leftward.
        /// </summary>
        private void multiballVelocity(BreakoutBall inSpawningBall, BreakoutBall inSpawnedBall, float inAngle)
        {
            if (inSpawningBall.ballRB.velocity.y > 0)
            {
                if (inSpawningBall.ballRB.velocity.x > 0)
                    inSpawnedBall.InitBall(inSpawningBall.CurrentMoveSpeed, Quaternion.Euler(0, 0, -inAngle) * Vector2.up);
                else
                    inSpawnedBall.InitBall(inSpawningBall.CurrentMoveSpeed, Quaternion.Euler(0, 0, inAngle) * Vector2.up);
            }
            else if (inSpawningBall.ballRB.velocity.x > 0)
                inSpawnedBall.InitBall(inSpawningBall.CurrentMoveSpeed, Quaternion.Euler(0, 0, inAngle) * -Vector2.up);
            else
                inSpawnedBall.InitBall(inSpawningBall.CurrentMoveSpeed, Quaternion.Euler(0, 0, -inAngle) * -Vector2.up);
        }

        /// <summary>
        /// Stops the two new balls colliding with each other and with every ball currently under
        /// the level root.
        /// </summary>
        private void ignoreBalls(BreakoutBall inB1, BreakoutBall inB2)
        {
            var allBalls = CurrentLevel.GetComponentsInChildren<BreakoutBall>();
            Physics2D.IgnoreCollision(inB1.myCol, inB2.myCol);
            foreach (var ball in allBalls)
            {
                Physics2D.IgnoreCollision(ball.myCol, inB1.myCol);
                Physics2D.IgnoreCollision(ball.myCol, inB2.myCol);
            }
        }

        /// <summary>
        /// Snaps a world position to the grid. Rows are scanned from RowStart downward, stopping
        /// before paddle.startPositionY + 2, for the first row whose centre lies within half a row
        /// of inPos.y. That row's columns are then scanned for one within half a column of inPos.x.
        /// Scanning top-down means a point exactly between two rows lands in the upper one. If no
        /// cell matches, nothing is spawned. Example: RowStart 29, rowHeight 20 and y 12 skip row
        /// 29 and match row 9.
        /// </summary>
        public void SpawnBlock(Vector2 inPos)
        {
            var row = RowStart;
            var paddleLevel = paddle.startPositionY + 2;
            while (row > paddleLevel)
            {
                if (row <= inPos.y + rowHeight / 2 && row >= inPos.y - rowHeight / 2)
                {
                    var column = _columnStart;
                    var columnsMax = _game.currentLevelData.rowsInfo[0].columnsInfo.Length * (int)columnWidth;
                    while (column < columnsMax)
                    {
                        if (column <= inPos.x + columnWidth / 2 && column >= inPos.x - columnWidth / 2)
                        {
                            // Integer Random.Range(2, 9) yields a block type value from 2 to 8.
                            var blockClone = makeBlock(new Vector2(column, row), Random.Range(2, 9), CurrentLevel.transform, block);
                            StartCoroutine(blockClone.Appear());
                            return;
                        }
                        column += columnWidth;
                    }
                }
                row -= rowHeight;
            }
        }

        /// <summary>
        /// Advance-then-use, so with a starting index of 1 the spawns go to point 0, then 1, then
        /// 0.
        /// </summary>
        public void SpawnEnemyBouncy()
        {
            if (++_enemySpawnBouncyNext >= _enemySpawnPointsTop.Length)
                _enemySpawnBouncyNext = 0;
            var enemyClone = Instantiate(enemyBouncy, _enemySpawnPointsTop[_enemySpawnBouncyNext], enemyBouncy.transform.localRotation);
            enemyClone.transform.parent = CurrentLevel.transform;
        }

        /// <summary>
        /// Uses its own counter, so block droppers alternate independently of the bouncy enemies.
        /// </summary>
        public void SpawnEnemyBlockDropper()
        {
            if (++_enemySpawnBouncyBlockDropperNext >= _enemySpawnPointsTop.Length)
                _enemySpawnBouncyBlockDropperNext = 0;
            var enemyClone = Instantiate(enemyBlockDropper, _enemySpawnPointsTop[_enemySpawnBouncyBlockDropperNext], enemyBlockDropper.transform.localRotation);
            enemyClone.transform.parent = CurrentLevel.transform;
        }

        /// <summary>
        /// Integer Random.Range(0, 4) picks one of the four side points with equal odds.
        /// </summary>
        public void SpawnEnemyFloaty()
        {
            var enemyClone = Instantiate(enemyFloaty, _enemySpawnPointsSides[Random.Range(0, 4)], enemyFloaty.transform.localRotation);
            enemyClone.transform.parent = CurrentLevel.transform;
        }
    }
}
