/*
 * On each enable, replays the tutorial swipe tween from the start with its sound; nothing happens
 * without an assigned tween.
 */
using UnityEngine;
using MiniGames.PhantomRunner;

public class PhantomRunTutorialSound : MonoBehaviour {
	

	public UITweener tutorialSwipeTween;
	
	void OnEnable(){
		RestartTween();
	}


	public void RestartTween(){
		if( tutorialSwipeTween){
			tutorialSwipeTween.ResetToBeginning();
			tutorialSwipeTween.PlayForward();
			PhantomRunAudio.PlayTutorialSwipe();
		}
	}
}
