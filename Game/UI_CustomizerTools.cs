/*
 * Holds button handlers for an avatar customization tool; Refresh_Editor closes the
 * UI_Window_AvatarCustomize window and then starts Reopen_EditorSwitch on GCR.instance.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_CustomizerTools : ManagedBehaviour
{
	public void BtnClicked_SaveAccesorry()
	{
		
	}

	public void BtnClicked_Pause()
	{
		
	}


	public void BtnClicked_GiveAll()
	{
		
	}

	public void BtnClicked_Give20()
	{
		
	}

	public void BtnClicked_EditorSwitch()
	{
				
	}

	public void Refresh_Editor()
	{
		AJPWWindowManager.CloseWindow("UI_Window_AvatarCustomize", true);
		GCR.instance.StartCoroutine(Reopen_EditorSwitch());
	}

	IEnumerator Reopen_EditorSwitch()
	{
		yield break;
	}
}
