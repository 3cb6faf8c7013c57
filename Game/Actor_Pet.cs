/*
 * Pet actor that reacts to den perch messages. After RegisterForPerch subscribes under a tag, each
 * message either stops the pet playing with a den item or starts a coroutine. That coroutine waits
 * for the matching den item to exist, then hands it to the state machine to perch on. The tag is
 * kept so the same listener can be removed on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Actor_Pet : ActorBase
{
	public static Color persistentDirtTargetColor;
	public static float persistentDirtAccel = 0f;
	public static float persistentDirtCurrentLerp = 0f;

	public PetInfo Info
	{
		get
		{
			return info as PetInfo;
		}
	}
	
	private string _cachedTag;
	public Actor_Pet_StateMachine stateMachine;
	private bool _registeredForPerch = false;
	private Coroutine _perchRoutine;
	private ActorBase _ownerActor;
	public ActorBase OwnerActor
	{
		get
		{
			return _ownerActor;
		}
		set
		{
			_ownerActor = value;
		}
	}

	public override void MStart()
	{
		base.MStart();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		// Only unsubscribe if RegisterForPerch ran, since _cachedTag is null otherwise.
		if(_registeredForPerch)
			CoreMessageManager.RemoveListener<DenPetPerchStateMessage>("Network.dpp", OnDenPetPerch, _cachedTag.ToString());
	}
	
	public void RegisterForPerch(string inTag)
	{
		_cachedTag = inTag;
		_registeredForPerch = true;
		CoreMessageManager.AddListener<DenPetPerchStateMessage>("Network.dpp", OnDenPetPerch, _cachedTag.ToString());
	}

	private IEnumerator FindDenItemToPerchOnThenChangeState(int inItemInvID, int inPerchIndex, bool inIsTeleport)
	{
		// Polls once per second for up to 10 tries, about ten seconds; if no den item with this
		// inventory id appears, the coroutine ends without changing state.
		int perchTries = 0;
		while(perchTries < 10)
		{
			yield return new WaitForSeconds(1f);
			DenItem goToDenItem = null;
			for(int i = 0; i < DenItemManager.instance.denItems.Count; i++)
			{
				DenItem item = DenItemManager.instance.denItems[i];
				if(item.denAccessoryInfo != null)
				{
					if(item.denAccessoryInfo.invId == inItemInvID)
					{
						goToDenItem = item;
						break;
					}
				}
			}

			if(goToDenItem != null)
			{
				stateMachine.PerchOnDenItem(goToDenItem, inPerchIndex, inIsTeleport);
				yield break;
			}
			perchTries++;
		}
	}

	protected void OnDenPetPerch(DenPetPerchStateMessage inMsg)
	{
		// Cancels any pending search so an older request cannot perch the pet after this one.
		if(_perchRoutine != null)
		{
			StopCoroutine(_perchRoutine);
		}
		if(inMsg.InventoryId == -1 || !inMsg.Added)
		{
			stateMachine.StopPlayingWithDenItem();
			return;
		}
		else
		{
			//Wait until item has spawned (in case of delay message)
			_perchRoutine = StartCoroutine(FindDenItemToPerchOnThenChangeState(inMsg.InventoryId, inMsg.PerchIndex, inMsg.IsTeleport));
		}
	}
}
