/*
 * Points an on-screen arrow toward a target while that target is outside the player camera's view
 * and tracking is on. Each managed update tests the target's box collider bounds against the
 * camera frustum and compares the result with the previous frame. Leaving view reveals the arrow
 * and returning to view hides it. SetTarget must be called before tracking so the collider is
 * cached; a target without one always counts as not visible.
 */
using UnityEngine;


public class PeckTracker : ManagedBehaviour
{
	public Transform rightHolder;
	public Transform leftHolder;
	public GameObject tracker;
	public Transform pointer;
	public TweenScale tween;
	public float rotateSpeed = 8f;

	private Transform _target;
	private BoxCollider _targetCollider;
	private Plane[] _cameraPlanes;
	private bool _isTracking = false;
	/// <summary>
	/// Starts true so the first frame with the target out of view counts as a transition and
	/// reveals the arrow.
	/// </summary>
	private bool _visibleLastFrame = true;
	private bool _visibleNow = false;


	public override void MUpdate()
	{
		if(_isTracking)
		{
			_visibleNow = TargetIsVisible();

			if(_visibleNow == false)
			{
				// Only the visible-to-hidden transition reveals the arrow; while the target stays
				// hidden, the pointer just keeps turning.
				if(_visibleLastFrame == true)
				{
					RevealTracker();
					RotateToTarget(true);
				}
				else
				{
					RotateToTarget(true);
				}
			}
			else if(_visibleLastFrame == false)
			{
				HideTracker();
			}

			_visibleLastFrame = _visibleNow;
		}
	}

	private void RotateToTarget( bool inInstant)
	{
		if(_target != null && Avatar_Local.instance != null)
		{
			Vector2 dir = new Vector2( Avatar_Local.instance.transform.position.x - _target.position.x,
										Avatar_Local.instance.transform.position.z - _target.position.z);

			// Angle in degrees of the target-to-avatar vector on the ground plane; for example, an
			// avatar at x 0, z 0 and a target at x 0, z 5 give dir (0,-5) and -90 degrees.
			float angle = Mathf.Atan2(dir.y, dir.x) * 180 / 3.1415927f;
			Vector3 rotation = new Vector3(0, 0, angle);
			if(inInstant == true)
			{
				pointer.eulerAngles = rotation;
			}
			else
			{
				pointer.eulerAngles = Vector3.Slerp(pointer.eulerAngles, rotation, Time.deltaTime * rotateSpeed);
			}
		}
	}

	private void RevealTracker()
	{
		if(_target != null)
		{
			// A target on the avatar's positive x side uses the right holder; an equal or smaller
			// x uses the left.
			if(_target.position.x - Avatar_Local.instance.transform.position.x > 0)
			{
				transform.parent = rightHolder;
			}
			else
			{
				transform.parent = leftHolder;
			}

			transform.localPosition = Vector3.zero;

			tween.PlayForward();

			TutorialAudio.PlayFocusArrowSound();
		}
	}

	private void HideTracker()
	{
		tween.PlayReverse();
	}

	private bool TargetIsVisible()
	{
		_cameraPlanes = GeometryUtility.CalculateFrustumPlanes(PlayerCamera.instance.CachedCamera);

		if(_targetCollider != null)
		{
			if(GeometryUtility.TestPlanesAABB(_cameraPlanes, _targetCollider.bounds) == true)
			{
				return true;
			}

			return false;
		}

		return false;
	}

	public void SetTarget( Transform inPeck)
	{
		_target = inPeck;
		_targetCollider = inPeck.GetComponent<BoxCollider>();
	}

	public void ToggleTracking( bool tracking )
	{
		_isTracking = tracking;

		// Turning tracking off while the arrow is shown hides it and resets the flag so the next
		// tracking session can reveal it again.
		if(tracking == false && _visibleLastFrame == false)
		{
			HideTracker();
			_visibleLastFrame = true;
		}
	}
}
