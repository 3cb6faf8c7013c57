/*
 * Base page of the journey book. Pages either slide with tween groups or snap into place, and
 * every show or hide method ends in PageShown or PageHidden. Hiding raises OnPageHidden at once;
 * then a coroutine on GCR's runner waits 0.5 seconds before PageHiddenFinished raises
 * OnPageHiddenFinished and deactivates contentGroup. Showing the page again within that wait stops
 * the pending coroutine. Subclasses override these hooks and call the base versions.
 */
using System;
using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_JourneybookPage : ManagedBehaviour
{
	public GameObject contentGroup;
	public UIButton tabBtn;
	public GameObject tabUnselectedObject;

	public int tweenGroupOn = 5;
	public int tweenGroupOff = 6;
	
	public Action OnPageShown;
	public Action OnPageHidden;
	public Action OnPageHiddenFinished;

	private Coroutine _turnOffRoutine;
	protected UI_Window_Journeybook _window;

	public override void MStart()
	{
		base.MStart();
	}

	#region " Functions "
	public void HidePageNow()
	{
		transform.localPosition = new Vector3(-2400, 0, 0);
		PageHidden();
	}
	public void ShowPageNow()
	{
		transform.localPosition = Vector3.zero;
		PageShown();
	}

	public void ShowFromRight()
	{
		UIUtils.PlayTweenGroup(gameObject, tweenGroupOn, true, true, -1f, false, -1f, -1f);
		PageShown();
	}

	public void ShowFromLeft()
	{
		// Shows and hides share two tween groups: ShowFromRight and HideToRight play tweenGroupOn
		// with the direction flag true and false, while ShowFromLeft and HideToLeft play
		// tweenGroupOff with false and true.
		UIUtils.PlayTweenGroup(gameObject, tweenGroupOff, false, true, -1f, false, -1f, -1f);
		PageShown();
	}

	public void HideToLeft()
	{
		UIUtils.PlayTweenGroup(gameObject, tweenGroupOff, true, true, -1f, false, -1f, -1f);
		PageHidden();
	}

	public void HideToRight()
	{
		UIUtils.PlayTweenGroup(gameObject, tweenGroupOn, false, true, -1f, false, -1f, -1f);
		PageHidden();
	}

	protected virtual void PageShown()
	{
		//If we're tweening off, stop tweening off.
		if (_turnOffRoutine != null){ GCR.instance.StopCoroutine(_turnOffRoutine);}
		contentGroup.SetActive(true);
		if (OnPageShown != null)
		{
			OnPageShown();
		}
	}

	protected virtual void PageHidden()
	{
		// Stopping the previous wait first keeps two hides in a row from finishing twice.
		if (_turnOffRoutine != null){GCR.instance.StopCoroutine(_turnOffRoutine);}
		if (OnPageHidden != null)
		{
			OnPageHidden();
		}
		// Started and stopped on GCR's shared runner.
		_turnOffRoutine = GCR.instance.StartCoroutine(WaitAndFinish());
	}

	protected virtual void PageHiddenFinished()
	{
		// Listeners run while contentGroup is still active; it is turned off only after they
		// return.
		if (OnPageHiddenFinished != null)
		{
			OnPageHiddenFinished();
		}
		contentGroup.SetActive(false);
	}

	private IEnumerator WaitAndFinish()
	{
		yield return new WaitForSeconds(0.5f);
		PageHiddenFinished();
	}
	#endregion

	#region " Links "
	public void Setup(UI_Window_Journeybook window)
	{
		_window = window;
	}
	#endregion
}
