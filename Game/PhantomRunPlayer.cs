/*
 * Drives the runner character. Each frame it raycasts down to choose footstep and trail effects,
 * turns the avatar toward the level generator's next path point, and moves the CharacterController
 * toward a spot behind the game mover. That spot trails further back the more health has been
 * lost. Trigger contacts with hazards call PlayerHit, whose coroutine stumbles the player, halves
 * game speed, and after about 1.1 seconds removes a health point. It may also cause death or
 * change the mood, and it starts a timed ramp of the trailing distance. AddHealth ramps that
 * distance back and shares the timer and hit-count state with the coroutine.
 */
using UnityEngine;
using System.Collections;
using MiniGames.PhantomRunner;

public class PhantomRunPlayer : MonoBehaviour
{

    public bool godMode = false;

    // Hurt Parameters
    public float distancePerHit = 2.0f; // the hitbox on a character should be this value in distance to see properly 
    public float distanceBaseAspect = 1.7777778f; // base usage when distance per hit was used


    // Stats
    public int health = 3;
    public float hitSpeedRampTime = 2.0f; // when hit, the player will get down on their knees in this amount of time, and then over time get back up and keep running.
    /// <summary>
    /// Seconds left in the current ramp of the trailing distance; 0 means the distance follows
    /// health directly.
    /// </summary>
    private float _hitSpeedTimer = 0;
    /// <summary>
    /// Hit counts the ramp blends from and to; a count above _endHitCount means a healing ramp.
    /// </summary>
    private int _startHitCount = 0;
    private int _endHitCount = 0;

    // Components
    public Transform raycastPoint;
    // cache instance avatar instead of raycasting EVERY FRAME
    GameObject _avatar;
    ActorMesh _actor;
    public GameObject debugObj;

    PhantomRunGameManager _game;
    PhantomRunLevelGenerator _level;
    /// <summary>
    /// May be missing, in which case movement is skipped but facing and effects still run.
    /// </summary>
    CharacterController _controller;


    /// <summary>
    /// Applied uniformly to this object and to the avatar in SetupAvatar.
    /// </summary>
    public float avatarScale;
    public Vector3 avatarOffset;

    // FX
    public GameObject footstepDirtObject;
    public ParticleSystem footstepDirtDebris;
    public ParticleSystem footstepDirtPuff;


    /// <summary>
    /// Reset to true each frame and cleared when the ray lands on a BridgePit, which switches
    /// footsteps to the wood key.
    /// </summary>
    private bool _doDirtFootsteps = true;

    public PlayerTrailFX playerTrailFX;    // handles the player trail transitions
    /// <summary>
    /// True only in the middle part of a stumble, from 0.1 s to 1.1 s into DoPlayerHit.
    /// </summary>
    bool _doPlayerTrailFX;
    /// <summary>
    /// Once sludge is seen, the sludge trail continues over other surfaces until the trail is
    /// turned off.
    /// </summary>
    bool _wasInSludge;

    public ParticleSystem playerCaughtFX = null;
    public ParticleSystem checkpointFX = null;


    //--------------------------------------------------------------------------------
    void Start()
    {
        _game = PhantomRunGameManager.instance;
        _level = _game.levelGenerator;
        _controller = GetComponent<CharacterController>();

        StopCheckpointFX();
    }


    //--------------------------------------------------------------------------------
    public void SetupAvatar(GameObject avatar)
    {
        debugObj.SetActive(false);

        Vector3 scale = new Vector3(avatarScale, avatarScale, avatarScale);
        transform.localScale = scale;

        _avatar = avatar;
        if (avatar)
        {
            _actor = avatar.GetComponent<ActorMesh>();
            avatar.transform.LookAt(Vector3.right);
            avatar.transform.localScale = scale;
        }
    }


    //--------------------------------------------------------------------------------
    public void CleanUpAvatar()
    {
        _avatar = null;
        _actor = null;

        debugObj.SetActive(true);
    }


    //--------------------------------------------------------------------------------
    void Update()
    {
        _doDirtFootsteps = true;

        // From this, we can determine if we are on the tile or in a pit
        Ray ray = new Ray(raycastPoint.position, -Vector3.up);
        RaycastHit hit;
        // The ray length is three times the raycast point's local height, so a height of 0.5 gives
        // 1.5 units. Trigger colliders are ignored, so only solid ground drives effects.
        if (Physics.Raycast(ray, out hit, raycastPoint.localPosition.y * 3) && !hit.collider.isTrigger)
        {
            if (hit.collider.attachedRigidbody)
            {
                // As in OnTriggerEnter, the type comes from the rigidbody's object, so child
                // colliders report their owner's type.
                PhantomRunObject.PhantomRunObjectType objectType = PhantomRunObject.GetType(hit.collider.attachedRigidbody.gameObject);

                if (objectType == PhantomRunObject.PhantomRunObjectType.BridgePit)
                {
                    _doDirtFootsteps = false;
                }
            }

            if (_doPlayerTrailFX)
            {
                // The surface is chosen by substring of the collider's name, and water takes
                // priority over sludge.
                string colliderName = hit.collider.gameObject.name;

                if (colliderName.Contains("water"))
                {
                    playerTrailFX.DoTrailFX(PlayerTrailFX.TrailFXType.Water);
                }
                else if (colliderName.Contains("sludge") || _wasInSludge)
                {
                    playerTrailFX.DoTrailFX(PlayerTrailFX.TrailFXType.Sludge);
                    _wasInSludge = true;
                }
                else
                {
                    playerTrailFX.DoTrailFX(PlayerTrailFX.TrailFXType.Dirt);
                }
            }
            else
            {
                // This branch runs only when the ray hit, so while airborne the trail keeps
                // whatever state it had.
                playerTrailFX.StopTrailFX();
                _wasInSludge = false;
            }
        }

        // Facing
        Vector3 point = _level.GetNextPathPoint(transform.position);
        // Flattening y makes the avatar turn only around the vertical axis.
        point.y = transform.position.y;
        if (_avatar)
        {
            _avatar.transform.LookAt(point);
        }


        float targetSpeed = _game.gameMover.speed;
        // Movement
        if (targetSpeed > 0)
        {
            // integrate hit count here

            float hitCount = (float)(_game.startHealth - health);

            // During a ramp, the hit count blends from start to end. With startHealth 3, health 2,
            // start 0, end 1, ramp 2 s and timer 0.5, hitMod is 0.25, so hitCount is 0.75, and the
            // distance behind is 1.5 when distancePerHit is 2.
            if (_hitSpeedTimer > 0.0f)
            {
                _hitSpeedTimer -= Time.deltaTime;
                _hitSpeedTimer = Mathf.Max(_hitSpeedTimer, 0.0f);

                float hitMod = _hitSpeedTimer / hitSpeedRampTime;
                hitCount = _startHitCount + ((_endHitCount - _startHitCount) * (1.0f - hitMod));
            }

            float aspect = 1.0f;

            float dist = hitCount * (distancePerHit * aspect);

            // The goal is the mover's x minus the trailing distance, and the whole gap is
            // requested in one Move call.
            Vector3 pos = _game.gameMover.transform.position;
            pos.x -= dist;

            Vector3 move = pos - transform.position;
            // A constant downward step of 10 units per second keeps the controller pressed to the
            // ground.
            move.y = -10 * Time.deltaTime;

            if (_controller)
            {
                _controller.Move(move);
            }
        }


        // animate based upon velocity
        if (_actor && _actor.finishedBuilding)
            _actor.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, _game.gameMover.speed);


        if (_avatar)
        {
            // The avatar is placed after the controller moves, so it follows this frame's
            // position.
            _avatar.transform.position = transform.position + avatarOffset;
        }

        UpdateFootSteps();
    }

    //--------------------------------------------------------------------------------
    public bool doFootStepSFX = true;

    /// <summary>
    /// Also used as the fxID of the items added by OverrideFootStepDirtColor, which makes those
    /// items the ones played for dirt.
    /// </summary>
    public string footstepFxID = "collision_dirt_pr";



    void UpdateFootSteps()
    {
        if (_actor && doFootStepSFX && _game.gameMover.speed > 0.0f)
        {
            string fxKey = string.Empty;

            if (_doDirtFootsteps)
                fxKey = footstepFxID;
            else
                fxKey = "collision_wood";

            // Called every moving frame with the key for the current surface.
            _actor.ActorMesh_FootFX.EnableFootFXForCollisionName(fxKey);
        }
    }


    //--------------------------------------------------------------------------------
    // Overrides to the footstep dust particles and prefabs for different areas of the run
    public void OverrideFootStepDirtColor()
    {
        if (_avatar)
        {
            // Inactive FX components are included, and each gets its own copy of
            // footstepDirtObject registered as a new FXItem.
            FX[] fxList = _avatar.GetComponentsInChildren<FX>(true);

            foreach (FX fx in fxList)
            {
                GameObject instance = (GameObject)SharedUtils.Instance(footstepDirtObject);
                instance.name = footstepDirtObject.name;
                instance.transform.parent = fx.transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = Vector3.one;
                instance.transform.localRotation = Quaternion.identity;

                FXItem sampleItem = null;
                for(int i=0; i<fx.fxList.Count; i++)
                {
                    // The snapToGroundCollision setting is copied from an existing
                    // "collision_dirt" item when one exists.
                    if (fx.fxList[i].fxID.CompareTo("collision_dirt") == 0)
                    {
                        sampleItem = fx.fxList[i];
                        break;
                    }
                }

                FXItem fxItem = new FXItem();
                fxItem.fxID = footstepFxID;
                fxItem.gameObject = instance;
                fxItem.particleSystems = new System.Collections.Generic.List<ParticleSystem>();
                ParticleSystem[] particles = instance.GetComponentsInChildren<ParticleSystem>(true);
                foreach (ParticleSystem ps in particles)
                {
                    // Particle systems on any object with the same name as the copy's root are
                    // left out.
                    if (ps.gameObject.name.CompareTo(instance.name) != 0)
                    {
                        fxItem.particleSystems.Add(ps);
                    }
                }

                if (sampleItem != null)
                {
                    fxItem.snapToGroundCollision = sampleItem.snapToGroundCollision;
                }

                // Init runs after all fields are filled, just before the item is added to the FX
                // list.
                fxItem.Init();

                fx.fxList.Add(fxItem);
            }
        }
    }

    //--------------------------------------------------------------------------------
    void OnTriggerEnter(Collider otherCollider)
    {
        // Only colliders with a rigidbody count, and the type is read from the rigidbody's object.
        if (otherCollider.attachedRigidbody)
        {
            GameObject otherObject = otherCollider.attachedRigidbody.gameObject;
            // Hit Obstacle
            PhantomRunObject.PhantomRunObjectType objectType = PhantomRunObject.GetType(otherObject);

            if (objectType == PhantomRunObject.PhantomRunObjectType.Boulder)
            {
                PlayerHit();

                Boulder boulder = otherObject.GetComponent<Boulder>();
                if (boulder)
                {
                    boulder.Explode();
                }
            }
            else if (objectType == PhantomRunObject.PhantomRunObjectType.Wall)
            {
                PlayerHit();

                PhantomWall wall = otherObject.GetComponent<PhantomWall>();
                if (wall)
                {
                    wall.HitByPlayer();
                }
            }
            else if (objectType == PhantomRunObject.PhantomRunObjectType.BridgePit)
            {
                PlayerHit();

                Bridge bridge = otherObject.GetComponentInChildren<Bridge>();
                if (bridge)
                {
                    bridge.OnPlayerHit();
                }
            }
            else if (objectType == PhantomRunObject.PhantomRunObjectType.Gem)
            {
                _game.EarnGems(1);
                // Gems are destroyed, not returned to a pool.
                Destroy(otherObject);
            }
            else if (objectType == PhantomRunObject.PhantomRunObjectType.Proto)
            {
                PlayerHit();

                Proto proto = otherObject.GetComponent<Proto>();
                if (proto)
                {
                    proto.OnHit();
                }
            }
            else if (objectType == PhantomRunObject.PhantomRunObjectType.Bonus)
            {
                BonusObstacle bonusObstacle = otherObject.GetComponent<BonusObstacle>();

                if (bonusObstacle)
                {
                    bonusObstacle.OnPlayerEnter();
                }
            }
            else if (objectType == PhantomRunObject.PhantomRunObjectType.HighScorePost)
            {
                HighScoreSignPost highScoreSignPost = otherObject.GetComponent<HighScoreSignPost>();

                if (highScoreSignPost)
                {
                    highScoreSignPost.OnHighScorePostReached();
                }
            }
        }
    }


    //--------------------------------------------------------------------------------
    // Player was hit by a hazard! Flip out and see if you've died!

    public void PlayerHit()
    {
        // Hits at zero health are ignored. A hit during a stumble starts another coroutine, and
        // each one removes health when it finishes.
        if (health > 0)
            StartCoroutine(DoPlayerHit());
    }

    bool _stumbling = false;
    bool _addedHealthWhileStumblingAtFullHealth = false;

    //--------------------------------------------------------------------------------
    IEnumerator DoPlayerHit()
    {
        _stumbling = true;
        doFootStepSFX = false;

        // Obstacle destruction and animation immediately comes
        if (_actor)
            _actor.PlayAnim("Minigame_Stumble", false);

        PhantomRunAudio.PlayAvatarRoll();

        // decrease game speed
        _game.gameMover.speed = Mathf.Max(4.0f, _game.gameMover.speed * 0.5f);

        // The trail starts at 0.1 s, the stumble replays at 0.5 s if the player is still alive,
        // and at 1.1 s the trail and footsteps end and health is applied. Speed was just halved
        // with a floor of 4, so 12 becomes 6 and 6 becomes 4.
        yield return new WaitForSeconds(0.1f);
        // Particle Trail comes in

        _doPlayerTrailFX = true;

        yield return new WaitForSeconds(0.4f);
        if (_actor && health > 0)
            _actor.PlayAnim("Minigame_Stumble", false);


        yield return new WaitForSeconds(0.6f);
        // trail fades

        _doPlayerTrailFX = false;
        doFootStepSFX = true;
        _stumbling = false;

        if (health > 0)
        {
            // Health added at full health during this stumble cancels the pending loss.
            if (!_addedHealthWhileStumblingAtFullHealth)
            {
                health = Mathf.Max(health - 1, 0);

                if (health <= 0)
                {
                    _game.OnPlayerDeath();

                    if (_actor)
                        _actor.PlayAnim("Minigame_FallDown", false);
                }
                else
                {
                    // Speed decrease
                    if (_hitSpeedTimer > 0.0f && _startHitCount > _endHitCount)
                        _hitSpeedTimer = hitSpeedRampTime - _hitSpeedTimer;
                    else
                        _hitSpeedTimer += hitSpeedRampTime;

                    // If a healing ramp was under way, its timer is mirrored so the new ramp
                    // resumes from the current blend. For example, a heal from 2 to 1 with 0.5 s
                    // of a 2 s ramp left sits at 1.25, and the mirrored 1.5 s hit ramp from 1 to 2
                    // also gives 1.25. Otherwise the full ramp time is added, so stacked hits
                    // lengthen it.
                    _endHitCount = _game.startHealth - health;
                    _startHitCount = _endHitCount - 1;
                }


                // Reaching one health switches the mood; AddHealth switches it back.
                if (health == 1)
                {
                    // change to angry PhantomRun environment/mood!
                    _game.ChangeMood(true);
                }
            }
        }

        // Any finished hit consumes the flag, whether or not it removed health.
        _addedHealthWhileStumblingAtFullHealth = false;

        if (_actor)
        {
            _actor.IsMovementAnimation = true;
        }
    }

    //--------------------------------------------------------------------------------
    public void AddHealth(int inHealth)
    {
        // Dead players cannot heal.
        if (health <= 0)
            return;

        if (health == 1)
        {
            // change back to normal mood!
            _game.ChangeMood(false);
        }

        // At full health during a stumble, nothing is added, and the flag makes the pending hit
        // cost no health.
        if (_stumbling && health >= _game.startHealth)
        {
            _addedHealthWhileStumblingAtFullHealth = true;
        }
        else
        {
            // Speed increase
            if (_hitSpeedTimer > 0.0f && _startHitCount < _endHitCount)
                _hitSpeedTimer = hitSpeedRampTime - _hitSpeedTimer;
            else
                _hitSpeedTimer += hitSpeedRampTime;

            _startHitCount = _game.startHealth - health;

            // Health is capped at startHealth. For example, startHealth 3, health 1 and inHealth 1
            // give start 2, health 2 and end 1.
            health = Mathf.Min(health + inHealth, _game.startHealth);
            
            _endHitCount = _game.startHealth - health;
        }
    }

    //--------------------------------------------------------------------------------

    public void OnTutorialPause()
    {
        if (_actor)
            _actor.PauseAnimator();
    }

    public void OnTutorialUnPause()
    {
        if (_actor)
            _actor.UnPauseAnimator();
    }

    //--------------------------------------------------------------------------------
    public void Reset()
    {
        // Stopping coroutines means a stumble in progress never removes its health point.
        StopAllCoroutines();

        if (_actor)
        {
            _actor.IsMovementAnimation = true;
            _actor.SetAnimationTrigger("Movement");
        }


        transform.LookAt(Vector3.right);

        if (_avatar)
        {
            _avatar.transform.position = transform.position + avatarOffset;
            _avatar.transform.LookAt(Vector3.right);
        }

        _doPlayerTrailFX = false;  // stop the ribbon
        playerTrailFX.StopTrailFX();
        _hitSpeedTimer = 0;

        if (playerCaughtFX)
        {
            playerCaughtFX.gameObject.SetActive(false);
        }

        StopCheckpointFX();
    }

    //--------------------------------------------------------------------------------
    public void PlayCaughtFX()
    {
        if (playerCaughtFX)
        {
            playerCaughtFX.gameObject.SetActive(true);
        }
    }

    //--------------------------------------------------------------------------------
    public void PlayCheckpointFX()
    {
        if (checkpointFX)
        {
            // Stopping and clearing first makes a repeated checkpoint replay from the start.
            if (checkpointFX.isPlaying)
            {
                StopCheckpointFX();
            }
            checkpointFX.Play();
            PhantomRunAudio.PlayMagicSymbol();
        }
    }

    //--------------------------------------------------------------------------------
    public void StopCheckpointFX()
    {
        if (checkpointFX)
        {
            // Clear removes live particles at once, and Stop halts further emission.
            checkpointFX.Clear();
            checkpointFX.Stop();
        }
    }
}
