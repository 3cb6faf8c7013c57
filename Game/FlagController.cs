/*
 * Gives each flag animator a random animation offset and playback speed at startup, so the flags
 * do not wave in step.
 */
using UnityEngine;

public class FlagController : ManagedBehaviour
{
	public Animator[] flags;
	public float delayMin;
	public float delayMax = 1f;
	public float speedMin = 0.8f;
	public float speedMax = 1.2f;	
	
	public override void MStart()
	{
		base.MStart ();
		
		for(int i = 0; i < flags.Length; i++){
			// Empty slots in the array are skipped.
			if(flags[i] == null)
				continue;
			
			float delay = Random.Range(delayMin, delayMax);
			flags[i].SetFloat("Offset", delay);
			float speed = Random.Range(speedMin, speedMax);
			flags[i].SetFloat("Speed", speed);
		}
	}
}
