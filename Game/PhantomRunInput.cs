/*
 * Turns mouse or touch input into a physical pointer and object interactions for the runner. Each
 * frame the pointer is projected onto a fixed plane and a touchPoint rigidbody is driven toward it
 * by velocity, while a trail and click marker follow through a separate camera. While the button
 * is held, colliders on the MiniGame layer under the pointer are dispatched by type, and pickups
 * or spawned boomseeds are attached to touchPoint with a HingeJoint. The joint is dropped when the
 * button is released or the pointer leaves the screen.
 */
using UnityEngine;

using MiniGames;
using MiniGames.PhantomRunner;

public class PhantomRunInput : MonoBehaviour
{
    public GameObject touchPoint;
    public float touchPointFollowSpeed = 5.0f;
    /// <summary>
    /// With these defaults the plane n·p + d = 0 is z = 0.5, since normal -forward and distance 0.5
    /// give -z + 0.5 = 0.
    /// </summary>
    public Vector3 touchPlaneNormal = -Vector3.forward;
    public float touchPlaneDistance = 0.5f;
    public float touchFireDuration = 1.5f;

    [Header("Touch Trail")]
    public GameObject          touchTrailObj;
    public Camera              touchTrailCamera;
    public TrailRenderer       touchTrail;
    public ShaderColorHelper   clickObj;
    public ParticleSystem      touchFireTrail;
 
    private PhantomRunGameManager _game;       //Game Ref
    private Camera     _gameCamera;            //Camera used for ray cast

    private Vector3    _touchWorldPos;
    private Rigidbody  _touchPointRB;   //Rigidbody of the touch point
    /// <summary>
    /// At most one joint is kept; it lives on the held object and connects to _touchPointRB.
    /// </summary>
    private HingeJoint _pickUpJoint;  //Joint being used to pick up objects
    private Plane      _touchPlane;     //Plane used to raycast against
    private float      _cachedTrailTime;
    /// <summary>
    /// OnFire is true while this is above 0; turning the effect off sets it to -1.
    /// </summary>
    private float      _onFireTimer;

    public bool OnFire => _onFireTimer > 0;

    public GameObject PickedUpObject => _pickUpJoint == null ? null : _pickUpJoint.gameObject;

    // Use this for initialization
    void Start()
    {
        _game = MiniGameBase<PhantomRunGameManager,PhantomRunData>.instance;

        if(_game && _game.gameCamera) 
        {
            _gameCamera = _game.gameCamera.GetComponent<Camera>();
        }

        // Cached because a press frame sets the trail time to 0, and later held frames restore
        // this value.
        _cachedTrailTime = touchTrail.time;

        _touchPointRB = touchPoint.GetComponent<Rigidbody>();

        _touchWorldPos = Vector3.zero;

        _touchPlane = new Plane(touchPlaneNormal, touchPlaneDistance);

        touchFireTrail.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        // While paused the pointer visuals are hidden and the frame ends early, so joint release
        // and the fire timer wait until unpause.
        if (_game.IsPaused())
        {
            touchTrailObj.SetActive(false);
            clickObj.gameObject.SetActive(false);
            return;
        }
        else
        {
            touchTrailObj.SetActive(true);
            clickObj.gameObject.SetActive(true);
        }

        // Marks that a held object should be dropped this frame; set when the button is up, the
        // pointer is off screen, or on the release frame.
        bool releaseCageNextMouseUp = false;

        //Mover the controller if clicking, and is inside of screen
        if (Input.GetMouseButton(0) && SharedUtils.PointOnScreen(Input.mousePosition))
        {
            Ray touchRay = _gameCamera.ScreenPointToRay(Input.mousePosition);

            float rayDistanceFromCam;
            if (_touchPlane.Raycast(touchRay, out rayDistanceFromCam))
            {
                _touchWorldPos = touchRay.GetPoint(rayDistanceFromCam);
            }

            // On the first held frame the touch point is placed directly at the pointer with zero
            // velocity instead of being pulled there.
            if(touchPoint.activeSelf == false)
            {
                touchPoint.transform.position = _touchWorldPos;
                touchPoint.SetActive(true);
                _touchPointRB.velocity = Vector3.zero;
            }
            else
            {
                //Controller moves with finger. The magnitude of dist between finger and 
                //finger is limited between 0-1 and used to scale the velocity.
                Vector3 dist         = _touchWorldPos - touchPoint.transform.position;
                // Pull strength grows with distance up to 1 unit: a gap of 0.5 with follow speed 5
                // gives velocity gap × 2.5, while any gap of 1 or more gives gap × 5. The mover's
                // speed is added along x so the touch point keeps pace with the run.
                float  distMagnitude = (dist.magnitude >= 1.0f) ? 1.0f : dist.magnitude;

                _touchPointRB.velocity = (dist * (touchPointFollowSpeed * distMagnitude)) + (Vector3.right * _game.gameMover.speed);
            }

            if(touchTrailObj && touchTrailCamera)
            {
                Ray trailRay = touchTrailCamera.ScreenPointToRay(Input.mousePosition);

                float trailDistanceFromCam;
                if (_touchPlane.Raycast(trailRay, out trailDistanceFromCam))
                {
                    Vector3 worldPos = trailRay.GetPoint(trailDistanceFromCam);

                    // On the press frame the trail length is set to zero and the click marker is
                    // placed and faded instead of moving the trail.
                    if(Input.GetMouseButtonDown(0))
                    {
                        touchTrail.time = 0;
                        clickObj.gameObject.transform.position = worldPos;
                        clickObj.Fade();
                    }
                    else
                    {
                        touchTrail.time = _cachedTrailTime;
                        touchTrailObj.transform.position = worldPos;
                    }
                }
            }
        }
        else
        {
            releaseCageNextMouseUp = true;
            // Hiding the touch point means the next press re-places it directly under the pointer.
            touchPoint.SetActive(false);
        }

        //Cage Touch Check
        if(Input.GetMouseButton(0))    
        {
                int miniGameMask = LayerMask.GetMask("MiniGame"); //only check the minigame layer

                Ray           camRay     = _gameCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit[]  raycastHit = Physics.RaycastAll(camRay, 100.0f, miniGameMask);
                // Reset every frame, so at most one pickup is grabbed per press even when several
                // tagged colliders are hit.
                GameObject    currentPickup = null;

                foreach(RaycastHit hit in raycastHit)
                {
                    // displayNico is true only on the press frame and is passed on as
                    // onTouchBegin; held frames still dispatch every hit with it false.
                    bool displayNico = false;
                    GameObject hitObject = hit.collider.gameObject;

                    if (Input.GetMouseButtonDown(0))     //On Mouse down
                    {
                        displayNico = true;

                        if(currentPickup == null)
                        {
                            //Check for Pickup
                            if (hitObject.CompareTag("MiniGame_Pickup"))
                            {
                                // The grabbed object is the collider's attached rigidbody, which
                                // can differ from the hit collider's own object.
                                currentPickup = hit.collider.attachedRigidbody.gameObject;

                                //disable kinematic
                                Rigidbody rb       = currentPickup.GetComponent<Rigidbody>();
                                // Made non-kinematic and unparented so the joint can move it
                                // freely.
                                rb.isKinematic     = false;

                                //Orphan parent to move independantly
                                currentPickup.transform.parent = null;

                                //touch point
                                Vector3 localHitPoint   = rb.transform.InverseTransformPoint(hit.point);
                                //Calculate offset
                                Vector3 actorToHitPoint = hit.point - currentPickup.transform.position;
                                
                                //Move to prevent hitch as its picked up
                                currentPickup.transform.position = touchPoint.transform.position - actorToHitPoint;

                                //If was picking up, destroy the joint
                                if(_pickUpJoint != null)
                                {
                                    Destroy(_pickUpJoint);
                                }

                                //Create joint
                                _pickUpJoint                  = currentPickup.AddComponent<HingeJoint>();
                                _pickUpJoint.connectedBody = _touchPointRB;
                                // The anchor is the grab point in the object's local space, taken
                                // before the object was moved so that point sits on the touch
                                // point; the axis is the object's forward.
                                _pickUpJoint.anchor        = localHitPoint;
                                _pickUpJoint.axis          = rb.transform.forward;
                            }
                        }
                    }

                    //Interact with the minigame object on mouse down
                    OnMiniGameObjectTouched(hitObject, hit.point, displayNico);
                }
            }

            if(Input.GetMouseButtonUp(0))
            {
                releaseCageNextMouseUp = true;

                // Releasing the button ends the fire effect.
                if(OnFire)
                {
                    SetOnFire(false);
                }
            }

            //Release picked up cage if recognized touch up
            if(releaseCageNextMouseUp && _pickUpJoint != null)
            {
                // Dropping a held object plays the toss sound and removes the joint; the object
                // stays non-kinematic and moves on under physics.
                PhantomRunAudio.PlayBoomseedTossed();

                Destroy(_pickUpJoint);
                _pickUpJoint = null;
            }

            //Fire timer for visuals
            if(_onFireTimer > 0)
            {
                // Counts down by frame time and turns the effect off once it reaches 0.
                _onFireTimer -= Time.deltaTime;

                if(_onFireTimer <= 0)
                {
                    SetOnFire(false);
                }
            }
    }

    private void OnMiniGameObjectTouched(GameObject inObject, Vector3 inTouchPos, bool onTouchBegin)
    {

        PhantomRunObject.PhantomRunObjectType type = PhantomRunObject.GetType(inObject);

        //check if object has type. If not then attempt to get type from its parent
        Collider parentCheck = inObject.GetComponent<Collider>();
        // When the hit object has no type, the lookup retries on the object of its collider's
        // attached rigidbody, so child colliders resolve to their body.
        if (type == PhantomRunObject.PhantomRunObjectType.None && parentCheck != null && parentCheck.attachedRigidbody != null)
        {
            inObject = parentCheck.attachedRigidbody.gameObject;

            type = PhantomRunObject.GetType(inObject);
        }

        // Cage, Wall, BoomseedTree and EyePopper react only on the press frame; Watcher and Proto
        // are touched on every held frame. Proto gets the screen position, the others the world
        // hit point.
        switch (type)
        {
            case PhantomRunObject.PhantomRunObjectType.Cage:
                {

                    Cage cage = inObject.GetComponent<Cage>();
                    if(cage && onTouchBegin)
                    {
                        cage.OnCagePressed();
                    }

                } break;

            case PhantomRunObject.PhantomRunObjectType.Watcher:
                {
                    Watcher watcher = inObject.GetComponent<Watcher>();
                    if(watcher)
                    {
                        watcher.OnTouch(inTouchPos);
                    }

                } break;

            case PhantomRunObject.PhantomRunObjectType.Wall:
                {

                    PhantomWall wall = inObject.GetComponent<PhantomWall>();
                    if(wall && onTouchBegin)
                    {
                        wall.OnWallPressed();
                    }

                } break;

            case PhantomRunObject.PhantomRunObjectType.Proto:
                {

                    Proto proto = inObject.GetComponent<Proto>();
                    if(proto)
                    {
                        proto.OnTouch(Input.mousePosition);
                    }

                } break;

            case PhantomRunObject.PhantomRunObjectType.BoomseedTree:
                {
                    BoomSeedTree tree = inObject.GetComponent<BoomSeedTree>();
                    if(tree && onTouchBegin)
                    {
                        //Do nothing if already holding a wand
                        if(_pickUpJoint != null)
                        {
                            // This break leaves the switch, so holding an object blocks spawning
                            // another.
                            break;
                        }

                        // The new boomseed spawns at the touch point and is attached at once.
                        GameObject boomseed = tree.SpawnBoomseed(touchPoint.transform.position);
                        PickUpSpawnedBoomseed(boomseed);
                    }

                } break;

            case PhantomRunObject.PhantomRunObjectType.EyePopper:
                {

                    EyePopper eyePopper = inObject.GetComponent<EyePopper>();
                    if(eyePopper && onTouchBegin)
                    {
                        eyePopper.EyePoked(inTouchPos);
                    }

                } break;
        }
    }

    /// <summary>
    /// Links the spawned boomseed to the touch point, treating it as if it was a cage that was clicked
    /// </summary>
    private void PickUpSpawnedBoomseed(GameObject inBoomseed)
    {
        //disable kinematic
        inBoomseed.GetComponent<Rigidbody>().isKinematic = false;

       //Orphan parent to move independantly
        inBoomseed.transform.parent = null;
   
        //If was picking up, destroy the joint
        if(_pickUpJoint != null)
        {
            Destroy(_pickUpJoint);
        }

        //Create joint
        _pickUpJoint                  = inBoomseed.AddComponent<HingeJoint>();
        _pickUpJoint.connectedBody = _touchPointRB;
        // Anchored at the boomseed's origin, unlike pickups, which are held at the grab point.
        _pickUpJoint.anchor        = Vector3.zero;
        _pickUpJoint.axis          = inBoomseed.transform.forward;
    }

    private void SetOnFire(bool onFire)
    {
        // Calls on the press frame are ignored for both on and off.
        if(Input.GetMouseButtonDown(0)) //first frame doesnt count
        {
            return;
        }

        // Already burning: only the timer is refreshed.
        if(onFire && _onFireTimer > 0)
        {
            _onFireTimer = touchFireDuration;
            return;
        }

        if(onFire)
        {
            _onFireTimer = touchFireDuration;

            // The effect is cleared, reparented to the trail object at its origin, and toggled
            // inactive then active before Play so it starts fresh at the pointer.
            touchFireTrail.Clear();
            touchFireTrail.gameObject.SetActive(false);
            touchFireTrail.gameObject.transform.parent = touchTrailObj.transform;
            touchFireTrail.gameObject.transform.localPosition = Vector3.zero;
            touchFireTrail.gameObject.SetActive(true);

            touchFireTrail.Play();
        }
        else
        {
            // Turning off sets the timer negative and detaches the effect from the trail so it no
            // longer follows the pointer while it stops.
            _onFireTimer = -1;
           
            touchFireTrail.Stop();
            touchFireTrail.gameObject.transform.parent = null;
        }
    }
}
