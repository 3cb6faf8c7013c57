/*
 * Cup trigger: reports each entering object's name to the game manager for scoring, then destroys
 * that object whether it matched or not.
 */
using UnityEngine;

namespace MiniGames.SmoothieMachine { 
public class SMCup : MonoBehaviour {
	private	SMGameManager	_game;

	void Start () {
		_game = MiniGameBase<SMGameManager, SmoothieData>.instance;
	}
	
	void OnTriggerEnter(Collider other)
	{
		_game.onFruitCatch( other.gameObject.name );
		Destroy( other.gameObject );
	}
}
}
