/*
 * Sets the game manager's answer to false when the local avatar enters this trigger. Leaving the
 * trigger changes nothing.
 */
using UnityEngine;
using MiniGames.BestGuess;

public class FalseTrigger : MonoBehaviour {

	public BestGuessGameManager _game;

	public void OnTriggerEnter( Collider other ) 
	{
		Avatar_Local av = other.gameObject.GetComponent<Avatar_Local>();
		if( av != null ) {
			_game._playerAnsweredTrue = false;
		}
	}
	
	public void OnTriggerExit( Collider other ) 
	{
		Avatar_Local av = other.gameObject.GetComponent<Avatar_Local>();
		if( av != null ) {
		}
	}
}
