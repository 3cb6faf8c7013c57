/*
 * Drives a Breakout enemy through its whole life. Start plays an entry sound for its type, turns
 * off collisions with the other enemies in the level and sets the starting velocity. Update zeroes
 * or restores that velocity as the game state changes, then runs the movement or idle-animation
 * logic for its type. OnCollisionEnter2D reflects the direction off walls and blocks and reports a
 * bottom-wall hit to the game. _currentMoveDir holds the intended velocity, and each of these
 * methods writes it back to the rigidbody after changing it. Bouncy and block-dropper enemies fall
 * until they pass the level middle or touch something, then switch to a diagonal upward course.
 */
using System.Collections;
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutEnemy : BreakoutCollidableObject
    {
        #region Public Vars

        public ParticleSystem disappearFX;
        public Collider2D myCol;
        public Rigidbody2D enemyRB;
        public Animator enemyAnimator;

        public float moveSpeed = 10.0f;
        public float minAnimRNDTime = 3.0f;
        public float maxAnimRNDTime = 6.0f;

        #endregion

        #region Private Vars

        /// <summary>
        /// Stays true until stopInitialDirection runs; while it is set, bouncy and block-dropper
        /// enemies keep their downward spawn course.
        /// </summary>
        private bool _intialSpawnDirection = true;

        private float _minFloatTime = 1.0f;
        private float _maxFloatTime = 3.0f;

        private float _animRNDtime;
        private float _initialSpawnDir;
        private Vector2 _currentMoveDir;

        private float _floatTime;
        /// <summary>
        /// Set by the first collision callback and cleared at the end of Update, so only one
        /// collision per frame changes direction.
        /// </summary>
        private bool _oncePerFrame = false;

        #endregion

        #region Start / Update logic

        public override void Start()
        {
            base.Start();

            switch(collidableType)
            {
                case BreakoutData.EBoardData.ENEMY_BLOCKDROPPER:
                    BreakoutAudio.EnterSquid();
                break;

                case BreakoutData.EBoardData.ENEMY_BOUNCY:
                    BreakoutAudio.EnterProto();
                break;

                case BreakoutData.EBoardData.ENEMY_FLOATY:
                    BreakoutAudio.EnterBat();
                break;
            }

            //get enemies in level and ignore them with myCol
            BreakoutEnemy[] enemyComponents = _game.levelManager.CurrentLevel.GetComponentsInChildren<BreakoutEnemy>();
            foreach(BreakoutEnemy eachEnemy in enemyComponents)
            {
                // Enemies in the current level pass through one another.
                Physics2D.IgnoreCollision(eachEnemy.myCol, myCol);
            }

            //physics logic for flutter enemies.
            if(collidableType == BreakoutData.EBoardData.ENEMY_FLOATY)
            {
                _floatTime = Random.Range(_minFloatTime, _maxFloatTime);
                // Side walls stay ignored until enableWallCollision restores them after
                // _maxFloatTime (3 s by default); blocks stay ignored for floaters.
                Physics2D.IgnoreCollision(myCol, _game.levelManager.levelLeft);
                Physics2D.IgnoreCollision(myCol, _game.levelManager.levelRight);

                BreakoutBlock[] blockComponents = _game.levelManager.CurrentLevel.GetComponentsInChildren<BreakoutBlock>();
                foreach(BreakoutBlock eachBlock in blockComponents)
                {
                    Physics2D.IgnoreCollision(eachBlock.myCol, myCol);
                }

                StartCoroutine(enableWallCollision());

                // Left-half spawns head up-right; right-half spawns rotate -right by -45°, giving
                // (-0.707, 0.707) * 10 ≈ (-7.07, 7.07), up-left.
                if(transform.position.x < 0.0f)
                {
                    _currentMoveDir = (Quaternion.Euler(0.0f, 0.0f, 45.0f) * Vector2.right) * moveSpeed;
                    enemyAnimator.Play("Left_Right", -1, 0.0f);
                }
                else
                {
                    _currentMoveDir = (Quaternion.Euler(0.0f, 0.0f, -45.0f) * -Vector2.right) * moveSpeed;
                    enemyAnimator.Play("Right_Left", -1, 0.0f);
                }

            }
            else
            {
                // The top wall is ignored until stopInitialDirection turns it back on.
                Physics2D.IgnoreCollision(myCol, _game.levelManager.levelTop);
                
                // Heads downward, tilted up to 5° either way; the sign of this tilt later picks
                // the diagonal in stopInitialDirection.
                _initialSpawnDir = Random.Range(-5.0f, 5.0f);
                _currentMoveDir = (Quaternion.Euler(0.0f, 0.0f, _initialSpawnDir) * -Vector2.up) * moveSpeed;

                if(collidableType == BreakoutData.EBoardData.ENEMY_BOUNCY)
                {
                    enemyAnimator.Play("Idle_1Arm_Look", -1, 0.0f);
                    _animRNDtime = Random.Range(minAnimRNDTime, maxAnimRNDTime);
                }
            }

            enemyRB.velocity = _currentMoveDir;
        }

        /// <summary>
        /// Runs once per floater, started from Start; it waits the maximum float time before making
        /// the side walls solid again.
        /// </summary>
        IEnumerator enableWallCollision()
        {
            yield return new WaitForSeconds(_maxFloatTime);
            Physics2D.IgnoreCollision(myCol, _game.levelManager.levelLeft, false);
            Physics2D.IgnoreCollision(myCol, _game.levelManager.levelRight, false);
        }

        private void Update()
        {
            if (_game.gameState != BreakoutGameManager.EgameState.gameRunning)
            {
                //Stop enemy while the game is not running
                if (enemyRB.velocity.sqrMagnitude > 0.0f)
                {
                    // This yields a zero vector while _currentMoveDir is kept, so the running
                    // branch can restore the same motion.
                    enemyRB.velocity = _currentMoveDir.normalized * 0.0f;
                }

                return;
            }
            else if (_game.gameState == BreakoutGameManager.EgameState.gameRunning)
            {
                // Restores the stored velocity after a pause, or whenever the rigidbody has come
                // to rest.
                if (enemyRB.velocity.sqrMagnitude == 0.0f)
                {
                    enemyRB.velocity = _currentMoveDir;
                }
            }

            if (_intialSpawnDirection)
            {
                if (collidableType == BreakoutData.EBoardData.ENEMY_BOUNCY || collidableType == BreakoutData.EBoardData.ENEMY_BLOCKDROPPER)
                {
                    if (transform.position.y < _game.levelManager.LevelMiddle)
                    {
                        stopInitialDirection();
                    }
                }
            }

            //Flutter logic
            if(collidableType == BreakoutData.EBoardData.ENEMY_FLOATY)
            {
                _floatTime -= Time.deltaTime;
                // Flips the vertical direction when the timer runs out, or when the floater is
                // moving down at or below the level middle, so it stays in the upper half; each
                // flip draws a new timer.
                if(_floatTime <= 0.0f || (transform.position.y <= _game.levelManager.LevelMiddle && _currentMoveDir.y < 0.0f))
                {
                    _floatTime = Random.Range(_minFloatTime, _maxFloatTime);
                    _currentMoveDir = new Vector2(_currentMoveDir.x, -_currentMoveDir.y);
                }
                
                enemyRB.velocity = _currentMoveDir;
            }
            else if(collidableType == BreakoutData.EBoardData.ENEMY_BOUNCY)
            {
                // Blink/Look Logic
                _animRNDtime -= Time.deltaTime;
                if(_animRNDtime <= 0.0f)
                {
                    _animRNDtime = Random.Range(minAnimRNDTime, maxAnimRNDTime);

                    // The integer overload excludes the maximum, so this gives 0 or 1 with even
                    // odds.
                    if(Random.Range(0, 2) == 0)
                        enemyAnimator.CrossFade("Idle_1Arm_Blink", 0.5f, -1);
                    else
                        enemyAnimator.CrossFade("Idle_1Arm_Look", 0.5f, -1);
                }
               
            }

            _oncePerFrame = false;
        }

        private void stopInitialDirection()
        {
            // A positive or zero tilt rotates up by -45°, giving (0.707, 0.707) * 10, up-right; a
            // negative tilt gives up-left.
            enemyRB.velocity = _currentMoveDir = (Quaternion.Euler(0.0f, 0.0f, _initialSpawnDir < 0.0f ? 45.0f : -45.0f) * Vector2.up) * moveSpeed;
            _intialSpawnDirection = false;
            // Undoes the top-wall ignore set in Start, so the enemy now bounces off the top wall.
            Physics2D.IgnoreCollision(GetComponent<BoxCollider2D>(), _game.levelManager.levelTop, false);
        }

        void OnCollisionEnter2D(Collision2D inCollision)
        {
            if(_oncePerFrame == true) 
                return;

            _oncePerFrame = true;
            BreakoutAudio.PhantomCollision();

            // During the initial descent, any first contact only turns the enemy onto its
            // diagonal; the bottom-wall check and reflection are skipped.
            if (_intialSpawnDirection && (collidableType == BreakoutData.EBoardData.ENEMY_BOUNCY || collidableType == BreakoutData.EBoardData.ENEMY_BLOCKDROPPER))
            {
                stopInitialDirection();
            }
            else
            {
                BreakoutCollidableObject collObj = inCollision.gameObject.GetComponent<BreakoutCollidableObject>();

                if(collObj.collidableType == BreakoutData.EBoardData.WALL_BOTTOM)
                {
                    _game.enemyFell(gameObject);
                }
                else if(collObj.collidableType != BreakoutData.EBoardData.PADDLE && collObj.collidableType != BreakoutData.EBoardData.BALL)
                {
                    // A contact normal with any x component counts as a side hit and reflects x;
                    // otherwise y reflects and the float timer restarts.
                    if(inCollision.contacts[0].normal.x != 0)
                    {
                        _currentMoveDir = new Vector2(-_currentMoveDir.x, _currentMoveDir.y);

                        if(collidableType == BreakoutData.EBoardData.ENEMY_FLOATY)
                        {
                            if(_currentMoveDir.x < 0.0f)
                                enemyAnimator.CrossFade("Right_Left", 0.5f, -1);
                            else 
                                enemyAnimator.CrossFade("Left_Right", 0.5f, -1);
                        }
                    }
                    else
                    {
                        _currentMoveDir = new Vector2(_currentMoveDir.x, -_currentMoveDir.y);
                        _floatTime = Random.Range(_minFloatTime, _maxFloatTime);
                    }

                    enemyRB.velocity = _currentMoveDir;
                }
            }
        }

        #endregion
    }
}
