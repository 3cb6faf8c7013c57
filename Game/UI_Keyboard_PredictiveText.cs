/*
 * Lays out a row of suggestion buttons above the keyboard. Setup finds the parent built layout's
 * background sprite, anchors its own background just outside that sprite, and then starts
 * SpawnButtons with a fixed list of four words. SpawnButtons clears the table's children and the
 * tracked list, creates one button per string, and asks the table to reposition. It resets the
 * scroll view again one frame later, so the reset uses the new layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UI_Keyboard_PredictiveText : MonoBehaviour
{
	UIWidget _widgetKeyboardBG;
	public UIWidget widgetBG;
	public UIScrollView scrollView;
	public UITable table;
	public UI_Btn_PredictiveText buttonPrefab;
	List<UI_Btn_PredictiveText> _spawnedButtons = new List<UI_Btn_PredictiveText>();
	
	
	void Start() 
	{
		Setup();	
	}
	
	public void Setup() 
	{
		UI_Keyboard_Built_Layout buildBG = GetComponentInParent<UI_Keyboard_Built_Layout>();
		// With no built layout parent, or no background sprite on it, there is nothing to anchor
		// to, so no buttons are created.
		if (buildBG == null) {
			return;
		}
		
		_widgetKeyboardBG = buildBG.backgroundSprite;
		
		if (_widgetKeyboardBG == null) {
			return;
		}
		
		widgetBG.SetAnchor(_widgetKeyboardBG.transform);
		
		widgetBG.depth = -10;
		
		widgetBG.leftAnchor.absolute = 0;
		widgetBG.rightAnchor.absolute = 0;
		
		widgetBG.bottomAnchor.absolute = -22;
		widgetBG.topAnchor.absolute = 48;
		
		
		List<string> testStuff = new List<string>();
		testStuff.Add("hello");
		testStuff.Add("heck");
		testStuff.Add("horrible");
		testStuff.Add("hiking");
		
		
		StartCoroutine(SpawnButtons(testStuff));
	}
	
	public IEnumerator SpawnButtons(List<string> inList) {
		SharedUtils.DestroyChildren(table.transform);
		_spawnedButtons.Clear();
		scrollView.ResetPosition();
		
		for (int i = 0; i < inList.Count; i++) {
			SpawnButton(inList[i]);
		}
		table.repositionNow = true;
		yield return null;
		scrollView.ResetPosition();
	}
	
	void SpawnButton(string inString) {
		UI_Btn_PredictiveText btnNew = SharedUtils.Instance(buttonPrefab) as UI_Btn_PredictiveText;
		btnNew.transform.parent = table.transform;
		btnNew.transform.localPosition = Vector3.zero;
		btnNew.transform.localScale = Vector3.one;
		btnNew.transform.localRotation = Quaternion.identity;
		btnNew.Setup(inString, this);
		_spawnedButtons.Add(btnNew);
	}
	
	public void SetText(string inString) {
		
	}
}
