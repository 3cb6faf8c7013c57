/*
 * Controls a boss that bursts out of the ground during the level's intro cut scene and then
 * attacks the player on a fixed timer until enough hits defeat it. SetupEnemy activates it and
 * starts a repeating attack cycle. Hit and Death set _state to Idle, and the cycle checks the
 * state between waits, so a hit cancels the pending attack. Each hit also shifts the eye texture,
 * and the out cut scene plays the death effects and hides the boss. OnGameRestart rewinds
 * animators, effects, health and the eye offset to the underground start.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace MiniGames.PhantomPhrenzy
{
    public class TowerBoss : Enemy, ILevelCutScenes
    {
        [System.Serializable]
        public class ShakeValues
        {
            public float duration;
            public float intensity;
            public AnimationCurve curve;
        }

        public enum TowerBossState
        {
            Underground,
            Intro,
            Idle,
            Attacking,
            Hit
        }

        /// <summary>
        /// Phase that WaitThenAttack checks to decide whether an attack still goes ahead.
        /// </summary>
        private TowerBossState _state;

        public int          bossHealth;

        public Transform    _startPos;
        public GameObject   screamFx;

        public Renderer     bossRenderer;
        public Renderer     bossEyeRenderer;

        public Animator     treeAnimator;
        public Animator     rocksAnimator;

        public GameObject   dustFx;
        public GameObject   leavesFx;
        public GameObject   rocksFx;
        public Animation    screamLeavesAnim;
        public GameObject   screamLeavesFx;
        public ParticleSystem dustTrailFx;
        public ParticleSystem headDustTrailFx;
        public GameObject   bonesFx;
        public GameObject   hitFx;

        public ShakeValues  groundBurstShake;
        public ShakeValues  roarShake;
        public ShakeValues  deathShake;
        public ShakeValues  explodeShake;

        public GameObject   deathLandDustFx;
        public GameObject   deathCrackAnim; // turn on, off
        public GameObject[] deathFx;

        private int         _currentHealth;

        private Transform   _savedTarget;

        public float     attackDistance = 1.5f;

        public override void OnGameRestart()
        {
            gameObject.SetActive(true);
            // Resets the boss, tree and rocks animators and the scream effects so the intro can
            // play again.
            _animator.SetTrigger("Reset");
            treeAnimator.SetTrigger("Reset");
            rocksAnimator.SetTrigger("Reset");
            screamLeavesAnim.Rewind();
            screamLeavesAnim.Stop();
            screamFx.SetActive(false);
            _state = TowerBossState.Underground;
            _currentHealth = bossHealth;
            bossRenderer.enabled = true;
            bossEyeRenderer.enabled = true;
            // Clears the offset that Hit adds to the eye texture.
            bossEyeRenderer.material.SetTextureOffset("_MainTex", Vector2.zero);

            ClearGestures();
            

        }

        #region MonoBehaviours
        protected override void Start()
        {
            base.Start();
            _state = TowerBossState.Underground;
            _currentHealth = bossHealth;
        }
      
        /// <summary>
        /// Overrides Update without calling the base, so no base per-frame logic runs and the
        /// coroutines drive everything.
        /// </summary>
        protected override void Update()
        {            
        }
        #endregion

        public override void SetupEnemy(Transform inTarget, GestureManager inGestureManager, Transform inGameCamera, System.Collections.Generic.List<GestureTypes> inPreSetGestures = null)
        {
            base.SetupEnemy(inTarget, inGestureManager, inGameCamera, inPreSetGestures);

            Activate();
            StartCoroutine(WaitThenAttack());
        }

        private IEnumerator WaitThenAttack()
        {
            PhrenzyAudio.SetDragonBossModeWaiting();

            // One cycle lasts 5.4 seconds: a 3.5 s wind-up, the stinger, 0.5 s, the scream
            // animation, 0.5 s, the scream effects, 0.9 s, then the hit. Each check of _state lets
            // a Hit or Death in between cancel the rest.
            _state = TowerBossState.Attacking;
            _animator.SetTrigger("Attack");

            yield return new WaitForSeconds(3.5f);

            if(_state == TowerBossState.Attacking)
            {
                PhrenzyAudio.PlayDragonAttackStinger();
            }

            yield return new WaitForSeconds(0.5f);

            if(_state == TowerBossState.Attacking)
            {
                PhrenzyAudio.SetDragonBossModeAttacking();

                _animator.SetTrigger("Attack_Scream");
                yield return new WaitForSeconds(0.5f);

                DoScreamFx();
                yield return new WaitForSeconds(0.9f);

                if (_state == TowerBossState.Attacking)
                {
                    PhrenzyGame game = MiniGameBase<PhrenzyGame, PhrenzyData>.instance;
                    game.player.HitByEnemy(this);
                    // The cycle restarts itself, so attacks repeat until the state leaves
                    // Attacking.
                    StartCoroutine(WaitThenAttack());
                }
            }
        }

        private void DoScreamFx()
        {
            if (screamFx)
            {
                PhrenzyGame game = MiniGameBase<PhrenzyGame, PhrenzyData>.instance;
                GameObject cameraObj = game.gameCam.gameObject;
                // The camera shakes only when a scream effect is assigned.
                ObjectShaker.Shake(cameraObj, roarShake.duration, roarShake.intensity, Vector3.zero, roarShake.curve);

                screamFx.SetActive(false);
                // Toggling off and on restarts each effect from its first frame.
                screamFx.SetActive(true);
                screamLeavesAnim.Play();
                screamLeavesFx.SetActive(false);
                screamLeavesFx.SetActive(true);
            }
        }

        private void StopScreamFx()
        {
            if (screamFx)
            {
                ParticleSystem screamParticles = screamFx.GetComponent<ParticleSystem>();
                if (screamParticles)
                {
                    // Stop(true) also stops child particle systems, while particles already
                    // emitted play out.
                    screamParticles.Stop(true);
                }

                screamLeavesAnim.Stop();
                ParticleSystem leafParticles = screamLeavesFx.GetComponent<ParticleSystem>();
                if(leafParticles)
                {
                    leafParticles.Stop(true);
                }
            }
        }

        public IEnumerator LevelInCutScene()
        {
            PhrenzyGame game = MiniGameBase<PhrenzyGame, PhrenzyData>.instance;
            PhrenzyPlayer player = game.player;
            GameObject cameraObj = game.gameCam.gameObject;
            // Runs for 8 seconds. The ground bursts with shake and effects, the player is startled
            // after 1 second, the dust trails stop at 5 seconds, and the boss becomes Idle at 8
            // seconds.
            ObjectShaker.Shake(cameraObj, groundBurstShake.duration, groundBurstShake.intensity, Vector3.zero, groundBurstShake.curve);

            _animator.SetTrigger("BossIntro");

            dustTrailFx.Play();
            headDustTrailFx.Play();

            treeAnimator.SetTrigger("Fall");
            rocksAnimator.SetTrigger("Burst");

            dustFx.SetActive(false);
            dustFx.SetActive(true);

            leavesFx.SetActive(false);
            leavesFx.SetActive(true);

            rocksFx.SetActive(false);
            rocksFx.SetActive(true);

            _state = TowerBossState.Intro;
            yield return new WaitForSeconds(1.0f);

            player.PlayBossStartle();

            yield return new WaitForSeconds(4.0f);

            dustTrailFx.Stop();
            headDustTrailFx.Stop();

            yield return new WaitForSeconds(3.0f);

            _state = TowerBossState.Idle;
        }

        public IEnumerator LevelOutCutScene()
        {
            PhrenzyGame game = MiniGameBase<PhrenzyGame, PhrenzyData>.instance;
            PhrenzyPlayer player = game.player;
            GameObject cameraObj = game.gameCam.gameObject;

            // Steps: a 2.66 s wait, then landing dust and shake. The crack effect starts 1 s later
            // and stops 1.25 s after that, when the explosion shake and death effects play and the
            // boss renderers hide. A 3 s hold follows.
            yield return new WaitForSeconds(2.66f);

            deathLandDustFx.SetActive(false);
            deathLandDustFx.SetActive(true);

            ObjectShaker.Shake(cameraObj, deathShake.duration, deathShake.intensity, Vector3.zero, deathShake.curve);

            yield return new WaitForSeconds(1.0f);

            deathCrackAnim.SetActive(false);
            deathCrackAnim.SetActive(true);

            yield return new WaitForSeconds(1.25f);

            deathCrackAnim.SetActive(false);
            ObjectShaker.Shake(cameraObj, explodeShake.duration, explodeShake.intensity, Vector3.zero, explodeShake.curve);

            foreach(GameObject Fx in deathFx)
            {
                Fx.SetActive(false);
                Fx.SetActive(true);
            }

            bossRenderer.enabled = false;
            bossEyeRenderer.enabled = false;

            player.PlayEndSuccess();

            yield return new WaitForSeconds(3.0f);
        }

        public override void OnEnemyDefeated()
        {
            // Scream effects stop on every defeat, before health is checked.
            StopScreamFx();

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
            _animator.SetTrigger("Hit");
            _state = TowerBossState.Idle;

            PhrenzyAudio.PlayDragonTakeDamage();
            PhrenzyAudio.PlayDragonCommandWave();

            Vector2 offset = Vector2.zero;            
            // The eye offset grows with damage: -0.15 for the first hit and a further -0.1 for
            // each later one. With bossHealth 4, the hits give -0.15, -0.25 and -0.35 before
            // Death.
            int hitCount = bossHealth - _currentHealth;
            if (hitCount > 0)
            {
                offset.y = -0.15f + (hitCount-1) * -0.1f;
            }
            // Renderer.material gives this renderer its own material instance, so the offset
            // changes only this eye.
            bossEyeRenderer.material.SetTextureOffset("_MainTex", offset);

            if (hitFx)
            {
                hitFx.SetActive(false);
                hitFx.SetActive(true);
            }
        }

        private void Death()
        {
            PhrenzyAudio.PlayphntmDragonDeath();

            _animator.SetTrigger("Death");
            // Idle ends the attack cycle. The boss stays visible here, and its renderers are
            // hidden in LevelOutCutScene.
            _state = TowerBossState.Idle;

            ClearGestures();
        }
    }
}
