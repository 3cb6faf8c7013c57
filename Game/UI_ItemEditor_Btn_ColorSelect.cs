/*
 * Colour choice button for the item editor. Setup tints its first sprite, names its label and
 * keeps the editor and ColorDef; a click hands this button to the editor, and SetSelected toggles
 * its marker.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_ItemEditor_Btn_ColorSelect : UIColorWheelSpriteButton
{
	private UI_Window_ItemEditor itemEditor;	
	
	public GameObject groupSelected;
	public UILabel labelName;
	
	public ColorDef colorDef;
	
	public void Setup(Color inColor, string inName, UI_Window_ItemEditor inItemEditor, ColorDef inColorDef)
	{
		sprite1.color = inColor;
		itemEditor = inItemEditor;
		labelName.text = inName;
		labelName.name = inName;
		colorDef = inColorDef;
	}
	
	public void BtnClicked()
	{
		itemEditor.SetSelectedColor(this);
	}
	
	public void SetSelected(bool inValue)
	{
		SharedUtils.SetActiveUI(groupSelected, inValue);
	}

}
