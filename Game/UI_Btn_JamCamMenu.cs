/*
 * Moves a notification group to a sub-holder when the JamCam menu opens and back to the HUD holder
 * when it closes.
 */
using UnityEngine;

public class UI_Btn_JamCamMenu : MonoBehaviour
{
	public Transform NotificationGroup;
	public Transform HudNotificationHolder;
	public Transform SubNotificationHolder;

	public void BtnClicked_OpenJamCamMenu ()
	{
		// Reparenting resets local position and scale so the group sits at its new holder's
		// origin.
		NotificationGroup.parent = SubNotificationHolder;
		NotificationGroup.localPosition = Vector3.zero;
		NotificationGroup.localScale = Vector3.one;

		UI_Window_BubbleChat.CloseWindow();
		AJPWWindowManager.OpenWindow<FENSANOR.NGUI.AJPWWindow>("window_JamCam_Menu", null);
	}
		
	public void BtnClicked_CloseJamCamMenu ()
	{
		MoveNotificationToHUD ();
		AJPWWindowManager.CloseWindow("window_JamCam_Menu", true);
	}

	public void MoveNotificationToHUD ()
	{	
		NotificationGroup.parent = HudNotificationHolder;
		NotificationGroup.localPosition = Vector3.zero;
		NotificationGroup.localScale = Vector3.one;

		// An active group is turned off and on, rerunning its disable and enable handlers.
		if(NotificationGroup.gameObject.activeSelf)
		{
			NotificationGroup.gameObject.SetActive(false);
			NotificationGroup.gameObject.SetActive(true);		
		}
	}
}
