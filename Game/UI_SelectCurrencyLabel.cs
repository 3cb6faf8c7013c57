/*
 * Drives one selectable amount label in the currency exchange window. Setup must run first: it
 * caches the UILabel, colours and scale, and shows the exchange cost. ToggleSelected then swaps
 * colour, scale and gradient. Selecting also reports this label to the window and plays a tween
 * group.
 */
using UnityEngine;

public class UI_SelectCurrencyLabel : MonoBehaviour
{
    private UILabel _label;
    private Color _selectedColor;
    private Color _defaultColor;
    private Vector3 _selectedSize;

    private UI_Window_CurrencyExchange _mainWindow;
    private CurrencyExchangeDef _exchangeDef;

    public CurrencyExchangeDef ExchangeDef { get { return _exchangeDef; } }

    public void Setup(CurrencyExchangeDef exchangeDef, Color inDefaultColor, Color inSelectedColor, Vector3 inSelectedSize, UI_Window_CurrencyExchange inWindow)
    {
        _exchangeDef = exchangeDef;
        _label = GetComponent<UILabel>();
        _selectedColor = inSelectedColor;
        _defaultColor = inDefaultColor;
        _selectedSize = inSelectedSize;

        _mainWindow = inWindow;

        _label.text = _exchangeDef.GetCost().ToString();
        _label.color = _defaultColor;

        // The GameObject is renamed to its cost text, so sibling labels are named by amount.
        gameObject.name = _label.text;
    }

    public void ToggleSelected(bool inBool)
    {
        if (inBool)
        {
            _label.color = _selectedColor;
            transform.localScale = _selectedSize;
            _label.applyGradient = false;
            // Only selection notifies the window; deselecting just restores the default look.
            Select();
        }
        else
        {
            _label.color = _defaultColor;
            transform.localScale = CoreSharedUtils.One;
            _label.applyGradient = true;
        }
    }

    public void Select()
    {
        _mainWindow.SetSelectedAmount(this);
        UIUtils.PlayTweenGroup(gameObject, 5, true, true);
    }

    public int GetResultValue()
    {
        return _exchangeDef.resultValue;
    }
}
