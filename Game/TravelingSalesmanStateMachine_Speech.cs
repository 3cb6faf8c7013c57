/*
 * Drives the salesman's chat bubble through a four-state loop. After at least three seconds of
 * scanning, a player within speechRadius triggers an approach line. Once the player leaves, the
 * loop returns to scanning, first showing a leave line if the static allowLeaveSpeech flag was
 * set.
 */
using UnityEngine;
using MonsterLove.StateMachine;

public class TravelingSalesmanStateMachine_Speech : StateBehaviour
{
	private enum AIState
	{
		ScanForPlayer,
		ApproachSpeech,
		ScanForNoPlayer,
		LeaveSpeech,
	}

	[System.NonSerialized]
	public static bool allowLeaveSpeech = false;
	[System.NonSerialized]
	public TravelingSalesman parentSalesman;

	private float _timer;
	private ActorBase _parentActor;

	public float speechRadius = 2f;

	private ActorBase ParentActor
	{
		get
		{
			if(_parentActor == null)
			{
				_parentActor = GetComponent<ActorBase>();
			}

			return _parentActor;
		}
	}

	private void Start()
	{
		Initialize<AIState>();

		ChangeState(AIState.ScanForPlayer);
	}

	private float GetDistanceFromPlayer()
	{
		if(Avatar_Local.instance == null || Avatar_Local.instance.CachedTrans == null)
		{
			// A missing local avatar reads as far outside any normal speechRadius, so no speech
			// starts.
			return 10000f;
		}

		return Vector3.Distance(transform.position, Avatar_Local.instance.CachedTrans.position);

	}

	private bool IsPlayerInRadius()
	{
		return GetDistanceFromPlayer() <= speechRadius;
	}
	
	private string GetRandomApproachSpeechString()
	{
		return NPC.GetRandomApproachSpeech(parentSalesman.npcDef);
	}

	private string GetRandomLeaveSpeechString()
	{
		return NPC.GetMatchingLeaveSpeech(parentSalesman.npcDef);
	}

	public void ScanForPlayer_Enter()
	{
		_timer = 0f;
	}

	public void ScanForPlayer_Update()
	{
		_timer += Time.deltaTime;

		// The bubble is hidden and the radius checked only after three seconds of scanning, so
		// each bubble stays up at least that long after the scan restarts.
		if(_timer <= 3f)
		{
			return;
		}
		ParentActor.ActorUI.HideChatBubble();

		if(IsPlayerInRadius())
		{
			ChangeState(AIState.ApproachSpeech);
		}
	}

	public void ApproachSpeech_Enter()
	{
		// A bubble that is already showing is not replaced.
		if(!ParentActor.ActorUI.IsInChatBubbleState())
		{
			ParentActor.ActorUI.ShowChatBubble(GetRandomApproachSpeechString());
		}
		ChangeState(AIState.ScanForNoPlayer);
	}

	public void ScanForNoPlayer_Update()
	{
		if(!IsPlayerInRadius())
		{
			if(allowLeaveSpeech)
			{
				allowLeaveSpeech = false;
				ChangeState(AIState.LeaveSpeech);
				return;
			}
			ChangeState(AIState.ScanForPlayer);
		}
	}

	public void LeaveSpeech_Enter()
	{
		ParentActor.ActorUI.ShowChatBubble(GetRandomLeaveSpeechString());
		ChangeState(AIState.ScanForPlayer);
	}
}
