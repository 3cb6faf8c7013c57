using UnityEngine;

/// <summary>
/// Holds label references for the end popup and has no logic of its own.
/// </summary>
public class PvpTriviaEndGamePopUp : MonoBehaviour {
	
	public UILabel labelRoundResult;
	public UILabel labelGemsEarned;
	public UILabel labelNumGems;
	public UILabel labelClose;
	

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
