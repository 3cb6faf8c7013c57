/*
 * Tracks the selected index of a radio group and can deselect every listed button. SetSelected
 * stores the index and then asks the create-username window to refresh its input, so that window's
 * instance must exist.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_RadioButtons : ManagedBehaviour
{
	public int selectedRadioButton = 0;

	public List<UI_Btn_Radio> _buttons = new List<UI_Btn_Radio>();

	public void SetSelected(int inIndex)
	{
		selectedRadioButton = inIndex;
		UI_Window_CreateUsername.instance.UpdateInputData();
	}

	public void DeselectAll()
	{
		for (int i = 0; i < _buttons.Count; i++)
		{
			_buttons[i].Deselect();
		}
	}
}
