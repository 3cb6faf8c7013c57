/*
 * Item entry button in the item editor list. Setup keeps the editor def, list index and page item,
 * and names the object and label after the def. A click forwards this button to the editor
 * instance, if one exists, and SetSelected toggles the highlight.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_ItemEditor_Btn_ItemSelect : ManagedBehaviour {
	
	
	public UI_PageSystemItem pageSystemItem {get;private set;}
	public UI_Window_ItemEditor.ItemEditorDef itemDef {get;private set;}
	public int index {get;private set;}
	
	public UILabel name;
	public GameObject groupSelected;
	
	public void Setup(UI_Window_ItemEditor.ItemEditorDef inItemDef, int inIdx, UI_PageSystemItem inPageSystemItem)
	{
		itemDef = inItemDef;		
		pageSystemItem = inPageSystemItem;
		index = inIdx;
		
		string defName = inItemDef.defName;
		gameObject.name = defName;
		name.text = defName;
		name.name = defName;
	}
	
	public void BtnClicked()
	{
		if(UI_Window_ItemEditor.instance != null)
		{
			UI_Window_ItemEditor.instance.SetSelectedItem(this);
		}
	}
	
	public void SetSelected(bool inValue)
	{
		SharedUtils.SetActiveUI(groupSelected,inValue);
	}
}
