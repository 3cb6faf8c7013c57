/*
 * Tracks whether a brazier is lit. Enabling it resets it to unlit with both effects hidden, and
 * Ignite turns both effects on once, but only when fireFX is assigned.
 */
using UnityEngine;

public class Brazier : MonoBehaviour
{
	public GameObject   fireFX;
	public GameObject igniteFX;
	public MiniGames.PhantomRunner.Bridge bridge;
	
	public bool         ignited = false;

	public bool OnFire
	{
		get { return ignited; }
	}
	
	private void OnEnable()
	{
		ignited = false;
		igniteFX.SetActive (false);
		fireFX.SetActive( false );
	}
	
	public void Ignite()
	{
		if (ignited)	// already on fire!!!
			return;
		
	    if (fireFX != null)
	    {
			igniteFX.SetActive(true);
		    fireFX.SetActive(true);
			ignited = true;
		}
	}
}
