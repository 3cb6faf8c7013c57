using UnityEngine;
using System.Collections.Generic;


/*
 * Purpose of this object is to simply provide reference data in the editor for the new keyboard by holding the languages in one place. 
 * */

public class UI_KeyboardDataObject : MonoBehaviour
{
	[System.Serializable]
	public class SkinInfo {
		public UI_Keyboard_Skin skinObject;
		
		[RootSelector("Calendar Ref", "CalendarChartData")]
		public string calendarRef;
	}
	
	public List<UI_Keyboard_Layout> languageLayoutObjects;
	
	[Header("Prefabs")]
	public GameObject rootPrefab;
	public UI_Keyboard_Key keyPrefab;
	public UI_Keyboard_Key keyPrefabPopup;
	public GameObject builtLayoutPrefab;
	
	public List<SkinInfo> skinInfos = new List<SkinInfo>();
}
