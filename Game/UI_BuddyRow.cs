/*
 * Handles clicks on a buddy row according to its mode: BUDDYCARD opens the buddy card for the
 * row's user, and COMPOSE closes the buddy-select window and opens a mail compose window addressed
 * to the row's buddy.
 */
using UnityEngine;
using FENSANOR.NGUI;
using System.Collections;

public class UI_BuddyRow : UI_Buddy
{
	public override void OnClick ()
	{
		if (mode == RowSelectAction.BUDDYCARD)
		{
			GCR.instance.StartCoroutine(OpenBudyCardWindow());
		}

		else if (mode == RowSelectAction.COMPOSE)
		{
			AJPWWindowManager.CloseWindow("UI_Window_BuddySelect", true);
			GCR.instance.StartCoroutine(OpenComposeWindow());
		}
	}

	/// <summary>
	/// Waits for the bundled window to finish opening before fetching it, so GetWindow can return
	/// the new instance.
	/// </summary>
	private IEnumerator OpenComposeWindow()
	{
		yield return GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow("UI_Window_Mail_Compose", null));

		UI_Window_Mail_Compose window = (AJPWWindowManager.GetWindow ("UI_Window_Mail_Compose")) as UI_Window_Mail_Compose;
		
		window.SetMailComposeInfo (buddyInfo.UserName);
	}
	
	private IEnumerator OpenBudyCardWindow()
	{
		UI_BuddyCard.Open (userInfo.GetUserName (false));
		yield break;
	}
}
