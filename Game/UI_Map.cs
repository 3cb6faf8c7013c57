using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Map window that builds one button per world level on enable and plays a staggered pop-in on
/// each.
/// </summary>
[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Map : ManagedBehaviour {
	
	public FENSANOR.NGUI.AJPWWindow window;
	public UIGrid gridMapItems;
	public UIScrollView	scrollViewMapItems;
	public UI_Btn_MapItem	mapItemPrefab;
	
	// buttons
	List<UITweener> _buttonOpenTweens = new List<UITweener>();

	//---------------------------------MONO------------------------
	// ------------------------------------------------------------
	// manage lifetime
	public override void MOnEnable () {
		base.MOnEnable();
		
		// add the levels that are 'visible' and not this level
		for(int i=0; i<LevelChartData.instance.defList.Count; ++i) {
			LevelDef mapDef		= LevelChartData.instance.defList[i];
			// Main menu, minigame, den and hideout levels are left off this map; dens and hideouts
			// are listed by UI_Map_Dens.
			if(mapDef.levelType == ELevelType.MAIN_MENU || mapDef.levelType == ELevelType.MINIGAME || mapDef.levelType == ELevelType.DEN || mapDef.levelType == ELevelType.HIDEOUT) {
				// skip
			}
			else {
				// Create a UI_Btn_MapItem
				UI_Btn_MapItem instance = SharedUtils.Instance(mapItemPrefab) as UI_Btn_MapItem;
				// Parenting under the grid lets the repositionNow request below lay the new button
				// out with its siblings.
				instance.transform.parent 		= gridMapItems.transform;
				instance.transform.localScale	= Vector3.one;
				instance.Setup(mapDef);
					
				UITweener tween = instance.gameObject.GetComponent<UITweener>();
				if(tween != null) {
					_buttonOpenTweens.Add(tween);
				}
			}
		}
		
		// reposition
		gridMapItems.repositionNow = true;
		
		// set the tweens to start playing
		// as well as set the stagger
		for(int i=0; i<_buttonOpenTweens.Count; ++i) {
			// Entries are checked because a tweened button can be destroyed while the list still
			// holds it.
			if(_buttonOpenTweens[i] != null) {
				// stop the current scale of the button
				_buttonOpenTweens[i].gameObject.transform.localScale = Vector3.zero;
				
				// select a delay and a duration
				float delay 	= SharedUtils.Randomize(0.0f,0.3f);
				// Each button gets its own random delay (0 to 0.3 s) and duration (0.3 to 0.5 s),
				// so they pop in staggered and not all at once.
				float duration 	= SharedUtils.Randomize(0.3f,0.5f);
				
				// assign values
				_buttonOpenTweens[i].delay 		= delay;
				_buttonOpenTweens[i].duration 	= duration;
				
				// finally play
				_buttonOpenTweens[i].ResetToBeginning();
				// ResetToBeginning comes before Play, so a tween that already ran starts again
				// from its start value.
				_buttonOpenTweens[i].Play(true);
			}
		}
	}

	//---------------------------------NGUI BUTTONS ----------------
	// ------------------------------------------------------------	
	static public void BtnClicked_JamaaStoreStatic() {
		// Tele to interior 
		LevelDef gotoInterior	= LevelChartData.GetDefWithDefName("Jamaa/Interior_Store", true);
		// Teleports by the def's ID; GetDefWithDefName must find "Jamaa/Interior_Store" or defID
		// is read from null.
		RoomManager.instance.TeleportToLevel(gotoInterior.defID, false, true);
	}
	static public void BtnClicked_JamMartInteriorStatic() {
		// Tele to interior 
		LevelDef gotoInterior	= LevelChartData.GetDefWithDefName("Jamaa/Interior_Jam_Mart", true);
		RoomManager.instance.TeleportToLevel(gotoInterior.defID, false, true);
	}
}
