using UnityEngine;

/// <summary>
/// The text field the in-game keyboard (KeyboardManager) types into: a UIInput that keeps its own
/// focus and cursor, so the keyboard's keys can insert at the cursor without the engine's text
/// input, and that carries the keyboard layout and return key it wants.
/// </summary>
public class UIInputAJ : UIInput
{
	/// <summary>
	/// The field that has the focus, which the keyboard's keys type into (null when none has).
	/// </summary>
	public static UIInputAJ focused { get; private set; }

	public KeyboardType keyboardType = KeyboardType.Qwerty;
	public KeyboardReturnType returnType = KeyboardReturnType.Submit;

	/// <summary>
	/// The text as checked by the chat filter, with colour markup on the words it objects to.
	/// </summary>
	public string coloredText;

	private int _cursorPos;
	private bool _isFocused;

	/// <summary>
	/// Where the keyboard inserts (0 .. text length).
	/// </summary>
	public int cursorPos
	{
		get { return Mathf.Clamp(_cursorPos, 0, text.Length); }
		set { _cursorPos = Mathf.Clamp(value, 0, text.Length); }
	}

	public bool isFocused
	{
		get { return _isFocused; }
		set
		{
			_isFocused = value;
			if (value)
			{
				focused = this;
				cursorPos = text.Length;
			}
			else if (focused == this)
			{
				focused = null;
			}
			UpdateLabel();
		}
	}

	public bool hideCharactersWithAsterisks
	{
		get { return inputType == InputType.Password; }
		set
		{
			inputType = value ? InputType.Password : InputType.Standard;
			UpdateLabel();
		}
	}

	/// <summary>
	/// Puts the cursor at the end of the text; inUpdateLabel also shows the text on the label again.
	/// </summary>
	public void Init(bool inUpdateLabel)
	{
		cursorPos = text.Length;
		if (inUpdateLabel)
		{
			UpdateLabel();
		}
	}

	/// <summary>
	/// Shows the text on the label again (the flag is the login form's; the text is shown the same).
	/// </summary>
	public void UpdateLabel(bool inUnused)
	{
		UpdateLabel();
	}

	/// <summary>
	/// Inserts inText at the cursor (validation and the character limit apply), moving the cursor on.
	/// </summary>
	public void Insert(string inText)
	{
		if (string.IsNullOrEmpty(inText))
		{
			return;
		}
		int pos = cursorPos;
		string before = text;
		text = before.Insert(pos, inText);
		cursorPos = pos + (text.Length - before.Length);
	}

	/// <summary>
	/// Removes the character before the cursor.
	/// </summary>
	public void Backspace()
	{
		int pos = cursorPos;
		if (pos > 0)
		{
			text = text.Remove(pos - 1, 1);
			cursorPos = pos - 1;
		}
	}

	/// <summary>
	/// The keyboard's return key: a new line for a multi-line field, otherwise submit.
	/// </summary>
	public void Return()
	{
		if (returnType == KeyboardReturnType.NewLine)
		{
			Insert("\n");
		}
		else
		{
			Submit();
		}
	}

	protected override void OnSelect(bool inIsSelected)
	{
		base.OnSelect(inIsSelected);
		isFocused = inIsSelected;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (focused == this)
		{
			focused = null;
			_isFocused = false;
		}
	}

	/// <summary>
	/// The in-game keyboard does the typing where it is in use; the engine's typed text goes in
	/// only when it is not.
	/// </summary>
	protected override void Update()
	{
		if (!KeyboardManager.CustomKeyboardAvailable)
		{
			base.Update();
		}
	}
}
