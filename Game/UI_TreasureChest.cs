/*
 * Plays a chest's opening sequence. The chest idles closed on start; a touch plays Open and shows
 * the gem effects, and after the Open clip's length it disables the button and switches to the
 * open idle. hasBeenClicked is set on touch for other code to read.
 */
using UnityEngine;
using System.Collections;


[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_TreasureChest : ManagedBehaviour 
{
	
	
	public 		GameObject				FXGems;
	
	
	
	public 		bool					hasBeenClicked;
	private 	Animation				_animation;
	private		UIButton				_button;
	
	public override void MStart ()
	{
		base.MStart();
		_animation = gameObject.GetComponentInChildren<Animation>();
		_button = gameObject.GetComponent<UIButton>();
		
		
		if (_animation)
		{
			_animation.Play("CloseedIdle");
		}
		
	}
	
	public void TouchStart(Touchable t)
	{
		// If no Animation exists among the children, the wait falls back to 0.5 seconds.
		float openAnimTime = 0.5f;
		if (_animation != null)
		{
			AnimationClip clip = _animation.GetClip("Open");
			openAnimTime = clip.length;
		}
		
		hasBeenClicked = true;
		
		// The coroutine runs on GCR.instance, so deactivating this object does not stop it.
		GCR.instance.StartCoroutine(OpenChest(openAnimTime));
		
	}
	
	IEnumerator OpenChest(float inOpenAnimTime)
	{
		if (_animation != null)
			_animation.Play("Open");
		SharedUtils.SetActiveUI(FXGems, true);
		
		yield return new WaitForSeconds(inOpenAnimTime) ;
		
		if (_button)
		{
			_button.isEnabled = false;
		}
		
		if (_animation != null)
			_animation.Play("OpenIdle");
	}
	
	
	public void Disable()
	{
		SharedUtils.SetActiveUI(gameObject, false);
	}

}
