using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// The in-game keyboard (a Core manager). It opens in a layout (qwerty, chat, e-mail, jags) and its
/// keys type into the focused UIInputAJ, or into the chat or jag field the chat key and the mail
/// window hand it. Windows that open close it unless it is told to stay open. It is used where the
/// device has no keyboard of its own (CustomKeyboardAvailable).
/// </summary>
public class KeyboardManager : SingletonManagerBase<KeyboardManager>
{
	public UI_KeyboardDataObject keyboardData;

	/// <summary>
	/// The keyboard's background; the chat-side windows anchor themselves to it.
	/// </summary>
	public GameObject chatKeyboardBackground;

	/// <summary>
	/// While set, Close does nothing (a form keeps the keyboard while its fields have the focus).
	/// </summary>
	public bool alwaysStayOpen;

	/// <summary>
	/// Shift is down: the next letter is typed in its shifted form.
	/// </summary>
	public bool shiftState;

	/// <summary>
	/// Shift was double-tapped: it stays down until tapped again.
	/// </summary>
	public bool capsLock;

	public UIInputAJ chatInputField;
	public UIInputAJ jagInputField;

	public static KeyboardType layoutType { get; private set; }

	public static bool CustomKeyboardAvailable
	{
		get { return CorePlatformUtils.IsMobile; }
	}

	public bool IsOpen { get; private set; }

	public bool KeyboardOpen
	{
		get { return IsOpen; }
	}

	public CommunicationMethod communicationMethod { get; private set; }

	public UI_Keyboard_Skin ActiveSkin { get; private set; }

	public void Open(KeyboardType inType)
	{
		layoutType = inType;
		shiftState = false;
		capsLock = false;
		IsOpen = true;
		if (chatKeyboardBackground != null)
		{
			chatKeyboardBackground.SetActive(true);
		}
		ApplyActiveSkin();
	}

	public void Close()
	{
		if (alwaysStayOpen || !IsOpen)
		{
			return;
		}

		IsOpen = false;
		shiftState = false;
		capsLock = false;
		if (chatKeyboardBackground != null)
		{
			chatKeyboardBackground.SetActive(false);
		}
		if (UIInputAJ.focused != null)
		{
			UIInputAJ.focused.isFocused = false;
		}
	}

	/// <summary>
	/// The skin of the keyboard data's first skin entry.
	/// </summary>
	public void ApplyActiveSkin()
	{
		if (keyboardData == null)
		{
			return;
		}
		for (int i = 0; i < keyboardData.skinInfos.Count; i++)
		{
			if (keyboardData.skinInfos[i] != null && keyboardData.skinInfos[i].skinObject != null)
			{
				ActiveSkin = keyboardData.skinInfos[i].skinObject;
				return;
			}
		}
	}

	/// <summary>
	/// The field the keys type into: the focused one, else the jag field for the jag layout, else
	/// the chat field.
	/// </summary>
	public UIInputAJ TargetInput
	{
		get
		{
			if (UIInputAJ.focused != null)
			{
				return UIInputAJ.focused;
			}
			return layoutType == KeyboardType.JAG && jagInputField != null ? jagInputField : chatInputField;
		}
	}

	public void OnChatInputChanged(CommunicationMethod inMethod)
	{
		communicationMethod = inMethod;
	}

	/// <summary>
	/// Sends the chat field's text as a typed chat line and empties the field.
	/// </summary>
	public void OnSubmitChat()
	{
		if (chatInputField == null)
		{
			return;
		}
		string message = chatInputField.text.Trim();
		if (message.Length == 0)
		{
			return;
		}
		ChatXtHandler.SendTypedChatMessage(message);
		chatInputField.text = string.Empty;
		chatInputField.cursorPos = 0;
	}

	public static void KeyPress(KeyboardKeyInfo inKey)
	{
		if (instance == null)
		{
			return;
		}
		KeyPress(inKey, instance.shiftState);
	}

	public static void KeyPress(KeyboardKeyInfo inKey, bool inShifted)
	{
		KeyboardManager manager = instance;
		if (manager == null || inKey == null)
		{
			return;
		}

		UIInputAJ input = manager.TargetInput;
		switch (inKey.command)
		{
			case KeyboardKeyCommand.Letter:
				if (input != null && inKey.isTypeable)
				{
					input.Insert(inKey.GetString(inShifted));
				}
				// Shift holds for one letter unless it is locked.
				if (!manager.capsLock)
				{
					manager.shiftState = false;
				}
				break;
			case KeyboardKeyCommand.Backspace:
				if (input != null) { input.Backspace(); }
				break;
			case KeyboardKeyCommand.Delete:
				if (input != null && input.cursorPos < input.text.Length)
				{
					int pos = input.cursorPos;
					input.text = input.text.Remove(pos, 1);
					input.cursorPos = pos;
				}
				break;
			case KeyboardKeyCommand.Return:
				if (input != null) { input.Return(); }
				break;
			case KeyboardKeyCommand.Shift:
				manager.capsLock = false;
				manager.shiftState = !manager.shiftState;
				break;
			case KeyboardKeyCommand.Left:
				if (input != null) { input.cursorPos = input.cursorPos - 1; }
				break;
			case KeyboardKeyCommand.Right:
				if (input != null) { input.cursorPos = input.cursorPos + 1; }
				break;
			case KeyboardKeyCommand.Close:
				manager.alwaysStayOpen = false;
				manager.Close();
				break;
			case KeyboardKeyCommand.InputField:
				if (manager.chatInputField != null) { manager.chatInputField.isFocused = true; }
				break;
			case KeyboardKeyCommand.Emote:
				AJPWWindowManager.ToggleWindow("UI_Window_Emotes");
				break;
			case KeyboardKeyCommand.Action:
				AJPWWindowManager.ToggleWindow("UI_Window_Actions");
				break;
			case KeyboardKeyCommand.RepostChat:
				AJPWWindowManager.ToggleWindow("UI_Window_RepostChat");
				break;
		}
	}

	/// <summary>
	/// A double tap on shift locks it; any other key is pressed again.
	/// </summary>
	public static void DoubleKeyPress(KeyboardKeyInfo inKey)
	{
		if (instance == null || inKey == null)
		{
			return;
		}
		if (inKey.IsShift)
		{
			instance.capsLock = true;
			instance.shiftState = true;
		}
		else
		{
			KeyPress(inKey);
		}
	}

	private static float _lastRepeatTime;

	/// <summary>
	/// A held repeater key (backspace) repeats every tenth of a second after half a second.
	/// </summary>
	public static void KeyHold(KeyboardKeyInfo inKey, float inHoldTime)
	{
		if (inKey == null || !inKey.IsRepeater || inHoldTime < 0.5f)
		{
			return;
		}
		if (inHoldTime - _lastRepeatTime >= 0.1f || inHoldTime < _lastRepeatTime)
		{
			_lastRepeatTime = inHoldTime;
			KeyPress(inKey);
		}
	}

	public static void KeyHoldRelease(KeyboardKeyInfo inKey, float inHoldTime)
	{
		_lastRepeatTime = 0f;
	}
}
