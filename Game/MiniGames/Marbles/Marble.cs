/*
 * Marble piece in the ring game, pairing an engine body (RBody) with a separate Rigidbody visual
 * tied to it by a ConfigurableJoint. Init runs at most once: it reads balance values into the
 * RBody before its engine body is created, then hooks up collision feedback. Each frame the marble
 * checks whether it has left the ring. If it has, it reports to the game manager and is hidden and
 * made non-solid, and RestoreToRing reverses that. Shooters never count as leaving the ring.
 */
using MiniGames.Marbles.DPhysics;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames.Marbles
{
    public class Marble : MonoBehaviour
    {
        public bool isShooter;
        [Range(0, 1)]
        public int ownershipIndex;

        [HideInInspector]
        public RBody rBody;

        public Rigidbody marbleVisual;
        public ParticleSystem earnedEffect;
        public ConfigurableJoint joint;
        public ParticleSystem highlightEffect;
        public ParticleSystem collisionEffect;

        public GameObject shadow;

        private bool _sleepingLastFrame;
        private Vector3 _lastPos;
        private bool _isOutOfRing;

        public bool IsOutOfRing
        {
            get
            {
                return _isOutOfRing;
            }
        }

        private bool _isInitialized;

        public void Init(PhysicsEngine pEngine)
        {
            if (!_isInitialized)
            {
                // The visual is unparented while keeping its world pose, so the joint rather than
                // the hierarchy drags it; it is then placed at height 2.1.
                marbleVisual.transform.SetParent(null, true);
                marbleVisual.transform.position = new Vector3(marbleVisual.transform.position.x, 2.1f, marbleVisual.transform.position.z);
                rBody = GetComponent<RBody>();
                // These values must be set before rBody.Init, which copies the fields into the new
                // engine object.
                rBody.bounciness = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32429").Float;
                rBody.friction = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32426").Float;
                if (isShooter)
                {
                    rBody.mass = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32427").Int;
                }
                else
                {
                    rBody.mass = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("32430").Int;
                }
                rBody.Init(pEngine);
                joint = GetComponent<ConfigurableJoint>();
                joint.connectedBody = marbleVisual;
                // Subscribed after rBody.Init because the OnCollision property reaches into the
                // engine body, which exists only after Init.
                rBody.OnCollision += OnMarbleCollision;

                if (isShooter)
                {
                    shadow.transform.parent = null;
                }

                collisionEffect.transform.parent = null;
                _isInitialized = true;
            }
        }

        private void OnMarbleCollision(PhysicsObject otherObject)
        {
            // Mass 0 marks a static object, so the other branch is a hit on the environment rather
            // than on another marble.
            if (otherObject.MassGWN != 0)
            {
                MarblesAudio.PlayMarbleHit();
                // Only the marble moving at least as fast as the other plays the effect, placed
                // midway between the two and raised by 1.5 units, so a hit between marbles of
                // different speeds shows it once.
                if (otherObject.Velocity.Length <= rBody.PGameObject.Velocity.Length)
                {
                    collisionEffect.transform.position = (otherObject.Center.ToRealWorld() + rBody.PGameObject.Center.ToRealWorld()) / 2;
                    collisionEffect.transform.Translate(0, 1.5f, 0);
                    collisionEffect.Play();
                }
            }
            else
            {
                MarblesAudio.PlayMarbleEnvirHit();
            }
        }

        public IEnumerator AttachVisual(bool moveToVisual = true)
        {
            // Snaps the engine body to the visual's x and z and stops it. The joint is reconnected
            // only after a fixed update and a frame, by which time RBody.Update has moved this
            // transform to the new center.
            rBody.SetPosition(marbleVisual.position.x, marbleVisual.position.z);
            rBody.SetVelocity(0, 0);
            transform.rotation = marbleVisual.rotation;
            yield return new WaitForFixedUpdate();
            yield return null;

            joint.connectedBody = marbleVisual;
        }

        public void DetachVisual()
        {
            joint.connectedBody = null;
        }

        public void FreezeVisual()
        {
            marbleVisual.velocity = Vector3.zero;
            marbleVisual.angularVelocity = Vector3.zero;
        }

        public void HighlightMarble(bool enabled)
        {
            // Marbles that have left the ring are not highlighted, except the shooter.
            if (!_isOutOfRing || isShooter)
            {
                if (enabled)
                {
                    highlightEffect.Play();
                }
                else if (highlightEffect.isPlaying)
                {
                    highlightEffect.Stop();
                }
            }
        }

        private void Update()
        {
            if (transform.parent != null)
            {
                transform.localPosition = Vector3.zero;
            }
            CheckOutOfRing();
        }

        public void CheckOutOfRing()
        {
            // DistFromCenter is in engine units, so ringRadius is compared in those units; the
            // _isOutOfRing check makes the exit fire only once.
            if (!isShooter && !_isOutOfRing && rBody != null && rBody.DistFromCenter() - MarblesGameManager.instance.ringRadius > 0)
            {
                OnExitRing();
            }
        }

        private void OnExitRing()
        {
            earnedEffect.Play();
            MarblesGameManager.instance.MarbleCollected(this);
            RemoveFromRing();
        }

        [ContextMenu("RestoreToRing")]
        public void RestoreToRing()
        {
            _isOutOfRing = false;
            marbleVisual.transform.localScale = new Vector3(2.6f, 2.6f, 2.6f);
            shadow.SetActive(true);
            rBody.SetSolid(true);
        }

        [ContextMenu("RemoveFromRing")]
        public void RemoveFromRing()
        {
            _isOutOfRing = true;
            marbleVisual.transform.localScale = Vector3.zero;
            shadow.SetActive(false);
            rBody.SetSolid(false);
        }

        [ContextMenu("MoveToEdge")]
        public void MoveToEdge()
        {
            // Uses the int overload, so these are raw engine units.
            rBody.SetPosition(1300, 1300);
        }

        public void RemoveMarble()
        {
            rBody.RemoveFromEngine();
            // The visual, the collision effect and a shooter's shadow were unparented in Init, so
            // destroying this object would not take them along; each is destroyed separately.
            Destroy(marbleVisual.gameObject);
            Destroy(shadow);
            Destroy(gameObject);
            Destroy(collisionEffect.gameObject);
        }
    }
}
