/*
 * Pulses the alpha of this renderer's material colour between minPulse and maxPulse over
 * pulseDuration seconds, either bouncing back and forth or restarting from the low end.
 */
using UnityEngine;

public class HCMPulse : MonoBehaviour
{
	[Range(0f, 1f)]
	public float minPulse = 0f;
	[Range(0f, 1f)]
	public float maxPulse = 0f;
	public float pulseDuration = 1f;
	public bool pingPong = true;
	private Material glowMat;
	private float timer;
	private bool backwards = false;

	// ----------------------------------------------
	private void Start()
	{
		Renderer renderer = GetComponent<Renderer> ();
		glowMat = renderer.material;
	}

	// ----------------------------------------------
	private void Update()
	{
		if (glowMat != null)
		{
			if (pingPong)
			{
				bool doFlip = false;

				if (backwards)
				{
					timer -= Time.deltaTime;

					if (timer <= 0f)
					{
						doFlip = true;
					}
				}
				else
				{
					timer += Time.deltaTime;

					if (timer >= pulseDuration)
					{
						doFlip = true;
					}
				}

				if (doFlip)
				{
					backwards = !backwards;
				}
			}
			else
			{
				timer += Time.deltaTime;

				if (timer >= pulseDuration)
				{
					timer = 0f;
				}
			}

			// In ping-pong mode the timer can pass an end by one frame before it flips, so Clamp01
			// keeps the alpha inside the range.
			float lerp = Mathf.Clamp01 (timer / pulseDuration);

			Color color = glowMat.GetColor ("_Color");
			color.a = Mathf.Lerp (minPulse, maxPulse, lerp);
			glowMat.SetColor ("_Color", color);
		}
	}
}
