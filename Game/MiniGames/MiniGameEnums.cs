/*
 * Shared enumerations for the mini-games: difficulty tiers, win outcomes, result and alert popup
 * layouts, multi-touch phases, and which of two players something applies to.
 */
namespace MiniGames
{
    /// <summary>
    /// Declared in order from Easy (0) to Master (4).
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        Expert,
        Master,
    }

    public enum EWinCondition
    {
        NOT_AVAILABLE,
        SUCCESS,
        FAILURE,
        TIE,
        ALWAYS,
    }

    /// <summary>
    /// Twenty-three layouts: eleven result screens first, then nine alerts, then three HUD
    /// elements.
    /// </summary>
    public enum MiniGamePopupType
    {
        ResultSimplePVP,
        ResultMultiRound,
        ResultSingleRound,
        ResultMultiLevel,
        ResultMultiLevelNoQuit,
        ResultSingleRoundMultiplayer,
        ResultSingleRoundMultiplayer8up,
        ResultMultiLevelFunFactHoriz,
        ResultMultiLevelFunFactVert,
        ResultSingleRoundFunFact,
        ResultSimpleMultiLevel,
        AlertSimple,
        AlertSimpleX,
        AlertChoice,
        AlertChoiceX,
        AlertChoiceRetryMenu,
        AlertChoiceRetryMenuX,
        AlertChoiceThreeX,
        AlertChoiceRematch,
        AlertWaitingForRematch,
        HUDCloseButton,
        HUDCountdown321,
        HUDTimer,
    }

    [System.Serializable]
    public enum MultiTouchState
    {
        None,
        Begin,
        Move,
        End,
    }

    public enum PVPPlayer
    {
        Player1,
        Player2,
        Both,
        None,
    }
}
