using System.Collections;
using UnityEngine;

/// <summary>
/// Extensions on ParticleSystem: emission rate and start values through the modules, and playing
/// the system's bursts by hand.
/// </summary>
public static class CoreParticleSystemExtensions
{
	public static void SetEmissionRate(this ParticleSystem inSystem, float inRate)
	{
		ParticleSystem.EmissionModule emission = inSystem.emission;
		emission.rateOverTime = inRate;
	}

	public static float GetEmissionRate(this ParticleSystem inSystem)
	{
		return inSystem.emission.rateOverTime.constant;
	}

	public static void SetEmissionEnabled(this ParticleSystem inSystem, bool inEnabled)
	{
		ParticleSystem.EmissionModule emission = inSystem.emission;
		emission.enabled = inEnabled;
	}

	public static void SetStartColor(this ParticleSystem inSystem, Color inColor)
	{
		ParticleSystem.MainModule main = inSystem.main;
		main.startColor = inColor;
	}

	public static void SetStartSize(this ParticleSystem inSystem, float inSize)
	{
		ParticleSystem.MainModule main = inSystem.main;
		main.startSize = inSize;
	}

	/// <summary>
	/// Emits the system's bursts once, each at its time from now: every burst emits its count
	/// (a random count between min and max) cycleCount times, repeatInterval apart.
	/// </summary>
	public static IEnumerator EmitBurstCycle(this ParticleSystem inSystem)
	{
		ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[inSystem.emission.burstCount];
		int count = inSystem.emission.GetBursts(bursts);
		System.Array.Sort(bursts, 0, count, new BurstTimeComparer());

		float startTime = Time.time;
		for (int i = 0; i < count; i++)
		{
			ParticleSystem.Burst burst = bursts[i];
			int cycles = Mathf.Max(1, burst.cycleCount);
			for (int c = 0; c < cycles; c++)
			{
				float at = startTime + burst.time + c * burst.repeatInterval;
				while (Time.time < at)
				{
					yield return null;
				}

				if (inSystem == null)
				{
					yield break;
				}

				int emit = Mathf.RoundToInt(Random.Range(burst.count.constantMin, burst.count.constantMax));
				inSystem.Emit(emit);
			}
		}
	}

	/// <summary>
	/// Starts EmitBurstCycle on inRunner.
	/// </summary>
	public static void EmitBursts(this ParticleSystem inSystem, MonoBehaviour inRunner)
	{
		if (inSystem == null || inRunner == null)
		{
			return;
		}
		inRunner.StartCoroutine(inSystem.EmitBurstCycle());
	}

	private class BurstTimeComparer : System.Collections.Generic.IComparer<ParticleSystem.Burst>
	{
		public int Compare(ParticleSystem.Burst inA, ParticleSystem.Burst inB)
		{
			return inA.time.CompareTo(inB.time);
		}
	}
}
