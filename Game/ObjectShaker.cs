using UnityEngine;

/// <summary>
/// Shakes an object (usually a camera) around its resting position for a while. The offset each
/// frame is random within intensity on every axis plus the per-axis scale, times the curve value
/// at the elapsed fraction of the duration. A new shake on the same object replaces the old one;
/// the object is put back where it was when the shake ends or is stopped.
/// </summary>
public class ObjectShaker : MonoBehaviour
{
	private float _duration;
	private float _elapsed;
	private float _intensity;
	private Vector3 _axisScale;
	private AnimationCurve _curve;
	private Vector3 _restPosition;

	public static ObjectShaker Shake(GameObject inObject, float inDuration, float inIntensity, Vector3 inAxisScale, AnimationCurve inCurve)
	{
		if (inObject == null)
		{
			return null;
		}

		ObjectShaker cShaker = inObject.GetComponent<ObjectShaker>();
		if (cShaker == null)
		{
			cShaker = inObject.AddComponent<ObjectShaker>();
			cShaker._restPosition = inObject.transform.localPosition;
		}
		else if (cShaker.enabled == false)
		{
			cShaker._restPosition = inObject.transform.localPosition;
		}

		cShaker._duration = inDuration;
		cShaker._elapsed = 0f;
		cShaker._intensity = inIntensity;
		cShaker._axisScale = inAxisScale;
		cShaker._curve = inCurve;
		cShaker.enabled = true;
		return cShaker;
	}

	public static void StopShake(GameObject inObject)
	{
		if (inObject == null)
		{
			return;
		}

		ObjectShaker cShaker = inObject.GetComponent<ObjectShaker>();
		if (cShaker != null)
		{
			cShaker.Stop();
		}
	}

	private void Stop()
	{
		if (enabled)
		{
			transform.localPosition = _restPosition;
			enabled = false;
		}
	}

	private void Update()
	{
		_elapsed += Time.deltaTime;
		if (_elapsed >= _duration)
		{
			Stop();
			return;
		}

		float strength = _curve != null ? _curve.Evaluate(_duration > 0f ? _elapsed / _duration : 1f) : 1f;
		Vector3 offset = new Vector3(
			Random.Range(-1f, 1f) * (_intensity + _axisScale.x),
			Random.Range(-1f, 1f) * (_intensity + _axisScale.y),
			Random.Range(-1f, 1f) * (_intensity + _axisScale.z));
		transform.localPosition = _restPosition + offset * strength;
	}
}
