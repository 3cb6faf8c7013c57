/*
 * Keeps this object at a fixed offset from a target after each frame's updates, optionally locking
 * height and depth to the target values captured in SetTarget.
 */
using UnityEngine;

public class PhantomRunCamera : MonoBehaviour
{
    public Transform target;
    public Vector3 cameraOffset;
    [Space( 8 )]
    public bool followY;
    public bool followZ;

    float _originalTargetY = 0;
    float _originalTargetZ = 0;

    void Awake()
	{
		gameObject.SetActive( false );
    }

	void LateUpdate()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		if( !target )
			return;

		Vector3 calcPos = target.position;
		// Locked axes use the values taken in SetTarget. If target is assigned directly instead,
		// they stay 0.
		if( !followY )
			calcPos.y = _originalTargetY;
		if( !followZ )
			calcPos.z = _originalTargetZ;

		calcPos += cameraOffset;

		if( target )
			transform.position = calcPos;
	}

	public void SetTarget( Transform inTarget )
	{
		target = inTarget;
		_originalTargetY = inTarget.position.y;
		_originalTargetZ = inTarget.position.z;
	}
}
