/*
 * Maps the popup's green and red buttons to game manager actions by popup type. On the exit alert,
 * green exits and red returns to the start menu. On a single-round result, green restarts and red
 * exits. Green on the fun-fact result opens the results screen.
 */
namespace MiniGames.FingerDodge {
using UnityEngine;

public class FingerDodgeUIEventHandler : MiniGameUIActions
{
	private FingerDodgeGameManager gameManager;
	
	public void Start()
	{
		gameManager = MiniGameBase<FingerDodgeGameManager, FingerDodgeData>.instance;
		MiniGamePopupUIManager.UseMiniGameUICamera(true);
	}

	public override void ButtonGreen(MiniGamePopupType inType)
    {
        if(inType == MiniGamePopupType.AlertChoice)
        {
        	gameManager.ExitGame();
        }
        else if(inType == MiniGamePopupType.ResultSingleRound)
        {
        	gameManager.ResetGame();
		}
		else if(inType == MiniGamePopupType.ResultSingleRoundFunFact)
		{
			gameManager.SetResultsScreen();
		}
	}

	public override void ButtonRed(MiniGamePopupType inType)
    {
        if(inType == MiniGamePopupType.AlertChoice)
        {
        	gameManager.ShowStartMenu();
        }
        else if(inType == MiniGamePopupType.ResultSingleRound)
        {
        	gameManager.ExitGame();
        }
    }
}
}
