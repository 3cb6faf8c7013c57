/*
 * Emote picker that spawns one button per user emote into a grid when awakened. On open it closes
 * the windows that share its space and places the grid above the chat keyboard in a vertical
 * layout with two per line when the keyboard is open, or in a horizontal layout with six per line
 * otherwise; it also shows the emote close groups in the HUD and world game UI. Opening from a
 * keyboard key swaps that key's icon to a close icon, and disabling restores it and hides the
 * close groups.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_Emotes : AJPWWindow
{
	public UI_Btn_Emoticon prefabEmote;
	public UIGrid gridEmote;
	public Transform parentChatNotOpen;
	public UIWidget parentChatOpen;
	
	KeyboardKeyInfo _keyboardKeyInfo;
	
	public override void MAwake()
	{
		base.MAwake();
		SpawnEmotes();
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		
		//Close the windows that share this space
		AJPWWindowManager.CloseWindow("UI_Window_Actions", true);
		UI_Window_BubbleChat.CloseWindow();
		AJPWWindowManager.CloseWindow("window_JamCam_Menu", true);
		AJPWWindowManager.CloseWindow("UI_Window_RepostChat", true);
		AJPWWindowManager.CloseWindow("UI_Window_BuddyCard", true);
		AJPWWindowManager.CloseWindow("UI_Window_BuddyList", true);
		
		//Place the emotes above the chat keyboard if it is open
		if(SingletonManagerBase<KeyboardManager>.instance != null && SingletonManagerBase<KeyboardManager>.instance.IsOpen)
		{
			if(SingletonManagerBase<KeyboardManager>.instance.chatKeyboardBackground != null)
			{
				Transform keyboardBackground = SingletonManagerBase<KeyboardManager>.instance.chatKeyboardBackground.transform;
				// Anchors the open-chat parent to the keyboard background with zero offsets except
				// a bottom offset of 240.
				parentChatOpen.SetAnchor(keyboardBackground);
				parentChatOpen.leftAnchor.absolute = 0;
				parentChatOpen.rightAnchor.absolute = 0;
				parentChatOpen.bottomAnchor.absolute = 240;
				parentChatOpen.topAnchor.absolute = 0;
			}
			
			// The same grid is moved between the two parents, so its local position is reset after
			// each reparent.
			gridEmote.transform.parent = parentChatOpen.transform;
			gridEmote.transform.localPosition = CoreSharedUtils.Zero;
			gridEmote.arrangement = UIGrid.Arrangement.Vertical;
			gridEmote.maxPerLine = 2;
			gridEmote.Reposition();
		}
		else
		{
			gridEmote.transform.parent = parentChatNotOpen;
			gridEmote.transform.localPosition = CoreSharedUtils.Zero;
			gridEmote.arrangement = UIGrid.Arrangement.Horizontal;
			gridEmote.maxPerLine = 6;
			gridEmote.Reposition();
		}
		
		if(UI_HUD.instance != null)
		{
			SharedUtils.SetActiveUI(UI_HUD.instance.groupEmotesMenuClose, true);
		}
		
		if(SingletonManagedBehaviour<MiniGames.WorldGameUIManager>.instance != null)
		{
			SharedUtils.SetActiveUI(SingletonManagedBehaviour<MiniGames.WorldGameUIManager>.instance.Group_EmotesClose, true);
		}
	}
	
	public static void OpenFromKeyboard(KeyboardKeyInfo inInfo)
	{
		// The callback stores the key and switches its icon; ApplyActiveSkin then refreshes the
		// keyboard to show it.
		AJPWWindowManager.OpenWindow<UI_Window_Emotes>("UI_Window_Emotes", (UI_Window_Emotes window) =>
		{
			window._keyboardKeyInfo = inInfo;
			window._keyboardKeyInfo.skinIconID = KeyboardSkinID.MenuCloseIcon;
			SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
		});
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();
		
		//Restore the keyboard key icon
		if(_keyboardKeyInfo != null)
		{
			_keyboardKeyInfo.skinIconID = KeyboardSkinID.EmoteIcon;
			if(SingletonManagerBase<KeyboardManager>.instance != null)
			{
				SingletonManagerBase<KeyboardManager>.instance.ApplyActiveSkin();
			}
			_keyboardKeyInfo = null;
		}
		
		if(UI_HUD.instance != null)
		{
			SharedUtils.SetActiveUI(UI_HUD.instance.groupEmotesMenuClose, false);
		}
		
		if(SingletonManagedBehaviour<MiniGames.WorldGameUIManager>.instance != null)
		{
			SharedUtils.SetActiveUI(SingletonManagedBehaviour<MiniGames.WorldGameUIManager>.instance.Group_EmotesClose, false);
		}
	}
	
	void SpawnEmotes()
	{
		for(int i = 0; i < ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.instance.AvatarUserEmoteList.Count; i++)
		{
			AvatarEmoteDef emoteDef = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.instance.AvatarUserEmoteList[i];
			SpawnEmote(emoteDef);
		}
		
		// The flag makes the NGUI grid arrange its children on its next update rather than now.
		gridEmote.repositionNow = true;
		InitTweens();
	}
	
	void SpawnEmote(AvatarEmoteDef inDef)
	{
		UI_Btn_Emoticon emote = SharedUtils.Instance(prefabEmote) as UI_Btn_Emoticon;
		emote.transform.parent = gridEmote.transform;
		emote.transform.localPosition = CoreSharedUtils.Zero;
		emote.transform.localRotation = CoreSharedUtils.Identity;
		// Spawned at zero scale, so a button stays invisible until its scale is changed.
		emote.transform.localScale = CoreSharedUtils.Zero;
		// Each button is named after its emote def.
		emote.gameObject.name = inDef.defName;
		emote.Setup(inDef, this);
	}
	
	public void BtnClicked_Close()
	{
		Close();
	}
}
