/*
 * Restarts any spline walker whose collider enters this object's trigger box.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SplineWalkerBlocker : MonoBehaviour
{
	void OnTriggerEnter(Collider inOther)
	{
		BezierSplineWalker bsw = inOther.GetComponent<BezierSplineWalker>();

		if(bsw != null)
		{
			bsw.Restart();
		}

	}
}
