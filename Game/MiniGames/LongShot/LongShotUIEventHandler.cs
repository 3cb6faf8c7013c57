/*
 * Maps popup button presses to LongShot game manager actions by popup type. Green resets or shows
 * results, red exits, and X unpauses. Any other popup type does nothing. The manager is cached in
 * Start.
 */
using UnityEngine;

namespace MiniGames.LongShot
{
public class LongShotUIEventHandler : MiniGameUIActions
{
    private LongShotGameManager gameManager;

    public void Start()
    {
        gameManager = LongShotGameManager.instance;
    }

    public override void ButtonGreen(MiniGamePopupType inType)
    {
        switch(inType)
        {
            case MiniGamePopupType.AlertChoiceX:
                gameManager.ResetGame();
                break;

            case MiniGamePopupType.ResultSingleRound:
               gameManager.ResetGame();
                break;
            
            // The fun-fact result popup leads to the results screen instead of a reset.
            case MiniGamePopupType.ResultSingleRoundFunFact:
                gameManager.ShowResults();
                break;
        }

    }

    public override void ButtonRed(MiniGamePopupType inType)
    {
        switch(inType)
        {
            case MiniGamePopupType.AlertChoiceX:
                gameManager.ExitGame();
                break;

	        case MiniGamePopupType.ResultSingleRound:
		        gameManager.ExitGame();
		        break;
        }
    }

    public override void ButtonX(MiniGamePopupType inType)
    {
        switch(inType)
        {
            case MiniGamePopupType.AlertChoiceX:
                gameManager.UnpauseGame();
                break;
        }
    }
}
}
