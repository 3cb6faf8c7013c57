/*
 * Course objects that react when a collider tagged "Player" enters their trigger. An obstacle
 * takes a fixed deceleration off the player's rigidbody velocity and swaps its start visual for
 * its end visual. A booster (not an obstacle) relaunches the player through
 * LongShotPlayer.LaunchWithPower and turns on the game manager's slow motion until the player
 * leaves the trigger. MStart has to run before any trigger or MUpdate work, because it fetches the
 * manager and player references that those paths use. Each frame the optional speed trail is
 * stretched in proportion to the player's horizontal speed.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
    public class LongShotObject : MiniGameObject
    {
        LongShotGameManager gameManager;
        public LongShotPlayer player;

        SpriteRenderer _sprite;
        Transform _spriteTrans;

        /// <summary>
        /// Chooses between the two trigger behaviours: true slows the player, false boosts the
        /// player and toggles slow motion.
        /// </summary>
        public bool isObstacle;
        public LongShotAudio.ObjectSoundType soundType;
        public Vector2 speedMin;
        public Vector2 speedModifier;
        public Vector2 obstacleDeceleration;
        public bool launch;
        public GameObject startState;
        public GameObject endState;
        public GameObject speedTrail;
        public float speedTrailSpeedMin = 3.0f;
        public float speedTrailMaxScaleX = 1.5f;

        /// <summary>
        /// Set when a booster fires and cleared on trigger exit, so slow motion is switched off
        /// only by the same booster that switched it on.
        /// </summary>
        public bool isBoosted;
        public Vector2 newSpeed;

        /// <summary>
        /// Nothing in this class resets this flag, so the hit sound plays at most once for each
        /// object instance.
        /// </summary>
        bool hitSoundPlayed;

        public override void MStart()
        {
            base.MStart();
            gameManager = LongShotGameManager.instance;
            player = gameManager.player;

            if(startState != null)
            {
                startState.SetActive(true);
            }
            if(endState != null)
            {
                endState.SetActive(false);
            }

            // A booster's start visual sits 0.2 lower until it is triggered, when it is moved back
            // to its local origin.
            if(!isObstacle && startState != null)
                startState.transform.localPosition = new Vector3(0, -0.2f, 0);
        }

        public void SetSpeedParameters(Vector2 inSpeedMin, Vector2 inSpeedMod, Vector2 inObstacleDecel)
        {
            speedMin = inSpeedMin;
            speedModifier = inSpeedMod;
            obstacleDeceleration = inObstacleDecel;
        }

        void OnTriggerEnter2D(Collider2D inCollider)
        {
            if (inCollider.tag == "Player")
            {
                if(!hitSoundPlayed)
                {
                    hitSoundPlayed = true;
                    LongShotAudio.PlayHit(soundType);
                }

                if (isObstacle)
                {
                    // An obstacle only acts while the player is not falling faster than 2 units
                    // per second. Example: velocity (10, 1) with deceleration (3, 2) gives (7,
                    // -1), and the clamp below turns that into (7, 0).
                    if(inCollider.GetComponent<Rigidbody2D>().velocity.y > -2.0f)
                    {
                        newSpeed.x = inCollider.GetComponent<Rigidbody2D>().velocity.x - obstacleDeceleration.x;
                        newSpeed.y = inCollider.GetComponent<Rigidbody2D>().velocity.y - obstacleDeceleration.y;

                        // Both components are clamped at zero, so an obstacle can stop the player
                        // but never send it backwards or downwards.
                        if(newSpeed.x <= 0.0f)
                        {
                            newSpeed.x = 0.0f;
                        }
                        if(newSpeed.y <= 0.0f)
                        {
                            newSpeed.y = 0.0f;
                        }
                        inCollider.GetComponent<Rigidbody2D>().velocity = newSpeed;

                        if(startState != null)
                        {
                            startState.SetActive(false);
                        }
                        if(endState != null)
                        {
                            endState.SetActive(true);
                        }
                    }
                }
                else
                {
                    // The start visual is snapped back if there is one; the end visual is shown
                    // only when there is no start visual.
                    if(startState != null)
                    {
                        startState.transform.localPosition = Vector3.zero;
                    }
                    else if(endState != null)
                    {
                        endState.SetActive(true);
                    }

                    isBoosted = true;
                    gameManager.enableSlomo = true;
                    // Example: velocity (8, 2), speedModifier (1.5, 1) and speedMin (200, 300)
                    // give LaunchWithPower(212, 302). The player applies this as a force on its
                    // next physics step.
                    gameManager.player.LaunchWithPower(inCollider.GetComponent<Rigidbody2D>().velocity.x * speedModifier.x + speedMin.x, inCollider.GetComponent<Rigidbody2D>().velocity.y * speedModifier.y + speedMin.y);
                }
            }
        }

        void OnTriggerExit2D(Collider2D inCollider)
        {
            // Obstacles never set isBoosted, so only a booster that actually fired can clear slow
            // motion.
            if (inCollider.tag == "Player" && !isObstacle && isBoosted)
            {
                isBoosted = false;
                gameManager.enableSlomo = false;
            }
        }

        public override void MUpdate()
        {
            base.MUpdate();

            // Example: a speed of 10 with a maximum of 20 and a max scale of 1.5 gives 0.75 - 0.2
            // = 0.55. At a speed of 2 the result is 0.15 - 0.2, which is clamped to 0 and hides
            // the trail.
            if(speedTrail != null && gameManager != null)
            {
                float multiplier = player.rbody.velocity.x / player.maxVelocityX;
                float tempBoost = multiplier * speedTrailMaxScaleX;

                tempBoost -= 0.2f;

                if(tempBoost < 0.0f)
                {
                    tempBoost = 0.0f;
                }

                speedTrail.transform.localScale = new Vector3(tempBoost, speedTrail.transform.localScale.y, speedTrail.transform.localScale.z);
            }
        }
    }
}
