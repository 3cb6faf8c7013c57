// Stand-in for the outside UI widget library's UIInput (not the library itself): a text field that
// keeps its value, applies its character limit and validation, shows the value (or the default
// text) on its label, takes typed text from the engine stand-in's Input while selected, and fires
// onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
    public enum OnReturnKey { Default, Submit, NewLine }

    public static UIInput current;
    public static UIInput selection;
    /// <summary>The on-screen keyboard of the device (none in the stand-in unless the program opens one).</summary>
    public static TouchScreenKeyboard mKeyboard;

    /// <summary>Filled by the program's start: turns a localization id into text (see defaultTextDefID).</summary>
    public static System.Func<string, string> localize;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    public Validation validation = Validation.None;
    public int characterLimit = 0;
    public string savedAs;
    public bool hideInput;
    public Color activeTextColor = Color.white;
    public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
    public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [SerializeField] string mDefaultText = "";
    [SerializeField] Color mDefaultColor = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] string mDefaultTextDefID;
    bool mDefaultColorSet;
    bool mNotifying;
    int mSelectionStart;
    int mSelectionEnd;

    /// <summary>The text; setting it applies validation and the character limit and fires onChange on a change.</summary>
    public string value
    {
        get { return mValue; }
        set { Set(value, true); }
    }

    public string text { get { return value; } set { this.value = value; } }

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value ?? ""; UpdateLabel(); }
    }

    /// <summary>Localization id of the default text; when the start has set <see cref="localize"/>, setting it sets the default text.</summary>
    public string defaultTextDefID
    {
        get { return mDefaultTextDefID; }
        set
        {
            mDefaultTextDefID = value;
            if (localize != null && !string.IsNullOrEmpty(value)) defaultText = localize(value);
        }
    }

    public Color defaultColor
    {
        get { return mDefaultColor; }
        set { mDefaultColor = value; mDefaultColorSet = true; UpdateLabel(); }
    }

    /// <summary>Whether the field has the focus (is UICamera's selected object); setting it gives or takes the focus.</summary>
    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (!value) { if (isSelected) UICamera.selectedObject = null; }
            else UICamera.selectedObject = gameObject;
        }
    }

    public int cursorPosition
    {
        get { return isSelected ? mSelectionEnd : mValue.Length; }
        set { mSelectionEnd = Mathf.Clamp(value, 0, mValue.Length); mSelectionStart = mSelectionEnd; }
    }

    public int selectionStart
    {
        get { return isSelected ? mSelectionStart : mValue.Length; }
        set { mSelectionStart = Mathf.Clamp(value, 0, mValue.Length); }
    }

    public int selectionEnd
    {
        get { return isSelected ? mSelectionEnd : mValue.Length; }
        set { mSelectionEnd = Mathf.Clamp(value, 0, mValue.Length); }
    }

    public void Set(string value, bool notify = true)
    {
        string v = Validate(value ?? "");
        if (v == mValue) { UpdateLabel(); return; }
        mValue = v;
        mSelectionStart = mSelectionEnd = mValue.Length;
        if (!string.IsNullOrEmpty(savedAs)) PlayerPrefs.SetString(savedAs, mValue);
        UpdateLabel();
        if (notify) ExecuteOnChange();
    }

    /// <summary>The text with invalid characters removed and cut to the character limit.</summary>
    public string Validate(string val)
    {
        if (validation != Validation.None)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in val)
            {
                char r = Validate(sb.ToString(), sb.Length, c);
                if (r != 0) sb.Append(r);
            }
            val = sb.ToString();
        }
        if (characterLimit > 0 && val.Length > characterLimit) val = val.Substring(0, characterLimit);
        return val;
    }

    protected virtual char Validate(string text, int pos, char ch)
    {
        switch (validation)
        {
            case Validation.Integer:
                if (ch >= '0' && ch <= '9') return ch;
                if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                return (char)0;
            case Validation.Float:
                if (ch >= '0' && ch <= '9') return ch;
                if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                if (ch == '.' && !text.Contains(".")) return ch;
                return (char)0;
            case Validation.Alphanumeric:
                return char.IsLetterOrDigit(ch) ? ch : (char)0;
            case Validation.Username:
                if (char.IsLetter(ch)) return char.ToLowerInvariant(ch);
                return char.IsDigit(ch) ? ch : (char)0;
            case Validation.Name:
                if (char.IsLetter(ch)) return (pos == 0 || text[pos - 1] == ' ') ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                if (ch == ' ' && pos > 0 && text[pos - 1] != ' ') return ch;
                if (ch == '\'' && pos > 0) return ch;
                return (char)0;
            case Validation.Filename:
                return System.IO.Path.GetInvalidFileNameChars().Length > 0 && System.Array.IndexOf(System.IO.Path.GetInvalidFileNameChars(), ch) >= 0 ? (char)0 : ch;
        }
        return ch;
    }

    /// <summary>Shows the value on the label (stars for a password, the default text in the default colour when empty and not selected).</summary>
    public void UpdateLabel()
    {
        if (label == null) return;
        if (!mDefaultColorSet) { mDefaultColor = label.color; mDefaultColorSet = true; }
        if (string.IsNullOrEmpty(mValue) && !isSelected)
        {
            label.text = mDefaultText;
            label.color = mDefaultColor;
            return;
        }
        string shown = mValue;
        if (inputType == InputType.Password) shown = new string('*', mValue.Length);
        label.text = shown;
        label.color = isSelected ? activeTextColor : mDefaultColor;
    }

    /// <summary>Fires onSubmit with UIInput.current set to this field.</summary>
    public void Submit()
    {
        if (mNotifying) return;
        UIInput was = current;
        current = this;
        mNotifying = true;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = was; mNotifying = false; }
    }

    protected void ExecuteOnChange()
    {
        // A handler that sets this field's value again does not fire onChange again.
        if (mNotifying || !EventDelegate.IsValid(onChange)) return;
        UIInput was = current;
        current = this;
        mNotifying = true;
        try { EventDelegate.Execute(onChange); }
        finally { current = was; mNotifying = false; }
    }

    public void RemoveFocus() { isSelected = false; }

    public void LoadValue()
    {
        if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
    }

    protected virtual void Start()
    {
        if (string.IsNullOrEmpty(mDefaultText) && label != null && string.IsNullOrEmpty(mValue)) mDefaultText = label.text;
        LoadValue();
        UpdateLabel();
    }

    protected virtual void OnSelect(bool isSelected)
    {
        if (isSelected)
        {
            selection = this;
            mSelectionStart = mSelectionEnd = mValue.Length;
        }
        else if (selection == this) selection = null;
        UpdateLabel();
    }

    protected virtual void OnDisable()
    {
        if (selection == this) { selection = null; if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null; }
    }

    /// <summary>Typed characters of the engine stand-in's Input go into the selected field: backspace removes, return submits.</summary>
    protected virtual void Update()
    {
        if (!isSelected) return;
        string typed = Input.inputString;
        if (string.IsNullOrEmpty(typed)) return;
        string v = mValue;
        bool submit = false;
        foreach (char c in typed)
        {
            if (c == '\b') { if (v.Length > 0) v = v.Substring(0, v.Length - 1); }
            else if (c == '\n' || c == '\r')
            {
                if (onReturnKey == OnReturnKey.NewLine) v += "\n";
                else submit = true;
            }
            else if (c >= ' ') v += c;
        }
        value = v;
        if (submit) Submit();
    }
}
