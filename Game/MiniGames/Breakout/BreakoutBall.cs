/*
 * Moves a Breakout ball by writing its Rigidbody2D velocity from CurrentMoveDir and
 * CurrentMoveSpeed, and works out each bounce itself from trigger contacts. OnTriggerEnter2D and
 * OnTriggerStay2D collect the touched transforms into _colObjs. Each FixedUpdate drops destroyed
 * entries, handles only the nearest one, and clears the list. handleCollisions chooses the new
 * direction from the other object's collidableType, speeds the ball up, plays sounds and effects,
 * and reports block, enemy and fall events to the shared BreakoutGameManager. Update pauses and
 * resumes the ball with the game state, runs down the power-ball timer, and turns paddle collision
 * off while the ball is below the paddle's top edge.
 */
using MiniGames.Breakout;
using System.Collections.Generic;
using UnityEngine;
using static MiniGames.Breakout.BreakoutData;

namespace MiniGames.Breakout
{
    public class BreakoutBall : BreakoutCollidableObject
    {
        public float ballStartSpeed = 10.0f;
        public float ballMaxSpeed = 50.0f;
        public float ballVSCeilingAddSpeed = 1.5f; // How much a ball gets faster after bouncing off the ceiling
        public float ballVSBlockAddSpeed = 0.3f; // How much a ball gets faster after bouncing off a block
        /// <summary>
        /// Bounce angles are in degrees, measured from vertical. Paddle hits map onto this range,
        /// and the stuck correction picks a random angle within it.
        /// </summary>
        public float minimumBounceAngle = 22.5f;
        public float maximumBounceAngle = 67.5f;

        /// <summary>
        /// Number of handled contacts allowed without a paddle, enemy or counted ordinary block hit
        /// before stuckChq forces a random new direction. _stuckHits holds the running count.
        /// </summary>
        public int stuckHits = 50;
        private int _stuckHits = 0;

        /// <summary>
        /// Set in Start to the middle of the bounce range. With the defaults, (67.5 - 22.5) / 2 +
        /// 22.5 = 45.
        /// </summary>
        public float MidBounceAngle { get; set; }


        public Rigidbody2D ballRB;
        public Collider2D myCol;
        public ParticleSystem powerBallFX;

        /// <summary>
        /// CurrentMoveDir need not be unit length, because InitBall stores the raw velocity in it.
        /// Every place that applies it to the rigidbody normalizes it first.
        /// </summary>
        public float CurrentMoveSpeed { get; set; }
        public Vector2 CurrentMoveDir { get; set; }

        public BreakoutPaddle Paddle { get; set; }
        /// <summary>
        /// Seconds of power ball left; any value above zero means the power ball is active.
        /// </summary>
        float _powerBallTime = 0;

        ParticleSystem _powerBallFX;
        /// <summary>
        /// Direction at the last handled contact, compared against CurrentMoveDir in
        /// handleCollisions. Several places set it to the reverse of the current direction so that
        /// the next contact is not skipped.
        /// </summary>
        Vector2 _lastHitDir;
        /// <summary>
        /// Position at the end of the previous FixedUpdate. It is the raycast origin used to find
        /// which face of a block or enemy was struck.
        /// </summary>
        Vector2 _lastPosition;
        /// <summary>
        /// True while the ball is above the paddle's top edge. While it is false, collision with
        /// the paddle's BoxCollider2D is ignored.
        /// </summary>
        bool _inPlay = true;
        /// <summary>
        /// Transforms of triggers touched since the last FixedUpdate, kept without duplicates.
        /// </summary>
        List<Transform> _colObjs = new List<Transform>();

        public override void Start()
        {
            base.Start();
            // The effect is created once and parented to the ball so it follows the ball.
            // PowerBall and Update only start and stop it.
            _powerBallFX = Instantiate(powerBallFX, transform.position, Quaternion.identity);
            _powerBallFX.transform.parent = transform;
            MidBounceAngle = ((maximumBounceAngle - minimumBounceAngle) / 2.0f) + minimumBounceAngle;
        }

        public void InitBall(float inSpeed, Vector2 inDirection)
        {
            // CurrentMoveDir takes the full velocity, so its length is inSpeed times the length of
            // inDirection. _lastHitDir is set to its reverse so the first contact passes the check
            // in handleCollisions.
            ballRB.velocity = inDirection * inSpeed;
            CurrentMoveSpeed = inSpeed;
            CurrentMoveDir = ballRB.velocity;
            _lastHitDir = -CurrentMoveDir;
        }

        public void PowerBall()
        {
            // Calling this again resets the timer to the manager's powerballTime rather than
            // adding to the time left.
            _powerBallFX.Play(true);
            _powerBallTime = _game.powerballTime;
            BreakoutAudio.PowerupFlame();
        }

        private void Update()
        {
            // Outside gameRunning the ball is frozen by zeroing its velocity. CurrentMoveDir and
            // CurrentMoveSpeed are kept, and the next check restores the motion once the game runs
            // again.
            if (_game.gameState != BreakoutGameManager.EgameState.gameRunning)
            {
                if (ballRB.velocity.sqrMagnitude > 0f) ballRB.velocity = CurrentMoveDir.normalized * 0f;
                return;
            }

            if (_game.gameState == BreakoutGameManager.EgameState.gameRunning)
            {
                if (ballRB.velocity.sqrMagnitude == 0f) ballRB.velocity = CurrentMoveDir.normalized * CurrentMoveSpeed;
            }

            // When the timer runs out, the flame effect and sound stop, the pickup-stop sound
            // plays, and _lastHitDir is reversed so the next contact is handled.
            if (_powerBallTime > 0)
            {
                _powerBallTime -= Time.deltaTime;
                if (_powerBallTime <= 0)
                {
                    _powerBallFX.Stop(true);
                    _lastHitDir = -CurrentMoveDir;
                    BreakoutAudio.PowerupFlameDestroy();
                    BreakoutAudio.PowerupStop();
                }
            }

            if (_inPlay)
            {
                // The paddle's top edge is its y position plus half its local y scale. Once the
                // ball's centre drops below it, contacts with the paddle's collider stop
                // registering, and the flame sound is stopped.
                if (transform.position.y < Paddle.transform.position.y + (Paddle.transform.localScale.y / 2f))
                {
                    _inPlay = false;
                    Physics2D.IgnoreCollision(myCol, Paddle.GetComponentInChildren<BoxCollider2D>());
                    BreakoutAudio.PowerupFlameDestroy();
                }
            }
            if (!_inPlay)
            {
                // Rising back above that edge turns paddle collision on again.
                if (transform.position.y > Paddle.transform.position.y + (Paddle.transform.localScale.y / 2f))
                {
                    _inPlay = true;
                    Physics2D.IgnoreCollision(myCol, Paddle.GetComponentInChildren<BoxCollider2D>(), false);
                }
            }
        }

        void FixedUpdate()
        {
            // Only one contact is resolved per physics step: either the single entry or the one
            // whose transform centre is closest to the ball. The list is then cleared, and
            // anything still overlapping is added again by OnTriggerStay2D.
            if (saftyChq() > 0)
            {
                if (_colObjs.Count == 1)
                {
                    handleCollisions(_colObjs[0]);
                }
                else
                {
                    Transform tran = _colObjs[0];
                    float distance = Vector2.Distance(transform.position, _colObjs[0].position), tmpDist;
                    for (int i = 1; i < _colObjs.Count; i++)
                    {
                        tmpDist = Vector2.Distance(transform.position, _colObjs[i].position);
                        if (tmpDist < distance)
                        {
                            distance = tmpDist;
                            tran = _colObjs[i];
                        }
                    }
                    handleCollisions(tran);
                }
                _colObjs.Clear();
            }

            _lastPosition = transform.position;
        }

        int saftyChq()
        {
            // Walks the list backwards so RemoveAt doesn't shift entries not yet visited. Unity's
            // null test also drops transforms whose objects have been destroyed, such as blocks
            // removed by an earlier hit.
            for (int i = _colObjs.Count - 1; i >= 0; i--)
            {
                if (!_colObjs[i])
                {
                    _colObjs.RemoveAt(i);
                }
            }
            return _colObjs.Count;
        }

        private void stuckChq()
        {
            // The count rises on every handled contact and is zeroed by paddle, enemy and ordinary
            // block hits, so long runs of wall or HITSx0 bounces reach the limit. The new
            // direction keeps the signs of the current velocity. For example, moving up and right
            // with ang 30 rotates up by -30 degrees, giving about (0.5, 0.87).
            if (++_stuckHits >= stuckHits)
            {
                _stuckHits = 0;
                float ang = Random.Range(minimumBounceAngle, maximumBounceAngle);
                if (ballRB.velocity.y > 0)
                {
                    if (ballRB.velocity.x > 0)
                    {
                        CurrentMoveDir = (Quaternion.Euler(0, 0, -ang) * Vector2.up);
                    }
                    else
                    {
                        CurrentMoveDir = (Quaternion.Euler(0, 0, ang) * Vector2.up);
                    }
                }
                else
                {
                    if (ballRB.velocity.x > 0)
                    {
                        CurrentMoveDir = (Quaternion.Euler(0, 0, ang) * -Vector2.up);
                    }
                    else
                    {
                        CurrentMoveDir = (Quaternion.Euler(0, 0, -ang) * -Vector2.up);
                    }
                }
                _lastHitDir = -CurrentMoveDir;
            }
        }

        private void ballSpeedUp(float inAmmount)
        {
            // Clamped so that repeated hits stop at ballMaxSpeed; for example, 49.8 plus 0.3 gives
            // 50.
            CurrentMoveSpeed = Mathf.Min(ballMaxSpeed, CurrentMoveSpeed + inAmmount);
        }


        void handleCollisions(Transform inTran)
        {
            // The counter advances before the type switch, so even a hit that resets it counts
            // first. Reaching the limit here may replace the direction, which the paddle branch
            // then overwrites.
            stuckChq();

            BreakoutCollidableObject colObject = inTran.GetComponent<BreakoutCollidableObject>();
            // Without a power ball, an unchanged direction flips _lastHitDir so the next test
            // passes. That test then fails only when CurrentMoveDir is the zero vector. With a
            // power ball, every contact is handled.
            if (!(_powerBallTime > 0) && _lastHitDir == CurrentMoveDir)
            {
                _lastHitDir = -CurrentMoveDir;
            }

            if (_powerBallTime > 0 || _lastHitDir != CurrentMoveDir)
            {
                _lastHitDir = CurrentMoveDir;
            
                if (colObject.collidableType == EBoardData.PADDLE)
                {
                    _stuckHits = 0;
                    BreakoutAudio.BallHitPaddle();
                    _game.playFX(_game.levelManager.paddleHitFX, transform.position);

                    // i is the horizontal offset from the paddle centre, and doubling |i| /
                    // CurrentWidth maps centre-to-edge onto 0..1, with Lerp clamping beyond that.
                    // With width 4 and i = -1, t = 0.5 and the angle is 45. A positive rotation of
                    // up then sends the ball up and to the left.
                    float i = transform.position.x - Paddle.transform.position.x;
                    float _angle = Mathf.Lerp(minimumBounceAngle, maximumBounceAngle, Mathf.Abs(i / Paddle.CurrentWidth) * 2);
                    CurrentMoveDir = (Quaternion.Euler(0, 0, i < 0 ? _angle : -_angle) * Vector2.up);

                    // Chooses the paddle animation by hit zone, in steps of CurrentWidth / 6. With
                    // width 6, |i| under 1 plays the centre bounce, under 2 the side bounce, and
                    // anything else the frame hit, each mirrored by the sign of i. The inner break
                    // leaves the loop after the first match.
                    for (int pL = 0; pL < 3; pL++)
                    {
                        if (pL == 2 || Mathf.Abs(i) < ((Paddle.CurrentWidth / 6) * (pL + 1)))
                        {
                            switch (pL)
                            {
                                case 0:
                                    Paddle.paddleAnimator.Play("Bounce", -1, 0f);
                                    break;
                                case 1:
                                    if (i < 0)
                                    {
                                        Paddle.paddleAnimator.Play("Bounce_Left", -1, 0f);
                                    }
                                    else
                                    {
                                        Paddle.paddleAnimator.Play("Bounce_Right", -1, 0f);
                                    }
                                    break;
                                case 2:
                                    if (i < 0)
                                    {
                                        Paddle.paddleAnimator.Play("Left_Frame_Hit", -1, 0f);
                                    }
                                    else
                                    {
                                        Paddle.paddleAnimator.Play("Right_Frame_Hit", -1, 0f);
                                    }
                                    break;
                            }
                            break;
                        }
                    }
                    
                }
                else
                {
                    // Casts 4 units from the previous position toward the struck object's centre,
                    // and the hit normal tells which face was struck. If the ray hits nothing, the
                    // normal is zero and the code falls to the branch that sends the ball upward.
                    RaycastHit2D info = Physics2D.Raycast(_lastPosition, inTran.position - transform.position, 4.0f);

                    switch (colObject.collidableType)
                    {
                        case EBoardData.RED:
                        case EBoardData.ORANGE:
                        case EBoardData.YELLOW:
                        case EBoardData.GREEN:
                        case EBoardData.BLUE:
                        case EBoardData.INDIGO:
                        case EBoardData.VIOLET:
                        case EBoardData.HITSx2:
                        case EBoardData.HITSx1:
                        case EBoardData.HITSx0:
                            {
                                // True means the block hit is applied. It becomes false when the
                                // ball was already moving away from the reported face, for example
                                // normal.x < 0 while CurrentMoveDir.x < 0. The direction is still
                                // forced away from the face, but no block hit or speed-up follows.
                                bool ignoreBlockHit = true;
                                // A power ball passes through coloured, HITSx2 and HITSx1 blocks
                                // without changing direction, but still bounces off HITSx0 blocks.
                                if (_powerBallTime <= 0 || colObject.collidableType == EBoardData.HITSx0)
                                {
                                    if (info.normal.x != 0)
                                    {
                                        // Straight vertical travel has no x sign to flip, so it is
                                        // tilted minimumBounceAngle away from the struck side
                                        // while keeping its vertical sense.
                                        if (CurrentMoveDir.x == 0) //Ball direct up
                                        {
                                            if (CurrentMoveDir.y > 0f)
                                            {
                                                CurrentMoveDir = (Quaternion.Euler(0, 0, info.normal.x < 0 ? minimumBounceAngle : -minimumBounceAngle) * Vector2.up).normalized;
                                            }
                                            else
                                            {
                                                CurrentMoveDir = (Quaternion.Euler(0, 0, info.normal.x < 0 ? minimumBounceAngle : -minimumBounceAngle) * -Vector2.up).normalized;
                                            }
                                        }
                                        else
                                        {
                                            if (info.normal.x < 0)
                                            {
                                                if (CurrentMoveDir.x < 0)
                                                {
                                                    ignoreBlockHit = false;
                                                }
                                                CurrentMoveDir = new Vector2(-Mathf.Abs(CurrentMoveDir.x), CurrentMoveDir.y);
                                            }
                                            else
                                            {
                                                if (CurrentMoveDir.x > 0)
                                                {
                                                    ignoreBlockHit = false;
                                                }
                                                CurrentMoveDir = new Vector2(Mathf.Abs(CurrentMoveDir.x), CurrentMoveDir.y);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (info.normal.y < 0)
                                        {
                                            if (CurrentMoveDir.y < 0)
                                            {
                                                ignoreBlockHit = false;
                                            }
                                            CurrentMoveDir = new Vector2(CurrentMoveDir.x, -Mathf.Abs(CurrentMoveDir.y));
                                        }
                                        else
                                        {
                                            if (CurrentMoveDir.y > 0)
                                            {
                                                ignoreBlockHit = false;
                                            }
                                            CurrentMoveDir = new Vector2(CurrentMoveDir.x, Mathf.Abs(CurrentMoveDir.y));
                                        }
                                    }

                                    // HITSx0 hits only show the hit effect and leave the stuck
                                    // counter running; other counted hits zero it.
                                    if (ignoreBlockHit)
                                    {
                                        if (colObject.collidableType == EBoardData.HITSx0)
                                        {
                                            _game.playFX(_game.levelManager.hitFX, transform.position);
                                        }
                                        else
                                        {
                                            _stuckHits = 0;
                                        }
                                    }
                                }
                                
                                if (ignoreBlockHit)
                                {
                                    ballSpeedUp(ballVSBlockAddSpeed);
                                    // The HitBlock coroutine runs on this ball, so Unity stops it
                                    // if the ball is destroyed first.
                                    StartCoroutine(_game.HitBlock(inTran.GetComponent<BreakoutBlock>(), inTran.position));
                                }

                                break;
                            }
                        case EBoardData.WALL_TOP:
                            {
                                // The ceiling adds ballVSCeilingAddSpeed and always sends the ball
                                // downward, whatever its vertical sign was.
                                ballSpeedUp(ballVSCeilingAddSpeed);
                                CurrentMoveDir = new Vector2(CurrentMoveDir.x, -Mathf.Abs(CurrentMoveDir.y));
                                BreakoutAudio.BallHitWall();
                                _game.playFX(_game.levelManager.hitFX, transform.position);
                                break;
                            }
                        case EBoardData.WALL_BOTTOM:
                            {
                                // Destroy takes effect after this frame, so the velocity
                                // assignment at the end of this method still runs.
                                _game.BallFell();
                                GameObject.Destroy(this.gameObject);
                                break;
                            }
                        case EBoardData.WALL_LEFT:
                            {
                                // Side walls force the x component away from the wall and use the
                                // block speed-up amount.
                                BreakoutAudio.BallHitWall();
                                ballSpeedUp(ballVSBlockAddSpeed);
                                CurrentMoveDir = new Vector2(Mathf.Abs(CurrentMoveDir.x), CurrentMoveDir.y);
                                _game.playFX(_game.levelManager.hitFX, transform.position);
                                break;
                            }
                        case EBoardData.WALL_RIGHT:
                            {
                                BreakoutAudio.BallHitWall();
                                ballSpeedUp(ballVSBlockAddSpeed);
                                CurrentMoveDir = new Vector2(-Mathf.Abs(CurrentMoveDir.x), CurrentMoveDir.y);
                                _game.playFX(_game.levelManager.hitFX, transform.position);
                                break;
                            }
                        case EBoardData.ENEMY_BOUNCY:
                        case EBoardData.ENEMY_BLOCKDROPPER:
                        case EBoardData.ENEMY_FLOATY:
                            {    
                                // Enemies always count as a hit. Without a power ball, the
                                // component along the ray normal is negated rather than forced to
                                // a sign.
                                _stuckHits = 0;
                                ballSpeedUp(ballVSBlockAddSpeed);
                                if (_powerBallTime <= 0)
                                {
                                    if (info.normal.x != 0)
                                    {
                                        CurrentMoveDir = new Vector2(-CurrentMoveDir.x, CurrentMoveDir.y);
                                    }
                                    else
                                    {
                                        CurrentMoveDir = new Vector2(CurrentMoveDir.x, -CurrentMoveDir.y);
                                    }
                                }

                                _game.enemyHit(inTran);
                                break;
                            }
                        default:
                            break;
                    }
                }
            }

            // Applied after every contact, including skipped ones, so any change to direction or
            // speed made above takes effect here.
            ballRB.velocity = CurrentMoveDir.normalized * CurrentMoveSpeed;
        }

        private void OnTriggerEnter2D(Collider2D inCollider)
        {
            colliderChq(inCollider);
        }

        private void colliderChq(Collider2D inCollider)
        {
            // Trigger callbacks arrive after the physics step, so whatever is gathered here is
            // resolved in the next FixedUpdate.
            if (!_colObjs.Contains(inCollider.transform))
            {
                _colObjs.Add(inCollider.transform);
            }
        }


        private void OnTriggerStay2D(Collider2D inCollider)
        {
            colliderChq(inCollider);
        }
    }
}
