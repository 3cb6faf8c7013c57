/*
 * Drives a three-position lever from drag input: vertical drags step an integer state between 0
 * and 2, and each frame the animator's "Lever" blend eases toward half that state, playing a
 * release sound when the blend crosses set points. OnDragStart, OnDrag and OnDragEnd share the
 * summed drag vector and a moved flag, so a drag must start before its deltas add up. A short drag
 * that never moved the lever gets a second, lower-threshold check when it ends.
 */
using MiniGames.HotCocoaMachine;
using UnityEngine;

public class HCMLever : MonoBehaviour
{
	public Animator animator;
	private bool leverMovedDuringDrag = false;
	[Range (0f, 1f)]
	public float dragThreshold = 0.1f;
	public float leverSpeed = 3f;

	/// <summary>
	/// Read by the game manager to learn the chosen position: 0, 1 or 2.
	/// </summary>
	public int LeverState
	{
		get { return _leverState; }
	}

	public float LeverBlend
	{
		get { return animator.GetFloat ("Lever"); }
	}

	private Vector2 _totalDrag;
	private int _leverState;
	/// <summary>
	/// Screen diagonal in pixels, so drag thresholds are a fraction of screen size.
	/// </summary>
	private float _cachedTotalDist;

	// ------------------------------------------------------
	private void Start()
	{
		_leverState = 0;
		animator.SetInteger ("Lever State", _leverState);
		animator.SetFloat ("Lever", _leverState * 0.5f);

		_cachedTotalDist = new Vector2 (Screen.width, Screen.height).magnitude;
	}

	// ------------------------------------------------------
	private void Update()
	{
		float speed = Time.deltaTime * leverSpeed;
		float currentBlend = animator.GetFloat ("Lever");
		float prevBlend = currentBlend;
		// Target blend is 0, 0.5 or 1 for states 0, 1 and 2; with leverSpeed 3 at 60 fps the blend
		// moves 0.05 per frame, so one step of 0.5 takes about a sixth of a second.
		float targetBlend = _leverState * 0.5f;

		if (currentBlend < targetBlend)
		{
			currentBlend = Mathf.Min (currentBlend + speed, targetBlend);

			PlayLeverSound (prevBlend, currentBlend, true);
		}
		else
		{
			currentBlend = Mathf.Max (currentBlend - speed, targetBlend);
			PlayLeverSound (prevBlend, currentBlend, false);
		}

		animator.SetFloat ("Lever", currentBlend);
	}

	// ------------------------------------------------------
	private void PlayLeverSound(float inPrevBlend, float inBlend, bool inAcsending)
	{
		bool play = false;

		if (inAcsending)
		{
			// Each sound fires once per crossing: rising through 0.1 or 0.6, or falling through
			// 0.9 or 0.4, just after the lever leaves a rest position.
			if ((inPrevBlend < 0.1f && inBlend >= 0.1f) || (inPrevBlend < 0.6f && inBlend >= 0.6f))
			{
				play = true;
			}
		}
		else
		{
			if ((inPrevBlend > 0.4f && inBlend <= 0.4f) || (inPrevBlend > 0.9f && inBlend <= 0.9f))
			{
				play = true;
			}
		}

		if (play)
		{
			HCMAudio.PlayLeverRelease ();
		}
	}

	// ------------------------------------------------------
	private void OnDragStart()
	{
		_totalDrag = Vector2.zero;
		leverMovedDuringDrag = false;
	}

	// ------------------------------------------------------
	private void OnDrag(Vector2 inDelta)
	{
		_totalDrag += inDelta;

		HandleDrag (dragThreshold);
	}

	// ------------------------------------------------------
	private void OnDragEnd()
	{
		if (!leverMovedDuringDrag)
		{
			HandleDrag (0.02f);
		}
	}

	// ------------------------------------------------------
	private void HandleDrag(float inThreshold)
	{
		float totalDistance = _totalDrag.magnitude;

		// Example: on a 1920x1080 screen the diagonal is about 2203, so a threshold of 0.1 needs
		// about 220 pixels of drag; upward drag lowers the state, downward raises it.
		if (totalDistance / _cachedTotalDist >= inThreshold)
		{
			if (_totalDrag.y >= 0)
			{
				_leverState--;
			}
			else
			{
				_leverState++;
			}

			_leverState = Mathf.Clamp (_leverState, 0, 2);

			animator.SetInteger ("Lever State", _leverState);

			leverMovedDuringDrag = true;
			// Clearing the sum lets one long drag step the lever again after another threshold's
			// worth of movement.
			_totalDrag = Vector2.zero;
		}
	}
}
