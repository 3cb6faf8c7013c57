/*
 * Extends the sapphires popup with a get-tickets button. The button teleports to level "37842"
 * when that level exists and is available, otherwise queues an OK popup, and in both cases closes
 * all windows.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_NeedTickets : UI_Popup_NeedSapphires
{
	public void BtnCLicked_GetTickets()
	{
		LevelDef madcheerMeadow = LevelChartData.GetDefWithDefID("37842", true);

		if(madcheerMeadow != null && madcheerMeadow.IsAvailable)
		{
			SingletonManagerBase<RoomManager>.instance.TeleportToLevel("37842", false);
		}
		else
		{
			AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("44862"));
		}

		AJPWWindowManager.CloseAll(false);
	}
}
