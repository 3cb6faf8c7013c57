/*
 * Moves a fish or biped agent around a graph of nav points owned by its hotspot location's nav
 * system. Setup must run first: it stores the tuning and location, sets a height offset from the
 * location's place in its zone, and for a moving agent snaps to the nearest point and faces a
 * random linked one. Each MUpdate then picks a new random linked point once the agent is within
 * pathDetectionRadius of its target, turns toward that point and moves. An agent type of NONE gets
 * its offset but never moves.
 */
using UnityEngine;

public class DenAI : ManagedBehaviour
{
    public enum EAgentType
    {
        NONE,
        FISH,
        BIPED
    }

    [System.Serializable]
    public class AgentInfo
    {
        public EAgentType agentType = DenAI.EAgentType.NONE;
        public float pathDetectionRadius = 3.0f;
        public float positionMovementOffsetY = 1.0f;
        public float acceleration = 1.0f;
        public float speedPosition = 0.6f;
        public float speedRotation = 0.6f;
        public bool autoResetSpeedPosition = false;
        public bool autoResetSpeedRotation = false;
        public bool moveInFacingDirection = true;
        public bool useLerpingSpeedPosition = false;
        public bool useLerpingSpeedRotation = true;
    }

    private DenAI_NavPoint _currentPoint = null;
    public AgentInfo agentInfo = null;
    private HotSpotLocation _hotSpotLocation;
    private float _moveSpeed = 0;
    /// <summary>
    /// Only y is set by Setup; x and z keep whatever the inspector holds, and the offset is added
    /// to every target point.
    /// </summary>
    public Vector3 _offset;

    public void Setup(AgentInfo inAgentInfo, HotSpotLocation inHotSpotLocation = null)
    {
        _hotSpotLocation = inHotSpotLocation;

        agentInfo = inAgentInfo;

        float sizeFactor = 0.2f;
        // With 3 locations in the zone, newY starts at -0.6 and ends at -0.4, -0.2 or 0 for index
        // 0, 1 or 2, so later locations sit higher. A location not in the list ends at 0.
        float newY = -(inHotSpotLocation.hotSpotZone.hotSpotLocations.Length * sizeFactor);
        for (int ii = 0; ii < inHotSpotLocation.hotSpotZone.hotSpotLocations.Length; ii++)
        {
            newY += sizeFactor;

            if (_hotSpotLocation == inHotSpotLocation.hotSpotZone.hotSpotLocations[ii])
            {
                break;
            }
        }

        _offset.y = newY;

        if (agentInfo.agentType == EAgentType.NONE)
            return;

        // Snapping to the nearest point first gives the agent a valid start; it then aims at one
        // of that point's links.
        _currentPoint = GetClosestPoint();

        Vector3 goPos = _currentPoint.transform.position + _offset;
        gameObject.transform.position = goPos;

        _currentPoint = GetRandomNextPoint();
        goPos = _currentPoint.transform.position + _offset;
        gameObject.transform.LookAt(goPos);
    }

    DenAI_NavPoint GetClosestPoint()
    {
        int index = 0;
        // Only points closer than 100 units count; if none is, index 0 is used, so the nav system
        // needs at least one point.
        float lowestDist = 100;
        for (int ii = 0; ii < _hotSpotLocation.denAINavSystem.navPoints.Count; ii++)
        {
            DenAI_NavPoint point = _hotSpotLocation.denAINavSystem.navPoints[ii];

            float distance = Vector3.Distance(gameObject.transform.position, point.transform.position);
            if (distance < lowestDist)
            {
                lowestDist = distance;
                index = ii;
            }

        }

        DenAI_NavPoint newPoint = _hotSpotLocation.denAINavSystem.navPoints[index];
        return newPoint;
    }


    DenAI_NavPoint GetRandomNextPoint()
    {
        int nextIndex = 0;
        // With one link the index stays 0; with no links the check below returns the current
        // point, so the agent keeps its target.
        if (_currentPoint.nextPoints.Count > 1)
        {
            // The int overload of Random.Range excludes its maximum, so passing the count lets
            // any linked point be picked.
            nextIndex = UnityEngine.Random.Range(0, _currentPoint.nextPoints.Count);
        }
        if (nextIndex < 0)
            nextIndex = 0;

        if (nextIndex < _currentPoint.nextPoints.Count)
            return _currentPoint.nextPoints[nextIndex];
        else
            return _currentPoint;
    }

    float GetRemainingDistance()
    {
        float distance = 0;

        // With no target the remaining distance is 0.
        if (_currentPoint != null)
        {
            Vector3 positionWithOffset = _currentPoint.transform.position + _offset;
            distance = Vector3.Distance(gameObject.transform.position, positionWithOffset);
        }
        return distance;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if (agentInfo.agentType == EAgentType.NONE)
            return;

        float remainingDist = GetRemainingDistance();
        // Arriving within the radius, rather than exactly at the point, keeps the agent from
        // circling a target it cannot hit exactly.
        if (remainingDist <= agentInfo.pathDetectionRadius)
        {
            _currentPoint = GetRandomNextPoint();

            if (agentInfo.autoResetSpeedPosition)
                _moveSpeed = 0;
        }

        Rotate();
        Move();
    }

    private void Move()
    {
        if (_currentPoint == null)
            return;

        Vector3 forward = gameObject.transform.TransformDirection(Vector3.forward);
        Vector3 destinationPos = _currentPoint.transform.position + _offset;
        Vector3 heading = destinationPos - gameObject.transform.position;

        float acceleration = 0;
        float dotProduct = Vector3.Dot(forward, heading);
        // When the target is behind the agent in facing mode, it does not move this frame and
        // keeps its speed, leaving Rotate to turn it around first.
        if (dotProduct < 0 && agentInfo.moveInFacingDirection)
        {
            acceleration = -agentInfo.acceleration * 2.0f;
            return;
        }
        else
        {
            acceleration = agentInfo.acceleration;
        }

        _moveSpeed += acceleration * Time.deltaTime;
        // With acceleration 1 and speedPosition 0.6, speed rises by 1 per second and reaches its
        // cap of 0.6 after about 0.6 seconds.
        _moveSpeed = Mathf.Clamp(_moveSpeed, 0, agentInfo.speedPosition);

        float speed = Time.deltaTime * _moveSpeed;
        if (agentInfo.moveInFacingDirection)
        {
            Vector3 targetMoveDestination = gameObject.transform.position;
            // In facing mode the agent steps toward a point one unit ahead, so its path curves as
            // Rotate turns it. Lerp with t = speed over that one unit covers the same distance as
            // MoveTowards.
            targetMoveDestination = gameObject.transform.position + gameObject.transform.forward * 1.0f;

            if (agentInfo.useLerpingSpeedPosition)
            {
                gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, targetMoveDestination, speed);
            }
            else
            {
                gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, targetMoveDestination, speed);
            }
        }
        else
        {
            // Without facing mode the agent slides straight at the target, whatever its rotation.
            gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, destinationPos, speed);
        }

    }

    private void Rotate()
    {
        if (_currentPoint == null)
            return;

        Vector3 destinationPos = _currentPoint.transform.position + _offset;
        Vector3 targetDir = destinationPos - gameObject.transform.position;

        Quaternion rotation = Quaternion.LookRotation(targetDir);
        // With RotateTowards this is a maximum angle in degrees, so a speedRotation of 0.6 turns
        // at most 0.6 degrees per second. With Lerp it is the fraction of the remaining turn
        // covered this frame.
        float speed = Time.deltaTime * agentInfo.speedRotation;
        if (agentInfo.useLerpingSpeedRotation)
        {
            gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, rotation, speed);
        }
        else
        {
            gameObject.transform.rotation = Quaternion.RotateTowards(gameObject.transform.rotation, rotation, speed);
        }
    }

    Vector3 GetPositionOffset(Vector3 inPosition, Vector3 inDir, float inSize)
    {
        var position = inPosition + inDir * inSize;
        return position;
    }

    void OnDrawGizmos()
    {
        // The sphere shows the arrival radius. The line goes to the point itself, without the
        // height offset.
        Gizmos.DrawWireSphere(gameObject.transform.position, agentInfo.pathDetectionRadius);

        if (_currentPoint != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(gameObject.transform.position, _currentPoint.transform.position);
            Gizmos.color = Color.white;
        }
    }
}
