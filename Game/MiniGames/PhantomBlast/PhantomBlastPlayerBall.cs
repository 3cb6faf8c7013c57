/*
 * State for the player ball: physics body, launch, respawn and aiming flags, a velocity cap, and
 * the last shot pose. It also holds data for turning the world around the ball: layers to hit,
 * rotate speed and maximum, the last position and the move direction.
 */
using MiniGames.PhantomBlast;
using UnityEngine;

namespace MiniGames.PhantomBlast {
public class PhantomBlastPlayerBall : MiniGameObject {
    private PhantomBlastGameManager gameManager;
    private SphereCollider sphereCollider;
    private MeshRenderer meshRenderer;

    public Rigidbody rbody;
    public bool isRespawning = false;
    public bool hasLaunched = false;
    public float maxVelocity;
    public bool isAiming;

    //Following ELLIPSE, Aiming
    public Vector3 lastShotPosition;
    public Vector3 lastShotEulerAngles;
    public bool isMoving = false;
    private bool slowDown = false;
    private float slowDownPercentage = 0;

    // rotation logic
    public LayerMask layersToHit;
    public bool isColliding = false;
    public float worldRotateSpeed;
    public float worldRotateMaxSpeed;
    public Vector3 lastPosition;
    public Vector3 moveDirection;
}
}
