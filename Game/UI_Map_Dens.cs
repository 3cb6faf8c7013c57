using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Den picker window listing only den and hideout levels, rebuilt every time it is enabled.
/// </summary>
public class UI_Map_Dens : FENSANOR.NGUI.AJPWWindow {
	
	public FENSANOR.NGUI.AJPWWindow window;
	public UIGrid gridSelectDen;
	public UIScrollView	scrollViewSelectDen;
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
			// Only den and hideout levels get a button here; the main map lists the rest.
			if(mapDef.levelType == ELevelType.DEN || mapDef.levelType == ELevelType.HIDEOUT) {
				// Create a UI_Btn_MapItem
				UI_Btn_MapItem instance = SharedUtils.Instance(mapItemPrefab) as UI_Btn_MapItem;
				instance.transform.parent 		= gridSelectDen.transform;
				instance.transform.localScale	= Vector3.one;
				instance.Setup(mapDef);
				
				UITweener tween = instance.gameObject.GetComponent<UITweener>();
				if(tween != null) {
					_buttonOpenTweens.Add(tween);
				}
			}
		}
		
		// reposition
		gridSelectDen.repositionNow = true;

		// set the tweens to start playing
		// as well as set the stagger
		for(int i=0; i<_buttonOpenTweens.Count; ++i) {
			// Skips entries whose button has been destroyed.
			if(_buttonOpenTweens[i] != null) {
				// stop the current scale of the button
				_buttonOpenTweens[i].gameObject.transform.localScale = Vector3.zero;
				
				// select a delay and a duration
				float delay 	= SharedUtils.Randomize(0.0f,0.3f);
				// Random delay of 0 to 0.3 s and duration of 0.3 to 0.5 s per button staggers the
				// pop-in.
				float duration 	= SharedUtils.Randomize(0.3f,0.5f);
				
				// assign values
				_buttonOpenTweens[i].delay 		= delay;
				_buttonOpenTweens[i].duration 	= duration;
				
				// finally play
				_buttonOpenTweens[i].ResetToBeginning();
				_buttonOpenTweens[i].Play(true);
			}
		}
	}

	/// <summary>
	/// Every grid child is destroyed on disable, so the next enable builds a fresh list without
	/// duplicates.
	/// </summary>
	public override void MOnDisable () {
		base.MOnDisable();
		// disables item
		for(int i=0; i<gridSelectDen.transform.childCount; ++i) {
			Transform child = gridSelectDen.transform.GetChild(i);
			// Destroy is deferred to the end of the frame, so childCount stays the same while this
			// loop runs.
			Destroy (child.gameObject);
		}
				
	}

	//---------------------------------NGUI BUTTONS ----------------
	// ------------------------------------------------------------	
	
	public void BtnClicked_GotoDenStore() {
		LevelDef def			= LevelChartData.GetDefWithDefName("Coral_Canyons/World", true);
		// Sends the player to Coral_Canyons/World and brings the HUD back in.
		RoomManager.instance.TeleportToLevel(def.defID, false, true);
		UI_HUD.instance.TweenIn();
	}
	
	void OnDenChanged(Message inMessage) {
	}
}
