/*
 * Updates the true/false selection markers and the answer flag as the local avatar enters or
 * leaves this trigger. Entering selects true with the check sound, and leaving selects false with
 * the X sound.
 */
using UnityEngine;
using MiniGames;
using MiniGames.BestGuess;

public class TrueTrigger : MonoBehaviour
{
	public GameObject[] trueObjects;	// Spinning checks and true pawprint
	public GameObject[] falseObjects;	// Spinning Xs and false pawprint
	public BestGuessGameManager _game;
	
	public CoreAudioSource SelectCheckSound;
	public CoreAudioSource SelectXSound;
	
	private void OnTriggerEnter( Collider other )
	{
		Avatar_Local av = other.gameObject.GetComponent<Avatar_Local>();
		
		if( av != null ) {
			toggleObjects(true);
			CoreAudioManager.PlaySound (SelectCheckSound);
		}
	}
	
	private void OnTriggerExit( Collider other )
	{
		Avatar_Local av = other.gameObject.GetComponent<Avatar_Local>();
		if( av != null ) {
			toggleObjects(false);
			CoreAudioManager.PlaySound (SelectXSound);
		}
	}
	
	/// <summary>
	/// The true and false marker sets are always put into opposite active states.
	/// </summary>
	public void toggleObjects(bool inToggleTrue)
	{
		foreach( GameObject obj in trueObjects ) {
			obj.SetActive (inToggleTrue);
		}
		
		foreach( GameObject obj in falseObjects ) {
			obj.SetActive (!inToggleTrue);
		}
			
		
		// The answer flag is written through the static game instance, not through the _game
		// field.
		MiniGameBase<BestGuessGameManager, BestGuessData>.instance._playerAnsweredTrue = inToggleTrue;
	}
}
