using UnityEngine;

/// <summary>
/// Shakes cameraObj each time this object is activated (an effect that jolts the camera when it
/// appears).
/// </summary>
public class OnActivateCameraShake : MonoBehaviour
{
	public GameObject cameraObj;
	public float duration = 0.5f;
	public float intensity = 0.1f;
	public Vector3 axisScale = Vector3.zero;
	public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);

	private void OnEnable()
	{
		if (cameraObj != null)
		{
			ObjectShaker.Shake(cameraObj, duration, intensity, axisScale, curve);
		}
	}
}
