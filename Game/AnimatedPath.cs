/*
 * Animates a door, a swinging sign or a particle effect when the local avatar walks into this
 * object's trigger, and reverses it when the avatar leaves. Awake runs one setup per type,
 * building the tween callbacks the later calls rely on. The enter and stay handlers both go
 * through WeAreClose, and the _weAreClose flag makes entry and exit alternate, so each effect
 * starts once per visit and stops on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatedPath : MonoBehaviour
{
	public enum EType
	{
		DOOR,
		SIGN,
		NONE
	}
	/// <summary>
	/// Set once the avatar has triggered the effect, and cleared on exit, so repeated enter or stay
	/// events do nothing.
	/// </summary>
	private bool _weAreClose;
	public EType type;
	/// <summary>
	/// Door swing angle in degrees around local y, used as the tween target.
	/// </summary>
	public float doorRot = 30;
	private float doorRotSpeed = 0.5f;
	/// <summary>
	/// Time of the last stay check in OnTriggerStay.
	/// </summary>
	private float _stayTimeStep;
	public ParticleSystem doorFX;
	/// <summary>
	/// Child particle systems whose emission is switched together with doorFX, filled only by
	/// NoneSetup.
	/// </summary>
	private List<ParticleSystem> extraFX = new List<ParticleSystem>();


	/// <summary>
	/// Sign swing amplitude in degrees around local z; the loop swings between plus and minus this
	/// value.
	/// </summary>
	private float signTockRot = 5;
	private float signTockSpeed = 0.5f;

	public CoreAudioSource startSound;
	public CoreAudioSource endSound;
	
	public TweenRotation tween;
	/// <summary>
	/// Callbacks added to the tween's onFinished: the sign one starts SignLoop, the door one hides
	/// the door effect.
	/// </summary>
	EventDelegate _tweenSignEvent;
	EventDelegate _tweenDoorEvent;

	#region Editor
	/// <summary>
	/// Draws the box collider's trigger volume in the editor as a translucent cube with a wire
	/// outline.
	/// </summary>
	private void OnDrawGizmos()
	{
		BoxCollider box = GetComponent<Collider>() as BoxCollider;
		if (box != null)
		{
			Gizmos.color = new Color(0.4f, 0.4f, 1.0f, 0.4f);
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
			Gizmos.DrawCube(box.center, box.size);

			Gizmos.color = new Color(0.6f, 0.6f, 1.0f, 0.8f);
			Gizmos.DrawWireCube(box.center, box.size);
			Gizmos.matrix = Matrix4x4.identity;
		}
	}
	#endregion
	
	private void Awake()
	{
		if (type == EType.SIGN) SignSetup();
		else if (type == EType.DOOR) DoorSetup();

		if (type == EType.NONE) NoneSetup();
	}

	/// <summary>
	/// The effect starts only while the avatar is in the MoveInWorld state, so a contact in any
	/// other state is ignored until a later stay event.
	/// </summary>
	private void WeAreClose(Collider inCollider)
	{
		if (_weAreClose) return;

		if (Avatar_Local.instance != null
		&& inCollider.gameObject == Avatar_Local.instance.gameObject
		&& Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld)               
		{   			
			if (type == EType.DOOR)
			{
				OpenDoor(true);
				ToggleDoorFX(true);
			}
			if (type == EType.SIGN)
			{
				ToggleSignAnimation(true);
			}
			if (type == EType.NONE)
			{
				if (doorFX != null)
				{
					ParticleSystem.EmissionModule ps = doorFX.emission;
					ps.enabled = true;
					for (int i = 0; i < extraFX.Count; i++)
					{
						ps = extraFX[i].emission;
						ps.enabled = true;
					}
				}
			}

			_weAreClose = true;
		}
	}

	private void OnTriggerEnter(Collider inCollider)
	{
		WeAreClose(inCollider);
	}
	
	/// <summary>
	/// Doors react only to entry; other types retry WeAreClose on each stay event with a newer
	/// time, so they can start once the avatar reaches MoveInWorld.
	/// </summary>
	private void OnTriggerStay(Collider inCollider)
	{
		if (type == EType.DOOR) return;

		if (Time.time > _stayTimeStep)
		{
			_stayTimeStep = Time.time;
			WeAreClose(inCollider);
		}
	}

	private void OnTriggerExit(Collider inCollider)
	{
		if (!_weAreClose)
			return;
		
		if (inCollider.gameObject == Avatar_Local.instance.gameObject)
		{
			if (type == EType.DOOR)
				OpenDoor(false);

			if (type == EType.SIGN)
				ToggleSignAnimation(false);

			if (type == EType.NONE)
			{
				if (doorFX != null)
				{
					ParticleSystem.EmissionModule ps = doorFX.emission;
					ps.enabled = false;
					for (int i = 0; i < extraFX.Count; i++)
					{
						ps = extraFX[i].emission;
						ps.enabled = false;
					}
				}
			}
			_weAreClose = false;
		}
	}

	/// <summary>
	/// Opening plays the y tween forward from 0 to doorRot; closing plays it backward and, once it
	/// finishes, hides the door effect.
	/// </summary>
	public void OpenDoor(bool In)
	{
		if (tween != null)
		{
			tween.from.y = 0;
			tween.to.y = doorRot;
			tween.duration = doorRotSpeed;

			if (tween != null)
			{
				if (In)
				{                   	
                    CoreAudioManager.PlaySound(startSound, this.transform.position,0);

                    // Drops the close callback left by an earlier close, so the effect isn't
                    // hidden after the door reopens.
                    if (tween.onFinished.Count != 0)
						tween.onFinished.RemoveRange(0, tween.onFinished.Count);

					ToggleDoorFX(true);

					tween.Play(In);
				}
				if (!In)
				{
                    CoreAudioManager.PlaySound(endSound, this.transform.position, 0);
                    tween.Play(In);
					tween.onFinished.Add(_tweenDoorEvent);
				}
			}
		}
	}
	private void ToggleDoorFX(bool In)
	{
		if (doorFX != null)
		{			
			CoreSharedUtils.SetActive(doorFX.gameObject, In);
		}
	}

	/// <summary>
	/// Opening swings from 0 to signTockRot once, and its finish callback starts SignLoop; closing
	/// tweens from the current angle back to 0.
	/// </summary>
	private void ToggleSignAnimation(bool InBool)
	{		
		if (tween != null)
		{
			if (InBool)
			{
				tween.style = UITweener.Style.Once;				
				tween.onFinished.Add(_tweenSignEvent);
				tween.from.z = 0;
				tween.to.z = signTockRot;
				tween.ResetToBeginning();
				tween.PlayForward();
			}
			else
			{
				float z = tween.transform.localEulerAngles.z;

				// Euler angles come back in 0 to 360, so a small negative tilt reads near 360.
				// With signTockRot 5, z 357 becomes -3, so the return tween moves 3 degrees
				// instead of about 357.
				if (z > (360 - signTockRot))
					z = (360 - z) * -1;

				tween.style = UITweener.Style.Once;
				// Removes the SignLoop callback, so the sign rests at 0 instead of swinging again.
				tween.onFinished.RemoveRange(0, tween.onFinished.Count);
				tween.from.z = z;
				tween.to.z = 0;
				tween.PlayForward();
				tween.ResetToBeginning();
			}
		}
	}

	/// <summary>
	/// Swings the sign back and forth between plus and minus signTockRot until stopped.
	/// </summary>
	public void SignLoop()
	{
		if (tween != null)
		{
			tween.from.z = signTockRot;
			tween.to.z = signTockRot * -1;
			tween.style = UITweener.Style.PingPong;
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	private void SignSetup()
	{
		if (tween != null)
		{		
			tween.method = UITweener.Method.EaseInOut;
			tween.duration = signTockSpeed;
			_tweenSignEvent = new EventDelegate(this, "SignLoop");
		}
	}

	private void DoorSetup()
	{
		if (tween != null)
		{
			tween.enabled = false;
			_tweenDoorEvent = new EventDelegate(this, "DisableDoorFX");
		}
		ToggleDoorFX(false);
	}

	/// <summary>
	/// Keeps the effect object active with emission off, so later enter and exit only switch
	/// emission on and off.
	/// </summary>
	private void NoneSetup()
	{
		if (doorFX != null)
		{
			CoreSharedUtils.SetActive(doorFX.gameObject, true);
			ParticleSystem.EmissionModule ps = doorFX.emission;
			ps.enabled = false;
			extraFX = doorFX.transform.GetAllComponentsOfType<ParticleSystem>();
			for (int i = 0; i < extraFX.Count; i++)
			{
				ps = extraFX[i].emission;
				ps.enabled = false;
			}
		}		
	}
	private void DisableDoorFX()
	{
		ToggleDoorFX(false);
	}
}
