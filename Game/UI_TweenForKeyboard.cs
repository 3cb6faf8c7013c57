/*
 * Slides this transform up to the top anchor's height while an on-screen keyboard is open. It
 * slides back to zero after the keyboard has been closed for 0.25 seconds. MUpdate runs the check
 * every frame, and MOnEnable makes the anchor widget refresh its anchors every update.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_TweenForKeyboard : ManagedBehaviour {

	private bool 					_foundInput			= false;
	private bool 					_tween				= false;
	private double 					_lastTweenTime		= 0;
	public 	bool					forceIOSKeyboard	= false;
	public	Transform				transformTopAnchor	= null;
	private float					duration			= 0.5f;

	public override void MUpdate()
	{
		base.MUpdate();
		TweenForKeyboard();

	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		UIWidget uiWidget = transformTopAnchor.GetComponent<UIWidget>();
		if (uiWidget)
			uiWidget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
	}
	
	
	
	IEnumerator ResetWidget()
	{
		yield return new WaitForSeconds(0.2f);
		
		if (transformTopAnchor != null)
		{
			SharedUtils.SetActiveUI(transformTopAnchor.gameObject, false);
			SharedUtils.SetActiveUI(transformTopAnchor.gameObject, true);
		}
		
	}	
	
	void TweenForKeyboard()
	{
		_tween = SingletonManagerBase<KeyboardManager>.instance.IsOpen;
		// Either the manager's keyboard or UIInput's native keyboard counts as open.
		_tween |= (UIInput.mKeyboard != null);
		
		// The timestamp refreshes every frame while open. A keyboard that closes and reopens
		// within 0.25 seconds therefore never sends the view down.
		if (_tween)
		{
			_lastTweenTime = Time.time;
			transform.DOLocalMoveY(transformTopAnchor.localPosition.y, duration);
		}
		else  if(Time.time - _lastTweenTime >= 0.25f)
		{
			transform.DOLocalMoveY(0, duration);
		}
	}
	

}
