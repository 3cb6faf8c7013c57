/*
 * Holds inspector references to the sorting game's UI widgets: popups, labels, buttons and score
 * displays. Start, Update and the three button handlers have empty bodies, so the component only
 * keeps these references.
 */
using UnityEngine;
using MiniGames.Sorting;

public class SortingGameUI:MonoBehaviour
{
	public UIButton btn_closeButton;
	public GameObject obj_infoText;
	public UILabel lbl_infoText_front;
	public UILabel lbl_intoText_back;
	public GameObject obj_howToPlayPopup;
	public UILabel lbl_howToPlayHeader;
	public UILabel lbl_howToPlayBodyText;
	public UIButton btn_closeHowToPlayPopup;
	public GameObject obj_waveCompletePopup;
	public UILabel	lbl_waveComplete;
	public UILabel	lbl_numHeartsRemaining;
	public UILabel	lbl_heartsRemainingBonus;
	public UILabel	lbl_numGemsEarned;
	public UIButton btn_continueNextRound;
	public GameObject obj_gameCompletePopup;
	public UILabel	lbl_GameOver;
	public UILabel	lbl_totalGemsEarned;
	public UIButton btn_playAgain;
	public UIButton btn_donePlaying;
	public UILabel	lbl_playAgain;
	public UILabel	lbl_donePlaying;
	public GameObject obj_scoreUI;
	public GameObject obj_presentsSortedUI;
	public UILabel lbl_presentsSorted;
	public GameObject obj_missesUI;
	public UISprite spr_X1;
	public UISprite spr_X2;
	public UISprite spr_X3;
	public GameObject obj_waveUI;
	public UILabel lbl_wave;
	public UILabel lbl_waveNumber;
	public GameObject obj_pb1;
	public GameObject obj_pb2;
	public GameObject obj_pb3;
	public GameObject obj_pb4;
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{

	}
	/// <summary>
	/// This handler and the two below have empty bodies, so wiring a button to them has no effect.
	/// </summary>
	public void closeButtonClicked()
	{

	}
	public void closeHowToPlayButtonClicked()
	{

	}
	public void continueNextRoundButtonClicked()
	{

	}
}
