/*
 * Actions menu. Opening it closes the competing chat, emote and buddy windows, and shows the close
 * buttons on the HUD or the world game UI. It places the grid as a column beside the chat keyboard
 * when the keyboard is open, or as a row otherwise, and it shows the local avatar's icon.
 * OpenFromKeyboard stores the keyboard key and swaps its icon to a close icon; disable or destroy
 * sets it back to the action icon. The host buttons open the PVP or trade window and close this
 * menu only while the keyboard is open.
 */
using UnityEngine;

using FENSANOR.NGUI;

public class UI_Window_Actions : AJPWWindow
{
	public UIGrid grid;
	public Transform parentChatNotOpen;
	public UIWidget parentChatOpen;

	public UITexture textureAvatarIcon;
	Texture2D _avatarIcon;
	public GameObject groupPVPInviteButton;

	KeyboardKeyInfo _keyboardKeyInfo;

	protected override void OnOpen()
	{
		base.OnOpen();
		AJPWWindowManager.CloseWindow("UI_Window_Emotes",true);
		UI_Window_BubbleChat.CloseWindow();
		AJPWWindowManager.CloseWindow("window_JamCam_Menu", true);
		AJPWWindowManager.CloseWindow("UI_Window_RepostChat",true);
		AJPWWindowManager.CloseWindow("UI_Window_BuddyCard", true);
		AJPWWindowManager.CloseWindow("UI_Window_BuddyList", true);


		if (UI_HUD.instance != null)
		{
			SharedUtils.SetActiveUI(UI_HUD.instance.groupActionsMenuClose, true);
		}

		if (MiniGames.WorldGameUIManager.instance != null)
		{
			// enabled is always true, so the PVP invite button is hidden whenever a world game UI
			// exists.
			bool enabled = true;
			SharedUtils.SetActiveUI(groupPVPInviteButton, !enabled);
			SharedUtils.SetActiveUI(MiniGames.WorldGameUIManager.instance.Group_ActionsClose, true);
		}
		else
		{
			SharedUtils.SetActiveUI(groupPVPInviteButton, true);
		}

		if (SingletonManagerBase<KeyboardManager>.instance != null && SingletonManagerBase<KeyboardManager>.instance.IsOpen)
		{
			if (SingletonManagerBase<KeyboardManager>.instance.chatKeyboardBackground != null)
			{
				Transform chatKeyboardBackground = SingletonManagerBase<KeyboardManager>.instance.chatKeyboardBackground.transform;
				
				// Pins the column to the keyboard background: zero offsets on the left, right and
				// top, and a bottom edge 121 pixels from the background's.
				parentChatOpen.SetAnchor(chatKeyboardBackground);
				parentChatOpen.leftAnchor.absolute = 0;
				parentChatOpen.rightAnchor.absolute = 0;
                parentChatOpen.bottomAnchor.absolute = 121;
				parentChatOpen.topAnchor.absolute = 0;

				
			}
			
			// Reparents the grid and zeroes its local position so it starts at the new parent's
			// origin. One item per line gives a single column.
			grid.gameObject.transform.parent = parentChatOpen.transform;
			grid.gameObject.transform.localPosition = CoreSharedUtils.Zero;
			grid.arrangement = UIGrid.Arrangement.Vertical;
			grid.maxPerLine = 1;
			grid.Reposition();
		}
		else
		{
			grid.gameObject.transform.parent = parentChatNotOpen;
			grid.gameObject.transform.localPosition = CoreSharedUtils.Zero;
			grid.arrangement = UIGrid.Arrangement.Horizontal;
            // Up to seven items per row before wrapping.
            grid.maxPerLine = 7;
			grid.Reposition();
		}

		UpdateAvatarIcon();
	}
	

	public static void OpenFromKeyboard(KeyboardKeyInfo inInfo)
	{
		AJPWWindowManager.OpenWindow<UI_Window_Actions>("UI_Window_Actions", delegate (UI_Window_Actions window)
		{
			// Stored so MOnDisable or MOnDestroy can set the key back to the action icon.
			window._keyboardKeyInfo = inInfo;
			window._keyboardKeyInfo.skinIconID = KeyboardSkinID.MenuCloseIcon;
			SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
		});
	}

	public void BtnClicked_HostPVP()
	{
		UI_HUD.instance.Loading(true);
		AJPWWindowManager.OpenWindow<UI_Window_PVPGames>("UI_Window_PVPGames");

		if (SingletonManagerBase<KeyboardManager>.instance.IsOpen)
		{
			Close();
		}
	}

	public void BtnClicked_HostTrade()
	{
		UI_Window_Trade_Host.Open();

		if (SingletonManagerBase<KeyboardManager>.instance.IsOpen)
		{
			Close();
		}
	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		
		// Restores the icon once and clears the reference, so a destroy after a disable does not
		// repeat it.
		if (_keyboardKeyInfo != null)
		{
			_keyboardKeyInfo.skinIconID = KeyboardSkinID.ActionIcon;
			if (SingletonManagerBase<KeyboardManager>.instance != null)
			{
				SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
			}
			_keyboardKeyInfo = null;
		}

		if (UI_HUD.instance != null)
		{
			SharedUtils.SetActiveUI(UI_HUD.instance.groupActionsMenuClose, false);
		}

		if (MiniGames.WorldGameUIManager.instance != null)
		{
			SharedUtils.SetActiveUI(MiniGames.WorldGameUIManager.instance.Group_ActionsClose, false);
		}

		textureAvatarIcon.mainTexture = null;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		if (_keyboardKeyInfo != null)
		{
			_keyboardKeyInfo.skinIconID = KeyboardSkinID.ActionIcon;
			if (SingletonManagerBase<KeyboardManager>.instance != null)
			{
				SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
			}
			_keyboardKeyInfo = null;
		}
	}

	public void UpdateAvatarIcon()
	{
		// With no avatar or icon, the texture shown before is left in place.
		if (Avatar_Local.instance == null || Avatar_Local.instance.AvatarIcon == null)
		{
			return;
		}

		_avatarIcon = null;
		_avatarIcon = Avatar_Local.instance.AvatarIcon;
		textureAvatarIcon.mainTexture = _avatarIcon;
		// Resizes the widget to the texture's own pixel size.
		textureAvatarIcon.MakePixelPerfect();
	}

}
