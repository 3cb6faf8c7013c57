/*
 * Drives one social object that switches relative to the active state it had when first activated.
 * Activate records that state once and inverts it. Disabling runs Deactivate, which stops the
 * start and loop sounds, plays the destroy sound and restores the recorded state. That restore
 * happens immediately or, through a coroutine on GCR.instance, once particles and sounds finish.
 * Enabling plays the object's Animation and sounds and stores the Animator's current clip length
 * in Time.
 */
using UnityEngine;
using System.Collections;

public class InteractiveSocialObject : ManagedBehaviour
{
    /// <summary>
    /// Active state captured on the first Activate; startedOnSet keeps later calls from overwriting
    /// it.
    /// </summary>
    bool startedOn = false;
    bool startedOnSet = false;
    
    float time;
    /// <summary>
    /// Value Time takes on enable when the Animator reports no clip and no earlier length was
    /// stored.
    /// </summary>
    const float originalTime = float.MaxValue;
    public float Time
    {
        get
        {
            return time;
        }
        set
        {
            time = value;
        }
    }

    /// <summary>
    /// -1 means no Animator clip length has been recorded yet.
    /// </summary>
    float animatorTime = -1;

	public CoreAudioSource onStartSound = null;
    public CoreAudioSource onLoopSound = null;
    public CoreAudioSource onDestroySound = null;

    public bool waitForParticleToDie = true;
    public bool waitForAudios = true;
    public bool ToggleObject = true;

    public override void MStart ()
    {
		base.MStart();
    }
    
	override public void MOnDisable()
	{
		base.MOnDisable();
        Deactivate();
    }

	override public void MOnEnable()
	{
		base.MOnEnable();
        Animator animator = gameObject.GetComponent<Animator>();
        if (animator != null)
        {
            time = originalTime;
            if (animatorTime != -1)
            {
                Time = time = animatorTime;
            }

            AnimatorClipInfo[] animationClips = animator.GetCurrentAnimatorClipInfo(0);
            if (animationClips.Length > 0)
            {
                AnimationClip animationClip = animationClips[0].clip;
                // A clip found now overrides any previous value and is kept for Activate to reuse.
                animatorTime = Time = time = animationClip.length;
            }
        }

        Animation anim = gameObject.GetComponent<Animation>();
        if (anim)
        {
            anim.Play();
        }

        CoreAudioManager.PlaySound(onStartSound);
        CoreAudioManager.PlaySound(onLoopSound);
    }

    public virtual void Activate()
    {
        if(!startedOnSet)
        {
            startedOnSet = true;
            startedOn = gameObject.activeInHierarchy;
        }

        if (ToggleObject)
        {
            // Inverts the starting state, so an object that started active is switched off.
            CoreSharedUtils.SetActive(gameObject, !startedOn);

            if (animatorTime != -1)
            {
                Time = time = animatorTime;
            }
        }
    }
    public virtual void Deactivate()
    {
        CoreAudioManager.StopSound(onStartSound);
        CoreAudioManager.StopSound(onLoopSound);
        CoreAudioManager.PlaySound(onDestroySound);
        
        if (ToggleObject)
        {   
            ParticleSystem particles = gameObject.GetComponent<ParticleSystem>();
            if (particles == null)//if we didn't find it on the root object, find any child
            {
                particles = gameObject.GetComponentInChildren<ParticleSystem>();
            }

            if (particles != null && waitForParticleToDie == true)
            {
                particles.Stop();
                // The restore waits max(duration, startLifetime) for particles to die out, then
                // any sound checks in WaitForTime.
                GCR.instance.StartCoroutine(WaitForTime(Mathf.Max(particles.main.duration, particles.main.startLifetime.constant)));
            }
            else if (waitForAudios == true)
            {
                // A short wait so WaitForTime can hold the restore until the start and destroy
                // sounds finish.
                GCR.instance.StartCoroutine(WaitForTime(0.01f));
            }
            else
                CoreSharedUtils.SetActive(gameObject, startedOn);
        }
    }
    /// <summary>
    /// Started on GCR.instance, so it keeps running when Deactivate is reached from MOnDisable
    /// while this object is being disabled.
    /// </summary>
    IEnumerator WaitForTime(float time)
    {
        yield return new WaitForSeconds(time);
        if (waitForAudios == true)
        {
            // Checks once per frame until neither sound is playing.
            while (CoreAudioManager.IsSoundPlaying(onStartSound, false) ||
                   CoreAudioManager.IsSoundPlaying(onDestroySound, false))
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (this == null)//could have been destroyed in the mean time
            yield break;

        CoreSharedUtils.SetActive(gameObject, startedOn);
    }
}
