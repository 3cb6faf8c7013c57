using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPGameEventManager : SingletonManagerBase<PVPGameEventManager> {

	//*****//
	// Mono methods
	//*****//
	public override void MStart() {
		base.MStart();

		this.SubscribeEvents();
	}

	public override void MOnDestroy() {
		base.MOnDestroy();

		this.UnsubscribeEvents();
	}

	//*****//
	// Helper methods
	//*****//
	private void SubscribeEvents() {
		CoreMessageManager.AddListener("Network.ml", this.OnOpponentLeaveMiniGame);
	}

	private void UnsubscribeEvents() {
		CoreMessageManager.RemoveListener("Network.ml", this.OnOpponentLeaveMiniGame);
	}

	//*****//
	// Event handlers
	//*****//
	
	// Tell the minigame instance a minigame opponent has left the minigame.
	private void OnOpponentLeaveMiniGame(Message inMessage) {
		this.StartCoroutine(this.OnOpponentLeaveMiniGameRoutine());
	}

	private IEnumerator OnOpponentLeaveMiniGameRoutine() {
		// Waits one frame so a level change started by the same message can set the loading flag
		// first.
		yield return null;

		// Wait for things to load
		while (CoreLoadingManager.IsLoading || RoomManager.instance == null) {
			yield return null;
		}

		// Make sure we're in a minigame
		if (RoomManager.instance.CurrentLevelDef != null && RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME) {
			yield break;
		}

		// Make sure we have an instance to notify
		if (MiniGames.MiniGameBase.baseInstance == null) {
			yield break;
		}

		// One more frame lets the minigame instance finish its own setup before it is told the
		// opponent left.
		yield return null;

		// Call the OnOpponentLeave() method on the instance's base class
		MiniGames.MiniGameBase.baseInstance.OnOpponentLeave();
	}
}
