using UnityEngine;
using DG.Tweening;

public class AR_Btn_Action : AR_Btn 
{
	// String name defined in the Mecanim
	public string animationBoolName;
	
	// Group the darkens the button when it's not selected
	public GameObject groupDarken;
	
	// Keep track of if this is the selected button or not
	public bool selected;

	public override void MStart()
	{
		base.MStart();
		selected = false;
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();
		// Collapsed on disable so the next AnimateUp always grows from zero.
		transform.localScale = Vector3.zero;
	}

	public void BtnCLicked() 
	{
		AR_UI_AnchorController parent = GetComponentInParent<AR_UI_AnchorController>();
		if( parent == null ) return;
		parent.SetActionButton( this );
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// Darkened whenever not selected, refreshed every frame.
		SharedUtils.SetActiveUI(groupDarken, !selected);
	}

	// Animation button up in intro
	public void AnimateUp (bool inValue) 
	{
		// Kills any running tween first so quick open/close clicks don't fight over scale.
		transform.DOKill();
		float to = 1.0f;
		if(inValue==false) to = 0;
		// The random 0 to 0.2 second delay staggers the buttons instead of popping them together.
		transform.DOScale( to, 0.5f ).SetEase( Ease.InOutBack ).SetDelay( Random.Range(0, 0.2f) );
	}
}
