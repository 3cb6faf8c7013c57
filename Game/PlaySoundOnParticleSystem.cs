/*
 * Plays sounds tied to a particle system: a start sound when its live particle count rises above
 * zero, optionally replayed while particles remain, and a collision sound at the first contact
 * point reported for a hit object. MOnEnable locates the particle system once and creates the
 * reusable collision list that MUpdate and OnParticleCollision then read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ParticleSystem))]
[AddComponentMenu("Audio/PlaySoundOnParticleSystem")]

[ManagedBehaviourManagerAttribute("CoreAudioManager")]
public class PlaySoundOnParticleSystem:ManagedBehaviour
{
    private ParticleSystem _particleSystem;
    private List<ParticleCollisionEvent> _particleSystemCollisionEvents;
    public CoreAudioSource emitStartSound;
    public CoreAudioSource emitStopSound;
    public CoreAudioSource emitCollisionSound;

    public bool isContinuous;
    public int _soundsAtOneTime = 1;

	private bool _wasEmitting = false;

    public override void MOnEnable()
    {
        base.MOnEnable();
        
        if (this._particleSystem == null)
        {
            // The search starts at this object, so the required ParticleSystem here comes first;
            // inactive ones are included.
            ParticleSystem[] particleSystem = gameObject.GetComponentsInParent<ParticleSystem>(true);
            _particleSystem = particleSystem[0];
            _particleSystemCollisionEvents = new List<ParticleCollisionEvent>();
        }
    }

    #region MUpdate
    public override void MUpdate()
    {
        base.MUpdate();

        if (this._particleSystem == null)
        {
            return;
        }

        bool emits = _particleSystem.particleCount > 0;

        if (emitStartSound != null)
        {
            if (emits)
            {
                // With isContinuous off, the sound plays only on a frame where the count goes from
                // zero to non-zero; with it on, it also restarts whenever it finishes while
                // particles exist.
                if (!_wasEmitting || (isContinuous && !emitStartSound.IsPlaying))
                {
                    emitStartSound.Play();
                }
            }
        }

		// Stored after the check, so the next frame compares against this frame's state.
		_wasEmitting = emits;
    }
    #endregion

	#region OnParticleCollision
	private void OnParticleCollision(GameObject inGameObject)
	{
		ParticlePhysicsExtensions.GetCollisionEvents(_particleSystem, inGameObject, _particleSystemCollisionEvents);

		if (emitCollisionSound != null)
		{
			// Only the first collision event positions the sound; any others from the same object
			// are ignored.
			emitCollisionSound.transform.position = _particleSystemCollisionEvents[0].intersection;
			emitCollisionSound.Play();
		}
	}
	#endregion
}
