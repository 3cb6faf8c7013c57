/*
 * Forwards a button click or a touch to the MoviePlayer given in Setup. Setup also scales a child
 * particle system's start size by that player's multiplier.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_MoviePlayer : ManagedBehaviour {
	private MoviePlayer	_moviePlayer;
	
	//---------------------------------SET UP ----------------------
	// ------------------------------------------------------------
	public void Setup(MoviePlayer inMoviePlayer) {
		_moviePlayer		= inMoviePlayer;
		
		// adjust our particle system
		ParticleSystem particle = GetComponentInChildren<ParticleSystem>();
		if(particle != null) {
			// A start size of 2 with particleScaleMult 1.5 becomes 3.
			particle.SetStartSize(particle.main.startSize.constant * inMoviePlayer.particleScaleMult);
		}
	}
	
	//---------------------------------LOGIC BUTTONS ---------------
	// ------------------------------------------------------------
	public void	BtnClicked_MoviePlayer() {
		// send it to our backing data level
		_moviePlayer.PlayMovie();		
	}
	
	/// <summary>
	/// Touch input takes the same path as the button, so Setup must have run first.
	/// </summary>
	public void TouchStart(Touchable t) {
		BtnClicked_MoviePlayer();
	}
}
