/*
 * Drives the armadillo's physics, animation and trick-meter state. MAwake instantiates the model,
 * registers the player on the game manager and caches limits from it. Launches happen in two
 * steps: LaunchWithAngle or LaunchWithPower store the power and set applyForce, and FixedUpdate
 * applies the force on the next physics step. During play, each physics step scrolls the parallax
 * according to horizontal speed, fills the trick meter and awards bonus gems while the player is
 * jumping, crashes a trick that touches ground, caps velocity and spin, and ends the game with
 * FAILURE once the player is nearly stopped on the ground. Ground contact is tracked through
 * collisions with objects whose names contain "Terrain".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.LongShot
{
    public class LongShotPlayer : MiniGameObject
    {
        public bool canJump;

        public bool canCheat;

        LongShotGameManager gameManager;

        public LongShotUIController uiController;

        public GameObject armadilloAsset;
        public RuntimeAnimatorController armadilloAnimator;

        GameObject armadilloObj;
        public CircleCollider2D circleCollider;

        public GameObject armadillo;
        public GameObject armadilloBall;
        public Animator armadilloAnim;
        public Animation currentAnim;
        /// <summary>
        /// Holds the animator speed to restore after a pause; ResetPlayer restores it as well.
        /// </summary>
        float currentAnimSpeed;

        public Rigidbody2D rbody;
        public float maxVelocityX;
        public float maxVelocityY;
        /// <summary>
        /// FixedUpdate treats this as a lower bound on angular velocity. Negative values are
        /// clockwise in 2D, so this limits the fastest forward spin.
        /// </summary>
        public float maxRotation;
        /// <summary>
        /// A one-shot flag that FixedUpdate consumes, so each launch adds force exactly once.
        /// </summary>
        bool applyForce;
        public bool isGrounded;

        public bool rollSoundPlayed;
        public bool jumpSoundPlayed;

        public bool rollingStopSoundPlayed;

        float launchPowerX;
        float launchPowerY;

        /// <summary>
        /// Captured in MAwake, so SetStart returns the player to wherever it was placed in the
        /// scene.
        /// </summary>
        Vector3 startPoint;
        Vector3 startRotation;

        public bool sfxTrickBarAppear;

        public bool isJumping;
        public bool isCrashed;
        public bool isLaunching;
        int jumpingChance = 0;

        /// <summary>
        /// Time held in a trick. The meter fills as jumpHoldTime divided by jumpBonusTime.
        /// </summary>
        public float jumpHoldTime = 0;
        float jumpBonusTime;
        int jumpBonusCount;
        public GameObject jumpFillUI;
        public UISprite fillBar;

        /// <summary>
        /// A latch set when the player stops on the ground. It blocks jump input and prevents a
        /// second game-over coroutine.
        /// </summary>
        bool gameFail;

        /// <summary>
        /// When false, the next jumping physics step starts the trick-meter loop.
        /// </summary>
        public bool meterCharge;

        /// <summary>
        /// Cycles through 0, 1 and 2 to choose Trick_A, Trick_B or Trick_C, and is advanced by
        /// every ResetJump.
        /// </summary>
        int currentTrickIndex = 0;

        /// <summary>
        /// Index 0 is the crash effect and indices 1 to 7 are the ground-type effects, so
        /// PlayBounceFX needs at least eight entries.
        /// </summary>
        public GameObject[] fxList;

        /// <summary>
        /// Cleared for 0.5 seconds after an angle launch so that early ground contact is not
        /// counted as a crash.
        /// </summary>
        bool canCrash = true;

        /// <summary>
        /// Requires LongShotGameManager.instance to exist already. The model prefab must have
        /// "Armadillo" and "Armadillo_Ball" children and an Animator.
        /// </summary>
        public override void MAwake()
        {
            base.MAwake();
            gameManager = LongShotGameManager.instance;
            gameManager.playerTrans = transform;
            gameManager.player = this;

            armadilloObj = Instantiate(armadilloAsset, Vector3.zero, Quaternion.identity);
            armadilloObj.transform.parent = transform;
            armadilloObj.transform.localPosition = Vector3.zero;
            armadilloObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            armadilloObj.transform.eulerAngles = new Vector3(0, 90, 0);
            armadillo = armadilloObj.transform.Find("Armadillo").gameObject;
            armadilloBall = armadilloObj.transform.Find("Armadillo_Ball").gameObject;
            armadilloObj.GetComponent<Animator>().runtimeAnimatorController = armadilloAnimator;
            armadilloAnim = armadilloObj.GetComponent<Animator>();
            armadilloBall.SetActive(false);

            circleCollider = GetComponent<CircleCollider2D>();

            maxVelocityX = gameManager.playerMaxVelocityX;
            maxVelocityY = gameManager.playerMaxVelocityY;
            maxRotation = gameManager.playerMaxRotation;

            jumpBonusTime = gameManager.jumpBonusHoldTime;
            jumpBonusCount = gameManager.jumpBonusCount;

            rbody = GetComponent<Rigidbody2D>();
            startPoint = transform.position;
            startRotation = transform.eulerAngles;
            // Read after the controller is assigned, so the stored speed is the one PausePlayer
            // and ResetPlayer restore.
            currentAnimSpeed = armadilloAnim.speed;
        }

        public void PausePlayer(bool inPause)
        {
            if (inPause)
            {
                currentAnimSpeed = armadilloAnim.speed;
                armadilloAnim.speed = 0;
            }
            else
            {
                armadilloAnim.speed = currentAnimSpeed;
            }
        }

        /// <summary>
        /// A launch that is still flagged switches the player to the ball first. A crash uses the
        /// crash effect without the dust sound. Otherwise the effect matches the current ground
        /// type, and if no type matches, no effect is spawned. The effect appears at ground level,
        /// 0.25 ahead of the player.
        /// </summary>
        void PlayBounceFX()
        {
            GameObject bounceFXtoPlay = null;
            if(isLaunching)
            {
                SetArmadilloBall();
            }

            if (isCrashed)
            {
                bounceFXtoPlay = fxList[0];
            }
            else
            {
                if (gameManager.currentGroundType == GroundType.ASH)
                    bounceFXtoPlay = fxList[1];
                else if (gameManager.currentGroundType == GroundType.DIRT)
                    bounceFXtoPlay = fxList[2];
                else if (gameManager.currentGroundType == GroundType.GRASS)
                    bounceFXtoPlay = fxList[3];
                else if (gameManager.currentGroundType == GroundType.ICE)
                    bounceFXtoPlay = fxList[4];
                else if (gameManager.currentGroundType == GroundType.ROCK)
                    bounceFXtoPlay = fxList[5];
                else if (gameManager.currentGroundType == GroundType.SAND)
                    bounceFXtoPlay = fxList[6];
                else if (gameManager.currentGroundType == GroundType.VOLCANO)
                    bounceFXtoPlay = fxList[7];
                LongShotAudio.PlayDustBounce();
            }
            

            if (bounceFXtoPlay != null)
            {
                Instantiate(bounceFXtoPlay, new Vector3(transform.position.x + 0.25f, gameManager.groundLevel, transform.position.z), Quaternion.identity);
            }
        }

        void OnCollisionEnter2D(Collision2D coll)
        {
            string collName = coll.gameObject.name;

            // Ground contact depends on the other object's name containing "Terrain", not on its
            // tag or layer.
            if (collName.Contains("Terrain"))
            {
                isGrounded = true;
            }
        }

        void OnCollisionStay2D(Collision2D coll)
        {
            string collName = coll.gameObject.name;

            if (collName.Contains("Terrain"))
            {
                isGrounded = true;
            }

            if (!gameFail)
            {
                // The rolling-stop sound plays once while touching anything at a speed below 0.2.
                // LaunchWithPower and ResetPlayer re-arm it.
                if (rbody.velocity.x < 0.2f && !rollSoundPlayed)
                {
                    rollSoundPlayed = true;
                    LongShotAudio.PlayRollingStop();
                }
            }
        }

        void OnCollisionExit2D(Collision2D coll)
        {
            string collName = coll.gameObject.name;

            if (collName.Contains("Terrain"))
            {
                isGrounded = false;
            }

            // A bounce is recognised when leaving a contact while moving up faster than 0.1 and
            // above a height of 0.19.
            if (rbody.velocity.y > 0.1f)
            {
                if (transform.position.y > 0.19f)
                {
                    if (isCrashed)
                    {
                        LongShotAudio.PlayCrashImpact();
                    }
                    else
                    {
                        LongShotAudio.PlayBounce();
                    }
                    PlayBounceFX();
                }
            }
        }

        /// <summary>
        /// Puts the player back at its captured start pose with all motion cleared, in the
        /// pre-start idle animation.
        /// </summary>
        public void SetStart()
        {
            transform.position = startPoint;
            transform.eulerAngles = startRotation;
            rbody.velocity = Vector2.zero;
            rbody.angularVelocity = 0f;
            armadilloBall.SetActive(false);
            armadillo.SetActive(true);
            SetAnimationState("Pre_Start_Idle");
        }

        public void SetPlayerStart()
        {
            SetArmadillo();
            SetAnimationState("Start");
            LongShotAudio.PlayIntroAnim();
        }

        public void SetArmadillo()
        {
            armadilloBall.SetActive(false);
            armadillo.SetActive(true);
        }

        /// <summary>
        /// The trick pose comes from currentTrickIndex. The open sound plays once per jump, and
        /// SetArmadilloBall re-arms it.
        /// </summary>
        public void SetArmadilloJump()
        {
            SetArmadillo();
            if (currentTrickIndex == 0)
            {
                SetAnimationState("Trick_A");
            }
            else if (currentTrickIndex == 1)
            {
                SetAnimationState("Trick_B");
            }
            else if (currentTrickIndex == 2)
            {
                SetAnimationState("Trick_C");
            }

            if(!jumpSoundPlayed)
            {
                jumpSoundPlayed = true;
                LongShotAudio.PlaySuperManOpen();
            }
        }

        /// <summary>
        /// Clears the jump and launch flags and unfreezes rotation, so the ball can spin freely
        /// under physics.
        /// </summary>
        public void SetArmadilloBall()
        {
            jumpSoundPlayed = false;
            isJumping = false;
            isLaunching = false;
            rbody.constraints = RigidbodyConstraints2D.None;
            CoreSharedUtils.SetActive(armadillo, false);
            CoreSharedUtils.SetActive(armadilloBall, true);

            SetAnimationState("Ball_Idle");
        }

        public void SetArmadilloEnd()
        {
            isCrashed = false;
            transform.eulerAngles = Vector3.zero;
            CoreSharedUtils.SetActive(armadilloBall, false);
            CoreSharedUtils.SetActive(armadillo, true);
            SetAnimationState("Success_Intro");
            LongShotAudio.PlayOutro();
        }

        /// <summary>
        /// Cross-fades on base layer 0 with a 0.25 normalized transition.
        /// </summary>
        public void SetAnimationState(string inStateName)
        {
            armadilloAnim.CrossFade(inStateName, 0.25f, 0);
        }

        /// <summary>
        /// The body is left kinematic, so physics cannot move it until LaunchWithAngle turns that
        /// off. ResetJump advances the trick index, and SetStart runs last so the pose and
        /// animation are set after all flags are cleared.
        /// </summary>
        public void ResetPlayer()
        {
            applyForce = false;
            isGrounded = false;
            rollSoundPlayed = false;
            jumpSoundPlayed = false;
            isLaunching = false;
            isCrashed = false;
            rbody.isKinematic = true;
            rbody.constraints = RigidbodyConstraints2D.None;
            armadilloAnim.speed = currentAnimSpeed;
            launchPowerX = 0;
            launchPowerY = 0;

            gameFail = false;

            sfxTrickBarAppear = false;
            jumpFillUI.SetActive(false);
            fillBar.fillAmount = 0;
            jumpHoldTime = 0;

            SetMaxVelocity(gameManager.playerMaxVelocityX, gameManager.playerMaxVelocityY);

            LongShotAudio.StopWindLoop();
            LongShotAudio.StopRollLoop();
            LongShotAudio.StopTrickMeterLoop();
            meterCharge = true;
            ResetJump();

            SetStart();
        }

        /// <summary>
        /// Only stores the power and arms the force. It does not change isKinematic, so the body
        /// must already be dynamic for the force to move it.
        /// </summary>
        public void LaunchWithPower(float inPowerX, float inPowerY)
        {
            launchPowerX = inPowerX;
            launchPowerY = inPowerY;

            applyForce = true;
            rollSoundPlayed = false;
        }

        /// <summary>
        /// The angle only selects the rotation and power. Example: 100 falls in the 75–135 band,
        /// giving 500 * 0.7 = 350 at 360°, which is flat. 50 gives 425 at 45°. Angles above 135 use
        /// inPower directly. At 0 or below, the default 500 at 0° is kept.
        /// </summary>
        public void LaunchWithAngle(float inAngle, float inPower)
        {
            LongShotAudio.PlayWindLoop();

            float angleModif = 0;
            float tempPower = 500;

            if (inAngle > 270)
            {
                tempPower = inPower;
                angleModif = 45;
            }
            else if (inAngle > 135 && inAngle <= 270)
            {
                angleModif = 60.0f;
                tempPower = inPower;
            }
            else if (inAngle > 75 && inAngle <= 135)
            {
                tempPower *= 0.7f;
                angleModif = 360;
            }
            else if (inAngle > 0 && inAngle <= 75)
            {
                tempPower *= 0.85f;
                angleModif = 45;
            }

            transform.eulerAngles = new Vector3(0, 0, angleModif);

            launchPowerX = tempPower;
            // With a Y power of zero, FixedUpdate pushes along transform.right, so the rotation
            // set above decides the launch direction.
            launchPowerY = 0;

            isLaunching = true;

            applyForce = true;

            rbody.isKinematic = false;

            //so that we won't crash the moment we launch
            StartCoroutine(NoCrashBuffer());
        }

        IEnumerator NoCrashBuffer()
        {
            canCrash = false;

            yield return new WaitForSeconds(0.5f);

            canCrash = true;
        }

        /// <summary>
        /// Random.Range(0, 10) returns 0 to 9, so Trick_B is chosen for 6 of 10 values and Trick_C
        /// for 4. Rotation is frozen upright for the launch pose.
        /// </summary>
        public void SetLaunchAnim()
        {
            SetArmadillo();
            isJumping = false;
            int randomizer = Random.Range(0, 10);
            if (randomizer <= 5)
            {
                SetAnimationState("Trick_B");
            }
            else if (randomizer > 5)
            {
                SetAnimationState("Trick_C");
            }

            if (!jumpSoundPlayed)
            {
                jumpSoundPlayed = true;
                LongShotAudio.PlaySuperManOpen();
            }

            rbody.constraints = RigidbodyConstraints2D.FreezeRotation;
            transform.eulerAngles = Vector3.zero;
        }

        public void SetMaxVelocity(float inX, float inY)
        {
            maxVelocityX = inX;
            maxVelocityY = inY;
        }

        /// <summary>
        /// The one-second pause lets the end sound play and the HUD hide before the body is frozen
        /// and the failure result is reported.
        /// </summary>
        IEnumerator ArmadilloStopped()
        {
            LongShotAudio.PlayEndStab();

            gameManager.ToggleHUD(false);

            yield return new WaitForSeconds(1.0f);

            rbody.isKinematic = true;

            gameManager.GameOver(EWinCondition.FAILURE);
        }

        /// <summary>
        /// Advances the trick index 0→1→2→0, so each new jump shows the next trick.
        /// </summary>
        public void ResetJump()
        {
            SetArmadilloBall();
            isJumping = false;
            isLaunching = false;
            rbody.constraints = RigidbodyConstraints2D.None;
            jumpHoldTime = 0;
            currentTrickIndex += 1;
            if (currentTrickIndex > 2)
            {
                currentTrickIndex = 0;
            }
        }

        /// <summary>
        /// Handles jump input; it is ignored while crashed or after failure. In the air, pressing
        /// enters the upright trick pose, and releasing ends the trick unless a launch is in
        /// progress. On the ground, the player returns to the ball unless a launch is in progress.
        /// </summary>
        public void SetJump(bool inSet)
        {
            if (!isCrashed && !gameFail)
            {
                if (!isGrounded)
                {
                    if (inSet)
                    {
                        isLaunching = false;
                        SetArmadilloJump();
                        isJumping = true;
                        rbody.constraints = RigidbodyConstraints2D.FreezeRotation;
                        transform.eulerAngles = Vector3.zero;
                    }
                    else if (!isLaunching)
                    {
                        ResetJump();
                        LongShotAudio.PlaySuperManClose();
                    }
                }
                else if (!isLaunching)
                {
                    SetArmadilloBall();
                    rbody.constraints = RigidbodyConstraints2D.None;
                }
            }
        }

        public void Crash()
        {
            jumpFillUI.SetActive(false);
            fillBar.fillAmount = 0;

            //decelerate towards a new speed
            float tempXDeccel = rbody.velocity.x - gameManager.crashDecelerateX;
            // Y speed is scaled toward zero by the decel amount while keeping its sign. Example:
            // vy -10, decel 4 gives -10 * 0.6 = -6. If vy is 0 the Y speed stays 0.
            float tempYaccel = rbody.velocity.y == 0 ? 0 : Mathf.Clamp01((Mathf.Abs(rbody.velocity.y) - gameManager.crashDecelerateY) / Mathf.Abs(rbody.velocity.y));
            float tempYDeccel = rbody.velocity.y * tempYaccel;

            if (tempXDeccel < 0)
            {
                tempXDeccel = 0;
            }

            rbody.velocity = new Vector2(tempXDeccel, tempYDeccel);

            isCrashed = true;

            StartCoroutine(ArmadilloCrash());

            //Show Stunt Failed Popup
            uiController.StuntFail();
        }

        /// <summary>
        /// After two seconds the player returns to the ball, but only if it is still crashed and
        /// the game has not failed. isCrashed is cleared in every case.
        /// </summary>
        IEnumerator ArmadilloCrash()
        {
            SetArmadillo();
            SetAnimationState("Crash");
            yield return new WaitForSeconds(2);

            if(!gameFail && isCrashed)
                ResetJump();

            isCrashed = false;
        }

        public void FixedUpdate()
        {
            //Launch the Ball!
            if (applyForce)
            {
                applyForce = false;
                LongShotAudio.PlayWonderWoman();

                // A positive Y power, from a booster, is applied as a world-space force. An angle
                // launch has Y power 0 and pushes along the player's facing.
                if (launchPowerY > 0)
                    rbody.AddForce(new Vector2(launchPowerX, launchPowerY));
                else
                    rbody.AddForce(transform.right * launchPowerX);

                // Adds clockwise spin proportional to the X power. For example, 350 gives a torque
                // of -87.5.
                rbody.AddTorque(-launchPowerX * 0.25f);
                if (isLaunching)
                {
                    SetLaunchAnim();
                }
            }

            if (gameManager != null && gameManager.gameStart && rbody != null)
            {
                // Nearly stopped on the ground counts as the end of the run. The gameFail latch
                // makes sure the stop sequence starts only once.
                if (rbody.velocity.x <= 0.05f && isGrounded)
                {
                    rbody.velocity = new Vector2(0, 0);
                    if(!gameFail)
                    {
                        gameFail = true;
                        SetArmadilloBall();
                        StartCoroutine(ArmadilloStopped());
                    }
                }
                else if (rbody.velocity.x < 3.0f)
                {
                    gameManager.bgParallax.SetParallaxSpeed(0.0f);
                    LongShotGroundSet.SetParallax(false);

                    // Below a speed of 3 the background stops scrolling, spin is damped by 10% per
                    // step, and a player lower than 0.2 is lifted to a fixed height.
                    rbody.angularVelocity *= 0.9f;

                    if(transform.position.y < 0.2f)
                    {
                        transform.position = new Vector3(transform.position.x, 0.1381986f, transform.position.z);
                    }
                }
                else
                {
                    // Scroll speed is 1% of horizontal speed. For example, a speed of 20 scrolls
                    // 0.2 texture widths per second.
                    gameManager.bgParallax.SetParallaxSpeed((rbody.velocity.x * 0.01f));
                    LongShotGroundSet.SetParallax(true);
                }

                //Allow flipping
                if (rbody.velocity.x > 0.1)
                {
                    if (isJumping && !isCrashed && !gameFail)
                    {
                        SharedUtils.SetActiveUI(jumpFillUI, true);
                        if(!sfxTrickBarAppear)
                        {
                            sfxTrickBarAppear = true;
                            LongShotAudio.PlayGemMeterApp();
                        }
                        
                        jumpHoldTime += Time.deltaTime;
                        // Example: with a bonus time of 2 seconds, the meter reads 0.25 after 0.5
                        // seconds. When it passes the bonus time it resets to 0, so holding a
                        // trick can earn the bonus repeatedly.
                        fillBar.fillAmount = jumpHoldTime / jumpBonusTime;

                        if(!meterCharge)
                        {
                            meterCharge = true;
                            LongShotAudio.PlayTrickMeterLoop();
                        }
                         
                        if (jumpHoldTime > jumpBonusTime)
                        {
                            jumpHoldTime = 0;
                            fillBar.fillAmount = 0;
                            gameManager.GivePlayerBonusGem(jumpBonusCount);

                            //Show Stunt Bonus Popup
                            uiController.SetTrickGemBonus(jumpBonusCount);
                            uiController.StuntSucceed();

                            //Indicate gem bonus
                            LongShotAudio.PlayGemMeterFull();
                            LongShotAudio.StopTrickMeterLoop();
                            //SFX should play when a star flies out here
                            LongShotAudio.PlayStarSplash();

                            meterCharge = false;
                        }

                        // Touching ground mid-trick is a crash, except during the buffer after an
                        // angle launch.
                        if (isGrounded && canCrash)
                        {
                            LongShotAudio.StopTrickMeterLoop();
                            meterCharge = false;
                            Crash();
                        }
                    }
                    else
                    {
                        SharedUtils.SetActiveUI(jumpFillUI, false);
                        if(sfxTrickBarAppear)
                            LongShotAudio.PlayGemMeterDisapp();
                        sfxTrickBarAppear = false;
                        LongShotAudio.StopTrickMeterLoop();
                        meterCharge = false;
                    }
                }

                //MaxVelocity Checks!!!
                if (rbody.velocity.x > maxVelocityX)
                {
                    rbody.velocity = new Vector2(maxVelocityX, rbody.velocity.y);
                }

                if (rbody.velocity.y > maxVelocityY)
                {
                    rbody.velocity = new Vector2(rbody.velocity.x, maxVelocityY);
                }

                //Min Angular Velocity - Max Backflip!
                if (rbody.angularVelocity < maxRotation)
                {
                    rbody.angularVelocity = maxRotation;
                }

                //Placing a cap on how low the sphere goes. If it goes beyond this threshold, enforce this.
                if (transform.position.y - circleCollider.radius < gameManager.edgeColliderYPos)
                {
                    transform.position = new Vector3(transform.position.x, circleCollider.radius, transform.position.z);

                    if (rbody.velocity.y < 0)
                    {
                        rbody.velocity = new Vector2(rbody.velocity.x, rbody.velocity.y * -0.9f);
                    }
                    isGrounded = false;
                }
            }
        }
    }
}
