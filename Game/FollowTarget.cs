using UnityEngine;

/// <summary>
/// Moves its object after a target each frame, easing toward it at followSpeed (0 snaps).
/// Scooped points a player's head-tracking object at the selected flavour or back at the
/// head-tracking base by setting target; the avatar's look-at follows this object.
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public Transform target;

	public float followSpeed = 5f;

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		if (followSpeed <= 0f)
		{
			transform.position = target.position;
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, target.position, Mathf.Clamp01(followSpeed * Time.deltaTime));
		}
	}
}
