/*
 * A StateMachineBehaviour that flips a registered set of objects and particle trails at two points
 * in a state's normalized time, toggleOnTime and toggleOffTime. Objects and trails are added at
 * runtime through AddObjectToToggle and AddTrailFXToToggle. Each toggle inverts the current state
 * rather than setting one, so the on and off flips must stay paired. A toggleOnTime of 0 or less
 * fires on entry, and a toggleOffTime of 1 or more leaves the second flip to exit.
 */
using UnityEngine;
using System.Collections.Generic;

// For triggering visual effects (and any other animation bound events) in combat animations
public class ObjectToggleSMB : StateMachineBehaviour 
{
	public  float 					toggleOnTime;
	public  float 					toggleOffTime = 1;

	/// <summary>
	/// This holds the normalized time from the previous update, so a threshold fires on the one
	/// frame that crosses it.
	/// </summary>
	private float 					_prevNormalizedTime;
	
	protected List<GameObject>		_objectsToToggle;
	protected List<ParticleSystem>	_trailsToToggle;

	
	public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		if (toggleOnTime <= 0)
		{
			ToggleObjects();
		}
		
		_prevNormalizedTime = 0;
	}

	/// <summary>
	/// Toggles back on exit when the objects were toggled on and the off time was never reached, or is
	/// 1 or more and so never fires in update, keeping objects paired on and off.
	/// </summary>
	public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{	
		bool toggledOn = toggleOnTime <= 0 || _prevNormalizedTime >= toggleOnTime;
		if (toggledOn && (toggleOffTime >= 1 || stateInfo.normalizedTime < toggleOffTime))
		{
			ToggleObjects();
		}
	}
	
	public override void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		float normalizedTime = stateInfo.normalizedTime;
				
		// For example, with toggleOnTime 0.3, a frame at 0.28 followed by one at 0.31 flips
		// exactly once, and later frames do not flip again.
		if( toggleOnTime > 0 && _prevNormalizedTime < toggleOnTime && normalizedTime >= toggleOnTime )
		{
			ToggleObjects();
		}
		
		if( toggleOffTime < 1 && _prevNormalizedTime < toggleOffTime && normalizedTime >= toggleOffTime )
		{
			ToggleObjects();
		}
		
		_prevNormalizedTime = normalizedTime;
	}
	
	
	public void AddObjectToToggle( GameObject inObject )
	{
		if(_objectsToToggle == null)
		{
			_objectsToToggle = new List<GameObject>();
		}

		_objectsToToggle.Add( inObject );
	}
	
	public void AddTrailFXToToggle(ParticleSystem inTrail)
	{
		if (_trailsToToggle == null)
		{
			_trailsToToggle = new List<ParticleSystem>();
		}

		_trailsToToggle.Add(inTrail);
	}

	protected void ToggleObjects()
	{
		if( _objectsToToggle != null )
		{
			for(int i=0; i<_objectsToToggle.Count; ++i)
			{
				if(_objectsToToggle[i] != null)
				{
					_objectsToToggle[i].SetActive(!_objectsToToggle[i].activeSelf);
				}
			}
		}
	
		if( _trailsToToggle != null )
		{
			for(int i=0; i < _trailsToToggle.Count; ++i)
			{
				if(_trailsToToggle[i] != null)
				{
					// An inactive trail is activated and played. An active trail is stopped if it
					// is playing, or restarted if it is not.
					if(!_trailsToToggle[i].gameObject.activeSelf)
					{
						_trailsToToggle[i].gameObject.SetActive(true);
						_trailsToToggle[i].Play();
					}
					else if(_trailsToToggle[i].isPlaying)
					{
						_trailsToToggle[i].Stop();
					}
					else
					{
						_trailsToToggle[i].Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// This sets trails inactive directly instead of flipping them, and leaves the toggled objects
	/// untouched.
	/// </summary>
	public void DisableTrails()
	{
		if(_trailsToToggle != null)
		{
			for(int i=0; i < _trailsToToggle.Count; ++i)
			{
				if(_trailsToToggle[i] != null)
				{
					_trailsToToggle[i].gameObject.SetActive(false);
				}
			}
		}
	}

}
