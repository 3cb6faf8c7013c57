using System;
using DG.Tweening;
using UnityEngine;

/* using declarations */
using FENSANOR.NGUI;
/* member declarations */

public class UI_Window_UserXP : AJPWWindow
{
	private const string _windowId = "UI_Window_UserXP";

	public UILabel		labelMyPoints;
	public UILabel		labelPointsToNext;
	public UILabel		labelLevel;
	public UITexture	textureProgress;

	public UI_StringSlideshow slideshow;

#region UI_Window_UserXP

	/// <summary>
	/// Open
	/// </summary>
	public static void OpenWindow()
	{
		System.Action <AJPWWindow> callback = (AJPWWindow window) => {

			UI_Window_UserXP thisWindow = window as UI_Window_UserXP;

			thisWindow.Setup();

		};

		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(_windowId, callback));
	}

	/// <summary>
	/// Close
	/// </summary>
	public static void CloseWindow()
	{
		AJPWWindowManager.CloseWindow(_windowId, true);
	}

	/// <summary>
	/// Setup
	/// </summary>
	private void Setup()
	{
		// Simple fields
		labelLevel.text			= UserInfo.Me.User.level.ToString();
		// Shows the points still needed to reach the next level, not the total for that level.
		labelPointsToNext.text	= UserInfo.Me.PointsNeededForNext.ToString();

		// Progress bar
		textureProgress.fillAmount = 0f;
		// A zero PointsNeededForNext gives a float division result of Infinity or NaN instead of
		// throwing.
		float progress = (float)UserInfo.Me.PointsTowardNext / UserInfo.Me.PointsNeededForNext;
		// fillAmount expects 0..1; for example, 30 of 120 points gives 0.25.
		textureProgress.fillAmount = progress;

		// Set the total points
		labelMyPoints.text	= UserInfo.Me.TotalPoints.ToString();

		// Add in our random phrases
		string defID = "45549";

		var phraseList = ListChartData.GetListWithDefID(defID);
		slideshow.Setup(phraseList);
	}

	/// <summary>
	/// OnOpen
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();
	}

	/// <summary>
	/// OnClose
	/// </summary>
	protected override void OnClose()
	{
		base.OnClose();
	}

	/// <summary>
	/// MOnDestroy
	/// </summary>
	public override void MOnDestroy()
	{
		base.MOnDestroy();
	}

#endregion
}
