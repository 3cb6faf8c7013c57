namespace MiniGames.FourGem
{
	/// <summary>
	/// Tween group numbers of the FourGem UI (the group set on each UITweener in the scene).
	/// </summary>
	public enum UITweenGroupFourGem
	{
		howToPlayTweenIn = 10,
		currentPlayerTurnTweenIn,
		otherPlayerTurnTweenIn,
		player1TurnFGTweenOut,
		player2TurnFGTweenOut,
		player1TurnBGTweenOut,
		player2TurnBGTweenOut,
		bubbleTweenOut,
		showTimerWarningTweenIn,
		showTimerCountdownTweenIn,
		showTimeIsUpTweenIn,
		showEndGamePopupTweenIn,
		player2LeftTweenIn,
		playerExpressionBubbleTweenIn1,
		playerExpressionBubbleTweenIn2,
		playerExpressionBubbleTweenOut1,
		playerExpressionBubbleTweenOut2,
	}
}
