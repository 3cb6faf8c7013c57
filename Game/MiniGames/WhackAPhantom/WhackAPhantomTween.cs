namespace MiniGames.WhackAPhantom
{
	/// <summary>
	/// Tween group numbers of the WhackAPhantom UI (the group set on each UITweener in the scene),
	/// passed to UIUtils.PlayTweenGroup by the game and UI managers.
	/// </summary>
	public enum WhackAPhantomTween
	{
		HowToPlayPopOpen = 1,
		HowToPlayPopClose,
		AskToPlayOpen,
		AskToPlayClose,
		TimerTick,
		HUDScore,
		HUDHiScore,
	}
}
