using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A light placed in a level that tints actors standing within its radius (a cheap stand-in for
/// real lights). An actor samples the lights at its position: each light in range adds its colour
/// weighted by how close the actor is; outside every light the tint is white. A light with a
/// pulse speed changes over time, so actors in it resample every frame.
/// </summary>
public class Actor_FakeLight : MonoBehaviour
{
	private static List<Actor_FakeLight> _lights = new List<Actor_FakeLight>();

	public Color color = Color.white;
	public float radius = 5f;
	public float pulseSpeed = 0f;
	public float pulseAmount = 0f;

	private void OnEnable()
	{
		_lights.Add(this);
	}

	private void OnDisable()
	{
		_lights.Remove(this);
	}

	public bool IsAnimated
	{
		get
		{
			return pulseSpeed != 0f && pulseAmount != 0f;
		}
	}

	private Color CurrentColor
	{
		get
		{
			if (!IsAnimated)
			{
				return color;
			}
			float pulse = 1f + Mathf.Sin(Time.time * pulseSpeed) * pulseAmount;
			return new Color(color.r * pulse, color.g * pulse, color.b * pulse, color.a);
		}
	}

	public static void GetColorsForPosition(Vector3 inPosition, out Color outMultColor, out bool outIsAnimated)
	{
		outMultColor = Color.white;
		outIsAnimated = false;

		float totalWeight = 0f;
		Color blended = Color.black;
		for (int i = 0; i < _lights.Count; i++)
		{
			Actor_FakeLight cLight = _lights[i];
			if (cLight == null || cLight.radius <= 0f)
			{
				continue;
			}
			float distance = Vector3.Distance(inPosition, cLight.transform.position);
			if (distance >= cLight.radius)
			{
				continue;
			}
			float weight = 1f - distance / cLight.radius;
			blended += cLight.CurrentColor * weight;
			totalWeight += weight;
			outIsAnimated |= cLight.IsAnimated;
		}

		if (totalWeight > 0f)
		{
			// Blends from white at the edge of the lights toward their weighted colour.
			Color lightColor = blended * (1f / totalWeight);
			outMultColor = Color.Lerp(Color.white, lightColor, Mathf.Clamp01(totalWeight));
		}
	}
}
