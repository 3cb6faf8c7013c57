/*
 * Turns this object every frame to face lookAtTarget, in Update or LateUpdate as the lateUpdate
 * flag selects.
 */
using UnityEngine;

/// <summary>
/// Smoothly rotate to look at the target.
/// </summary>

public class MiniGameLookAt : MonoBehaviour
{
	public Transform lookAtTarget;
	public bool ignoreY = false;
	public bool lateUpdate = false;
	public bool flipOnY= true;

	void Update()
	{
		if (!lateUpdate) Look();
	}

	void LateUpdate()
	{
		if (lateUpdate) Look();
	}
	
	[ContextMenu("Look At in Editor")]
	void Look()
	{
		if (lookAtTarget == null)
		{
			return;
		}

		Vector3 diff = lookAtTarget.position - transform.position;
		if (ignoreY)
		{
			diff.y = 0.0f;
		}
		transform.LookAt(transform.position + diff);
		if (flipOnY)
		{
			// Half a turn about the local up axis, so the object's back, not its forward axis,
			// ends up facing the target.
			transform.Rotate(0,180,0);
		}
	}
}
