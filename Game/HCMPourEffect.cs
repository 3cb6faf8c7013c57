/*
 * Shows one pour effect per cocoa choice: StartPour activates the object at the given index and
 * hides every other; an out-of-range index hides all.
 */
using UnityEngine;

public class HCMPourEffect : MonoBehaviour
{
	public GameObject[] pourEffects;

	// ----------------------------------------------
	void Start()
	{
		StopPour ();
	}

	// ----------------------------------------------
	public void StartPour(int inColorIndex)
	{
		for (int a = 0; a < pourEffects.Length; ++a)
		{
			pourEffects [a].SetActive (a == inColorIndex);	
		}
	}

	// ----------------------------------------------
	public void StopPour()
	{
	}
}
