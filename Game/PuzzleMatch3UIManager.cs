/*
 * Holds one UIButton reference; its press, Start and Update methods have no statements.
 */
using UnityEngine;

public class PuzzleMatch3UIManager : MonoBehaviour {

	public UIButton btn_X;

	public void btn_X_pressed() {
		
	}
	void Start () {
	
	}
	
	void Update () {
	
	}
}
