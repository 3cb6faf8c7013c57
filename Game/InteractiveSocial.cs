/*
 * Watches actors standing in this trigger and counts those whose current animation matches one of
 * the configured avatar actions. When that count reaches socialCount, it starts a set of social
 * objects, and when the count drops it stops them. MStart records each object's initial active
 * state and turns the action IDs into lowercase animation names. The trigger callbacks keep the
 * actor list, and MUpdate compares the count with the threshold each frame to call
 * StartEventDriver or StopEventDriver. Starting plays legacy Animation, Animator, particle and
 * sound content. Stopping either resets at once or, with forceFinishAnimation, leaves coroutines
 * sharing eventState and objectsWithTimer to finish clips and particles before restoring the
 * recorded states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider))]
public class InteractiveSocial : Interactive
{
    [System.Serializable]
    public class Socials {
        /// <summary>
        /// The ID is resolved in MStart through the avatar action chart data to the animation name
        /// actors are compared against.
        /// </summary>
        [RootSelectorAttribute("Social ID", "AvatarActionChartData", false, false)]
        public string socialID = "Dance";
    }
    /// <summary>
    /// Any one of these actions counts an actor as taking part; IDs with no chart definition are
    /// dropped in MStart.
    /// </summary>
    public Socials[] socialActions;
    private bool _updateEvents;
    /// <summary>
    /// Set after the local user's first qualifying match, so the achievement request goes out at
    /// most once per component instance.
    /// </summary>
    bool _hasSentAchievement = false;
    
    [HideInInspector]
    public GameObject[] socialEvents;    
    /// <summary>
    /// Only entries that are GameObjects get an initial state recorded in MStart, and StartEvent
    /// and the reset paths look them up in initialStateDictionary.
    /// </summary>
    public Object[] socialObjects;
    /// <summary>
    /// Filled by the trigger callbacks and scanned every MUpdate.
    /// </summary>
    private List<ActorMesh> _actors=new List<ActorMesh>();
    /// <summary>
    /// Lowercase animation names, compared with each actor's lowercased CurrentAnimationName.
    /// </summary>
    List<string> actionAnim = new List<string>();
    int _rndIdx;

    [TooltipAttribute("How many people need to be doing the action")]
    public int socialCount;

    [TooltipAttribute("Make any avatar or object with correct shader looks like your avatar")]
    public bool lookLikeMe = false;
    [TooltipAttribute("Used when the social event gets canceled while in mid animation, to terminate the animation? (often causing a snapping effect), or to let the animation continue until the end of it's cycle")]
    public bool forceFinishAnimation = false;
    [TooltipAttribute("Used to allow animation to continue looping after end of event.")]
    public bool loopFinalAnimation = false;
    [TooltipAttribute("Used to make objects that are on, stay on when they are done (e.g. Mira statue in Jamaa - should not be checked)")]
    public bool toggleObjects = true;

	public AnimationClip legacyAnimationClip_Start;
	public AnimationClip legacyAnimationClip_Loop;
	public AnimationClip legacyAnimationClip_End;

    public CoreAudioSource legacyAnimationSound_Start;
    public CoreAudioSource legacyAnimationSound_Loop;
    public CoreAudioSource legacyAnimationSound_End;

    /// <summary>
    /// ALL starts every social object; RANDOM starts one, avoiding the previous pick when there are
    /// at least two.
    /// </summary>
    public enum EEventSelection { ALL, RANDOM };
    public EEventSelection eventSelection = EEventSelection.ALL;
   
    public enum EventState { START, LOOP, END, STOPPED }
    /// <summary>
    /// START after StartEvent, LOOP once WaitForAnimationTime switches to the loop clip, END when
    /// StopEvent interrupts a loop, STOPPED when idle; MUpdate only starts an event from STOPPED.
    /// </summary>
    public EventState eventState = EventState.STOPPED;
    

    /// <summary>
    /// Previous frame's count, used to detect the frame on which participation falls below the
    /// threshold.
    /// </summary>
    int lastFrameSocialActions = 0;
    int socialActionCount = 0;

    /// <summary>
    /// Built in MStart, so MStart must run before any event starts or resets, or the lookups have
    /// nothing to read.
    /// </summary>
    Dictionary<GameObject, bool> initialStateDictionary = null;


	public override void MStart()
    {
        base.MStart();

        initialStateDictionary = new Dictionary<GameObject, bool>();

        // With nothing to drive, the whole GameObject is switched off and actionAnim stays empty.
        if (socialObjects == null || socialObjects.Length <= 0)
        {
            CoreSharedUtils.SetActive(gameObject, false);
            return;
        }
        
        for (int i = 0; i < socialObjects.Length; i++)
        {
            GameObject socialObject = socialObjects[i] as GameObject;
            if(socialObject != null)
                initialStateDictionary.Add(socialObject, socialObject.activeInHierarchy);
        }
        
		for (int i = 0; i < socialActions.Length; i++)
        {
            string anim = socialActions[i].socialID;
            // Unknown action IDs return null and are skipped.
            AvatarActionDef adef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(anim, true);
            if (adef == null)
            {
                continue;
            }
            actionAnim.Add(adef.animationName.ToLower());
        }
    }

	void OnTriggerEnter(Collider inCollider)
	{
		ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actor != null)
        {
            _actors.Add(actor);
        }
	}
	/// <summary>
	/// Remove drops one matching entry from the list.
	/// </summary>
	void OnTriggerExit(Collider inCollider)
	{
		ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
		if (actor != null)
		{
            _actors.Remove(actor);
		}
    }

    float _stayTimeStep = 0;
    void OnTriggerStay(Collider inCollider)//for when PlayerColliders turn back on
    {
        // Only the first call for a given Time.time value is processed, so this rescan runs at
        // most once per time step rather than once per staying collider.
        if (Time.time <= _stayTimeStep) return;

        _stayTimeStep = Time.time;
        ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actor != null)
        {
            if (!_actors.Contains(actor))
                _actors.Add(actor);
        }
        _stayTimeStep = Time.time;
    }

	/// <summary>
	/// Counts matching actors each frame, then applies the transition rules below in order.
	/// </summary>
	public override void MUpdate()
    {
        base.MUpdate();

		this.socialActionCount = 0;
        string actors = string.Empty;
		if(_actors != null)
        {
			for(int c = 0; c < _actors.Count; c++)
            {
				ActorMesh actor = _actors[c];
				if (actor != null)
				{
					for (int i = 0; i < actionAnim.Count; i++)
					{
						// Each actor is tested against every name in actionAnim and each match
						// adds one; pets never count.
						if (actor.CurrentAnimationName.ToLower() == actionAnim[i] && !actor.IsPet)
						{
                            actors += actor.gameObject.name;
							this.socialActionCount++;
						
							// The request is only made for the local user's own avatar and not for
							// the "movement" animation.
							if (!_hasSentAchievement && actionAnim[i] != "movement" && actor.ActorBase.userInfo == UserInfo.Me.User)
							{	
								AchievementXtHandler.RequestAchievementProgress(new string[]{"43782", "44094"}, "-1", 1);
								_hasSentAchievement = true;
							}
						}
					}
				}
			}
		}
		
		// Stops a running loop as soon as participation is under the threshold.
		if (this.socialActionCount < socialCount && this.eventState == EventState.LOOP)
		{
            StopEventDriver();
		}
		
		// Also stops on the frame the count crosses down through the threshold, whatever the
		// state; e.g. socialCount 2, last frame 2, this frame 1 stops the event.
		if (this.socialActionCount < this.lastFrameSocialActions && this.socialActionCount < this.socialCount && this.lastFrameSocialActions >= this.socialCount)
        {
            StopEventDriver();
        }
		
		// Starting only from STOPPED keeps a running event from restarting every frame while the
		// count stays high.
		if (this.socialActionCount >= this.socialCount && this.eventState == EventState.STOPPED)
        {
            StartEventDriver();
        }

		this.lastFrameSocialActions = this.socialActionCount;
	}

    /// <summary>
    /// Stops all three sounds, plays the end sound once, then hands each social object to
    /// StopEvent.
    /// </summary>
    void StopEventDriver()
    {
        StopSound();
        CoreAudioManager.PlaySound(legacyAnimationSound_End);

        for (int i = 0; i < socialObjects.Length; i++)
        {
            StopEvent(socialObjects[i]);
        }   
    }

	int objectsWithTimer = 0;
    Object lastRandomObject = null;

    void StartEventDriver()
    {
        if (eventSelection == EEventSelection.RANDOM)
        {
            // Without forceFinishAnimation, every social object is switched off and the timer
            // count cleared first, so only the chosen object is shown.
            if (forceFinishAnimation == false)
            {
                for (int i = 0; i < socialObjects.Length; i++)
                {
                    GameObject socialObject = socialObjects[i] as GameObject;
					objectsWithTimer = 0;
                    CoreSharedUtils.SetActive(socialObject.transform, false);
                }
            }

            // Rerolls while the pick equals the last one; with a single object it rerolls once and
            // stops, and otherwise it gives up after 1000 tries.
            _rndIdx = SharedUtils.Randomize(0, socialObjects.Length - 1);

            int timeout = 0;
            while (lastRandomObject == socialObjects[_rndIdx])
            {
                _rndIdx = SharedUtils.Randomize(0, socialObjects.Length - 1);
                timeout++;

                if (timeout > 1000 || socialObjects.Length < 2)
                    break;
            }

            // Remembered so the next RANDOM start prefers a different object.
            StartEvent(lastRandomObject = socialObjects[_rndIdx]);
        } 
        else
        {
            for (int i = 0; i < socialObjects.Length; i++)
            {
                StartEvent(socialObjects[i]);
            }
        }
    }
    
    /// <summary>
    /// Ends the event for one object, immediately or by letting coroutines finish the current
    /// animation, depending on forceFinishAnimation.
    /// </summary>
    void StopEvent(Object inObject)
    {
        GameObject eventObject = inObject as GameObject;

        // A call that finds a loop running only flags END; WaitForAnimationTime then plays the end
        // clip at the next loop boundary.
        if (eventState == EventState.LOOP)
        {
            eventState = EventState.END;
            return;
        }

        // Immediate reset of every social object: legacy clips are rewound to time 0 with speed 0
        // and played so they hold their first frame, then each object returns to its recorded
        // active state.
        if (forceFinishAnimation == false)
        {
            eventState = EventState.STOPPED;
            for (int i = 0; i < socialObjects.Length; i++)
            {
                GameObject socialObject = socialObjects[i] as GameObject;
                
				// toggle animated objects back to initial state
				List <Animation> anims = socialObject.transform.GetAllComponentsOfType<Animation>();
				foreach (Animation anim in anims)
				{
					anim[anim.clip.name].time = 0;
					anim[anim.clip.name].speed = 0;
					anim.Play();
				}
				
				CoreSharedUtils.SetActive(socialObject.transform, initialStateDictionary[socialObject]);
            }
            return;
        }

		// With forceFinishAnimation, each Animator on the object gets a coroutine that waits out
		// its current clip before resetting.
		if (eventObject != null)
		{
			List <Animation> anims = eventObject.transform.GetAllComponentsOfType<Animation>(); 
			List <Animator> animators = eventObject.transform.GetAllComponentsOfType<Animator>();

            // Animator wait coroutines start whenever there is at least one animator.
            if (animators != null && animators.Count > 0)
            {
                foreach (Animator animator in animators)
                {
                    StartCoroutine(WaitForAnimatorTime(animator, eventObject));
                }
            }

            // Objects with no Animation or Animator wait for their particles instead. The wait is
            // max(startDelay + startLifetime, duration); e.g. delay 0.5, lifetime 2, duration 1
            // gives 2.5 s.
            if (animators.Count < 1 && anims.Count < 1)   
            {
                ParticleSystem particles = eventObject.GetComponent<ParticleSystem>();
                if (particles != null)
                {
                    particles.Stop();
                    StopSound();
                    CoreAudioManager.PlaySound(legacyAnimationSound_End);

                    float t = Mathf.Max(particles.main.startDelay.constant + particles.main.startLifetime.constant, particles.main.duration);
                    if (t > 0)
                        StartCoroutine(WaitForParticleTime(t, particles.gameObject, eventObject));
                }
                // GetComponentsInChildren also returns the object's own ParticleSystem, so a root
                // system is stopped and timed here a second time.
                ParticleSystem[] childParticles = eventObject.GetComponentsInChildren<ParticleSystem>();
                if (childParticles != null)
                {
                    foreach(ParticleSystem p in childParticles)
                    {
                        p.Stop();
                        float t = Mathf.Max(p.main.startDelay.constant + p.main.startLifetime.constant, p.main.duration);
                        if (t > 0)
                            StartCoroutine(WaitForParticleTime(t, p.gameObject, eventObject));
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Starts one social object's content; toggling and the initial-state lookup need the object to
    /// be in initialStateDictionary.
    /// </summary>
    void StartEvent(Object inObject)
    {
        GameObject eventObject = inObject as GameObject;
        if (eventObject != null)
        {
            // The object is flipped from its initial state; one that started active is just
            // switched off and nothing else plays.
            if (toggleObjects)
                CoreSharedUtils.SetActive(eventObject.transform, !initialStateDictionary[eventObject]);

            if (initialStateDictionary[eventObject] && toggleObjects)
                return;

            eventState = EventState.START;

            List<Animation> anims = eventObject.transform.GetAllComponentsOfType<Animation>();
            List<Animator> animators = eventObject.transform.GetAllComponentsOfType<Animator>();
            ParticleSystem particles = eventObject.GetComponent<ParticleSystem>();
            ParticleSystem[] childParticles = eventObject.GetComponentsInChildren<ParticleSystem>();

            // Each legacy Animation without a default clip adopts its first state's clip. It plays
            // from time 0 at speed 1, and WaitForAnimationTime is scheduled for that clip's length
            // to drive the later phases.
            foreach (Animation anim in anims)
            {
                if (anim != null)
                {
                    float timeout;
					string animName = string.Empty;
					if(anim.clip == null)
                    {
						foreach (AnimationState animState in anim)
						{
							if(animState != null)
                            {
								animName = animState.name;
                                anim.clip = animState.clip;
								break;
							}
						}
					}
					else
					{
						animName = anim.clip.name;
					}
					timeout = anim[animName].length;
					anim[animName].speed = 1;
					anim[animName].time = 0;
					anim.Play();
					StartCoroutine(WaitForAnimationTime(timeout, anim.gameObject, eventObject));
                }
            }

            // With toggleObjects the animator object is switched on; otherwise the "SocialTrigger"
            // state is played directly.
            if (animators != null && animators.Count > 0)
            {
                foreach (Animator animator in animators)
                {
                    if (toggleObjects)
                        CoreSharedUtils.SetActive(animator.transform, true);
                    else
                        animator.Play("SocialTrigger");
                }
            }
            
            if (particles != null)
                particles.Play();
            if (childParticles != null)
            {
                foreach (ParticleSystem p in childParticles)
                    p.Play();
            }

            CoreAudioManager.PlaySound(legacyAnimationSound_Start);
            CoreAudioManager.PlaySound(legacyAnimationSound_Loop);
        }
    }

    void StopSound()
    {
        CoreAudioManager.StopSound(legacyAnimationSound_Start);
        CoreAudioManager.StopSound(legacyAnimationSound_Loop);
        CoreAudioManager.StopSound(legacyAnimationSound_End);
    }

    /// <summary>
    /// Only acts when the Animation has a clip; passing a parent also asks
    /// SetSocialObjectsToOriginal to reset, which it may skip while timers are pending.
    /// </summary>
    void StopAnimation(Animation anim, GameObject obj = null, GameObject parentObject = null)
    {
        if (anim != null && anim.clip != null)
        {    
            anim.Stop();
            if (obj != null)
            {
                if(toggleObjects)
                    CoreSharedUtils.SetActive(obj.transform, false);
                if (parentObject != null)
                    SetSocialObjectsToOriginal();
            }
        }
    }

    /// <summary>
    /// Waits one clip length, then advances the phase and may schedule itself again;
    /// objectsWithTimer counts waits still pending.
    /// </summary>
    IEnumerator WaitForAnimationTime(float timeout, GameObject obj, GameObject parentObject)
    {
        objectsWithTimer++;
        yield return new WaitForSeconds(timeout);
        objectsWithTimer--;
        
        if (obj == null)
            yield break;
        Animation objAnim = obj.GetComponent<Animation>();

        if (forceFinishAnimation && parentObject != null)
        {
            // Once stopped and not set to keep looping, the start clip is assigned and the
            // animation stopped.
            if (eventState == EventState.STOPPED && loopFinalAnimation == false)
            {
                objAnim.clip = legacyAnimationClip_Start;
                StopAnimation(objAnim, obj, parentObject);
            }

            // With all three clips assigned and no stop requested, START moves to the loop clip
            // and LOOP. Each later wake reschedules for one loop length, so a StopEvent mid-loop
            // is acted on at the next boundary; e.g. a 1.5 s loop interrupted 0.4 s in begins its
            // end clip about 1.1 s later.
            if (legacyAnimationClip_Loop != null && legacyAnimationClip_Start != null && legacyAnimationClip_End != null && eventState != EventState.END && eventState != EventState.STOPPED)
            {
                if (eventState == EventState.START)
                {
                    objAnim.clip = legacyAnimationClip_Loop;
                    eventState = EventState.LOOP;
                    if (legacyAnimationSound_Loop != null && legacyAnimationSound_Loop.IsPlaying == false)
                        CoreAudioManager.PlaySound(legacyAnimationSound_Loop);
                    objAnim.Play();
                }
                float t = objAnim.clip.length;
                StartCoroutine(WaitForAnimationTime(t, obj, parentObject));
            }
            else if (eventState != EventState.END && loopFinalAnimation == false)
            {
                StopAnimation(objAnim, obj, parentObject);
            }

            // END stops the parent's particles and plays the end clip. State is set to STOPPED
            // first, so the wake after the end clip takes the stopping branches above.
            if (eventState == EventState.END)
            {
                ParticleSystem particles = parentObject.GetComponent<ParticleSystem>();
                if (particles != null)
                {
                    particles.Stop();
                }
                ParticleSystem[] childParticles = parentObject.GetComponentsInChildren<ParticleSystem>();
                if (childParticles != null)
                {
                    foreach (ParticleSystem p in childParticles)
                    {
                        p.Stop();
                    }
                }
                objAnim.clip = legacyAnimationClip_End;
                eventState = EventState.STOPPED;
                objAnim.Play();
                float t = objAnim.clip.length;
                StartCoroutine(WaitForAnimationTime(t, obj, parentObject));
            }
        }
        else if (parentObject != null)
        {
            // Without forceFinishAnimation, the parent returns to its initial state, and the event
            // counts as stopped only when no social object is still active.
            bool active = false;
            CoreSharedUtils.SetActive(parentObject.transform, initialStateDictionary[parentObject]);
           
            for (int i = 0; i < socialObjects.Length; i++)
            {
                GameObject socialObject = socialObjects[i] as GameObject;
                if (socialObject.activeInHierarchy)
                    active = true;
            }

            if (!active)
                eventState = EventState.STOPPED;
        }
    }

    /// <summary>
    /// Waits for the Animator's current layer-0 clip, then toggles the animator object, winds down
    /// the parent's particles and asks for a reset.
    /// </summary>
    IEnumerator WaitForAnimatorTime(Animator cAnimator, GameObject parentObject)
    {
        if (parentObject != null && cAnimator != null && cAnimator.gameObject != null)
        {
            AnimatorStateInfo stateInfo = cAnimator.GetCurrentAnimatorStateInfo(0);
            AnimatorClipInfo[] animationClips = cAnimator.GetCurrentAnimatorClipInfo(0);
            if (animationClips.Length > 0)
            {
                AnimationClip animationClip = animationClips[0].clip;

                float time = 0;

                if (forceFinishAnimation)
                {
                    // Remaining time in the current cycle: for a 2 s clip at normalizedTime 3.25
                    // the fraction is 0.25, leaving 2 − 0.5 = 1.5 s.
                    time = animationClip.length - (animationClip.length * (stateInfo.normalizedTime % 1));
                }
                else
                {
                    time = animationClip.length;
                }

                objectsWithTimer++;
                yield return new WaitForSeconds(time);

                if (parentObject != null && cAnimator != null && cAnimator.gameObject != null)
                {
                    // Flips the animator object's active state from whatever it is after the wait.
                    CoreSharedUtils.SetActive(cAnimator.transform, !cAnimator.gameObject.activeInHierarchy);
                    objectsWithTimer--;

                    ParticleSystem particles = parentObject.GetComponent<ParticleSystem>();
                    if (particles != null)
                    {
                        particles.Stop();
                        // This wait is max(startLifetime, duration), without the start delay used
                        // in StopEvent.
                        float t = Mathf.Max(particles.main.startLifetime.constant, particles.main.duration);
                        if (t > 0)
                            StartCoroutine(WaitForParticleTime(t, particles.gameObject, parentObject));
                    }
                    ParticleSystem[] childParticles = parentObject.GetComponentsInChildren<ParticleSystem>();
                    if (childParticles != null)
                    {
                        foreach (ParticleSystem p in childParticles)
                        {
                            p.Stop();
                            float t = Mathf.Max(p.main.startLifetime.constant, p.main.duration);
                            if (t > 0)
                                StartCoroutine(WaitForParticleTime(t, p.gameObject, parentObject));
                        }
                    }
                    StopSound();
                }
            }
            else
            {
                if (cAnimator != null)
                {
                    // With no clip info the animator object is simply switched off after one
                    // second.
                    yield return new WaitForSeconds(1);
                    CoreSharedUtils.SetActive(cAnimator.transform, false);
                }
            }
            SetSocialObjectsToOriginal();
        }
 
        yield break;
    }

    /// <summary>
    /// The wait that leaves objectsWithTimer at zero or below resets all social objects and marks
    /// the event STOPPED.
    /// </summary>
    IEnumerator WaitForParticleTime(float timeout, GameObject obj, GameObject parentObject)
    {
        objectsWithTimer++;
        yield return new WaitForSeconds(timeout);
        objectsWithTimer--;

        if(objectsWithTimer <= 0)
        {
            SetSocialObjectsToOriginal();
            eventState = EventState.STOPPED;
        }
    }

    void SetSocialObjectsToOriginal()
    {
        // Skipped only while timers are pending and both forceFinishAnimation and
        // loopFinalAnimation are set; otherwise it stops sounds and resets every object as in
        // StopEvent.
        if (objectsWithTimer <= 0 || !forceFinishAnimation || !loopFinalAnimation)
        {
            StopSound();
            if (socialObjects == null)
            {
                eventState = EventState.STOPPED;
                return;
            }

            for (int i = 0; i < socialObjects.Length; i++)
            {
                GameObject socialObject = socialObjects[i] as GameObject;
                if (socialObject == null)
                    continue;
                List<Animation> anims = socialObject.transform.GetAllComponentsOfType<Animation>();
                foreach (Animation anim in anims)
                {
                    anim[anim.clip.name].time = 0;
                    anim[anim.clip.name].speed = 0;
                    anim.Play();
                }

                if (socialObject != null)
                {
                    CoreSharedUtils.SetActive(socialObject.transform, initialStateDictionary[socialObject]);
                }
            }
            eventState = EventState.STOPPED;
        }
    }
}
