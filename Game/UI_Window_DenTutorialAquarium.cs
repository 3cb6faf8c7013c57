/*
 * Aquarium tutorial popup that shows its effects after opening, sets user variable "20515" to 10
 * on close, and swings an octopus back and forth.
 */
using UnityEngine;
using DG.Tweening;
using FENSANOR.NGUI;

public class UI_Window_DenTutorialAquarium : AJPWWindow
{
	public GameObject groupFX = null;
	public Transform transformOctopus = null;
	private bool dirRight = true;
	
	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();
		SharedUtils.SetActiveUI(groupFX, true);
	}
	
	protected override void OnClose()
	{
		base.OnClose();
		UserInfo.Me.SetUserVar("20515", 10, true, false);
	}
	
	public void BtnClicked_OK()
	{
		Close();
	}
	
	public void BtnClicked_HotSpot()
	{
		UI_HUD.instance.BtnClicked_HotSpotButton();
		Close();
	}
	
	/// <summary>
	/// Each call flips the direction and tweens the octopus's local rotation over 0.8 s to y = -10
	/// when facing right or y = 45 otherwise; the first call turns it to 45.
	/// </summary>
	public void ReverseOctopus()
	{
		dirRight = !dirRight;
		
		if(dirRight)
		{
			transformOctopus.DOLocalRotate(new Vector3(0.0f, -10.0f,0.0f), 0.8f ).SetEase(Ease.InOutSine);
		}
		else
		{
			transformOctopus.DOLocalRotate(new Vector3(0.0f, 45.0f,0.0f), 0.8f ).SetEase(Ease.InOutSine);
		}
	}
}
