/*
 * When the local avatar enters the trigger and its environment type fits, the slide samples its
 * first animation to find the release pose, queues the start and release data to the network
 * handler and calls BeginSlide with its own name. StartSlide runs a coroutine that spawns a random
 * animation prefab, parents the actor to its "attach" child, fires timed effects and, at the
 * kick-off time, detaches the actor and returns it to moving in the world. Enabled slides sit in a
 * static registry so one can be found by its GameObject name. The elevator spinner and refill
 * fields are shared by overlapping rides on the same slide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine.AI;

public class InteractiveSlide : Interactive
{

	public bool useVirtualCamera;
	public CinemachineVirtualCamera virtualCamera;
	public EnvironmentType requiredEnvironmentType = EnvironmentType.None;
	public bool waitForPlayerToStart = false;

	public CoreAudioSource wildAudio;

	public List<InteractiveSlideAnimation> animations = new List<InteractiveSlideAnimation>();

	public GameObject elevatorRefillAnimationObject;
	public GameObject elevatorSpinnerObject;
	/// <summary>
	/// The single live copy of the refill prefab; it is created on enable and after a ride starts,
	/// and destroyed when the next ride spawns its animation prefab.
	/// </summary>
	[System.NonSerialized] public GameObject elevatorInstantiatedRefillObj;
	/// <summary>
	/// Keeps one Spinner coroutine running even when rides overlap; the first ride to reach its
	/// release stops it.
	/// </summary>
	[System.NonSerialized] public bool elevatorSpinnerActive = false;
	/// <summary>
	/// Filled by MOnEnable and emptied by MOnDisable; GetRegisteredSlideWithName searches it.
	/// </summary>
	public static List<InteractiveSlide> _registeredSlides = new List<InteractiveSlide>();

	void OnTriggerEnter(Collider inCollider)
	{
		if (Avatar_Local.instance != null && inCollider.gameObject == Avatar_Local.instance.gameObject)
		{
			// An avatar already sliding or about to slide is ignored, so standing in the trigger
			// does not queue a second slide.
			if (Avatar_Local.instance.Mover.State != ActorMoverState.SlideTransition && Avatar_Local.instance.Mover.State != ActorMoverState.Slide)
			{
				EnvironmentType playerEnvironmentType = Avatar_Local.instance.Mesh.AvatarDef.environmentType;

				// None accepts any avatar, and Amphibious accepts both Water and Land avatars.
				if (requiredEnvironmentType == EnvironmentType.None ||
					playerEnvironmentType == requiredEnvironmentType ||
					requiredEnvironmentType == EnvironmentType.Amphibious && playerEnvironmentType == EnvironmentType.Water ||
					requiredEnvironmentType == EnvironmentType.Amphibious && playerEnvironmentType == EnvironmentType.Land)
				{
					// The pose is always sampled from the first animation, whichever one the
					// coroutine later picks.
					InteractiveSlideAnimation animation = animations[0];
					GameObject animationObject = (GameObject)Instantiate(animation.animationObject, CoreSharedUtils.Zero, CoreSharedUtils.Identity);
					Animation animationComponent = animationObject.GetComponent<Animation>();

					AnimationState state = null;
					// Takes the first clip state of the component.
					foreach (AnimationState s in animationComponent)
					{
						state = s;
						break;
					}
					// Samples the pose at the kick-off time, where the actor is released; with no
					// kick-off (fireTime 0) the clip's end is used. Example: fireTime 2.5 puts the
					// clip at 2.5 seconds.
					if (animation.kickOff.fireTime != 0.0f)
					{
						state.time = animation.kickOff.fireTime;
					}
					else
					{
						state.normalizedTime = 1.0f;
					}
					animationComponent.Sample();

					Transform attachPoint = animationObject.transform.FindChildByName("attach", false);

					// Unity defers Destroy to the end of the frame, so attachPoint can still be
					// read on the next line.
					Destroy(animationObject);

					// send potential physics collision data to everyone
					AvatarXtHandler.QueueSlideUpdateNode(Avatar_Local.instance.transform.position, (int)Avatar_Local.instance.transform.eulerAngles.y, attachPoint.position, (int)attachPoint.eulerAngles.y, gameObject.name);

					// notify all other avatars of the slide to do the dramatic effect
					Avatar_Local.instance.BeginSlide(gameObject.name);
				}
			}
		}
	}

	public void StartSlide(ActorBase inActor)
	{
		// SlideTransition makes OnTriggerEnter ignore this actor during the wait below.
		inActor.Mover.State = ActorMoverState.SlideTransition;
		StartCoroutine(SlideCoroutine(inActor));
	}

	IEnumerator SlideCoroutine(ActorBase inActor)
	{
		Actor_Pet petActor = inActor as Actor_Pet;
		yield return new WaitForSeconds(0.30f);

		// The integer overload of Random.Range excludes its maximum, so any index from 0 to Count
		// - 1 can be chosen.
		InteractiveSlideAnimation animation = animations[Random.Range(0, animations.Count)];
		GameObject animationObject = (GameObject)Instantiate(animation.animationObject, CoreSharedUtils.Zero, CoreSharedUtils.Identity);
		if (elevatorInstantiatedRefillObj != null)
		{
			Destroy(elevatorInstantiatedRefillObj);
			elevatorInstantiatedRefillObj = null;
		}
		// Gives the instance the prefab's name instead of the clone name Instantiate assigns.
		animationObject.name = animation.animationObject.name;

		int animID = Random.Range(0, animation.avatarAnimations.Count);
		string animationName = animation.avatarAnimations[animID];

		Transform attachPoint = animationObject.transform.FindChildByName("attach", false);
		if (attachPoint != null)
		{
			Transform cameraAttachPoint = null;
			if (inActor.IsLocal)
			{
				cameraAttachPoint = animationObject.transform.FindChildByName("cameraattach", false);
			}

			Animation animationComponent = animationObject.GetComponent<Animation>();
			if (animationComponent != null)
			{
				// The prefab is stopped and its particles hidden until the actor is attached; both
				// are restarted after parenting begins.
				animationComponent.playAutomatically = false;
				animationComponent.Stop();

				ParticleSystem[] effects = animationObject.GetComponentsInChildren<ParticleSystem>();
				for (int i = 0; i < effects.Length; ++i)
				{
					effects[i].gameObject.SetActive(false);
				}

				inActor.Mover.State = ActorMoverState.Slide;

				if (useVirtualCamera)
				{
					if (inActor.IsLocal == true)
					{
						if (virtualCamera != null)
						{
							PlayerCamera.instance.ActivateExternalVirtualCamera(virtualCamera, false, true);
						}
						else
						{
							PlayerCamera.instance.ActivateVirtualCameraWithID("Slide", false);
						}
					}
				}

				if (elevatorSpinnerObject != null)
				{
					if (elevatorSpinnerActive == false)
					{
						elevatorSpinnerActive = true;
						StartCoroutine("Spinner");
					}
				}

				// When set, the animation does not start until the parenting coroutine has
				// finished; otherwise both run together.
				if (waitForPlayerToStart)
				{
					yield return StartCoroutine(inActor.Mover.ParentToAnimatedTransform(attachPoint, animationComponent, cameraAttachPoint));
				}
				else
				{
					StartCoroutine(inActor.Mover.ParentToAnimatedTransform(attachPoint, animationComponent, cameraAttachPoint));
				}

				// Pets get no avatar animation.
				if (petActor == null)
				{
					inActor.PlayAnim(animationName);
				}

				if (elevatorRefillAnimationObject != null)
				{
					if (elevatorInstantiatedRefillObj == null)
					{
						elevatorInstantiatedRefillObj = (GameObject)Instantiate(elevatorRefillAnimationObject);
					}
				}

				// Effects with fireTime 0 fire at the start; positive times fire in the loop
				// below.
				for (int i = 0; i < animation.effects.Count; i++)
				{
					if (animation.effects[i].fireTime == 0.0f)
					{
						animation.effects[i].Fire(inActor);
					}
				}

				animationComponent.Play();

				if (inActor.IsLocal && wildAudio != null)
				{
					wildAudio.Play();
				}

				for (int i = 0; i < effects.Length; ++i)
				{
					effects[i].gameObject.SetActive(true);
				}

				if (petActor == null)
				{
					inActor.PlayAnim(animationName);
				}

				// Elapsed time grows by each frame's deltaTime, and each effect fires when
				// IsInRange holds for the step from the previous total to the new one. Example:
				// totals 0.98 then 1.01 would cover an effect at 1.0.
				float timeElapsed = 0.0f;
				while (animationComponent.isPlaying)
				{
					float lastTimeElapsed = timeElapsed;
					timeElapsed += Time.deltaTime;
					for (int i = 0; i < animation.effects.Count; i++)
					{
						if (animation.effects[i].fireTime > 0.0f && animation.effects[i].IsInRange(lastTimeElapsed, timeElapsed))
						{
							animation.effects[i].Fire(inActor);
						}
					}
					// Reaching the kick-off ends the ride loop while the prefab animation keeps
					// playing.
					if (animation.kickOff.fireTime != 0.0f && animation.kickOff.IsInRange(lastTimeElapsed, timeElapsed))
					{
						animation.kickOff.Fire(inActor);
						break;
					}
					yield return null;
				}

				// The actor may have been destroyed during the yields above.
				if (inActor == null || inActor.gameObject == null || inActor.transform == null)
				{
					Destroy(animationObject);
					yield break;
				}

				if (elevatorSpinnerObject != null)
				{
					if (elevatorSpinnerActive == true)
					{
						elevatorSpinnerActive = false;
						StopCoroutine("Spinner");
					}
				}

				if (inActor.IsLocal)
				{
					PlayerCamera.instance.Mode = PlayerCameraMode.TargetLocalPlayer;
				}

				inActor.DetachFromAnimatedTransform();

				// The timer restarts at zero after release, so effect times are measured again
				// from that point and every effect is tested here whatever its fireTime.
				timeElapsed = 0;
				while (animationComponent.isPlaying)
				{
					float lastTimeElapsed = timeElapsed;
					timeElapsed += Time.deltaTime;
					for (int i = 0; i < animation.effects.Count; i++)
					{
						if (animation.effects[i].IsInRange(lastTimeElapsed, timeElapsed))
						{
							animation.effects[i].Fire(inActor);
						}
					}
					yield return null;
				}


				if (inActor != null && inActor.gameObject != null && inActor.transform != null)
				{
					if (inActor.IsLocal == true)
					{
						// Picks a point 0.5 to 2.5 ahead, up to 0.5 to either side and 2 up, then
						// snaps it to the navmesh within 5 units using area mask 1 and lifts it
						// 0.1.
						float spawnDistance = Random.Range(0.5f, 2.5f);
						float spawnSideOffset = Random.Range(-0.5f, 0.5f);

						Transform actorTransform = inActor.transform;

						Vector3 spawnPos = (actorTransform.position + actorTransform.forward * spawnDistance) + (actorTransform.right * spawnSideOffset) + Vector3.up * 2.0f;

						NavMeshHit hit;
						bool foundNavMesh = NavMesh.SamplePosition(spawnPos, out hit, 5.0f, 1);
						if (foundNavMesh == true)
						{
							spawnPos = hit.position;
							spawnPos += Vector3.up * 0.1f;

							// Send update to other clients with new position
							inActor.NavigateToPos(spawnPos);
						}
					}
					// The actor leaves the slide state even when no navmesh point is found.
					inActor.Mover.State = ActorMoverState.MoveInWorld;
					inActor.FinishSlide();
				}

				// The prefab is kept until its own animation finishes.
				while (animationComponent.isPlaying)
				{
					yield return null;
				}

				if (inActor != null && inActor.gameObject != null && inActor.transform != null)
				{
					Destroy(animationObject);
				}

				yield break;
			}
		}
	}

	public override void MOnEnable()
	{
		// The Contains check keeps each slide in the registry once.
		if (!_registeredSlides.Contains(this))
		{
			_registeredSlides.Add(this);
		}

		if (elevatorRefillAnimationObject != null)
		{
			if (elevatorInstantiatedRefillObj == null)
			{
				elevatorInstantiatedRefillObj = (GameObject)Instantiate(elevatorRefillAnimationObject);
			}
		}
	}

	public override void MOnDisable()
	{
		if (_registeredSlides.Contains(this))
		{
			_registeredSlides.Remove(this);
		}
	}

	IEnumerator Spinner()
	{
		while (true)
		{
			// Turns 180 degrees per second about the spinner's own z axis.
			elevatorSpinnerObject.transform.Rotate(new Vector3(0.0f, 0.0f, 180.0f) * Time.deltaTime);
			yield return null;
		}
	}
	/// <summary>
	/// Null entries are skipped and the earliest registered slide with the name wins; null comes
	/// back when none matches.
	/// </summary>
	public static InteractiveSlide GetRegisteredSlideWithName(string inName)
	{
		for (int i = 0; i < _registeredSlides.Count; ++i)
		{
			if (_registeredSlides[i] == null)
			{
				continue;
			}
			if (_registeredSlides[i].gameObject.name == inName)
			{
				return _registeredSlides[i];
			}
		}
		return null;
	}
}
