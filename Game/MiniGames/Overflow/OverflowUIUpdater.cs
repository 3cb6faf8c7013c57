/*
 * Copies one game value into the UILabel on the same object every frame. updateType picks the
 * value: the gems earned in the level, the difficulty text, or the level-within-difficulty text.
 * Nothing is written while either the game instance or the label is missing, so the label keeps
 * its last text.
 */
using UnityEngine;

namespace MiniGames.Overflow
{
// =================================================================================================
//	CLASS: OverflowUIUpdater
// =================================================================================================
public class OverflowUIUpdater : MonoBehaviour
{
    public enum UpdateUI
    {
        GemCount,
        Difficulty,
        LevelInDifficulty,
    }

    public UpdateUI updateType;

    OverflowGameManager _game;
    UILabel _label;

// -------------------------------------------------------------------------------------------------
//	GENERAL METHODS:
// -------------------------------------------------------------------------------------------------
    void Start()
    {
        _game = MiniGameBase<OverflowGameManager, OverflowData>.instance;
        _label = GetComponent<UILabel>();
    }

    void Update()
    {
        if(_game && _label)
        {
            switch(updateType)
            {
            case UpdateUI.GemCount: _label.text = _game.levelGemsEarned.ToString(); break;
            case UpdateUI.Difficulty: _label.text = _game.GetDifficultyText(); break;
            case UpdateUI.LevelInDifficulty: _label.text = _game.GetDifficultyLevelText(); break;
            }
        }
    }
}

// =================================================================================================
//	END OF CLASS: OverflowUIUpdater
// =================================================================================================
}
