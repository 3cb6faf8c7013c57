using UnityEngine;
using System.Collections.Generic;


[CreateAssetMenu( menuName = "Keyboard/Layout", 
				  fileName = "UI_Keyboard_Layout",
				  order = 100)]
				  
public class UI_Keyboard_Layout : ScriptableObject 
{
	/// <summary>
	/// One asset per language; baseRows are shared by every layout mode.
	/// </summary>
	public SystemLanguage 			language;

	public List<KeyboardRow>		baseRows;		// Global Letters that are on every keyboard, these are used when useMiddleRowsInsteadOfBaseRows == false
	public List<KeyboardLayout> 	layouts;		// Specific Keyboard layouts, these are the "modes"
}
