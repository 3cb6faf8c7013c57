using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_NeedPet : UIPopup
{
	public void BtnCLicked_AdoptPet()
	{
		// A pet store under this popup is used directly; otherwise the player is teleported to the
		// store level.
		StoreManager2D petStore = GetComponentInChildren<StoreManager2D>();
		if (petStore != null)
		{
			petStore.BtnClicked_Open();
		}
		else
		{
			SingletonManagerBase<RoomManager>.instance.TeleportToLevel("1432", false);
		}
		//need to close pet name
		if (UI_AvatarCustomizer.instance != null)//den customization local to the UI
		{
			Close();
		}
		else
		{
			AJPWWindowManager.CloseAll(true);
		}
		Close();
	}
}
