/*
 * Shared styled button. Setup picks label, background and icon colors from the SkinManager scheme
 * matching the type, hides foreground and sheen when disabled, shows an inline backing group sized
 * a tenth of a second later, and sets either an icon sprite or the no-icon frame. Every MUpdate
 * compares the UIButton's enabled state with the type and calls SetType on a mismatch. SetType
 * reruns Setup and, when the new type is not DISABLED, plays a squash tween.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Master : ManagedBehaviour 
{	
	public EType type;
	public EIcon icon;
	
	public bool inline;
	
	public UISprite spriteButton;
	public UISprite spriteIcon;
	public UIButton button;
	public UILabel labelButton;
	public UISprite spriteForeground;
	public UIWidget widgetSheen;
	public GameObject groupInline;
	public UISprite spriteOverlay;
	
	/// <summary>
	/// Type restored when the UIButton becomes enabled while the type is DISABLED.
	/// </summary>
	public EType typeFromDisable;
	
	Transform _tweenTarget;
	
	public enum EType
	{
		RED,
		GREEN,
		BLUE,
		BROWN,
		DISABLED,
	}
	
	public enum EIcon
	{
		NONE,
		X,
		CHECK,
		ARROW,
	}
	
	public override void MAwake()
	{
		base.MAwake();
		
		Setup();
	}
	
	public void Setup()
	{
		// The first child is the tween target, so the button needs at least one child.
		_tweenTarget = transform.GetChild(0);
		
		labelButton.overflowMethod = UILabel.Overflow.ShrinkContent;
		
		switch (type)
		{
			case EType.RED:
				SkinManager.SetColor(labelButton, SkinManager.EScheme.SCHEME_A, SkinManager.EType.LABEL);
				SkinManager.SetColor(spriteButton, SkinManager.EScheme.SCHEME_A, SkinManager.EType.BACKGROUND);
				spriteIcon.color = SharedUtils.SetColor(208, 21, 21);
				break;
			
			case EType.GREEN:
				SkinManager.SetColor(labelButton, SkinManager.EScheme.SCHEME_B, SkinManager.EType.LABEL);
				SkinManager.SetColor(spriteButton, SkinManager.EScheme.SCHEME_B, SkinManager.EType.BACKGROUND);
				// Green and blue icons are the background color minus a grey with zero alpha, a
				// darker shade at the same opacity; blue subtracts twice as much.
				spriteIcon.color = spriteButton.color - SharedUtils.SetColor(20, 20, 20, 0);
				break;
			
			case EType.BLUE:
				SkinManager.SetColor(labelButton, SkinManager.EScheme.SCHEME_C, SkinManager.EType.LABEL);
				SkinManager.SetColor(spriteButton, SkinManager.EScheme.SCHEME_C, SkinManager.EType.BACKGROUND);
				spriteIcon.color = spriteButton.color - SharedUtils.SetColor(40, 40, 40, 0);
				break;
			
			case EType.BROWN:
				SkinManager.SetColor(labelButton, SkinManager.EScheme.SCHEME_D, SkinManager.EType.LABEL);
				SkinManager.SetColor(spriteButton, SkinManager.EScheme.SCHEME_D, SkinManager.EType.BACKGROUND);
				spriteIcon.color = labelButton.color;
				break;
			
			case EType.DISABLED:
				SkinManager.SetColor(labelButton, SkinManager.EScheme.SCHEME_E, SkinManager.EType.LABEL);
				SkinManager.SetColor(spriteButton, SkinManager.EScheme.SCHEME_E, SkinManager.EType.BACKGROUND);
				spriteIcon.color = labelButton.color;
				break;
		}
		
		SharedUtils.SetActiveUI(spriteForeground.gameObject, type != EType.DISABLED);
		SharedUtils.SetActiveUI(widgetSheen.gameObject, type != EType.DISABLED);
		
		SharedUtils.SetActiveUI(groupInline, inline);
		
		// Sizing runs 0.1 s later through Invoke, which finds the method by name, so renaming
		// SetupInline breaks it.
		if (inline)
			Invoke ("SetupInline", 1/10f);
		
		widgetSheen.alpha = .2f;
		
		if (icon != EIcon.NONE)
		{
			SetIcon();
		}
		else
		{
			SetNoIcon();
		}
	}
	
	void SetupInline()
	{
		groupInline.transform.localScale = Vector3.one;
		
		UIWidget landmarkWidget = groupInline.GetComponent<UIWidget>();
		// The anchor is cleared so the sizes set below are not recomputed from anchors.
		landmarkWidget.SetAnchor(null);
		
		UIWidget myWidget = GetComponent<UIWidget>();
		
		UISprite landmarkSprite = groupInline.GetComponent<UISprite>();
		// The backing is 5 taller than the button sprite and 15 wider than this widget; an 80-high
		// sprite in a 300-wide widget gives 315x85.
		landmarkSprite.height = spriteButton.height + 5;
		landmarkSprite.width = myWidget.width + 15;
	}
	
	/// <summary>
	/// NONE has no case; Setup calls this only for other icons.
	/// </summary>
	void SetIcon()
	{
		switch (icon)
		{
			case EIcon.X:
				spriteIcon.width = 85;
				spriteIcon.height = 82;
				spriteIcon.spriteName = "icn_X";
				break;
			case EIcon.CHECK:
				spriteIcon.width = 91;
				spriteIcon.height = 71;
				spriteIcon.spriteName = "icn_check";
				break;
			case EIcon.ARROW:
				spriteIcon.width = 85;
				spriteIcon.height = 82;
				spriteIcon.spriteName = "frame_btn_arrow";
				break;
		}
	}
	
	void SetNoIcon()
	{
		SharedUtils.SetActiveUI(spriteIcon.gameObject, false);
		button.normalSprite = "frame_btn2";
		spriteButton.spriteName = "frame_btn2";
		spriteForeground.spriteName = "btn2_confirm_skin_fg";
		spriteOverlay.spriteName = "frame_btn2";
		
		//shrink the label so there's less empty space
		UIWidget labelWidget = labelButton.transform.GetComponent<UIWidget>();
		// A left inset of 20 gives a right inset of -20, so the label stays centred with equal
		// margins.
		labelWidget.rightAnchor.absolute = labelWidget.leftAnchor.absolute * -1;
		
		//foreground just has to match the label size (text size)
		UIWidget fgWidget = spriteForeground.transform.GetComponent<UIWidget>();
		fgWidget.rightAnchor.absolute = fgWidget.leftAnchor.absolute * -1;
	}
	
	public void SetType(EType inType)
	{
		type = inType;
		
		// DISABLED gets no tween, only the reskin.
		if (inType != EType.DISABLED)
			GCR.instance.StartCoroutine (DoEnableTween ());
		
		Setup();
	}
	
	IEnumerator DoEnableTween()
	{
		// Waits one frame, then tweens from 1.02x0.98 to 0.98x1.02 over 1 s with the manager's
		// custom ease.
		yield return null;
		
		_tweenTarget.DOScale(new Vector3(.98f, 1.02f, 1f), 1f).SetEase(SingletonManagerBase<GameUIManager>.instance.squiggle).ChangeStartValue(new Vector3(1.02f, .98f, 1f));
	}
	
	/// <summary>
	/// Because this runs every frame, enabling or disabling the UIButton anywhere reskins it within
	/// a frame; SetType runs only on a mismatch, so Setup is not repeated each frame.
	/// </summary>
	void MonitorButton()
	{
		if (button.isEnabled && type == EType.DISABLED)
		{
			SetType (typeFromDisable);
		}
		else if (!button.isEnabled && type != EType.DISABLED)
		{
			SetType(EType.DISABLED);
		}
	}
	
	[Serializable]
	public class ObjectStoreStatus
	{
		public GameObject groupStatus;
		
		public UILabel labelStoreStatus;
		public UISprite spriteStoreStatusBG;
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		MonitorButton();
	}
}
