/*
 * Tracks actors inside this collider and, each MUpdate, counts for every listed
 * InteractiveSocialTrigger how many non-pet actors are playing one of that trigger's actions. The
 * count is pushed to a trigger only when it differs from the trigger's current value. It also
 * answers whether the local avatar is inside and doing a trigger's action, and whether a trigger
 * is listed here.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class InteractiveSocialCollider : ManagedBehaviour
{
	/// <summary>
	/// Triggers this collider reports counts to; each is evaluated separately against the same
	/// actor list.
	/// </summary>
	public List<InteractiveSocialTrigger> _socialTriggers=new List<InteractiveSocialTrigger>();
	private List<ActorMesh> _actors=new List<ActorMesh>();

	void OnTriggerEnter(Collider inCollider)
	{
		ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actor != null)
        {
			if (!_actors.Contains(actor))
				_actors.Add(actor);
		}
	}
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
        // Only the first call for a given Time.time value rescans, so this runs at most once per
        // time step.
        if (Time.time <= _stayTimeStep) return;

        _stayTimeStep = Time.time;
        ActorMesh actor = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actor != null)
        {
            if (!_actors.Contains(actor))
                _actors.Add(actor);
        }
    }
	public override void MUpdate ()
	{
		base.MUpdate();
		for(int i = 0; i < _socialTriggers.Count; i++)
		{
			int socialActionCount = 0;
            for (int a = 0; a < _actors.Count; ++a)
			{
                ActorMesh actor = _actors[a];
                if (actor == null || actor.IsPet) continue;
                if (IsActorDoingAction(_socialTriggers[i], actor))
                {
                    socialActionCount++;
                }
            }

			// Calls SetCountDoingAction only on a change.
			if(socialActionCount!= _socialTriggers[i].GetCountDoingAction())
            {
                _socialTriggers[i].SetCountDoingAction(socialActionCount);
            }
		}
	}

	/// <summary>
	/// Looks up every socialID in the chart data on each call and compares animation names
	/// case-insensitively; unknown IDs are skipped and a null argument gives false.
	/// </summary>
	private bool IsActorDoingAction(InteractiveSocialTrigger inTrigger, ActorMesh inActor)
	{
        if (inTrigger == null || inActor == null) return false;

        bool isDoingAction = false;
		foreach(InteractiveSocialTrigger.Socials social in inTrigger.socialActions)
        {
			AvatarActionDef action = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(social.socialID, true);
            if (action != null && string.Compare(inActor.CurrentAnimationName.ToLower(), action.animationName.ToLower()) == 0)
            {
                isDoingAction = true;
				break;
            }
        }

		return isDoingAction;
	}
	
	/// <summary>
	/// True only if the local avatar's mesh is in this collider's actor list and doing one of the
	/// trigger's actions.
	/// </summary>
	public bool IsLocalPlayerActivatingSocialTrigger(InteractiveSocialTrigger inTrigger)
	{
		bool localPlayerIsActivatingTrigger = false;
		if(Avatar_Local.instance != null)
		{
			ActorMesh actor = Avatar_Local.instance.Mesh;
			if(actor != null)
			{ 
				for (int a = 0; a < _actors.Count; ++a)
				{
					if(actor == _actors[a] && IsActorDoingAction(inTrigger, actor))
					{
						localPlayerIsActivatingTrigger = true;
						break;
					}
				}

            }
		}
		
		return localPlayerIsActivatingTrigger;
	}

	public bool HasSocialTrigger(InteractiveSocialTrigger inTrigger)
	{
		for(int i=0;i<_socialTriggers.Count;i++)
		{
			if(inTrigger==_socialTriggers[i])
				return true;
		}
		return false;
	}
}
