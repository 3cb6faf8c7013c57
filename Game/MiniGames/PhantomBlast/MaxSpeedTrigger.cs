/*
 * While a PlayerBall's rigidbody is inside this trigger, its maxSpeed is replaced with this
 * trigger's value, and the previous value is restored on exit.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class MaxSpeedTrigger : MonoBehaviour
    {
        public float maxSpeed;

        float _savedMaxSpeed;

        public void OnTriggerEnter(Collider other)
        {
            PlayerBall playerBall = other.attachedRigidbody.GetComponent<PlayerBall>();
            if(playerBall != null)
            {
                _savedMaxSpeed = playerBall.maxSpeed;
                playerBall.maxSpeed = maxSpeed;

                Rigidbody rb = other.attachedRigidbody;
                // When half the current speed is below the cap, speed is cut to 75% with direction
                // kept: speed 10 with cap 8 gives 5 < 8, so speed becomes 7.5.
                if(rb.velocity.magnitude * 0.5f < maxSpeed)
                {
                    Vector3 curVel = rb.velocity;
                    curVel = curVel.normalized * (curVel.magnitude * 0.75f);
                    rb.velocity = curVel;
                }           
            }
        }

        public void OnTriggerExit(Collider other)
        {
            PlayerBall playerBall = other.attachedRigidbody.GetComponent<PlayerBall>();
            if(playerBall != null)
            {
                playerBall.maxSpeed = _savedMaxSpeed;
            }
        }
    }
}
