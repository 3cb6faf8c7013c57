/*
 * Shows one selectable name in a name-picking window, holding both a male and a female text from
 * one localization definition. Setup caches the label and the owning window and must run before
 * the other methods. UpdateLabel chooses which text is shown, and ToggleSelected switches colour,
 * scale and gradient. Selecting calls Select, which reports this label to the window and plays a
 * scale tween.
 */
using UnityEngine;
using DG.Tweening;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_SelectNameLabel : ManagedBehaviour
{
    private UILabel _label;
    private Color _selectedColor;
    private Color _defaultColor;
    private Vector3 _selectedSize;
    private UI_SelectName _mainWindow;

    public string localizedNameDefID { get; private set; }

    public bool IsFemale { get; private set; }

    private string _maleText;
    private string _femaleText;
    private string _text;

    public string Text
    {
        get
        {
            return _text;
        }
    }

    /// <summary>
    /// Starts on the male text in the default colour; the stored IsFemale flag does not choose the
    /// text shown here.
    /// </summary>
    public void Setup(LocalizationDef inLocalizationDef, Color inDefaultColor, Color inSelectedColor, Vector3 inSelectedSize, UI_SelectName inWindow)
    {
        localizedNameDefID = inLocalizationDef.defID;
        _label = GetComponent<UILabel>();
        _selectedColor = inSelectedColor;
        _defaultColor = inDefaultColor;
        _selectedSize = inSelectedSize;
        _mainWindow = inWindow;

        IsFemale = inLocalizationDef.IsFemale;
        _maleText = inLocalizationDef.GetAsMaleOrFemale(false);
        _femaleText = inLocalizationDef.GetAsMaleOrFemale(true);
        UpdateLabel();
        _label.color = _defaultColor;
    }

    public void UpdateLabel(bool inFemale = false)
    {
        // With no argument the male text is used, and the label's GameObject is renamed to match
        // the text.
        _text = inFemale ? _femaleText : _maleText;
        _label.name = _text;
        _label.text = _text;
    }

    public void ToggleSelected(bool inBool)
    {
        if (inBool)
        {
            _label.color = _selectedColor;
            _label.transform.localScale = _selectedSize;
            _label.applyGradient = false;
            Select();
        }
        else
        {
            _label.color = _defaultColor;
            _label.transform.localScale = CoreSharedUtils.One;
            _label.applyGradient = true;
        }
            
    }

    public void Select()
    {
        _mainWindow.SetSelectedName(this);
        // Scales from 0.8 to 1.2 on x and y over 0.5 seconds; passing -1 as the duration to
        // ChangeStartValue keeps that 0.5.
        transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f).ChangeStartValue(new Vector3(0.8f, 0.8f, 1f), -1f).SetEase(GameUIManager.instance.squiggle);
    }
}
