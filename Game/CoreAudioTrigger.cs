/*
 * On trigger entry, stops sourceToStop if set, then plays audioSource with default settings unless
 * it is already playing.
 */
using UnityEngine;
using DG.DeInspektor.Attributes;

[AddComponentMenu("Audio/CoreAudioTrigger"), ManagedBehaviourManager("CoreAudioManager")]
public class CoreAudioTrigger : ManagedBehaviour {
	
	public CoreAudioSource audioSource;
	public CoreAudioSource sourceToStop;
	
	public CoreAudioTrigger()
	{
		
	}
	
	#region Monobehavior Overrides
	public override void MOnEnable()
	{
		base.MOnEnable();
	}

	private void OnTriggerEnter(Collider otherCollider)
	{
		if(sourceToStop != null)
		{
			sourceToStop.Stop();
		}

		// IsPlaying ignores clones still pending a clip load, so repeated entries can queue
		// another play.
		if(audioSource != null && !audioSource.IsPlaying)
		{
			audioSource.Play();
		}
	}
	#endregion
}
