/*
 * Serializable timed effect. IsInRange reports whether fireTime lies within a closed time window.
 * Fire spawns the particle prefab under positionTransform, or under the actor's transform when
 * that is unset, plays slideSound only for a local actor, and destroys the spawned object once all
 * its particle systems have stopped.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InteractiveSlideEffect
{
    public float fireTime;
    public Transform positionTransform;
    public GameObject particlePrefab;
    public CoreAudioSource slideSound;

    public InteractiveSlideEffect()
    {

    }

    public bool IsInRange(float inPrevTime, float inCurrentTime)
    {
        // Both ends are inclusive: with fireTime 1.0, the windows 0.5–1.0 and 1.0–1.5 both match.
        return (fireTime >= inPrevTime) && (fireTime <= inCurrentTime);
    }

    public void Fire(ActorBase inActor)
    {
        Transform baseTransform = (positionTransform == null) ? inActor.transform : positionTransform;

        if (particlePrefab != null)
        {
            GameObject obj = GameObject.Instantiate(particlePrefab);
            obj.transform.SetParent(baseTransform, false);

            // Destroy after animation
            GCR.instance.StartCoroutine(DestroyWhenFinished(obj));
        }

        if (inActor.IsLocal)
        {
            CoreAudioManager.PlaySound(slideSound);
        }
    }

    IEnumerator DestroyWhenFinished(GameObject inObject)
    {
        ParticleSystem[] particleSystems = inObject.GetComponentsInChildren<ParticleSystem>();
        // Polls once per frame; an object with no particle systems is destroyed on the first pass,
        // and an object destroyed elsewhere ends the loop.
        while(inObject != null)
        {
            bool allDead = true;
            for(int i = 0; i < particleSystems.Length; ++i)
            {
                if (particleSystems[i].IsAlive())
                {
                    allDead = false;
                    break;
                }
            }
            if (allDead) break;
            yield return null;
        }

        GameObject.Destroy(inObject);
    }
}
