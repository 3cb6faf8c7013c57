/*
 * Popup whose open step only calls the UIPopup base.
 */
using UnityEngine;

using FENSANOR.NGUI;

public class UI_Window_Account_Register_Reward : UIPopup
{
	protected override void OnOpen()
	{
		base.OnOpen();
	}
}
