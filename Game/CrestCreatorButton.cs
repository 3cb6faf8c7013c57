/*
 * A crest creator option button: a click reports itself to the crest creator window through the
 * handler matching its option kind, then notifies its selector and plays a scale pop. The texture
 * and button components are fetched lazily on first use, and the widget is fetched in MStart. The
 * selector is assigned from outside and is shared state that SetSelected depends on. Disable
 * toggles a group object, button input and the public disabled flag together.
 */
using DG.Tweening;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]

public class CrestCreatorButton : ManagedBehaviour
{
    //=========== ATTRIBUTES =======================
    public CrestOption buttonType;

    public string defId;

    private UIWidget _widget;
    private UITexture _uiTexture;
    private UI_Window_Pack_CrestCreator_Selector _selector;
    private UIButton _uiButton;

    public GameObject groupNo;

    public bool animate = true;

    //=========== PROPERTIES =======================
    public UITexture TextureUI
    {
        get
        {
            // The lookup runs only while the cached field is null, so later reads reuse the same
            // component.
            if (_uiTexture == null)
            {
                _uiTexture = GetComponent<UITexture>();
            }

            return _uiTexture;
        }
    }

    public UIButton ButtonUI
    {
        get
        {
            if (_uiButton == null)
            {
                _uiButton = GetComponent<UIButton>();
            }

            return _uiButton;
        }
    }
    
    public UIWidget Widget
    {
        get { return _widget; }
    }

    public Material ButtonMaterial
    {
        get
        {
            // Goes through TextureUI, so reading the material also triggers the lazy texture
            // lookup.
            return TextureUI.material;
        }
    }

    public UI_Window_Pack_CrestCreator_Selector Selector
    {
        get
        {
            return _selector;
        }
        set
        {
            _selector = value;
        }
    }

    public bool disabled { private set; get; }

    //=========== METHODS =======================
    public override void MStart()
    {
        base.MStart();

        // Widget stays null until MStart has run, and TweenIn relies on it being set.
        _widget = GetComponent<UIWidget>();
    }

    public void BtnClicked_Selected()
    {
        // Any option kind not listed here calls no window handler but still falls through to
        // SetSelected.
        switch (buttonType)
        {
            case CrestOption.Shape:
                UI_Window_Pack_CrestCreator.instance.OnShapeSelected(this);
                break;
            case CrestOption.ShapeColor:
                UI_Window_Pack_CrestCreator.instance.OnShapeColorSelected(this);
                break;
            case CrestOption.Icon:
                UI_Window_Pack_CrestCreator.instance.OnIconSelected(this);
                break;
            case CrestOption.IconPattern:
                UI_Window_Pack_CrestCreator.instance.OnIconPatternSelected(this);
                break;
            case CrestOption.IconColor1:
                UI_Window_Pack_CrestCreator.instance.OnIconColor1Selected(this);
                break;
            case CrestOption.IconColor2:
                UI_Window_Pack_CrestCreator.instance.OnIconColor2Selected(this);
                break;
            case CrestOption.BackgroundPattern:
                UI_Window_Pack_CrestCreator.instance.OnBackgroundTextureSelected(this);
                break;
            case CrestOption.BackgroundColor1:
                UI_Window_Pack_CrestCreator.instance.OnBackgroundColor1Selected(this);
                break;
            case CrestOption.BackgroundColor2:
                UI_Window_Pack_CrestCreator.instance.OnBackgroundColor2Selected(this);
                break;
        }

        SetSelected();
    }

    public void SetSelected()
    {
        // The selector is dereferenced without a check, so Selector must be assigned before a
        // click or a direct call.
        _selector.OnSelected(this);

        if (animate)
        {
            // Pop effect: x and y drop to 0.5 and z to 1, then the tween grows the button back to
            // its stored scale over 0.3 seconds.
            Vector3 original = transform.localScale;
            transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            transform.DOScale(original, 0.3f).SetEase(Ease.InOutBack);
        }
    }

    public void TweenIn()
    {
        // The scale is captured before it is zeroed, so the tween targets the current scale; the
        // random 0 to 0.3 second delay staggers buttons tweened together.
        Vector3 original = transform.localScale;
        transform.localScale = Vector3.zero;
        Widget.enabled = true;
        transform.DOScale(original, 0.3f).SetEase(Ease.InOutBack).SetDelay(Random.Range(0f, 0.3f));
    }

    public void Disable(bool inValue)
    {
        // true shows groupNo, turns off button input and sets disabled; false reverses all three.
        SharedUtils.SetActiveUI(groupNo, inValue);
        ButtonUI.isEnabled = !inValue;
        disabled = inValue;
    }
}
