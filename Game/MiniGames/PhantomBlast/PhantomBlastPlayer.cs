/*
 * State for a launched player object: launch angle and power, flags for touch, aiming, movement
 * and respawn, drag-distance and power limits, and references to the aiming arrow, sprites, drag
 * controls and reticle. It also keeps the position and Euler angles of the last shot and a
 * slow-down flag with a percentage.
 */
using MiniGames.PhantomBlast;
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastPlayer : MiniGameObject {
    private PhantomBlastGameManager gameManager;
    private SphereCollider sphereCollider;
    private MeshRenderer meshRenderer;

    public float launchAngle = 0;
    public float launchPower = 0;

    public Rigidbody rbody;
    public bool launch = false;
    public bool hasLaunched = false;
    public bool touchActive = false;
    public bool aimingActive = false;
    public bool isRespawning = false;

    //Aiming
    public bool inverseHorizontalAim = false;
    public Transform aimingArrow;
    public UISprite aimingSprite;
    public UISprite activateSprite;
    public DragAngleAndDistance aimControls;
    public DragAngleAndDistance cameraControls;
    public PhantomBlastAimReticle aimLine;

    public bool isAiming;
    public Transform aimingReticle;	// hide when not aiming
    public float currentCamAimAngle;
    public float lastAimAngle;
    public float diffAimAngle;
    private float lastDragPos;
    public bool isAdjustingCamera = false;
    public float minDragDistance;
    public float maxDragDistance;
    public float maxVelocity;
    public float minLaunchPower;
    public float maxLaunchPower;
    public Vector3 lastShotPosition;
    public Vector3 lastShotEulerAngles;
    public bool isMoving = false;
    private bool slowDown = false;
    private float slowDownPercentage = 0;
}
}
