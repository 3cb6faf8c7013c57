using UnityEngine;
using MiniGames;

namespace MiniGames.SmoothieMachine { 
/// <summary>
/// Popup button handlers; each one unpauses first so the restart, exit or resume runs with the game
/// active.
/// </summary>
public class SMUIActions : MiniGameUIActions {	
	private SMGameManager _game;			// the SM GameManager
	
	void Start()
	{
		_game = MiniGameBase<SMGameManager, SmoothieData>.instance; 
	}

	public override void ButtonGreen( MiniGamePopupType inType )
	{
		_game.UnPause();
		_game.RestartGame();						// call the extend restart code
	}
	
	public override void ButtonRed( MiniGamePopupType inType )
	{
		_game.UnPause();
		_game.ExitGame();						// call the exit code normally called from btnExit
	}
	
	public override void ButtonX( MiniGamePopupType inType )
	{
		_game.UnPause();						// the close x button has been pressed, bring back the close x
		_game.ShowCloseButton();
	}
}
}
