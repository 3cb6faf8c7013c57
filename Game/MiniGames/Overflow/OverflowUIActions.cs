/*
 * Routes the buttons of the shared mini-game popups to the Overflow game and UI managers, choosing
 * the action from the popup type that was pressed. Start caches both managers from the game
 * singleton. Every handler uses those cached references, and popup types a handler does not test
 * are ignored.
 */
using UnityEngine;

namespace MiniGames.Overflow
{
// =================================================================================================
//	CLASS: OverflowUIActions
// =================================================================================================
public class OverflowUIActions : MiniGameUIActions
{
	OverflowGameManager _game;
    OverflowUIManager _ui;

// -------------------------------------------------------------------------------------------------
//	GENERAL METHODS:
// -------------------------------------------------------------------------------------------------
	void Start()
	{
		// The UI manager is read from the game instance, so _ui stays null when no game instance
		// exists at Start.
		_game = MiniGameBase<OverflowGameManager, OverflowData>.instance;
        if(_game)
        {
            _ui = _game.uiManager;
        }
	}
	
	// MINIGAME POPUP ACTIONS:
	public override void ButtonGreen(MiniGamePopupType inType)
	{
		if(inType == MiniGamePopupType.ResultSimpleMultiLevel)
		{
			_ui.BtnClicked_NextLevel();
		}
        else if(inType == MiniGamePopupType.AlertChoiceRetryMenu)
        {
            _ui.BtnClicked_YesRetry();
        }
        else if(inType == MiniGamePopupType.AlertChoiceRetryMenuX)
        {
            _game.UnPause();
            _ui.BtnClicked_YesRetry();
        }
        else if(inType == MiniGamePopupType.ResultSingleRoundFunFact)
        {
            _game.OnFactsDone();
        }
	}
	public override void ButtonRed(MiniGamePopupType inType)
	{
		if(inType == MiniGamePopupType.ResultSimpleMultiLevel)
		{
			_ui.BtnClicked_Close();
		}
        else if(inType == MiniGamePopupType.AlertChoiceX || inType == MiniGamePopupType.AlertChoice)
        {
            _ui.BtnClicked_Close();
        }
	}
	/// <summary>
	/// Acts the same for every popup type: it resumes, stops the current level and returns to
	/// difficulty selection.
	/// </summary>
	public override void ButtonBlue(MiniGamePopupType inType)
	{
        _game.UnPause();
        _game.StopLevel();
        _ui.ShowDifficultiesScreen();
	}
    public override void ButtonX(MiniGamePopupType inType)
    {
        // Runs the shared close handling first, then resumes play, because the popups opened by
        // this game pause it.
        base.ButtonX(inType);
        _game.UnPause();
    }
}

// =================================================================================================
//	END OF CLASS: OverflowUIActions
// =================================================================================================
}
