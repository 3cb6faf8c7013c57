/*
 * Sort option button. Setup stores the colors, the selected scale and the owning sort list, and
 * names the GameObject and label after the option. ToggleSelected switches the label between its
 * selected and default look, and when selecting it notifies the owner through Select. Setup has to
 * run first, since Select relies on the stored sort script.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_ItemEditor_SortButton : MonoBehaviour
{
	public UILabel label;

	private Color defaultColor;
	private Color selectedColor;
	private Vector3 selectedSize;

	private UI_ItemEditor_Sort sortScript;

	// Use this for initialization
	public void Setup(string inString, Color inDefaultColor, Color inSelectedColor, Vector3 inSelectedSize, UI_Window_ItemEditor inItemEditor, UI_ItemEditor_Sort inSortScript)
	{
		selectedColor = inSelectedColor;
		defaultColor = inDefaultColor;
		selectedSize = inSelectedSize;
		sortScript = inSortScript;

		// A null string leaves the GameObject name and label text as they were.
		if (inString != null)
		{
			gameObject.name = inString;
			label.text = inString;
		}
		
		label.color = defaultColor;
	}

	public void ToggleSelected(bool inBool)
	{
		if (inBool)
		{
			label.color = selectedColor;
			label.transform.localScale = selectedSize;
			label.applyGradient = false;
			Select();
		}
		else
		{
			label.color = defaultColor;
			label.transform.localScale = CoreSharedUtils.One;
			label.applyGradient = true;
		}
	}

	public void Select()
	{
		sortScript.SetSelected(this);
		UIUtils.PlayTweenGroup(gameObject, 5, true, true, -1f, false, -1f, -1f);
	}
}
