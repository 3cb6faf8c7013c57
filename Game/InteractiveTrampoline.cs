/*
 * Hands out a fresh copy of a bounce for each use, choosing SuperBounce while a hold or drag touch
 * is active. Each copy plays its audio at the given position and then yields a curve offset over
 * bounceTime.
 */
using UnityEngine;


public class InteractiveTrampoline : ManagedBehaviour
{
	public TrampolineBounce Bounce;
	public TrampolineBounce SuperBounce;
	
	public TrampolineBounce GetBounce(Vector3 inPosition)
	{
		if (TouchManager.instance != null &&
			TouchManager.instance.CurrentHoldOrDragTouch)
		{
			return SuperBounce.Clone(inPosition);
		}
		
		return Bounce.Clone(inPosition);
	}
}

[System.Serializable]
public class TrampolineBounce
{
	public AnimationCurve	bounceAnimationCurve;
	public float			bounceTime = 1;
	public CoreAudioSource	onBounceAudio;
	
	private float			_bounceTimeCur;
	
	public float GetCurrentOffset()
	{
		if (_bounceTimeCur > 0)
		{
			_bounceTimeCur -= Time.deltaTime;
			// Example: with bounceTime 1 and 0.25 s left, the curve is sampled at 0.75. Each call
			// also advances time, so call it once per frame.
			float curveTime = 1f - (_bounceTimeCur / (bounceTime));
			return bounceAnimationCurve.Evaluate(curveTime);
		}
		else
		{
			return 0;
		}
	}
	
	public TrampolineBounce Clone(Vector3 inPosition)
	{
		// MemberwiseClone is shallow, so the curve and audio source are shared with the template.
		TrampolineBounce ret = this.MemberwiseClone() as TrampolineBounce;
		
		if (ret.onBounceAudio != null)
		{
			ret.onBounceAudio.PlayAtPosition(inPosition);
		}
		ret._bounceTimeCur = ret.bounceTime;
		
		return ret;
	}
}
