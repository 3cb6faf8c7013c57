/*
 * Machine trigger: hands each entering object to the game manager's onFruitLand, which deactivates
 * it.
 */
using UnityEngine;

namespace MiniGames.SmoothieMachine { 
public class SMSmoothieMachine : MonoBehaviour {
	private SMGameManager _game;

	void Start () {
		_game = MiniGameBase<SMGameManager, SmoothieData>.instance; 
	}
	
	void OnTriggerEnter(Collider other)
	{
		_game.onFruitLand( other.gameObject );
	}
}
}
