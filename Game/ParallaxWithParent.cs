/*
 * Moves this object against its parent's world motion, scaled by parallaxRate, so it drifts at a
 * different rate from the parent.
 */
using UnityEngine;

public class ParallaxWithParent : MonoBehaviour
{
	public float parallaxRate;
	public bool loop;
	public float loopDistance;

	Vector3 _lastParentPosition;
	Vector3 _startingLocalPos;

	Transform parent;
		
	void Update()
	{
		// Captures the parent and the starting positions on the first frame a parent exists.
		if (parent == null && transform.parent != null)
		{
			parent = transform.parent;
			_lastParentPosition = parent.position;
			_startingLocalPos = transform.localPosition;
		}

		if (parent == null)
		{
			return;
		}

		Vector3 delta = parent.position - _lastParentPosition;
		// Example: if the parent moves 2 units in x and the rate is 0.5, local x drops by 1.
		delta *= parallaxRate;
		Vector3 tpos = transform.localPosition;
		tpos -= delta;
		transform.localPosition = tpos;
				
		_lastParentPosition = parent.position;

		// Snaps back to the start once drift reaches loopDistance, when loop is set.
		if (loop && Vector3.Distance(transform.localPosition, _startingLocalPos) >= loopDistance)
		{
			transform.localPosition = _startingLocalPos;
		}
	}
}
