/*
 * Steers a phantom toward the candy on each physics step while the game runs. It flees or
 * sidesteps the torch and sidesteps active light shafts that lie between it and the candy. Each
 * step first assumes a straight run to the candy, then the torch check and the light loop may
 * replace the direction and speed factor. Entering an active light captures and destroys the
 * phantom. Reaching the candy starts the level-over sequence as a loss. Speed and candy position
 * are read once in Start.
 */
using UnityEngine;

namespace MiniGames.PhantomVortexGame
{
    public class PhantomMover : MonoBehaviour
    {
        private enum EState
        {
            moveToCandy,
            fleeTorch,
            avoidShafts,
            dead
        }


        public Animator phantomAnim;

        private PVGameManager    _game = null;
        private float       _speed = 0f;
        private float       _speedAdjust = 0f;
        private float       _distanceToLight = 0f;
        private float       _distanceToTorch = 0f;
        private Vector3     _moveDirection = Vector3.zero;
        private Vector3     _candyDirection = Vector3.zero;
        private Vector3     _torchDirection = Vector3.zero;
        private Vector3     _lightDirection = Vector3.zero;
        private Vector3     _candyPosition = Vector3.zero;
        private Vector3     _torchPosition = Vector3.zero;
        private EState      _state = EState.moveToCandy;
        private bool        _wasTouching;

        public float        torchPushRange = 1.5f;
        public float        torchAvoidRange = 1.875f;
        public float        torchPushForce = 4.0f;
        public float        lightCaptureRange = 0.75f;
        public float        lightAvoidRange = 2.15f;
        public float        avoidSpeedDamp = .5f;
        public float        candyRange = 0.5f;

        public CoreAudioSource phntmGrowlSound;
        public CoreAudioSource phntmIdleLPSound;
        public CoreAudioSource eatsCandySound;

        void Start()
        {
            _game = MiniGameBase<PVGameManager, PhantomVortexGameData>.instance;

            _speed = _game.currentPhantomSpeed;

            _candyPosition = _game.candyPosition;
        }

        /// <summary>
        /// Returns -1 when the cross product's Y is negative and 1 otherwise, including for
        /// parallel directions; callers use it to choose which perpendicular to sidestep along.
        /// </summary>
        private float getAngleSign(Vector3 inForwardDir, Vector3 inTargetDir)
        {
            Vector3 crossDir = Vector3.Cross(inForwardDir, inTargetDir);
            
            return (crossDir.y < 0.0f ? -1 : 1);
        }

        void FixedUpdate()
        {
            //if I have been killed... move on!
            if (_game.gameState != PVGameManager.EgameState.gameRunning || _state == EState.dead)
            {
                return;
            }

            // The growl and the idle loop restart together whenever the idle loop is not playing.
            if (phntmIdleLPSound != null && phntmIdleLPSound.IsPlaying == false)
            {
                PlaySound(phntmGrowlSound);

                PlaySound(phntmIdleLPSound);
            }

            _speedAdjust = 1.0f;

            // Each step resets to the candy run, and the torch and light checks below may override
            // it.
            _state = EState.moveToCandy;

            _torchPosition = _game.gameTorch.transform.position;
            _distanceToTorch = Vector3.Distance(this.transform.position, _torchPosition);
            if (_distanceToTorch < torchAvoidRange)
            {
                // _wasTouching makes the collision sound and the torch loop start only on entering
                // torch range, and makes the loop stop only on leaving it.
                if (!_wasTouching)
                {
                    PhantomVortexAudio.PlayTorchCollision();
                    PhantomVortexAudio.PlayTorchActiveLP();
                }

                _state = EState.fleeTorch;

                // The push grows as the torch gets closer: with force 4 and push range 1.5, a
                // distance of 0.75 gives 2.5, and at 1.5 or beyond Lerp clamps the factor to 1.
                _speedAdjust = Mathf.Lerp(torchPushForce, 1.0f, _distanceToTorch / torchPushRange);

                _moveDirection = this.transform.position - _torchPosition;

                // Between push range and avoid range the phantom sidesteps rather than flees, but
                // only when the torch is nearer the candy than the phantom.
                if (_distanceToTorch > torchPushRange)
                {
                    if (Vector3.Distance(this.transform.position, _candyPosition) > Vector3.Distance(_torchPosition, _candyPosition))
                    {
                        _candyDirection = _candyPosition - this.transform.position;
                        _torchDirection = _torchPosition - this.transform.position;


                        // Speed drops when the obstacle lies in the direction of the candy: with a
                        // damp of 0.5, 0° gives 0.5, 45° gives 0.75 and 90° or more gives 1.
                        _speedAdjust = Mathf.Lerp(avoidSpeedDamp, 1.0f, Vector3.Angle(_candyDirection, _torchDirection) / 90.0f);


                        if (getAngleSign(_candyDirection, _torchDirection) > 0)
                        {
                            // Both branches turn the away-from-obstacle vector 90° in the XZ
                            // plane, in opposite senses.
                            _moveDirection = new Vector3(_moveDirection.z, 0, -_moveDirection.x);
                        }
                        else
                        {
                            _moveDirection = new Vector3(-_moveDirection.z, 0, _moveDirection.x);
                        }
                    }

                }

                _wasTouching = true;
            }
            else
            {
                if (_wasTouching)
                {
                    PhantomVortexAudio.StopTorchActiveLP();
                }

                _wasTouching = false;
            }

            for (int i = 0; i < _game.lights.Count; i++)
            {
                // Only lights in the on state count, entries that are missing are skipped, and
                // distances use each light's parent position.
                if (_game.lights[i] && _game.lights[i].state == PhantomKiller.EState.on)
                {
                    _distanceToLight = Vector3.Distance(_game.lights[i].transform.parent.position, this.transform.position);
                    if (_distanceToLight < lightCaptureRange)
                    {
                        // Capture turns the light off, which plays its off sound through the
                        // setter, and snaps the phantom to the shaft at ground height. The light
                        // is destroyed after 2 seconds and the phantom after 0.6.
                        _state = EState.dead;
                        _game.lights[i].state = PhantomKiller.EState.off;
                        _game.lights[i].animator.SetTrigger("Exit");
                        phantomAnim.SetTrigger("Trapped");
                        this.transform.position = new Vector3(_game.lights[i].transform.parent.position.x, 0, _game.lights[i].transform.parent.position.z);
                       

                        Destroy(_game.lights[i].gameObject, 2);
                        Destroy(this.gameObject, 0.6f);
                        MiniGameBase<PVGameManager, PhantomVortexGameData>.instance.CaughtPhantom();
                    }
                    else if (_state == EState.moveToCandy && _distanceToLight < lightAvoidRange && Vector3.Distance(_game.lights[i].transform.parent.position, _candyPosition) < Vector3.Distance(this.transform.position, _candyPosition))
                    {
                        // A light is sidestepped only if the torch has not taken over this step
                        // and the light is nearer the candy than the phantom; it uses the same
                        // damping and turn as the torch case.
                        _state = EState.avoidShafts;

                        _moveDirection = this.transform.position - _game.lights[i].transform.parent.position;

                        _candyDirection = _candyPosition - this.transform.position;
                        _lightDirection = _game.lights[i].transform.parent.position - this.transform.position;


                        _speedAdjust = Mathf.Lerp(avoidSpeedDamp, 1.0f, Vector3.Angle(_candyDirection, _lightDirection) / 90.0f);


                        if (getAngleSign(_candyDirection, _lightDirection) > 0)
                        {
                            _moveDirection = new Vector3(_moveDirection.z, 0, -_moveDirection.x);
                        }
                        else
                        {
                            _moveDirection = new Vector3(-_moveDirection.z, 0, _moveDirection.x);
                        }


                    }
                }
            }

            if (_state == EState.moveToCandy)
            {
                _moveDirection = _candyPosition - this.transform.position;
            }

            _moveDirection.y = 0;
            // Clamping caps the step at full speed but leaves shorter vectors alone, so near the
            // candy the phantom slows; at 0.8 units away it moves at 80%.
            _moveDirection = Vector3.ClampMagnitude(_moveDirection, 1f);

            // Translate moves in this object's local space, by base speed times avoidance factor
            // times the fixed step.
            this.transform.Translate(_moveDirection * _speed * _speedAdjust * Time.fixedDeltaTime);

            if (Vector3.Distance(this.transform.position, _candyPosition) < candyRange)
            {
                phantomAnim.SetTrigger("Candy");
                PlaySound(eatsCandySound);

                // A phantom reaching the candy counts as a failure for the player.
                MiniGameBase<PVGameManager, PhantomVortexGameData>.instance.success = false;
                StartCoroutine(MiniGameBase<PVGameManager, PhantomVortexGameData>.instance.LevelOver());
            }
        }

        void PlaySound(CoreAudioSource inSource)
        {
            if(inSource != null)
            {
                inSource.Play();
            }
        }
    }
}
