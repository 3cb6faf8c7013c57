/*
 * Shows one achievement row with its text and an animated progress bar. Setup turns previous and
 * current progress into fractions of the target and plays the enter tween group.
 * StartProgressionBarAnim runs tweenProgressBar from the old fraction to the new one, and while it
 * runs MUpdate copies widgetProgressBar's alpha into the bar each frame. OnProgressBarComplete
 * sets the final value and, for a completed achievement, shows the completed group and adds time
 * to the notification popup.
 */
using System;using System.Collections;
using System.Linq;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AchievementItem : ManagedBehaviour
{
	private Achievement _achievement;
	public UILabel label;

	public UIProgressBar progressBar;
	public UIWidget widgetProgressBar;
	public TweenAlpha tweenProgressBar;
	[Header("ProgressBar")]
	private float _progressBarTime = 2.0f;
	private float _barStartValue;
	private float _barEndValue;
	private bool _barAnimating;

	public GameObject groupCompleted;

	public void Setup(Achievement inAchievement)
	{
		label.text = inAchievement.text; 

		_achievement = inAchievement;
		// The casts make this a float division: prevProgress 3, progress 5 and target 10 give a
		// start of 0.3 and an end of 0.5.
		_barStartValue = ((float)inAchievement.prevProgress / (float)inAchievement.progressTarget);
		_barEndValue = ((float)inAchievement.progress / (float)inAchievement.progressTarget);

		progressBar.value = _barStartValue;

		StartNotification();
	}

	public void BtnClicked_OpenAchievementWindow()
	{
	}
	
	public override void MUpdate()
	{
		base.MUpdate();

		if (_barAnimating)
		{
			// The alpha is a 0 to 1 value, the same range as the bar.
			progressBar.value = (widgetProgressBar.alpha);
		}
	}

	void StartNotification()
	{
		UIUtils.PlayTweenGroup(gameObject, (int)UIUtils.TWEEN_ID.SINGLE_ITEM_ENTER, true);
	}

	public void StartProgressionBarAnim()
	{
		_barAnimating = true;
		tweenProgressBar.duration = _progressBarTime;
		tweenProgressBar.from = _barStartValue;
		tweenProgressBar.to = _barEndValue;
		tweenProgressBar.ResetToBeginning();
		tweenProgressBar.Play(true);
	}

	//called from the end of tween progress bar
	public void OnProgressBarComplete()
	{
		// Setting the exact end value covers a last copied frame that fell short of it.
		progressBar.value = _barEndValue;

		if (_achievement.status == Achievement.EStatus.COMPLETED)
		{
			MarkCompleted();
		}

		// Cleared last so MUpdate stops writing the alpha into the bar.
		_barAnimating = false;
	}
	 
	public void MarkCompleted()
	{
		SharedUtils.SetActiveUI(groupCompleted, true);

		UI_Popup_Achievement_Notification popup = (UI_Popup_Achievement_Notification)AJPWWindowManager.GetWindow("UI_Popup_Achievement_Notification");
		popup.AddToTimer(2f);
	}

	public void TweenOut()
	{
		UIUtils.PlayTweenGroup(gameObject, (int)UIUtils.TWEEN_ID.SINGLE_ITEM_COMPLETE, true);
	}

	public void DestroyItem()
	{
		Destroy(gameObject);
	}
}
