/*
 * Colour slot button: a click tells the editor to select slot number, and SetColor tints its first
 * sprite.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_ItemEditor_Btn_SelectedColor : UIColorWheelSpriteButton {
	
	public UI_Window_ItemEditor itemEditor;
	
	public int number;
	
	public void SetColor(Color color1, Color color2)
	{
		sprite1.color = color1;
	}
	
	public void BtnClicked()
	{
		itemEditor.SetColorSelectionIndex(number);
	}
}
