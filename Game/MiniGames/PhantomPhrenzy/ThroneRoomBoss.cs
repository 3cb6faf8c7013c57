/*
 * Drives a boss through a state machine. It leaves the throne, or once damaged advances from
 * behind it, toward a randomly chosen side, chases the target, attacks, backs off to its start
 * point and attacks again until struck. Coroutines set _state and retarget the boss, while Update
 * moves and turns it according to that state. Each defeat removes one health: while some remains
 * the boss retreats behind the throne and peeks until SetupEnemy is called again, and at zero the
 * crown is flung off with physics and the boss is hidden. OnGameRestart restores the throne
 * position, health and crown saved in Start.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace MiniGames.PhantomPhrenzy
{
    public class ThroneRoomBoss : Enemy
    {
        public enum ThroneBossState
        {
            ThroneIdle,
            ThroneJump,
            Attacking,
            AttackReset,
            Hit,
            Retreating,
            PeekIdle,
            Advancing,
            Activating
        }

        [System.Serializable]
        public class PointSet
        {
            public Transform retreatPos;
            public Transform attackStartPos;
        }

        [Header("Throne Room Boss")]
        public GameObject   crownObj;
        public Transform    thronePos;
        public Transform    behindThronePos;

        public PointSet     rightPoints;
        public PointSet     leftPoints;

        public int          bossHealth;

        /// <summary>
        /// Current phase. Update branches on it and the coroutines change it.
        /// </summary>
        private ThroneBossState _state;

        /// <summary>
        /// True for the whole attack swing, so Update does not start a second AttackThenReset while
        /// one is running.
        /// </summary>
        private bool _inAttackMotion;

        private int _currentHealth;
        /// <summary>
        /// Chase target held while the boss walks back to its start point, and restored when it
        /// attacks again.
        /// </summary>
        private Transform _savedTarget;
        private float _savedMaxSpeed;

        private PointSet _currentSide;

        private Transform _savedCrownParent;
        private Vector3 _savedCrownLocalPos;
        private Quaternion _savedCrownLocalDir;

        private Rigidbody _crownRB;

        public float     attackDistance = 1.0f;
        public float     attackResetSpeed = 4.0f;
        public float     retreatSpeed = 5.0f;

        public override void OnGameRestart()
        {
            // Stops any pending approach, attack or retreat sequence so none of them can change
            // state after the reset.
            StopAllCoroutines();
            _inAttackMotion = false;

            gameObject.SetActive(true);
            _state = ThroneBossState.ThroneIdle;
            _animator.SetTrigger("Restart");
            _currentHealth = bossHealth;
            // Puts the crown back under its saved parent with physics off, undoing Death.
            _crownRB.isKinematic = true;
            crownObj.transform.parent = _savedCrownParent;
            crownObj.transform.localPosition = _savedCrownLocalPos;
            crownObj.transform.localRotation = _savedCrownLocalDir;

            transform.position = thronePos.position;

            ClearGestures();
        }

        #region MonoBehaviours
        protected override void Start()
        {
            base.Start();
            _state = ThroneBossState.ThroneIdle;
            _savedMaxSpeed = maxSpeed;
            _currentHealth = bossHealth;

            // The crown's parent and local pose are stored so a restart can reattach it after
            // Death has detached it.
            _crownRB = crownObj.GetComponent<Rigidbody>();
            _savedCrownParent = crownObj.transform.parent;
            _savedCrownLocalPos = crownObj.transform.localPosition;
            _savedCrownLocalDir = crownObj.transform.localRotation;
        }

        float peekTimer;
        protected override void Update()
        {
            // Default facing for states without a target, such as ThroneIdle, Retreating and
            // PeekIdle.
            Vector3 lookDir = Vector3.back; // look towards player for attack state
            if(_state == ThroneBossState.Attacking)
            {
                if(!_inAttackMotion)
                {
                    MoveTowardsTarget();

                    if(Vector3.Distance(transform.position, Target.position) <= attackDistance)
                    {
                        // StartCoroutine runs AttackThenReset up to its first yield, which has
                        // already set _inAttackMotion, so this fires once per swing.
                        StartCoroutine(AttackThenReset());
                    }
                }

                lookDir = Target.position - transform.position;
                lookDir.y = 0;
            }
            else if(_state == ThroneBossState.AttackReset)
            {
                MoveTowardsTarget();

                if(Vector3.Distance(transform.position, Target.position) < 0.1f)
                {
                    // ActivateThenAttack switches the state to Activating immediately, so this
                    // branch does not start it again next frame.
                    StartCoroutine(ActivateThenAttack());
                }

                // While backing off, the boss keeps facing the player it left, not the start point
                // it is walking to.
                lookDir = _savedTarget.position - transform.position;
                lookDir.y = 0;
            }
            else if(_state == ThroneBossState.Activating)
            {
                lookDir = _savedTarget.position - transform.position;
                lookDir.y = 0;
            }
            else if (_state == ThroneBossState.Hit || _state == ThroneBossState.Advancing || _state == ThroneBossState.ThroneJump)
            {
                lookDir = Target.position - transform.position;
                lookDir.y = 0;
            }
            else if (_state == ThroneBossState.PeekIdle)
            {
                peekTimer -= Time.deltaTime;

                // The first peek comes 2-5 seconds after HitThenRetreat and later ones every 5-8
                // seconds. The integer Random.Range picks peek type 0, 1 or 2.
                if(peekTimer <= 0)
                {
                    PhrenzyAudio.PlayPhntmKingPeek();
                    _animator.SetTrigger("Peek Out");
                    _animator.SetFloat("Peek Out Type", Random.Range(0, 3));
                    peekTimer = Random.Range(5.0f, 8.0f);
                }
            }

            // Turns at most 90 degrees per second toward lookDir. A magnitude change of 0 keeps
            // the forward vector's length.
            transform.forward = Vector3.RotateTowards(transform.forward, lookDir, 90.0f * Time.deltaTime * Mathf.Deg2Rad, 0.0f);
        }
        #endregion

        public override void SetupEnemy(Transform inTarget, GestureManager inGestureManager, Transform inGameCamera, System.Collections.Generic.List<GestureTypes> inPreSetGestures = null)
        {
            base.SetupEnemy(inTarget, inGestureManager, inGameCamera, inPreSetGestures);

            maxSpeed = _savedMaxSpeed;

            // Each approach picks the left or right point set with equal chance, and the later
            // retreat uses the same side.
            _currentSide = Random.value >= 0.5f ? rightPoints : leftPoints;

            // Full health means this is the first approach, so it starts from the throne.
            if (_currentHealth == bossHealth)
                StartCoroutine(JumpOffThroneThenAttack());
            else
                StartCoroutine(AdvanceThenAttack());
        }

        public override void OnEnemyDefeated()
        {
            // With bossHealth 3, the first two defeats call Hit and the third calls Death.
            --_currentHealth;

            if(_currentHealth <= 0)
            {
                Death();
            }
            else
            {
                Hit();
            }
        }

        private void Hit()
        {
            StartCoroutine(HitThenRetreat());
        }

        private void Death()
        {
            // Moving the crown under the boss's parent keeps it in the scene after the boss is
            // deactivated. It is pushed from a point 0.25 below it, 0.75 toward -z and randomly to
            // one side. Without a rigidbody, the explosion effect appears at the boss's position
            // instead.
            crownObj.transform.parent = transform.parent;
            Vector3 crownPos = transform.position;
            if (_crownRB)
            {
                _crownRB.isKinematic = false;
                crownPos = crownObj.transform.position;
                crownPos.y -= 0.25f;
                crownPos.x += Random.Range(-0.25f, 0.25f);
                crownPos.z -= 0.75f;
                _crownRB.AddExplosionForce(230.0f, crownPos, 5.0f);
            }

            PhrenzyAudio.PlayPhntmKingDeath();

            GameObject explosionFX = Instantiate(explosionFxPrefab);
            explosionFX.transform.parent = transform.parent;
            explosionFX.transform.position = crownPos;

            ClearGestures();
            gameObject.SetActive(false);
        }

        private IEnumerator JumpOffThroneThenAttack()
        {
            _animator.SetTrigger("Activate");
            yield return new WaitForSeconds(0.3f);

            PhrenzyAudio.PlayPhntmKingJumpOffThrone(true);
            _state = ThroneBossState.ThroneJump;
            // The boss reaches the side's start point after 0.5 seconds, then waits until 0.8
            // seconds have passed before it starts chasing.
            this.transform.DOMove(_currentSide.attackStartPos.position, 0.5f);

            yield return new WaitForSeconds(0.8f);

            PhrenzyAudio.PlayPhntmKingApproach();
            Activate();
            _state = ThroneBossState.Attacking;
        }

        private IEnumerator AdvanceThenAttack()
        {
            _animator.SetTrigger("Activate");
            _state = ThroneBossState.Advancing;

            PhrenzyAudio.PlayPhntmKingJumpOffThrone(false);                    

            yield return new WaitForSeconds(0.26f);

            this.transform.DOMove(_currentSide.attackStartPos.position, 0.7f).SetEase(Ease.OutSine);

            yield return new WaitForSeconds(0.8f);

            _animator.SetTrigger("Activate");

            yield return new WaitForSeconds(0.5f);

            PhrenzyAudio.PlayPhntmKingApproach();
            Activate();
            _state = ThroneBossState.Attacking;
        }

        private IEnumerator ActivateThenAttack()
        {
            _state = ThroneBossState.Activating;
            _animator.SetTrigger("Activate");

            yield return new WaitForSeconds(0.5f);

            PhrenzyAudio.PlayPhntmKingApproach();
            _state = ThroneBossState.Attacking;
            maxSpeed = _savedMaxSpeed;
            // Restores the chase speed and target that AttackReset swapped out.
            Target = _savedTarget;
        }

        private IEnumerator HitThenRetreat()
        {
            _state = ThroneBossState.Hit;
            _inAttackMotion = false;
            _animator.SetTrigger("Hit");

            if (_savedTarget != null)
            {
                _target = _savedTarget; // resume tracking player even if we were in the attack reset state
            }

            PhrenzyAudio.PlayPhntmKingRetreat();                

            yield return new WaitForSeconds(0.6f);

            _state = ThroneBossState.Retreating;
            // The retreat curves from the current position through the side's retreat point to
            // behind the throne. The state becomes PeekIdle 0.1 seconds before the 1.5-second path
            // ends.
            Vector3[] waypoints = new Vector3[3];
            waypoints[0] = transform.position;
            waypoints[1] = _currentSide.retreatPos.position;
            waypoints[2] = behindThronePos.position;

            transform.DOPath(waypoints, 1.5f, PathType.CatmullRom, PathMode.Full3D);

            yield return new WaitForSeconds(1.4f);

            _animator.SetTrigger("Peek Idle");
            peekTimer = Random.Range(2.0f, 5.0f);
            _state = ThroneBossState.PeekIdle;
        }

        private IEnumerator AttackThenReset()
        {
            _inAttackMotion = true;
            _animator.SetTrigger("Attack");

            PhrenzyAudio.PlayPhntmKingAttack();

            yield return new WaitForSeconds(0.73f);

            // If a hit moved the boss out of Attacking during the swing, the player takes no
            // damage and no reset happens.
            if(_state == ThroneBossState.Attacking)
            {
                PhrenzyPlayer player = _target.GetComponentInParent<PhrenzyPlayer>();
                if(player)
                {
                    player.HitByEnemy(this);
                }

                AttackReset();
            }

            _inAttackMotion = false;
        }

        private void AttackReset()
        {
            PhrenzyAudio.PlayPhntmKingAttackReset();

            _state = ThroneBossState.AttackReset;
            // The boss walks back to the side's start point at the reset speed. Update's
            // AttackReset branch starts the next attack once it is within 0.1 units.
            maxSpeed = attackResetSpeed;

            _savedTarget = Target;
            Target = _currentSide.attackStartPos;
        }
    }
}
