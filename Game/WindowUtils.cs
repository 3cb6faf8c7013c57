using FENSANOR.NGUI;

/// <summary>
/// Opens the HUD's chat-side menus. The emote and action menus share the space beside the chat, so
/// opening one closes the other.
/// </summary>
public static class WindowUtils
{
	public static void OpenActions()
	{
		AJPWWindowManager.CloseWindow("UI_Window_Emotes");
		AJPWWindowManager.OpenWindow<AJPWWindow>("UI_Window_Actions");
	}

	public static void OpenEmotes()
	{
		AJPWWindowManager.CloseWindow("UI_Window_Actions");
		AJPWWindowManager.OpenWindow<AJPWWindow>("UI_Window_Emotes");
	}
}
