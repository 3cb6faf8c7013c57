using UnityEngine;


namespace MiniGames.Bowling
{
    /// <summary>
    /// Handles collisions on a pin's physics child and keeps pin hit sounds to one per pin per
    /// frame.
    /// </summary>
    public class BowlingPinBody : MonoBehaviour
    {

        Rigidbody           _rBody;                                 // child body of bowling pin which is actually affected by the ball
        public bool         _collisionSoundAlreadyHandled;          // allows me to ignore the "deeper down" collisions

        void Start()
        {
            _rBody = GetComponent<Rigidbody>();
            if (_rBody) {
                _rBody.maxAngularVelocity = 15.0f;
            }
        }


        // Update is called once per frame
        void Update()
        {
            // Clearing this each frame allows a new hit sound on the next frame.
            _collisionSoundAlreadyHandled = false;
        }

        // Child has a collider, but we need to register the collision on the parent object
        void OnCollisionEnter(Collision col) {
            var bowlingGameManager = MiniGameBase<BowlingGameManager, BowlingData>.instance;

            // Collisions are matched by object name, so the ball object has to be named exactly
            // "BallBody".
            if (col.gameObject.name == "BallBody") {

                bowlingGameManager.PinCollision(col.gameObject.transform.position);
            }

            // No hit sounds are played until the ball has hit a pin.
            if ( !_collisionSoundAlreadyHandled && bowlingGameManager.ballHasHitFirstPin ) {

                // because the child pin body is lower than the pin mesh bottom, we dont want to
                // destroy the child body and I dont want repeated collision noises
                if ( col.transform.localPosition.y > -3.0f) {

                    _collisionSoundAlreadyHandled = true;                           // only allow one noise per destroy/frame

                    BowlingAudio.PlayPinHitSound( col.relativeVelocity.magnitude );             // play a random pin hit sound

                    // find and mark collided object as sound already done to avoid double sound already on that object
                    var theText = col.gameObject.GetComponent<BowlingPinBody>();
                    if ( theText != null ) {
                        // The other pin is marked as well, so both sides of one collision produce
                        // only one sound.
                        theText._collisionSoundAlreadyHandled = true;
                    }

                }
            }
        }

   }

}   // namespace MiniGames.Bowling
