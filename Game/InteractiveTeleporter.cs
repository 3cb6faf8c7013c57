/*
 * When the local avatar enters the trigger outside a slide, this queues a teleporter update with
 * start and target positions and yaw, then begins the avatar's teleport. StartTeleporter runs a
 * coroutine that pulls the actor onto the pad and shrinks and brightens its mesh. It then moves
 * the actor to targetPosition, or toward targetDestination when that is set, restores scale and
 * colour, fires the end effects and returns the actor to normal movement. Enabled teleporters sit
 * in a static list so they can be found by GameObject name. InteractiveTeleporterEffect spawns an
 * optional particle prefab, destroys it once its particles stop, and plays a sound for local
 * actors.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class InteractiveTeleporter : Interactive
{
	public CoreAudioSource wildAudio;
	public Transform targetPosition;
	public Transform targetDestination;
	
	/// <summary>
	/// Shared by all instances. A name lookup returns the first match in this list.
	/// </summary>
	public static List<InteractiveTeleporter> _registeredTeleporters = new List<InteractiveTeleporter>();
	
	public List<InteractiveTeleporterEffect> startEffects = new List<InteractiveTeleporterEffect>();
	public List<InteractiveTeleporterEffect> endEffects = new List<InteractiveTeleporterEffect>();
	
	void OnTriggerEnter(Collider inCollider)
	{
		if (Avatar_Local.instance != null && inCollider.gameObject == Avatar_Local.instance.gameObject)
		{
			// Ignored while a slide is already underway, so re-entering the trigger mid-teleport
			// starts nothing new.
			if (Avatar_Local.instance.Mover.State != ActorMoverState.SlideTransition &&
			    Avatar_Local.instance.Mover.State != ActorMoverState.Slide)
			{
				// Yaw angles are truncated to whole degrees.
				AvatarXtHandler.QueueTeleporterUpdateNode(
				    Avatar_Local.instance.transform.position, (int)Avatar_Local.instance.transform.eulerAngles.y,
				    targetPosition.position, (int)targetPosition.eulerAngles.y,
				    this.gameObject.name);
				Avatar_Local.instance.BeginTeleporter(this.gameObject.name);
			}
		}
	}
	
	public override void MOnEnable()
	{
		if (!_registeredTeleporters.Contains(this))
		{
			_registeredTeleporters.Add(this);
		}
	}
	
	public override void MOnDisable()
	{
		if (_registeredTeleporters.Contains(this))
		{
			_registeredTeleporters.Remove(this);
		}
	}
	
	public void StartTeleporter(ActorBase inActor)
	{
		// The state is set before the coroutine starts, so further trigger entries are ignored
		// right away.
		inActor.Mover.State = ActorMoverState.SlideTransition;
		
		StartCoroutine(TeleporterCoroutine(inActor));
	}
	
	private IEnumerator TeleporterCoroutine(ActorBase inActor)
	{
		// Each frame lerps from the actor's current position by the elapsed time as t, closing
		// more of the gap as time passes, for about 0.5 s.
		for (float timer = 0f; timer <= .5f; timer += Time.deltaTime)
		{
			// If the teleporter is destroyed mid-pull, the coroutine ends here.
			if (this == null)
			{
				yield break;
			}
			
			if (this.transform == null)
			{
				yield break;
			}
			
			inActor.transform.position = Vector3.Lerp(inActor.transform.position, this.transform.position, timer);
			
			yield return null;
		}
		
		// Pets wait an extra 0.3 s before sliding.
		Actor_Pet actorAsPet = inActor as Actor_Pet;
		if (actorAsPet != null)
		{
			yield return new WaitForSeconds(.3f);
		}
		
		if (inActor == null || inActor.gameObject == null || inActor.transform == null)
		{
			yield break;
		}
		
		inActor.Mover.State = ActorMoverState.Slide;
		
		if (inActor.IsLocal)
		{
			PlayerCamera.instance.Mode = PlayerCameraMode.TargetLocalPlayerNoCollide;
		}
		
		if (inActor.IsLocal && wildAudio != null)
		{
			wildAudio.Play();
		}
		
		if (targetDestination != null)
		{
			// This writes the destination's rotation onto targetPosition itself, so the change
			// persists on that transform.
			targetPosition.rotation = targetDestination.rotation;
		}
		
		for (int i = 0; i < startEffects.Count; i++)
		{
			startEffects[i].Fire(inActor);
		}
		
		// Over about 0.3 s the mesh shrinks toward 0.01 scale. The light colour reaches white once
		// timer*3 hits 1, at around 0.33 s.
		for (float timer = 0f; timer <= .3f; timer += Time.deltaTime)
		{
			inActor.Mesh.OffsetBase.localScale = Vector3.Lerp(inActor.Mesh.OffsetBase.localScale, Vector3.one * .01f, timer * .75f);
			inActor.Mesh.SetAdditiveLightColor(Color.Lerp(Color.black, Color.white, timer * 3f));
			yield return null;
		}
		
		if (targetDestination != null)
		{
			inActor.Mover.Teleport(targetPosition.position, targetDestination.position);
		}
		else
		{
			inActor.Mover.Teleport(targetPosition.position);
		}
		
		Vector3 destScale = Vector3.one;
		// Scale returns to 1 within the first 0.5 s through Clamp01(timer / 0.5), while the light
		// fades from white to black across the full 1.5 s.
		for (float timer = 0f; timer <= 1.5f; timer += Time.deltaTime)
		{
			inActor.Mesh.OffsetBase.localScale = Vector3.Lerp(inActor.Mesh.OffsetBase.localScale,  destScale, Mathf.Clamp01(timer / .5f));
			inActor.Mesh.SetAdditiveLightColor(Color.Lerp(Color.white, Color.black, timer / 1.5f));
			yield return null;
		}

		for (int i = 0; i < endEffects.Count; i++)
		{
			endEffects[i].Fire(inActor);
		}
		
		if (inActor.IsLocal)
		{
			PlayerCamera.instance.Mode = PlayerCameraMode.TargetLocalPlayer;
		}
		
		inActor.Mover.State = ActorMoverState.MoveInWorld;
		
		inActor.FinishTeleporter();
	}
	
	/// <summary>
	/// Linear search that skips destroyed entries and returns null when nothing matches.
	/// </summary>
	public static InteractiveTeleporter GetRegisteredTeleporterWithName(string inName)
	{
		for (int i = 0; i < _registeredTeleporters.Count; i++)
		{
			if (_registeredTeleporters[i] == null)
			{
				continue;
			}
			
			if (_registeredTeleporters[i].gameObject.name == inName)
			{
				return _registeredTeleporters[i];
			}
		}
		
		return null;
	}
}

[System.Serializable]
public class InteractiveTeleporterEffect
{
	public Transform positionTransform;
	public GameObject particlePrefab;
	
	public CoreAudioSource teleportSound;
	
	public void Fire(ActorBase inActor)
	{
		// if no transform is specified, just use the actor's position
		Transform position = positionTransform == null ? inActor.transform : positionTransform;;
		
		if (particlePrefab != null)
		{
			GameObject newParticle = GameObject.Instantiate(particlePrefab) as GameObject;
			// Passing false keeps the prefab's local transform, so its offset is relative to the
			// chosen transform.
			newParticle.transform.SetParent(position, false);
			// Runs on GCR.instance because this serializable plain class cannot start coroutines
			// itself.
			GCR.instance.StartCoroutine(DestroyWhenFinished(newParticle));
		}
		
		if (inActor.IsLocal)
		{
			CoreAudioManager.PlaySound(teleportSound);
		}
	}
	
	private IEnumerator DestroyWhenFinished(GameObject inObject)
	{
		// The systems are gathered once and polled every frame until none is alive. An empty array
		// counts as all dead on the first check, so the object is destroyed at once.
		ParticleSystem[] particleSystems = inObject.GetComponentsInChildren<ParticleSystem>();
		
		while (inObject != null)
		{
			bool allDead = true;
			for (int i = 0; i < particleSystems.Length; i++)
			{
				if (particleSystems[i].IsAlive())
				{
					allDead = false;
					break;
				}
			}
			
			if (allDead)
			{
				break;
			}
			yield return null;
		}
		
		GameObject.Destroy(inObject);
	}
}
