/*
 * Animates the machine's light panel: a public sequence value, set by other code, picks one of
 * four looping coroutine patterns for the green lights, a timer fades the main light and the
 * selected cup in after MainLightOn, and the lever lights follow the lever's blend. Update notices
 * a new sequence by comparing it with the last one seen, stops the running pattern and starts the
 * new one, so setting the field is enough to switch. UpdateSelectedCup must run whenever a
 * different cup is chosen so the fade targets its material.
 */
using MiniGames.HotCocoaMachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HCMLights : MonoBehaviour
{
	public enum LightSequence
	{
		None = 0,
		One = 1,
		Two = 2,
		Three = 3,
		Four = 4,
	}

	[Header("Green Lights")]
	public LightSequence sequence;
	/// <summary>
	/// Seconds per step, indexed 0 to 3 for sequences One to Four; needs an entry for the highest
	/// sequence used.
	/// </summary>
	public float[] sequenceBeats;
	public GameObject[] lights;

	[Header("Main Light")]
	public Renderer mainLight;
	public AnimationCurve lightOnCurve;
	public HCMCup selectedCup;
	[Range(0f, 1f)]
	public float cupMinLight = 0f;

	private LightSequence lastSequence = LightSequence.None;

	private Material _mainLightMat;
	private Material _cupMat;
	/// <summary>
	/// Counts down from 1 during the fade-in, sits at 0 once done and at -1 after MainLightOff;
	/// only positive values drive the fade.
	/// </summary>
	private float _mainLightTimer = 0f;

	[Header("Lever Lights")]
	public HCMLever lever;
	public GameObject[] leverLights;
	public bool showLeverLight = false;

	// ----------------------------------------
	private void Start()
	{
		lastSequence = LightSequence.None;
		SetAllLightsVisible (false);

		_mainLightMat = mainLight.material;
		_cupMat = selectedCup.GetCurrentCupMaterial ();
		MainLightOff ();
	}

	// ----------------------------------------
	private void Update()
	{
		if (lastSequence != sequence)
		{
			// Ends the previous pattern first so two patterns never toggle the same lights.
			StopAllCoroutines ();

			switch (sequence)
			{
			case LightSequence.None:
				SetAllLightsVisible (false);
				break;
			case LightSequence.One:
			{
				StartCoroutine (LightSequence1());
				break;
			}
			case LightSequence.Two:
			{
					StartCoroutine (LightSequence2());
				break;
			}
			case LightSequence.Three:
			{
					StartCoroutine (LightSequence3());
				break;
			}
			case LightSequence.Four:
			{
					StartCoroutine (LightSequence4());
				break;
			}
			}

			lastSequence = sequence;
		}

		if (_mainLightTimer > 0f)
		{
			_mainLightTimer -= Time.deltaTime;

			if (_mainLightTimer <= 0f)
			{
				_mainLightTimer = 0f;
			}

			// The curve is sampled at 1 minus the remaining time, so it runs from curve time 0 to
			// 1 over one second.
			float lerp = lightOnCurve.Evaluate (1f - _mainLightTimer);

			Color color = _mainLightMat.GetColor ("_Color");
			color.a = lerp;
			_mainLightMat.SetColor ("_Color", color);

			color = _cupMat.GetColor ("_Color");
			// Remaps curve output so 0 gives cupMinLight and 1 gives white; e.g. cupMinLight 0.2
			// and lerp 0.5 give 0.6.
			float cupColor = cupMinLight + lerp * (1f - cupMinLight);
			color.r = color.g = color.b = cupColor;
			_cupMat.SetColor ("_Color", color);
		}

		// do lever lights
		for (int a = 0; a < leverLights.Length; ++a)
		{
			int goodIndex = 1;

			// Blend below 0.3 lights index 0, above 0.7 index 2, else 1, matching lever blends 0,
			// 0.5 and 1.
			if (lever.LeverBlend < 0.3f)
			{
				goodIndex = 0;
			}
			else if (lever.LeverBlend > 0.7f)
			{
				goodIndex = 2;
			}

			leverLights [a].SetActive (showLeverLight && a == goodIndex);
		}
	}

	// -------------------------------------------------
	private IEnumerator LightSequence1()
	{
		SetAllLightsVisible (false);

		bool doLights = true;
		int lightIndex = 0;

		// One light at a time steps through the array, with an extra dark beat after the last
		// before wrapping.
		while (doLights)
		{
			lights [lightIndex].SetActive (true);

			yield return new WaitForSeconds (sequenceBeats [0]);

			lights[lightIndex].SetActive(false);
			lightIndex = (lightIndex + 1) % lights.Length;

			if (lightIndex == 0)
			{
				yield return new WaitForSeconds (sequenceBeats [0]);
			}
		}

		yield return null;
	}

	// -------------------------------------------------
	private IEnumerator LightSequence2()
	{
		SetAllLightsVisible (true);

		bool doLights = true;
		int lightIndex = 0;

		// The inverse of the first pattern: all lights on, one dark at a time.
		while (doLights)
		{
			lights [lightIndex].SetActive (false);

			yield return new WaitForSeconds (sequenceBeats [1]);

			lights[lightIndex].SetActive(true);
			lightIndex = (lightIndex + 1) % lights.Length;

			if (lightIndex == 0)
			{
				yield return new WaitForSeconds (sequenceBeats [1]);
			}
		}

		yield return null;
	}

	// -------------------------------------------------
	private IEnumerator LightSequence3()
	{
		bool doLights = true;

		// Clears all, waits a beat, then fills the lights one per beat with a sound cue, holds a
		// beat and repeats.
		while (doLights)
		{
			SetAllLightsVisible (false);

			yield return new WaitForSeconds (sequenceBeats [2]);

			HCMAudio.PlayLightsSequence ();

			for (int a = 0; a < lights.Length; ++a)
			{
				lights [a].SetActive (true);

				yield return new WaitForSeconds (sequenceBeats [2]);
			}

			yield return new WaitForSeconds (sequenceBeats [2]);
		}
	}

	// -------------------------------------------------
	private IEnumerator LightSequence4()
	{
		HCMAudio.PlayLightsRandomLoop ();

		bool doLights = true;
		int counter = 0;

		while (doLights)
		{
			for (int a = 0; a < lights.Length; ++a)
			{
				lights [a].SetActive ((a % 2) == (counter % 2));
			}

			yield return new WaitForSeconds (sequenceBeats [3]);

			counter++;
		}
	}

	// -------------------------------------------------
	private void SetAllLightsVisible(bool inVisible)
	{
		for (int a = 0; a < lights.Length; ++a)
		{
			lights [a].SetActive(inVisible);
		}
	}

	// -------------------------------------------------
	public void MainLightOn()
	{
		_mainLightTimer = 1f;
	}

	// -------------------------------------------------
	public void MainLightOff()
	{
		Color color = _mainLightMat.GetColor ("_Color");
		color.a = 0f;
		_mainLightMat.SetColor ("_Color", color);

		if (_cupMat != null)
		{
			color = _cupMat.GetColor ("_Color");
			color.r = color.g = color.b = cupMinLight;
			_cupMat.SetColor ("_Color", color);
		}

		// At -1 Update leaves both materials alone until MainLightOn.
		_mainLightTimer = -1f;
	}

	// -------------------------------------------------
	public void UpdateSelectedCup()
	{
		// Takes the cup's current material and dims it to cupMinLight at once.
		_cupMat = selectedCup.GetCurrentCupMaterial ();

		Color color = _cupMat.GetColor ("_Color");
		color.r = color.g = color.b = cupMinLight;
		_cupMat.SetColor ("_Color", color);
	}

	// -------------------------------------------------
	public void Restart()
	{
		MainLightOff ();
		SetAllLightsVisible (false);
		showLeverLight = false;
	}
}
