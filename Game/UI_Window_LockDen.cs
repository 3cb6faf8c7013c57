/*
 * Den lock popup. Locking sends a request that carries the kick-non-buddies choice, then closes.
 * Unlocking sends false for both values, then closes. The two toggles set the choice and switch
 * which of two indicator objects is active.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using FENSANOR.NGUI;

public class UI_Window_LockDen : AJPWWindow
{
	public GameObject removeBuddiesOn;
	public GameObject removeBuddiesOff;
	public bool lockWindow = true;

	private bool kickNonBuddies = true;

	protected override void OnOpen()
	{
		base.OnOpen();

		// When lockWindow is true, every open resets the choice to kicking non-buddies.
		if (lockWindow)
		{
			BtnClickedToggleRemoveNonBuddiesOn();
		}
	}

	public void BtnClickedLockDen()
	{
 		DenXtHandler.RequestDenLockSet(true, kickNonBuddies);
		Close();
	}

	public void BtnClickedUnlockDen()
	{
 		DenXtHandler.RequestDenLockSet(false, false);
		Close();
	}

	public void BtnClickedToggleRemoveNonBuddiesOn()
	{
		kickNonBuddies = true;
		removeBuddiesOn.SetActive(true);
		removeBuddiesOff.SetActive(false);
	}

	public void BtnClickedToggleRemoveNonBuddiesOff()
	{
		kickNonBuddies = false;
		removeBuddiesOn.SetActive(false);
		removeBuddiesOff.SetActive(true);
	}
}
