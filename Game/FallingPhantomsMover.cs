/*
 * Moves this object toward a target point at constant speed, turns it to face left or right along
 * x, and drives the actor's move-speed animation value and footstep effects from how far it has
 * recently moved. MoveTo sets the start point, end point and duration. Update interpolates between
 * them until the duration runs out, then holds the end point. ClearMove cancels a move by making
 * the current position the target. Start calls ClearMove so Update has a valid target from the
 * first frame.
 */
using UnityEngine;

public class FallingPhantomsMover : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float distanceMovedInterval = .25f;
    /// <summary>
    /// Decaying measure of recent movement, kept between 0 and 1 by Update and used directly as the
    /// animation speed.
    /// </summary>
    public float _distanceMoved;
    public bool doFootStepSFX;

    ActorMesh _actor;
    float _animSpeed = 0f;
    float _currentAnimSpeed = 0f;
    
    /// <summary>
    /// A negative duration means no move is running: the timer is never below zero, so Update takes
    /// the else branch and simply holds _moveToPos.
    /// </summary>
    float _totalMoveTime = -1f;
    float _moveTimer = 0f;
    float _rotationSpeed = 900f;
    
    Vector3 _moveToPos = new Vector3();
    Vector3 _moveFromPos = new Vector3();
    
    Quaternion _lookAtDir = new Quaternion();
    
    void Start ()
    {
        _actor = GetComponent<ActorMesh>();
        
        _currentAnimSpeed = _animSpeed;
        
        ClearMove();
    }
    void Update ()
    {
        Vector3 _prevPos = transform.position;
        
        _moveTimer += Time.deltaTime;
        
        if(_moveTimer < _totalMoveTime)
        {
            float ratio = _moveTimer / _totalMoveTime;
            transform.position = Vector3.Lerp(_moveFromPos, _moveToPos, ratio);
            _animSpeed = 1f;
        }
        else
        {
            _animSpeed = 0f;
            transform.position = _moveToPos;
        }
        
        // Turns at up to 900 degrees per second, so a full left-to-right flip of 180 degrees takes
        // about 0.2 s.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, _lookAtDir, _rotationSpeed * Time.deltaTime);
        
        // Each frame first removes deltaTime/interval of the value, then adds this frame's
        // distance. For example, with an interval of 0.25 and a 0.02 s frame, 8% decays away;
        // moving 5 units/s adds 0.1 per frame, so the value quickly reaches the clamp of 1 and
        // falls back soon after the object stops.
        _distanceMoved -= _distanceMoved * Time.deltaTime / distanceMovedInterval;
        _distanceMoved += Vector3.Distance(transform.position, _prevPos);
        _distanceMoved = Mathf.Clamp01(_distanceMoved);
        
        _currentAnimSpeed = _distanceMoved;
        
        if(_actor && _actor.finishedBuilding)
        {
            _actor.SetAnimationFloat(ActorMesh.AnimationIDMoveSpeed, _currentAnimSpeed);
        }

        if (doFootStepSFX)
        {
            string collisionName = string.Empty;

            // Footstep effects are asked for only once smoothed movement reaches 0.1; below that
            // an empty name is passed.
            if (_currentAnimSpeed >= .1f)
            {
                collisionName = "collision_grass";
            }

            _actor.ActorMesh_FootFX.EnableFootFXForCollisionName(collisionName);
        }
    }
    
    public void MoveTo(Vector3 inPosition)
    {
        // Copies the current z so moves stay in the object's own depth plane.
        inPosition.z = transform.position.z;
        
        _moveToPos = inPosition;
        _moveFromPos = transform.position;
        
        _moveTimer = 0f;
        // Duration is distance over speed, so 10 units at a speed of 5 takes 2 s. A zero-length
        // move gets a duration of 0, and Update snaps straight to the target.
        _totalMoveTime = Vector3.Distance(_moveFromPos, _moveToPos) / moveSpeed;
        
        // Facing changes only when x differs, so a purely vertical move keeps the last facing.
        if(Mathf.Approximately(_moveToPos.x, _moveFromPos.x) == false)
        {
            Vector3 direction = Vector3.right;
        
            // After the negation below, both cases end up with a z component of -0.01. The actor
            // faces left or right with the same slight lean toward negative z rather than exactly
            // side-on.
            if(_moveToPos.x > _moveFromPos.x)
                direction.z -= .01f;
            else
                direction.z += .01f;
            
            if(_moveToPos.x > _moveFromPos.x)
                _lookAtDir = Quaternion.LookRotation(direction);
            else if(_moveToPos.x < _moveFromPos.x)
                _lookAtDir = Quaternion.LookRotation(-direction);
        }
    }
    
    /// <summary>
    /// Pins the target and facing to the current pose and restarts the movement measure, so the
    /// next Update neither moves nor turns the object.
    /// </summary>
    public void ClearMove()
    {
        _moveToPos = transform.position;
        _lookAtDir = transform.rotation;
        
        _moveTimer = 0f;
        _totalMoveTime = -1f;
        
        _distanceMoved = 0f;
    }
}
